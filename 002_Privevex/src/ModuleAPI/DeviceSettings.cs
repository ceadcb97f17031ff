/*
 * Parses fixed-layout binary settings records from a BinaryReader, one little-endian 16-bit value
 * per field, read strictly in field order. A settings block is one DeviceSettings record followed
 * by exactly 24 ChannelSettings records. Each constructor advances the caller's reader past what
 * it consumed, so blocks must be read in stream order. A stream that ends early makes BinaryReader
 * throw EndOfStreamException partway through a record.
 */
using System.IO;



namespace ModuleAPI
{
    /// <summary>
    /// Holds 34 two-byte fields, so one record always spans 68 bytes. The A/B fields come in
    /// adjacent pairs of the same type.
    /// </summary>
    internal struct DeviceSettings
    {
        public SettingsType TypeA;

        public SettingsType TypeB;

        public short Value1;

        public short Value2;

        public short Value3;

        public short Value4;

        public SettingsState StateA;

        public SettingsState StateB;

        public SettingsMode ModeA;

        public SettingsMode ModeB;

        public SettingsSource SourceA;
        public SettingsSource SourceB;

        public short Value5;

        public short Value6;
        public short Value7;

        public short Value8;

        public short Value9;

        public short Value10;

        public short Value11;

        public short Value12;

        public short Value13;

        public short Value14;

        public short Value15;

        public short Value16;

        public short Value17;

        public short Value18;

        public SettingsOption OptionA;

        public SettingsOption OptionB;

        public SettingsFilter FilterA;

        public SettingsFilter FilterB;

        public SettingsSwitch SwitchA;

        public SettingsSwitch SwitchB;

        public SettingKind SettingA;

        public SettingKind SettingB;
        /// <summary>
        /// Reads each field in the order it is declared. Swapping two assignments would shift every
        /// later field by two bytes. Changing a field's read width would break that field and every
        /// record after it.
        /// </summary>
        internal DeviceSettings(BinaryReader reader)
        {
            // Enum casts are not checked, so an undefined stored number is kept as-is rather than
            // rejected.
            TypeA = (SettingsType)reader.ReadInt16();
            TypeB = (SettingsType)reader.ReadInt16();
            Value1 = reader.ReadInt16();
            Value2 = reader.ReadInt16();
            Value3 = reader.ReadInt16();
            Value4 = reader.ReadInt16();
            StateA = (SettingsState)reader.ReadInt16();
            StateB = (SettingsState)reader.ReadInt16();
            ModeA = (SettingsMode)reader.ReadInt16();
            ModeB = (SettingsMode)reader.ReadInt16();
            SourceA = (SettingsSource)reader.ReadInt16();
            SourceB = (SettingsSource)reader.ReadInt16();
            Value5 = reader.ReadInt16();
            Value6 = reader.ReadInt16();
            Value7 = reader.ReadInt16();
            Value8 = reader.ReadInt16();
            Value9 = reader.ReadInt16();
            Value10 = reader.ReadInt16();
            Value11 = reader.ReadInt16();
            Value12 = reader.ReadInt16();
            Value13 = reader.ReadInt16();
            Value14 = reader.ReadInt16();
            Value15 = reader.ReadInt16();
            Value16 = reader.ReadInt16();
            Value17 = reader.ReadInt16();
            Value18 = reader.ReadInt16();
            OptionA = (SettingsOption)reader.ReadInt16();
            OptionB = (SettingsOption)reader.ReadInt16();
            FilterA = (SettingsFilter)reader.ReadInt16();
            FilterB = (SettingsFilter)reader.ReadInt16();
            SwitchA = (SettingsSwitch)reader.ReadInt16();
            SwitchB = (SettingsSwitch)reader.ReadInt16();
            SettingA = (SettingKind)reader.ReadInt16();
            SettingB = (SettingKind)reader.ReadInt16();
        }
    }
    /// <summary>
    /// Holds four plain values plus a kind, read as five two-byte values, so one record spans 10
    /// bytes.
    /// </summary>
    internal struct ChannelSettings
    {
        public short Value1;

        public short Value2;

        public short Value3;

        public short Value4;

        public ChannelKind Kind;


        internal ChannelSettings(BinaryReader reader)
        {
            Value1 = reader.ReadInt16();
            Value2 = reader.ReadInt16();
            Value3 = reader.ReadInt16();
            Value4 = reader.ReadInt16();
            // Reads the kind unsigned and reinterprets it as short. In the default unchecked
            // context, 0xFFFF becomes -1 before the enum cast.
            Kind = (ChannelKind)(short)reader.ReadUInt16();
        }
    }
    /// <summary>
    /// Spans 68 + 24 × 10 = 308 bytes.
    /// </summary>
    internal struct FirstSettingsBlock
    {
        public DeviceSettings Settings;

        public ChannelSettings[] Channels;

        internal FirstSettingsBlock(BinaryReader reader)
        {
            Settings = new DeviceSettings(reader);
            // The channel count is fixed at 24 and is not read from the stream.
            Channels = new ChannelSettings[24];
            for (int i = 0; i < 24; i++)
            {
                Channels[i] = new ChannelSettings(reader);
            }
        }
    }

    /// <summary>
    /// Has the same layout and size as FirstSettingsBlock, 308 bytes. Reading one after the other
    /// consumes 616 bytes.
    /// </summary>
    internal struct SecondSettingsBlock
    {
        public DeviceSettings Settings;

        public ChannelSettings[] Channels;

        internal SecondSettingsBlock(BinaryReader reader)
        {
            Settings = new DeviceSettings(reader);
            Channels = new ChannelSettings[24];
            for (int i = 0; i < 24; i++)
            {
                Channels[i] = new ChannelSettings(reader);
            }
        }
    }
}
