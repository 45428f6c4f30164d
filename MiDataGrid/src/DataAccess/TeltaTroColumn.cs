/*
 * Holds a column's name and CLR type, throws ArgumentException for a null or empty name, and
 * chooses Date formatting for DateTime and Left otherwise.
 */
using System;

namespace TeltaTro.MelsaNex.DataAccess
{
	public class TeltaTroColumn
	{
		public TeltaTroColumn(string colName, Type colType)
		{
			if (String.IsNullOrEmpty(colName))
				throw new ArgumentException();

			Name = colName;
			Type = colType;
			Formatting = (Type == typeof(DateTime)) ?
								ColumnFormatting.Date : ColumnFormatting.Left;
		}

		public string Name { get; private set; }
		public Type Type { get; private set; }

		/// <summary>
		/// Type checks are exact, so a nullable DateTime column reports IsDate false.
		/// </summary>
		public bool IsString { get { return Type == typeof(string); } }
		public bool IsDate { get { return Type == typeof(DateTime); } }
		public bool IsLogical { get { return Type == typeof(bool); } }

		public bool RightJustified { get; set; }
		public ColumnFormatting Formatting { get; set; }
	}
}
