/*
 * Carries the details of one launch request for outside code to read. Every property has a public
 * getter but an internal setter, and the constructor is internal, so only code in this assembly
 * creates and fills an instance.
 */
using System;


namespace Privevex.Noah.Modules
{

    /// <summary>
    /// Information about action to be launched.
    /// </summary>
    public class LaunchInfo

    {
        private Action _Action;

        /// <summary>
        /// Assigns nothing, so until assembly code sets them the nullable and object properties
        /// stay null and Print stays false.
        /// </summary>
        internal LaunchInfo()
        {
            
        }

        public Action Action
        {
            get { return _Action; }
            internal set { _Action = value; }
        }

        private UnboundAction _UnboundAction;

        public UnboundAction UnboundAction
        {
            get { return _UnboundAction; }
            internal set { _UnboundAction = value; }
        }


        /// <summary>
        /// Nullable, so null means no module id was assigned.
        /// </summary>
        private int? _ModuleId;

        public int? ModuleId
        {
            get { return _ModuleId; }
            internal set { _ModuleId = value; }
        }

        private object _IMCClient;

        public object IMCClient
        {
            get { return _IMCClient; }
            internal set { _IMCClient = value; }
        }

        private bool _Print;

        public bool Print
        {
            get { return _Print; }
            internal set { _Print = value; }
        }


        /// <summary>
        /// Only stored and returned here; null means no value was set.
        /// </summary>
        private DateTime? _ActionGroup;

        public DateTime? ActionGroup
        {
            get { return _ActionGroup; }
            internal set { _ActionGroup = value; }
        }

        /// <summary>What Noah handed over when the module connected.</summary>
        public object Data { get; internal set; }

        internal object ModuleInfo { get; set; }

        internal object ActionSettings { get; set; }

        internal object ModuleCommands { get; set; }
    }
}
