/*
 * Drives an external baswaq executable through a generated input file and batch file, then loads
 * its text output into file geodatabases and derives bed-height points from elevation data. A
 * constructor fixes the process type and the source, working and invoer folders. One of the
 * Create...InputFile methods must then set _inputFileFullName, because Execute names the batch
 * file after it and feeds the input file to the executable's standard input. SuccessfullyFinished
 * reads the resulting log, the Generate... methods turn the .gen output into feature classes, and
 * the interpolation methods fill a bodemhoogte field on grid points. DeleteGeneratedFiles removes
 * the files that fit the chosen process type.
 */
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.Raster;
using ArcGIS.Core.Geometry;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Exceptions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.Properties;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Baseline.Logic.Logic
{
    /// <summary>
    /// Each instance keeps one process type and one set of folders for its whole life. The fields
    /// that change after construction are _inputFileFullName, _batchFileFullName,
    /// WaquaOverlatenLijnenFeatclsName and the contents of _waquaOverlatenLijnenAttributes, so
    /// calls on the same instance influence each other.
    /// </summary>
    public class Baswaq
    {
        #region Constants

        // Input / output files
        private const string RoosAttributesFileName = "roos-id.asc";
        /// <summary>
        /// These files are read from _workingPath by GenerateRoosterFeatureClasses.
        /// DeleteGeneratedRoosterFiles removes them by the wildcard patterns roos*.gen and
        /// roos*.asc, which match all of them and the attribute file.
        /// </summary>
        private const string RoosBpPointsFileName = "roos-bp_p.gen";
        private const string RoosBpPolygonsFileName = "roos-bp_v.gen";
        private const string RoosMPolylinesFileName = "roos-m_l.gen";
        private const string RoosNPolylinesFileName = "roos-n_l.gen";
        private const string RoosUPolygonsFileName = "roos-u_v.gen";
        private const string RoosVPolygonsFileName = "roos-v_v.gen";
        private const string RoosWsPointsFileName = "roos-ws_p.gen";
        private const string RoosWsPolygonsFileName = "roos-ws_v.gen";

        // Featureclasses in baseline / invoer geodatabase
        private const string RoosBpPointsFeatclsName = "rooster_bp_punten";
        /// <summary>
        /// These are target feature classes in the rooster template geodatabase. Each .gen file
        /// fills one of them, except the m and n polyline files, which both go into
        /// rooster_mn_lijnen.
        /// </summary>
        private const string RoosBpPolygonsFeatclsName = "rooster_bp_vlakken";
        private const string RoosMnPolylinesFeatclsName = "rooster_mn_lijnen";
        private const string RoosUPolygonsFeatclsName = "rooster_u_vlakken";
        private const string RoosVPolygonsFeatclsName = "rooster_v_vlakken";
        public const string RoosWsPointsFeatclsName = "rooster_ws_punten";
        public const string RoosWsPolygonsFeatclsName = "rooster_ws_vlakken";
        private const string WaquaSchotjesHoogwatervrijLijnenFeatclsName = "schotjes_rekenrooster_lijnen";
        private const string WaquaBodemhoogtePuntenFeatclsName = "bodemhoogte_punten"; // waqua.gdb
        /// <summary>
        /// CopyZToFieldAndUpdateLargeNegativeSpotValues renames the Z field to this name, and its
        /// Python expression spells out !bodemhoogte! literally. Changing this value therefore also
        /// needs that expression changed.
        /// </summary>
        public const string WaquaBodemhoogteFieldName = "bodemhoogte";

        // Featureclasses in invoer geodatabase from aux.gen, onlyRoosmnl = false
        private const string WaquaRekenroosterBegrenzingVlakkenFeatclsName = "rekenroosterbegrenzing_vlakken";
        private const string WaquaSchotjesRekenroosterLijnenFeatclsName = "schotjes_rekenrooster_lijnen"; // dit is hetzelfde als WaquaSchotjesHoogwatervrijLijnenFeatclsName

        // File names in invoer directory (the model directory!?)
        private const string WaquaRekenroosterBegrenzingVlakkenFileName = "rrbbw_v";
        /// <summary>
        /// These names carry no extension. GenerateInputFeatureClasses appends ".gen" and looks for
        /// the files under _invoerPath.
        /// </summary>
        private const string WaquaSchotjesRekenroosterLijnenFileName = "srrbbw_l"; // dit is hetzelfde als WaquaSchotjesHoogwatervrijLijnenFileName
        public const string WaquaOverlatenLijnenFileName = "ovlbw_l";
        private const string WaquaSchotjesHoogwatervrijLijnenFileName = "shwvlbw_l"; // dit is hetzelfde als WaquaSchotjesRekenroosterLijnenFileName

        public const string TypeFieldName = "TYPE";
        public const string ValueFieldName = "WAARDE";
        /// <summary>
        /// ID is one of the fields filled from the attribute records on generated rooster features.
        /// It is also the zone field passed to the zonal statistics in
        /// InterpolateShapeBodemhoogteTerrainZonal.
        /// </summary>
        public const string IdFieldName = "ID";
        /// <summary>
        /// GenerateInputFeatureClasses inserts this field at the front of the overlaten attribute
        /// list before those lines are generated.
        /// </summary>
        public const string WaquaJoinFieldName = "baswaqid"; 
        public const string NCoordFieldName = "N_COORD";
        public const string MCoordFieldName = "M_COORD";

        /// <summary>
        /// CreateModelInputFile compares SwanData.GridType against these two strings to decide
        /// which grid lines go into the model input file.
        /// </summary>
        public const string SwanGridTypeRgf = "SwanGridTypeRGF";
        public const string SwanGridTypeRectilinear = "SwanGridTypeRectilinear";

        #endregion

        #region Variabelen

        /// <summary>
        /// Only the ConversionWaqua constructor creates a table. The ConvertRgf constructor sets it
        /// to null and the GrdToRgf one leaves it at its default. CreateModelInputFile and
        /// GenerateInputFeatureClasses enumerate it, so they need the ConversionWaqua constructor.
        /// </summary>
        private readonly CodeTable _codeTable;
        private readonly ProcessType _processType;
        private readonly Variant _variant;
        private readonly string _sourcePath; // load project: separate templates from working rgf file: root folder on server
        private readonly string _workingPath; // folder of to be converted rgf file
        /// <summary>
        /// Only the ConversionWaqua constructor sets this. WaquaGeodatabaseFileFullName and every
        /// .gen lookup in GenerateInputFeatureClasses are built from it.
        /// </summary>
        private readonly string _invoerPath;
        private readonly string _rgfFileFullName;
        /// <summary>
        /// Each Create...InputFile method overwrites this, so the last one called decides which
        /// file Execute feeds to the executable. DeleteInputFile skips the deletion while it is
        /// still null.
        /// </summary>
        private string _inputFileFullName;
        /// <summary>
        /// The batch file redirects the executable's standard output to this path.
        /// CreateRoosterUngenerateFilesSuccesfullyFinished then reads the file back. The GrdToRgf
        /// constructor uses a fixed name, while the other two constructors take the name from
        /// settings.
        /// </summary>
        private readonly string _baswaqLogFileFullName;
        /// <summary>
        /// This stays null until Execute calls CreateBatchFile, so DeleteBatchFile does nothing on
        /// an instance that never ran.
        /// </summary>
        private string _batchFileFullName;
        /// <summary>
        /// Only the ConversionWaqua constructor sets this. CreateModelInputFile loads it into
        /// SwanData and refuses to continue when it is invalid.
        /// </summary>
        private readonly string _swanFile;

        private ILog _log;

        /// <summary>
        /// The attribute file sits next to the .gen files in the working folder. It is read only
        /// when GenerateRoosterFeatureClasses is called with onlyRoosmnl false.
        /// </summary>
        private string RoosAttributeFileFullName => Path.Combine(_workingPath, RoosAttributesFileName);

        /// <summary>
        /// The rooster geodatabase lives under _sourcePath, not _workingPath.
        /// GenerateRoosterFeatureClasses empties it and copies a template into it on every call.
        /// </summary>
        public string RoosterGeodatabaseFileFullName => Path.Combine(_sourcePath, LocalSettings.Instance.BaswaqRgfTemplateGdb);

        /// <summary>
        /// This depends on _invoerPath, so it can be used only on an instance built with the
        /// ConversionWaqua constructor.
        /// </summary>
        public string WaquaGeodatabaseFileFullName => Path.Combine(_invoerPath, LocalSettings.Instance.BaswaqWaquaTemplateGdb);

        internal CodeTable CodeTable => _codeTable;

        /// <summary>
        /// This is not constant because GenerateInputFeatureClasses replaces it for groyne,
        /// embankment and flow_blocking. The new value stays on the instance for later calls,
        /// including calls with any other output name.
        /// </summary>
        private string WaquaOverlatenLijnenFeatclsName = "overlaten_lijnen";

        /// <summary>
        /// GenerateWaquaPolyline receives this list as the attribute names for the overlaten lines.
        /// The join field is inserted at index 0 behind a Contains check, so repeated
        /// GenerateInputFeatureClasses calls add it only once.
        /// </summary>
        private readonly List<string> _waquaOverlatenLijnenAttributes = new List<string>
        {
            // translation of Waqua script "aux2ovl.f"
            "kruinhoogte",
            "linkerhoogte",
            "rechterhoogte",
            "type",
            "taludhellinglinks",
            "taludhellingrechts",
            "kruinbreedte",
            "ruwheidscode",
            "cdone",
            "cdtwo"
        };

        /// <summary>
        /// The constructor sets this value. SuccessfullyFinished uses it to decide whether the log
        /// is checked, and DeleteGeneratedFiles uses it to decide which files are removed.
        /// </summary>
        private enum ProcessType
        {
            ConvertRgf,
            ConversionWaqua,
            GrdToRgf
        }

        #endregion

        /// <summary>
        /// Sets up the GRD-to-RGF conversion, with the source and working folders both set to the
        /// folder of the grid file. For example, C:\data\model.grd gives the working folder C:\data
        /// and the log C:\data\baswaq_grd_to_rgf.log. Path.GetDirectoryName returns null for a root
        /// path, and the full name is used in that case. The code table, invoer folder and SWAN
        /// file stay unset.
        /// </summary>
        public Baswaq(ILog log, Variant variant, string grdFileFullname)
        {
            _log = log;
            _processType = ProcessType.GrdToRgf;
            _variant = variant;
            _sourcePath = Path.GetDirectoryName(grdFileFullname) ?? grdFileFullname;
            _workingPath = Path.GetDirectoryName(grdFileFullname) ?? grdFileFullname;
            _rgfFileFullName = grdFileFullname;
            _baswaqLogFileFullName = Path.Combine(_workingPath, "baswaq_grd_to_rgf.log");
        }

        /// <summary>
        /// Sets up the RGF conversion that feeds GenerateRoosterFeatureClasses. The source and
        /// working folders are the same folder and no code table exists, so the Waqua and SWAN
        /// methods cannot be used on this instance.
        /// </summary>
        public Baswaq(ILog log, Variant variant, string workingPath, string rgfFileFullName)
        {
            _log = log;
            _codeTable = null;
            _processType = ProcessType.ConvertRgf;
            _variant = variant;
            _sourcePath = workingPath;
            _workingPath = workingPath;
            _rgfFileFullName = rgfFileFullName;
            _inputFileFullName = null;
            _baswaqLogFileFullName = Path.Combine(workingPath, LocalSettings.Instance.BaswaqLogFile);
            _batchFileFullName = null;
        }

        /// <summary>
        /// Sets up the full Waqua and SWAN conversion. Only this constructor provides separate
        /// source, working and invoer folders, a code table and a SWAN data file.
        /// </summary>
        public Baswaq(ILog log, Variant variant, string sourcePath, string workingPath, string invoerPath, string rgfFileFullName, string swanFile)
        {
            _log = log;
            _codeTable = new CodeTable();
            _processType = ProcessType.ConversionWaqua;
            _variant = variant;
            _sourcePath = sourcePath;
            _workingPath = workingPath;
            _invoerPath = invoerPath;
            _rgfFileFullName = rgfFileFullName;
            _swanFile = swanFile;
            _inputFileFullName = null;
            _baswaqLogFileFullName = Path.Combine(workingPath, LocalSettings.Instance.BaswaqLogFile);
            _batchFileFullName = null;
        }

        /// <summary>
        /// The grid file passed to the GRD constructor is kept in _rgfFileFullName. Its name is
        /// written as input, and the same name with the extension changed to rgf is written as
        /// output, so C:\data\model.grd converts to C:\data\model.rgf. The fixed input name makes
        /// Execute create baswaq_grd_to_rgf.bat.
        /// </summary>
        internal void CreateGrdToRgfInputfile(string gridMinMax)
        {
            _inputFileFullName = Path.Combine(_workingPath, "baswaq_grd_to_rgf.inv");
            // FileInfo.Create overwrites an existing file, so a leftover input file from an
            // earlier run is replaced rather than appended to.
            var fi1 = new FileInfo(_inputFileFullName);
            using (StreamWriter writer = new StreamWriter(fi1.Create()))
            {
                writer.WriteLine("1");
                writer.WriteLine("Convert GRD to RGF for Baseline Swan conversion");
                writer.WriteLine("2");
                writer.WriteLine("4");
                writer.WriteLine("11"); // input file
                writer.WriteLine(".");
                writer.WriteLine("21");
                writer.WriteLine(_rgfFileFullName);
                writer.WriteLine("23");
                writer.WriteLine(gridMinMax); // {WAARDE, MIN or MAX}
                writer.WriteLine("24");
                writer.WriteLine(Path.ChangeExtension(_rgfFileFullName, "rgf")); // output file
                writer.WriteLine("132");
                writer.WriteLine("1"); // execute
            }

            _log.Info($"Created baswaq input file {_inputFileFullName} for conversion of GRD to RGF");
        }

        /// <summary>
        /// The grid definition string is written unchanged as a single line. This method shares its
        /// input file name with CreateRgfInputFile, so whichever runs last wins.
        /// </summary>
        public void CreateRectilinearGridInputFile(string equidistantGridDef)
        {
            _inputFileFullName = Path.Combine(_workingPath, LocalSettings.Instance.BaswaqRgfInputFile);
            var fi1 = new FileInfo(_inputFileFullName);
            using (StreamWriter writer = new StreamWriter(fi1.Create()))
            {
                writer.WriteLine("26");
                writer.WriteLine(equidistantGridDef);
                writer.WriteLine("31");
            }

            _log.Info($"Created baswaq input file {_inputFileFullName} for conversion of rectilinear grid");
        }

        /// <summary>
        /// Writes a three-line input file naming the RGF file from the constructor. The file has no
        /// execute line, unlike the GRD and model input files.
        /// </summary>
        public void CreateRgfInputFile()
        {
            _inputFileFullName = Path.Combine(_workingPath, LocalSettings.Instance.BaswaqRgfInputFile);
            var fi1 = new FileInfo(_inputFileFullName);
            using (StreamWriter writer = new StreamWriter(fi1.Create()))
            {
                writer.WriteLine("21");
                writer.WriteLine(_rgfFileFullName);
                writer.WriteLine("31");
            }

            _log.Info($"Created baswaq input file {_inputFileFullName} for conversion to RGF");
        }

        /// <summary>
        /// The SWAN data is validated first, so an invalid file throws BaselineException before any
        /// input file is written. The grid lines come from the SWAN grid type: rectilinear uses its
        /// equidistant definition, RGF uses its own grid file name, and any other type falls back
        /// to the constructor's RGF file.
        /// </summary>
        public void CreateModelInputFile(string runId, string bodemhoogteType)
        {
            SwanData swanData = null;
            {
                swanData = new SwanData(_swanFile);
                if (!swanData.IsValid())
                {
                    throw new BaselineException($"Unexpected error, the SWAN input data file is invalid: {_swanFile}");
                }
            }
            _inputFileFullName = Path.Combine(_workingPath, LocalSettings.Instance.BaswaqWaquaInputFile);
            var fi1 = new FileInfo(_inputFileFullName);
            using (StreamWriter writer = new StreamWriter(fi1.Create()))
            {
                writer.WriteLine("1");
                writer.WriteLine(runId);
                writer.WriteLine("2");
                writer.WriteLine("4");
                writer.WriteLine("11");
                writer.WriteLine(_workingPath);
                if (swanData != null && swanData.GridType.Equals(SwanGridTypeRectilinear))
                {
                    writer.WriteLine("26");
                    writer.WriteLine(swanData.EquidistantGridDef);
                }
                else if (swanData != null && swanData.GridType.Equals(SwanGridTypeRgf))
                {
                    writer.WriteLine("21");
                    writer.WriteLine(swanData.GridFilenameRgf);
                }
                else
                {
                    writer.WriteLine("21");
                    writer.WriteLine(_rgfFileFullName);
                }

                // Each code table entry is written as a code line followed by its value line, in
                // the table's enumeration order. This throws when the instance has no code table.
                foreach (CodeEntry codeEntry in _codeTable)
                {
                    writer.WriteLine(codeEntry.Code);
                    writer.WriteLine(codeEntry.Value);
                }
                writer.WriteLine("132"); // execute
                // The final line is "1" only when bodemhoogteType matches the first DataProtocol
                // bodemhoogte type, ignoring case. Any other value, including null, gives "2",
                // because string.Compare with null never returns 0 against a non-null string.
                writer.WriteLine(
                    string.Compare(
                        bodemhoogteType,
                        DataProtocol.BodemhoogteTypes[0],
                        StringComparison.OrdinalIgnoreCase) == 0
                        ? "1"
                        : "2"); // Z wlak or waterslag
            }

            _log.Info($"Created baswaq input file {_inputFileFullName} for conversion to Swan");
        }

        /// <summary>
        /// Returns an empty string on success and a formatted message otherwise, so callers must
        /// test the string rather than catch exceptions. CreateBatchFile runs before the try block,
        /// so failures while writing the batch file still propagate as exceptions. WaitForExit
        /// blocks until the executable finishes.
        /// </summary>
        public string Execute()
        {
            CreateBatchFile();
            try
            {
                // On Windows, UseShellExecute lets the shell run the .bat file directly. The
                // working directory is the working folder, so relative output of the executable
                // lands next to the .gen files.
                Process process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo =
                    {
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        UseShellExecute = true,
                        FileName = _batchFileFullName,
                        WorkingDirectory = _workingPath
                    }
                };
                // Where no shell opens a .bat file (Unix), sh reads the batch file.
                if (!OperatingSystem.IsWindows())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.FileName = "sh";
                    process.StartInfo.Arguments = "\"" + _batchFileFullName + "\"";
                }

                try
                {
                    process.Start();
                    process.WaitForExit();
                    // A non-zero exit code yields the internal-error message pointing at the logs.
                    // The external-error message in the catch block is for failures to start or
                    // run the process at all.
                    if (process.ExitCode != 0)
                    {
                        return string.Format(Messages.InternalErrorProcess, "baswaq", "function logfile and baswaq.log");
                    }
                    process.Close();
                }
                finally
                {
                    // Dispose runs in the finally block, so the process handle is released on the
                    // early non-zero-exit return as well as on success.
                    process?.Dispose();
                }

                return string.Empty;
            }
            catch (Exception exception)
            {
                return string.Format(Messages.ExternalErrorProcess, "baswaq", _batchFileFullName, exception.Message);
            }
        }

        /// <summary>
        /// The batch file is named after the input file and written to the working folder, so
        /// baswaq_grd_to_rgf.inv gives baswaq_grd_to_rgf.bat. This requires a Create...InputFile
        /// call first.
        /// </summary>
        private void CreateBatchFile()
        {
            string batchFilename = Path.GetFileNameWithoutExtension(_inputFileFullName) + ".bat";
            _batchFileFullName = Path.Combine(_workingPath, batchFilename);
            var fi1 = new FileInfo(_batchFileFullName);
            using (StreamWriter writer = new StreamWriter(fi1.Create()))
            {
                writer.WriteLine("@echo off");
                // The executable reads the input file through standard input and writes standard
                // output to the log. Each path is quoted so that spaces survive, and the >
                // redirect replaces any previous log.
                writer.WriteLine(@"""{0}"" < ""{1}"" > ""{2}""", LocalSettings.Instance.BaswaqExecutablePath, _inputFileFullName, _baswaqLogFileFullName);
            }
        }

        /// <summary>
        /// Only the ConvertRgf process type inspects the log. GrdToRgf and ConversionWaqua always
        /// report false here.
        /// </summary>
        public bool SuccessfullyFinished()
        {
            bool retVal = false;
            if (_processType == ProcessType.ConvertRgf)
                retVal = CreateRoosterUngenerateFilesSuccesfullyFinished();
            return retVal;
        }

        /// <summary>
        /// The whole log is read but only its final line is kept. That line is split on spaces and
        /// the check succeeds only when both tokens schrijven and klaar occur in it, in any order
        /// and case. An empty log leaves lastLine empty and returns false.
        /// </summary>
        private bool CreateRoosterUngenerateFilesSuccesfullyFinished()
        {
            using (var reader = new StreamReader(_baswaqLogFileFullName, System.Text.Encoding.ASCII))
            {
                string line;
                var lastLine = "";
                while ((line = reader.ReadLine()) != null)
                    lastLine = line;
                var lines = lastLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var foundWrite = false; //schrijven
                var foundReady = false; //klaar
                for (int lineNumber = 0; lineNumber < lines.Length; lineNumber++)
                {
                    if (string.Compare(lines[lineNumber], "schrijven", StringComparison.OrdinalIgnoreCase) == 0)
                        foundWrite = true;
                    if (string.Compare(lines[lineNumber], "klaar", StringComparison.OrdinalIgnoreCase) == 0)
                        foundReady = true;
                }
                return (foundWrite && foundReady);
            }
        }

        private bool CreateBodemhoogte3DUngenerateFilesSuccesfullyFinished()
        {
            using (var reader = new StreamReader(_baswaqLogFileFullName, System.Text.Encoding.ASCII))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.IndexOf("aantal lijnen na koppelen", StringComparison.Ordinal) != -1)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// GrdToRgf and ConvertRgf remove their input, batch and log files, and ConvertRgf also
        /// removes its generated .gen and .asc files. ConversionWaqua keeps its log. File.Delete
        /// does not throw when a file is already missing.
        /// </summary>
        public void DeleteGeneratedFiles()
        {
            switch (_processType)
            {
                case ProcessType.GrdToRgf:
                    DeleteInputFile();
                    DeleteBatchFile();
                    DeleteLogFile();
                    break;

                case ProcessType.ConvertRgf:
                    DeleteGeneratedRoosterFiles();
                    DeleteInputFile();
                    DeleteBatchFile();
                    DeleteLogFile();
                    break;

                case ProcessType.ConversionWaqua:
                    DeleteInputFile();
                    DeleteBatchFile();
                    break;
            }
        }

        /// <summary>
        /// Every file in the working folder that matches roos*.gen or roos*.asc is deleted, not
        /// only the names in the constants, so unrelated files that match these patterns are
        /// removed as well.
        /// </summary>
        private void DeleteGeneratedRoosterFiles()
        {
            string[] genFiles = Directory.GetFiles(_workingPath, "roos*.gen");
            string[] ascFiles = Directory.GetFiles(_workingPath, "roos*.asc");

            for (int i = 0; i < genFiles.Length; i++)
                File.Delete(genFiles[i]);

            for (int i = 0; i < ascFiles.Length; i++)
                File.Delete(ascFiles[i]);
        }

        /// <summary>
        /// A null or empty name means Execute never ran, so there is nothing to delete.
        /// </summary>
        private void DeleteBatchFile()
        {
            if (string.IsNullOrEmpty(_batchFileFullName))
                return;
            File.Delete(_batchFileFullName);
        }

        /// <summary>
        /// A null or empty name means no input file was written on this instance.
        /// </summary>
        private void DeleteInputFile()
        {
            if (string.IsNullOrEmpty(_inputFileFullName))
                return;
            File.Delete(_inputFileFullName);
        }

        /// <summary>
        /// The log name is set in every constructor, so this check only guards against an empty
        /// setting value.
        /// </summary>
        private void DeleteLogFile()
        {
            if (string.IsNullOrEmpty(_baswaqLogFileFullName))
                return;
            File.Delete(_baswaqLogFileFullName);
        }

        /// <summary>
        /// The template geodatabase (sea or land) is rebuilt first, then filled from the .gen files
        /// in the working folder. With onlyRoosmnl true, the attribute file is not read and only
        /// the m and n polylines are generated. Otherwise the bp, u, v and ws point and polygon
        /// classes are also generated, all with the same attribute records. The clipping geometry
        /// is passed to every generator.
        /// </summary>
        public void GenerateRoosterFeatureClasses(bool onlyRoosmnl, 
            bool seaVariant, Geometry clippingGeometry)
        {
            // The old geodatabase contents are emptied before the template is copied, so datasets
            // from a previous run cannot survive into this one.
            IOHelper.DeleteDirectoryContents(RoosterGeodatabaseFileFullName);
            _log.Info($"Deleting rooster geodatabase {RoosterGeodatabaseFileFullName}");

            // process all files: copy baseline geodatabase
            if (seaVariant)
            {
                IOHelper.CopyDirectory(_log, LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Sea, BaswaqType.Rgf),
                    RoosterGeodatabaseFileFullName);
                _log.Info($"Template rooster SEA geodatabase copied to {RoosterGeodatabaseFileFullName}");
            }
            else
            {
                IOHelper.CopyDirectory(_log, LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Land, BaswaqType.Rgf),
                    RoosterGeodatabaseFileFullName);
                _log.Info($"Template rooster geodatabase copied to {RoosterGeodatabaseFileFullName}");
            }

            // The using declaration disposes the workspace at the end of the method. The feature
            // classes opened below are using-declared too and are disposed with it, in reverse
            // order.
            using var roosterWorkspace = GeodatabaseHelper.OpenDatabase(RoosterGeodatabaseFileFullName);

            // create featureclasses
            var generateFields = new List<string>{IdFieldName,
                MCoordFieldName, NCoordFieldName
            };

            Dictionary<int, string[]> records = null;
            if (!onlyRoosmnl)
            {
                // The attribute file is read into memory once, keyed by an integer, and the same
                // dictionary is shared by all point and polygon generators below.
                records = EsriGenerate.ReadRoosAttributesInMemory(_log, RoosAttributeFileFullName);
                _log.Info($"Rooster attributes file {RoosAttributeFileFullName} read into memory ({records.Count} lines)");

                using FeatureClass roosPointsAll = roosterWorkspace.OpenDataset<FeatureClass>(RoosBpPointsFeatclsName);
                string roosPointsFileFullName = Path.Combine(_workingPath, RoosBpPointsFileName);
                _log.Info("Generating rooster featureclass for file roos-bp_p.gen...");
                EsriGenerate.GenerateRoosPoint(_log, roosPointsFileFullName, roosPointsAll, records,
                    generateFields, clippingGeometry); 
                _log.Info($"Featureclass {RoosBpPointsFeatclsName} with attributes generated for file {RoosBpPointsFileName} in {roosterWorkspace.GetPath().LocalPath}");

                using FeatureClass roosPolygonsAll = roosterWorkspace.OpenDataset<FeatureClass>(RoosBpPolygonsFeatclsName);
                string roosPolygonsFileFullName = Path.Combine(_workingPath, RoosBpPolygonsFileName);
                _log.Info("Generating rooster featureclass for file roos-bp_v.gen...");
                EsriGenerate.GenerateRoosPolygon(_log, roosPolygonsFileFullName, roosPolygonsAll,
                    clippingGeometry, records, generateFields);
                _log.Info($"Featureclass {RoosBpPolygonsFeatclsName} with attributes generated for file {RoosBpPolygonsFileName} in {roosterWorkspace.GetPath().LocalPath}");
            }

            using FeatureClass roosMnAll = roosterWorkspace.OpenDataset<FeatureClass>(RoosMnPolylinesFeatclsName);
            string roosMFileFullName = Path.Combine(_workingPath, RoosMPolylinesFileName);
            string roosNFileFullName = Path.Combine(_workingPath, RoosNPolylinesFileName);
            _log.Info("Generating rooster featureclass for file roos-m_l.gen...");
            // Both the M and the N polyline files go into the same feature class and are told
            // apart by the "M" or "N" argument, so the N pass adds to what the M pass wrote.
            EsriGenerate.GenerateRoosPolyline(_log, roosMFileFullName, roosMnAll, "M", clippingGeometry);
            _log.Info($"Featureclass {RoosMnPolylinesFeatclsName} generated for file {RoosMPolylinesFileName} in {roosterWorkspace.GetPath().LocalPath}");
            _log.Info("Generating rooster featureclass for file roos-n_l.gen...");
            EsriGenerate.GenerateRoosPolyline(_log, roosNFileFullName, roosMnAll, "N", clippingGeometry);
            _log.Info($"Featureclass {RoosMnPolylinesFeatclsName} generated for file {RoosNPolylinesFileName} in {roosterWorkspace.GetPath().LocalPath}");

            if (!onlyRoosmnl)
            {
                using FeatureClass roosUAll = roosterWorkspace.OpenDataset<FeatureClass>(RoosUPolygonsFeatclsName);
                string roosUFileFullName = Path.Combine(_workingPath, RoosUPolygonsFileName);
                _log.Info("Generating rooster featureclass for file roos-u_v.gen...");
                EsriGenerate.GenerateRoosPolygon(_log, roosUFileFullName, roosUAll, clippingGeometry,
                    records, generateFields);
                _log.Info($"Featureclass {RoosUPolygonsFeatclsName} with attributes generated for file {RoosUPolygonsFileName} in {roosterWorkspace.GetPath().LocalPath}");

                using FeatureClass roosVAll = roosterWorkspace.OpenDataset<FeatureClass>(RoosVPolygonsFeatclsName);
                string roosVFileFullName = Path.Combine(_workingPath, RoosVPolygonsFileName);
                _log.Info("Generating rooster featureclass for file roos-v_v.gen...");
                EsriGenerate.GenerateRoosPolygon(_log, roosVFileFullName, roosVAll, clippingGeometry,
                    records, generateFields);
                _log.Info($"Featureclass {RoosVPolygonsFeatclsName} with attributes generated for file {RoosVPolygonsFileName} in {roosterWorkspace.GetPath().LocalPath}");

                using FeatureClass roosWsPointsAll = roosterWorkspace.OpenDataset<FeatureClass>(RoosWsPointsFeatclsName);
                string roosWsPointsFileFullName = Path.Combine(_workingPath, RoosWsPointsFileName);
                _log.Info("Generating rooster featureclass for file roos-ws_p.gen...");
                EsriGenerate.GenerateRoosPoint(_log, roosWsPointsFileFullName, roosWsPointsAll, records,
                    generateFields, clippingGeometry);
                _log.Info($"Featureclass {RoosWsPointsFeatclsName} with attributes generated for file {RoosWsPointsFileName} in {roosterWorkspace.GetPath().LocalPath}");

                using FeatureClass roosWsPolygonsAll = roosterWorkspace.OpenDataset<FeatureClass>(RoosWsPolygonsFeatclsName);
                string roosWsPolygonsFileFullName = Path.Combine(_workingPath, RoosWsPolygonsFileName);
                _log.Info("Generating rooster featureclass for file roos-ws_v.gen...");
                EsriGenerate.GenerateRoosPolygon(_log, roosWsPolygonsFileFullName, roosWsPolygonsAll,
                    clippingGeometry, records, generateFields);
                _log.Info($"Featureclass {RoosWsPolygonsFeatclsName} with attributes generated for file {RoosWsPolygonsFileName} in {roosterWorkspace.GetPath().LocalPath}");
            }
        }

        /// <summary>
        /// The invoer geodatabase is reused if it exists and copied from the template otherwise. It
        /// is then filled according to the codes in the code table, compared as strings ignoring
        /// case. A missing .gen file only logs a warning and leaves that feature class as it was.
        /// The caller owns the returned geodatabase and must dispose it.
        /// </summary>
        public Geodatabase GenerateInputFeatureClasses(string newNameBaswaqOutput, bool seaVariant, Geometry clippingGeometry)
        {
            Geodatabase invoerWorkspace = CreateAndOrOpenInvoerGdb(seaVariant);
            _log.Info($"GENERATE: Using {ModelType.Swan} input geodatabase stored at {invoerWorkspace.GetPath().LocalPath}");

            // generate waqua files
            if (!_waquaOverlatenLijnenAttributes.Contains(WaquaJoinFieldName))
                _waquaOverlatenLijnenAttributes.Insert(0, WaquaJoinFieldName);
            // The table is scanned entry by entry, so a code that appears twice is processed
            // twice.
            foreach (CodeEntry codeEntry in _codeTable)
            {
                // Under code 41, the rrbbw_v.gen polygons fill rekenroosterbegrenzing_vlakken.
                if (string.Compare(codeEntry.Code, "41", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (FeatureClass feaCls = invoerWorkspace
                        .OpenDataset<FeatureClass>(WaquaRekenroosterBegrenzingVlakkenFeatclsName))
                    {
                        string waquaRekenBegrenzingVlakkenFileFullName =
                            Path.Combine(_invoerPath, WaquaRekenroosterBegrenzingVlakkenFileName + ".gen");

                        if (File.Exists(waquaRekenBegrenzingVlakkenFileFullName))
                        {
                            EsriGenerate.GenerateWaquaPolygon(_log, waquaRekenBegrenzingVlakkenFileFullName, feaCls, clippingGeometry);

                            _log.Info($"GENERATE: {ModelType.Swan} feature class {WaquaRekenroosterBegrenzingVlakkenFeatclsName} generated from {WaquaRekenroosterBegrenzingVlakkenFileName} ({waquaRekenBegrenzingVlakkenFileFullName})");
                        }
                        else
                        {
                            _log.Warn($"GENERATE: Expected Waqua outputfile not found ({waquaRekenBegrenzingVlakkenFileFullName}). {WaquaRekenroosterBegrenzingVlakkenFeatclsName} has not been (re)created.");
                        }
                    }
                }
                // Also under code 41, the srrbbw_l.gen lines fill schotjes_rekenrooster_lijnen,
                // with no attribute file.
                if (string.Compare(codeEntry.Code, "41", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (FeatureClass feaCls = invoerWorkspace
                        .OpenDataset<FeatureClass>(WaquaSchotjesRekenroosterLijnenFeatclsName))
                    {
                        string waquaSchotjesRekenroosterFileFullName =
                            Path.Combine(_invoerPath, WaquaSchotjesRekenroosterLijnenFileName + ".gen");

                        if (File.Exists(waquaSchotjesRekenroosterFileFullName))
                        {
                            EsriGenerate.GenerateWaquaPolyline(_log, waquaSchotjesRekenroosterFileFullName, feaCls, clippingGeometry, attributesFileFullname: null);
                            _log.Info($"GENERATE: {ModelType.Swan} feature class {WaquaSchotjesRekenroosterLijnenFeatclsName} generated from {WaquaSchotjesRekenroosterLijnenFileName} ({waquaSchotjesRekenroosterFileFullName})");
                        }
                        else
                        {
                            _log.Warn($"GENERATE: Expected Waqua outputfile not found ({waquaSchotjesRekenroosterFileFullName}). {WaquaSchotjesRekenroosterLijnenFeatclsName} has not been (re)created.");
                        }
                    }
                }

                // Under code 101, the source file is the output name plus "_l" and the target
                // class comes from the switch. For example, groyne reads groyne_l.gen from the
                // invoer folder into kribben_lijnen. An unlisted name keeps the current target,
                // which starts as overlaten_lijnen.
                if (string.Compare(codeEntry.Code, "101", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string waquaObjectsFeatureclass = newNameBaswaqOutput + "_l";
                    switch (newNameBaswaqOutput)
                    {
                        case "groyne":
                            WaquaOverlatenLijnenFeatclsName = "kribben_lijnen";
                            break;
                        case "embankment":
                            WaquaOverlatenLijnenFeatclsName = "kades_lijnen";
                            break;
                        case "flow_blocking":
                            WaquaOverlatenLijnenFeatclsName = "hoogwatervrij_lijnen";
                            break;
                    }
                    using (FeatureClass feaCls = invoerWorkspace
                        .OpenDataset<FeatureClass>(WaquaOverlatenLijnenFeatclsName))
                    {
                        string heightFieldFileFullName = null;
                        // A height attribute file is passed only when some entry has code 103. It
                        // shares the base name of the .gen file, for example groyne_l.asc; without
                        // code 103, null is passed.
                        foreach (CodeEntry codeEntry2 in _codeTable)
                        {
                            if (string.Compare(codeEntry2.Code, "103", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                heightFieldFileFullName = Path.Combine(_invoerPath, waquaObjectsFeatureclass + ".asc");
                                break;
                            }
                        }
                        string waquaOverlatenLijnenFileFullName = Path.Combine(_invoerPath, waquaObjectsFeatureclass + ".gen");

                        if (File.Exists(waquaOverlatenLijnenFileFullName))
                        {
                            EsriGenerate.GenerateWaquaPolyline(_log, waquaOverlatenLijnenFileFullName, feaCls, clippingGeometry,
                                heightFieldFileFullName, _waquaOverlatenLijnenAttributes);
                            _log.Info($"GENERATE: {ModelType.Swan} feature class {WaquaOverlatenLijnenFeatclsName} generated from {waquaObjectsFeatureclass} ({waquaOverlatenLijnenFileFullName})");
                        }
                        else
                        {
                            _log.Warn($"GENERATE: Expected Waqua outputfile not found ({waquaOverlatenLijnenFileFullName}). {WaquaOverlatenLijnenFeatclsName} has not been (re)created.");
                        }
                    }
                }

                // Code 151 reads shwvlbw_l.gen into the same schotjes_rekenrooster_lijnen class
                // that code 41 fills.
                if (string.Compare(codeEntry.Code, "151", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (FeatureClass feaCls = invoerWorkspace
                        .OpenDataset<FeatureClass>(WaquaSchotjesRekenroosterLijnenFeatclsName))
                    {
                        string waquaSchotjesRekenroosterFileFullName =
                            Path.Combine(_invoerPath, WaquaSchotjesHoogwatervrijLijnenFileName + ".gen");

                        if (File.Exists(waquaSchotjesRekenroosterFileFullName))
                        {
                            EsriGenerate.GenerateWaquaPolyline(_log, waquaSchotjesRekenroosterFileFullName, feaCls, clippingGeometry, attributesFileFullname: null);
                            _log.Info($"GENERATE: {ModelType.Swan} feature class {WaquaSchotjesRekenroosterLijnenFeatclsName} generated from {WaquaSchotjesHoogwatervrijLijnenFileName} ({waquaSchotjesRekenroosterFileFullName})");
                        }
                        else
                        {
                            _log.Warn($"GENERATE: Expected Waqua outputfile not found ({waquaSchotjesRekenroosterFileFullName}). {WaquaSchotjesRekenroosterLijnenFeatclsName} has not been (re)created.");
                        }
                    }
                }
            }
            return invoerWorkspace;
        }

        /// <summary>
        /// The template is copied only when the geodatabase folder does not exist. An existing
        /// invoer geodatabase is opened with whatever it already contains.
        /// </summary>
        public Geodatabase CreateAndOrOpenInvoerGdb(bool seaVariant)
        {
            if (!IOHelper.DirectoryExists(WaquaGeodatabaseFileFullName))
            {
                if (seaVariant)
                {
                    IOHelper.CopyDirectory(_log, LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Sea, BaswaqType.Waqua),
                        WaquaGeodatabaseFileFullName);
                    _log.Info($"Template {ModelType.Swan} SEA geodatabase copied to {WaquaGeodatabaseFileFullName}");
                }
                else
                {
                    IOHelper.CopyDirectory(_log, LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Land, BaswaqType.Waqua),
                        WaquaGeodatabaseFileFullName);
                    _log.Info($"Template {ModelType.Swan} geodatabase copied to {WaquaGeodatabaseFileFullName}");
                }
            }

            return GeodatabaseHelper.OpenDatabase(WaquaGeodatabaseFileFullName);
        }

        /// <summary>
        /// Unlike CreateAndOrOpenInvoerGdb, this copies the sea or land template without checking
        /// for an existing geodatabase first. Both interpolation methods call it before writing
        /// bodemhoogte_punten.
        /// </summary>
        private Geodatabase CreateInvoerGdb(bool seaVariant)
        {
            if (seaVariant)
            {
                IOHelper.CopyDirectory(_log, LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Sea, BaswaqType.Waqua),
                    WaquaGeodatabaseFileFullName);
                _log.Info($"Template {ModelType.Swan} SEA geodatabase copied to {WaquaGeodatabaseFileFullName}");
            }
            else
            {
                IOHelper.CopyDirectory(_log, LocalSettings.Instance.GetBaswaqGeodatabasePath(SurfaceType.Land, BaswaqType.Waqua),
                    WaquaGeodatabaseFileFullName);
                _log.Info($"Template {ModelType.Swan} geodatabase copied to {WaquaGeodatabaseFileFullName}");
            }
            return GeodatabaseHelper.OpenDatabase(WaquaGeodatabaseFileFullName);
        }

        /// <summary>
        /// Intersects the rooster u polygons with the friction polygons; see IntersectRoosPolygons.
        /// </summary>
        public FeatureClass IntersectRoosUPolygons(Geodatabase baselineWorkspace, string shapeAreaFieldName, string shapeAreaPercentageFieldName)
        {
            return IntersectRoosPolygons(baselineWorkspace, RoosUPolygonsFeatclsName,
                shapeAreaFieldName, shapeAreaPercentageFieldName);
        }

        /// <summary>
        /// Intersects the rooster v polygons with the friction polygons; see IntersectRoosPolygons.
        /// </summary>
        public FeatureClass IntersectRoosVPolygons(Geodatabase baselineWorkspace, string shapeAreaFieldName, string shapeAreaPercentageFieldName)
        {
            return IntersectRoosPolygons(baselineWorkspace, RoosVPolygonsFeatclsName,
                shapeAreaFieldName, shapeAreaPercentageFieldName);
        }

        /// <summary>
        /// Computes, for each piece of a rooster cell cut by the friction polygons, its area
        /// relative to the whole cell. The cell area is first copied into a field named after the
        /// area field and the class, for example Shape_Area_rooster_u_vlakken. That field is
        /// carried into the intersection, and the ratio is computed there. A piece of area 25 in a
        /// cell of area 100 gets 0.25, a fraction rather than a value times 100.
        /// </summary>
        private FeatureClass IntersectRoosPolygons(Geodatabase baselineWorkspace, string roosPolygonsFeatureClassName,
            string shapeAreaFieldName, string shapeAreaPercentageFieldName)
        {
            string roosFeatureclassFullName = RoosterGeodatabaseFileFullName + @"\" + roosPolygonsFeatureClassName;
            string copyFieldName = shapeAreaFieldName + "_" + roosPolygonsFeatureClassName;
            GeoTools.AddField(_log, roosFeatureclassFullName, copyFieldName, FieldType.Double);
            _log.Info("Added field " + copyFieldName + " to feature class " + roosFeatureclassFullName);

            // The bracketed form names a field in the CalculateField expression. Here it copies
            // each cell's current area value into the copy field before the intersection splits
            // the cells.
            var expression = "[" + shapeAreaFieldName + "]";
            GeoTools.CalculateField(_log, roosFeatureclassFullName, copyFieldName, expression);
            _log.Info("Copied field values of field " + shapeAreaFieldName + " " +
                "to field " + copyFieldName + " for feature class " + roosFeatureclassFullName);

            string frictions = DataProtocol.RoughnessPolygons.DatasetName;
            string frictionsFullName = baselineWorkspace.GetPath().LocalPath + @"\" + frictions;
            string outputFeatureClassFullName = RoosterGeodatabaseFileFullName + @"\" + roosPolygonsFeatureClassName + "_intersection";
            GeoTools.Intersect(_log, new List<string> { frictionsFullName, roosFeatureclassFullName }, outputFeatureClassFullName);
            _log.Info("Carried out intersection for input feature classes " + frictionsFullName + " and " + roosFeatureclassFullName);
            _log.Info("Result is put in feature class " + outputFeatureClassFullName);

            // The copy field is removed from the rooster class once the intersection holds its own
            // copy, so the source class keeps its original fields.
            GeoTools.DeleteField(_log, roosFeatureclassFullName, copyFieldName);
            _log.Info("Deleted field " + copyFieldName + " from feature class " + roosFeatureclassFullName);

            GeoTools.AddField(_log, outputFeatureClassFullName, shapeAreaPercentageFieldName, FieldType.Double);
            _log.Info("Add field " + shapeAreaPercentageFieldName + " to feature class " + outputFeatureClassFullName);
            
            // The ratio divides the area field, which in the output belongs to each piece, by the
            // copied whole-cell area.
            expression = "[" + shapeAreaFieldName + "] / [" + copyFieldName + "]";
            GeoTools.CalculateField(_log, outputFeatureClassFullName, shapeAreaPercentageFieldName, expression);
            _log.Info("Calculated field " + shapeAreaPercentageFieldName + " for feature class " + outputFeatureClassFullName);

            _log.Info($"Field is a result of [{shapeAreaFieldName}] / [{copyFieldName}]");

            return FeatureClassHelper.OpenFromPath(outputFeatureClassFullName);
        }

        /// <summary>
        /// Samples elevation onto the grid points and returns the points with a bodemhoogte field.
        /// The sea variant samples the elevation_raster dataset in the baseline geodatabase, while
        /// land samples the terrain dataset. The point class comes from bodemhoogteType, and an
        /// unknown type throws. Missing datasets log an error and return null. The caller owns the
        /// returned feature class.
        /// </summary>
        internal async Task<FeatureClass> InterpolateShapeBodemhoogteTerrain(string baselineGdbFullPath,
            string bodemhoogteType, bool seaVariant, Geometry clippingGeometry,
            string terrainName = "elevation_model_terrain")
        {
            if (clippingGeometry != null)
            {
                _log.Debug("Clipping geometry will be used");
            }
            string rasterInputFileFullName;
            if (seaVariant)
            {
                rasterInputFileFullName = baselineGdbFullPath + @"\" + "elevation_raster";
            }
            else
            {
                rasterInputFileFullName = baselineGdbFullPath + @"\" +
                                          DataProtocol.Elevationmodel.TerrainFeatureDatasetname +
                                          @"\" + terrainName;
            }
            _log.Info("RoosterGeodatabase: " + RoosterGeodatabaseFileFullName);
            using var roosterWorkspace = GeodatabaseHelper.OpenDatabase(RoosterGeodatabaseFileFullName);
            FeatureClass roosPointsFeatureClass;
            // The first bodemhoogte type uses the bp points and the second uses the ws points,
            // matching the "1"/"2" choice written by CreateModelInputFile.
            if (string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[0], StringComparison.OrdinalIgnoreCase) == 0)
                roosPointsFeatureClass = roosterWorkspace?.OpenDataset<FeatureClass>(RoosBpPointsFeatclsName);
            else if (string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[1], StringComparison.OrdinalIgnoreCase) == 0)
            {
                roosPointsFeatureClass = roosterWorkspace?.OpenDataset<FeatureClass>(RoosWsPointsFeatclsName);
            }
            else
                throw new BaselineException(string.Format(Messages.ErrorUnknownBodemhoogteType, bodemhoogteType));
            if (roosPointsFeatureClass == null)
            {
                _log.Error("Failed to find rooster featureclass");
                return null;
            }
            // Only the full path is kept, and the class is disposed at once, because the
            // geoprocessing calls below take dataset paths.
            string roosPointsFileFullName = RoosterGeodatabaseFileFullName + @"\" + roosPointsFeatureClass.GetDefinition().GetName();
            roosPointsFeatureClass.Dispose();

            // The invoer geodatabase is copied from the template again before the interpolation
            // writes bodemhoogte_punten into it.
            using var invoerWorkspace = CreateInvoerGdb(seaVariant);
            if (invoerWorkspace == null)
            {
                _log.Error("Failed to find invoer workspace");
                return null;
            }
            string roosPointsInterpolatedPath = invoerWorkspace.GetPath().LocalPath + @"\" + WaquaBodemhoogtePuntenFeatclsName;
            _log.Debug("About to interpolate shape on: " + roosPointsFileFullName + " with: " + Path.GetFileName(rasterInputFileFullName));
            GeoProcessor.SurfaceInterpolateShape(_log, RoosterGeodatabaseFileFullName,
                roosPointsFileFullName, rasterInputFileFullName, roosPointsInterpolatedPath, 
                clippingGeometry);
            GeoTools.ExportFeatures(_log, roosPointsInterpolatedPath, "NON_SEA_SEA_SURFACE_INTP");
            _log.Info("Carried out interpolate shape for feature class: " + Path.GetFileName(roosPointsFileFullName) +
                ". Result: " + roosPointsInterpolatedPath);

            // The extra land pass runs only for the sea variant when the variant also contains a
            // raster named elevation_raster_land.
            if (seaVariant && GeodatabaseHelper.VariantContains<RasterDatasetDefinition>(_variant, "elevation_raster_land"))
            {
                string roosPointsInterpolatedLand = invoerWorkspace.GetPath().LocalPath + @"\" + WaquaBodemhoogtePuntenFeatclsName + "_land";
                string rasterInputFileFullName2 = baselineGdbFullPath + @"\" + "elevation_raster_land";
                _log.Debug("About to perform EXTRA interpolate shape on: " + roosPointsFileFullName +
                    " with: " + rasterInputFileFullName2);
                GeoProcessor.SurfaceInterpolateShape(_log, invoerWorkspace.GetPath().LocalPath,
                    roosPointsFileFullName, rasterInputFileFullName2, roosPointsInterpolatedLand,
                    clippingGeometry);
                _log.Info("Carried out EXTRA interpolate shape for feature class: " + Path.GetFileName(roosPointsFileFullName) +
                    ". Result: " + roosPointsInterpolatedLand);
                GeoTools.ExportFeatures(_log, roosPointsInterpolatedLand, "NON_SEA_LAND_RASTER_SURFACE_INTP");

                _log.Debug("About to INTELLIGENT copy points from: " + Path.GetFileName(roosPointsInterpolatedPath) +
                    " to: " + Path.GetFileName(roosPointsInterpolatedLand));
                _log.Debug($"(a point from: {Path.GetFileName(roosPointsInterpolatedPath)} won't be copied if a point from: {Path.GetFileName(roosPointsInterpolatedLand)} exists at the same coordinates)");
                // Points from the sea interpolation are appended to the land result, except where
                // a land point already sits at the same coordinates, so land heights win. If the
                // append fails, this is logged and null is returned.
                if (!await CursorProcessor.AppendSeperateFeaturesAsync(_log, roosPointsInterpolatedPath, roosPointsInterpolatedLand))
                {
                    _log.Error("Failed to append " + roosPointsInterpolatedPath + " to " + roosPointsInterpolatedLand);
                    return null;
                }
                else
                {
                    _log.Info("Appended features to " + roosPointsInterpolatedLand);
                }
                _log.Debug("About to delete: " + Path.GetFileName(roosPointsInterpolatedPath));
                // After the merge, the sea-only result is deleted and the merged land result takes
                // its name. That keeps bodemhoogte_punten as the single output that is opened
                // below.
                GeoTools.Delete(_log, roosPointsInterpolatedPath);
                _log.Debug("About to rename: " + Path.GetFileName(roosPointsInterpolatedLand) +
                    " to: " + Path.GetFileName(roosPointsInterpolatedPath));
                FeatureClassHelper.Rename(roosPointsInterpolatedLand, Path.GetFileName(roosPointsInterpolatedPath));
            }

            //bodemhoogte_punten is included in waqua.gdb
            FeatureClass roosPointsInterpolated = invoerWorkspace.OpenDataset<FeatureClass>(WaquaBodemhoogtePuntenFeatclsName);

            _log.Info("Now will add and fill the field: bodenhoogte on " + Path.GetFileName(roosPointsInterpolatedPath));
            // Z values become the bodemhoogte field, and anything below -9999 is raised to -9999.
            await CopyZToFieldAndUpdateLargeNegativeSpotValues(roosPointsInterpolated);

            return roosPointsInterpolated;
        }

        /// <summary>
        /// Works like InterpolateShapeBodemhoogteTerrain, except that the grid points are sampled
        /// from zonal statistics per rooster polygon, keyed by ID, rather than from the raw
        /// elevation. For land, the terrain is first converted to the raster
        /// elevation_raster_terrain, because zonal statistics need a raster. Zonal outputs are
        /// written into the baseline geodatabase.
        /// </summary>
        internal async Task<FeatureClass> InterpolateShapeBodemhoogteTerrainZonal(string baselineGdbFullPath,
            string bodemhoogteType, bool seaVariant, Geometry clippingGeometry,
            string terrainName = "elevation_model_terrain")
        {
            if (clippingGeometry != null)
            {
                _log.Debug("Clipping geometry will be used");
            }
            string rasterInputFileFullName;
            if (seaVariant)
            {
                rasterInputFileFullName = baselineGdbFullPath + @"\" + "elevation_raster";
            }
            else
            {
                string rasterInputFileFullNameWalk = baselineGdbFullPath + @"\" +
                                          DataProtocol.Elevationmodel.TerrainFeatureDatasetname +
                                          @"\" + terrainName;
                //terrain kan niet worden gebruikt met zonal dus we moeten eerst een raster maken van het terrain bestand
                rasterInputFileFullName = baselineGdbFullPath + @"\" + "elevation_raster_terrain";
                _log.Debug("Converting terrain to Raster, input: " + rasterInputFileFullNameWalk);
                GeoTools.TerrainToRaster(_log, rasterInputFileFullNameWalk, rasterInputFileFullName);
                _log.Debug("Results TerrainToRaster: " + rasterInputFileFullName);
            }
            string rasterInputFileFullNameLand = baselineGdbFullPath + @"\" + "elevation_raster_land";

            _log.Info("RoosterGeodatabase: " + RoosterGeodatabaseFileFullName);
            string freqFeatureClassName;
            string polyFeatureClassName;

            // Each point class is paired with its own polygon class. The polygons define the
            // zones, and the points later read the zonal result at their location.
            if (string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[0], StringComparison.OrdinalIgnoreCase) == 0)
            {
                freqFeatureClassName = RoosBpPointsFeatclsName;
                polyFeatureClassName = RoosBpPolygonsFeatclsName;
            }
            else if (string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[1], StringComparison.OrdinalIgnoreCase) == 0)
            {
                freqFeatureClassName = RoosWsPointsFeatclsName;
                polyFeatureClassName = RoosWsPolygonsFeatclsName;
            }
            else
                throw new BaselineException(string.Format(Messages.ErrorUnknownBodemhoogteType, bodemhoogteType));

            string roosPointsFeatureClassFullName = Path.Join(RoosterGeodatabaseFileFullName, freqFeatureClassName);
            string roosPolygonFeatureClassFullName = Path.Join(RoosterGeodatabaseFileFullName, polyFeatureClassName);

            using var invoerWorkspace = CreateInvoerGdb(seaVariant);
            string invoerWorkspaceFullName;
            // When the invoer geodatabase cannot be created, this logs an error and returns null,
            // so the zonal and interpolation steps are never run.
            if (invoerWorkspace == null)
            {
                invoerWorkspaceFullName = String.Empty;
                _log.Error("Failed to create invoer geodatabase, using default workspace to store invoer datasets");
                return null;
            }
            invoerWorkspaceFullName = invoerWorkspace.GetPath().LocalPath;
            string roosPointsInterpolatedPath = Path.Join(invoerWorkspaceFullName, WaquaBodemhoogtePuntenFeatclsName);

            string zonalOutputFile = Path.Join(baselineGdbFullPath, "elevation_raster_zonal");
            _log.Debug("Performing zonal statistics on: " + roosPolygonFeatureClassFullName + " with: " + rasterInputFileFullName);
            GeoProcessor.CopyZonalStatistics(_log, roosPolygonFeatureClassFullName, IdFieldName, rasterInputFileFullName, zonalOutputFile);
            _log.Debug("Results zonal statistics: " + zonalOutputFile);

            if (seaVariant && 
                GeodatabaseHelper.VariantContains<RasterDatasetDefinition>(_variant, "elevation_raster_land"))
            {
                string zonalOutputFileLand = Path.Join(baselineGdbFullPath, "elevation_raster_zonal_land");
                _log.Debug("Performing LAND zonal statistics on: " + roosPolygonFeatureClassFullName +
                           " with: " + rasterInputFileFullNameLand);
                GeoProcessor.CopyZonalStatistics(_log, roosPolygonFeatureClassFullName, IdFieldName, rasterInputFileFullNameLand, zonalOutputFileLand);
                _log.Debug("Results zonal statistics: " + zonalOutputFileLand);
                // From here on, the land raster path refers to the zonal land output, so the extra
                // pass samples zonal values just like the main pass.
                rasterInputFileFullNameLand = zonalOutputFileLand;
            }
            // The main pass now samples the zonal raster instead of the elevation source chosen
            // above.
            rasterInputFileFullName = zonalOutputFile;

            _log.Debug("About to interpolate shape on: " + roosPointsFeatureClassFullName + 
                " with: " + rasterInputFileFullName);
            GeoProcessor.SurfaceInterpolateShape(_log, RoosterGeodatabaseFileFullName, roosPointsFeatureClassFullName, 
                rasterInputFileFullName, roosPointsInterpolatedPath, clippingGeometry);
            _log.Info("Carried out interpolate shape for feature class: " + Path.GetFileName(roosPointsFeatureClassFullName) +
                ". Result: " + roosPointsInterpolatedPath);
            if (seaVariant &&
                GeodatabaseHelper.VariantContains<RasterDatasetDefinition>(_variant, "elevation_raster_land"))
            {
                // The land result goes into a sibling class named bodemhoogte_punten_land in the
                // same invoer geodatabase before the merge.
                var roosPointsInterpolatedLand = roosPointsInterpolatedPath + "_land";
                _log.Debug("About to perform EXTRA interpolate shape on: " + roosPointsFeatureClassFullName +
                    " with: " + rasterInputFileFullNameLand);
                GeoProcessor.SurfaceInterpolateShape(_log, RoosterGeodatabaseFileFullName, 
                    roosPointsFeatureClassFullName, rasterInputFileFullNameLand, roosPointsInterpolatedLand, clippingGeometry);
                _log.Info("Carried out EXTRA interpolate shape for feature class: " + Path.GetFileName(roosPointsFeatureClassFullName) +
                    ". Result: " + roosPointsInterpolatedLand);

                _log.Debug("About to INTELLIGENT copy points from: " + Path.GetFileName(roosPointsInterpolatedPath) +
                           " to: " + Path.GetFileName(roosPointsInterpolatedLand));
                _log.Debug($"(a point from: {Path.GetFileName(roosPointsInterpolatedPath)} won't be copied if a point from: {Path.GetFileName(roosPointsInterpolatedLand)} exists at the same coordinates)");
                // Same merge as in the non-zonal path. Land points take precedence, and a failed
                // append returns null.
                if (!await CursorProcessor.AppendSeperateFeaturesAsync(_log, roosPointsInterpolatedPath, roosPointsInterpolatedLand))
                {
                    _log.Error("Failed to append " + roosPointsInterpolatedPath + " to " + roosPointsInterpolatedLand);
                    return null;
                }
                else
                {
                    _log.Info($"Appended features to {roosPointsInterpolatedLand}");
                }
                _log.Debug("About to delete: " + Path.GetFileName(roosPointsInterpolatedPath));
                GeoTools.Delete(_log, roosPointsInterpolatedPath);
                _log.Debug("About to rename: " + Path.GetFileName(roosPointsInterpolatedLand) +
                    " to: " + Path.GetFileName(roosPointsInterpolatedPath));
                // The merged land class takes the name bodemhoogte_punten, so the class opened
                // below holds the merged points.
                FeatureClassHelper.Rename(roosPointsInterpolatedLand, Path.GetFileName(roosPointsInterpolatedPath));
            }

            //Note the column bodemhoogte is included in waqua.gdb
            FeatureClass roosPointsInterpolated = invoerWorkspace.OpenDataset<FeatureClass>(WaquaBodemhoogtePuntenFeatclsName);

            _log.Info("Now will add and fill the field: bodenhoogte on " + Path.GetFileName(roosPointsInterpolatedPath));
            await CopyZToFieldAndUpdateLargeNegativeSpotValues(roosPointsInterpolated);
            
            return roosPointsInterpolated;
        }

        /// <summary>
        /// Adds a Z field with each point's height. Only if that step does not report failure is Z
        /// renamed to bodemhoogte and clamped with a Python expression. For example, -32768 becomes
        /// -9999 while -5000 is kept. When adding Z fails, the class is left without a bodemhoogte
        /// field and no error is raised. The method awaits nothing, so it finishes synchronously.
        /// </summary>
        private async Task CopyZToFieldAndUpdateLargeNegativeSpotValues(FeatureClass featureClass)
        {
            if (!GeoTools.AddZInformation(_log, featureClass.GetPath().LocalPath, "Z").IsFailed)
            {
                GeoTools.RenameField(_log, featureClass.GetPath().LocalPath, "Z",
                    WaquaBodemhoogteFieldName);
                GeoTools.CalculateField(_log, featureClass.GetPath().LocalPath,
                    WaquaBodemhoogteFieldName, "setMin(!bodemhoogte!)", "PYTHON", 
                    "def setMin(value):\r\n    if value < -9999:\r\n        return -9999\r\n    else:\r\n        return value");
            }
        }
    }
}
