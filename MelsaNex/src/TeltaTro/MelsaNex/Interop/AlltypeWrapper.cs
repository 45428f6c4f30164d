/*
 * Converts cell values between .NET objects and the host's ALLTYPE tagged value. An AlltypeWrapper
 * holds one value together with its column's host type, and GetValue writes it into an ALLTYPE.
 * ToObject reads an ALLTYPE back into a boxed .NET value. ToType gives the .NET type a grid column
 * takes for each host type, so the grid's columns and the values read back agree on the date and
 * decimal kinds.
 */
using System;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// A cell value with the host type of its column, handed to the host as an ALLTYPE. Dates and
    /// times travel as OLE automation dates; a string is allocated for the host, which frees it.
    /// </summary>
    public class AlltypeWrapper
    {
        private readonly object _value;
        private readonly ALLTYPE_TYPE _type;

        /// <summary>
        /// The host type decides which union member GetValue fills and how the value is converted.
        /// </summary>
        public AlltypeWrapper(object value, ALLTYPE_TYPE type)
        {
            _value = value;
            _type = type;
        }

        /// <summary>
        /// Writes the value into *pValue; a null value gives ALLTYPE_NONE.
        /// </summary>
        public unsafe void GetValue(ALLTYPE* pValue)
        {
            *pValue = new ALLTYPE();
            // The struct was just zeroed, so any bytes of the union the chosen member doesn't
            // cover are 0. A null value stops here as ALLTYPE_NONE, whatever the column's type.
            pValue->ptype = _value == null ? ALLTYPE_TYPE.ALLTYPE_NONE : _type;
            if (_value == null)
            {
                return;
            }
            // Nullable variants are written like their plain types. Convert throws when the value
            // can't be converted, for example a non-numeric string for ALLTYPE_LONG.
            switch (_type)
            {
                case ALLTYPE_TYPE.ALLTYPE_SHORT:
                case ALLTYPE_TYPE.ALLTYPE_NULLSHORT:
                    pValue->value.shortVal = Convert.ToInt16(_value);
                    break;
                case ALLTYPE_TYPE.ALLTYPE_LONG:
                case ALLTYPE_TYPE.ALLTYPE_NULLLONG:
                    pValue->value.longVal = Convert.ToInt32(_value);
                    break;
                case ALLTYPE_TYPE.ALLTYPE_LARGEINT:
                case ALLTYPE_TYPE.ALLTYPE_NULLLARGEINT:
                    pValue->value.largeIntVal = Convert.ToInt64(_value);
                    break;
                case ALLTYPE_TYPE.ALLTYPE_FLOAT:
                    pValue->value.floatVal = Convert.ToSingle(_value);
                    break;
                case ALLTYPE_TYPE.ALLTYPE_DOUBLE:
                // A decimal is sent as a double, so it keeps only a double's precision.
                case ALLTYPE_TYPE.ALLTYPE_DECIMAL:
                    pValue->value.doubleVal = Convert.ToDouble(_value);
                    break;
                case ALLTYPE_TYPE.ALLTYPE_LOGICAL:
                    pValue->value.logicalVal = Convert.ToBoolean(_value) ? 1 : 0;
                    break;
                case ALLTYPE_TYPE.ALLTYPE_DATE:
                case ALLTYPE_TYPE.ALLTYPE_TIME:
                case ALLTYPE_TYPE.ALLTYPE_DATETIME:
                    // All three date and time kinds are sent as an OLE automation double: the
                    // whole part counts days and the fraction is the time of day, so a fraction of
                    // .5 is noon.
                    pValue->value.doubleVal = Convert.ToDateTime(_value).ToOADate();
                    break;
                default:
                    // Strings, and every type not listed above, go as ALLTYPE_STRING from the
                    // value's ToString, copied into ANSI memory by Marshal.StringToHGlobalAnsi; a
                    // Guid, for example, is sent as its text.
                    pValue->ptype = ALLTYPE_TYPE.ALLTYPE_STRING;
                    pValue->value.stringVal = (sbyte*)Marshal.StringToHGlobalAnsi(_value.ToString());
                    break;
            }
        }

        /// <summary>
        /// The value of an ALLTYPE the host filled in, as the .NET type of its host type; null for
        /// ALLTYPE_NONE. A string stays the host's.
        /// </summary>
        internal static unsafe object ToObject(ALLTYPE* pValue)
        {
            // Nullable variants are read like their plain types, so the boxed value never shows
            // whether the host type was nullable.
            switch (pValue->ptype)
            {
                case ALLTYPE_TYPE.ALLTYPE_NONE:
                    return null;
                case ALLTYPE_TYPE.ALLTYPE_SHORT:
                case ALLTYPE_TYPE.ALLTYPE_NULLSHORT:
                    return pValue->value.shortVal;
                case ALLTYPE_TYPE.ALLTYPE_LONG:
                case ALLTYPE_TYPE.ALLTYPE_NULLLONG:
                    return pValue->value.longVal;
                case ALLTYPE_TYPE.ALLTYPE_LARGEINT:
                case ALLTYPE_TYPE.ALLTYPE_NULLLARGEINT:
                    return pValue->value.largeIntVal;
                case ALLTYPE_TYPE.ALLTYPE_FLOAT:
                    return pValue->value.floatVal;
                case ALLTYPE_TYPE.ALLTYPE_DOUBLE:
                    return pValue->value.doubleVal;
                case ALLTYPE_TYPE.ALLTYPE_DECIMAL:
                    // A decimal column's value arrives as a double and is cast to decimal.
                    return (decimal)pValue->value.doubleVal;
                case ALLTYPE_TYPE.ALLTYPE_LOGICAL:
                    return pValue->value.logicalVal != 0;
                case ALLTYPE_TYPE.ALLTYPE_DATE:
                case ALLTYPE_TYPE.ALLTYPE_TIME:
                case ALLTYPE_TYPE.ALLTYPE_DATETIME:
                    return DateTime.FromOADate(pValue->value.doubleVal);
                default:
                    // Any other type is read as an ANSI string and copied into a new .NET string;
                    // a null pointer gives an empty string, not null.
                    return pValue->value.stringVal != null ? new string(pValue->value.stringVal) : string.Empty;
            }
        }

        /// <summary>
        /// The .NET type values of a host type take in the grid; other types show as text.
        /// </summary>
        internal static Type ToType(ALLTYPE_TYPE type)
        {
            // Nullable variants share their plain type, all three date and time kinds map to
            // DateTime, and every type not listed, strings included, maps to string.
            switch (type)
            {
                case ALLTYPE_TYPE.ALLTYPE_SHORT:
                case ALLTYPE_TYPE.ALLTYPE_NULLSHORT:
                    return typeof(short);
                case ALLTYPE_TYPE.ALLTYPE_LONG:
                case ALLTYPE_TYPE.ALLTYPE_NULLLONG:
                    return typeof(int);
                case ALLTYPE_TYPE.ALLTYPE_LARGEINT:
                case ALLTYPE_TYPE.ALLTYPE_NULLLARGEINT:
                    return typeof(long);
                case ALLTYPE_TYPE.ALLTYPE_FLOAT:
                    return typeof(float);
                case ALLTYPE_TYPE.ALLTYPE_DOUBLE:
                    return typeof(double);
                case ALLTYPE_TYPE.ALLTYPE_DECIMAL:
                    return typeof(decimal);
                case ALLTYPE_TYPE.ALLTYPE_LOGICAL:
                    return typeof(bool);
                case ALLTYPE_TYPE.ALLTYPE_DATE:
                case ALLTYPE_TYPE.ALLTYPE_TIME:
                case ALLTYPE_TYPE.ALLTYPE_DATETIME:
                    return typeof(DateTime);
                default:
                    return typeof(string);
            }
        }
    }
}
