// The host's part, as the program that loads these classes plays it: starts one job of src/ by name.
using Jalnora.Security.API;
using System;
using System.Linq;
using System.Threading;

public static class Program
{
	public static int Main( string[] args )
	{
		switch (args.FirstOrDefault())
		{
			case "roleappprmloadredundancy":
				roleappprmloadredundancy load = new roleappprmloadredundancy();
				if (args.Contains("-submit"))
				{
					// A host that stays up keeps running; this one waits until the submitted work has ended.
					long completed = ThreadPool.CompletedWorkItemCount;
					load.executeSubmit();
					while (ThreadPool.CompletedWorkItemCount == completed)
						Thread.Sleep(100);
				}
				else
					load.execute();
				return 0;
			case "reorg":
				reorg job = new reorg { NoCheck = args.Contains("-nocheck"), RecordCountOnly = args.Contains("-recordcount"), ResumeMode = args.Contains("-resume") };
				job.execute();
				if (job.CheckError != null)
				{
					Console.Error.WriteLine(job.CheckError);
					return 1;
				}
				job.UtilsCleanup();
				return 0;
		}
		Console.Error.WriteLine("usage: example roleappprmloadredundancy [-submit] | reorg [-nocheck] [-recordcount] [-resume]");
		return 2;
	}
}
