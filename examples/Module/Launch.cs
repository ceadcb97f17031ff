using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using Action = Privevex.Noah.Modules.Action;
using Module = Privevex.Noah.Modules.Module;

// Handing the work on to another module (job M10).
partial class Program
{
    // register MODULE [ALIAS...]: registers this program with Noah as module MODULE of manufacturer
    // 48 (as its installer would, through Registration), its own IMC server, with protocol 1 and
    // the given module ids of manufacturer 48 as the aliases it may work as.
    static void Command_register(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        string exe = Assembly.GetExecutingAssembly().Location;
        var hiSelection = new Registration.DataType { DataTypeCode = 129, DataFmtStd = 100 };
        using (var registration = new Registration())
        {
            registration.RegisterModule(new RegistrationData
            {
                ManufacturerId = 48, ManufacturerModuleId = int.Parse(args[0]), ModuleName = "Module example " + args[0], Version = "1",
                ExePath = exe, IMCServer = exe, ActionMake = new List<Registration.DataType> { hiSelection },
                Protocols = new List<Registration.Protocol> { new Registration.Protocol { Code = 1, DataTypes = new List<Registration.DataType> { hiSelection } } },
                ModuleAlias = args.Skip(1).Select(id => new Registration.ModuleAlias { ManufacturerId = 48, ModuleId = short.Parse(id) }).ToList()
            });
        }
        Console.WriteLine("registered {0} as module {1}", exe, (48 << 16) + int.Parse(args[0]));
    }

    // launch MODULEID [ACTION] [open]: closes this module and starts module MODULEID with ACTION:
    // an action id, "new" (an action this module adds first), "unbound:ID" or "unbound:new" (an
    // unbound action), or none. With "open" it starts the module without closing (LaunchWith...).
    static void Command_launch(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        Module module = api.Modules.First(m => m.ModuleId == int.Parse(args[0]));
        string kind = args.Count > 1 && args[1] != "open" ? args[1] : "none";
        bool open = args.Contains("open");
        Console.WriteLine("launching module {0} ({1}) with {2}{3}", module.ModuleId, module.Path, kind, open ? ", staying connected" : "");
        if (kind.StartsWith("unbound:"))
        {
            UnboundAction unbound;
            if (kind == "unbound:new")
            {
                api.UnboundActionCollection.Add(new UnboundAction { Description = "handed on", DataType = new DataType(129, 100, 0) });
                unbound = api.UnboundActionCollection.Last();
            }
            else
                unbound = api.UnboundActionCollection.First(a => a.Id == int.Parse(kind.Substring(8)));
            Console.WriteLine("unbound action {0}", unbound.Id);
            if (open)
                api.LaunchWithUnboundAction(module, unbound);
            else
                api.CloseAndLaunchWithUnboundAction(module, unbound);
            return;
        }
        Action action = null;
        if (kind != "none")
        {
            int actionId = kind != "new" ? int.Parse(kind)
                : api.CurrentSession.Actions.Add(new Action { Description = "handed on", DataType = new DataType(129, 100, 0) });
            action = api.CurrentPatient.Sessions.SelectMany(s => s.Actions).First(a => a.Id == actionId);
            Console.WriteLine("action {0}", action.Id);
        }
        if (open)
            api.LaunchWithAction(module, action);
        else
            api.CloseAndLaunchWithAction(module, action);
    }

    // imc MODULEID: starts module MODULEID's IMC server through Noah, shows Noah's open IMC
    // requests, gives the server three seconds to run and releases it.
    static void Command_imc(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        Module module = api.Modules.First(m => m.ModuleId == int.Parse(args[0]));
        module.LaunchIMCModule(new object());
        Console.WriteLine("IMC server {0} started; Noah's IMC requests: {1}", module.IMCServer,
            string.Join(", ", NoahService.Read(db => db.ImcRequests).Select(r => r.Key + " for " + r.Value)));
        Thread.Sleep(3000);
        module.CloseIMC();
        Console.WriteLine("IMC server released");
    }
}
