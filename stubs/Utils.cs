// Stand-in for the runtime's utilities; there is no Windows event log here, so the entry goes to standard error.
using System;
namespace GeneXus.Utils {
	public static class GXUtil
	{
		public static void SaveToEventLog( string source, Exception e )
		{
			Console.Error.WriteLine(source + ": " + e);
		}
	}
}
