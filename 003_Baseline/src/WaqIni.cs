/*
 * Prepares and runs the external waqini program in a working directory. CreateInputFile writes the
 * program's key-value input file. Execute then writes a batch file named after that input file,
 * runs it, waits for it and turns the result into an error message, so CreateInputFile must be
 * called before Execute. The program's standard output goes to a log file whose path is fixed at
 * construction.
 */
using System;
using System.Diagnostics;
using System.IO;
using Baseline.Localization;

namespace Baseline
{
	public class WaqIni
	{
		public WaqIni(BaselineSystem baselineSystem, String workingPath)
		{
			baseline = baselineSystem;
			settings = baselineSystem.Settings;
			this.workingPath = workingPath;

			inputFileFullName = null;
            // Only the log path is known up front; the input and batch paths are set by the two
            // later steps.
            logFileFullName = Path.Combine(this.workingPath, settings.WaqIniLogFile);
			batchFileFullName = null;
		}

		public void CreateInputFile(string rgfFileFullName, string simboxFileName, string plascelAttributeFileName, string zomerbedCelFeatureClassName)
		{
			inputFileFullName = Path.Combine(workingPath, settings.WaqIniInputFile);

			FileInfo info = new FileInfo(inputFileFullName);
			// FileInfo.Create overwrites any existing file of that name, so each call writes the
			// input file afresh.
			using (StreamWriter writer = new StreamWriter(info.Create()))
			{
				writer.WriteLine("rgf");
				writer.WriteLine("rgf_file = '{0}'", rgfFileFullName);
				writer.WriteLine("sim_box_1_file = '{0}'", simboxFileName);
				// The second simulation box is always the fixed name initieel_waterstandsveld;
				// every value is written between single quotes.
				writer.WriteLine("sim_box_2_file = 'initieel_waterstandsveld'");
				writer.WriteLine("zom_cel = '{0}'", zomerbedCelFeatureClassName);
				writer.WriteLine("plas_cel = '{0}'", plascelAttributeFileName);
			}
			baseline.Log.Info(EnumLogType.File, String.Format("Created input file {0}", inputFileFullName));
		}

		void CreatBatchFile()
		{
            // Example: an input file named run.inp gives run.bat in the working directory.
            string batchFileName = String.Format("{0}.bat",Path.GetFileNameWithoutExtension(inputFileFullName));
            batchFileFullName = Path.Combine(workingPath, batchFileName);

			FileInfo info = new FileInfo (batchFileFullName);
			using (StreamWriter writer = new StreamWriter (info.Create ()))
			{
				writer.WriteLine ("@echo off");
				// The batch file starts the executable and redirects its standard output to the
				// log file, which the error message points to on failure.
				writer.WriteLine("\"{0}\" > \"{1}\"", settings.WaqIniExecutableFullName, logFileFullName);
			}
		}

		public string Execute ()
		{
			// create batch file
			CreatBatchFile();

			string errors;
			// execute batch file
			try {
				Process process = new Process();
				process.EnableRaisingEvents = true;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.StartInfo.UseShellExecute = true;
				process.StartInfo.FileName = batchFileFullName;
				process.StartInfo.WorkingDirectory = workingPath;
				// Where no shell opens a .bat file (Mono on Unix), sh reads the batch file.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
				{
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.FileName = "sh";
					// The batch path is passed to sh in quotes so that spaces in the path survive.
					process.StartInfo.Arguments = "\"" + batchFileFullName + "\"";
				}
				process.Start();
				process.WaitForExit();
				// A non-zero exit code gives a message naming the log file; an empty string means
				// success.
				if (process.ExitCode != 0) {
                    errors = String.Format(Baseline_Core.InternalErrorProcess, "waqini", logFileFullName);
				} else {
                    errors = String.Empty;
				}
			} catch (Exception ex) {
				// Any failure to start or wait for the process is caught and returned as a
				// message, so Execute does not throw for it.
				errors = String.Format(Baseline_Core.ExternalErrorProcess, "waqini", ex.Message);
			}
			return errors;
		}

		public void DeleteGeneratedFiles()
		{
			// nothing to delete
			return;
		}

        #region Private member variables

	    readonly BaselineSystem baseline;
        readonly Settings settings;

        readonly String workingPath;

		String batchFileFullName;
		String inputFileFullName;
		readonly String logFileFullName;

        #endregion
	}
}
