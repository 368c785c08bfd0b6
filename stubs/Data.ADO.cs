// Stand-in for the runtime's connection to the Informix server, handed on to SQLite (Microsoft.Data.Sqlite):
// an in-memory main database with the file attached as schema gam, the Informix catalog answered by temp
// views over that file, and the Informix SQL of the jobs rewritten where SQLite lacks it.
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace GeneXus.Data.ADO {
	public class GxConnection
	{
		private const string Catalog = "CREATE TEMP VIEW SYSTABLES AS SELECT name AS TABID, name AS TABNAME, 'gam' AS OWNER FROM gam.sqlite_schema WHERE type IN ('table', 'view'); "
			+ "CREATE TEMP VIEW SYSCOLUMNS AS SELECT t.TABID, c.name AS COLNAME FROM SYSTABLES t, pragma_table_info(t.TABNAME, 'gam') c;";
		private readonly string file;
		private SqliteConnection connection;
		private SqliteTransaction transaction;

		public GxConnection( string file )
		{
			this.file = file;
		}

		// Runs every statement of the SQL inside the open transaction and returns the rows read.
		public List<Object[]> Execute( string sql, Object[] parameters, GxErrorMask mask )
		{
			List<Object[]> rows = new List<Object[]>();
			try
			{
				using SqliteCommand command = Command(Rewrite(sql), parameters);
				using SqliteDataReader reader = command.ExecuteReader();
				do
				{
					while (reader.Read())
					{
						Object[] row = new Object[reader.FieldCount];
						reader.GetValues(row);
						rows.Add(row);
					}
				} while (reader.NextResult());
			}
			catch (SqliteException) when ((mask & GxErrorMask.GX_MASKALLERRORS) != 0)
			{
			}
			return rows;
		}

		public void Commit( )
		{
			transaction?.Commit();
			transaction = null;
		}

		public void Close( )
		{
			connection?.Dispose();
			connection = null;
			transaction = null;
		}

		private SqliteCommand Command( string sql, Object[] parameters )
		{
			if (connection == null)
			{
				connection = new SqliteConnection("Data Source=:memory:;Pooling=False");
				connection.Open();
				using SqliteCommand attach = connection.CreateCommand();
				attach.CommandText = "ATTACH DATABASE $file AS gam; " + Catalog;
				attach.Parameters.AddWithValue("$file", file);
				attach.ExecuteNonQuery();
			}
			transaction ??= connection.BeginTransaction(true);
			SqliteCommand command = connection.CreateCommand();
			command.Transaction = transaction;
			command.CommandText = sql;
			for (int i = 0; i < parameters.Length; i++)
				command.Parameters.AddWithValue("?" + (i + 1), parameters[i] ?? DBNull.Value);
			return command;
		}

		private static string Rewrite( string sql )
		{
			int marker = 0;
			sql = Regex.Replace(sql, @"\?", m => "?" + ++marker);
			sql = Regex.Replace(sql, @"DATETIME\s+YEAR\s+TO\s+SECOND", "DATETIME", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\s+FOR\s+UPDATE\s+OF\s+\w+\s*$", "", RegexOptions.IgnoreCase);
			Match add = Regex.Match(sql, @"^\s*ALTER\s+TABLE\s+(\S+)\s+ADD\s*\((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (add.Success)
				sql = string.Join("; ", add.Groups[2].Value.Split(',').Select(column => "ALTER TABLE " + add.Groups[1].Value + " ADD COLUMN " + column.Trim()));
			return sql;
		}
	}
}
