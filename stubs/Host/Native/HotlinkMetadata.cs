// The plain stand-in of the native host: the hotlinks kept in its tables' metadata (what
// HotlinkWriteMetadata wrote last), read back as a hotlink list.
using System;
using System.Collections.Generic;

internal partial class Module1
{
    /// <summary>
    /// The table of each hotlink list, by the list's handle.
    /// </summary>
    internal static readonly Dictionary<uint, uint> s_hotlinkTables = new Dictionary<uint, uint>();

    /// <summary>
    /// The hotlinks in each table's metadata, by table.
    /// </summary>
    internal static readonly Dictionary<uint, List<IntPtr>> s_metadataHotlinks = new Dictionary<uint, List<IntPtr>>();

    /// <summary>
    /// A new hotlink list of the table holding the hotlinks of its metadata.
    /// </summary>
    internal static uint HotlinkReadMetadata(uint hTable)
    {
        uint hHotlinks = HotlinkCreate(hTable);
        List<IntPtr> hotlinks;
        if (s_metadataHotlinks.TryGetValue(hTable, out hotlinks))
        {
            LayerControlHost.Hotlinks[hHotlinks].AddRange(hotlinks);
        }
        return hHotlinks;
    }
}
