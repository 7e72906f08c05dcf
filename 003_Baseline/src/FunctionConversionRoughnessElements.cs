/*
 * Writes an input file for the external Waq2Prof executable from a wizard result, runs that
 * executable and turns a failed run into a BaselineException. Execute unpacks the wizard list and
 * stops early when the user chose Abord. Otherwise it passes the values to
 * CreateWaq2ProfInputFile, which writes the file into the SOBEK input folder. It then calls
 * ExecuteWaq2Prof, which starts the process from the assembly folder and uses LogWaq2ProfOutput to
 * copy its standard output into a log file in the SOBEK output folder. Progress is advanced once
 * before and once after each stage, and a non-empty message from ExecuteWaq2Prof aborts the
 * function.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>
    /// Function to execute the Waq2Prof executable based on a String.dat file and general settings
    /// </summary>
    public partial class FunctionConversionRoughnessElements : BaselineFunction
    {
        /// <summary>
        /// Constructor (compatibelity check)
        /// </summary>
        public FunctionConversionRoughnessElements() : base("Conversion roughness elements (Waq2Prof)", 2) { }

        /// <summary>
        /// Executes the function in methode 'WAQ' mode for waq2Prof
        /// </summary>
        /// <param name="uiResult">Userinput of the waq2prof wizard</param>
        public override void Execute(object uiResult)
        {
            // A null result returns before the function logger is activated, so nothing is logged
            // for that call.
            if (uiResult == null) { return; }

            // update progress
            if (ProgressUpdate != null) { ProgressUpdate(Progress++); }

            // set logfile location
            baseline.Log.ActivateFunctionLogger(MethodBase.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(settings.ActiveVariant));
            baseline.Log.Info(EnumLogType.Functional, string.Format("Function activated at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));

            // cast ui input to known object
            List<object> uiList = uiResult as List<object>;
            // The wizard list is positional: 0 is the action, 1 the replace flag, 2 the SOBEK
            // folder, 3 the SDS file, 4 and 5 the begin and end reach, and 6 and 7 two option
            // lists. A different element type makes these casts throw InvalidCastException.
            Waq2ProfAction action = (Waq2ProfAction)uiList[0];
            bool replaceRoughness = (bool)uiList[1];
            string sobekPath = uiList[2].ToString();
            string sdsFile = uiList[3].ToString();
            int beginReach = Convert.ToInt32(uiList[4]);
            int endReach = Convert.ToInt32(uiList[5]);
            List<object> options = uiList[6] as List<object>;
            // AddRange appends the second option list onto the list object stored at position 6,
            // so that list object itself is changed. CreateWaq2ProfInputFile reads indexes 0 to 9
            // of the combined list, so together the two lists need at least ten entries.
            options.AddRange(uiList[7] as List<object>);

            // check if user doesn't want to do something
            if (action == Waq2ProfAction.Abord)
            {
                // The logger was already activated above, so this early exit still logs a finish
                // line and closes the logger.
                baseline.Log.Info(EnumLogType.Functional, string.Format("Function successfully finished at {0} (nothing to do).", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.FinishFunctionLogger();
                return;
            }

            // create file path strings
            string waq2ProfInputFileFullName = sobekPath + @"\" + GeoDatabaseHelper.DataProtocol.DirectoryNames.Invoer + @"\" + settings.Waq2ProfInputFile;
            // The input file must exist before the executable starts, because its full path is the
            // only command-line argument. The path is sobekPath, then the input folder name, then
            // the configured file name, joined with backslashes.
            CreateWaq2ProfInputFile(waq2ProfInputFileFullName, action, replaceRoughness, sobekPath, sdsFile, options, beginReach, endReach);
            baseline.Log.Info(EnumLogType.Functional, "Created " + waq2ProfInputFileFullName);

            // update progress
            if (ProgressUpdate != null) { ProgressUpdate(Progress++); }

            // executes waq2Prof.exe
            baseline.Log.Info(EnumLogType.Functional, "Starting waq2prof");
            // The log name is the executable's name without its extension plus "_ruwheden.log".
            // For example, "waq2prof.exe" gives "waq2prof_ruwheden.log".
            string waq2ProfLogFileBaseName = string.Format("{0}_ruwheden.log", Path.GetFileNameWithoutExtension(settings.Waq2ProfExecutable));
            string waq2ProfLogFileFullName = sobekPath + @"\" + GeoDatabaseHelper.DataProtocol.DirectoryNames.Uitvoer + @"\" + waq2ProfLogFileBaseName;
            string message = ExecuteWaq2Prof(waq2ProfInputFileFullName, waq2ProfLogFileFullName);
            // Both a non-zero exit code and an exception inside ExecuteWaq2Prof arrive here as a
            // non-empty message and stop the function before the success lines are logged.
            if (!string.IsNullOrEmpty(message)) { throw new BaselineException(message); }
            baseline.Log.Info(EnumLogType.Functional, "Finished waq2prof. Profiles created in: " + sobekPath + @"\" + GeoDatabaseHelper.DataProtocol.DirectoryNames.Uitvoer);
            baseline.Log.Info(EnumLogType.Functional, string.Format("See {0} for more info", waq2ProfLogFileFullName));

            // update progress
            if (ProgressUpdate != null) { ProgressUpdate(Progress++); }

            // tell the user that the function was succesfully completed and logging stops
            baseline.Log.Info(EnumLogType.Functional, string.Format("Function successfully finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.FinishFunctionLogger();
        }

        /// <summary>
        /// ExecuteWaq2Prof returns an empty string on success. It returns the InternalErrorProcess
        /// message, which names the log file, when the exit code is non-zero, and the
        /// ExternalErrorProcess message, which carries the exception text, when anything throws.
        /// The current directory is switched to the assembly folder so that a relative executable
        /// name resolves there; the logged command line shows the same combination.
        /// </summary>
        private string ExecuteWaq2Prof(string waq2ProfInputFileFullName, string waq2ProfLogFileFullName)
        {
            string mes = string.Empty;
            // oldDir stays empty until the current directory has been read, so the finally block
            // restores it only once it was captured.
            string oldDir = string.Empty;
            try
            {
                // set up the correct current directory
                oldDir = Environment.CurrentDirectory;
                Environment.CurrentDirectory = SystemHelper.AssemblyDir;

                // instantiate the process
                ProcessStartInfo psi = new ProcessStartInfo(settings.Waq2ProfExecutable, "\"" + waq2ProfInputFileFullName + "\"");
                psi.CreateNoWindow = true;
                psi.WindowStyle = ProcessWindowStyle.Normal;
                // UseShellExecute must be false for RedirectStandardOutput to be allowed.
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;

                // work in process
                baseline.Log.Info(EnumLogType.Functional, "Trying to execute waq2prof...");
                baseline.Log.Info(EnumLogType.Functional, "Working folder: " + SystemHelper.AssemblyDir);
                baseline.Log.Info(EnumLogType.Functional, "Command: " + Path.Combine(SystemHelper.AssemblyDir, settings.Waq2ProfExecutable) + " " + waq2ProfInputFileFullName);
                Process p = Process.Start(psi);
                // The output is read to the end before WaitForExit. ReadToEnd drains the pipe
                // until the process closes it, so the child cannot stall on a full output buffer
                // while this thread waits.
                LogWaq2ProfOutput(p, waq2ProfLogFileFullName);
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    mes = String.Format(Localization.Baseline_Core.InternalErrorProcess, "waq2prof", waq2ProfLogFileFullName);
                }
            }
            catch (Exception e)
            {
                // Returning from the catch block still runs the finally block, so the directory is
                // restored on failure as well.
                return String.Format(Localization.Baseline_Core.ExternalErrorProcess, "waq2prof", e.Message);
            }
            finally
            {
                // reset current directory
                if (!string.IsNullOrEmpty(oldDir)) { Environment.CurrentDirectory = oldDir; }
            }
            return mes;
        }

        /// <summary>
        /// Write the output of the waq2Prof process to a logfile
        /// </summary>
        /// <param name="p">P.</param>
        /// <param name="logFileFullName">Full name of the log file.</param>
        private void LogWaq2ProfOutput(Process p, string logFileFullName)
        {
            // FileInfo.Create creates the log file or truncates an existing one. ReadToEnd blocks
            // until the process closes its standard output.
            System.IO.FileInfo fi = new System.IO.FileInfo(logFileFullName);
            using (var sw = new System.IO.StreamWriter(fi.Create()))
            {
                sw.Write(p.StandardOutput.ReadToEnd());
            }
        }

        // Method to create a Waq2Prof inputfile
        private void CreateWaq2ProfInputFile(string waq2ProfInputFileFullName, Waq2ProfAction action, bool vervangRuwheden, string sobekPath, string sdsFile, List<object> options, int beginvak, int eindvak)
        {
            // With an empty path nothing is written and the method returns silently.
            if (string.IsNullOrEmpty(waq2ProfInputFileFullName)) {return;}
            // Each option is formatted with the en-US culture, so numbers always use a point as
            // decimal separator; for example, the double 0.75 is written as "0.75" whatever the
            // machine culture. A value that cannot be converted to double is caught and written
            // with ToString, and a null option is converted to 0.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            List<string> values = new List<string>();
            foreach (object o in options)
            {
                try
                {
                    string convert = (Convert.ToDouble(o, ci)).ToString(ci);
                    values.Add(convert);
                }
                catch
                {
                    values.Add(o.ToString());
                }
            }

            StreamWriter w = null;
            w = new StreamWriter(waq2ProfInputFileFullName, false);
            // This defaults line is written unchanged on every run, whatever the options are.
            w.WriteLine("DEFAULTWAARDEN: zomerbed, 5, winterbed, 10, stroomvoercriterium, 5, kadedrempel, 0.75, meestroomplassen, 2, bodemhoogtecriterium, 2.5 ,snelheidsdrempel, 0.025, schrijfw1w2, 0");
            w.WriteLine("sobekdir, " + sobekPath);
            w.WriteLine("simonadir," + settings.Waq2ProfExecutableFullName);
            w.WriteLine("beginvak, " + beginvak);
            w.WriteLine("eindvak, " + eindvak);
            // The option indexes map to keys out of order: 8 and 9 are zomerbed and winterbed, 0
            // to 4 are the criteria and the velocity threshold, 5 is startmap, 6 is schrijfw1w2
            // and 7 is aantakplasnat. With fewer than ten values this line throws
            // ArgumentOutOfRangeException.
            w.WriteLine("zomerbed, " + values[8]);
            w.WriteLine("winterbed, " + values[9]);
            w.WriteLine("stroomvoercriterium, " + values[0]);
            w.WriteLine("kadedrempel, " + values[1]);
            w.WriteLine("meestroomplassen, " + values[2]);
            w.WriteLine("bodemhoogtecriterium, " + values[3]);
            w.WriteLine("snelheidsdrempel, " + values[4]);
            w.WriteLine("startmap, " + values[5]);
            w.WriteLine("schrijfw1w2, " + values[6]);
            w.WriteLine("maakruwheid, 1");
            string vMatrixaanwezig = String.Empty;
            // Only UseVmatrix, written as 1, and GenerateVmatrix, written as 0, are accepted. Any
            // other action throws after the earlier lines have already been written.
            switch (action)
            {
                case Waq2ProfAction.UseVmatrix: vMatrixaanwezig = "1"; break;
                case Waq2ProfAction.GenerateVmatrix: vMatrixaanwezig = "0"; break;
                default: throw new BaselineException(string.Format("Unexpected Waq2ProfAction: {0}", action));
            }
            w.WriteLine("vmatrixaanwezig, " + vMatrixaanwezig);
            // The replace flag is written as 1 or 0, the same form as the other switches in this
            // file.
            w.WriteLine("vervangruwheden, " + (vervangRuwheden ? "1" : "0"));
            w.WriteLine("aantakplasnat, " + values[7]);
            w.WriteLine("SDS-file, " + sdsFile);
            w.Close();
        }
    }
}
