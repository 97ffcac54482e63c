// Stand-in for the QS/QSR host SDK headers: the types that the receiver's code names, laid out
// as the code reads them (sizes and offsets of the SDK's 32-bit structures). Not the SDK itself.
using System.Runtime.InteropServices;

// a time of the QS SDK; the native stand-in keeps 100-ns intervals since 1601-01-01 in it
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct s_QS_Time
{
}

// a QS time broken into its calendar parts
[StructLayout(LayoutKind.Sequential)]
public struct s_QS_SystemTime
{
    public ushort wYear;
    public ushort wMonth;
    public ushort wDayOfWeek;
    public ushort wDay;
    public ushort wHour;
    public ushort wMinute;
    public ushort wSecond;
    public ushort wMilliseconds;
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
public struct s_QS_DeviceAddress
{
}

// device address (+0), device name (+20, 256 chars), site name (+276, 256 chars)
[StructLayout(LayoutKind.Sequential, Size = 532)]
public struct s_QS_DeviceInfo
{
}

[StructLayout(LayoutKind.Sequential)]
public struct s_QS_SiteID
{
    public uint Part1;
    public uint Part2;
}

[StructLayout(LayoutKind.Sequential, Size = 1284)]
public struct s_QS_BookmarkHeader
{
}

[StructLayout(LayoutKind.Sequential)]
public struct s_QS_ActivationTime
{
    public s_QS_Time StartTime;
    public s_QS_Time EndTime;
    public int uWeekDays;
}

public enum e_QS_SiteType
{
}

public enum e_QS_DeviceType
{
}

public enum e_QS_AlarmType : uint
{
}

public enum e_QSR_RESULT
{
    QSR_RESULT_OK = 0,
    QSR_RESULT_ERR_INVALID_CALL = 2,
}

// the handle of a driver that the host holds
public struct s_QSR_InternalDll
{
}

// a site of the host's list of sites
[StructLayout(LayoutKind.Sequential)]
public struct s_SiteEx
{
    public s_QS_SiteID SiteID;
}

[StructLayout(LayoutKind.Sequential, Size = 300)]
public struct s_BM_DriverInformation
{
}

public struct s_DebugStream
{
}

public struct s_DebugEntity
{
}
