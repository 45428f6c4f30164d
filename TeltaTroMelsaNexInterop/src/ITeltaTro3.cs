/*
 * Declares the next version of the host's vtable-bound COM interface: it repeats every ITeltaTro2
 * member and then adds calls that register and remove a docking window identified by a window
 * handle. A caller holding an ITeltaTro3 reference reaches the older members through the same
 * slots, and the two dock-window methods sit after them. As in ITeltaTro2, all members use
 * PreserveSig, so the runtime does not raise failures as exceptions.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace TeltaTro.MelsaNex.Interop
{
  /// <summary>
  /// This redeclares every ITeltaTro2 member with "new", in the same order, so the vtable prefix
  /// matches ITeltaTro2. Keep this order in step with ITeltaTro2 and append new members only at the
  /// end.
  /// </summary>
  [ComImport, Guid("F711B875-E7CA-46ad-97D1-A9D86C9E723E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [DefaultMember("Name")]
  interface ITeltaTro3 : ITeltaTro2, ITeltaTro
  {
    #region Properties

    /// <summary>
    /// The DispIds are copied unchanged from ITeltaTro2 so that late-bound calls resolve the same way
    /// through either interface.
    /// </summary>
    [DispId(1610678272)]
    new object Application { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get;}

    /// <summary>
    /// The new modifier only hides the inherited C# member. Declaring the member here is what gives
    /// this interface its own slot for it, and removing any one of them would shift every later
    /// slot.
    /// </summary>
    [DispId(1610678273)]
    new object Parent { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get;}

    [DispId(0)]
    new string Name { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;}

    [DispId(1610678275)]
    new string FullName { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;}

    [DispId(1610678276)]
    new string Version { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;}

    /// <summary>
    /// Visible and LastErrorCode each keep both accessors, because dropping a setter would remove a
    /// slot and misalign every member after it.
    /// </summary>
    [DispId(1610678277)]
    new bool Visible { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [param: In] set;}

    [DispId(1610678279)]
    new int LastErrorCode { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [param: In] set;}

    [DispId(1610678281)]
    new string LastErrorMessage { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;}

    [DispId(1610678282)]
    new object MBApplications { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get;}

    #endregion

    #region Methods

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    new void Do([In, MarshalAs(UnmanagedType.BStr)] string command);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    new string Eval([In, MarshalAs(UnmanagedType.BStr)] string expression);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    new void RunCommand([In, MarshalAs(UnmanagedType.BStr)] string command);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    new void RunMenuCommand([In] int id);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IUnknown)]
    new object DataObject([In] int windowID);

    /// <summary>
    /// SetCallback takes a managed object marshaled as IDispatch, unlike the IntPtr-based
    /// registration methods further down.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    new void SetCallback([In, MarshalAs(UnmanagedType.IDispatch)] object callbackobject);

    #endregion

    #region Properties

    /// <summary>
    /// ProductLevel and MIMapGen come after the methods block, which matches their position in
    /// ITeltaTro2, rather than sitting with the other properties.
    /// </summary>
    [DispId(1610678289)]
    new int ProductLevel { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] get;}

    [DispId(1610678290)]
    new object MIMapGen { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get;}

    #endregion

    #region Methods

    /// <summary>
    /// The raw-pointer callback methods keep their ITeltaTro2 slots. Only the members below are new
    /// to this interface.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    new void RegisterCallback([In] IntPtr callbackobject);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    new void SetCallbackEvents([In] IntPtr callbackobject, [In] int eventFlags);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    new void UnregisterCallback([In] IntPtr callbackobject);

    /// <summary>
    /// The hwnd is passed as a 32-bit int, and the Optional attribute lets C# callers leave out
    /// domainid, in which case default(int), which is 0, is passed.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    object RegisterDockWindow([In] int hwnd, [In, Optional] int domainid);

    /// <summary>
    /// It takes a dispatch object of the same marshaled type that RegisterDockWindow returns, and
    /// because the two come last they occupy the final two slots.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void UnregisterDockWindow([In, MarshalAs(UnmanagedType.IDispatch)] object dockWindow);

    #endregion
  }
}
