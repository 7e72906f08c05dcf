/*
 * Holds string constants naming the destinations in the PDF and help file, so the code can refer
 * to a help section by symbol instead of by literal.
 */
namespace Baseline
{
	/// <summary>
	/// Named destinations in the PDF file and help file.
	/// </summary>
	internal static class HelpNamedDestinations
	{
		/// <summary>
		/// Each value must match a named destination in the help document exactly. Nothing checks
		/// this at compile time, so a renamed destination silently breaks only the lookups that use
		/// its constant.
		/// </summary>
		public const string SetActiveVariant = "dest_2_2";
		public const string AddArea = "dest_2_3";
		public const string AddVariant = "dest_2_4";
		public const string AddSchematization = "dest_2_5";
		public const string SetProjection = "dest_2_6";
		public const string Clip = "dest_3_1";
		public const string Erase = "dest_3_2";
		public const string EditElevationLines = "dest_3_3";
		public const string ConversionLinesPoints = "dest_3_4";
		public const string Bascon = "dest_3_5";
		public const string Batch = "dest_3_6";
		public const string AssimilateMeasures = "dest_3_7";
		public const string ExportToAscii = "dest_3_8";
		public const string CheckVariant = "dest_3_9";
		public const string CreateWeirs = "dest_4_1";
		public const string ClusterEcotopes = "dest_4_3";
		public const string CreateRoughnessElements = "dest_4_4";
		public const string ComputeElevationmodel = "dest_4_5";
		public const string CreateWaterLevelModel = "dest_4_6";
		public const string ConvertRgf = "dest_4_7";
		public const string ConversionWaqua = "dest_5_1";
		/// <summary>
		/// A value like this one shares a prefix with ConversionWaqua's but is matched as a
		/// separate, complete destination name.
		/// </summary>
		public const string WaqIni = "dest_5_1_1";
		public const string ConversionDelft3D = "dest_5_2";
		public const string ConversionSwan = "dest_5_1_2";
		public const string ConversionSobekWaq2Prof = "dest_5_32";
		public const string ConversionSobekProfiles = "dest_5_33";
		public const string ConversionSobekProfilesSettings = "dest_5_33_1";
		public const string ConversionSobekProfilesLevelsPerSection = "dest_5_33_2";
		public const string ConversionRoughnessElements = "dest_5_34";
		public const string ConversionRoughnessElementsSettings = "dest_5_34_1";
		public const string ConversionRoughnessElementsLevelsPerSection = "dest_5_34_2";
		public const string Language = "dest_5_4_2";
	}
}
