/*
 * Reads the grid definition from a SWAN input file. It keeps the definition both as display text
 * in the Description properties and as values such as GridType, grid file names, an equidistant
 * CGRID line and a grid index range. The constructor empties every field and parses at once; a
 * missing file leaves everything empty. Parsing sends CGRID lines to the curvilinear or
 * rectilinear reader and READ COOR lines to the grid-file reader. The IsValid methods check that
 * the fields needed for the grid type found are filled.
 */
using Baseline.Localization;
using System.IO;
using System;

namespace Baseline
{
    public class SwanData
    {
        public const string GridTypeDescriptionHeader = "Grid type        ";
        public const string GridSizeDescriptionHeader = "Gridsize (m, n)  ";
        public const string GridFileDescriptionHeader = "Gridfile         ";
        public const string OriginDescriptionHeader = "Origin           ";
        public const string GridangleDescriptionHeader = "Gridangle        ";
        public const string DeltaMnDescriptionHeader = "Delta_m, delta_n ";

        public string SwanInputFilename { get; private set; }
        public string GridTypeDescription { get; private set; }
        public string GridFilenameDescription { get; private set; }
        public string GridsizeMnDescription { get; private set; }
        public string OriginDescription { get; private set; }
        public string GridangleDescription { get; private set; }
        public string DeltaMnDescription { get; private set; }

        public string GridType { get; private set; }
        public string GridFilenameGrd { get; private set; }
        public string GridFilenameRgf { get; private set; }
        public string GridTypeExtension { get; private set; }
        public string EquidistantGridDef { get; private set; }
        public string GridMinMax { get; private set; }

        public SwanData(string swanInputFilename)
        {
            SwanInputFilename = swanInputFilename;
            GridTypeDescription = string.Empty;
            GridFilenameDescription = string.Empty;
            GridsizeMnDescription = string.Empty;
            OriginDescription = string.Empty;
            GridangleDescription = string.Empty;
            DeltaMnDescription = string.Empty;

            EquidistantGridDef = string.Empty;
            GridMinMax = string.Empty;
            GridType = string.Empty;
            GridFilenameGrd = string.Empty;
            GridFilenameRgf = string.Empty;
            GridTypeExtension = string.Empty;

            ParseInputFile();
        }

        public bool IsValidIgnoreRgfFilename()
        {
            return IsValid(true);
        }

        public bool IsValid()
        {
            return IsValid(false);
        }

        /// <summary>
        /// An empty GridType means no CGRID line was recognised, which is invalid. A curvilinear
        /// grid needs its descriptions, size and GridMinMax, plus a .grd or .rgf name unless
        /// ignoreRgfFilename is set. A rectilinear grid needs origin, angle, deltas, size and the
        /// CGRID line.
        /// </summary>
        private bool IsValid(bool ignoreRgfFilename)
        {
            if (GridType.Equals(string.Empty))
                return false;

            if (GridType.Equals("SwanGridTypeRGF"))
            {
                if (GridTypeDescription.Equals(string.Empty))
                    return false;
                if (!ignoreRgfFilename)
                {
                    // If the file named by READ COOR does not exist, both names stay empty, so
                    // this strict check fails while GridFilenameDescription still shows the name
                    // with ' (missing)'.
                    if ((GridFilenameGrd.Equals(string.Empty) && GridFilenameRgf.Equals(string.Empty)))
                        return false;
                }
                if (GridFilenameDescription.Equals(string.Empty)
                    || GridsizeMnDescription.Equals(string.Empty) || GridMinMax.Equals(string.Empty))
                    return false;
            }
            else if (GridType.Equals("SwanGridTypeRectilinear"))
            {
                if (GridTypeDescription.Equals(string.Empty)
                    || OriginDescription.Equals(string.Empty)
                    || GridangleDescription.Equals(string.Empty)
                    || DeltaMnDescription.Equals(string.Empty)
                    || GridsizeMnDescription.Equals(string.Empty)
                    || EquidistantGridDef.Equals(string.Empty))
                    return false;
            }
            else
            {
                return false;
            }
            return true;
        }

