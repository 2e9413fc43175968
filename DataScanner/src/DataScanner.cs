using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Configuration;
using System.Windows.Forms;

using Dornedex.Utility;
using Dornedex.DataScanner.WinForm;
using Dornedex.DataDirector.Core.WinForm;

namespace DataScanner
{
	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	public class DataScanner
	{
		/// <summary>
		/// A named system mutex lets only one copy of the tool run at a time; a second copy that
		/// cannot acquire it within five seconds simply exits.
		/// </summary>
		static private Mutex _mutex = new Mutex(false, "mutexName");
		[STAThread]
		static void Main()
		{
			if(! _mutex.WaitOne(5000, false))
				return; // timeout exceeded, return

			Process currentProcess;
			Process[] processesByName;
			
			currentProcess = Process.GetCurrentProcess();
			processesByName = Process.GetProcessesByName(currentProcess.ProcessName);

			foreach (Process process in processesByName)
			{
				if(process.Id != currentProcess.Id)
				{
				}
			}

			// Show Splash Screen while loadin DataScanner
			var frmSplash = new FormSplash();
			frmSplash.Show();


			// Handle Configuration change
			try{
				// Get default configuration file
				var sConfig_File =
					string.Format("{0:S}\\{1:S}", Application.StartupPath,
					              ConfigurationSettings.AppSettings["UserConfigFileName"]);

				// If the config file isn't there, don't create, user config will be generated as usual.

				if(File.Exists(sConfig_File)){
					// Rename old default file, the config updater will do the rest
					var sOld_Config_File =
						string.Format("{0:S}\\__{1:S}", Application.StartupPath,
						              ConfigurationSettings.AppSettings["UserConfigFileName"]);
					// The copy left by an earlier start would make the move fail.
					File.Delete(sOld_Config_File);
					File.Move(sConfig_File, sOld_Config_File);

					// Old file is renamed, call the config updater
					var appConfigUpdater = new ConfigUpdater();
					// The old file was renamed first so the original name is free; the updater
					// then reads the renamed copy and writes the settings into the shared
					// per-machine folder under CommonApplicationData.
					appConfigUpdater.UpdateConfigFile(sOld_Config_File,
					                                  string.Format("{0:S}\\{1:S}\\{2:S}\\{3:S}\\{4:S}",
					                                                Environment.GetFolderPath(
					                                                	Environment.SpecialFolder.CommonApplicationData),
					                                                Application.CompanyName,
					                                                Application.ProductName,
					                                                ConfigurationSettings.
					                                                	AppSettings["UserConfigFolderName"],
					                                                ConfigurationSettings.AppSettings["UserConfigFileName"]));
				}

			}catch(Exception exc)
			{	// Unable to find, or rename configuration file
				// A configuration failure is only reported, so startup still continues to the
				// update check and main window.
				MessageBox.Show(exc.Message, "Configuration Update");
			}


			try{
				var fileCheckUpdates = new Process();
				fileCheckUpdates.StartInfo.FileName = "wyUpdate.exe";
				fileCheckUpdates.StartInfo.Arguments = "/quickcheck /justcheck /noerr"; //Always runs silently
				fileCheckUpdates.Start(); //Start it
				fileCheckUpdates.WaitForExit(); //Wait

				// Exit code 2 is the only case acted on; every other code, including ones not
				// listed, falls through to start the main window.
				switch(fileCheckUpdates.ExitCode){
					case 0: //No update found
						break;
					case 1: //Update installed succesfully
						break;
					case 2: //Updates available
						// Get user confirmation
						DialogResult dr = MessageBox.Show("Updates Found, Install Now?\r(Datascanner will be closed)", "DataScanner Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if(dr == DialogResult.Yes){
							// Begin update routine
							var wyUpdate = new Process();
							wyUpdate.StartInfo.FileName = "wyUpdate.exe";
							// This second run skips the info screen because the quick check above
							// already found the update.
							wyUpdate.StartInfo.Arguments = "/skipinfo"; // Avoids checking for updates twice
							wyUpdate.Start();
							
							// DataScanner closes, as promised, so the updater can replace its files
							frmSplash.Dispose();
							_mutex.ReleaseMutex();
							return;
						}
						break;
				}
			}catch //Catch any unexpected exceptions
			{/*Ignore checking for updates, another safety measure*/}

			// The splash stays visible through the config move and the update check, and is closed
			// before the main window starts its message loop.
			frmSplash.Dispose();

			try{
				Application.Run(new FormMain());
			}catch(Exception exc)
			{	// Catch unexpected exceptions and exit gracefully
				MessageBox.Show(exc.Message, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			// Released after the main window closes so another copy can start; the return on a
			// timeout above never acquired it.
			_mutex.ReleaseMutex();
		}

		private static void auBackend_UpToDate(object sender, EventArgs e)
		{
			MessageBox.Show("UpToDate Called", @"Application Restart", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}

		private static void auBackend_ReadyToBeInstalled(object sender, EventArgs e)
		{
			MessageBox.Show("ReadyToBeInstalled Called", @"Application Restart", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}
	}
}
