// Stand-in for UnityEngine.SystemInfo: one fixed device.
namespace UnityEngine;

public sealed class SystemInfo
{
    public static string deviceUniqueIdentifier => "0000000000000000000000000000000000000000";
}
