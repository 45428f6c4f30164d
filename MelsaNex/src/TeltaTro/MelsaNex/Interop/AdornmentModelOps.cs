using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
	/// <summary>
	/// Provides a series of operations on the MiApp.IAdornmentModel interface.  This interface supports native C++ only.
	/// </summary>
	[ComVisible(false)]
	public class AdornmentModelOps
	{

		#region Conversion methods

		/// <summary>
		/// Compare two double values to see if they are equal within the single precision float error.
		/// </summary>
		/// <param name="firstValue">double to compare</param>
		/// <param name="secondValue">double to compare</param>
		/// <returns>true if equal, false if not.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool AreSameValues(double firstValue, double secondValue)
		{
			// The tolerance is 2^-23, the single-precision machine epsilon, applied as an absolute
			// difference, so 1.0 and 1.0000001 compare equal while large magnitudes need exact
			// closeness.
			return (System.Math.Abs(firstValue - secondValue) <= 1.1920928955078125e-07);
		}

		#endregion
	}
}
