/*
 * Reads a SWAN input file once, in the constructor, and extracts its computational grid definition
 * into text fields used for display and validity checks. ParseInputFile walks the file line by
 * line, joining '&' continuations and reducing key=value tokens to their values. It sends CGRID
 * lines to the rectilinear or curvilinear parser and READ…COOR… lines to the grid-file parser.
 * Parse errors never leave the constructor; they end up in FailedMessage, with fields keeping
 * whatever was set before the error. IsValid and IsValidIgnoreRgfFilename then check that the
 * fields the detected grid type needs are filled.
 */
using System;
using System.IO;
using Baseline.Logic.Exceptions;

namespace Baseline
{
    public class SwanData
    {
        public const string GridTypeDescriptionHeader = "Grid type";
        public const string GridSizeDescriptionHeader = "Gridsize (m, n)";
        public const string GridFileDescriptionHeader = "Gridfile";
        public const string OriginDescriptionHeader = "Origin";
        public const string GridangleDescriptionHeader = "Gridangle";
        public const string DeltaMnDescriptionHeader = "Delta_m, delta_n";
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

        public string FailedMessage { get; private set; }

        public SwanData(string swanInputFilename)
        {
            // Every field starts as an empty string so the validity checks can compare against
            // string.Empty; FailedMessage stays null when parsing succeeds.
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

            // try reading the file
            try
            {
                // A missing input file is not a failure: parsing returns quietly, FailedMessage
                // stays null, and IsValid is false because GridType is still empty.
                ParseInputFile();
            }
            catch (BaselineException exception)
            {
                FailedMessage = exception.Message;
            }
            // if something went wrong
            catch (Exception exception)
            {
                // The full exception text, including the stack trace, is kept in the message.
                FailedMessage = $"A general exception has occured while reading the Swan file, {exception}";
            }
        }

        public bool IsValidIgnoreRgfFilename()
        {
            return IsValid(true);
        }

        public bool IsValid()
        {
            return IsValid(false);
        }

        private bool IsValid(bool ignoreRgfFilename)
        {
            // A curvilinear grid needs a READ COOR line as well, because GridFilenameDescription
            // is filled only there. Its grid file name counts only if the referenced file exists,
            // so IsValid fails for a missing file while IsValidIgnoreRgfFilename can still pass. A
            // rectilinear grid needs all the fields set by GetRectilinearParams.
            if (GridType.Equals(string.Empty)) return false;
            if (GridType.Equals("SwanGridTypeRGF"))
            {
                return !GridTypeDescription.Equals(string.Empty) &&
                       (ignoreRgfFilename || !GridFilenameGrd.Equals(string.Empty) ||
                        !GridFilenameRgf.Equals(string.Empty)) &&
                       !GridFilenameDescription.Equals(string.Empty) &&
                       !GridsizeMnDescription.Equals(string.Empty) &&
                       !GridMinMax.Equals(string.Empty);
            }
            if (GridType.Equals("SwanGridTypeRectilinear"))
            {
                return !GridTypeDescription.Equals(string.Empty) && !OriginDescription.Equals(string.Empty)
                                                                 && !GridangleDescription.Equals(string.Empty) &&
                                                                 !DeltaMnDescription.Equals(string.Empty)
                                                                 && !GridsizeMnDescription.Equals(string.Empty) &&
                                                                 !EquidistantGridDef.Equals(string.Empty);
            }
            return false;
        }

