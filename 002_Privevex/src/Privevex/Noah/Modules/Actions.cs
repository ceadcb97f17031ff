/*
 * Keeps the client-side list of actions for one session in step with the server. Add sends one or
 * many actions through the INoahClient and then finds the session the server stored them in. It
 * makes or reuses the matching Session and Actions objects, wraps each new server action, and
 * stores it with AddLocal. Remove and RemoveAt check that the current module owns the action and
 * that no action of the patient references it, then delete it on the server before dropping it
 * locally. AddLocal and RemoveLocal touch only the local list. Every public and internal method
 * except the constructors locks the module sync root, and nested calls such as Add calling
 * AddLocal rely on that lock being re-entrant.
 */
using System;
using System.Collections.Generic;
using Privevex.Noah.ClientIF;
using log4net;

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// 	<para>NOAH 모듈의 어플리케이션 프로그래밍 인터페이스(API)인 Actions 클래스에 대한 설명입니다.</para>
    /// </summary>
    /// <remarks>
    ///		<para>Actions는 Action 클래스의 인스턴스들의 대한 컬렉션입니다.
    ///           Session 클래스의 인스턴스는 Actions 컬렉션 객체를 가지고 있습니다.</para>
    /// </remarks>
    /// <seealso cref="Privevex.Noah.Modules.Action"/>
    /// <seealso cref="Privevex.Noah.Modules.Session"/>
    /// <seealso cref="Privevex.Noah.Modules.NoahSortedObjectCollectionWithChain"/>
    public sealed class Actions:NoahSortedObjectCollectionWithChain<Action, Session>
    {
        #region fields
        /// <summary>
        /// The logger is named after the declaring type, found by reflection, so every message from
        /// this class goes under the Actions logger name.
        /// </summary>
        private static readonly ILog log 
            = LogManager.GetLogger(System .Reflection .MethodBase .GetCurrentMethod().DeclaringType);
        #endregion fields

        #region constructors
        /// <summary>
		/// 	<para>Actions 클래스 인스턴스을 초기화합니다.</para>
		/// </summary>
        /// <remarks>
		///		<para>Session 클래스 인스턴스에서 생성적으로 호출하도록 
		///           내부적으로 지원되는 생성자입니다.</para>
        /// </remarks>
        internal Actions()
        {
            if (log.IsDebugEnabled)
            {
                try
                {
                    log.DebugFormat("Event generated : {0}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name);
                    items = new List<Action>();
                }
                finally
                {
                    log.DebugFormat("Event processing end: {0}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }

        }

        /// <summary>
        /// The actions of a session.
        /// </summary>
        internal Actions(Session parent)
            : base(parent)
        {
        }
        /// <summary>
		/// 	<para>Actions 클래스 인스턴스를 복제 생성하는 역할을 하는 생성자입니다.</para>
		/// </summary>
        /// <param name="clone">복사 대상이 되는 Actions 인스턴스입니다.</param>
        internal Actions(Actions clone)
        {
            try
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event generated : {0}",
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
                // New lists are built from the clone's lists, so adding to or removing from this
                // copy leaves the clone's lists unchanged. The Action objects inside are shared,
                // not copied. A null list in the clone is not copied.
                if (clone.items != null)
                    items = new List<Action>(clone.items);
                if (clone.filteredItems != null)
                    filteredItems = new List<Action>(clone.filteredItems);
                // The copy points at the same parent Session as the clone, so both collections
                // report the same session id.
                Parent = clone.Parent;
                return;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event processing end: {0}",
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

        }
        #endregion constructors

        #region methods
        /// <summary>
        /// Checks an action before it is sent to the server and throws InvalidOperationException on
        /// the first broken rule. The rules are a description of 1 to 64 characters and a non-null
        /// DataType, whose Format, FormatExt and Code are read when the action is sent.
        /// </summary>
        private static void ValidateAction(Action action)
        {
            if (string.IsNullOrEmpty(action.Description))
                throw new InvalidOperationException("Description cannot be null or empty.");
            // The empty case is already rejected above, so only the upper bound can fail here. A
            // 65-character description throws and a 64-character one passes, with length counted
            // in UTF-16 characters.
            if (action.Description.Length < 1 || action.Description.Length > 64)
                throw new InvalidOperationException("Length of description must be between 1 and 64.");
            if (action.DataType == null)
                throw new InvalidOperationException("DataType cannot be null.");
        }

		/// <summary>
		/// 	<para>Actions 컬렉션에 Action 인스턴스를 추가합니다.</para>
		/// </summary>
		/// <param name="item">컬렉션에 추가할 Action 인스턴스입니다.</param>
		/// <returns>추가된 Action 인스턴스의 Id입니다.</returns>
		/// <exception cref="System.ArgumentNullException">item인자가가 NULL인 경우에 발생됩니다.</exception>
		/// <exception cref="System.InvalidOperationException">
		///     <para>이 메소드는 INoahClient 객체가 null일 경우</para>
		///		<para>CurrentUser 함수로 받아온 사용자가 null일 경우</para>
		///		<para>또는 Action 인스턴스의 내용이 올바르지 않은 경우</para>
		///	<para>발생됩니다.</para>
		/// </exception>
		/// <remarks>
		///		<para>서버에 신규 진료기록 항목을 등록하는 경우에는 이 메소드를 호출합니다.
		///           클라이언트측에서 Actions.Add 메소드 호출에 의해 NOAH 서버로 송신하여
		///           서버에 자료를 저장하면서 Id값을 서버로부터 받아 클라이언트 측에 설정합니다.</para>
		/// </remarks>
		/// 
		/// <seealso cref="Privevex.Noah.Modules.Action"/>
		/// <seealso cref="Privevex.Noah.Modules.Session"/>
        public int Add(Action item)
        {
            if (log.IsDebugEnabled) log.DebugFormat("Event generated : {0}",
                                                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                // The whole add runs under the module sync root. Checks, server call, session
                // lookup and local insertion therefore happen as one step with respect to other
                // locked callers.
                lock (Client.GetModuleSyncRoot())
                {
                    // The checks run in a fixed order: null item, then content, then client, then
                    // current user. An invalid item fails before the client is touched.
                    if (ReferenceEquals(item, null))
                    {
                        log.Error("Item is null.");
                        throw new ArgumentNullException("item", "Item cannot be null !");
                    }
                    ValidateAction(item);

                    INoahClient noah = (INoahClient)Client.GetNoahClient();
                    if (ReferenceEquals(noah, null))
                    {
                        log.Error("Noah client is null.");
                        throw new InvalidOperationException("Noah client is null.");
                    }
                    // A current user must exist for this client instance before anything is sent.
                    if (noah.CurrentUser(Client.InstanceId) == null)
                    {
                        log.Error("Current user is null.");
                        throw new InvalidOperationException("Current user is null.");
                    }

                    // addedActionId starts at -1 and addedSessionId at 0 until the server fills
                    // both through the out parameters of AddAction.
                    bool isNewSession = false;
                    int addedActionId = -1;
                    int addedSessionId = 0;
                    int instanceId = Client.InstanceId;
                    // Sends the single action with the connected module's ModuleId. The out
                    // parameters return the new action's id and the id of the session the server
                    // stored it in.
                    bool result = noah.AddAction(instanceId,
                                                   item.Description,
                                                   item.DeviceType,
                                                   item.DataType.Format,
                                                   item.DataType.FormatExt,
                                                   Client.ModuleId,
                                                   item.DataType.Code,
                                                   item.GetPublicData(),
                                                   item.GetPrivateData(),
                                                   item.ReferencedActions,
                                                   item.Hidden,
                                                   item.ActionGroup,
                                                   out addedActionId,
                                                   out addedSessionId);
                    if (log.IsInfoEnabled) log.InfoFormat("Action is added into Actions. ({0},{1})", addedActionId,
                                                          addedSessionId);

                    // Finds the server session by the returned session id among the current
                    // patient's sessions. FindLast takes the last match if several share that id.
                    ISession session = ((IPatient)noah.CurrentPatient(instanceId)).SessionsIF(instanceId).FindLast(
                        delegate(ISession noahObject) { return noahObject.ID(instanceId) == addedSessionId; });

                    // The default target is this collection. It switches to another session's
                    // Actions when this collection's session has a non-zero Id, differs from the
                    // server's session, and that session already exists locally. Example: this is
                    // session 7, the server answers 9, and session 9 is in the local list, so the
                    // action goes into session 9's Actions.
                    var targetActions = this;
                    if (Parent.Id != 0
                        && Parent.Id != session.ID(instanceId)
                        && Parent.Parent.Get(session.ID(instanceId), false) != null)
                    {
                        targetActions = Parent.Parent.Get(session.ID(instanceId), false).Actions;
                    }
                    if (log.IsDebugEnabled) log.DebugFormat("Session id of the actions : {0}", targetActions.Parent.Id);

                    // When AddAction returns true, a new Session wrapping the server session is
                    // added to the local session list. It gets its own empty Actions, which
                    // replaces the target chosen above.
                    if (result)
                    {
                        // Utility.IfDate is given the session's create date and the server time.
                        // When it returns true, the added session becomes the patient's current
                        // session after it is created.
                        if (Utility.IfDate(session.CreateDate(instanceId),
                                                ((IClientCore)Client.GetNoahClient()).NoahServerTime(instanceId)))
                        {
                            isNewSession = true;
                            if (log.IsDebugEnabled) log.Debug("The session is created at the server date.");
                        }
                        else
                        {
                            if (log.IsDebugEnabled) log.Debug("The session is not created at the server date.");
                        }
                        Session addedSession = new Session(session, Parent.Parent);
                        Parent.Parent.Add(addedSession);
                        targetActions = new Actions(addedSession);
                        addedSession.Actions = targetActions;
                        if (isNewSession)
                            Parent.Parent.Parent.CurrentSession = addedSession;
                    }

                    // The server session must expose an action list, since the new action is
                    // looked up in it by id.
                    if (session.ActionsIF(instanceId) == null)
                    {
                        log.Error("Actions of the session is null.");
                        throw new InvalidOperationException("Actions of the session is null.");
                    }
                    var currentActions = session.ActionsIF(instanceId);
                    // Looks up the server action by the id AddAction returned. The comparison
                    // below throws if the found action carries a different id.
                    IAction addedIAction =
                        currentActions.FindLast(delegate (IAction noahObject) { return addedActionId == noahObject.ID(instanceId); });
                    int foundActionId = addedIAction.ID(instanceId);
                    if (addedActionId != foundActionId)
                    {
                        log.ErrorFormat("Invalid action id. Added action id is {0}, but found action id is {1}.",
                                        addedActionId, foundActionId);
                        throw new InvalidOperationException("Add action failed ! Invalid action id !");
                    }

                    // The server action is wrapped with the chosen target collection as its owner.
                    // AddLocal takes the same lock again, which works because the calling thread
                    // already holds it.
                    Action addedAction = new Action(addedIAction, targetActions);
                    targetActions.AddLocal(addedAction);
                    // The caller gets the id the server assigned, not anything set on the passed
                    // item.
                    return addedActionId;
                }
            }
            catch (Exception e)
            {
                // Every failure, including the validation and null checks above, is logged at
                // fatal level and rethrown with its original stack.
                if (log.IsFatalEnabled) log.Fatal(e);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event processing end: {0}",
                                                        System.Reflection.MethodBase.GetCurrentMethod().Name);
                // Pops the top entry of log4net's "Client" thread-context stack each time Add
                // ends, whether it returns or throws.
                log4net.ThreadContext.Stacks["Client"].Pop();
            }
        }
        /// <summary>
        /// 	<para>서브시스템에 자료를 저장하기 위하여 Actions 컬렉션에 Action 인스턴스를 추가합니다.</para>
        /// </summary>
        /// <param name="item">컬렉션에 추가할 Action 인스턴스입니다.</param>
        /// <remarks>
        ///		<para>
        /// 서버에 자료를 저장하지 않고 Actions 컬렉션에 Action을 추가하는 경우에는 서브시스템의 클래스에서 이 메소드를 호출합니다.
        ///           클라이언트측에서 Actions.Add 메소드 호출에 의해 NOAH 서버로 송신하지 않고 클라이언트측의 Actions 컬렉션에 Action을 추가합니다.
        ///           서버에는 자료가 저장되지 않았기 때문에 서버로부터 자료를 다시 받을 경우 자료는 지워지게 됩니다.
        ///       </para>
        /// </remarks>
        internal void AddLocal(Action item)
        {
            if (log.IsDebugEnabled) log.DebugFormat("Event generated : {0}",
                System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                lock (Client.GetModuleSyncRoot())
                {
                    if (log.IsDebugEnabled) log.DebugFormat("Added action id : {0}",
                        item.Id);
                    // No validation and no server call happen here. The item is stored with
                    // whatever Id it already carries.
                    base.Add(item);
                }
            }
            catch (Exception ex)
            {
                if (log.IsFatalEnabled) log.Fatal(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event processing end: {0}",
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        ///     <para>Actions 컬렉션에 여러개의  Action 인스턴스들을 추가합니다.</para>
        /// </summary>
        /// <param name="items">컬렉션에 추가할 Action 인스턴스들입니다.</param>
        /// <exception cref="System.ArgumentNullException">items인자가가 NULL인 경우에 발생됩니다.</exception>
        /// <exception cref="System.InvalidOperationException">
        ///     <para>이 메소드는 INoahClient 객체가 null일 경우</para>
        ///		<para>CurrentUser 함수로 받아온 사용자가 null일 경우</para>
        ///		<para>또는 Action 인스턴스의 내용이 올바르지 않은 경우</para>
        ///	<para>발생됩니다.</para>
        /// </exception>
        /// <remarks>
        ///		<para>한번의 해당 메소드 호출로 서버에 새로운 진료기록 항목을 여러개 등록하는 경우에는<br/> 이 메소드를 호출합니다.</para>
        /// <para>클라이언트측에서 Actions.Add 메소드 호출에 의해 NOAH 서버로 송신하여 서버에 자료를 저장하면서 <br/>
        /// Id값을 서버로부터 받아 클라이언트 측에 설정합니다.</para>
        /// </remarks>
        /// <seealso cref="Privevex.Noah.Modules.Action"/>
        /// <seealso cref="Privevex.Noah.Modules.Session"/>
        public void Add(Action[] items)
        {
            if (log.IsDebugEnabled) log.DebugFormat("Event generated : {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                lock (Client.GetModuleSyncRoot())
                {
                    // A null array is rejected first. Then every item is validated before any
                    // server call, so one invalid item stops the whole batch and nothing is sent.
                    if (ReferenceEquals(items, null))
                    {
                        log.Error("Parameter items is null.");
                        throw new ArgumentNullException("items", "Parameter items can not be null.");
                    }
                    foreach (Action action in items)
                        ValidateAction(action);

                    INoahClient noah = (INoahClient)Client.GetNoahClient();
                    if (ReferenceEquals(noah, null))
                    {
                        log.Error("Noah client is null.");
                        throw new InvalidOperationException("Noah client is null.");
                    }
                    if (noah.CurrentUser(Client.InstanceId) == null)
                    {
                        log.Error("Current user is null.");
                        throw new InvalidOperationException("Current user is null.");
                    }

                    // These locals start as null and are passed by ref to BuildActionArrays, which
                    // allocates and fills one array per field.
                    bool isNewSession = false;
                    string[] descriptions = null;
                    short[] types = null, formats = null, formatsExt = null;
                    int[] modules = null;
                    short[] codes = null;
                    byte[][] publicData = null, privateData = null;
                    int[][] referencedActions = null;
                    bool[] hiddens = null;
                    DateTime[] actionGroups = null;
                    int[] addedActionIds = null;
                    BuildActionArrays(items, ref descriptions, ref types, ref formats, ref formatsExt, ref modules,
                                      ref codes, ref publicData, ref privateData, ref referencedActions, ref hiddens,
                                      ref actionGroups, ref addedActionIds);

                    int addedSessionId = 0;
                    // One server call stores all actions. The server fills addedActionIds through
                    // the ref argument and returns a single session id for the whole batch.
                    bool result = noah.AddActions(Client.InstanceId,
                                                  descriptions,
                                                  types,
                                                  formats,
                                                  formatsExt,
                                                  modules,
                                                  codes,
                                                  publicData,
                                                  privateData,
                                                  referencedActions,
                                                  hiddens,
                                                  actionGroups,
                                                  ref addedActionIds,
                                                  ref addedSessionId
                                                  );
                    if (log.IsInfoEnabled) log.InfoFormat("Actions are added into Actions. ({0},{1})", addedActionIds,
                                                          addedSessionId);

                    // The session lookup, target choice and new-session handling below follow the
                    // same rules as the single-action Add.
                    var session = ((IPatient)noah.CurrentPatient(Client.InstanceId)).SessionsIF(Client.InstanceId).FindLast(
                        delegate(ISession noahObject) { return noahObject.ID(Client.InstanceId) == addedSessionId; });

                    var targetActions = this;
                    if (Parent.Id != 0
                        && Parent.Id != session.ID(Client.InstanceId)
                        && Parent.Parent.Get(session.ID(Client.InstanceId), false) != null)
                    {
                        targetActions = Parent.Parent.Get(session.ID(Client.InstanceId), false).Actions;
                    }
                    if (log.IsDebugEnabled) log.DebugFormat("Session id of the actions : {0}", targetActions.Parent.Id);

                    // When AddActions returns true, all actions of the batch go into the Actions
                    // of the newly added session. Otherwise they go into the target chosen above.
                    if (result)
                    {
                        if (Utility.IfDate(session.CreateDate(Client.InstanceId),
                                                ((IClientCore)Client.GetNoahClient()).NoahServerTime(Client.InstanceId)))
                        {
                            isNewSession = true;
                            if (log.IsDebugEnabled) log.Debug("The session is created at the server date.");
                        }
                        else
                        {
                            if (log.IsDebugEnabled) log.Debug("The session is not created at the server date.");
                        }
                        Session addedSession = new Session(session, Parent.Parent);
                        Parent.Parent.Add(addedSession);
                        targetActions = new Actions(addedSession);
                        addedSession.Actions = targetActions;
                        if (isNewSession)
                            Parent.Parent.Parent.CurrentSession = addedSession;
                    }

                    // The server session's action list must exist, because each returned id is
                    // looked up in it.
                    if (session.ActionsIF(Client.InstanceId) == null)
                    {
                        log.Error("Actions of the session is null.");
                        throw new InvalidOperationException("Actions of the session is null.");
                    }

                    // The predicate is created once on the first pass and then reused. It reads
                    // the captured local addedActionId, which is reassigned on each pass, so each
                    // Find matches the current id. Example: for returned ids {12, 13}, the first
                    // Find looks for 12 and the second for 13.
                    Predicate<IAction> predicateActions = null;
                    int addedActionId = 0;
                    foreach (int id in addedActionIds)
                    {
                        addedActionId = id;
                        var currentActions = session.ActionsIF(Client.InstanceId);
                        if (predicateActions == null)
                            predicateActions = delegate (IAction noahObject) { return addedActionId == noahObject.ID(Client.InstanceId); };
                        // Find takes the first server action with the id, while the single-action
                        // Add uses FindLast.
                        IAction addedIAction = currentActions.Find(predicateActions);
                        int foundActionId = addedIAction.ID(Client.InstanceId);
                        if (addedActionId != foundActionId)
                        {
                            log.ErrorFormat("Invalid action id. Added action id is {0}, but found action id is {1}.",
                                            addedActionId, foundActionId);
                            throw new InvalidOperationException("Add action failed ! Invalid action id !");
                        }
                        // Each server action is wrapped and stored in the order of the ids the
                        // server returned. An earlier action stays stored if a later id fails the
                        // check above.
                        Action addedAction = new Action(addedIAction, targetActions);
                        targetActions.AddLocal(addedAction);
                    }
                    return;
                }
            }
            catch (Exception exception)
            {
                if (log.IsFatalEnabled) log.Fatal(exception);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event processing end: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                log4net.ThreadContext.Stacks["Client"].Pop();
            }
        }

        /// <summary>
        /// Turns the action array into parallel arrays for AddActions, so index i of every array
        /// describes items[i]. Example: three items give arrays of length 3, and formats[1] is
        /// items[1].DataType.Format.
        /// </summary>
        private void BuildActionArrays(Action[] items, ref string[] descriptions, ref short[] types,
                                       ref short[] formats, ref short[] formatsExt, ref int[] modules,
                                       ref short[] codes, ref byte[][] publicData, ref byte[][] privateData,
                                       ref int[][] referencedActions, ref bool[] hiddens,
                                       ref DateTime[] actionGroups, ref int[] addedActionIds)
        {
            descriptions = new string[items.Length];
            types = new short[items.Length];
            formats = new short[items.Length];
            formatsExt = new short[items.Length];
            modules = new int[items.Length];
            codes = new short[items.Length];
            publicData = new byte[items.Length][];
            privateData = new byte[items.Length][];
            referencedActions = new int[items.Length][];
            hiddens = new bool[items.Length];
            actionGroups = new DateTime[items.Length];
            // The output id array is reset to null here and is filled later by the server through
            // AddActions.
            addedActionIds = null;

            int index = 0;
            foreach (Action action in items)
            {
                descriptions[index] = action.Description;
                types[index] = action.DeviceType;
                formats[index] = action.DataType.Format;
                formatsExt[index] = action.DataType.FormatExt;
                // The actions are stored for the connected module, as in the single Add.
                modules[index] = Client.ModuleId;
                codes[index] = action.DataType.Code;
                hiddens[index] = action.Hidden;
                actionGroups[index] = action.ActionGroup;
                publicData[index] = action.GetPublicData();
                privateData[index] = action.GetPrivateData();
                // Referenced ids are copied into a new array per action, so the array sent to the
                // server is separate from the action's own array. Example: ReferencedActions {5,
                // 9} gives referencedActions[i] = {5, 9}. An action without references leaves null
                // at its index.
                int indexRef = 0;
                if (action.ReferencedActions != null)
                {
                    int[] actionReferences = action.ReferencedActions;
                    referencedActions[index] = new int[actionReferences.Length];
                    foreach (int i in actionReferences)
                        referencedActions[index][indexRef++] = i;
                }
                index++;
            }
        }
        /// <summary>
        ///     <para>서브시스템에 자료를 저장하기 위하여 Actions 컬렉션에 여러개의 Action 인스턴스들을 추가합니다.</para>
        /// </summary>
        /// <param name="items">컬렉션에 추가할 Action 인스턴스입니다.</param>
        /// <remarks>
        ///		<para>
        /// 서버에 자료를 저장하지 않고 Actions 컬렉션에 Action을 추가하는 경우에는 서브시스템의 클래스에서 이 메소드를 호출합니다.
        ///           클라이언트측에서 Actions.Add 메소드 호출에 의해 NOAH 서버로 송신하지 않고 클라이언트측의 Actions 컬렉션에 Action을 추가합니다.
        ///           서버에는 자료가 저장되지 않았기 때문에 서버로부터 자료를 다시 받을 경우 자료는 지워지게 됩니다.
        ///       </para>
        /// </remarks>
        /// <seealso cref="Privevex.Noah.Modules.Action"/>
        /// <seealso cref="Privevex.Noah.Modules.Session"/>
        ///
        internal void AddLocal(Action[] items)
        {
            if (log.IsDebugEnabled) log.DebugFormat("Event generated : {0}",
                System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                lock (Client.GetModuleSyncRoot())
                {

                    if (log.IsDebugEnabled) log.DebugFormat("Parameters : {0}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name);
                    // Items are added one by one in array order without validation or a server
                    // call. If base.Add throws partway, the items already added stay in the list.
                    foreach (Action item in items)
                    {
                        base.Add(item);
                        if (log.IsInfoEnabled) log.InfoFormat("Added action id : {0}", item.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                if (log.IsFatalEnabled) log.Fatal(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event processing end: {0}",
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Collects actions of the current patient whose ReferencedActions contain the given
        /// action's Id. With returnAtFirst set, it stops and returns as soon as one is found.
        /// </summary>
        private List<Action> FindReferencingActions(Action action, bool returnAtFirst)
        {
            List<Action> returnValue = new List<Action>();
            // The patient is reached through the session and the session list. A missing patient,
            // a null session list or an empty one gives an empty result, which callers treat as no
            // references.
            Patient currentPatient = Parent.Parent.Parent;
            if (currentPatient == null)
                return returnValue;
            if (currentPatient.Sessions == null)
                return returnValue;
            if (currentPatient.Sessions.Count == 0)
                return returnValue;
            
            var numSessions = currentPatient.Sessions.Count;
            // Every session of the patient is scanned, not only this collection's session, so a
            // reference from an action in another session also blocks removal.
            for (int sessionIndex = 0; sessionIndex < numSessions; ++sessionIndex)
            {
                Session session = currentPatient.Sessions[sessionIndex];
                if (session.Actions != null && session.Actions.Count != 0)
                {
                        var sessionActionsCount = session.Actions.Count;
                        for (int actionIndex = 0; actionIndex < sessionActionsCount; actionIndex++)
                    {
                        Action otherAction = session.Actions[actionIndex];
                        // Actions with no references are skipped, as is any action with the same
                        // Id as the one being checked, so a self-reference does not count.
                        if (!(otherAction.ReferencedActions == null || otherAction.ReferencedActions.Length == 0
                            || action.Id == otherAction.Id))
                        {
                            foreach (var referencedId in otherAction.ReferencedActions)
                            {
                                // Example: the action has Id 4 and another action references {2,
                                // 4}, so that action is added. If an action lists 4 twice and
                                // returnAtFirst is false, it is added twice.
                                if (action.Id == referencedId)
                                {
                                    returnValue.Add(otherAction);
                                    if (returnAtFirst)
                                        return returnValue;
                                }
                            }
                        }
                    }
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Actions 컬렉션에 index인자에 해당하는 Action 인스턴스를 컬렉션에서 지웁니다.
        /// </summary>
        /// <param name="index">Actions 컬렉션에서 지울 인스턴스가 있는 위치입니다.</param>
        /// <exception cref="System.InvalidOperationException" >
        ///     <para>현재 모듈이 해당 Action을 삭제할 수 없는 경우</para>
        ///		<para>다른 Action이 해당 Action을 참조하고 있는 경우</para>
        ///     <para>에 발생됩니다.</para>
        /// </exception>
        /// <remarks>
        ///		<para>진료기록을 삭제하는 경우에는 이 메소드를 호출합니다.
        ///           클라이언트측에서 Actions.RemoveAt 메소드 호출에 의해 NOAH 서버로 송신하여 서버로부터 자료를 삭제하고
        ///           클라이언트의 Actions 컬렉션에서 Action 인스턴스를 지웁니다.</para>
        /// </remarks>
        /// <seealso cref="Privevex.Noah.Modules.Action"/>
        /// <seealso cref="Privevex.Noah.Modules.Session"/>
        public new void RemoveAt(int index)
        {
            if (log.IsDebugEnabled) log.DebugFormat("Event generated : {0}",
                System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                lock (Client.GetModuleSyncRoot())
                {
                    // Both module ids are read only to build the error message below.
                    int moduleId = Client.ModuleId;
                    int ownerModuleId = base[index].ModuleId;
                    // Only an action that belongs to the current module may be removed. Otherwise
                    // the removal stops here and nothing changes on the server or locally.
                    if (!base[index].BelongsToCurrentModule())
                        throw new InvalidOperationException(string.Format(
                            "Module({0}) cannot remove the action of module({1}).", moduleId, ownerModuleId));
                    // returnAtFirst is true because only the existence of a referencing action
                    // matters, not how many there are.
                    if (FindReferencingActions(base[index], true).Count > 0)
                        throw new InvalidOperationException("The action is referenced by other actions.");
                    // The id is taken before removal so it can still be used for the local removal
                    // and the log line.
                    int actionId = base[index].Id;
                    // The action is removed on the server first and from the local list second, so
                    // if the server call throws the local list is left unchanged. The index counts
                    // the shown actions, so the action is removed from the whole list by its id.
                    base[index].ClientActionIF.Remove(Client.InstanceId);
                    base.Remove(actionId);
                    if (log.IsInfoEnabled) log.InfoFormat("Deleted action id : {0}", actionId);
                    return;
                }
            }
            catch (Exception ex)
            {
                if (log.IsFatalEnabled) log.Fatal(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event processing end: {0}",
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
		/// <summary>
		/// 	<para>지정된 Id를 가진 Action 객체를 리스트에서 제거합니다.</para>
		/// </summary>
		/// <param name="actionId">제거할 Action 객체의 Id 입니다.</param>
        /// <exception cref="System.InvalidOperationException" >
        ///     <para>현재 모듈이 해당 Action을 삭제할 수 없는 경우</para>
        ///		<para>다른 Action이 해당 Action을 참조하고 있는 경우</para>
        ///     <para>에 발생됩니다.</para>
        /// </exception>
        /// <remarks>
        ///		<para>진료기록을 삭제하는 경우에는 이 메소드를 호출합니다.
        ///           클라이언트측에서 Remove 메소드 호출에 의해 NOAH 서버로 송신하여 서버로부터 자료를 삭제하고
        ///           클라이언트의 Actions 컬렉션에서 Action 인스턴스를 지웁니다.</para>
        /// </remarks>
        /// <seealso cref="Privevex.Noah.Modules.Action"/>
        /// <seealso cref="Privevex.Noah.Modules.Session"/>
		public void Remove(int actionId)
		{
            if (log.IsDebugEnabled) log.DebugFormat("Event generated : {0}",
                System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                lock (Client.GetModuleSyncRoot())
                {
                    // The action is found by id, not by position, and the same ownership and
                    // reference checks as RemoveAt follow.
                    Action action = Get(actionId, false);
                    int moduleId = Client.ModuleId;
                    int ownerModuleId = action.ModuleId;
                    if (!action.BelongsToCurrentModule())
                        throw new InvalidOperationException(string.Format(
                            "Module({0}) cannot remove the action of module({1}).", moduleId, ownerModuleId));
                    if (FindReferencingActions(action, true).Count > 0)
                        throw new InvalidOperationException("The action is referenced by other actions.");
                    int removedActionId = action.Id;
                    // The server delete runs before the local removal, so a throwing server call
                    // leaves the local list unchanged.
                    action.ClientActionIF.Remove(Client.InstanceId);
                    base.Remove(action.Id);
                    if (log.IsInfoEnabled) log.InfoFormat("Deleted action id : {0}", removedActionId);
                }
            }
            catch (Exception ex)
            {
                if (log.IsFatalEnabled) log.Fatal(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event processing end: {0}",
                                                        System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
		}

        /// <summary>
        /// 	<para>서버에 송신하지 않고 Actions 컬렉션에서 Action 인스턴스를 제거합니다.</para>
        /// </summary>
        /// <param name="action">컬렉션에서 제거할 Action 인스턴스입니다.</param>
        /// <remarks>
        ///		<para>서버의 자료를 삭제하지 않고 Actions 컬렉션에서 Action을 제거하는 경우에는 서브시스템의 클래스에서 이 메소드를 호출합니다.</para>
        /// </remarks>
        internal bool RemoveLocal(Action action)
        {
            if (log.IsDebugEnabled) log.DebugFormat("Event generated : {0}",
                System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                lock (Client.GetModuleSyncRoot())
                {
                    // An Action argument resolves to an inherited Remove overload rather than
                    // Remove(int) above. There is no server delete and no ownership or reference
                    // check, and the collection's bool result is returned as is.
                    bool returnValue = Remove(action);
                    if (log.IsInfoEnabled) log.InfoFormat("Returned value : {0}",
                        returnValue);
                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                if (log.IsFatalEnabled) log.Fatal(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Event processing end: {0}",
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion methods
    }
}
