/*
 * Tests the example program's two jobs against a temporary SQLite file that is built from
 * schema.sql and seeded for each test, then named in GAM_DATABASE so the jobs' data stores open
 * it. Each test starts a job through Program.Main, as the Run helper does, with the console
 * captured. It then reads the file back over a separate connection through the Sql helper, which
 * flattens the rows into strings compared with constants such as Names and Upgraded.
 */
using Jalnora.Security.API;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// GAM_DATABASE is set for the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests : IDisposable
{
	/// <summary>
	/// Role rows ordered by token: t1 and t2 carry GUID g1, which maps to Read, and t3 carries g2,
	/// which maps to Write.
	/// </summary>
	private const string Names = "Read;Read;Write";
	/// <summary>
	/// What Schema returns once the reorganization has run: for each Session table, in name order,
	/// the table name and then its columns.
	/// </summary>
	private const string Upgraded = "Session:RepId,SesToken,SesJson,SesExtTokenRefresh,SesExtTokenExpires,SesExtToken3;"
		+ "SessionHistory:RepId,SesHisToken,SesHisJson,SesHisAutTypeName,SesHisExtTokenRefresh,SesHisExtTokenExpires,SesHisExtToken3;"
		+ "SessionHistoryLog:RepId,SesHisToken,SesHisLogGuid,SesHisLogDateTime,SesHisLogType,SesHisLogDetail";
	/// <summary>
	/// A new file name for each test instance, so no test sees another's rows.
	/// </summary>
	private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

	// A database made from the shipped schema, with two permissions, three role rows without names and a few sessions.
	public JobTests( )
	{
		Sql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
		Insert("AppPermission", 1, 10, "g1", "Read");
		Insert("AppPermission", 1, 10, "g2", "Write");
		Insert("RoleAppPrm", 1, 100, 10, "g1", "t1", "");
		Insert("RoleAppPrm", 1, 200, 10, "g1", "t2", "");
		Insert("RoleAppPrm", 1, 100, 10, "g2", "t3", "");
		Insert("Session", 1, "s1");
		Insert("Session", 1, "s2");
		Insert("SessionHistory", 1, "h1");
		Environment.SetEnvironmentVariable("GAM_DATABASE", file);
	}

	public void Dispose( )
	{
		// Every helper connection uses Pooling=False, so none keeps the file open once it is
		// disposed.
		File.Delete(file);
	}

	[Fact]
	public void LoadCopiesEachPermissionNameOntoItsRoleRows( )
	{
		Assert.Equal(0, Run("roleappprmloadredundancy").Code);
		Assert.Equal(Names, RoleNames());
	}

	[Fact]
	public void SubmittedLoadCommitsOnItsOwnConnection( )
	{
		new roleappprmloadredundancy().executeSubmit();
		// executeSubmit returns before its work ends, so this polls for up to 100 × 100 ms, about
		// ten seconds; the assertion below fails if the names never appear.
		for (int i = 0; i < 100 && RoleNames() != Names; i++)
			Thread.Sleep(100);
		Assert.Equal(Names, RoleNames());
	}

	[Fact]
	public void ReorgAddsColumnsAndTableAndKeepsRows( )
	{
		Assert.Equal(0, Run("reorg").Code);
		Assert.Equal(Upgraded, Schema());
		Assert.Equal("s1;s2", Sql("SELECT SesToken FROM Session ORDER BY SesToken"));
	}

	[Fact]
	public void ReorgRunTwiceFailsTheCheckAndChangesNothing( )
	{
		// The first run upgrades the schema, so the second run's check finds SesJson already in
		// Session, exits with 1 and prints that column and table.
		Run("reorg");
		(int code, string output) = Run("reorg");
		Assert.Equal(1, code);
		Assert.Contains("SesJson", output);
		Assert.Contains("Session", output);
		Assert.Equal(Upgraded, Schema());
	}

	[Fact]
	public void ReorgWithRecordCountOnlyPrintsCountsAndAltersNothing( )
	{
		string before = Schema();
		(int code, string output) = Run("reorg", "-recordcount");
		Assert.Equal(0, code);
		// Two seeded Session rows (s1, s2) and one SessionHistory row (h1).
		Assert.Contains("Session: 2", output);
		Assert.Contains("SessionHistory: 1", output);
		Assert.Equal(before, Schema());
	}

	[Fact]
	public void ReorgWithoutCheckDropsAndCreatesAPresentSessionHistoryLog( )
	{
		// A SessionHistoryLog with an unrelated column and one row; after the unchecked run it has
		// the upgraded columns and no rows.
		Sql("CREATE TABLE SessionHistoryLog (Old INT)");
		Insert("SessionHistoryLog", 1);
		Assert.Equal(0, Run("reorg", "-nocheck").Code);
		Assert.Equal(Upgraded, Schema());
		Assert.Equal("", Sql("SELECT * FROM SessionHistoryLog"));
	}

	[Fact]
	public void ReorgBlockFailureStopsTheRunUncommitted( )
	{
		Run("reorg");
		Insert("SessionHistoryLog", 1, "h1", "l1", "2026-12-13 10:00:00", "login", "");
		// Main does not catch this exception; the row count below shows that nothing of the failed
		// run reached the file.
		Assert.Throws<SqliteException>(() => Run("reorg", "-nocheck"));
		Assert.Equal("1", Sql("SELECT COUNT(*) FROM SessionHistoryLog"));
	}

	// Runs the example program as a user starts it, with what it prints.
	private static (int Code, string Output) Run( params string[] args )
	{
		// Standard output and standard error both go into one writer, so Output holds record
		// counts and check errors alike; the finally block restores both even when Main throws.
		TextWriter stdout = Console.Out, stderr = Console.Error;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Console.SetError(output);
		try
		{
			return (Program.Main(args), output.ToString());
		}
		finally
		{
			Console.SetOut(stdout);
			Console.SetError(stderr);
		}
	}

	private string RoleNames( )
	{
		return Sql("SELECT AppPrmName FROM RoleAppPrm ORDER BY RoleAppPrmToken");
	}

	private string Schema( )
	{
		return Sql("SELECT t.name || ':' || group_concat(c.name) FROM sqlite_schema t, pragma_table_info(t.name) c WHERE t.name LIKE 'Session%' GROUP BY t.name ORDER BY t.name");
	}

	private void Insert( string table, params Object[] values )
	{
		// Values bind by position as $0, $1 and so on, so they must follow the table's column
		// order; Insert("Session", 1, "s1") gives INSERT INTO Session VALUES ($0, $1).
		Sql("INSERT INTO " + table + " VALUES (" + string.Join(", ", values.Select((value, i) => "$" + i)) + ")", values);
	}

	// Rows joined by ';', columns by '|'.
	private string Sql( string sql, params Object[] values )
	{
		using SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";Pooling=False");
		connection.Open();
		using SqliteCommand command = connection.CreateCommand();
		command.CommandText = sql;
		for (int i = 0; i < values.Length; i++)
			command.Parameters.AddWithValue("$" + i, values[i]);
		using SqliteDataReader reader = command.ExecuteReader();
		List<string> rows = new List<string>();
		while (reader.Read())
			rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
		// An empty result gives "", which the SessionHistoryLog test relies on.
		return string.Join(";", rows);
	}
}
