// Stand-in for the runtime's data layer: the data stores, read from the GAM_DATABASE setting, and DDL commands.
using GeneXus.Application;
using GeneXus.Data.ADO;
using System;
namespace GeneXus.Data {
	[Flags]
	public enum GxErrorMask { GX_NOMASK = 0, GX_MASKLOOPLOCK = 1, GX_MASKALLERRORS = 2 }

	public enum GXType { Int32, Int64, NVarChar }

	public interface IGxDataStore
	{
		GxConnection Db { get; }
		SmartCacheProvider SmartCacheProvider { get; }
	}

	public class GxDataStore : IGxDataStore
	{
		public GxDataStore( GxConnection db )
		{
			Db = db;
		}

		public GxConnection Db { get; }
		public SmartCacheProvider SmartCacheProvider { get; } = new SmartCacheProvider();
	}

	// This stand-in caches no query results, so a table's update has nothing to drop.
	public class SmartCacheProvider
	{
		public void SetUpdated( string table )
		{
		}
	}

	public static class DataStoreUtil
	{
		// Both data stores are on the SQLite file that GAM_DATABASE names.
		public static void LoadDataStores( IGxContext context )
		{
			string file = Environment.GetEnvironmentVariable("GAM_DATABASE") ?? throw new InvalidOperationException("GAM_DATABASE names no database file");
			foreach (string name in new[] { "Default", "GAM" })
				((GxContext)context).DataStores[name] = new GxDataStore(new GxConnection(file));
		}
	}

	public class GxCommand
	{
		private readonly GxConnection db;
		private readonly string sql;
		public GxErrorMask ErrorMask;

		// The data store, timeout and flags tune the Informix command; SQLite has no use for them.
		public GxCommand( GxConnection db, string sql, IGxDataStore dataStore, int timeout, bool flag1, bool flag2, Object parameters )
		{
			this.db = db;
			this.sql = sql;
		}

		public void ExecuteStmt( )
		{
			db.Execute(sql, Array.Empty<Object>(), ErrorMask);
		}

		// The statement is run directly, so nothing stays prepared.
		public void Drop( )
		{
		}
	}
}
