using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using PatientSetup = Privevex.Noah.Modules.PatientSetup;

// Patient identification and setups:
//   idput TEXT                  ties the module's identification TEXT to the current patient
//   iddel TEXT                  unties it again
//   idfind PATTERN              the patients carrying a matching identification ('*' is any text)
//   pfind FIELD|PATTERN[|...]   the patients whose fields match (e.g. "LastName|Do*")
//   pselect ID [ID ...]         makes the first patient Noah knows of these current, then shows it
//   gui                         asks Noah to show its window
//   psetup [TEXT]               stores TEXT as the current patient's setup for this module, then
//                               lists the patient's setups of this module and of the company's modules
//   msput MANUFACTURER KEY TEXT stores a manufacturer setup
//   msget MANUFACTURER [KEY ...] the manufacturer's setup keys and the setups of the keys (all if none)
//   pgive MODULEID TEXT         Noah side: the current patient's setup as that module stored it
partial class Program
{
    static void Command_idput(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        api.PutInfoByPatientID(args[0]);
        Console.WriteLine("identification \"{0}\" put for patient {1}", args[0], api.CurrentPatient.Id);
    }

    static void Command_iddel(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        api.DeleteInfoByPatientID(args[0]);
        Console.WriteLine("identification \"{0}\" deleted for patient {1}", args[0], api.CurrentPatient.Id);
    }

    static void Command_idfind(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        int[] ids;
        api.GetPatientIDsByInfo(args[0], out ids);
        Console.WriteLine("patients identified by \"{0}\": {1}", args[0], ids.Length == 0 ? "none" : string.Join(", ", ids));
    }

    static void Command_pfind(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        int[] ids;
        bool found = api.GetPatientIDsByInfo((object)args[0], out ids);
        Console.WriteLine("patients matching \"{0}\": {1}", args[0], found ? string.Join(", ", ids) : "none");
    }

    static void Command_pselect(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        int id;
        bool set = api.SetPatientByInfo(args.Select(int.Parse).ToArray(), out id);
        Console.WriteLine("patient set: {0} ({1}); current patient now {2} {3} {4}", set, id, api.CurrentPatient.Id, api.CurrentPatient.FirstName, api.CurrentPatient.LastName);
    }

    static void Command_gui(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        Console.WriteLine("Noah shows its window: {0}", api.StartNoahGUI());
    }

    static void Command_psetup(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        if (args.Count > 0)
            api.CurrentPatient.SetSetupData(Encoding.UTF8.GetBytes(args[0]));
        Console.WriteLine("setups of patient {0} for this module:", api.CurrentPatient.Id);
        foreach (PatientSetup setup in api.GetPatientsSetupEx())
            Console.WriteLine("  {0} module {1} patient {2}: \"{3}\"", setup.ID, setup.ModuleId, setup.PatientId, Encoding.UTF8.GetString(setup.Setup));
        Console.WriteLine("setups of patient {0} for the company's modules:", api.CurrentPatient.Id);
        foreach (PatientSetup setup in api.GetPatientSetupForCompanyModulesEx())
            Console.WriteLine("  {0} module {1} patient {2}: \"{3}\"", setup.ID, setup.ModuleId, setup.PatientId, Encoding.UTF8.GetString(setup.Setup));
#pragma warning disable 612
        Console.WriteLine("as Noah's data objects: {0} for this module, {1} for the company's", api.GetPatientsSetup().Length, api.GetPatientSetupForCompanyModules().Length);
#pragma warning restore 612
    }

    static void Command_msput(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        api.PutManufacturerSetup(new[] { new ManufacturerSetup(int.Parse(args[0]), args[1], Encoding.UTF8.GetBytes(args[2])) });
        Console.WriteLine("manufacturer {0} setup \"{1}\" stored ({2} bytes)", args[0], args[1], Encoding.UTF8.GetByteCount(args[2]));
    }

    static void Command_msget(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        int manufacturer = int.Parse(args[0]);
        Console.WriteLine("manufacturer {0} setup keys: {1}", manufacturer, string.Join(", ", api.GetManufacturerSetupKeys(manufacturer)));
        foreach (ManufacturerSetup setup in api.GetManufacturerSetup(manufacturer, args.Count > 1 ? args.Skip(1).ToArray() : null))
            Console.WriteLine("  {0} \"{1}\": \"{2}\"", setup.ManufacturerID, setup.Key, Encoding.UTF8.GetString(setup.Data));
    }

    static void Command_pgive(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        NoahScreens.StorePatientSetup(int.Parse(args[0]), Encoding.UTF8.GetBytes(args[1]));
        Console.WriteLine("Noah: setup of patient {0} stored by module {1}", api.CurrentPatient.Id, args[0]);
    }
}
