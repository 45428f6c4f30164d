// The plain stand-in of the native host: its engine's value type ALLTYPE, in which the host hands
// arguments and values to the program and takes them back.
using System;
using System.Runtime.InteropServices;

namespace TeltaTro
{
    public static partial class Engine
    {
        /// <summary>
        /// The kind of value an ALLTYPE holds. The short names are the same kinds as the column
        /// types name them.
        /// </summary>
        public enum ALLTYPE_TYPE
        {
            ALLTYPE_NONE = 0,
            ALLTYPE_SHORT,
            ALLTYPE_LONG,
            ALLTYPE_FLOAT,
            ALLTYPE_DOUBLE,
            ALLTYPE_STRING,
            ALLTYPE_LOGICAL,
            ALLTYPE_DATE,
            ALLTYPE_TIME,
            ALLTYPE_DATETIME,
            ALLTYPE_DECIMAL,
            ALLTYPE_INTPTR,
            ALLTYPE_LARGEINT,
            ALLTYPE_THIS,
            ALLTYPE_REFPTR,
            ALLTYPE_STRUCT,
            ALLTYPE_ARRAY,
            ALLTYPE_NULLSHORT,
            ALLTYPE_NULLLONG,
            ALLTYPE_NULLLARGEINT,

            Short = ALLTYPE_SHORT,
            Integer = ALLTYPE_LONG,
            Long = ALLTYPE_LARGEINT,
            Float = ALLTYPE_DOUBLE,
            Decimal = ALLTYPE_DECIMAL,
            NullableShort = ALLTYPE_NULLSHORT,
            NullableInteger = ALLTYPE_NULLLONG,
            NullableLong = ALLTYPE_NULLLARGEINT
        }

        /// <summary>
        /// The value of an ALLTYPE; which member is set follows its ptype.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct ALLTYPE_VALUE
        {
            [FieldOffset(0)] public short shortVal;
            [FieldOffset(0)] public int longVal;
            [FieldOffset(0)] public float floatVal;
            [FieldOffset(0)] public double doubleVal;
            [FieldOffset(0)] public long largeIntVal;
            [FieldOffset(0)] public int logicalVal;
            [FieldOffset(0)] public IntPtr intptrVal;
            [FieldOffset(0)] public sbyte* stringVal;
        }

        /// <summary>
        /// One value, or an array (mbr_count members of mbr_type) or a struct (struct_mbr_count
        /// members) whose members lie at mbr_list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct ALLTYPE
        {
            public ALLTYPE_TYPE ptype;
            public ALLTYPE_VALUE value;
            public ALLTYPE_TYPE mbr_type;
            public uint mbr_count;
            public int struct_mbr_count;
            public ALLTYPE* mbr_list;
        }

        public static bool IsNumber(ALLTYPE_TYPE type)
        {
            switch (type)
            {
                case ALLTYPE_TYPE.ALLTYPE_SHORT:
                case ALLTYPE_TYPE.ALLTYPE_LONG:
                case ALLTYPE_TYPE.ALLTYPE_FLOAT:
                case ALLTYPE_TYPE.ALLTYPE_DOUBLE:
                case ALLTYPE_TYPE.ALLTYPE_DECIMAL:
                case ALLTYPE_TYPE.ALLTYPE_LARGEINT:
                case ALLTYPE_TYPE.ALLTYPE_NULLSHORT:
                case ALLTYPE_TYPE.ALLTYPE_NULLLONG:
                case ALLTYPE_TYPE.ALLTYPE_NULLLARGEINT:
                    return true;
            }
            return false;
        }
    }
}
