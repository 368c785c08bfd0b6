/*
 * Adds new columns to gam.Session and gam.SessionHistory and creates the gam.SessionHistoryLog
 * table as a GXReorganization run. executePrivate first runs PreviousCheck, which refuses to
 * proceed when any of those columns or the table already exists. ExecuteReorganization then prints
 * row counts for the two altered tables and, unless only counts are wanted, registers the three
 * DDL methods as numbered blocks and submits them on a single thread. Existence checks query the
 * catalog tables SYSTABLES and SYSCOLUMNS through cursors whose results land in one-element
 * buffers set up by initialize, so initialize must run first.
 */
using System;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.ADO;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Reorg;
using GeneXus.Resources;
namespace Jalnora.Security.API {
	public class reorg : GXReorganization {

		/// <summary>
		/// Standalone entry: creates its own context and loads the data stores, with IsMain true.
		/// </summary>
		public reorg( )
		{
			context = new GxContext( ) ;
			DataStoreUtil.LoadDataStores( context);
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Default");
			IsMain = true ;
			context.SetDefaultTheme("Modern");
		}

		/// <summary>
		/// Nested use: shares the caller's context, with IsMain false.
		/// </summary>
		public reorg( IGxContext context )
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
		/// initialize must run before executePrivate since it creates pr_default, which the
		/// existence checks use.
		/// </summary>
		public void execute( )
		{
			initialize();
			executePrivate();
		}

		/// <summary>
		/// The DDL runs only when PreviousCheck passes; on failure the recorded check error is all
		/// that happens.
		/// </summary>
		void executePrivate( )
		{
			if ( PreviousCheck() )
			{
				ExecuteReorganization();
			}
		}

		void FirstActions( )
		{
		}

		/// <summary>
		/// Adds four Session columns in one ALTER statement; if any of them already exists the
		/// whole statement fails, which is why PreviousCheck looks for each one beforehand.
		/// </summary>
		public void ReorganizeSession( )
		{
			string scmdbuf = "";
			scmdbuf = " ALTER TABLE gam.Session ADD ("+"SesJson TEXT , "+"SesExtTokenRefresh lvarchar(2000) , "+"SesExtTokenExpires DateTime Year to Second , "+"SesExtToken3 TEXT "+") ";
			// RGZ is reused by every DDL method; each command is executed and then dropped before
			// the field is overwritten.
			RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
			RGZ.ErrorMask = GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK;
			RGZ.ExecuteStmt();
			RGZ.Drop();
		}

		/// <summary>
		/// Same pattern for SessionHistory, which gets five columns, including SesHisAutTypeName,
		/// which has no Session counterpart.
		/// </summary>
		public void ReorganizeSessionHistory( )
		{
			string scmdbuf = "";
			scmdbuf = " ALTER TABLE gam.SessionHistory ADD ("+"SesHisJson TEXT , "+"SesHisAutTypeName CHAR(60) , "+"SesHisExtTokenRefresh lvarchar(2000) , "+"SesHisExtTokenExpires DateTime Year to Second , "+"SesHisExtToken3 TEXT "+") ";
			RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
			RGZ.ErrorMask = GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK;
			RGZ.ExecuteStmt();
			RGZ.Drop();
		}

