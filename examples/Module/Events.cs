using System;
using System.Collections.Generic;
using System.Threading;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Action = Privevex.Noah.Modules.Action;

// Noah's events: the module subscribes to Notify and prints each notification it gets while
// another module (or Noah's screens) changes Noah's data.
partial class Program
{
    /// <summary>Module 48/26, which plays the other module.</summary>
    const int OtherModuleId = (48 << 16) + 26;

    /// <summary>watch add TEXT | remove ACTIONID | unbound TEXT | unbound-remove ID | COMMAND ARGS:
    /// another module adds or removes an action or unbound action, or another command of this
    /// example runs (e.g. switch); the module prints the notifications, then its sessions and
    /// unbound actions.</summary>
    static void Command_watch(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        var heard = new SemaphoreSlim(0);
        api.EventPublisher.Notify += (sender, e) =>
        {
            var n = (NotifyEventArgs)e;
            Console.WriteLine("notify: {0} action {1} session {2} manufacturer {3}", n.Notification, n.ActionId, n.SessionId, n.ManufacturerId);
            heard.Release();
        };
        // The module's objects must exist to be kept in step.
        Patient patient = api.CurrentPatient;
        switch (args[0])
        {
            case "add": Console.WriteLine("another module adds action {0}", NoahScreens.AddAction(OtherModuleId, args[1])); break;
            case "remove": NoahScreens.RemoveAction(int.Parse(args[1]), false); break;
            case "unbound": Console.WriteLine("another module adds unbound action {0}", NoahScreens.AddUnboundAction(OtherModuleId, args[1])); break;
            case "unbound-remove": NoahScreens.RemoveAction(int.Parse(args[1]), true); break;
            default: Run(api, args); break;
        }
        while (heard.Wait(500))
        {
        }
        if (patient != null)
            foreach (Session session in patient.Sessions)
            {
                Console.WriteLine("session {0} of {1}:", session.Id, session.CreateDate.ToString("yyyy-MM-dd"));
                foreach (Action action in session.Actions)
                    Console.WriteLine("  action {0}: {1} (module {2})", action.Id, action.Description, action.ModuleId);
            }
        foreach (UnboundAction action in api.UnboundActionCollection)
            Console.WriteLine("unbound action {0}: {1} (module {2})", action.Id, action.Description, action.ModuleId);
    }
}
