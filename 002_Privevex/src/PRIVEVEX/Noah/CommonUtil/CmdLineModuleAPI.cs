using System;
using System.Collections.Generic;
using System.Globalization;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// The launch values on a module's command line, one "/Name:value" argument each:
    /// /ModuleID, /ActionID, /UnboundActionID, /ArchivedActionID, /ActionGroup and /Print.
    /// A value that is not given stays null.
    /// </summary>
    public class CmdLineModuleAPI
    {
        public int? ModuleID { get; private set; }
        public int? ActionID { get; private set; }
        public int? UnboundActionID { get; private set; }
        public int? ArchivedActionID { get; private set; }
        public DateTime? ActionGroup { get; private set; }
        public bool? Print { get; private set; }

        public CmdLineModuleAPI(int moduleId, int? actionId, int? unboundActionId, int? archivedActionId, DateTime? actionGroup, bool? print)
        {
            ModuleID = moduleId;
            ActionID = actionId;
            UnboundActionID = unboundActionId;
            ArchivedActionID = archivedActionId;
            ActionGroup = actionGroup;
            Print = print;
        }

        /// <summary>
        /// Reads the process's arguments; the first is the program itself. Arguments that do not
        /// start with "/" are the module's own and are left alone; a "/" argument that is not one
        /// of the launch values, or a value that does not parse, throws ArgumentException.
        /// </summary>
        public CmdLineModuleAPI(string[] argv)
        {
            for (int i = 1; i < argv.Length; i++)
            {
                string arg = argv[i];
                if (!arg.StartsWith("/"))
                {
                    continue;
                }
                int colon = arg.IndexOf(':');
                if (colon < 0)
                {
                    throw new ArgumentException("Unknown launch argument: " + arg);
                }
                string name = arg.Substring(1, colon - 1);
                string value = arg.Substring(colon + 1);
                try
                {
                    switch (name)
                    {
                        case "ModuleID": ModuleID = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "ActionID": ActionID = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "UnboundActionID": UnboundActionID = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "ArchivedActionID": ArchivedActionID = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "ActionGroup": ActionGroup = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); break;
                        case "Print": Print = bool.Parse(value); break;
                        default: throw new ArgumentException("Unknown launch argument: " + arg);
                    }
                }
                catch (FormatException ex)
                {
                    throw new ArgumentException("Bad launch argument: " + arg, ex);
                }
            }
        }
    }

    public static class Util
    {
        /// <summary>
        /// The command line that CmdLineModuleAPI(string[]) reads back into the same values.
        /// </summary>
        public static string MakeCmdLineModuleAPI(CmdLineModuleAPI cmdLine)
        {
            List<string> args = new List<string>();
            Add(args, "ModuleID", cmdLine.ModuleID);
            Add(args, "ActionID", cmdLine.ActionID);
            Add(args, "UnboundActionID", cmdLine.UnboundActionID);
            Add(args, "ArchivedActionID", cmdLine.ArchivedActionID);
            if (cmdLine.ActionGroup.HasValue)
                args.Add("/ActionGroup:" + cmdLine.ActionGroup.Value.ToString("o", CultureInfo.InvariantCulture));
            if (cmdLine.Print.HasValue)
                args.Add("/Print:" + cmdLine.Print.Value);
            return string.Join(" ", args.ToArray());
        }

        private static void Add(List<string> args, string name, int? value)
        {
            if (value.HasValue)
                args.Add("/" + name + ":" + value.Value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads a command line split into arguments, the program first.
        /// </summary>
        public static CmdLineModuleAPI ParseCmdLineModuleAPI(string[] argv)
        {
            return new CmdLineModuleAPI(argv);
        }
    }
}
