namespace ModuleAPI
{
    // The kinds of the 16-bit fields of DeviceSettings and ChannelSettings. Their named values
    // are not known; a field holds the number read from the stream.
    internal enum JBKICKKJPBAJPPCBOEEGHHGKOFGMBLHECLMM : short
    {
    }

    internal enum IDDHJCDMKDBOMCELLDEPIIDMHBEEEMNKOFFO : short
    {
    }

    internal enum CKGDMMPEDHIOICJDPIMMLENCMHKJKFHOJBAC : short
    {
    }

    internal enum MBFLNFFMOGHFAGDDEPGEPJMBAHNFLMHAFMPA : short
    {
    }

    internal enum LPELCOHNAJFDKEJJOGFOHAHJAPKNODCFCGNJ : short
    {
    }

    internal enum KCEGHNACLHMMCGEBFHJBMEPGNOHKLBCIIBKA : short
    {
    }

    internal enum LHLAFDCMGEHAAKILFMPCBOHLINAHIOJAPPDM : short
    {
    }

    internal enum MAFCAFHIPHBBDHEOHNCBJFOGPAAJHNPJFCDF : short
    {
    }

    internal enum IKMGFEGLMKONIEHAJNFFANDDJICAOPBEKGHK : short
    {
    }
}
