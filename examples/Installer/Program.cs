using System;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Noah4VerCA;
using Privevex.Noah.ClientIF;

// Plays Windows Installer: sets the machine state the custom actions read, then runs the install
// sequence (NOAH4VersionCheck, NoahIsRunning, RegisterModule) or the uninstall (UnRegisterModule)
// and prints each result and what the session logged and showed.
//
// Installer.exe install|uninstall [--noah=VERSION|none] [--service=up|down] ["KEY=value;..."]
class Program
{
    const string NoahKey = @"SOFTWARE\WOW6432Node\PRIVEVEX\Installationinfo\Noah\v4";

    static int Main(string[] args)
    {
        // Exit code 2 marks wrong usage; a run that gets past this check returns 0 even if a
        // custom action fails.
        if (args.Length == 0 || (args[0] != "install" && args[0] != "uninstall"))
        {
            Console.WriteLine("usage: Installer.exe install|uninstall [--noah=VERSION|none] [--service=up|down] [\"KEY=value;...\"]");
            return 2;
        }
        string data = "";
        // Options take effect in the order given, so a later --noah or --service overrides an
        // earlier one.
        foreach (string arg in args.Skip(1))
        {
            if (arg.StartsWith("--noah="))
            {
                // "--noah=" is 7 characters long, so "--noah=4.12" gives "4.12".
                string version = arg.Substring(7);
                // The old key is removed first, so "none" leaves no key at all and no earlier
                // Version value survives; false means a missing key raises no error.
                Registry.LocalMachine.DeleteSubKeyTree(NoahKey, false);
                if (version != "none")
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(NoahKey))
                    {
                        key.SetValue("Installed", 1);
                        key.SetValue("Version", version);
                    }
                }
                Console.WriteLine("machine: Noah version recorded: " + version);
            }
            else if (arg == "--service=up" || arg == "--service=down")
            {
                if (arg.EndsWith("up")) NoahService.Start(); else NoahService.Stop();
                // "--service=" is 10 characters long, so this prints "up" or "down".
                Console.WriteLine("machine: Noah client service " + arg.Substring(10));
            }
            else
            {
                // Any other argument becomes the session data, and the last such argument wins.
                data = arg;
            }
        }

        var session = new Session(data);
        Func<Session, ActionResult>[] sequence = args[0] == "install"
            ? new Func<Session, ActionResult>[] { CustomActions.NOAH4VersionCheck, CustomActions.NoahIsRunning, CustomActions.RegisterModule }
            : new Func<Session, ActionResult>[] { CustomActions.UnRegisterModule };
        foreach (var action in sequence)
        {
            ActionResult result = action(session);
            Console.WriteLine("{0} -> {1}", action.Method.Name, result);
            // The sequence stops at the first result that is not Success, so RegisterModule runs
            // only after both checks pass.
            if (result != ActionResult.Success)
            {
                break;
            }
        }

        Console.WriteLine("Noah's registered modules ({0}):", NoahService.DatabasePath);
        foreach (ModuleRegistration module in NoahService.Read(db => db.Modules))
        {
            Console.WriteLine("  {0} {1} {2} manufacturer {3} module {4} exe {5} makes {6}", module.Id, module.Name, module.Version,
                module.ManufacturerId, module.ManufacturerModuleId, module.ExePath,
                string.Join(",", module.ActionMake.Select(d => d.TypeCode + "/" + d.FmtStd)));
        }
        return 0;
    }
}
