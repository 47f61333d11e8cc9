using System;
using System.Windows.Forms;
using TuffFirmwareUpgrade.ResourceModel;
using TuffFirmwareUpgrade.CommandLineModel;
using TuffFirmwareUpgrade.IniFileModel;

namespace TuffFirmwareUpgrade
{
	/// <summary>
	/// Contains the program entry point
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application
		/// </summary>
		[STAThread]
		static void Main(String [] args)
		{
			// The command line is processed first because Resource reads the language option and
			// IniFile reads the env option from it.
			CommandLine.Process(args);
			Resource.Initialise();
			IniFile.Initialise();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			MainForm mainForm = MainForm.Instance;
			Application.Run(mainForm);
		}
	}
}