		/// <summary>
		/// If the first CREATE fails, the method clears whatever object holds the name by trying to
		/// drop it as a table, then a view, then a function, each reached only when the previous
		/// one throws, and then repeats the CREATE.
		/// </summary>
		public void CreateSessionHistoryLog( )
		{
			string scmdbuf = "";
			try
			{
				scmdbuf = " CREATE TABLE gam.SessionHistoryLog ("+"RepId INT NOT NULL , "+"SesHisToken CHAR(120) NOT NULL , "+"SesHisLogGuid CHAR(40) NOT NULL , "+"SesHisLogDateTime DateTime Year to Second NOT NULL , "+"SesHisLogType CHAR(30) NOT NULL , "+"SesHisLogDetail TEXT , "+"PRIMARY KEY(RepId, SesHisToken, SesHisLogGuid))  ";
				RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
				RGZ.ErrorMask = GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK;
				RGZ.ExecuteStmt();
				RGZ.Drop();
			}
			catch
			{
				try
				{
					scmdbuf = " DROP TABLE gam.SessionHistoryLog ";
					RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
					RGZ.ErrorMask = GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK;
					RGZ.ExecuteStmt();
					RGZ.Drop();
				}
				catch
				{
					try
					{
						scmdbuf = " DROP VIEW gam.SessionHistoryLog ";
						RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
						RGZ.ErrorMask = GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK;
						RGZ.ExecuteStmt();
						RGZ.Drop();
					}
					catch
					{
						try
						{
							scmdbuf = " DROP FUNCTION gam.SessionHistoryLog ";
							RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
							// Only this last drop masks all errors, and its empty catch swallows
							// any failure, so the retry below always runs.
							RGZ.ErrorMask = GxErrorMask.GX_MASKALLERRORS | GxErrorMask.GX_MASKLOOPLOCK;
							RGZ.ExecuteStmt();
							RGZ.Drop();
						}
						catch
						{
						}
					}
				}
				// This second CREATE is not guarded, so a failure here propagates to the caller.
				scmdbuf = " CREATE TABLE gam.SessionHistoryLog ("+"RepId INT NOT NULL , "+"SesHisToken CHAR(120) NOT NULL , "+"SesHisLogGuid CHAR(40) NOT NULL , "+"SesHisLogDateTime DateTime Year to Second NOT NULL , "+"SesHisLogType CHAR(30) NOT NULL , "+"SesHisLogDetail TEXT , "+"PRIMARY KEY(RepId, SesHisToken, SesHisLogGuid))  ";
				RGZ = new GxCommand(dsDefault.Db, scmdbuf, dsDefault, 0, true, false, null);
				RGZ.ErrorMask = GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK;
				RGZ.ExecuteStmt();
				RGZ.Drop();
			}
		}

		/// <summary>
		/// Counts are printed only on a fresh run, not when resuming; cursor 0 counts Session rows
		/// and cursor 1 SessionHistory rows.
		/// </summary>
		void TablesCount( )
		{
			if ( ! IsResumeMode( ) )
			{
				/* Using cursor P00012 */
				pr_default.execute(0);
				SessionCount = P00012_ASessionCount[0];
				pr_default.close(0);
				PrintRecordCount("Session", SessionCount);
				/* Using cursor P00023 */
				pr_default.execute(1);
				SessionHistoryCount = P00023_ASessionHistoryCount[0];
				pr_default.close(1);
				PrintRecordCount("SessionHistory", SessionHistoryCount);
			}
		}

		/// <summary>
		/// Returns true without checking when MustRunCheck says no check is needed; otherwise it
		/// stops at the first column or table found, recording an error message that names it, and
		/// returns false.
		/// </summary>
		bool PreviousCheck( )
		{
			if ( ! MustRunCheck( ) )
			{
				return true;
			}
			// Every catalog lookup uses schema gam, matching the tables the DDL touches.
			sSchemaVar = "gam";
			if ( ColumnExist("Session", sSchemaVar, "SesJson") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesJson", "Session"})) ;
				return false;
			}
			if ( ColumnExist("Session", sSchemaVar, "SesExtTokenRefresh") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesExtTokenRefresh", "Session"})) ;
				return false;
			}
			if ( ColumnExist("Session", sSchemaVar, "SesExtTokenExpires") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesExtTokenExpires", "Session"})) ;
				return false;
			}
			if ( ColumnExist("Session", sSchemaVar, "SesExtToken3") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesExtToken3", "Session"})) ;
				return false;
			}
			if ( ColumnExist("SessionHistory", sSchemaVar, "SesHisJson") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesHisJson", "SessionHistory"})) ;
				return false;
			}
			if ( ColumnExist("SessionHistory", sSchemaVar, "SesHisAutTypeName") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesHisAutTypeName", "SessionHistory"})) ;
				return false;
			}
			if ( ColumnExist("SessionHistory", sSchemaVar, "SesHisExtTokenRefresh") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesHisExtTokenRefresh", "SessionHistory"})) ;
				return false;
			}
			if ( ColumnExist("SessionHistory", sSchemaVar, "SesHisExtTokenExpires") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesHisExtTokenExpires", "SessionHistory"})) ;
				return false;
			}
			if ( ColumnExist("SessionHistory", sSchemaVar, "SesHisExtToken3") )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_column_exist", new Object[] {"SesHisExtToken3", "SessionHistory"})) ;
				return false;
			}
			// The new table must not exist either, or CreateSessionHistoryLog would fall into its
			// drop-and-recreate path.
			if ( tableexist("SessionHistoryLog", sSchemaVar) )
			{
				SetCheckError( GXResourceManager.GetMessage("GXM_table_exist", new Object[] {"SessionHistoryLog"})) ;
				return false;
			}
			return true;
		}