        private void ParseInputFile()
        {
            if (!File.Exists(SwanInputFilename))
                return;

            using (StreamReader sr = File.OpenText(SwanInputFilename))
            {
                string str;
                int lineNumber = 0;
                while ((str = sr.ReadLine()) != null)
                {
                    lineNumber++;
                    if (str.Trim().Equals(string.Empty))
                        continue;

                    // Reading ends at the first line starting with ETA= (any case, leading spaces
                    // ignored), so grid commands after it are never seen.
                    if (str.Trim().StartsWith("ETA=", StringComparison.InvariantCultureIgnoreCase))
                        break;
                    // A line is joined only if its very last character is '&'; trailing spaces
                    // prevent the join. The '&' is dropped and the next line is appended once,
                    // with no space added.
                    if (str.EndsWith("&"))
                    {
                        string additionalStr = sr.ReadLine();
                        if (additionalStr != null)
                            str = str.Substring(0, str.Length - 1) + additionalStr;
                    }
                    string[] splitStr = SplitStringOnSpace(str);
                    // Fewer than two tokens cannot form a CGRID or READ COOR command, so such a
                    // line is skipped.
                    if (splitStr.Length < 2)
                        continue;

                    if (splitStr[0].StartsWith("CGRID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A curvilinear CGRID does not end the scan, because a later READ COOR
                        // line can name its grid file; a rectilinear grid returns straight away.
                        if (splitStr[1].Trim().StartsWith("CURV", StringComparison.InvariantCultureIgnoreCase))
                        {
                            GetCurvilinearParams(splitStr, lineNumber);
                        }
                        else if (splitStr[1].Trim().StartsWith("REG", StringComparison.InvariantCultureIgnoreCase))
                        {
                            GetRectilinearParams(splitStr, lineNumber);
                            return;
                        }
                        else if (splitStr.Length >= 8)
                        {
                            GetRectilinearParams(splitStr, lineNumber);
                            return;
                        }
                        else
                        {
                            throw new BaselineException("Invalid Swan input file type. Not enough parameters or gridtype indication after command 'CGRID' not found (line " +
                                                        lineNumber + ")");
                        }
                    }
                    else if (splitStr[0].StartsWith("READ", StringComparison.InvariantCultureIgnoreCase) &&
                             splitStr[1].StartsWith("COOR", StringComparison.InvariantCultureIgnoreCase))
                    {
                        GetRgfParams(splitStr, lineNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Splits on spaces, drops empty parts and replaces any token of the form key=value with
        /// its value. A token with no '=' or with more than one is kept whole. Example: 'CGRID
        /// XPC=0 YPC=10' becomes CGRID, 0, 10.
        /// </summary>
        private static string[] SplitStringOnSpace(string str)
        {
            string[] splitStr = str.Trim().Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            int splitStrIndex = 0;
            foreach (string s in splitStr)
            {
                if (s.Split('=').Length == 2)
                    splitStr[splitStrIndex] = s.Split('=')[1];

                splitStrIndex++;
            }
            return splitStr;
        }

        private void GetRectilinearParams(string[] splitStr, int lineNumber)
        {
            if (splitStr == null)
                throw new ArgumentNullException("splitStr");

            // extraStep is 0 when token 1 is the REG keyword and -1 when there is none, so
            // parameters start at index 2 or 1. Example: 'CGRID REG 0 0 30 1000 500 100 50' gives
            // origin '0, 0', angle 30, deltas '1000, 500' and size '100, 50'. A line in REG form
            // needs 9 tokens and one without the keyword needs 8.
            int extraStep = 0;
            if (!splitStr[1].Trim().StartsWith("REG", StringComparison.InvariantCultureIgnoreCase))
                extraStep--;

            if (splitStr.Length < 9 + extraStep)
            {
                throw new BaselineException(string.Format("Invalid definition for rectilinear grid: '{0}' at line {1}. At least {2} parameters are expected, but only {3} are found.", string.Join(" ", new System.Collections.Generic.List<string>(splitStr).ToArray()), lineNumber, 9 + extraStep, splitStr.Length));
            }

            GridTypeDescription = "Rectilinear";
            GridType = "SwanGridTypeRectilinear";
            GridsizeMnDescription = splitStr[7 + extraStep] + ", " + splitStr[8 + extraStep];
            OriginDescription = splitStr[2 + extraStep] + ", " + splitStr[3 + extraStep];
            GridangleDescription = splitStr[4 + extraStep];
            DeltaMnDescription = splitStr[5 + extraStep] + ", " + splitStr[6 + extraStep];

            // Rebuilds the grid as a CGRID line with named parameters, always without the REG
            // keyword, even when the input had it.
            EquidistantGridDef = "CGRID XPC=" + splitStr[2 + extraStep] + " YPC=" + splitStr[3 + extraStep] +
                                 " ALPC=" + splitStr[4 + extraStep] +
                                 " XLENC=" + splitStr[5 + extraStep] + " YLENC=" + splitStr[6 + extraStep] +
                                 " MXC=" + splitStr[7 + extraStep] + " MYC=" + splitStr[8 + extraStep];

            GridFilenameDescription = "not relevant";
        }

        private void GetCurvilinearParams(string[] splitStr, int lineNumber)
        {
            if (splitStr == null)
                throw new ArgumentNullException("splitStr");

            if (splitStr.Length < 4)
                throw new BaselineException(string.Format("Invalid definition for curvilinear grid: '{0}' at line {1}. At least 4 parameters are expected, but only {2} are found.", string.Join(" ", new System.Collections.Generic.List<string>(splitStr).ToArray()), lineNumber, splitStr.Length));

            GridTypeDescription = "Curvilinear";
            GridType = "SwanGridTypeRGF";
            // Tokens 2 and 3 give the grid size. For 'CGRID CURV 40 60', GridMinMax becomes '1 1
            // 40 60'.
            GridsizeMnDescription = splitStr[2] + ", " + splitStr[3];
            GridMinMax = "1 1 " + splitStr[2] + " " + splitStr[3];
        }

        private void GetRgfParams(string[] splitStr, int lineNumber)
        {
            if (splitStr == null)
                throw new ArgumentNullException("splitStr");

            if (splitStr.Length < 4)
                throw new BaselineException(string.Format("Invalid definition for rgf file: '{0}' at line {1}. At least 4 parameters are expected, but only {2} are found.", string.Join(" ", new System.Collections.Generic.List<string>(splitStr).ToArray()), lineNumber, splitStr.Length));
            

            string missingStr = string.Empty;
            // The quote-trimmed name in token 3 is used as given if that file exists. Otherwise it
            // is resolved against the SWAN input file's folder, whether or not the file is there.
            string rgfFilename = File.Exists((splitStr[3].Trim('\''))) ?
                                 splitStr[3].Trim('\'') :
                                 Path.Combine(Path.GetDirectoryName(SwanInputFilename), splitStr[3].Trim('\''));

            // Set from the extension alone, before the existence check: '.grd' in any case gives
            // 'grd', and anything else, including no extension, gives 'rgf'.
            GridTypeExtension = Path.GetExtension(rgfFilename).Equals(".grd", StringComparison.InvariantCultureIgnoreCase) ? "grd" : "rgf";

            if (!File.Exists(rgfFilename))
            {
                missingStr = " (missing)";
            }
            else
            {
                // For an existing .grd file, an .rgf file with the same base name is recorded too
                // when present. An existing file with any other extension sets neither name.
                if (Path.GetExtension(rgfFilename).Equals(".grd", StringComparison.InvariantCultureIgnoreCase))
                {
                    GridFilenameGrd = rgfFilename;
                    if (File.Exists(Path.ChangeExtension(rgfFilename, "rgf")))
                        GridFilenameRgf = Path.ChangeExtension(rgfFilename, "rgf");
                }
                else if (Path.GetExtension(rgfFilename).Equals(".rgf", StringComparison.InvariantCultureIgnoreCase))
                {
                    GridFilenameRgf = rgfFilename;
                }
            }
            // The description keeps the name as written in the input, not the resolved path.
            GridFilenameDescription = splitStr[3].Trim('\'') + missingStr;
        }
    }
}
