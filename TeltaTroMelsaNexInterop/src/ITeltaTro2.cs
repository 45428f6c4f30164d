/*
 * Declares a COM interface that is bound through its vtable rather than IDispatch, exposing
 * properties, calls that take command and expression strings, and registration of callback
 * objects. The runtime calls each member by its slot position, so the order of declarations here
 * is the native layout and must not change. Every member carries PreserveSig, so the native
 * signature is used exactly as written and no HRESULT is turned into an exception.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace TeltaTro.MelsaNex.Interop
{
  /// <summary>
  /// It derives from ITeltaTro, but a ComImport interface's vtable holds only its own declared
  /// members after IUnknown's three slots, so the base members are not part of this layout.
  /// </summary>
  [ComImport, Guid("D38D86C9-1A6C-4670-B8A9-868E9D74B77E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [DefaultMember("Name")]
  interface ITeltaTro2 : ITeltaTro
  {
    #region Properties

    /// <summary>
    /// The DispIds match those redeclared in ITeltaTro3, so both interfaces expose the same dispatch
    /// identifiers.
    /// </summary>
    [DispId(1610678272)]
    object Application { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get;}

    [DispId(1610678273)]
    object Parent { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get;}

    /// <summary>
    /// DispId 0 is the standard default-value dispatch id, which matches the DefaultMember
    /// attribute on the interface.
    /// </summary>
    [DispId(0)]
    string Name { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;}

    [DispId(1610678275)]
    string FullName { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;}

    [DispId(1610678276)]
    string Version { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;}

    /// <summary>
    /// A property with both a getter and a setter takes two vtable slots, one for each accessor,
    /// and the bool is marshaled as a COM VARIANT_BOOL by default.
    /// </summary>
    [DispId(1610678277)]
    bool Visible { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [param: In] set;}

    [DispId(1610678279)]
    int LastErrorCode { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [param: In] set;}

    [DispId(1610678281)]
    string LastErrorMessage { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;}

    [DispId(1610678282)]
    object MBApplications { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get;}

    #endregion

    #region Methods

    /// <summary>
    /// Do and RunCommand have the same signature, and for each call the marshaler allocates and
    /// frees the BSTR that carries the string.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void Do([In, MarshalAs(UnmanagedType.BStr)] string command);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string Eval([In, MarshalAs(UnmanagedType.BStr)] string expression);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void RunCommand([In, MarshalAs(UnmanagedType.BStr)] string command);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void RunMenuCommand([In] int id);

    /// <summary>
    /// The returned pointer is wrapped as an IUnknown-based runtime callable wrapper, so callers
    /// cast it to the interface they need.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IUnknown)]
    object DataObject([In] int windowID);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void SetCallback([In, MarshalAs(UnmanagedType.IDispatch)] object callbackobject);

    #endregion

    #region Properties

    [DispId(1610678289)]
    int ProductLevel { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] get;}

    [DispId(1610678290)]
    object MIMapGen { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get;}

    #endregion

    #region Methods

    /// <summary>
    /// The three raw-pointer methods pass the IntPtr without marshaling, so the caller must supply
    /// a COM interface pointer and keep that object alive while it is registered.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void RegisterCallback([In] IntPtr callbackobject);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void SetCallbackEvents([In] IntPtr callbackobject, [In] int eventFlags);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void UnregisterCallback([In] IntPtr callbackobject);

    #endregion
  }
}
