using System;
using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.Modules;

// What the connected module reads of Noah's catalogues (job M8).
partial class Program
{
    // catalogues [category=CODE] [protocol=NUMBER]: the module's manufacturer, Noah's manufacturers,
    // module categories, action converters and modules (those the filter keeps, when one is given).
    static void Command_catalogues(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        Manufacturer own = api.Manufacturer;
        Console.WriteLine("manufacturer: {0}", own == null ? "none" : own.Code + " " + own.Name);
        Console.WriteLine("manufacturers: {0}", string.Join(", ", api.Manufacturers.Select(m => m.Code + " " + m.Name)));
        Console.WriteLine("module categories: {0}", string.Join(", ", api.ModuleCategories.Select(c => c.Code + " " + c.Name)));
        Console.WriteLine("action converters: {0}", string.Join(", ", api.ActionConverters.Select(c => c.DataType + ":" + c.FromDataFmt + "->" + c.ToDataFmt + " " + c.CLSID)));
        Modules modules = api.Modules;
        var filter = new ModuleFilter();
        foreach (string arg in args)
        {
            short value = short.Parse(arg.Substring(arg.IndexOf('=') + 1));
            if (arg.StartsWith("category="))
                filter.Category = new ModuleCategory { Code = value };
            else if (arg.StartsWith("protocol="))
                filter.Protocol = modules.SelectMany(m => m.Protocols).FirstOrDefault(p => p.Number == value);
        }
        if (args.Count > 0)
            modules.Filter = filter;
        Console.WriteLine("modules{0}:", args.Count > 0 ? " (filtered)" : "");
        foreach (Module module in modules)
        {
            Console.WriteLine("  {0} {1} category {2} protocols [{3}] makes [{4}] exe {5}", module.ModuleId, module.Name,
                module.Category == null ? "-" : module.Category.Code.ToString(), string.Join(",", module.Protocols.Select(p => p.Number)),
                string.Join(",", module.CanMake.Select(d => d.Code + "/" + d.Format)), module.Path);
        }
        filter.Reset();
    }

    // alias [MODULEID]: the module alias; with an id, sets it first (0 clears it).
    static void Command_alias(Privevex.Noah.Modules.ModuleAPI api, List<string> args)
    {
        try
        {
            if (args.Count > 0)
                api.ModuleAlias = int.Parse(args[0]);
        }
        catch (InvalidOperationException ex)
        {
            // The code's refusals carry hidden strings: the message is empty.
            Console.WriteLine("alias {0} refused: {1} \"{2}\"", args[0], ex.GetType().Name, ex.Message);
        }
        Manufacturer manufacturer = api.Manufacturer;
        Console.WriteLine("module alias: {0}; manufacturer {1}", api.ModuleAlias, manufacturer == null ? "none" : manufacturer.Code + " " + manufacturer.Name);
    }
}
