/*
 * Builds user-facing messages by filling the Messages format templates with the supported ArcGIS
 * Pro version range from LocalSettings and fixed Python environment names.
 */
using Baseline.Logic.Properties;

namespace Baseline.Logic.Util;
public static class Strings
{
	public static string InstallDescription() => string.Format(
		Messages.InstallationDescription,
		GetVersionDescription(),
		"arcgispro-py3-baseline",
		"arcgispro-py3");

	public static string GetVersionDescription()
	{
		var min = LocalSettings.Instance.MinProVersion?.ToString();
		var max = LocalSettings.Instance.MaxProVersion?.ToString();
		// With min 3.1 and max 3.3 this gives "3.1 to 3.3"; with only max set to 3.3, the last
		// line gives "up to 3.3".
		if (min != null && max != null) return $"{min} to {max}";
		if (min == null && max == null) return "any";
		if (min != null) return $"{min} and up";
		return $"up to {max}";
	}

	public static string IncorrectProVersion()
	{
		// A missing bound shows as "-"; an unreadable Pro version is null and formats as empty
		// text.
		var min = LocalSettings.Instance.MinProVersion?.ToString() ?? "-";
		var max = LocalSettings.Instance.MaxProVersion?.ToString() ?? "-";
		return string.Format(Messages.IncorrectProVersion, SystemLogic.GetArcGisProVersion(), min, max);
	}

	public static string IncorrectPythonEnvironment() => string.Format(
		Messages.IncorrectPythonEnvironment,
		"arcgispro-py3-baseline");
}
