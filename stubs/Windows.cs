// Stand-in for the Windows SDK types that only the extern declarations of Module1 name.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct _FILETIME
{
    public uint dwLowDateTime;
    public uint dwHighDateTime;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
public struct _SECURITY_ATTRIBUTES
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct _EXCEPTION_POINTERS
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct _s__ThrowInfo
{
}
