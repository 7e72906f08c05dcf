/*
 * Builds a key/value input file for the waq2prof executable from the form values, runs that
 * executable and stores its console output as a log file. Execute reads the positional form result
 * and passes the merged option list to CreateWaq2ProfInputFile, which writes the file into the
 * Invoer folder under sobekPath. ExecuteWaq2Prof then starts the process on that file, and
 * LogWaq2ProfOutput copies its standard output to a log in the Uitvoer folder. An empty string
 * returned from ExecuteWaq2Prof means success; any other message is thrown as a BaselineException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Globalization;

namespace Baseline
{
    public class FunctionConversionProfiles : BaselineFunction
    {
        public FunctionConversionProfiles() : base("Conversion profiles (Waq2Prof)", 2) { }

        public override void Execute(object uiResult)
        {
            // With a null uiResult the method returns before the function logger is activated, so
            // nothing is logged, written or run.
            if (uiResult == null) return;

            baseline.Log.ActivateFunctionLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(settings.ActiveVariant));
            baseline.Log.Info(EnumLogType.File, String.Format("Function activated at {0}", System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));

            #region read parameters
            // The form result is positional: index 0 sobekPath, 1 the SDS file, 2 and 3 the begin
            // and end section, 4 and 5 two option lists.
            List<object> dataFromForm = uiResult as List<object>;
            string sobekPath = dataFromForm[0].ToString();
            string sdsFile = dataFromForm[1].ToString();
            int beginSection = Convert.ToInt32(dataFromForm[2]);
            int endSection = Convert.ToInt32(dataFromForm[3]);
            List<object> parameterOptions = dataFromForm[4] as List<object>;
            // AddRange appends the second list to the first in place, so the second list's items
            // get indices after the first list's count; the fixed indices in
            // CreateWaq2ProfInputFile depend on this combined order.
            parameterOptions.AddRange(dataFromForm[5] as List<object>);
            if (ProgressUpdate != null) ProgressUpdate(Progress++);
            #endregion

            string waq2ProfInputFileFullName = sobekPath + "\\" + GeoDatabaseHelper.DataProtocol.DirectoryNames.Invoer + "\\" + settings.Waq2ProfInputFile;
            CreateWaq2ProfInputFile(waq2ProfInputFileFullName, parameterOptions, sobekPath, sdsFile, beginSection, endSection);
            baseline.Log.Info(EnumLogType.File, "Created " + waq2ProfInputFileFullName);
            if (ProgressUpdate != null) ProgressUpdate(Progress++);

            baseline.Log.Info(EnumLogType.File, "Starting waq2prof");
            // For an executable named waq2prof.exe this gives waq2prof_profielen.log, placed in
            // the Uitvoer folder under sobekPath.
            string waq2ProfLogFile = string.Format("{0}_profielen.log", Path.GetFileNameWithoutExtension(settings.Waq2ProfExecutable));
            string waq2ProfLogFileFullName = sobekPath + "\\" + GeoDatabaseHelper.DataProtocol.DirectoryNames.Uitvoer + "\\" + waq2ProfLogFile;

            string errorMsg = ExecuteWaq2Prof(waq2ProfInputFileFullName, waq2ProfLogFileFullName);
            // ExecuteWaq2Prof reports both a nonzero exit code and a failed start as a message, so
            // this single check covers both.
            if (!String.IsNullOrEmpty(errorMsg)) throw new BaselineException(errorMsg);

            baseline.Log.Info(EnumLogType.File, "Finished waq2prof. Profiles created in: " + sobekPath + "\\" + GeoDatabaseHelper.DataProtocol.DirectoryNames.Uitvoer);
            baseline.Log.Info(EnumLogType.File, String.Format("See {0} for more info", waq2ProfLogFileFullName));
            if (ProgressUpdate != null) ProgressUpdate(Progress++);
            baseline.Log.Info(EnumLogType.File, String.Format("Function successfully finished at {0}", System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.FinishFunctionLogger();
        }

        /// <summary>
        /// Writes a .bat file next to the input file with the same base name, e.g. input.txt gives
        /// input.bat, holding the quoted executable path in the assembly directory and the quoted
        /// input file, and returns the batch file's path.
        /// </summary>
        private string CreateBatchFile(string waq2ProfInputFileFullName)
        {
            string inputPath = IOHelper.FilePath(waq2ProfInputFileFullName);
            string batchFileName = string.Format("{0}.bat", Path.GetFileNameWithoutExtension(waq2ProfInputFileFullName));
            string batchFileFullName = Path.Combine(inputPath, batchFileName);

            FileInfo fi = new FileInfo(batchFileFullName);
            using (StreamWriter sw = new StreamWriter(fi.Create()))
            {
                sw.WriteLine("@echo off");
                sw.WriteLine(String.Format("\"{0}\" \"{1}\"", Path.Combine(SystemHelper.AssemblyDir, settings.Waq2ProfExecutable), waq2ProfInputFileFullName));
            }

            return batchFileFullName;
        }

        /// <summary>
        /// Returns an empty string on success, a message naming the log file on a nonzero exit
        /// code, or a message with the exception text if starting or reading the process throws.
        /// </summary>
        private string ExecuteWaq2Prof(string waq2ProfInputFileFullName, string waq2ProfLogFileFullName)
        {
            string result = string.Empty;
            string currentDirectory = string.Empty;
            try
            {
                // The old working directory is saved so the finally block can restore it;
                // switching to the assembly directory lets the executable name from settings be
                // resolved there.
                currentDirectory = Environment.CurrentDirectory;
                Environment.CurrentDirectory = SystemHelper.AssemblyDir;
                ProcessStartInfo currentStartInfo = new ProcessStartInfo(settings.Waq2ProfExecutable, "\"" + waq2ProfInputFileFullName + "\"");
                currentStartInfo.CreateNoWindow = true;
                currentStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                // UseShellExecute must be false for RedirectStandardOutput to be allowed.
                currentStartInfo.UseShellExecute = false;
                currentStartInfo.RedirectStandardOutput = true;

                baseline.Log.Info(EnumLogType.File, "Trying to execute waq2prof...");
                baseline.Log.Info(EnumLogType.File, "Working folder: " + SystemHelper.AssemblyDir);
                baseline.Log.Info(EnumLogType.File, "Command: " + Path.Combine(SystemHelper.AssemblyDir, settings.Waq2ProfExecutable) + " " + waq2ProfInputFileFullName);
                Process currentProcess = Process.Start(currentStartInfo);

                // Standard output is read to the end before WaitForExit, so the process cannot
                // block on a full output pipe while this thread waits for it to exit.
                LogWaq2ProfOutput(currentProcess, waq2ProfLogFileFullName);
                currentProcess.WaitForExit();

                if (currentProcess.ExitCode != 0) result = String.Format(Localization.Baseline_Core.InternalErrorProcess, "waq2prof", waq2ProfLogFileFullName);
            }
            catch (Exception e)
            {
                // The finally block still runs after this return, so the working directory is
                // restored on failure too.
                return string.Format(Localization.Baseline_Core.ExternalErrorProcess, "waq2prof", e.Message);
            }
            finally
            {
                // Restores only when a directory was captured; if reading it threw, the current
                // directory is left untouched.
                if (!string.IsNullOrEmpty(currentDirectory)) Environment.CurrentDirectory = currentDirectory;
            }

            return result;
        }

        /// <summary>
        /// Create overwrites any earlier log, and ReadToEnd blocks until the process closes its
        /// standard output.
        /// </summary>
        private void LogWaq2ProfOutput(Process p, string logFileFullName)
        {
            FileInfo logFileInfo = new FileInfo(logFileFullName);
            using(StreamWriter logFileWriter = new StreamWriter(logFileInfo.Create()))
            {
                logFileWriter.Write(p.StandardOutput.ReadToEnd());
            }            
        }

        private void CreateWaq2ProfInputFile(string waq2ProfInputFileFullName, List<object> options, string sobekPath, string sdsFile, int beginvak, int eindvak)
        {
            // With a null or empty path no input file is written, and the executable is still
            // started on that path afterwards.
            if (String.IsNullOrEmpty(waq2ProfInputFileFullName)) return;

            // Numbers are written with the en-US culture so the decimal separator is a dot
            // whatever the machine culture is, e.g. the double 2.5 becomes "2.5"; a null option
            // converts to 0.
            CultureInfo culture = new CultureInfo("en-US");
            List<string> parameterValues = new List<string>();
            foreach (object option in options)
            {
                try 
                {
                    double myNumberString = Convert.ToDouble(option, culture);
                    string myNumberString2 = myNumberString.ToString(culture);
                    parameterValues.Add(myNumberString2);
                }
                catch 
                {
                    // Values that do not convert to a double, such as folder paths, are written as
                    // their plain ToString text.
                    parameterValues.Add(option.ToString());
                }
            }            

            // The second argument false makes the writer overwrite an existing file instead of
            // appending.
            StreamWriter file = new StreamWriter(waq2ProfInputFileFullName, false);
            file.WriteLine("DEFAULTWAARDEN: zomerbed, 5, winterbed, 10, stroomvoercriterium, 5, kadedrempel, 0.75, meestroomplassen, 2, bodemhoogtecriterium, 2.5 ,snelheidsdrempel, 0.025, schrijfw1w2, 0, aantakplasnat, 0");
            file.WriteLine("sobekdir, " + sobekPath);
            file.WriteLine("simonadir," + settings.Waq2ProfExecutableFullName);
            file.WriteLine("beginvak, " + beginvak.ToString());
            file.WriteLine("eindvak, " + eindvak.ToString());
            // The options list needs at least ten entries; indices 8 and 9 feed zomerbed and
            // winterbed and indices 0 to 7 the remaining keys, so fewer entries throw
            // ArgumentOutOfRangeException.
            file.WriteLine("zomerbed, " + parameterValues[8]);
            file.WriteLine("winterbed, " + parameterValues[9]);
            file.WriteLine("stroomvoercriterium, " + parameterValues[0]);
            file.WriteLine("kadedrempel, " + parameterValues[1]);
            file.WriteLine("meestroomplassen, " + parameterValues[2]);
            file.WriteLine("bodemhoogtecriterium, " + parameterValues[3]);
            file.WriteLine("snelheidsdrempel, " + parameterValues[4]);
            file.WriteLine("startmap, " + parameterValues[5]);
            file.WriteLine("schrijfw1w2, " + parameterValues[6]);
            file.WriteLine("maakruwheid, 0");
            file.WriteLine("vmatrixaanwezig, 0");
            file.WriteLine("vervangruwheden, 0");
            file.WriteLine("aantakplasnat, " + parameterValues[7]);
            file.WriteLine("SDS-file, " + sdsFile);
            file.Close();
        }

    }
}
