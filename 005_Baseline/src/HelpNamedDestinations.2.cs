/*
 * Holds string constants grouped into regions by dialog area, each naming one destination in the
 * form dest_ followed by numbers joined by underscores. Some values extend another value with an
 * extra segment; for example, WaqIni extends ConversionWaqua. Because every member is a const
 * string, the compiler copies the literal values into any code that uses them.
 */
namespace Baseline
{
    /// <summary>
    /// Summary description for HelpNamedDestinations
    /// </summary>
    static class HelpNamedDestinations
    {
        #region Variant
        /// <summary>
        /// Changing a value here only reaches other assemblies after they are recompiled, because
        /// const values are embedded at compile time.
        /// </summary>
        public const string SetActiveVariant = "dest_2_2";
        public const string AddArea = "dest_2_3";
        public const string AddVariant = "dest_2_4";
        public const string AddSchematization = "dest_2_5";
        public const string SetProjection = "dest_2_6";
        #endregion
        #region Functions Manipulation
        public const string Clip = "dest_3_1";
        public const string Erase = "dest_3_2";
        public const string EditElevationLines = "dest_3_3";

        public const string ConversionLinesPoints = "dest_3_4";
        public const string Bascon = "dest_3_5";
        public const string Batch = "dest_3_6";
        public const string AssimilateMeasures = "dest_3_7";

        public const string ExportToAscii = "dest_3_8";
        public const string CheckVariant = "dest_3_9";
        #endregion
        #region Generation Dialog
        public const string CreateWeirs = "dest_4_1";
        public const string ClusterEcotopes = "dest_4_3";
        public const string CreateRoughnessElements = "dest_4_4";
        #endregion
        #region Specials
        public const string ComputeElevationmodel = "dest_4_5";
        public const string CreateWaterLevelModel = "dest_4_6";
        public const string ConvertRgf = "dest_4_7";
        #endregion

        #region Conversion Dialog
        //Conversion
        public const string ConversionWaqua = "dest_5_1";
        /// <summary>
        /// Adds _1 to ConversionWaqua's dest_5_1. ConversionSwan shares the same dest_5_1 prefix
        /// with _2, even though it is declared after ConversionDelft3D.
        /// </summary>
        public const string WaqIni = "dest_5_1_1";
        //Conversion
        public const string ConversionDelft3D = "dest_5_2";
        //Conversion
        public const string ConversionSwan = "dest_5_1_2";
        //Conversion
        public const string ConversionSobekWaq2Prof = "dest_5_32";
        //Conversion
        public const string ConversionSobekProfiles = "dest_5_33";
        //Conversion
        public const string ConversionSobekProfilesSettings = "dest_5_33_1";
        //Conversion
        public const string ConversionSobekProfilesLevelsPerSection = "dest_5_33_2";
        //Conversion
        public const string ConversionRoughnessElements = "dest_5_34";
        //Conversion
        public const string ConversionRoughnessElementsSettings = "dest_5_34_1";
        //Conversion
        public const string ConversionRoughnessElementsLevelsPerSection = "dest_5_34_2";

        /// <summary>
        /// Declared inside the Conversion Dialog region, but its value dest_5_4_2 follows the
        /// dest_5 numbering rather than a conversion constant's prefix.
        /// </summary>
        public const string Language = "dest_5_4_2";
        #endregion
    }
}
