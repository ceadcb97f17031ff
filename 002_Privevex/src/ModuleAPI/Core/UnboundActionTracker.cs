/*
 * Keeps a local collection of this instance's unbound actions in line with events from the client.
 * Reload builds the collection from the client's list and skips actions flagged as removed for
 * this instance. HandleRequest then adds, refreshes, resets or drops single entries by event type.
 * When an action is dropped, RemoveReferences strips its id from the other actions. Reload must
 * run before any event arrives, since HandleRequest uses the collection without a null check.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using log4net;

namespace ModuleAPI.Core
{
    /// <summary>
    /// Keeps the unbound actions of this client in step with the events of the NOAH client.
    /// </summary>
    internal class UnboundActionTracker : Privevex.Noah.Modules.IChain
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection at type load.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #region IChain implementation

        /// <summary>
        /// This is null until Reload runs, and each Reload replaces it with a new collection.
        /// </summary>
        UnboundActions actions;

        /// <summary>
        /// Returns the current collection itself, so callers see later event updates until the next
        /// Reload swaps it.
        /// </summary>
        public UnboundActions Actions
        {
            get { return actions; }
        }

        /// <summary>
        /// Remove an action id from the referenced actions of every action in the collection
        /// </summary>
        /// <param name="actionId">The id of the action</param>
        public void RemoveReferences(int actionId)
        {
            if (actions == null)
                return;
            // The count is read once; the loop only rewrites each action's referenced ids and
            // never adds or removes actions.
            int count = actions.Count;
            for (int i = 0; i < count; i++)
            {
                UnboundAction action = actions[i];
                if (action.ReferencedActions != null)
                {
                    // An action's array is rebuilt only when the id occurs in it, so untouched
                    // actions keep their array. Every occurrence is removed: [3, 7, 3] without 3
                    // becomes [7].
                    bool found = false;
                    List<int> kept = new List<int>();
                    int length = action.ReferencedActions.Length;
                    for (int j = 0; j < length; j++)
                    {
                        if (actionId != action.ReferencedActions[j])
                            kept.Add(action.ReferencedActions[j]);
                        else
                            found = true;
                    }
                    // An emptied list is stored as null rather than an empty array, so [3] without
                    // 3 becomes null.
                    if (found)
                        action.SetReferencedActionsLocally(kept.Count > 0 ? kept.ToArray() : null);
                }
            }
        }
        
        /// <summary>
        /// Reload all actions of this client that are not removed into a new collection
        /// </summary>
        public void Reload()
        {
            // Each new action is built with the collection it joins, so the collection is created
            // before the loop.
            actions = new UnboundActions();

            // The same instance id selects the actions to fetch and decides which of them count as
            // removed.
            foreach (IUnBoundAction action in ModuleProcessHolder.GetInstance().NoahClient.GetUnBoundActions(ModuleProcessHolder.GetInstance().InstanceId))
            {
                if (action.IsRemoved(ModuleProcessHolder.GetInstance().InstanceId))
                    continue;
                actions.AddLocal(new UnboundAction(action, actions));
            }
        }

        /// <summary>
        /// Receive events from the NOAH Client.
        /// </summary>
        /// <param name="args">The client event</param>
        /// <returns>True if the event type is handled here, else false</returns>
        bool IChain.HandleRequest(INCEventArgs args)
        {
            // This starts as true; only the default case clears it, so an unknown event type is
            // reported as not handled.
            bool handled = true;
            switch (args.EventType)
            {
                case NCEventType.NCSubmitOrderRequest:
                    if (log.IsInfoEnabled)
                        log.InfoFormat(ModuleAPI.Runtime.HiddenStringTable.Get(714), args.EventType, args.ActionId, args.SessionId);
                    // The action is fetched fresh from the client by the event's id. Nothing
                    // catches a failure here, so any exception reaches the caller.
                    actions.AddLocal(new UnboundAction((IUnBoundAction)ModuleProcessHolder.GetInstance().NoahClient.GetUnBoundAction(ModuleProcessHolder.GetInstance().InstanceId, args.ActionId), actions));
                    break;
                case NCEventType.OrderStatus:
                    if (log.IsInfoEnabled)
                        log.InfoFormat(ModuleAPI.Runtime.HiddenStringTable.Get(2004), args.EventType, args.ActionId, args.SessionId);
                    try
                    {
                        // If the lookup or clearing throws, the error is logged and the event
                        // still counts as handled.
                        actions.Get(args.ActionId, false).ClearLoadedProperties();
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat(ModuleAPI.Runtime.HiddenStringTable.Get(2110), args.ActionId, ex.Message);
                    }
                    break;
                case NCEventType.OnlineOrderStatus:
                    if (log.IsInfoEnabled)
                        log.InfoFormat(ModuleAPI.Runtime.HiddenStringTable.Get(1492), args.EventType, args.ActionId, args.SessionId);
                    try
                    {
                        // The parent link is cleared before removal. A false result from Remove is
                        // logged, and an exception from either step is caught and logged.
                        actions.Get(args.ActionId, false).Parent = null;
                        if (!actions.Remove(actions.Get(args.ActionId, false)))
                            log.ErrorFormat(ModuleAPI.Runtime.HiddenStringTable.Get(1598), args.ActionId);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat(ModuleAPI.Runtime.HiddenStringTable.Get(1730), args.ActionId, ex.Message);
                    }
                    // This runs after the try block, so other actions lose references to the id
                    // even when removal failed.
                    RemoveReferences(args.ActionId);
                    break;
                case NCEventType.NCRequestOrderReceiptRequest:
                    if (log.IsInfoEnabled)
                        log.InfoFormat(ModuleAPI.Runtime.HiddenStringTable.Get(1898), args.EventType, args.ActionId, args.SessionId);
                    actions.AddLocal(new UnboundAction((IUnBoundAction)ModuleProcessHolder.GetInstance().NoahClient.GetUnBoundAction(ModuleProcessHolder.GetInstance().InstanceId, args.ActionId), actions));
                    break;
                case NCEventType.NCRequestOrderStatusRequest:
                    if (log.IsInfoEnabled)
                        log.InfoFormat(ModuleAPI.Runtime.HiddenStringTable.Get(820), args.EventType, args.ActionId, args.SessionId);
                    try
                    {
                        // This follows the same removal path as the online order status case.
                        actions.Get(args.ActionId, false).Parent = null;
                        if (!actions.Remove(actions.Get(args.ActionId, false)))
                            log.ErrorFormat(ModuleAPI.Runtime.HiddenStringTable.Get(926), args.ActionId);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat(ModuleAPI.Runtime.HiddenStringTable.Get(1040), args.ActionId, ex.Message);
                    }
                    RemoveReferences(args.ActionId);
                    break;
                case NCEventType.NCOrderStatus:
                    if (log.IsInfoEnabled)
                        log.InfoFormat(ModuleAPI.Runtime.HiddenStringTable.Get(1348), args.EventType, args.ActionId, args.SessionId);
                    // Only the single loaded property named by the table entry is reset. Unlike
                    // the clearing case, nothing catches an exception here.
                    actions.Get(args.ActionId, false).ResetLoadedProperty(ModuleAPI.Runtime.HiddenStringTable.Get(1454));
                    break;
                case NCEventType.OnlineRequestOrderStatusRequest:
                    if (log.IsInfoEnabled)
                        log.InfoFormat(ModuleAPI.Runtime.HiddenStringTable.Get(1204), args.EventType, args.ActionId, args.SessionId);
                    actions.Get(args.ActionId, false).ResetLoadedProperty(ModuleAPI.Runtime.HiddenStringTable.Get(1310));
                    break;
                default:
                    // Event types not listed above are left for the rest of the chain.
                    handled = false;
                    break;
            }
            return handled;
        }

        #endregion
    }
}
