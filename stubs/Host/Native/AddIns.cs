// The plain stand-in of the native host: the native functions the add-in glue calls (its heap of
// handle-numbered blocks, strncpy, and its records of the program's AppDomains).
using System;

internal partial class Module1
{
    private static uint _lastMemoryHandle;

    /// <summary>
    /// The stand-in program's part of the host's records of the program's domains, told of each
    /// domain the program unloaded.
    /// </summary>
    internal static Action<int> DomainUnloaded;

    /// <summary>
    /// Allocates size bytes on the host's heap, below 4 GB as the program keeps the address in 32
    /// bits: the block in *ppMem, its handle in *pHandle. Returns 1 (TRUE).
    /// </summary>
    internal static unsafe short falloc2(uint size, uint* pHandle, void** ppMem)
    {
        *pHandle = ++_lastMemoryHandle;
        *ppMem = LayerControlHost.Alloc<byte>((int)size);
        return 1;
    }

    /// <summary>
    /// The stand-in's blocks lie in pages it keeps for the process: freeing them is a no-op.
    /// </summary>
    internal static void free(uint handle)
    {
    }

    /// <summary>
    /// The C library's strncpy: copies at most count bytes of src, up to its terminating zero, and
    /// fills the rest of the count with zeros.
    /// </summary>
    internal static unsafe sbyte* strncpy(sbyte* dest, sbyte* src, uint count)
    {
        uint i = 0;
        for (; i < count && src[i] != 0; i++)
        {
            dest[i] = src[i];
        }
        for (; i < count; i++)
        {
            dest[i] = 0;
        }
        return dest;
    }

    /// <summary>
    /// The program unloaded one of its domains: the docking manager destroys its panes and the host
    /// drops what it kept for it.
    /// </summary>
    internal static void UnloadDomains(int domainId)
    {
        Console.WriteLine("host: UnloadDomains {0}", domainId);
        DomainUnloadCallbackProc(domainId);
        if (DomainUnloaded != null)
        {
            DomainUnloaded(domainId);
        }
    }
}
