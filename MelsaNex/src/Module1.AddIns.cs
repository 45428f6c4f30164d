using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using TeltaTro.MelsaNex.Interop;

internal partial class Module1
{
    #region AddIn arguments
    /// <summary>
    /// Gets the managed simple argument out of a native ALLTYPE structure: its value, and its kind
    /// as the add-in's method parameters are matched by. A ByRef argument has its value written
    /// back after the call.
    /// </summary>
    internal static unsafe SimpleArg GetSimpleArg(Engine.ALLTYPE* pAllt, bool byRef)
    {
        SimpleArg sa = new SimpleArg();
        sa.ByRef = byRef;
        switch (pAllt->ptype)
        {
            case Engine.ALLTYPE_TYPE.ALLTYPE_SHORT:
                sa.ParamType = MbParamType.IntParam;
                sa.Data = pAllt->value.shortVal;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LONG:
                sa.ParamType = MbParamType.LongParam;
                sa.Data = pAllt->value.longVal;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_FLOAT:
                sa.ParamType = MbParamType.SingleParam;
                sa.Data = pAllt->value.floatVal;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_DOUBLE:
                sa.ParamType = MbParamType.DoubleParam;
                sa.Data = pAllt->value.doubleVal;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_STRING:
                sa.ParamType = MbParamType.StringParam;
                sa.Data = new string(pAllt->value.stringVal);
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LOGICAL:
                sa.ParamType = MbParamType.BooleanParam;
                sa.Data = pAllt->value.logicalVal != 0;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_INTPTR:
                sa.ParamType = MbParamType.IntPtrParam;
                sa.Data = pAllt->value.intptrVal;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LARGEINT:
                sa.ParamType = MbParamType.LargeIntParam;
                sa.Data = pAllt->value.largeIntVal;
                break;
            // An object the host holds is passed by the id the add-in's domain gave it.
            case Engine.ALLTYPE_TYPE.ALLTYPE_THIS:
                sa.ParamType = MbParamType.ThisParam;
                sa.Data = pAllt->value.longVal;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_REFPTR:
                sa.ParamType = MbParamType.RefPtrParam;
                sa.Data = pAllt->value.longVal;
                break;
            default:
                sa.ParamType = MbParamType.VariantParam;
                break;
        }
        return sa;
    }

    /// <summary>
    /// Writes a simple argument's value back into a native ALLTYPE structure, converted to the
    /// kind the structure holds. A string goes into a block of the host's heap, which the host then
    /// owns. An untyped structure (the return of a method the host declared without one) is left.
    /// </summary>
    internal static unsafe void ApplySimpleArg(Engine.ALLTYPE* pAllt, SimpleArg sa)
    {
        object data = sa.Data;
        switch (pAllt->ptype)
        {
            case Engine.ALLTYPE_TYPE.ALLTYPE_SHORT:
                pAllt->value.shortVal = Convert.ToInt16(data, CultureInfo.InvariantCulture);
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LONG:
            case Engine.ALLTYPE_TYPE.ALLTYPE_THIS:
            case Engine.ALLTYPE_TYPE.ALLTYPE_REFPTR:
                pAllt->value.longVal = Convert.ToInt32(data, CultureInfo.InvariantCulture);
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_FLOAT:
                pAllt->value.floatVal = Convert.ToSingle(data, CultureInfo.InvariantCulture);
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_DOUBLE:
                pAllt->value.doubleVal = Convert.ToDouble(data, CultureInfo.InvariantCulture);
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LOGICAL:
                pAllt->value.logicalVal = Convert.ToBoolean(data, CultureInfo.InvariantCulture) ? 1 : 0;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_INTPTR:
                pAllt->value.intptrVal = data is IntPtr ? (IntPtr)data : IntPtr.Zero;
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_LARGEINT:
                pAllt->value.largeIntVal = Convert.ToInt64(data, CultureInfo.InvariantCulture);
                break;
            case Engine.ALLTYPE_TYPE.ALLTYPE_STRING:
                {
                    byte[] text = Encoding.Default.GetBytes(Convert.ToString(data, CultureInfo.InvariantCulture));
                    uint handle;
                    sbyte* block;
                    falloc2((uint)text.Length + 1, &handle, (void**)&block);
                    Marshal.Copy(text, 0, (IntPtr)block, text.Length);
                    block[text.Length] = 0;
                    pAllt->value.stringVal = block;
                }
                break;
        }
    }
    #endregion

    /// <summary>
    /// Records an exception that an export caught so that it doesn't reach the host.
    /// </summary>
    internal static void LogUnhandledException(Exception e)
    {
        Trace.TraceError("Unhandled exception: {0}", e);
    }
}
