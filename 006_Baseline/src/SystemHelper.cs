/*
 * Static helpers that report the running assembly's version and folder and the process's memory
 * use. Settings resolves executable paths through AssemblyDir.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection; 

namespace Baseline
{
    public class SystemHelper
    {
        /// <summary>
        /// Version number of Baseline
        /// </summary>
        public static string GetVersionInfo()
        {
            System.Reflection.Assembly exeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string Path = exeAssembly.Location.ToLower();
            System.Reflection.AssemblyName MyAssemblyName = exeAssembly.GetName();
            return MyAssemblyName.Version.Major.ToString() + "." + MyAssemblyName.Version.Minor.ToString() + "." + MyAssemblyName.Version.Build.ToString() + "." + MyAssemblyName.Version.Revision.ToString();
        }

        /// <summary>
        /// Returns the full path of the directory containing the assembly
        /// </summary>
        public static string AssemblyDir
        {
            get
            {
                // Uses the executing assembly's file location, so it names the folder of this
                // library's DLL, which can differ from the host executable's folder.
                var fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
                return fi.Directory.FullName;
            }
        }

        /// <summary>
        /// Returns the private memory used by the current process in MB
        /// </summary>
        public static double GetMemoryProcessMb()
        {
            long memSize = Process.GetCurrentProcess().PrivateMemorySize64;
            // 1048576 is 1024 × 1024, so 52428800 bytes gives 50.0.
            return Convert.ToDouble(memSize) / 1048576.0;
        }

        public static string GetMemoryString()
        {
            Process process = Process.GetCurrentProcess();
            // The kilobyte figures use integer division and drop the remainder.
            // GC.GetTotalMemory(true) forces a collection before measuring, so this call can
            // pause.
            return "Mem Usage (Working Set): " + process.WorkingSet64 / 1024 + " K, VM Size (Private Bytes): " + process.PagedMemorySize64 / 1024 + " K, GC TotalMemory: " + GC.GetTotalMemory(true) + " bytes";
        }
    }
}
