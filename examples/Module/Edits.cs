using System;
using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.Modules;
using Action = Privevex.Noah.Modules.Action;

// Editing and removing the actions of the current patient.
partial class Program
{
    static Action FindAction(Privevex.Noah.Modules.ModuleAPI api, string id)
    {
        Action action = api.CurrentPatient.Sessions.SelectMany(s => s.Actions).FirstOrDefault(a => a.Id.ToString() == id);
        if (action == null)
        {
            throw new ArgumentException("the patient has no action " + id);
        }
        return action;
    }

    /// <summary>describe ID TEXT: changes the action's description; Noah archives the earlier version.</summary>
    static void Command_describe(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        Action action = FindAction(api, args[0]);
        action.Description = string.Join(" ", args.Skip(1));
        Console.WriteLine("action {0} is now \"{1}\" (modified {2:yyyy-MM-dd HH:mm:ss}); archived versions: {3}",
            action.Id, action.Description, action.LastModifiedDate, action.GetArchivedActionsCount());
        foreach (Action archived in action.GetArchivedActions())
        {
            Console.WriteLine("  was \"{0}\" until {1:yyyy-MM-dd HH:mm:ss}", archived.Description, archived.LastModifiedDate);
        }
    }

    /// <summary>remove ID: removes the action from Noah and from its session.</summary>
    static void Command_remove(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        Action action = FindAction(api, args[0]);
        action.Parent.Remove(action.Id);
        Console.WriteLine("removed action {0}; its session now has {1} action(s)", action.Id, action.Parent.Count);
    }
}
