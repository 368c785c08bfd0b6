// Stand-in for the runtime's application layer: the context that holds a job's data stores and settings.
using GeneXus.Data;
using GeneXus.Data.NTier;
using System.Collections.Generic;
namespace GeneXus.Application {
	public interface IGxContext
	{
		IGxDataStore GetDataStore( string name );
		void SetDefaultTheme( string theme );
		void SetSubmitInitialConfig( IGxContext context );
		void CommitDataStores( string name, IDataStoreProvider provider );
		void CloseConnections( );
		short Gx_err { get; set; }
	}

	public class GxContext : IGxContext
	{
		public readonly Dictionary<string, IGxDataStore> DataStores = new Dictionary<string, IGxDataStore>();
		public string Theme;
		public short Gx_err { get; set; }

		public IGxDataStore GetDataStore( string name )
		{
			return DataStores[name];
		}

		public void SetDefaultTheme( string theme )
		{
			Theme = theme;
		}

		public void SetSubmitInitialConfig( IGxContext context )
		{
			Theme = ((GxContext)context).Theme;
		}

		public void CommitDataStores( string name, IDataStoreProvider provider )
		{
			foreach (IGxDataStore dataStore in DataStores.Values)
				dataStore.Db.Commit();
		}

		public void CloseConnections( )
		{
			foreach (IGxDataStore dataStore in DataStores.Values)
				dataStore.Db.Close();
		}
	}
}
