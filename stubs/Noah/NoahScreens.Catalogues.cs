// Stand-in for the catalogues a Noah installation holds (host side of the Noah client service
// stand-in): the manufacturers, module categories and data types a fresh database starts with, and
// the screens where Noah's own maintenance adds to them, for examples and tests.

namespace Privevex.Noah.ClientIF
{
    public partial class NoahDatabase
    {
        /// <summary>A fresh installation: the manufacturer and the data types the module's installer
        /// registers (Noah4VerCA's RegisterModule), and the category it registers it in.</summary>
        public NoahDatabase()
        {
            this.Manufacturers.Add(new CatalogueEntry { Code = 48, Name = "Dalvarel" });
            this.ModuleCategories.Add(new CatalogueEntry { Code = 0, Name = "Fitting" });
            foreach (short code in new short[] { 129, 130, 131, 132 })
            {
                this.DataTypes.Add(new DataTypeEntry { Code = code, Formats = new short[] { 100 } });
            }
            this.DataTypes.Add(new DataTypeEntry { Code = 136, Formats = new short[] { 0 } });
            this.DataTypes.Add(new DataTypeEntry { Code = 137, Formats = new short[] { 0 } });
        }
    }

    public static partial class NoahScreens
    {
        public static void AddModuleCategory(short code, string name)
        {
            NoahService.Change(db => db.ModuleCategories.Add(new CatalogueEntry { Code = code, Name = name }));
        }

        public static void AddDataType(short code, params short[] formats)
        {
            NoahService.Change(db => db.DataTypes.Add(new DataTypeEntry { Code = code, Formats = formats }));
        }
    }
}
