// Stand-in for the runtime's cursor layer: numbered cursors of a job's helper, run on data store "Default",
// whose rows are handed to the helper's getResults to fill the job's buffers.
using GeneXus.Application;
using GeneXus.Data.ADO;
using GeneXus.Data.NTier.ADO;
using System;
namespace GeneXus.Data.NTier {
	public enum GxCacheFrequency { OFF }

	public interface IFieldGetter
	{
		string getString( int column, int length );
		long getLong( int column );
		int getInt( int column );
		string getVarchar( int column );
	}

	public interface IDataStoreHelper
	{
		CursorDef[] getCursors( );
		void getResults( int cursor, IFieldGetter rslt, Object[] buf );
	}

	public abstract class DataStoreHelperBase
	{
	}

	// SQLite binds the values by position, so the description of a parameter is not needed.
	public class ParDef
	{
		public ParDef( string name, GXType type, int length, int decimals )
		{
		}
	}

	public class CursorDef
	{
		public readonly string Sql;
		public readonly GxErrorMask ErrorMask;
		public readonly bool ReturnsRows;

		// The flags, fetch size and cache frequency tune the Informix cursor; SQLite has no use for them.
		public CursorDef( string name, string sql, bool flag1, GxErrorMask errorMask, bool flag2, IDataStoreHelper helper, Object[] parameters, int fetchSize, GxCacheFrequency cacheFrequency, bool flag3, bool flag4 ) : this(name, sql, errorMask, parameters)
		{
			ReturnsRows = true;
		}

		public CursorDef( string name, string sql, GxErrorMask errorMask, Object[] parameters )
		{
			Sql = sql;
			ErrorMask = errorMask;
		}
	}

	public interface IDataStoreProvider
	{
		void execute( int cursor );
		void execute( int cursor, Object[] parameters );
		int getStatus( int cursor );
		void readNext( int cursor );
		void close( int cursor );
	}

	public class DataStoreProvider : IDataStoreProvider
	{
		private const int EndOfRows = 101;
		private readonly IDataStoreHelper helper;
		private readonly Object[][] buffers;
		private readonly GxConnection db;
		private readonly GxDataReader[] readers;

		public DataStoreProvider( IGxContext context, IDataStoreHelper helper, Object[][] buffers )
		{
			this.helper = helper;
			this.buffers = buffers;
			db = context.GetDataStore("Default").Db;
			readers = new GxDataReader[buffers.Length];
		}

		public void execute( int cursor )
		{
			execute(cursor, Array.Empty<Object>());
		}

		// A query fetches its first row into the buffers at once; a statement returns no rows.
		public void execute( int cursor, Object[] parameters )
		{
			CursorDef def = helper.getCursors()[cursor];
			readers[cursor] = new GxDataReader(db.Execute(def.Sql, parameters, def.ErrorMask));
			if (def.ReturnsRows)
				readNext(cursor);
		}

		public int getStatus( int cursor )
		{
			return readers[cursor]?.Row == null ? EndOfRows : 0;
		}

		public void readNext( int cursor )
		{
			if (readers[cursor].Next())
				helper.getResults(cursor, readers[cursor], buffers[cursor]);
		}

		public void close( int cursor )
		{
			readers[cursor] = null;
		}
	}
}
