using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Action = Privevex.Noah.Modules.Action;

// The module's context (patient, user, sessions, actions) and adding actions.
partial class Program
{
    /// <summary>context: the current patient, user and session, and the patient's sessions with their actions.</summary>
    static void Command_context(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        Patient patient = api.CurrentPatient;
        User user = api.CurrentUser;
        Console.WriteLine("language {0}, region {1}, edit old actions {2}, eTONA {3}", api.LanguageId, api.RegionId, api.EditOldActionsAllowed, api.eTONAInstalled);
        Console.WriteLine("action categories: {0}", api.ActionCategories.Count);
        Console.WriteLine("user: {0}", user == null ? "none" : user.Name + " (" + user.Initials + ")");
        if (patient == null)
        {
            Console.WriteLine("patient: none");
            return;
        }
        Console.WriteLine("patient {0}: {1} {2}, born {3:yyyy-MM-dd}", patient.Id, patient.FirstName, patient.LastName, patient.BirthDate);
        Session current = api.CurrentSession;
        // An Id of 0 means today's session has no stored action yet.
        Console.WriteLine("current session: {0}", current.Id == 0 ? "none yet (today's opens with the first action)" : current.Id + " of " + current.CreateDate.ToString("yyyy-MM-dd"));
        foreach (Session session in patient.Sessions)
        {
            Console.WriteLine("session {0} of {1:yyyy-MM-dd}: {2} action(s)", session.Id, session.CreateDate, session.Actions.Count);
            foreach (Action action in session.Actions)
            {
                PrintAction(action);
            }
        }
    }

    static void PrintAction(Action action)
    {
        // Actions without public data print an empty data string.
        byte[] data = action.GetPublicData();
        Console.WriteLine("  action {0} \"{1}\" by {2}, module {3}, data type {4}/{5}, made {6:yyyy-MM-dd HH:mm:ss}, data \"{7}\"",
            action.Id, action.Description, action.UserInitials, action.ModuleId, action.DataType.Code, action.DataType.Format,
            action.CreateDate, data == null ? "" : Encoding.UTF8.GetString(data));
    }

    /// <summary>add DESCRIPTION [DATA ...]: stores an action in today's session (data type 129, format 100, as the module registers it).</summary>
    static void Command_add(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        int id = api.CurrentSession.Actions.Add(NewAction(args));
        // CurrentSession is read again after Add, so the id printed is that of the session the
        // action went into.
        Console.WriteLine("added action {0} to session {1}", id, api.CurrentSession.Id);
    }

    /// <summary>addon YYYY-MM-DD DESCRIPTION [DATA ...]: stores an action in the session of that day.</summary>
    static void Command_addon(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        // DateTime.Parse uses the current culture; the YYYY-MM-DD form is accepted by the usual
        // cultures.
        DateTime date = DateTime.Parse(args[0]);
        api.CurrentPatient.AddNonCurrentAction(date, NewAction(args.Skip(1).ToList()));
        // Last throws if the patient has no session on that day; the newest such session is used,
        // and the action just added is taken to be the last in its list.
        Session session = api.CurrentPatient.Sessions.Cast<Session>().Last(s => s.CreateDate.Date == date.Date);
        Console.WriteLine("added action {0} to session {1} of {2:yyyy-MM-dd}", session.Actions[session.Actions.Count - 1].Id, session.Id, session.CreateDate);
    }

    static Action NewAction(List<string> args)
    {
        var action = new Action();
        // With no arguments at all, the description is null.
        action.Description = args.FirstOrDefault();
        // These numbers must match the data type the module registers (code 129, format 100), or
        // the action will not be the module's own type.
        action.DataType = new DataType(129, 100, 0);
        // The data words are joined with single spaces inside a <data> element, e.g. "add Test a
        // b" stores "<data>a b</data>".
        action.SetPublicData(Encoding.UTF8.GetBytes("<data>" + string.Join(" ", args.Skip(1)) + "</data>"));
        return action;
    }
}
