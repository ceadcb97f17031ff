using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Action = Privevex.Noah.Modules.Action;
using NoahProperties = Privevex.Noah.Modules.NoahProperties;

// Plays a fitting module, started the way Noah starts one: the "/Name:value" arguments are the
// launch command line (Util.MakeCmdLineModuleAPI's format), which ModuleAPI reads itself. The
// other arguments are the example's own:
//   --patient=FIRST,LAST  --user=NAME,INITIALS   as Noah's screens would: create and make current
//   COMMAND [ARGS]                               what the module does once connected: the
//                                                method Command_COMMAND of this class
//
// Module.exe /ModuleID:3145753 [/ActionID:N ...] [--patient=..] [--user=..] [COMMAND ARGS]
partial class Program : ICallbackHandler
{
    public bool CanSwitchPatient()
    {
        Console.WriteLine("callback: Noah asks to switch patient -> yes");
        return true;
    }

    public bool AcceptToDisconnect()
    {
        Console.WriteLine("callback: Noah asks to disconnect -> yes");
        return true;
    }

    static int Main(string[] args)
    {
        // Arguments starting with "/" stay out of this list because ModuleAPI reads the launch
        // command line itself.
        var words = args.Where(a => !a.StartsWith("/")).ToList();
        // ToList takes a copy, because words.Remove inside the loop would otherwise change the
        // list being enumerated and make the enumerator throw.
        foreach (string option in words.Where(a => a.StartsWith("--")).ToList())
        {
            // With no '=', IndexOf gives -1, so the value starts at index 0 and is the whole
            // option.
            string[] value = option.Substring(option.IndexOf('=') + 1).Split(',');
            if (option.StartsWith("--patient="))
                NoahScreens.SelectPatient(NoahScreens.CreatePatient(value[0], value[1], new DateTime(1950, 1, 1)));
            else if (option.StartsWith("--user="))
                NoahScreens.SelectUser(NoahScreens.CreateUser(value[0], value[1]));
            // Options are removed so that the first remaining word is the command.
            words.Remove(option);
        }

        var api = new Privevex.Noah.Modules.ModuleAPI();
        LaunchInfo launch = api.GetLaunchInfo();
        if (launch == null)
        {
            Console.WriteLine("launch command line not understood (ModuleAPI logged it); no launch info");
            return 1;
        }
        // A launch without a module id connects as module 0.
        int moduleId = launch.ModuleId ?? 0;
        try
        {
            api.Connect(moduleId, new Program());
        }
        catch (Exception ex)
        {
            Console.WriteLine("connect {0} failed: {1}", moduleId, ex.Message);
            return 1;
        }
        Console.WriteLine("connected as module {0}; launch info: action {1}, unbound action {2}, action group {3}, print {4}",
            moduleId, launch.Action == null ? "-" : launch.Action.Id.ToString(), launch.UnboundAction == null ? "-" : launch.UnboundAction.Id.ToString(),
            launch.ActionGroup, launch.Print);
        try
        {
            Run(api, words);
        }
        catch (Exception ex)
        {
            // method.Invoke wraps whatever the command throws in a TargetInvocationException, so
            // the inner exception carries the command's own message.
            Console.WriteLine("error: {0}", (ex is TargetInvocationException ? ex.InnerException : ex).Message);
        }
        // Command errors are caught above, so Disconnect is reached after a failed command too.
        api.Disconnect();
        Console.WriteLine("disconnected");
        return 0;
    }

    static void Run(Privevex.Noah.Modules.ModuleAPI api, List<string> words)
    {
        // With no words left, the command defaults to "show".
        string command = words.FirstOrDefault() ?? "show";
        // A command must be a private static method named Command_ plus the word, taking
        // (ModuleAPI, List<string>); the word is matched case-sensitively.
        MethodInfo method = typeof(Program).GetMethod("Command_" + command, BindingFlags.Static | BindingFlags.NonPublic);
        if (method == null)
        {
            Console.WriteLine("unknown command " + command);
            return;
        }
        // The command receives only the words after its own name.
        method.Invoke(null, new object[] { api, words.Skip(1).ToList() });
    }

    /// <summary>The current patient, user and session, and the session's actions.</summary>
    static void Command_show(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        NoahProperties noah = Privevex.Noah.Modules.ModuleAPI.GetNoahProperties();
        Console.WriteLine("Noah alive: {0}; server {1}, client {2}; blobs public {3}, private {4}, setup {5}, manufacturer {6}; modules can set patient: {7}",
            api.IsNoahAlive(), Version(noah.ServerVersion), Version(noah.ClientVersion), noah.MaxBigBlobSize, noah.MaxSmallBlobSize,
            noah.MaxSetupBlobSize, noah.MaxManufacturerBlobSize, noah.ModulesCanSetPatient);
        Patient patient = api.CurrentPatient;
        User user = api.CurrentUser;
        Console.WriteLine("patient: {0}", patient == null ? "none" : patient.Id + " " + patient.FirstName + " " + patient.LastName);
        Console.WriteLine("user: {0}", user == null ? "none" : user.Name + " (" + user.Initials + ")");
        Session session = api.CurrentSession;
        Console.WriteLine("session: {0}", session == null ? "none" : session.Id + " of " + session.CreateDate.ToString("yyyy-MM-dd"));
        if (session != null)
            foreach (Action action in session.Actions)
                Console.WriteLine("  action {0}: {1} (module {2}, {3})", action.Id, action.Description, action.ModuleId, action.UserInitials);
    }

    static string Version(NoahProperties.NoahVersion version)
    {
        // A missing version prints as "-".
        return version == null ? "-" : string.Join(".", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
    }
}
