using System;
using System.Windows.Forms;

namespace MongoMigrationTool
{
	/// <summary>
	/// Starts the program with the migration window.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new MigrationTool());
		}
	}
}