        private void ParseInputFile()
        {
            if (!File.Exists(SwanInputFilename))
                return;
            using (var sr = File.OpenText(SwanInputFilename))
            {
                string line;
                var lineNumber = 0;
                while ((line = sr.ReadLine()) != null)
                {
                    lineNumber++;

                    if (line.Trim().Equals(string.Empty))
                        continue;
                    // Reading stops at the first line starting with "ETA="; later lines, including
                    // any grid commands, are never examined.
                    if (line.Trim().StartsWith("ETA=", StringComparison.InvariantCultureIgnoreCase))
                        return; // no need to continue reading
                    // whenever a '&' is encountered, read the next line and join them together
                    if (line.EndsWith("&"))
                    {
                        var nextLine = sr.ReadLine();
                        if (nextLine != null)
                        {
                            var lineToAppend = nextLine;
                            line = line.Substring(0, line.Length - 1) + lineToAppend;
                        }
                    }
                    var splitStr = SplitStringOnSpace(line);
                    // Lines with fewer than two tokens cannot hold a command and are skipped.
                    if(splitStr.Length < 2)continue;
                    if (splitStr[0].StartsWith("CGRID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (splitStr[1].Trim().StartsWith("CURV", StringComparison.InvariantCultureIgnoreCase))
                            GetCurvilinearParams(splitStr, lineNumber);
                        else
                        {
                            // An explicit REG keyword, or at least eight tokens with no type
                            // keyword, is read as rectilinear (the latter with the type token
                            // assumed absent). Fewer tokens and no keyword is an error.
                            if (splitStr[1].Trim().StartsWith("REG", StringComparison.InvariantCultureIgnoreCase))
                                GetRectilinearParams(splitStr, lineNumber);
                            else if (splitStr.Length >= 8)
                                GetRectilinearParams(splitStr, lineNumber);
                            else
                                throw new BaselineException("Invalid Swan input file type. Not enough parameters or gridtype indication after command 'CGRID' not found (line " + lineNumber + ")");
                            // Rectilinear grids need nothing else, so reading ends here, whereas
                            // the curvilinear branch keeps reading to find the grid file command.
                            return;
                        }
                    }
                    if (splitStr[0].StartsWith("READ", StringComparison.InvariantCultureIgnoreCase) &&
                        splitStr[1].StartsWith("COOR", StringComparison.InvariantCultureIgnoreCase))
                        GetRgfParams(splitStr, lineNumber);
                }
            }
        }

        private static string[] SplitStringOnSpace(string str)
        {
            // Splits on spaces only, dropping empty entries, then replaces any token with exactly
            // one '=' by its value, so "XPC=10" becomes "10". Positions are kept, letting the
            // parsers index tokens whether or not keys were written.
            var splitStr = str.Trim().Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var ind = 0;
            foreach (var s in splitStr)
            {
                if (s.Split('=').Length == 2)
                    splitStr[ind] = s.Split('=')[1];
                ind++;
            }
            return splitStr;
        }

        private void GetRectilinearParams(System.Collections.Generic.IList<string> splitStr, int lineNumber)
        {
            if (splitStr == null) throw new ArgumentNullException("splitStr");
            // Expected layout is CGRID REG xpc ypc alpc xlenc ylenc mxc myc at indexes 2–8;
            // without the REG token every value moves one place left. For "CGRID 0 0 30 1000 500
            // 100 50", shift is -1, giving origin "0, 0", angle "30", delta "1000, 500" and size
            // "100, 50".
            var shift = 0;
            if (!splitStr[1].Trim().StartsWith("REG", StringComparison.InvariantCultureIgnoreCase))
                shift -= 1;
            if (splitStr.Count < 9 + shift)
                throw new BaselineException("Invalid definition for rectilinear grid: '" +
                                            string.Join(" ", (new System.Collections.Generic.List<string>(splitStr).ToArray())) +
                                            "' at line " + lineNumber + ". At least " + (9 + shift) +
                                            " parameters are expected, but only " + splitStr.Count + " are found.");
            GridTypeDescription = "Rectilinear";
            GridType = "SwanGridTypeRectilinear";

            GridsizeMnDescription = splitStr[7 + shift] + ", " + splitStr[8 + shift];
            OriginDescription = splitStr[2 + shift] + ", " + splitStr[3 + shift];
            GridangleDescription = splitStr[4 + shift];
            DeltaMnDescription = splitStr[5 + shift] + ", " + splitStr[6 + shift];
            // Rebuilds a normalized CGRID command with explicit keys from the same tokens.
            EquidistantGridDef = "CGRID XPC=" + splitStr[2 + shift] + " YPC=" + splitStr[3 + shift] +
                                 " ALPC=" + splitStr[4 + shift] + " XLENC=" + splitStr[5 + shift] +
                                 " YLENC=" + splitStr[6 + shift] + " MXC=" + splitStr[7 + shift] +
                                 " MYC=" + splitStr[8 + shift];
            // Filled so the field is non-empty, since a rectilinear grid refers to no grid file.
            GridFilenameDescription = "not relevant";
        }

        private void GetCurvilinearParams(System.Collections.Generic.IList<string> splitStr, int lineNumber)
        {
            if (splitStr == null) throw new ArgumentNullException("splitStr");
            if (splitStr.Count < 4)
                throw new BaselineException("Invalid definition for curvilinear grid: '" +
                                            string.Join(" ", (new System.Collections.Generic.List<string>(splitStr).ToArray())) + "' at line " +
                                            lineNumber + ". At least 4 parameters are expected, but only " +
                                            splitStr.Count + " are found.");
            GridTypeDescription = "Curvilinear";
            // Tokens 2 and 3 are read as the grid size; "CGRID CURVILINEAR 120 80" gives "120, 80"
            // and GridMinMax "1 1 120 80".
            GridType = "SwanGridTypeRGF";
            GridsizeMnDescription = splitStr[2] + ", " + splitStr[3];
            GridMinMax = "1 1 " + splitStr[2] + " " + splitStr[3];
        }

        private void GetRgfParams(System.Collections.Generic.IList<string> splitStr, int lineNumber)
        {
            if (splitStr == null) throw new ArgumentNullException("splitStr");
            if (splitStr.Count < 4)
                throw new BaselineException("Invalid definition for rgf file: '" + string.Join(" ",
                    (new System.Collections.Generic.List<string>(splitStr).ToArray())) + "' at line " + lineNumber + ". At least 4 parameters are expected, but only " + splitStr.Count + " are found.");
            var extraText = string.Empty;
            // Token 3 without single quotes is the grid file. It is used as written if it exists
            // there, otherwise resolved against the SWAN file's folder.
            var rgfFilename = File.Exists(splitStr[3].Trim('\'')) ? splitStr[3].Trim('\'') : Path.Combine(Path.GetDirectoryName(SwanInputFilename), splitStr[3].Trim('\''));
            // The extension is judged even when the file is missing; anything other than ".grd" is
            // reported as "rgf".
            GridTypeExtension = Path.GetExtension(rgfFilename).Equals(".grd", StringComparison.InvariantCultureIgnoreCase) ? "grd" : "rgf";

            // A missing file sets neither file name and is only flagged in the description. For an
            // existing .grd file, a sibling .rgf of the same name is recorded too when present.
            // Files with other extensions set neither name.
            if (!File.Exists(rgfFilename)) extraText = " (missing)";
            else if (Path.GetExtension(rgfFilename).Equals(".grd", StringComparison.InvariantCultureIgnoreCase))
            {
                GridFilenameGrd = rgfFilename;
                if (File.Exists(Path.ChangeExtension(rgfFilename, "rgf")))
                {
                    GridFilenameRgf = Path.ChangeExtension(rgfFilename, "rgf");
                }
            }
            else if (Path.GetExtension(rgfFilename).Equals(".rgf", StringComparison.InvariantCultureIgnoreCase))
            {
                GridFilenameRgf = rgfFilename;
            }

            // Keeps the name as written in the input file rather than the resolved path.
            GridFilenameDescription = splitStr[3].Trim('\'') + extraText;
        }
    }
}
