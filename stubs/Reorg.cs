// Stand-in for the runtime's reorganization: the host's options, the check error, the record counts and the
// numbered blocks that run the schema changes.
using GeneXus.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
namespace GeneXus.Reorg {
	public abstract class GXReorganization
	{
		internal static readonly Dictionary<int, string> Messages = new Dictionary<int, string>();
		protected IGxContext context;
		protected bool IsMain;
		// The host's options: no previous check, only the record counts, a resumed run.
		public bool NoCheck;
		public bool RecordCountOnly;
		public bool ResumeMode;

		protected GXReorganization( )
		{
			ReorgExecute.Reorganization = this;
		}

		public string CheckError { get; private set; }

		public virtual void initialize( )
		{
		}

		public virtual void cleanup( )
		{
		}

		public static void SetMsg( int block, string message )
		{
			Messages[block] = message;
		}

		protected bool MustRunCheck( )
		{
			return !NoCheck;
		}

		protected void SetCheckError( string message )
		{
			CheckError = message;
		}

		protected bool IsResumeMode( )
		{
			return ResumeMode;
		}

		protected bool PrintOnlyRecordCount( )
		{
			return RecordCountOnly;
		}

		protected void PrintRecordCount( string table, int count )
		{
			Console.WriteLine(table + ": " + count + " records");
		}
	}

	public static class ReorgExecute
	{
		private static readonly List<(int Block, string Method, Object[] Args)> Blocks = new List<(int, string, Object[])>();
		internal static GXReorganization Reorganization;

		public static void RegisterBlockForSubmit( int block, string method, Object[] args )
		{
			Blocks.Add((block, method, args));
		}

		// Blocks always run one at a time here.
		public static void SetOnlyOneThread( )
		{
		}

		// Runs the registered blocks on the reorganization last created, in block order; the first failure ends the run.
		public static void SubmitAll( )
		{
			var blocks = Blocks.OrderBy(b => b.Block).ToList();
			Blocks.Clear();
			foreach (var (block, method, args) in blocks)
			{
				Console.WriteLine(GXReorganization.Messages[block]);
				try
				{
					Reorganization.GetType().GetMethod(method).Invoke(Reorganization, args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}
}
