/*
 * Declares two enums. StoreType names distribution stores, with Unknown first. CustomBuildTarget
 * pins explicit integer values 0 to 16, so casts to and from int do not depend on member order.
 */
using RenriRio.BuildConfigCollection;

namespace RenriRio
{
    public enum StoreType
    {
        Unknown,
        Mac,
        iOS,
        Google,
        Amazon,
        Samsung,
        WindowsPhone,
        Windows8,
        WindowsStandalone,
        LinuxStandartalone,
        Tizen
    }
    
    public enum CustomBuildTarget
    {
        WebPlayer = 0,
        WebPlayerStreamed = 1,
        StandaloneOSXIntel = 2,
        StandaloneOSXIntel64 = 3,
        StandaloneOSXUniversal = 4,
        StandaloneWindows = 5,
        iPhone = 6,
        Android = 7,
        StandaloneLinux = 8,
        StandaloneLinux64 = 9,
        StandaloneLinuxUniversal = 10,
        FlashPlayer = 11,
        StandaloneWindows64 = 12,
        MetroPlayer = 13,
        WP8Player = 14,
        BB10 = 15,
        Tizen = 16
    }
}
