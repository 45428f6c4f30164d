// The plain stand-in of the native host: the objects of its WFS client that the program's glue hands
// on (the client, its GetFeature requests, the protocol version, the timeouts of its web requests),
// its writer of GML, and the warnings it reports. Layouts and numbers are the stand-in's own.
using System.Runtime.InteropServices;

/// <summary>
/// The host's WFS client: the service it talks to.
/// </summary>
public unsafe struct WFSClient
{
    public char* url;
}

/// <summary>
/// The client as the host's glue sees it; it begins with the client itself.
/// </summary>
public struct ProWFSClient
{
    public WFSClient client;
}

/// <summary>
/// A GetFeature request of one feature type (its XML) and the service it goes to.
/// </summary>
public unsafe struct WFSGetFeatureXml
{
    public char* url;
    public char* request;
}

/// <summary>
/// A GetFeature request narrowed to a selection, ready to post.
/// </summary>
public unsafe struct WFSGetFeature
{
    public char* url;
    public char* request;
}

public struct WFSVersion
{
    public int major;
    public int minor;
    public int revision;
}

public enum GMLType
{
    GML2 = 2,
    GML3 = 3
}

/// <summary>
/// The timeouts of the client's web requests, in seconds: reading the answer, connecting, sending.
/// </summary>
public struct WebTimeouts
{
    public int receive;
    public int connect;
    public int send;
}

public enum MIWARNING
{
    MIW_WFS_QUEERY_EXCEPTION_REPORT = 1,
    MIW_WFS_COMMUNICATION_ERROR = 2
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _GUID
{
    public uint Data1;
    public ushort Data2;
    public ushort Data3;
    public fixed byte Data4[8];
}

namespace miWFSClient
{
    /// <summary>
    /// The WFS client's writer of objects as GML 2: the conversion of its coordinates at 4, the
    /// coordinate system (srsName) it names them in at 8 (a 32-bit address), and whether it writes
    /// y before x at 12.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public unsafe struct Gml2Writer
    {
        [FieldOffset(4)] public int m_convType;
        [FieldOffset(8)] public uint m_szsrsName;
        [FieldOffset(12)] public byte m_bSwapAxesOut;
    }
}
