/*
 * Declares the types that managed code uses to drive docked windows through COM. DockPosition
 * names where a window sits and CallbackEvents is a combinable set of event kinds. IDockWindow
 * reads a window's state, gets and sets its title and last error code, and activates, closes,
 * docks, floats or pins it. DockErrors gives each numeric dock error code two names.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
	[Guid("E652F1A1-7280-468F-85D2-E63DE0ED17C4")]
	public enum DockPosition
	{
		//float is a reserved word
		PositionFloat = 0,
		/// <summary>
		/// The values are fixed explicitly because the numbers cross COM: 0 is floating and 1 to 4
		/// are the four docked sides.
		/// </summary>
		PositionLeft	= 1,
		PositionTop		= 2,
		PositionRight	= 3,
		PositionBottom	= 4
	}

	[Guid("1383BC94-3AF3-415A-B132-9DED747B3821"), Flags]
	internal enum CallbackEvents
	{
		/// <summary>
		/// The values are powers of two so events can be combined, for example MenuItem |
		/// SetStatusText is 5, and None (0) means no event.
		/// </summary>
		None = 0,
		MenuItem = 1,
		WindowChanged = 2,
		SetStatusText = 4
	}

	/// <summary>
	/// With InterfaceIsIUnknown, calls bind to vtable slots in declaration order, so reordering or
	/// inserting members would make calls land on the wrong native methods.
	/// </summary>
	[ComImport, Guid("990E7A35-EA14-47D2-9684-DE4FB44ED7E5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDockWindow
	{
		[DispId(1610678272)]
		bool Active {[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]get;}

		[DispId(1610678273)]
		int id {[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]get;}

		[DispId(1610678274)] 
		bool Closed { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]get;}

		[DispId(1610678275)] 
		DockPosition DockPosition { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]get;}

		[DispId(1610678276)] 
		int DockSizeCX { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]get;}
	
		[DispId(1610678277)] 
		int DockSizeCY { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]get;}

		[DispId(1610678278)] 
		bool Floating { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]get;}

		[DispId(1610678279)] 
		bool Pinned { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]get;}

		/// <summary>
		/// The DispIds skip one after Title and again after LastErrorCode, the two properties that
		/// also have a setter.
		/// </summary>
		[DispId(1610678280)] 
		string Title
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(1610678282)] 
		int LastErrorCode
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(1610678284)] 
		string LastErrorMessage
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Activate();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Close();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Dock([In] DockPosition DockPosition, [In] int cx, [In] int cy);

		/// <summary>
		/// Float takes the four edges of a rectangle, and FloatSize returns the same four edges in
		/// the same order through out parameters.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Float([In] int left, [In] int top, [In] int right, [In] int bottom);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void FloatSize(out int left, out int top, out int right, out int bottom);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Pin();
	}

    /// <summary>
    /// The codes run from 1721 to 1725. The E_MI_DOCK_SYSTEM_ names share those values, so one
    /// switch cannot use both names of the same code as case labels.
    /// </summary>
    internal enum DockErrors
    {
        ERR_DOCK_INVALID_WINDOW = 1721,

        ERR_DOCK_NOT_INITIALIZED = 1722,

        ERR_DOCK_INIT_ERROR = 1723,

        ERR_DOCK_CREATE_WINDOW = 1724,
        
        ERR_DOCK_UNKNOWN = 1725,

        // The same codes as DockWindow names them.
        E_MI_DOCK_SYSTEM_INVALID_WINDOW = ERR_DOCK_INVALID_WINDOW,
        E_MI_DOCK_SYSTEM_NOT_INITIALIZED = ERR_DOCK_NOT_INITIALIZED,
        E_MI_DOCK_SYSTEM_INIT = ERR_DOCK_INIT_ERROR,
        E_MI_DOCK_SYSTEM_CREATE_WINDOW = ERR_DOCK_CREATE_WINDOW,
        E_MI_DOCK_SYSTEM_UNKNOWN = ERR_DOCK_UNKNOWN
    }
}
