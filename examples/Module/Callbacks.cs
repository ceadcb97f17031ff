using System;
using System.Collections.Generic;
using Privevex.Noah.ClientIF;

// Noah's callbacks: what Noah asks the running module before it switches patient or closes.
partial class Program
{
    /// <summary>switch FIRST,LAST: Noah's screen creates that patient and switches to it, after
    /// asking the connected modules.</summary>
    static void Command_switch(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        string[] name = args[0].Split(',');
        int patientId = NoahScreens.CreatePatient(name[0], name[1], new DateTime(1960, 1, 1));
        Console.WriteLine("Noah switched to patient {0}: {1}", patientId, NoahScreens.SwitchPatient(patientId));
    }

    /// <summary>close: Noah asks the connected modules whether it may close.</summary>
    static void Command_close(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        Console.WriteLine("Noah may close: {0}", NoahScreens.AskToClose());
    }
}