		/// <summary>
		/// True when at least one catalog row matches; table and owner are compared upper-cased on
		/// both sides, so case is ignored. Example: ("SessionHistoryLog", "gam") matches a row with
		/// TABNAME sessionhistorylog and OWNER GAM.
		/// </summary>
		bool tableexist( string sTableName ,
		                 string sMySchemaName )
		{
			bool isTableExist ;
			isTableExist = false;
			/* Using cursor P00034 */
			pr_default.execute(2, new Object[] {sTableName, sMySchemaName});
			// Reads every matching row; the flag only records that one existed.
			while ( (pr_default.getStatus(2) != 101) )
			{
				isTableExist = true;
				pr_default.readNext(2);
			}
			pr_default.close(2);
			return isTableExist ;
		}

		/// <summary>
		/// Same test for a column: joins tables to their columns by TABID and matches table, owner
		/// and column names case-insensitively.
		/// </summary>
		bool ColumnExist( string sTableName ,
		                  string sMySchemaName ,
		                  string sMyColumnName )
		{
			bool isColumnExist ;
			isColumnExist = false;
			/* Using cursor P00045 */
			pr_default.execute(3, new Object[] {sTableName, sMySchemaName, sMyColumnName});
			while ( (pr_default.getStatus(3) != 101) )
			{
				isColumnExist = true;
				pr_default.readNext(3);
			}
			pr_default.close(3);
			return isColumnExist ;
		}

		/// <summary>
		/// Registers the DDL methods by name under block numbers 1 to 3; the numbers match the
		/// messages set in SetPrecedencetables.
		/// </summary>
		void ExecuteOnlyTablesReorganization( )
		{
			ReorgExecute.RegisterBlockForSubmit( 1, "ReorganizeSession" , new Object[]{ });
			ReorgExecute.RegisterBlockForSubmit( 2, "ReorganizeSessionHistory" , new Object[]{ });
			ReorgExecute.RegisterBlockForSubmit( 3, "CreateSessionHistoryLog" , new Object[]{ });
		}

		void ExecuteOnlyRisReorganization( )
		{
		}

		void ExecuteTablesReorganization( )
		{
			ExecuteOnlyTablesReorganization( ) ;
			ExecuteOnlyRisReorganization( ) ;
			// Forces the registered blocks onto one thread before submitting them all.
			ReorgExecute.SetOnlyOneThread();
			ReorgExecute.SubmitAll( ) ;
		}

		void SetPrecedence( )
		{
			SetPrecedencetables( );
			SetPrecedenceris( );
		}

		/// <summary>
		/// Block messages: 1 and 2 report an update of an existing table, 3 the creation of a new
		/// one.
		/// </summary>
		void SetPrecedencetables( )
		{
			GXReorganization.SetMsg(1, GXResourceManager.GetMessage("GXM_fileupdate", new Object[] {"Session", ""}));
			GXReorganization.SetMsg(2, GXResourceManager.GetMessage("GXM_fileupdate", new Object[] {"SessionHistory", ""}));
			GXReorganization.SetMsg(3, GXResourceManager.GetMessage("GXM_filecrea", new Object[] {"SessionHistoryLog", ""}));
		}

		void SetPrecedenceris( )
		{
		}

		/// <summary>
		/// ErrCode is tested before any work; when PrintOnlyRecordCount is true the run stops after
		/// the counts.
		/// </summary>
		void ExecuteReorganization( )
		{
			if ( ErrCode == 0 )
			{
				TablesCount( ) ;
				if ( ! PrintOnlyRecordCount() )
				{
					FirstActions( ) ;
					SetPrecedence( ) ;
					ExecuteTablesReorganization( ) ;
				}
			}
		}

		/// <summary>
		/// Public wrapper over cleanup.
		/// </summary>
		public void UtilsCleanup( )
		{
			cleanup();
		}

		/// <summary>
		/// Commits with an empty name; unlike the procedure class it neither closes connections nor
		/// exits.
		/// </summary>
		public override void cleanup( )
		{
			context.CommitDataStores( "",pr_default);
			CloseOpenCursors();
		}

		protected void CloseOpenCursors( )
		{
		}

