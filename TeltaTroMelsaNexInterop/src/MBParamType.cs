/*
 * Numbers the parameter kinds from 0 to 13. The alias members at the end add no new values, so
 * each alias compares equal to the kind it names.
 */
namespace TeltaTro.MelsaNex.Interop
{
  internal enum MBParamType
  {
    Float = 0,
    Integer = 1,
    Logical = 2,
    SmallInt = 3,
    String = 4,
    StringFixed = 5,
    Struct = 6,
    Array = 7,
    SingleParam = 8,
    IntPtrParam = 9,
    LargeIntParam = 10,
    ThisParam = 11,
    RefPtrParam = 12,
    VariantParam = 13,

    // The newer names (MbParamType) of the kinds above.
    IntParam = SmallInt,
    LongParam = Integer,
    DoubleParam = Float,
    StringParam = String,
    BooleanParam = Logical,
  }
}
