// Stand-in for the Noah client service's client object: every call answers from the stand-in's
// database (see NoahService).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privevex.Noah.ClientIF
{
    public partial interface INoahClient
    {
        bool RegisterModule4(int instanceId, int manufacturerId, int manufacturerModuleId, string name, string version, int category, string exePath, string buttonDllPath, string helpPath, string printHandler, bool show, List<IDataDescr> actionMake, List<IDataDescr> actionShow, List<IProtocol> protocols, List<IManufacModulIds> moduleAlias, string imcServer, string uninstallCmd);
        bool UnregisterModule(int instanceId, int manufacturerId, int manufacturerModuleId);
        bool RegisterActionConverter(int instanceId, NoahVersionType versionType, string path, short dataType, short fromDataFmt, short toDataFmt, bool validateFlag);
        bool UnregisterActionConverter(int instanceId, short dataType, short fromDataFmt, short toDataFmt, bool validateFlag);
        IDataDescr IDataDescrCreate(int instanceId, short dataTypeCode, short dataFmtStd);
        IProtocol IProtocolCreate(int instanceId, short code, List<IDataDescr> dataDescrs);
        IManufacModulIds IManufacModulIdsCreate(int instanceId, short manufacturerId, short moduleId);
    }

    public interface IDataDescr
    {
        short DataTypeCode(int instanceId);
        short DataFmtStd(int instanceId);
    }

    public interface IProtocol
    {
        short Code(int instanceId);
        int InstanceId { get; }
    }

    public interface IManufacModulIds
    {
        int AlId { get; }
        int ManufactureID(int instanceId);
        int ManufactureModuleID(int instanceId);
    }

    [Serializable]
    public class DataDescr : IDataDescr
    {
        public short TypeCode;
        public short FmtStd;

        public short DataTypeCode(int instanceId) { return this.TypeCode; }
        public short DataFmtStd(int instanceId) { return this.FmtStd; }
    }

    [Serializable]
    public class ProtocolDescr : IProtocol
    {
        public short ProtocolCode;
        public List<DataDescr> DataTypes;

        public short Code(int instanceId) { return this.ProtocolCode; }

        /// <summary>The connection the protocol was handed to.</summary>
        [NonSerialized]
        public int Instance;

        public int InstanceId
        {
            get { return this.Instance; }
        }
    }

    [Serializable]
    public class ManufacModulIds : IManufacModulIds
    {
        public int ManufacturerId;
        public int ModuleId;

        /// <summary>The unique module id: manufacturer id in the high word, module id in the low.</summary>
        public int AlId
        {
            get { return (this.ManufacturerId << 16) + this.ModuleId; }
        }

        public int ManufactureID(int instanceId) { return this.ManufacturerId; }

        public int ManufactureModuleID(int instanceId) { return this.ModuleId; }
    }

    internal partial class NoahClient : INoahClient
    {
        private readonly int instanceId;
        internal readonly NCEventDelegate eventDelegate;
        internal readonly IMSCallBack callBack;

        internal NoahClient(int instanceId, NCEventDelegate eventDelegate, IMSCallBack callBack)
        {
            this.instanceId = instanceId;
            this.eventDelegate = eventDelegate;
            this.callBack = callBack;
        }

        private void CheckInstance(int id)
        {
            bool connected;
            lock (NoahService.Clients)
            {
                connected = NoahService.Clients.ContainsKey(id);
            }
            if (id != this.instanceId || !connected)
            {
                throw new InvalidOperationException("Instance " + id + " is not connected to Noah.");
            }
        }

        public bool RegisterModule4(int instanceId, int manufacturerId, int manufacturerModuleId, string name, string version, int category, string exePath, string buttonDllPath, string helpPath, string printHandler, bool show, List<IDataDescr> actionMake, List<IDataDescr> actionShow, List<IProtocol> protocols, List<IManufacModulIds> moduleAlias, string imcServer, string uninstallCmd)
        {
            this.CheckInstance(instanceId);
            var registration = new ModuleRegistration
            {
                ManufacturerId = manufacturerId,
                ManufacturerModuleId = manufacturerModuleId,
                Name = name,
                Version = version,
                Category = category,
                ExePath = exePath,
                ButtonDllPath = buttonDllPath,
                HelpPath = helpPath,
                PrintHandler = printHandler,
                Show = show,
                ActionMake = actionMake == null ? null : actionMake.Cast<DataDescr>().ToList(),
                ActionShow = actionShow == null ? null : actionShow.Cast<DataDescr>().ToList(),
                Protocols = protocols == null ? null : protocols.Cast<ProtocolDescr>().ToList(),
                Aliases = moduleAlias == null ? null : moduleAlias.Cast<ManufacModulIds>().ToList(),
                IMCServer = imcServer,
                UninstallCmd = uninstallCmd
            };
            NoahService.Change(db =>
            {
                ModuleRegistration old = db.Modules.FirstOrDefault(m => m.ManufacturerId == manufacturerId && m.ManufacturerModuleId == manufacturerModuleId);
                registration.Id = (manufacturerId << 16) + manufacturerModuleId;
                db.Modules.Remove(old);
                db.Modules.Add(registration);
            });
            return true;
        }

        public bool UnregisterModule(int instanceId, int manufacturerId, int manufacturerModuleId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Change(db => db.Modules.RemoveAll(m => m.ManufacturerId == manufacturerId && m.ManufacturerModuleId == manufacturerModuleId) > 0);
        }

        public bool RegisterActionConverter(int instanceId, NoahVersionType versionType, string path, short dataType, short fromDataFmt, short toDataFmt, bool validateFlag)
        {
            this.CheckInstance(instanceId);
            NoahService.Change(db =>
            {
                db.Converters.RemoveAll(c => c.DataType == dataType && c.FromDataFmt == fromDataFmt && c.ToDataFmt == toDataFmt && c.ValidateFlag == validateFlag);
                db.Converters.Add(new ConverterRegistration { Id = db.NextId(), VersionType = versionType, ClassPath = path, DataType = dataType, FromDataFmt = fromDataFmt, ToDataFmt = toDataFmt, ValidateFlag = validateFlag });
            });
            return true;
        }

        public bool UnregisterActionConverter(int instanceId, short dataType, short fromDataFmt, short toDataFmt, bool validateFlag)
        {
            this.CheckInstance(instanceId);
            return NoahService.Change(db => db.Converters.RemoveAll(c => c.DataType == dataType && c.FromDataFmt == fromDataFmt && c.ToDataFmt == toDataFmt && c.ValidateFlag == validateFlag) > 0);
        }

        public IDataDescr IDataDescrCreate(int instanceId, short dataTypeCode, short dataFmtStd)
        {
            this.CheckInstance(instanceId);
            return new DataDescr { TypeCode = dataTypeCode, FmtStd = dataFmtStd };
        }

        public IProtocol IProtocolCreate(int instanceId, short code, List<IDataDescr> dataDescrs)
        {
            this.CheckInstance(instanceId);
            return new ProtocolDescr { ProtocolCode = code, DataTypes = dataDescrs.Cast<DataDescr>().ToList() };
        }

        public IManufacModulIds IManufacModulIdsCreate(int instanceId, short manufacturerId, short moduleId)
        {
            this.CheckInstance(instanceId);
            return new ManufacModulIds { ManufacturerId = manufacturerId, ModuleId = moduleId };
        }
    }
}
