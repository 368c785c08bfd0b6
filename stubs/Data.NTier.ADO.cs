// Stand-in for the runtime's row reader: the rows a cursor fetched, read one at a time by column number.
using GeneXus.Data.NTier;
using System;
using System.Collections.Generic;
namespace GeneXus.Data.NTier.ADO {
	public class GxDataReader : IFieldGetter
	{
		private readonly List<Object[]> rows;
		private int next;

		public GxDataReader( List<Object[]> rows )
		{
			this.rows = rows;
		}

		public Object[] Row { get; private set; }

		public bool Next( )
		{
			Row = next < rows.Count ? rows[next++] : null;
			return Row != null;
		}

		// Columns are numbered from 1.
		public string getString( int column, int length )
		{
			return getVarchar(column);
		}

		public long getLong( int column )
		{
			return Convert.ToInt64(Row[column - 1]);
		}

		public int getInt( int column )
		{
			return Convert.ToInt32(Row[column - 1]);
		}

		public string getVarchar( int column )
		{
			return Convert.ToString(Row[column - 1]);
		}
	}
}
