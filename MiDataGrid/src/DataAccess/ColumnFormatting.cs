/*
 * Column display formats, with Date fixed at zero and the rest following.
 */
namespace TeltaTro.MelsaNex.DataAccess
{
	public enum ColumnFormatting
	{
		Date = 0,
		Datetime,
		None,
		Time,
		HotLink,
		Left
	};
}
