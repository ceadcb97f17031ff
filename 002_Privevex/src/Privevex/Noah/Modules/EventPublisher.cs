/*
 * Turns incoming event data into NotifyEventArgs and raises them to the subscribers of the Notify
 * event. Publish calls getNotifyEventArgs, which maps the numeric event type to a
 * NotificationType, throws on types it does not accept, and leaves the rest as None. Publish drops
 * None results after logging them and hands the others to ModuleAPI.EventInvoker.RaiseEvent.
 * Subscribers are kept in one EventHandlerList under a private key, and _padlock guards adding and
 * removing them.
 */
using System;
using System.ComponentModel;
using log4net;
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// A generic event publisher. Publishes event whenever Publish() is called.
    /// </summary>
    public partial class EventPublisher : global::ModuleAPI.Contracts.INotifier
    {
        /// <summary>
        /// One logger is shared by all instances and is named after the declaring type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Serializes the Notify add and remove accessors so that concurrent subscribe and
        /// unsubscribe calls do not interleave on the handler list.
        /// </summary>
        private readonly object _padlock = new object();

        /// <summary>
        /// Holds the Notify subscribers. All handlers are combined under the single _notifyEventKey
        /// entry instead of a delegate field.
        /// </summary>
        private readonly EventHandlerList _notificationSubscribers = new EventHandlerList();

        /// <summary>
        /// Private identity key for the Notify entry in _notificationSubscribers. Only reference
        /// identity matters, so a plain object is used.
        /// </summary>
        private readonly object _notifyEventKey = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        public EventPublisher()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Custom accessors route subscriptions into the EventHandlerList under the lock instead of
        /// a compiler-generated backing field.
        /// </summary>
        public event EventHandler Notify
        {
            add
            {
                lock (_padlock)
                {
                    // The level check avoids resolving the message string when debug logging is
                    // off.
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(Module.GetString(37074));
                    }
                    // Combines value with any handlers already stored under the key, so
                    // subscribing the same handler twice makes it run twice.
                    _notificationSubscribers.AddHandler(_notifyEventKey, value);
                }
            }
            remove
            {
                lock (_padlock)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(Module.GetString(37132));
                    }
                    // Removes one matching occurrence of value from the combined delegate.
                    _notificationSubscribers.RemoveHandler(_notifyEventKey, value);
                }
            }
        }

        /// <summary>
        /// Publishes events
        /// </summary>
        /// <param name="e">the event data that needs to be published</param>
        internal void Publish(INCEventArgs e)
        {
            // The conversion runs outside the try block. An ArgumentOutOfRangeException for a
            // rejected event type therefore reaches the caller of Publish instead of being logged
            // as fatal here.
            NotifyEventArgs notifyEventArgs = getNotifyEventArgs(e);
            try
            {
                // Event types that are accepted but have no mapping arrive here as None. They are
                // logged at info level and not raised. For example, type 9 ends here.
                if (notifyEventArgs.Notification == NotificationType.None)
                {
                    if (Log.IsInfoEnabled)
                    {
                        Log.InfoFormat(Module.GetString(37194), notifyEventArgs.Notification, notifyEventArgs.ActionId, notifyEventArgs.SessionId);
                    }
                    return;
                }

                if (Log.IsInfoEnabled)
                {
                    Log.InfoFormat(Module.GetString(37302), notifyEventArgs.Notification, notifyEventArgs.ActionId, notifyEventArgs.SessionId);
                }
                // The indexer returns the combined delegate stored under _notifyEventKey. This
                // publisher is passed as the sender and the converted args as the event data.
                global::ModuleAPI.EventInvoker.RaiseEvent(_notificationSubscribers[_notifyEventKey], new object[] { this, notifyEventArgs });
            }
            catch (Exception ex)
            {
                // Failures while raising, including exceptions thrown by subscriber handlers, are
                // logged and swallowed, so Publish returns normally.
                Log.Fatal(Module.GetString(37408), ex);
            }
        }

        /// <summary>
        /// Returns a <see cref="NotifyEventArgs"/> with appropriate notification.
        /// </summary>
        /// <param name="e">the event data that needs to be converted to <see cref="NotifyEventArgs"/></param>
        private static NotifyEventArgs getNotifyEventArgs(INCEventArgs e)
        {
            // Identity fields are copied first, so every returned args object carries the source
            // ActionId, SessionId and ManufacturerId whatever the notification.
            NotifyEventArgs notifyEventArgs = new NotifyEventArgs();
            notifyEventArgs.ActionId = e.ActionId;
            notifyEventArgs.SessionId = e.SessionId;
            notifyEventArgs.ManufacturerId = e.ManufacturerID;
            // None is the starting value, so any case that only breaks returns None.
            notifyEventArgs.Notification = NotificationType.None;

            NCEventType eventType = e.EventType;
            // The switch works on the integer value of the enum rather than its named members.
            // Several codes share one notification: 13, 17 and 18 map to UnboundActionUpdated, 14
            // and 16 to UnboundActionRemoved, 23 to 25 to UserUpdated, and 27, 55 and 56 to
            // PatientUpdated.
            switch ((int)eventType)
            {
                case 0:
                    notifyEventArgs.Notification = NotificationType.None;
                    break;
                case 2:
                    notifyEventArgs.Notification = NotificationType.ActionAdded;
                    break;
                case 3:
                    notifyEventArgs.Notification = NotificationType.ActionsAdded;
                    break;
                case 4:
                    notifyEventArgs.Notification = NotificationType.ActionUpdated;
                    break;
                case 5:
                    notifyEventArgs.Notification = NotificationType.ActionRemoved;
                    break;
                case 6:
                    notifyEventArgs.Notification = NotificationType.ActionRestored;
                    break;
                case 7:
                    notifyEventArgs.Notification = NotificationType.ActionPurged;
                    break;
                case 10:
                    notifyEventArgs.Notification = NotificationType.SessionAdded;
                    break;
                case 11:
                    notifyEventArgs.Notification = NotificationType.SessionRemoved;
                    break;
                case 12:
                    notifyEventArgs.Notification = NotificationType.UnboundActionAdded;
                    break;
                case 13:
                    notifyEventArgs.Notification = NotificationType.UnboundActionUpdated;
                    break;
                case 14:
                    notifyEventArgs.Notification = NotificationType.UnboundActionRemoved;
                    break;
                case 15:
                    notifyEventArgs.Notification = NotificationType.UnboundActionRestored;
                    break;
                case 16:
                    notifyEventArgs.Notification = NotificationType.UnboundActionRemoved;
                    break;
                case 17:
                    notifyEventArgs.Notification = NotificationType.UnboundActionUpdated;
                    break;
                case 18:
                    notifyEventArgs.Notification = NotificationType.UnboundActionUpdated;
                    break;
                case 20:
                    notifyEventArgs.Notification = NotificationType.LanguageChanged;
                    break;
                case 21:
                    notifyEventArgs.Notification = NotificationType.RegionChanged;
                    break;
                case 22:
                    notifyEventArgs.Notification = NotificationType.UserChanged;
                    break;
                case 23:
                    notifyEventArgs.Notification = NotificationType.UserUpdated;
                    break;
                case 24:
                    notifyEventArgs.Notification = NotificationType.UserUpdated;
                    break;
                case 25:
                    notifyEventArgs.Notification = NotificationType.UserUpdated;
                    break;
                case 26:
                    notifyEventArgs.Notification = NotificationType.PatientChanged;
                    break;
                case 27:
                    notifyEventArgs.Notification = NotificationType.PatientUpdated;
                    break;
                case 36:
                    notifyEventArgs.Notification = NotificationType.SafeToClose;
                    break;
                case 46:
                    notifyEventArgs.Notification = NotificationType.ModuleDisconnect;
                    break;
                case 52:
                    notifyEventArgs.Notification = NotificationType.MustDisconnect;
                    break;
                case 53:
                    notifyEventArgs.Notification = NotificationType.CanSwitchPatientCanceled;
                    break;
                case 54:
                    notifyEventArgs.Notification = NotificationType.StateReestablished;
                    break;
                case 55:
                    notifyEventArgs.Notification = NotificationType.PatientUpdated;
                    break;
                case 56:
                    notifyEventArgs.Notification = NotificationType.PatientUpdated;
                    break;
                case 57:
                    notifyEventArgs.Notification = NotificationType.ResumeSuspendStartRecover;
                    break;
                case 58:
                    notifyEventArgs.Notification = NotificationType.ResumeSuspendEndRecover;
                    break;
                case 61:
                    notifyEventArgs.Notification = NotificationType.ManufacturerSetupChanged;
                    break;
                // These codes are accepted but not forwarded. They break with Notification still
                // None, and Publish then drops them.
                case 8:
                case 9:
                case 19:
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 34:
                case 35:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 47:
                case 48:
                case 49:
                case 50:
                case 51:
                case 59:
                case 60:
                    break;
                // Codes 1, 33 and 37 to 39, and any value not listed, are rejected. For example,
                // type 33 is logged at debug level and then throws ArgumentOutOfRangeException.
                case 1:
                case 33:
                case 37:
                case 38:
                case 39:
                default:
                    if (Log.IsDebugEnabled)
                    {
                        Log.DebugFormat(Module.GetString(37486), e.EventType);
                    }
                    throw new ArgumentOutOfRangeException(Module.GetString(37542), string.Format(Module.GetString(37554), e.EventType));
            }

            // Only mapped or accepted codes reach this point. For example, type 24 is logged here
            // as converting to UserUpdated and is returned for Publish to raise.
            if (Log.IsDebugEnabled)
            {
                Log.DebugFormat(Module.GetString(37680), e.EventType, notifyEventArgs.Notification);
            }
            return notifyEventArgs;
        }
    }
}
