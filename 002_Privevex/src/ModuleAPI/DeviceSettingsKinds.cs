namespace ModuleAPI
{
    // The kinds of the 16-bit fields of DeviceSettings and ChannelSettings. They name no values;
    // a field holds the number read from the stream.
    internal enum SettingsType : short
    {
    }

    internal enum SettingsState : short
    {
    }

    internal enum SettingsMode : short
    {
    }

    internal enum SettingsSource : short
    {
    }

    internal enum SettingsOption : short
    {
    }

    internal enum SettingsFilter : short
    {
    }

    internal enum SettingsSwitch : short
    {
    }

    internal enum SettingKind : short
    {
    }

    internal enum ChannelKind : short
    {
    }
}
