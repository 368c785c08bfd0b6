/*
 * Copies each application permission's name from gam.AppPermission into the matching
 * gam.RoleAppPrm rows. executePrivate walks all RoleAppPrm keys in key order. For each key it
 * re-reads the row with a lock, looks up the name by RepId, AppId and AppPrmGUID, and updates the
 * row; cleanup then commits. Cursor results pass through one-element arrays that initialize hands
 * to the data store provider and the nested helper class fills by column position, so initialize
 * must run before executePrivate.
 */
using System;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.ADO;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace Jalnora.Security.API {
	public class roleappprmloadredundancy : GXProcedure {
		/// <summary>
		/// Standalone entry: builds its own context and loads the data stores; IsMain true makes
		/// cleanup close the connections afterward.
		/// </summary>
		public roleappprmloadredundancy( )
		{
			context = new GxContext( ) ;
			DataStoreUtil.LoadDataStores( context);
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Default");
			IsMain = true ;
			context.SetDefaultTheme("Modern");
		}

		/// <summary>
		/// Nested call: reuses the caller's context and leaves its connections open, since IsMain
		/// is false.
		/// </summary>
		public roleappprmloadredundancy( IGxContext context )
		{
			this.context = context;
			IsMain = false;
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Default");
		}

		public void release( )
		{
		}

		/// <summary>
		/// Synchronous run; initialize must come first because it creates pr_default and the result
		/// buffers that executePrivate reads.
		/// </summary>
		public void execute( )
		{
			initialize();
			executePrivate();
		}

		/// <summary>
		/// Runs the procedure on a thread-pool thread using a fresh instance whose context takes
		/// this one's submit configuration; that instance is passed as the work item state and this
		/// method returns without waiting.
		/// </summary>
		public void executeSubmit( )
		{
			roleappprmloadredundancy objroleappprmloadredundancy;
			objroleappprmloadredundancy = new roleappprmloadredundancy();
			objroleappprmloadredundancy.context.SetSubmitInitialConfig(context);
			objroleappprmloadredundancy.initialize();
			ThreadPool.QueueUserWorkItem(GXProcedure.PropagateCulture(new WaitCallback(executePrivateCatch)),objroleappprmloadredundancy);
		}

		/// <summary>
		/// Thread-pool callback; the work runs on the instance passed as stateInfo, not on this.
		/// </summary>
		void executePrivateCatch(object stateInfo)
		{
			try
			{
				((roleappprmloadredundancy)stateInfo).executePrivate();
			}
			catch (Exception e)
			{
				// The exception is logged and then rethrown, so it still propagates out of the
				// callback.
				GXUtil.SaveToEventLog("GeneXus X Evolution 2 U5 HF", e);
				throw;
			}
		}

		/// <summary>
		/// Cursor indexes follow the order of the definitions in the helper class: 0 ROLEAPPPRM2, 1
		/// ROLEAPPPRM3, 2 ROLEAPPPRM4, 3 ROLEAPPPRM5.
		/// </summary>
		void executePrivate( )
		{
			/* Using cursor ROLEAPPPRM3 */
			pr_default.execute(1);
			// Status 101 is treated as no more rows; an empty table skips the loop and goes
			// straight to cleanup.
			while ( (pr_default.getStatus(1) != 101) )
			{
				// Key of the current row, taken from element 0 of the outer cursor's buffers;
				// these five values become the parameters of the locked re-read.
				A1RepId = ROLEAPPPRM3_A1RepId[0];
				A2RoleId = ROLEAPPPRM3_A2RoleId[0];
				A131AppId = ROLEAPPPRM3_A131AppId[0];
				A596AppPrmGUID = ROLEAPPPRM3_A596AppPrmGUID[0];
				A889RoleAppPrmToken = ROLEAPPPRM3_A889RoleAppPrmToken[0];
				/* Using cursor ROLEAPPPRM2 */
				pr_default.execute(0, new Object[] {A1RepId, A2RoleId, A131AppId, A596AppPrmGUID, A889RoleAppPrmToken});
				// If the re-read finds no row with that key, the row is skipped and the outer
				// cursor moves on.
				if ( (pr_default.getStatus(0) != 101) )
				{
					// Refreshes the fields from the locked read, declared FOR UPDATE OF
					// AppPrmName, so the update below targets the locked row's values.
					A599AppPrmName = ROLEAPPPRM2_A599AppPrmName[0];
					A596AppPrmGUID = ROLEAPPPRM2_A596AppPrmGUID[0];
					A131AppId = ROLEAPPPRM2_A131AppId[0];
					A2RoleId = ROLEAPPPRM2_A2RoleId[0];
					A1RepId = ROLEAPPPRM2_A1RepId[0];
					A889RoleAppPrmToken = ROLEAPPPRM2_A889RoleAppPrmToken[0];
					/* Using cursor ROLEAPPPRM4 */
					pr_default.execute(2, new Object[] {A1RepId, A131AppId, A596AppPrmGUID});
					// The name looked up in gam.AppPermission by RepId, AppId and AppPrmGUID
					// replaces the one just read, and the lookup cursor is closed at once.
					A599AppPrmName = ROLEAPPPRM4_A599AppPrmName[0];
					pr_default.close(2);
					/* Using cursor ROLEAPPPRM5 */
					pr_default.execute(3, new Object[] {A599AppPrmName, A1RepId, A2RoleId, A131AppId, A596AppPrmGUID, A889RoleAppPrmToken});
					// The UPDATE writes the looked-up name to the row matching all five key
					// columns; it has no result buffers, hence the empty entry in initialize.
					pr_default.close(3);
					// Flags the RoleAppPrm table as updated in the Default data store's smart
					// cache, once per row written.
					dsDefault.SmartCacheProvider.SetUpdated("RoleAppPrm");
				}
				// Closes the locked re-read before advancing, so cursor 0 is reopened with the
				// next row's parameters.
				pr_default.close(0);
				pr_default.readNext(1);
			}
			// Closes every cursor used, including ones already closed inside the loop, which also
			// covers a loop that never ran.
			pr_default.close(1);
			pr_default.close(0);
			pr_default.close(2);
			cleanup();
		}

		/// <summary>
		/// Commits under this procedure's name, then closes connections only for a standalone run
		/// before ExitApp.
		/// </summary>
		public override void cleanup( )
		{
			context.CommitDataStores( "roleappprmloadredundancy",pr_default);
			CloseOpenCursors();
			if ( IsMain )
			{
				context.CloseConnections();
			}
			ExitApp();
		}

		protected void CloseOpenCursors( )
		{
		}

		/// <summary>
		/// Allocates one-element buffers; strings start empty rather than null.
		/// </summary>
		public override void initialize( )
		{
			ROLEAPPPRM3_A1RepId = new int[1] ;
			ROLEAPPPRM3_A2RoleId = new long[1] ;
			ROLEAPPPRM3_A131AppId = new long[1] ;
			ROLEAPPPRM3_A596AppPrmGUID = new string[] {""} ;
			ROLEAPPPRM3_A889RoleAppPrmToken = new string[] {""} ;
			A596AppPrmGUID = "";
			A889RoleAppPrmToken = "";
			ROLEAPPPRM2_A599AppPrmName = new string[] {""} ;
			ROLEAPPPRM2_A596AppPrmGUID = new string[] {""} ;
			ROLEAPPPRM2_A131AppId = new long[1] ;
			ROLEAPPPRM2_A2RoleId = new long[1] ;
			ROLEAPPPRM2_A1RepId = new int[1] ;
			ROLEAPPPRM2_A889RoleAppPrmToken = new string[] {""} ;
			A599AppPrmName = "";
			ROLEAPPPRM4_A599AppPrmName = new string[] {""} ;
			// Each inner array lists the buffers for the cursor at the same index, in the column
			// order getResults writes them; the empty fourth entry belongs to the UPDATE.
			pr_default = new DataStoreProvider(context, new roleappprmloadredundancy__default(),
				new Object[][] {
					new Object[] {
					ROLEAPPPRM2_A599AppPrmName, ROLEAPPPRM2_A596AppPrmGUID, ROLEAPPPRM2_A131AppId, ROLEAPPPRM2_A2RoleId, ROLEAPPPRM2_A1RepId, ROLEAPPPRM2_A889RoleAppPrmToken
					}
					, new Object[] {
					ROLEAPPPRM3_A1RepId, ROLEAPPPRM3_A2RoleId, ROLEAPPPRM3_A131AppId, ROLEAPPPRM3_A596AppPrmGUID, ROLEAPPPRM3_A889RoleAppPrmToken
					}
					, new Object[] {
					ROLEAPPPRM4_A599AppPrmName
					}
					, new Object[] {
					}
				}
			);
			// Resets the context error code before the run.
			context.Gx_err = 0;
		}

		private int A1RepId ;
		private long A2RoleId ;
		private long A131AppId ;
		private String A596AppPrmGUID ;
		private String A889RoleAppPrmToken ;
		private String A599AppPrmName ;
		private IGxDataStore dsGAM ;
		private IGxDataStore dsDefault ;
		private IDataStoreProvider pr_default ;
		private int[] ROLEAPPPRM3_A1RepId ;
		private long[] ROLEAPPPRM3_A2RoleId ;
		private long[] ROLEAPPPRM3_A131AppId ;
		private String[] ROLEAPPPRM3_A596AppPrmGUID ;
		private String[] ROLEAPPPRM3_A889RoleAppPrmToken ;
		private String[] ROLEAPPPRM2_A599AppPrmName ;
		private String[] ROLEAPPPRM2_A596AppPrmGUID ;
		private long[] ROLEAPPPRM2_A131AppId ;
		private long[] ROLEAPPPRM2_A2RoleId ;
		private int[] ROLEAPPPRM2_A1RepId ;
		private String[] ROLEAPPPRM2_A889RoleAppPrmToken ;
		private String[] ROLEAPPPRM4_A599AppPrmName ;
	}

	public partial class roleappprmloadredundancy__default : DataStoreHelperBase, IDataStoreHelper
	{
		/// <summary>
		/// Static, so all instances share one definition array, built on first use.
		/// </summary>
		private static CursorDef[] def;
		public CursorDef[] getCursors( )
		{
			cursorDefinitions();
			return def;
		}

		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				 // Entry order fixes the cursor indexes used by execute; ROLEAPPPRM3 reads every
				 // row ordered by the full five-column key, and ROLEAPPPRM2 locks each row by that
				 // key before the update.
				 def = new CursorDef[] {
					new CursorDef("ROLEAPPPRM2", "SELECT AppPrmName, AppPrmGUID, AppId, RoleId, RepId, RoleAppPrmToken FROM gam.RoleAppPrm WHERE RepId = ? AND RoleId = ? AND AppId = ? AND AppPrmGUID = ? AND RoleAppPrmToken = ?  FOR UPDATE OF AppPrmName", true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, true, this, new Object[] {new ParDef("RepId",GXType.Int32,9,0) ,new ParDef("RoleId",GXType.Int64,12,0) ,new ParDef("AppId",GXType.Int64,12,0) ,new ParDef("AppPrmGUID",GXType.NVarChar,40,0) ,new ParDef("RoleAppPrmToken",GXType.NVarChar,254,0) }, 1, GxCacheFrequency.OFF, true, false )
					,new CursorDef("ROLEAPPPRM3", "SELECT RepId, RoleId, AppId, AppPrmGUID, RoleAppPrmToken FROM gam.RoleAppPrm ORDER BY RepId, RoleId, AppId, AppPrmGUID, RoleAppPrmToken ", true, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, true, this, Array.Empty<Object>()
					, 1, GxCacheFrequency.OFF, true, false )
					,new CursorDef("ROLEAPPPRM4", "SELECT AppPrmName FROM gam.AppPermission WHERE RepId = ? AND AppId = ? AND AppPrmGUID = ? ", false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, true, this, new Object[] {new ParDef("RepId",GXType.Int32,9,0) ,new ParDef("AppId",GXType.Int64,12,0) ,new ParDef("AppPrmGUID",GXType.NVarChar,40,0) }, 1, GxCacheFrequency.OFF, true, false )
					,new CursorDef("ROLEAPPPRM5", "UPDATE gam.RoleAppPrm SET AppPrmName=?  WHERE RepId = ? AND RoleId = ? AND AppId = ? AND AppPrmGUID = ? AND RoleAppPrmToken = ?", GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, new Object[] {new ParDef("AppPrmName",GXType.NVarChar,254,0) ,new ParDef("RepId",GXType.Int32,9,0) ,new ParDef("RoleId",GXType.Int64,12,0) ,new ParDef("AppId",GXType.Int64,12,0) ,new ParDef("AppPrmGUID",GXType.NVarChar,40,0) ,new ParDef("RoleAppPrmToken",GXType.NVarChar,254,0) } )
				 };
			}
		}

		/// <summary>
		/// Fills element 0 of each buffer from the current row by column position; lengths 254 and
		/// 40 match the parameter sizes of the name, token and GUID columns. Cursor 3 returns no
		/// rows and has no case.
		/// </summary>
		public void getResults( int cursor ,
                                IFieldGetter rslt ,
                                Object[] buf )
		{
			switch ( cursor )
			{
				case 0 :
					((String[]) buf[0])[0] = rslt.getString(1, 254);
					((String[]) buf[1])[0] = rslt.getString(2, 40);
					((long[]) buf[2])[0] = rslt.getLong(3);
					((long[]) buf[3])[0] = rslt.getLong(4);
					((int[]) buf[4])[0] = rslt.getInt(5);
					((String[]) buf[5])[0] = rslt.getString(6, 254);
					break;
				case 1 :
					((int[]) buf[0])[0] = rslt.getInt(1);
					((long[]) buf[1])[0] = rslt.getLong(2);
					((long[]) buf[2])[0] = rslt.getLong(3);
					((String[]) buf[3])[0] = rslt.getString(4, 40);
					((String[]) buf[4])[0] = rslt.getString(5, 254);
					break;
				case 2 :
					((String[]) buf[0])[0] = rslt.getString(1, 254);
					break;
			}
		}
	}

}
