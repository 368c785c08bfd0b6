// Stand-in for the runtime's message resources: the messages the reorganization asks for, with their arguments.
using System;
using System.Collections.Generic;
namespace GeneXus.Resources {
	public static class GXResourceManager
	{
		private static readonly Dictionary<string, string> Messages = new Dictionary<string, string>
		{
			["GXM_column_exist"] = "Column {0} already exists in table {1}",
			["GXM_table_exist"] = "Table {0} already exists",
			["GXM_fileupdate"] = "Updating table {0}{1}",
			["GXM_filecrea"] = "Creating table {0}{1}",
		};

		public static string GetMessage( string id, Object[] args )
		{
			return string.Format(Messages[id], args);
		}
	}
}