		public override void initialize( )
		{
			P00012_ASessionCount = new int[1] ;
			P00023_ASessionHistoryCount = new int[1] ;
			sSchemaVar = "";
			P00034_Atablename = new String[] {""} ;
			P00034_Aschemaname = new String[] {""} ;
			P00045_Atablename = new String[] {""} ;
			P00045_Aschemaname = new String[] {""} ;
			P00045_Acolumnname = new String[] {""} ;
			P00045_Atabid = new String[] {""} ;
			P00045_Atabid1 = new String[] {""} ;
			// Cursor buffers by index: 0 and 1 hold a single count, 2 the table name and owner, 3
			// the table name, owner, column name and both TABID values.
			pr_default = new DataStoreProvider(context, new reorg__default(),
				new Object[][] {
					new Object[] {
					P00012_ASessionCount
					}
					, new Object[] {
					P00023_ASessionHistoryCount
					}
					, new Object[] {
					P00034_Atablename, P00034_Aschemaname
					}
					, new Object[] {
					P00045_Atablename, P00045_Aschemaname, P00045_Acolumnname, P00045_Atabid, P00045_Atabid1
					}
				}
			);
		}

		protected short ErrCode ;
		protected int SessionCount ;
		protected int SessionHistoryCount ;
		protected String sSchemaVar ;
		protected IGxDataStore dsGAM ;
		protected IGxDataStore dsDefault ;
		/// <summary>
		/// Command field shared by all DDL methods, replaced by each new statement.
		/// </summary>
		protected GxCommand RGZ ;
		protected IDataStoreProvider pr_default ;
		protected int[] P00012_ASessionCount ;
		protected int[] P00023_ASessionHistoryCount ;
		protected String[] P00034_Atablename ;
		protected String[] P00034_Aschemaname ;
		protected String[] P00045_Atablename ;
		protected String[] P00045_Aschemaname ;
		protected String[] P00045_Acolumnname ;
		protected String[] P00045_Atabid ;
		protected String[] P00045_Atabid1 ;
	}

	public partial class reorg__default : DataStoreHelperBase, IDataStoreHelper
	{
		/// <summary>
		/// Static and built once on first use; entry order defines the cursor indexes 0 to 3 used
		/// by the reorganization class.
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
				 def = new CursorDef[] {
					new CursorDef("P00012", "SELECT COUNT(*) FROM gam.Session ", false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, true, this, new Object[] {}, 100, GxCacheFrequency.OFF, true, false )
					,new CursorDef("P00023", "SELECT COUNT(*) FROM gam.SessionHistory ", false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, true, this, new Object[] {}, 100, GxCacheFrequency.OFF, true, false )
					,new CursorDef("P00034", "SELECT TABNAME, OWNER FROM SYSTABLES WHERE (UPPER(TABNAME) = UPPER(?)) AND (UPPER(OWNER) = UPPER(?)) ", false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, true, this, new Object[] {new ParDef("sTableName",GXType.NVarChar,255,0) ,new ParDef("sMySchemaName",GXType.NVarChar,255,0) }, 100, GxCacheFrequency.OFF, true, false )
					,new CursorDef("P00045", "SELECT T.TABNAME, T.OWNER, T1.COLNAME, T.TABID, T1.TABID FROM SYSTABLES T, SYSCOLUMNS T1 WHERE (UPPER(T.TABNAME) = UPPER(?)) AND (UPPER(T.OWNER) = UPPER(?)) AND (UPPER(T1.COLNAME) = UPPER(?)) AND (T.TABID = T1.TABID) ", false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, true, this, new Object[] {new ParDef("sTableName",GXType.NVarChar,255,0) ,new ParDef("sMySchemaName",GXType.NVarChar,255,0) ,new ParDef("sMyColumnName",GXType.NVarChar,255,0) }, 100, GxCacheFrequency.OFF, true, false )
				 };
			}
		}

		/// <summary>
		/// Writes element 0 of each buffer from the current row; the catalog cursors read every
		/// column, TABID included, as strings with getVarchar.
		/// </summary>
		public void getResults( int cursor ,
                                IFieldGetter rslt ,
                                Object[] buf )
		{
			switch ( cursor )
			{
				case 0 :
					((int[]) buf[0])[0] = rslt.getInt(1);
					break;
				case 1 :
					((int[]) buf[0])[0] = rslt.getInt(1);
					break;
				case 2 :
					((String[]) buf[0])[0] = rslt.getVarchar(1);
					((String[]) buf[1])[0] = rslt.getVarchar(2);
					break;
				case 3 :
					((String[]) buf[0])[0] = rslt.getVarchar(1);
					((String[]) buf[1])[0] = rslt.getVarchar(2);
					((String[]) buf[2])[0] = rslt.getVarchar(3);
					((String[]) buf[3])[0] = rslt.getVarchar(4);
					((String[]) buf[4])[0] = rslt.getVarchar(5);
					break;
			}
		}
	}

}
