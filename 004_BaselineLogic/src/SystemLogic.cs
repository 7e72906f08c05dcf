using Baseline.Logic.Util;

using Microsoft.Win32;

using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Baseline.Logic;
/// <summary>
/// Static helpers that read the host's version, install folders and process memory. Every lookup
/// returns null on failure rather than throwing.
/// </summary>
public static class SystemLogic
{
	/// <summary>Gets the Version string of the current version</summary>
	/// <returns>Version string</returns>
	public static string GetVersionInfo()
	{
		var name = Assembly.GetExecutingAssembly().GetName();
		return $"{name?.Version?.Major}.{name?.Version?.Minor}.{name?.Version?.Build}.{name?.Version?.Revision}";
	}

	/// <summary>
	/// Gets the ArcGIS Pro version number.
	/// </summary>
	/// <returns>A <see cref="Version" /> object consisting of the ArcGIS Pro version number.</returns>
	public static Version GetArcGisProVersion()
		{
		// The entry assembly is the host executable, so its file version is the host version
		// rather than this add-in's version.
		Assembly assembly = Assembly.GetEntryAssembly();
		if (assembly == null)
			return null;
		FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
		if (versionInfo.FileVersion == null)
			return null;
		try
		{
			// Parse throws on a malformed file version. The catch turns that into null, so callers
			// must handle a null version.
			return Version.Parse(versionInfo.FileVersion);
		}
		catch
		{
			return null;
		}
	}

	public static bool HasArcGISProVersion()
	{
		var version = GetArcGisProVersion();
		// A null version compares as less than any version, so it fails the minimum check. With no
		// bounds set it passes both checks.
		var b1 = LocalSettings.Instance.MinProVersion == null || version >= LocalSettings.Instance.MinProVersion;
		var b2 = LocalSettings.Instance.MaxProVersion == null || version <= LocalSettings.Instance.MaxProVersion;
		return b1 && b2;
	}

	public static string? GetArcGISPythonPath()
	{
		var path = GetArcGISProInstallPath();
		if (!string.IsNullOrEmpty(path)) {
			// This is the Scripts folder under the install's bin\Python. The method returns null
			// if the install path is unknown or the folder does not exist.
			var applyMultiversionPatch = Path.Combine(path, "bin", "Python", "Scripts");
			if (Directory.Exists(applyMultiversionPatch))
				return applyMultiversionPatch;
		}
		return null;
	}

	/// <summary>Gets the installation folder where ArcGIS Pro is installed</summary>
	public static string? GetArcGISProInstallPath()
	{
		// 64-bit installation
		string? installDir = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\ESRI\\ArcGISPro", "InstallDir", null) as string;
		// The registry keys are tried in order until one yields a non-empty InstallDir. If none
		// does, the result is null or empty.
		if (string.IsNullOrEmpty(installDir))
		{
			// 32-bit installation fallback
			installDir = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\ESRI\\ArcGISPro", "InstallDir", null) as string;
		}

		if (string.IsNullOrEmpty(installDir))
		{
			// User's installation fallback
			installDir = Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\ESRI\\ArcGISPro", "InstallDir", null) as string;
		}

		return installDir;
	}

	/// <summary>
	/// Return assembly's directory path.
	/// </summary>
	public static string? AssemblyDir => Directory.GetParent(Assembly.GetExecutingAssembly()?.Location)?.FullName;

	/// <summary>Gets the application memory used in MB</summary>
	public static double GetMemoryProcessMb()
	{
		var proc = Process.GetCurrentProcess();
		// Private bytes are divided by 1048576 to give MB. For example, 209715200 bytes gives
		// 200.0.
		return Convert.ToDouble(proc.PrivateMemorySize64) / 1048576;
	}

	public static string GetMemoryString()
	{
		Process currentProcess = Process.GetCurrentProcess();
		long mem = currentProcess.WorkingSet64 / 1024L;
		long p1 = currentProcess.PagedMemorySize64 / 1024L;
		return "Mem Usage (Working Set): " + mem.ToString() + " K, " 
			+ "VM Size (Private Bytes): " + p1.ToString() + " K, "
			+ "GC TotalMemory: " + GC.GetTotalMemory(true).ToString() + " bytes";
	}
}
