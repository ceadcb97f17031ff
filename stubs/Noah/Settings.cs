// Stand-in for the Noah client service: its catalogues (manufacturers, module and action
// categories, data types, registered modules and converters, module aliases), server properties
// and setups. Every answer comes from the stand-in's database (see NoahService).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privevex.Noah.ClientIF
{
    public interface ISettings
    {
        List<IModuleAlias> GetModuleAliases(int instanceId);
        List<IActionCategory> GetActionCategories(int instanceId);
        List<IDataType> GetDataTypes(int instanceId);
        List<IManufacture> GetManufatures(int instanceId);
        List<IModuleCategory> GetModuleCategories(int instanceId);
        List<IModule> GetModules(int instanceId);
        List<IActionConverter> GetActionConverters(int instanceId);
    }

    public interface IModuleAlias
    {
        IManufacModulIds ManModIds(int instanceId);
        IEnumerable<IManufacModulIds> CanReplaceManModIds(int instanceId);
    }

    public interface IActionCategory
    {
        int Code(int instanceId);
        object Description(int instanceId);
        int Ear(int instanceId);
        object IconPath(int instanceId);
        object Name(int instanceId);
    }

    public interface IActionConverter
    {
        object ClassPath(int instanceId);
        short DataType(int instanceId);
        short FromDataFmt(int instanceId);
        short ToDataFmt(int instanceId);
        bool ValidateFlag(int instanceId);
        NoahVersionType VersionType(int instanceId);
    }

    public interface IDataType
    {
        short DataTypeCode(int instanceId);
        short[] DataFormatTypeStd(int instanceId);
    }

    public interface IManufacture
    {
        short Code(int instanceId);
        string Name(int instanceId);
    }

    public interface IModuleCategory
    {
        int Code(int instanceId);
        object Name(int instanceId);
    }

    public interface IModule
    {
        int ModuleID(int instanceId);
        string Name(int instanceId);
        string ExePath(int instanceId);
        string IMCServer(int instanceId);
        short Category(int instanceId);
        NoahVersionType VersionType(int instanceId);
        List<IDataDescr> ActionMake(int instanceId);
        List<IDataDescr> ActionShow(int instanceId);
        List<IProtocol> Protocols(int instanceId);
    }

    public interface IManufacturerSetup
    {
        int ManufacturerID { get; }
        object Key { get; }
        object Setup { get; }
    }

    /// <summary>The server's limits and versions.</summary>
    [Serializable]
    public class NoahProperties
    {
        public BlobSizes DatabaseBlobs;
        public Version ServerVersion;
        public Version ClientVersion;
        public bool ModulesCanSetPatient;
    }

    [Serializable]
    public class BlobSizes
    {
        public int? PublicDataSize;
        public int? PrivateDataSize;
        public int? ClientSetupSize;
        public int? UserSetupSize;
        public int? ManufacturerSetupSize;
    }

    [Serializable]
    public class Version
    {
        public int FileMajorPart;
        public int FileMinorPart;
        public int FileBuildPart;
        public int FilePrivatePart;
        public string PatchVersion;
    }

    [Serializable]
    public class PatientSetup
    {
        public int ID;
        public DateTime CreateDate;
        public int PatientId;
        public int ModuleId;
        public byte[] Setup;
    }

    /// <summary>A catalogue entry: a manufacturer, a module category or an action category.</summary>
    [Serializable]
    public class CatalogueEntry : IManufacture, IModuleCategory, IActionCategory
    {
        public short Code;
        public string Name;
        public string Description;
        public short Ear;
        public string IconPath;

        short IManufacture.Code(int instanceId) { return this.Code; }
        string IManufacture.Name(int instanceId) { return this.Name; }
        int IModuleCategory.Code(int instanceId) { return this.Code; }
        object IModuleCategory.Name(int instanceId) { return this.Name; }
        int IActionCategory.Code(int instanceId) { return this.Code; }
        object IActionCategory.Name(int instanceId) { return this.Name; }
        object IActionCategory.Description(int instanceId) { return this.Description; }
        int IActionCategory.Ear(int instanceId) { return this.Ear; }
        object IActionCategory.IconPath(int instanceId) { return this.IconPath; }
    }

    [Serializable]
    public class DataTypeEntry : IDataType
    {
        public short Code;
        public short[] Formats;

        public short DataTypeCode(int instanceId) { return this.Code; }
        public short[] DataFormatTypeStd(int instanceId) { return this.Formats; }
    }

    [Serializable]
    public class ManufacturerSetupRecord : IManufacturerSetup
    {
        public int ManufacturerId;
        public string Key;
        public byte[] Setup;

        int IManufacturerSetup.ManufacturerID { get { return this.ManufacturerId; } }
        object IManufacturerSetup.Key { get { return this.Key; } }
        object IManufacturerSetup.Setup { get { return this.Setup; } }
    }

    [Serializable]
    public class PatientIdentification
    {
        public int PatientId;
        public int Type;
        public string Identification;
    }

    [Serializable]
    public class ModuleAlias : IModuleAlias
    {
        public ManufacModulIds Module;
        public List<ManufacModulIds> Replaces;

        public IManufacModulIds ManModIds(int instanceId) { return this.Module; }
        public IEnumerable<IManufacModulIds> CanReplaceManModIds(int instanceId) { return this.Replaces; }
    }

    public partial class ModuleRegistration : IModule
    {
        public int ModuleID(int instanceId) { return this.Id; }
        string IModule.Name(int instanceId) { return this.Name; }
        string IModule.ExePath(int instanceId) { return this.ExePath; }
        string IModule.IMCServer(int instanceId) { return this.IMCServer; }
        short IModule.Category(int instanceId) { return (short)this.Category; }
        public NoahVersionType VersionType(int instanceId) { return this.VerType; }
        List<IDataDescr> IModule.ActionMake(int instanceId) { return this.ActionMake == null ? null : this.ActionMake.Cast<IDataDescr>().ToList(); }
        List<IDataDescr> IModule.ActionShow(int instanceId) { return this.ActionShow == null ? null : this.ActionShow.Cast<IDataDescr>().ToList(); }
        List<IProtocol> IModule.Protocols(int instanceId) { return this.Protocols == null ? null : this.Protocols.Cast<IProtocol>().ToList(); }
    }

    public partial class ConverterRegistration : IActionConverter
    {
        object IActionConverter.ClassPath(int instanceId) { return this.ClassPath; }
        short IActionConverter.DataType(int instanceId) { return this.DataType; }
        short IActionConverter.FromDataFmt(int instanceId) { return this.FromDataFmt; }
        short IActionConverter.ToDataFmt(int instanceId) { return this.ToDataFmt; }
        bool IActionConverter.ValidateFlag(int instanceId) { return this.ValidateFlag; }
        NoahVersionType IActionConverter.VersionType(int instanceId) { return this.VersionType; }
    }
}
