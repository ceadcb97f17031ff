/*
 * Wraps a Noah client session as a link in an event chain: it handles change events whose session
 * id matches its own and keeps a local action list in step with the store. The action list is
 * created lazily on the first added or moved-in event. Delete and move-out events detach the
 * action, remove it locally, then strip its id from the referenced-action lists of every action in
 * every session of the parent collection. The creation date is read from the client session once
 * and cached through a loaded-property map, and sessions sort by that date, then by id. Every call
 * into the client session passes the instance id from ModuleProcessHolder.
 */
using System;

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// Summary description for Session.
    /// </summary>
    public sealed class Session : NoahObjectBase, IChain, IComparable<Session>
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null when the session was built with the parent-only constructor; CreateDate then
        /// reports DateTime.MinValue instead of asking the store.
        /// </summary>
        private Privevex.Noah.ClientIF.ISession _session;
        private Sessions _parent;

        /// <summary>
        /// Stays null until assigned through Actions or created by an added or moved-in event; the
        /// click, delete and move-out handlers read it inside try blocks, the edit handlers without
        /// one.
        /// </summary>
        private Actions _actions;
        /// <summary>
        /// Presence of a key marks a property as already loaded; the bool value itself is never
        /// read. Only "createDate" is used here.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, bool> _loadedProperties =
            new System.Collections.Generic.Dictionary<string, bool>();
        private DateTime _createDate;

        /// <summary>
        /// A session stored in Noah; the caller gives it its actions.
        /// </summary>
        internal Session(Privevex.Noah.ClientIF.ISession session, Sessions parent)
        {
            _session = session;
            _parent = parent;
            // The id comes from the client session, queried with the process instance id; the
            // other constructor leaves Id at the base default.
            Id = session.ID(ModuleProcessHolder.GetInstance().InstanceId);
        }

        /// <summary>
        /// A session that Noah does not hold (yet): no id, no creation date.
        /// </summary>
        internal Session(Sessions parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Scans every action of every session held by the parent, not only this session, because
        /// references can point across sessions. For references [3, 7, 3] and actionId 3, the kept
        /// list is [7] and the action is rewritten to [7]; for [3] alone the kept list stays null
        /// and the references become null. Actions that do not reference actionId are left
        /// untouched.
        /// </summary>
        private void RemoveReferencedAction(int actionId)
        {
            if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat("{0}: Start", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            try
            {
                // for the sessions of the parent
                // for the actions owned by a session
                // drop actionId from the referenced actions
                int sessionCount = _parent != null ? _parent.Count : 0;
                for (int i = 0; i < sessionCount; i++)
                {
                    // A null session in the parent, or one with no action list yet, is skipped.
                    int actionCount = _parent[i] != null && _parent[i]._actions != null ? _parent[i]._actions.Count : 0;
                    for (int j = 0; j < actionCount; j++)
                    {
                        Action action = _parent[i]._actions[j];
                        // A null reference array counts as zero references, so such actions are
                        // skipped.
                        int referenceCount = action.ReferencedActions != null ? action.ReferencedActions.Length : 0;
                        if (referenceCount <= 0)
                        {
                            continue;
                        }

                        bool isReferenced = false;
                        // Created only when a non-matching id turns up, so an action whose
                        // references all equal actionId ends with this still null.
                        System.Collections.Generic.List<int> remainingReferences = null;

                        for (int r = 0; r < referenceCount; r++)
                        {
                            if (actionId == action.ReferencedActions[r])
                            {
                                isReferenced = true;
                            }
                            else
                            {
                                if (remainingReferences == null)
                                {
                                    remainingReferences = new System.Collections.Generic.List<int>();
                                }

                                remainingReferences.Add(action.ReferencedActions[r]);
                            }
                        }

                        if (isReferenced)
                        {
                            // An empty remainder is stored as null rather than as an empty array.
                            action.SetReferencedActionsLocally(remainingReferences != null && remainingReferences.Count != 0 ? remainingReferences.ToArray() : null);
                        }
                    }
                }
            }
            finally
            {
                if (_logger.IsDebugEnabled)
                {
                    _logger.DebugFormat("{0}: End", System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        #region IChain Members

        /// <summary>
        /// Returns true when the event's session id equals this session's Id and the event type is
        /// one of the cases below. A matching session with any other event type returns false, as
        /// does a non-matching session.
        /// </summary>
        bool IChain.HandleRequest(Privevex.Noah.ClientIF.INCEventArgs args)
        {
            bool handled = false;

            if (Id == args.SessionId)
            {
                handled = true;
                switch (args.EventType)
                {
                    case Privevex.Noah.ClientIF.NCEventType.ActionAdded:
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                _logger.InfoFormat("Event {0}, action {1}, session {2}.", args.EventType, args.ActionId, args.SessionId);
                            }

                            if (_actions == null)
                            {
                                _actions = new Actions(this);
                            }

                            // Fetches the full action from the client session by id and wraps it
                            // with the local list as its parent.
                            _actions.AddLocal(new Action(_session.GetAction(ModuleProcessHolder.GetInstance().InstanceId, args.ActionId), _actions));
                            break;
                        }
                    case Privevex.Noah.ClientIF.NCEventType.ActionsAdded:
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                _logger.InfoFormat("Event {0}, action {1}, session {2}.", args.EventType, args.ActionIds, args.SessionId);
                            }

                            if (_actions == null)
                            {
                                _actions = new Actions(this);
                            }

                            int[] ids = args.ActionIds;
                            // Each id is fetched from the client session with its own call, in
                            // array order.
                            for (int i = 0; i < ids.Length; i++)
                            {
                                _actions.AddLocal(new Action(_session.GetAction(ModuleProcessHolder.GetInstance().InstanceId, ids[i]), _actions));
                            }
                            break;
                        }
                    case Privevex.Noah.ClientIF.NCEventType.ActionClicked:
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                _logger.InfoFormat("Event {0}, action {1}, session {2}.", args.EventType, args.ActionId, args.SessionId);
                            }

                            try
                            {
                                // Any failure, including a missing action, is only logged; the
                                // event still counts as handled.
                                _actions.Get(args.ActionId, false).ResetChanged();
                            }
                            catch (Exception ex)
                            {
                                _logger.ErrorFormat("Click action: {0}, error {1}.", args.ActionId, ex.Message);
                            }
                            break;
                        }
                    case Privevex.Noah.ClientIF.NCEventType.ActionDeleted:
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                _logger.InfoFormat("Event {0}, action {1}, session {2}.", args.EventType, args.ActionId, args.SessionId);
                            }

                            try
                            {
                                // The action's parent link is cleared first, then the same action
                                // is looked up again for removal. A false return from RemoveLocal
                                // is logged, not thrown.
                                _actions.Get(args.ActionId, false).Parent = null;
                                if (!_actions.RemoveLocal(_actions.Get(args.ActionId, false)))
                                {
                                    _logger.ErrorFormat("Remove action failed: {0}", args.ActionId);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.ErrorFormat("Delete action: {0}, error {1}.", args.ActionId, ex.Message);
                            }

                            // Outside the try block, so references are cleaned even when the local
                            // lookup or removal failed.
                            RemoveReferencedAction(args.ActionId);
                            break;
                        }
                    case Privevex.Noah.ClientIF.NCEventType.ActionMovedIn:
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                _logger.InfoFormat("Event {0}, action {1}, session {2}.", args.EventType, args.ActionId, args.SessionId);
                            }

                            if (_actions == null)
                            {
                                _actions = new Actions(this);
                            }

                            _actions.AddLocal(new Action(_session.GetAction(ModuleProcessHolder.GetInstance().InstanceId, args.ActionId), _actions));
                            break;
                        }
                    case Privevex.Noah.ClientIF.NCEventType.ActionMovedOut:
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                _logger.InfoFormat("Event {0}, action {1}, session {2}.", args.EventType, args.ActionId, args.SessionId);
                            }

                            try
                            {
                                // Same sequence as the delete case: detach, remove locally, log
                                // any failure.
                                _actions.Get(args.ActionId, false).Parent = null;
                                if (!_actions.RemoveLocal(_actions.Get(args.ActionId, false)))
                                {
                                    _logger.ErrorFormat("Remove action failed: {0}", args.ActionId);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.ErrorFormat("Move action: {0}, error {1}.", args.ActionId, ex.Message);
                            }

                            // As with a delete, the moved action's id is dropped from all
                            // references in the parent's sessions, even if local removal failed.
                            RemoveReferencedAction(args.ActionId);
                            break;
                        }
                    case Privevex.Noah.ClientIF.NCEventType.ActionEditStarted:
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                _logger.InfoFormat("Event {0}, action {1}, session {2}.", args.EventType, args.ActionId, args.SessionId);
                            }

                            // No try block here, so a failed lookup propagates to the caller of
                            // HandleRequest.
                            _actions.Get(args.ActionId, false).ResetChanged();
                            break;
                        }
                    case Privevex.Noah.ClientIF.NCEventType.ActionEditEnded:
                        {
                            if (_logger.IsInfoEnabled)
                            {
                                _logger.InfoFormat("Event {0}, action {1}, session {2}.", args.EventType, args.ActionId, args.SessionId);
                            }

                            // Same handling as edit start: the action's changed state is reset,
                            // and a failed lookup propagates.
                            _actions.Get(args.ActionId, false).ResetChanged();
                            break;
                        }
                    default:
                        // Leaves the method directly, skipping the handled result for unknown
                        // event types.
                        return false;
                }
            }
            else if (_logger.IsDebugEnabled)
            {
                _logger.DebugFormat("Session {0} ignores event for session {1}.", Id, args.SessionId);
            }

            return handled;
        }

        #endregion

        #region IComparable<Session> Members

        /// <summary>
        /// Earlier creation date sorts first; on equal dates the id difference decides. For equal
        /// dates with ids 5 and 9 the result is -4. Sessions without a client session all share
        /// DateTime.MinValue, so they sort by id alone.
        /// </summary>
        public int CompareTo(Session other)
        {
            if (this.CreateDate == other.CreateDate)
            {
                return this.Id - other.Id;
            }
            else if (this.CreateDate < other.CreateDate)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        #endregion

        #region NoahObjectBase Members

        /// <summary>
        /// Gets session ID.
        /// </summary>
        public new int Id
        {
            // Exposes the base id publicly while keeping the setter internal.
            get
            {
                return base.Id;
            }
            internal set
            {
                base.Id = value;
            }
        }

        /// <summary>
        /// Gets session actions.
        /// </summary>
        public Actions Actions
        {
            // May return null until an action list has been assigned or created by an event.
            get
            {
                return _actions;
            }

            internal set
            {
                _actions = value;
            }
        }

        /// <summary>
        /// Gets session create datetime.
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                // The first read asks the client session, or caches DateTime.MinValue when there
                // is none; later reads return the cached value, so changes in the store are not
                // seen afterward.
                if (_loadedProperties.ContainsKey("createDate") == false)
                {
                    _createDate = _session != null ? _session.CreateDate(ModuleProcessHolder.GetInstance().InstanceId) : DateTime.MinValue;
                    _loadedProperties["createDate"] = true;
                }
                return _createDate;
            }

            // Marks the date as loaded so the getter never overwrites an assigned value with one
            // from the store.
            internal set
            {
                _createDate = value;
                _loadedProperties["createDate"] = true;
            }
        }

        /// <summary>
        /// Gets the sessions this session belongs to.
        /// </summary>
        public Sessions Parent
        {
            // Fixed at construction; RemoveReferencedAction walks this collection's sessions.
            get
            {
                return _parent;
            }
        }
        #endregion
    }
}
