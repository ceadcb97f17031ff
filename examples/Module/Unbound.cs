using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;

// The user's unbound actions (actions bound to no patient):
//   uadd DESCRIPTION [CODE/FORMAT]        the module adds one (data type 129/100 unless given)
//   ulist [FROM TO]                       all of them, or those made from FROM to TO (yyyy-MM-dd[THH:mm])
//   uedit ID DESCRIPTION                  the module changes one's description; Noah archives the old
//   uremove ID                            the module removes one
//   ugive MODULEID DATE DESCRIPTION       Noah side: an unbound action that module made on DATE
//                                         (found by the module on its next start)
partial class Program
{
    static void Command_uadd(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        short[] type = (args.Count > 1 ? args[1] : "129/100").Split('/').Select(short.Parse).ToArray();
        var action = new UnboundAction { Description = args[0], DataType = new DataType(type[0], type[1], 0) };
        action.SetPublicData(new byte[] { 1, 2, 3 });
        api.UnboundActionCollection.Add(action);
        Console.WriteLine("added:");
        PrintUnbound(api.UnboundActionCollection.Last());
    }

    static void Command_ulist(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        IEnumerable<UnboundAction> actions = api.UnboundActionCollection;
        if (args.Count == 2)
        {
            actions = api.UnboundActions(ParseDate(args[0]), ParseDate(args[1]));
            Console.WriteLine("unbound actions made from {0} to {1}:", args[0], args[1]);
        }
        else
        {
            Console.WriteLine("all unbound actions:");
        }
        foreach (UnboundAction action in actions)
        {
            PrintUnbound(action);
        }
    }

    static void Command_uedit(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        UnboundAction action = api.UnboundActionCollection.First(a => a.Id == int.Parse(args[0]));
        action.Description = args[1];
        PrintUnbound(action);
        Console.WriteLine("  archived versions: {0}", action.GetArchivedActionsCount());
        foreach (UnboundAction archived in action.GetArchivedActions())
        {
            Console.Write("  archived:");
            PrintUnbound(archived);
        }
    }

    static void Command_uremove(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        api.UnboundActionCollection.Remove(int.Parse(args[0]));
        Console.WriteLine("removed {0}; {1} left", args[0], api.UnboundActionCollection.Count);
    }

    static void Command_ugive(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        int id = NoahScreens.AddUnboundAction(int.Parse(args[0]), args[2], 129, 100, ParseDate(args[1]));
        Console.WriteLine("Noah: unbound action {0} of module {1} made {2}", id, args[0], args[1]);
    }

    static DateTime ParseDate(string text)
    {
        return DateTime.Parse(text, CultureInfo.InvariantCulture);
    }

    static void PrintUnbound(UnboundAction action)
    {
        Console.WriteLine("  {0} \"{1}\" made {2:yyyy-MM-dd HH:mm} by {3} module {4} type {5}/{6} data {7}", action.Id, action.Description,
            action.CreateDate, action.UserInitials, action.ModuleId, action.DataType.Code, action.DataType.Format,
            BitConverter.ToString(action.GetPublicData() ?? new byte[0]));
    }
}
