using System;

namespace TeltaTro.MelsaNex.Controls
{
	//This is C#'s approximation to C++'s covariant return types.
	internal interface ICloneable<out T> : ICloneable
	{
		/// <summary>
		/// Returns T without a cast. Implementers must also supply the non-generic Clone.
		/// </summary>
		new T Clone();
	}
}
