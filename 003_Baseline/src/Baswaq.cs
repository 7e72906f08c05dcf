/*
 * Drives an external baswaq executable and loads what it produces into ArcGIS geodatabases. Each
 * constructor fixes one of three process types. The caller then writes an input file with one of
 * the Create*InputFile methods and runs Execute, which writes a batch file that pipes that input
 * file into the executable and captures its output in a log; SuccessfullyFinished then checks the
 * outcome. The ungenerate (.gen) and attribute (.asc) files left behind are turned into feature
 * classes by GenerateRoosterFeatureClasses and GenerateInputFeatureClasses, or combined with
 * elevation and roughness data by the intersect and interpolate methods. The input and batch file
 * paths are shared state set along this path and read again by DeleteGeneratedFiles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Baseline.Localization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Baseline
{
	public partial class Baswaq
	{
		#region	Constants

		/// <summary>
		/// Names of the files the executable writes into the working path. Each .gen file is read
		/// by GenerateRoosterFeatureClasses, and the attribute file is read first so its rows can
		/// be joined to the bp, u, v and ws shapes. DeleteGeneratedRoosterFiles removes them by the
		/// wildcards roos*.gen and roos*.asc, so any other file matching those patterns goes too.
		/// </summary>
		private const string RoosAttributesFileName = "roos-id.asc";
		private const string RoosBpPointsFileName = "roos-bp_p.gen";
		private const string RoosBpPolygonsFileName = "roos-bp_v.gen";
		private const string RoosMPolylinesFileName = "roos-m_l.gen";
		private const string RoosNPolylinesFileName = "roos-n_l.gen";
		private const string RoosUPolygonsFileName = "roos-u_v.gen";
		private const string RoosVPolygonsFileName = "roos-v_v.gen";
		private const string RoosWsPointsFileName = "roos-ws_p.gen";
		private const string RoosWsPolygonsFileName = "roos-ws_v.gen";
		/// <summary>
		/// Feature classes in the rooster geodatabase that the files above are loaded into; the m
		/// and n polyline files both go into the single mn class, and the two ws names are public.
		/// </summary>
		private const string RoosBpPointsFeatclsName = "rooster_bp_punten";
		private const string RoosBpPolygonsFeatclsName = "rooster_bp_vlakken";
		private const string RoosMnPolylinesFeatclsName = "rooster_mn_lijnen";
		private const string RoosUPolygonsFeatclsName = "rooster_u_vlakken";
		private const string RoosVPolygonsFeatclsName = "rooster_v_vlakken";
		public const string RoosWsPointsFeatclsName = "rooster_ws_punten";
		public const string RoosWsPolygonsFeatclsName = "rooster_ws_vlakken";
		/// <summary>
		/// Feature classes in the input geodatabase, filled by GenerateInputFeatureClasses and by
		/// the interpolate methods.
		/// </summary>
		private const string WaquaOverlatenLijnenFeatclsName = "overlaten_lijnen";
		private const string WaquaSchotjesHoogwatervrijLijnenFeatclsName = "schotjes_hoogwatervrij_lijnen";
		private const string WaquaBodemhoogtePuntenFeatclsName = "bodemhoogte_punten";
		public const string WaquaBodemhoogteFieldName = "bodemhoogte";
		private const string WaquaRekenroosterBegrenzingVlakkenFeatclsName = "rekenroosterbegrenzing_vlakken";
		private const string WaquaSchotjesRekenroosterLijnenFeatclsName = "schotjes_rekenrooster_lijnen";
		/// <summary>
		/// Base names without extension; GenerateInputFeatureClasses appends .gen for shapes and
		/// .asc for the overlaten attributes and looks for them under _invoerPath.
		/// </summary>
		private const string WaquaRekenroosterBegrenzingVlakkenFileName = "rrbbw_v";
		private const string WaquaSchotjesRekenroosterLijnenFileName = "srrbbw_l";
		private const string WaquaOverlatenLijnenFileName = "ovlbw_l";
		private const string WaquaSchotjesHoogwatervrijLijnenFileName = "shwvlbw_l";

		/// <summary>
		/// Field names shared with other code. ID is the zone field for the zonal statistics step
		/// and, with the M and N coordinate fields, forms the field list passed to the rooster
		/// point and polygon loaders.
		/// </summary>
		public const string TypeFieldName = "TYPE";
		public const string ValueFieldName = "WAARDE";
		public const string IdFieldName = "ID";
		public const string WaquaJoinFieldName = "baswaqid";

		public const string NCoordFieldName = "N_COORD";
		public const string MCoordFieldName = "M_COORD";

		/// <summary>
		/// Grid type values compared case-sensitively, via Equals, with SwanData.GridType to choose
		/// which grid lines CreateModelInputFile writes.
		/// </summary>
		public const string SwanGridTypeRgf = "SwanGridTypeRGF";
		public const string SwanGridTypeRectilinear = "SwanGridTypeRectilinear";
		#endregion

		/// <summary>
		/// Set once by the constructor used; decides what SuccessfullyFinished checks and which
		/// files DeleteGeneratedFiles removes.
		/// </summary>
		private enum ProcessType
		{
			ConvertRgf,
			ConversionWaqua,
			GrdToRgf
		}

		#region Fields

		// File names
		private readonly CodeTable _codeTable;
		/// <summary>
		/// Attribute names for the overlaten lines, in the order passed to
		/// EsriGenerate.GenerateWaquaPolyline; GenerateInputFeatureClasses inserts the join field
		/// at the front before use.
		/// </summary>
		private readonly List<string> _waquaOverlatenLijnenAttributes = new List<string> { "kruinhoogte", "linkerhoogte", "rechterhoogte", "type", "taludhellinglinks", "taludhellingrechts", "kruinbreedte", "ruwheidscode", "cdone", "cdtwo" };

		private readonly ProcessType _processType;
		private readonly BaselineSystem _baseline;
		private readonly Settings _settings;
		private readonly string _activeVariant;
		private readonly string _sourcePath;
		private readonly string _workingPath;
		private readonly string _invoerPath;
		private readonly string _rgfFileFullName;
		/// <summary>
		/// Filled by the Create*InputFile methods and, for the batch file, by CreateBatchFile; the
		/// delete helpers skip these while they are still empty.
		/// </summary>
		private string _inputFileFullName;
		private readonly string _baswaqLogFileFullName;
		private string _batchFileFullName;
		private readonly string _swanFile;

		#region properties
		/// <summary>
		/// The attribute file is read from the working path, where the executable writes its
		/// output.
		/// </summary>
		private string RoosAttributeFileFullName { get { return Path.Combine(_workingPath, RoosAttributesFileName); } }

		/// <summary>
		/// Lives under _sourcePath, which equals the working path for the two shorter constructors.
		/// </summary>
		public string RoosterGeodatabaseFileFullName { get { return Path.Combine(_sourcePath, _settings.BaswaqRgfTemplateGdb); } }

		/// <summary>
		/// Lives under _invoerPath, which only the seven-argument constructor sets, so this path
		/// and everything built on it need that constructor.
		/// </summary>
		public string WaquaGeodatabaseFileFullName { get { return Path.Combine(_invoerPath, _settings.BaswaqWaquaTemplateGdb); } }

		internal CodeTable CodeTable { get { return _codeTable; } }
		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Sets up a GRD to RGF conversion: source and working path are both the GRD file's folder,
		/// and the log has a fixed name there. The code table, input path and SWAN file stay null,
		/// so CreateModelInputFile and GenerateInputFeatureClasses do not fit this mode.
		/// </summary>
		public Baswaq(string activeVariant, BaselineSystem baselineSystem, string grdFileFullname)
		{
			_processType = ProcessType.GrdToRgf;
			_baseline = baselineSystem;
			_settings = baselineSystem.Settings;
			_activeVariant = activeVariant;
			_sourcePath = Path.GetDirectoryName(grdFileFullname);
			_workingPath = Path.GetDirectoryName(grdFileFullname);
			_rgfFileFullName = grdFileFullname;
			_baswaqLogFileFullName = Path.Combine(_workingPath, "baswaq_grd_to_rgf.log");
		}

		/// <summary>
		/// Sets up an RGF conversion whose ungenerate files feed GenerateRoosterFeatureClasses;
		/// source and working path are the same folder and the log name comes from the settings.
		/// </summary>
		public Baswaq(BaselineSystem baselineSystem, string activeVariant, string workingPath, string rgfFileFullName)
		{
			_codeTable = null; //Not used in this scenario anyway
			_processType = ProcessType.ConvertRgf;
			_baseline = baselineSystem;
			_settings = baselineSystem.Settings;
			_activeVariant = activeVariant;
			_sourcePath = workingPath;
			_workingPath = workingPath;

			_rgfFileFullName = rgfFileFullName;
			_inputFileFullName = null;
			_baswaqLogFileFullName = Path.Combine(workingPath, _settings.BaswaqLogFile);
			_batchFileFullName = null;
		}

		/// <summary>
		/// Sets up a model conversion with a new code table and a separate input path where the
		/// input geodatabase and its .gen files live. swanFile may be null; CreateModelInputFile
		/// and IntersectRoosPolygons branch on that.
		/// </summary>
		public Baswaq(BaselineSystem baselineSystem, string activeVariant, string sourcePath, string workingPath, string invoerPath, string rgfFileFullName, string swanFile)
		{
			_codeTable = new CodeTable();
			_processType = ProcessType.ConversionWaqua;
			_baseline = baselineSystem;
			_settings = baselineSystem.Settings;
			_activeVariant = activeVariant;
			_sourcePath = sourcePath;
			_workingPath = workingPath;
			_invoerPath = invoerPath;
			_rgfFileFullName = rgfFileFullName;
			_swanFile = swanFile;
			_inputFileFullName = null;
			_baswaqLogFileFullName = Path.Combine(workingPath, _settings.BaswaqLogFile);
			_batchFileFullName = null;
		}
		#endregion

		#region Dataset creators

		/// <summary>
		/// Writes the GRD input file as alternating code and value lines, then keeps its path for
		/// CreateBatchFile. The workspace is given as '.', which resolves to _workingPath because
		/// Execute starts the batch file with that working directory.
		/// </summary>
		internal void CreateGrdToRgfInputfile(string gridMinMax)
		{
			_inputFileFullName = Path.Combine(_workingPath, "baswaq_grd_to_rgf.inv");
			FileInfo bestand = new FileInfo(_inputFileFullName);
			using (StreamWriter tekst = new StreamWriter(bestand.Create()))
			{
				tekst.WriteLine("1");
				tekst.WriteLine("Convert GRD to RGF for Baseline Swan conversion");
				tekst.WriteLine("2");
				tekst.WriteLine("4");
				tekst.WriteLine("11"); //workspace path
				tekst.WriteLine(".");
				tekst.WriteLine("21"); //rgf input file
				// Code 21 here carries the GRD path itself, which the constructor stored in the
				// RGF field.
				tekst.WriteLine(_rgfFileFullName);
				tekst.WriteLine("23");
				tekst.WriteLine(gridMinMax);
				tekst.WriteLine("24");
				// The output path is the input path with its extension swapped, so grid.grd gives
				// grid.rgf in the same folder.
				tekst.WriteLine(Path.ChangeExtension(_rgfFileFullName, "rgf"));
				tekst.WriteLine("132");
				tekst.WriteLine("1");
			}
			_baseline.Log.Info(EnumLogType.ArcGis, @"Created baswaq input file " + _inputFileFullName + @" for conversion of GRD to RGF");
		}

		/// <summary>
		/// Writes three lines: code 26, the grid definition passed in, then 31. It uses the same
		/// settings file name as CreateRgfInputFile, so whichever of the two runs last owns the
		/// file.
		/// </summary>
		public void CreateRectilinearGridInputFile(string equidistantGridDef)
		{
			_inputFileFullName = Path.Combine(_workingPath, _settings.BaswaqRgfInputFile);

			FileInfo bestand = new FileInfo(_inputFileFullName);
			using (StreamWriter tekst = new StreamWriter(bestand.Create()))
			{
				tekst.WriteLine("26");
				tekst.WriteLine(equidistantGridDef);
				tekst.WriteLine("31");
			}
			_baseline.Log.Info(EnumLogType.ArcGis, @"Created baswaq input file " + _inputFileFullName + @" for conversion of rectilinear grid");
		}

		/// <summary>
		/// Writes code 21 with the RGF path, then 31; this input drives the ConvertRgf run whose
		/// log SuccessfullyFinished checks.
		/// </summary>
		public void CreateRgfInputFile()
		{
			_inputFileFullName = Path.Combine(_workingPath, _settings.BaswaqRgfInputFile);
			FileInfo bestand = new FileInfo(_inputFileFullName);
			using (StreamWriter tekst = new StreamWriter(bestand.Create()))
			{
				tekst.WriteLine("21");
				tekst.WriteLine(_rgfFileFullName);
				tekst.WriteLine("31");
			}
			_baseline.Log.Info(EnumLogType.ArcGis, @"Created baswaq input file " + _inputFileFullName + @" for conversion to RGF");
		}

		/// <summary>
		/// Builds the model conversion input: a header with the run id, the workspace, one grid
		/// definition, every code table entry, and a closing bodemhoogte choice. It needs the
		/// seven-argument constructor, because it enumerates _codeTable.
		/// </summary>
		public void CreateModelInputFile(string runId, string bodemhoogteType)
		{
			SwanData grid = null;
			// A WAQUA or Delft3D conversion has no SWAN file: its grid is the RGF file (code 21 below).
			if (null != _swanFile)
			{
				grid = new SwanData(_swanFile);
				// Validation runs before the input file is created, so an invalid SWAN file throws
				// and leaves any earlier input file as it was.
				if (!grid.IsValid())
				{
					throw new BaselineException("Unexpected error, the SWAN input data file is invalid: " + _swanFile);
				}
			}

			// Uses the settings' WAQUA input file name, separate from the one the RGF methods
			// write.
			_inputFileFullName = Path.Combine(_workingPath, _settings.BaswaqWaquaInputFile);
			FileInfo bestand = new FileInfo(_inputFileFullName);
			using (StreamWriter tekst = new StreamWriter(bestand.Create()))
			{

				// Waqua specific 
				tekst.WriteLine("1");
				tekst.WriteLine(runId);

				tekst.WriteLine("2");
				tekst.WriteLine("4");

				// Common
				tekst.WriteLine("11"); //workspace path
				// Here the full working path is written, unlike the '.' used for the GRD
				// conversion.
				tekst.WriteLine(_workingPath);

				//Dependent on grid type
				if (null != grid && grid.GridType.Equals(SwanGridTypeRectilinear))
				{
					// Grid choice: a rectilinear SWAN grid writes its definition under 26; an RGF
					// SWAN grid writes the SWAN file's RGF name under 21. With no SWAN file, or a
					// grid type matching neither constant, the RGF path given to the constructor
					// is written under 21.
					tekst.WriteLine("26"); //rectilinear grid definition
					tekst.WriteLine(grid.EquidistantGridDef);
				}
				else if (null != grid && grid.GridType.Equals(SwanGridTypeRgf))
				{
					tekst.WriteLine("21"); //rgf input file
					tekst.WriteLine(grid.GridFilenameRgf);
				}
				else
				{
					tekst.WriteLine("21"); //rgf input file
					tekst.WriteLine(_rgfFileFullName);
				}

				//Lees de boxparameters
				foreach (CodeEntry entry in _codeTable)
				{
					// Each entry becomes two lines, code then value, in the table's enumeration
					// order; GenerateInputFeatureClasses later reads the same table to know which
					// output files to expect.
					tekst.WriteLine(entry.Code);
					tekst.WriteLine(entry.Value);
				}

				//Bodemhoogte
				tekst.WriteLine("132");
				// A case-insensitive match on the first bodemhoogte type gives 1; anything else,
				// including the second type or an unknown string, gives 2.
				tekst.WriteLine(string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[0], StringComparison.OrdinalIgnoreCase) == 0 ? "1" : "2");
			}
			_baseline.Log.Info(EnumLogType.ArcGis, string.Format(@"Created baswaq input file " + _inputFileFullName + @" for conversion to Swan"));
		}

		/// <summary>
		/// Runs the executable through a freshly written batch file and waits for it. Returns an
		/// empty string on success, and a localized message when the exit code is nonzero or when
		/// starting or waiting throws. The finally block copies and echoes the log on every path,
		/// failures included. An input file must have been created first, since the batch file is
		/// named after it.
		/// </summary>
		public string Execute()
		{
			CreateBatchFile();
			try
			{
				using (Process proc = new Process { EnableRaisingEvents = true, StartInfo = { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden, UseShellExecute = true, FileName = _batchFileFullName, WorkingDirectory = _workingPath } })
				{
					// Where no shell opens a .bat file (Mono on Unix), sh reads the batch file.
					if (Environment.OSVersion.Platform == PlatformID.Unix)
					{
						proc.StartInfo.UseShellExecute = false;
						proc.StartInfo.FileName = "sh";
						// The batch path is quoted so a working path with spaces stays one
						// argument.
						proc.StartInfo.Arguments = "\"" + _batchFileFullName + "\"";
					}
					proc.Start();
					proc.WaitForExit();
					// A nonzero exit returns straight away; the using block still disposes the
					// process.
					if (proc.ExitCode != 0)
					{
						return string.Format(Baseline_Core.InternalErrorProcess, "baswaq", "function logfile and baswaq.log");
					}
					proc.Close();
				}
				return String.Empty;
			}
			catch (Exception ex)
			{
				return string.Format(Baseline_Core.ExternalErrorProcess, "baswaq", ex.Message);
			}
			finally
			{
				CopyBaswaqLog();
			}
		}

		/// <summary>
		/// Copies the log to the variant's log folder under a timestamped name, logs a warning
		/// instead of throwing when the copy fails, and echoes the log into the Baseline log under
		/// the prefix shown.
		/// </summary>
		private void CopyBaswaqLog()
		{

			string variantLogPath = VariantDataHelper.LogPath(_activeVariant);

			// For example baswaq_grd_to_rgf.log becomes baswaq_grd_to_rgf_<yyyyMMdd-HHmmss>.log in
			// that folder, so copies made in different seconds keep separate names. The separator
			// is a literal backslash.
			string destFilename = variantLogPath + @"\" + Path.GetFileNameWithoutExtension(_baswaqLogFileFullName) + "_" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".log";
			if (IOHelper.CopyFile(_baswaqLogFileFullName, destFilename, true))
			{
				_baseline.Log.Info(EnumLogType.ArcGis, "Baswaq logfile " + _baswaqLogFileFullName + " copied to: " + destFilename);
			}
			else
			{
				_baseline.Log.Warn(EnumLogType.ArcGis, @"Unable to copy logfile " + _baswaqLogFileFullName + " to " + destFilename);
			}

			_baseline.GeoProcessor.FileToBaselineLog(_baseline.Log, EnumLogType.ArcGis, _baswaqLogFileFullName, "First line baswaq log:    ", 1);
		}

		/// <summary>
		/// Names the batch file after the input file in the working path, so baswaq_grd_to_rgf.inv
		/// gives baswaq_grd_to_rgf.bat. Its one command feeds the input file to the executable on
		/// standard input and sends standard output to the log file, which SuccessfullyFinished and
		/// CopyBaswaqLog read; every path is quoted.
		/// </summary>
		private void CreateBatchFile()
		{
			string fileDatum = Path.GetFileNameWithoutExtension(_inputFileFullName);
			string batchFileName = fileDatum + ".bat";
			_batchFileFullName = Path.Combine(_workingPath, batchFileName);
			FileInfo fileInfo = new FileInfo(_batchFileFullName);
			using (StreamWriter sw = new StreamWriter(fileInfo.Create()))
			{
				sw.WriteLine(@"@echo off");
				sw.WriteLine(@"""{0}"" < ""{1}"" > ""{2}""", _settings.BaswaqExecutableFullName, _inputFileFullName, _baswaqLogFileFullName);
			}
		}

		/// <summary>
		/// Only the ConvertRgf mode has a check; the other two modes always return false here.
		/// </summary>
		public bool SuccessfullyFinished()
		{
			bool hasFinished = false;

			if (_processType == ProcessType.ConvertRgf)
			{
				hasFinished = CreateRoosterUngenerateFilesSuccesfullyFinished();
			}

			return hasFinished;
		}

		/// <summary>
		/// Reads the whole log but keeps only its last line. That line is split on spaces, and the
		/// check succeeds only if both schrijven and klaar occur as whole tokens, case-insensitive
		/// and in any order. An empty log leaves the last line empty and gives false, and a token
		/// with punctuation attached, such as klaar., does not match.
		/// </summary>
		private bool CreateRoosterUngenerateFilesSuccesfullyFinished()
		{
			using (StreamReader stream = new StreamReader(_baswaqLogFileFullName, System.Text.Encoding.ASCII))
			{
				string regel;
				string regel_resultaat = "";

				while ((regel = stream.ReadLine()) != null)
				{
					regel_resultaat = regel;
				}

				string[] lines =
						regel_resultaat.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

				bool sluit = false;
				bool klaar = false;
				for (int i = 0; i < lines.Length; i++)
				{
					if (string.Compare(lines[i], "schrijven", StringComparison.OrdinalIgnoreCase) == 0)
						sluit = true;
					if (string.Compare(lines[i], "klaar", StringComparison.OrdinalIgnoreCase) == 0)
						klaar = true;
				}

				// Both operands are plain bools, so & gives the same result as &&.
				return sluit & klaar;
			}
		}

		/// <summary>
		/// Scans line by line and returns true at the first line containing the phrase, compared
		/// ordinally and so case-sensitive; reaching the end of the log gives false.
		/// </summary>
		private bool CreateBodemhoogte3DUngenerateFilesSuccesfullyFinished()
		{
			using (StreamReader stream = new StreamReader(_baswaqLogFileFullName, System.Text.Encoding.ASCII))
			{
				string regel;

				while ((regel = stream.ReadLine()) != null)
				{
					if (regel.IndexOf("aantal lijnen na koppelen", StringComparison.Ordinal) != -1)
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		#region File deletors

		/// <summary>
		/// Cleanup per mode. GRD to RGF removes the input, batch and log files, and RGF conversion
		/// also removes all rooster ungenerate and attribute files. Model conversion removes the
		/// input and batch files but keeps the log. The rooster files are the input of
		/// GenerateRoosterFeatureClasses, so call this only after they are loaded.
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
				default:
					break;
			}
		}

		/// <summary>
		/// Deletes every roos*.gen and roos*.asc file directly in the working path, not only the
		/// names listed among the constants.
		/// </summary>
		private void DeleteGeneratedRoosterFiles()
		{
			int i;

			string[] gens = Directory.GetFiles(_workingPath, @"roos*.gen");
			string[] ascs = Directory.GetFiles(_workingPath, @"roos*.asc");

			for (i = 0; i < gens.Length; i++)
				File.Delete(gens[i]);
			for (i = 0; i < ascs.Length; i++)
				File.Delete(ascs[i]);
		}

		/// <summary>
		/// Skips when no batch file has been written yet.
		/// </summary>
		private void DeleteBatchFile()
		{
			if (string.IsNullOrEmpty(_batchFileFullName))
			{
				return;
			}
			File.Delete(_batchFileFullName);
		}

		private void DeleteInputFile()
		{
			if (string.IsNullOrEmpty(_inputFileFullName))
			{
				return;
			}
			File.Delete(_inputFileFullName);
		}

		private void DeleteLogFile()
		{
			if (string.IsNullOrEmpty(_baswaqLogFileFullName))
			{
				return;
			}
			// Only the GRD to RGF and RGF modes reach this; model conversion keeps its log.
			File.Delete(_baswaqLogFileFullName);
		}
		#endregion

		#region Update feature classes from ungenerate

		/// <summary>
		/// Rebuilds the rooster geodatabase from a template and loads the executable's ungenerate
		/// files into it, clipped by clippingGeometry. With onlyRoosmnl set, only the m and n lines
		/// are loaded and the attribute file is never read; otherwise all nine steps run.
		/// progressHandler, when given, is called once per step with a counter starting at
		/// progress, so a full run reports progress through progress+8. The counter is a local
		/// copy, so the caller's value does not advance.
		/// </summary>
		public void GenerateRoosterFeatureClasses(bool onlyRoosmnl, bool seaVariant, BaselineFunction.ProgressHandler progressHandler, int progress, IGeometry clippingGeometry)
		{
			// Emptying the directory before copying the sea or normal template means each call
			// starts from a fresh template copy.
			IOHelper.DeleteDirectoryContents(RoosterGeodatabaseFileFullName, true);
			_baseline.Log.Info(EnumLogType.ArcGis, "Deleting rooster geodatabase " + RoosterGeodatabaseFileFullName);
			if (seaVariant)
			{
				IOHelper.CopyDirectory(_settings.UserTemplateBaswaqRgfSeaGdbPath, RoosterGeodatabaseFileFullName, true);
				_baseline.Log.Info(EnumLogType.ArcGis, "Template rooster SEA geodatabase copied to " + RoosterGeodatabaseFileFullName);
			}
			else
			{
				IOHelper.CopyDirectory(_settings.UserTemplateBaswaqRgfGdbPath, RoosterGeodatabaseFileFullName, true);
				_baseline.Log.Info(EnumLogType.ArcGis, "Template rooster geodatabase copied to " + RoosterGeodatabaseFileFullName);
			}

			// Opened once and shared by every loader below.
			IWorkspace roosteringGeodatabaseWorkspace = GdbWorkspaceHelper.OpenGdb(RoosterGeodatabaseFileFullName);
			var fields = new List<string> { IdFieldName, MCoordFieldName, NCoordFieldName };
			Dictionary<int, string[]> roosAttributes = null;

			if (!onlyRoosmnl)
			{
				// The attribute rows are read into memory once and shared by the bp, u, v and ws
				// loaders; the dictionary's count is logged as the number of lines.
				roosAttributes = EsriGenerate.ReadRoosAttributesInMemory(RoosAttributeFileFullName);
				if (null != progressHandler)
				{
					progressHandler(progress++);
				}
				_baseline.Log.Info(EnumLogType.ArcGis, string.Format("Rooster attributes file {0} read into memory ({1} lines)", RoosAttributeFileFullName, roosAttributes.Count));

				// Rooster bp punten
				IFeatureClass roosBpPoints = FeatureClassHelper.OpenFeatureClass(roosteringGeodatabaseWorkspace, RoosBpPointsFeatclsName);
				string bpPointsFile = Path.Combine(_workingPath, RoosBpPointsFileName);
				_baseline.Log.Info(EnumLogType.ArcGis, "Generating rooster featureclass for file roos-bp_p.gen...");
				// Point and polygon loaders receive the attribute dictionary and the ID, M and N
				// field list so each shape gets its attributes joined; note the argument order
				// differs between GenerateRoosPoint and GenerateRoosPolygon.
				EsriGenerate.GenerateRoosPoint(bpPointsFile, roosBpPoints, roosAttributes, fields, clippingGeometry);
				if (null != progressHandler)
				{
					progressHandler(progress++);
				}
				_baseline.Log.Info(EnumLogType.ArcGis, "Featureclass " + RoosBpPointsFeatclsName + " with attributes generated for file " + RoosBpPointsFileName + " in " + roosteringGeodatabaseWorkspace.PathName);

				// Rooster bp vlakken
				IFeatureClass roosBpPolygons = FeatureClassHelper.OpenFeatureClass(roosteringGeodatabaseWorkspace, RoosBpPolygonsFeatclsName);
				string bpPolygonsFile = Path.Combine(_workingPath, RoosBpPolygonsFileName);
				_baseline.Log.Info(EnumLogType.ArcGis, "Generating rooster featureclass for file roos-bp_v.gen...");
				EsriGenerate.GenerateRoosPolygon(bpPolygonsFile, roosBpPolygons, clippingGeometry, roosAttributes, fields);
				if (null != progressHandler)
				{
					progressHandler(progress++);
				}
				_baseline.Log.Info(EnumLogType.ArcGis, "Featureclass " + RoosBpPolygonsFeatclsName + " with attributes generated for file " + RoosBpPolygonsFileName + " in " + roosteringGeodatabaseWorkspace.PathName);
			}

			// Rooster m en n lijnen
			IFeatureClass roosMnLines = FeatureClassHelper.OpenFeatureClass(roosteringGeodatabaseWorkspace, RoosMnPolylinesFeatclsName);
			string mLinesFile = Path.Combine(_workingPath, RoosMPolylinesFileName);
			string nLinesFile = Path.Combine(_workingPath, RoosNPolylinesFileName);
			_baseline.Log.Info(EnumLogType.ArcGis, "Generating rooster featureclass for file roos-m_l.gen...");
			// The m and n files are both written into the same feature class, tagged with "M" and
			// "N" respectively; neither call uses the attribute dictionary.
			EsriGenerate.GenerateRoosPolyline(mLinesFile, roosMnLines, "M", clippingGeometry);
			if (null != progressHandler)
			{
				progressHandler(progress++);
			}
			_baseline.Log.Info(EnumLogType.ArcGis, "Featureclass " + RoosMnPolylinesFeatclsName + " generated for file " + RoosMPolylinesFileName + " in " + roosteringGeodatabaseWorkspace.PathName);
			_baseline.Log.Info(EnumLogType.ArcGis, "Generating rooster featureclass for file roos-n_l.gen...");
			EsriGenerate.GenerateRoosPolyline(nLinesFile, roosMnLines, "N", clippingGeometry);
			if (null != progressHandler)
			{
				progressHandler(progress++);
			}
			_baseline.Log.Info(EnumLogType.ArcGis, "Featureclass " + RoosMnPolylinesFeatclsName + " generated for file " + RoosNPolylinesFileName + " in " + roosteringGeodatabaseWorkspace.PathName);

			if (!onlyRoosmnl)
			{
				// Rooster u vlakken
				IFeatureClass roosUPolygons = FeatureClassHelper.OpenFeatureClass(roosteringGeodatabaseWorkspace, RoosUPolygonsFeatclsName);
				string uPolygonsFile = Path.Combine(_workingPath, RoosUPolygonsFileName);
				_baseline.Log.Info(EnumLogType.ArcGis, "Generating rooster featureclass for file roos-u_v.gen...");
				EsriGenerate.GenerateRoosPolygon(uPolygonsFile, roosUPolygons, clippingGeometry, roosAttributes, fields);
				if (null != progressHandler)
				{
					progressHandler(progress++);
				}
				_baseline.Log.Info(EnumLogType.ArcGis, "Featureclass " + RoosUPolygonsFeatclsName + " with attributes generated for file " + RoosUPolygonsFileName + " in " + roosteringGeodatabaseWorkspace.PathName);

				// Rooster v vlakken
				IFeatureClass roosVPolygons = FeatureClassHelper.OpenFeatureClass(roosteringGeodatabaseWorkspace, RoosVPolygonsFeatclsName);
				string vPolygonsFile = Path.Combine(_workingPath, RoosVPolygonsFileName);
				_baseline.Log.Info(EnumLogType.ArcGis, "Generating rooster featureclass for file roos-v_v.gen...");
				EsriGenerate.GenerateRoosPolygon(vPolygonsFile, roosVPolygons, clippingGeometry, roosAttributes, fields);
				if (null != progressHandler)
				{
					progressHandler(progress++);
				}
				_baseline.Log.Info(EnumLogType.ArcGis, "Featureclass " + RoosVPolygonsFeatclsName + " with attributes generated for file " + RoosVPolygonsFileName + " in " + roosteringGeodatabaseWorkspace.PathName);

				// Rooster ws punten
				IFeatureClass roeosWsPoints = FeatureClassHelper.OpenFeatureClass(roosteringGeodatabaseWorkspace, RoosWsPointsFeatclsName);
				string wsPointsFile = Path.Combine(_workingPath, RoosWsPointsFileName);
				_baseline.Log.Info(EnumLogType.ArcGis, "Generating rooster featureclass for file roos-ws_p.gen...");
				EsriGenerate.GenerateRoosPoint(wsPointsFile, roeosWsPoints, roosAttributes, fields, clippingGeometry);
				if (null != progressHandler)
				{
					progressHandler(progress++);
				}
				_baseline.Log.Info(EnumLogType.ArcGis, "Featureclass " + RoosWsPointsFeatclsName + " with attributes generated for file " + RoosWsPointsFileName + " in " + roosteringGeodatabaseWorkspace.PathName);

				// Rooster ws vlakken
				IFeatureClass roosWsPolygons = FeatureClassHelper.OpenFeatureClass(roosteringGeodatabaseWorkspace, RoosWsPolygonsFeatclsName);
				string wsPolygonsFile = Path.Combine(_workingPath, RoosWsPolygonsFileName);
				_baseline.Log.Info(EnumLogType.ArcGis, "Generating rooster featureclass for file roos-ws_v.gen...");
				EsriGenerate.GenerateRoosPolygon(wsPolygonsFile, roosWsPolygons, clippingGeometry, roosAttributes, fields);
				if (null != progressHandler)
				{
					progressHandler(progress++);
				}
				_baseline.Log.Info(EnumLogType.ArcGis, "Featureclass " + RoosWsPolygonsFeatclsName + " with attributes generated for file " + RoosWsPolygonsFileName + " in " + roosteringGeodatabaseWorkspace.PathName);
			}
		}

		/// <summary>
		/// Opens the input geodatabase, copying a template only if it is missing, and loads the
		/// .gen files the executable wrote to _invoerPath for each code found in the code table. A
		/// missing expected file is logged as a warning and its feature class is left as it was.
		/// Needs the seven-argument constructor for the code table and input path, and returns the
		/// still open workspace.
		/// </summary>
		public IWorkspace GenerateInputFeatureClasses(bool seaVariant, IGeometry clippingGeometry)
		{
			IWorkspace invoerGeodatabaseWorkspace = CreateAndOrOpenInvoerGdb(seaVariant); //This name is also used in the Waqua-ini-file (location of the tem/str input)

			_baseline.Log.Info(EnumLogType.ArcGis, string.Format("Using {0} input geodatabase stored at {1}", ModelType.Swan, invoerGeodatabaseWorkspace.PathName));

			// Field names erbij
			_waquaOverlatenLijnenAttributes.Insert(0, WaquaJoinFieldName);

			IFeatureClass featureClass = null;
			// Every entry is tested against each code, so a code listed twice in the table loads
			// its feature classes twice.
			foreach (CodeEntry entry in _codeTable)
			{
				// Code 41 loads two outputs: the boundary polygons from rrbbw_v.gen here and the
				// lines from srrbbw_l.gen in the next block.
				if (string.Compare(entry.Code, "41", StringComparison.OrdinalIgnoreCase) == 0) //Rekenrooster grenzen
				{
					featureClass = FeatureClassHelper.OpenFeatureClass(invoerGeodatabaseWorkspace, WaquaRekenroosterBegrenzingVlakkenFeatclsName);
					string rekenroosterbegrenzing_file = Path.Combine(_invoerPath, WaquaRekenroosterBegrenzingVlakkenFileName + ".gen");
					if (File.Exists(rekenroosterbegrenzing_file))
					{
						EsriGenerate.GenerateWaquaPolygon(rekenroosterbegrenzing_file, featureClass, clippingGeometry);
						_baseline.Log.Info(EnumLogType.ArcGis, string.Format("{0} feature class {1} generated from {2} ({3})", ModelType.Swan, WaquaRekenroosterBegrenzingVlakkenFeatclsName, WaquaRekenroosterBegrenzingVlakkenFileName, rekenroosterbegrenzing_file));
					}
					else
					{
						_baseline.Log.Warn(EnumLogType.ArcGis, @"Expected Waqua outputfile not found (" + rekenroosterbegrenzing_file + @"). rekenroosterbegrenzing_vlakken has not been (re)created.");
					}
				}
				if (string.Compare(entry.Code, "41", StringComparison.OrdinalIgnoreCase) == 0) //Rekenrooster grenzen
				{
					featureClass = FeatureClassHelper.OpenFeatureClass(invoerGeodatabaseWorkspace, WaquaSchotjesRekenroosterLijnenFeatclsName);
					string rekenroosterbegrenzing_lines_file = Path.Combine(_invoerPath, WaquaSchotjesRekenroosterLijnenFileName + ".gen");
					if (File.Exists(rekenroosterbegrenzing_lines_file))
					{
						// No attribute file or attribute list is passed for these lines.
						EsriGenerate.GenerateWaquaPolyline(rekenroosterbegrenzing_lines_file, featureClass, clippingGeometry, null, null);
						_baseline.Log.Info(EnumLogType.ArcGis, string.Format("{0} feature class {1} generated from {2} ({3})", ModelType.Swan, WaquaSchotjesRekenroosterLijnenFeatclsName, WaquaSchotjesRekenroosterLijnenFileName, rekenroosterbegrenzing_lines_file));
					}
					else
					{
						_baseline.Log.Warn(EnumLogType.ArcGis, @"Expected Waqua outputfile not found (" + rekenroosterbegrenzing_lines_file + @"). schotjes_rekenrooster_lijnen has not been (re)created.");
					}
				}
				if (string.Compare(entry.Code, "101", StringComparison.OrdinalIgnoreCase) == 0) //Overlatende
				{
					featureClass = FeatureClassHelper.OpenFeatureClass(invoerGeodatabaseWorkspace, WaquaOverlatenLijnenFeatclsName);
					// The attribute file name is set only when code 103 is also in the table;
					// otherwise null is passed in its place.
					string overlaten_attributes_file = null;
					foreach (CodeEntry innerEntry in _codeTable)
					{
						if (string.Compare(innerEntry.Code, "103", StringComparison.OrdinalIgnoreCase) == 0) //Attributen ovl
						{
							overlaten_attributes_file = Path.Combine(_invoerPath, WaquaOverlatenLijnenFileName + ".asc");
							break;
						}
					}
					string overlaten_lines_file = Path.Combine(_invoerPath, WaquaOverlatenLijnenFileName + ".gen");
					if (File.Exists(overlaten_lines_file))
					{
						EsriGenerate.GenerateWaquaPolyline(overlaten_lines_file, featureClass, clippingGeometry, overlaten_attributes_file, _waquaOverlatenLijnenAttributes);
						_baseline.Log.Info(EnumLogType.ArcGis, string.Format("{0} feature class {1} generated from {2} ({3})", ModelType.Swan, WaquaOverlatenLijnenFeatclsName, WaquaOverlatenLijnenFileName, overlaten_lines_file));
					}
					else
					{
						_baseline.Log.Warn(EnumLogType.ArcGis, @"Expected Waqua outputfile not found (" + overlaten_lines_file + @"). overlaten_lijnen has not been (re)created.");
					}
				}
				if (string.Compare(entry.Code, "151", StringComparison.OrdinalIgnoreCase) == 0) //Schotjes
				{
					featureClass = FeatureClassHelper.OpenFeatureClass(invoerGeodatabaseWorkspace, WaquaSchotjesHoogwatervrijLijnenFeatclsName);
					string schotjes_file = Path.Combine(_invoerPath, WaquaSchotjesHoogwatervrijLijnenFileName + ".gen");
					if (File.Exists(schotjes_file))
					{
						EsriGenerate.GenerateWaquaPolyline(schotjes_file, featureClass, clippingGeometry, null, null);
						_baseline.Log.Info(EnumLogType.ArcGis, string.Format("{0} feature class {1} generated from {2} ({3})", ModelType.Swan, WaquaSchotjesHoogwatervrijLijnenFeatclsName, WaquaSchotjesHoogwatervrijLijnenFileName, schotjes_file));
					}
					else
					{
						_baseline.Log.Warn(EnumLogType.ArcGis, @"Expected Waqua outputfile not found (" + schotjes_file + @"). schotjes_hoogwatervrij_lijnen has not been (re)created.");
					}
				}
			}

			// featureClass holds the class opened last, if any; it is released before the
			// workspace is returned.
			if (null != featureClass)
			{
				if (Marshal.IsComObject(featureClass)) Marshal.FinalReleaseComObject(featureClass);
			}
			return invoerGeodatabaseWorkspace;
		}

		/// <summary>
		/// Reuses an existing input geodatabase and copies the sea or normal template only when the
		/// directory is absent.
		/// </summary>
		private IWorkspace CreateAndOrOpenInvoerGdb(bool seaVariant)
		{
			if (!IOHelper.DirectoryExists(WaquaGeodatabaseFileFullName))
			{
				if (seaVariant)
				{
					IOHelper.CopyDirectory(_settings.UserTemplateBaswaqWaquaSeaGdbPath, WaquaGeodatabaseFileFullName, true);
					_baseline.Log.Info(EnumLogType.ArcGis, string.Format("Template {0} SEA geodatabase copied to {1}", ModelType.Swan, WaquaGeodatabaseFileFullName));
				}
				else
				{
					IOHelper.CopyDirectory(_settings.UserTemplateBaswaqWaquaGdbPath, WaquaGeodatabaseFileFullName, true);
					_baseline.Log.Info(EnumLogType.ArcGis, string.Format("Template {0} geodatabase copied to {1}", ModelType.Swan, WaquaGeodatabaseFileFullName));
				}
			}
			return GdbWorkspaceHelper.OpenGdb(WaquaGeodatabaseFileFullName);
		}

		/// <summary>
		/// Copies the sea or normal template whether or not the geodatabase already exists, then
		/// opens it; the interpolate methods call this before writing their points.
		/// </summary>
		private IWorkspace CreateInvoerGdb(bool seaVariant)
		{
			if (seaVariant)
			{
				IOHelper.CopyDirectory(_settings.UserTemplateBaswaqWaquaSeaGdbPath, WaquaGeodatabaseFileFullName, true);
				_baseline.Log.Info(EnumLogType.ArcGis, string.Format("Template {0} SEA geodatabase copied to {1}", ModelType.Swan, WaquaGeodatabaseFileFullName));
			}
			else
			{
				IOHelper.CopyDirectory(_settings.UserTemplateBaswaqWaquaGdbPath, WaquaGeodatabaseFileFullName, true);
				_baseline.Log.Info(EnumLogType.ArcGis, string.Format("Template {0} geodatabase copied to {1}", ModelType.Swan, WaquaGeodatabaseFileFullName));
			}
			return GdbWorkspaceHelper.OpenGdb(WaquaGeodatabaseFileFullName);
		}

		/// <summary>
		/// Both wrappers share one routine and differ only in which rooster polygon class is
		/// intersected.
		/// </summary>
		public IFeatureClass IntersectRoosUPolygons(IWorkspace baselineWorkspace, string shapeAreaFieldName, string shapeAreaPercentageFieldName)
		{
			return IntersectRoosPolygons(baselineWorkspace, RoosUPolygonsFeatclsName, shapeAreaFieldName, shapeAreaPercentageFieldName);
		}

		public IFeatureClass IntersectRoosVPolygons(IWorkspace baselineWorkspace, string shapeAreaFieldName, string shapeAreaPercentageFieldName)
		{
			return IntersectRoosPolygons(baselineWorkspace, RoosVPolygonsFeatclsName, shapeAreaFieldName, shapeAreaPercentageFieldName);
		}

		/// <summary>
		/// Intersects the roughness polygons of the baseline workspace with a rooster polygon class
		/// and adds a share field to the result. The rooster area is first copied into a uniquely
		/// named field so each intersected piece still carries its whole polygon's area, and it is
		/// then divided into the piece's area. Returns the result class, written as
		/// &lt;name&gt;_intersection.
		/// </summary>
		private IFeatureClass IntersectRoosPolygons(IWorkspace baselineWorkspace, string roosPolygonsFeatureClassName, string shapeAreaFieldName, string shapeAreaPercentageFieldName)
		{
			/*
			De RU- en/of RV-vlakken worden overlappend aangeleverd (vanuit feature classes polygons_domain_waterways en polygons_domain_alluvium)
			Om tot correcte bodemruwheid te komen moeten de vlakken dus 'uitsnijden' tot drogere vlakken
			Voor het in een keer uitsnijden (door intersecten) kiezen we voor het berekenen van het percentage als: [geintersecte oppervlak]/[oppervlak vlak]
			(zodat de grootte van het van toepassing zijnde vlak kan worden meegenomen in de verdere verwerking).
			*/
			string roosPolygonsFeatureClass = RoosterGeodatabaseFileFullName + @"\" + roosPolygonsFeatureClassName;
			// For example an area field AREA and class rooster_u_vlakken give
			// AREA_rooster_u_vlakken.
			string featureClassRoosNumberAreaFieldName = shapeAreaFieldName + "_" + roosPolygonsFeatureClassName;
			_baseline.GeoProcessor.AddFieldToFeatureClass(roosPolygonsFeatureClass, featureClassRoosNumberAreaFieldName, "DOUBLE", 50);
			_baseline.Log.Info(EnumLogType.ArcGis, "Added field " + featureClassRoosNumberAreaFieldName + " to feature class " + roosPolygonsFeatureClass);
			string expression = "[" + shapeAreaFieldName + "]";
			// Copies each rooster polygon's area into the new field so the intersection result
			// still has it per piece.
			_baseline.GeoProcessor.CalculateField(roosPolygonsFeatureClass, featureClassRoosNumberAreaFieldName, expression);
			_baseline.Log.Info(EnumLogType.ArcGis, "Copied field values of field " + shapeAreaFieldName + " to field " + featureClassRoosNumberAreaFieldName + " for feature class " + roosPolygonsFeatureClass);

			// A WAQUA or Delft3D conversion has no SWAN file: its roughness polygons are the older protocol's.
			string inputFeatureClass1 = null != _swanFile ? DataProtocol.RoughnessPolygons.DatasetName : GeoDatabaseHelper.DataProtocol.RuwheidVlakken.Name;
			// The roughness class is looked up by name in the baseline workspace's folder.
			string inputFeatureClass1Fullpath = baselineWorkspace.PathName + @"\" + inputFeatureClass1;

			// The intersection result lives in the rooster geodatabase next to its source.
			string teAnalyserenFeatureClassIntersection = RoosterGeodatabaseFileFullName + @"\" + roosPolygonsFeatureClassName + @"_intersection";
			var inputFeatureClasses = new List<string> { inputFeatureClass1Fullpath, roosPolygonsFeatureClass };
			IFeatureClass resultFeatureClassIntersected = _baseline.GeoProcessor.Intersect(inputFeatureClasses, teAnalyserenFeatureClassIntersection);
			_baseline.Log.Info(EnumLogType.ArcGis, "Carried out intersection for input feature classes " + inputFeatureClass1Fullpath + " and " + roosPolygonsFeatureClass);
			_baseline.Log.Info(EnumLogType.ArcGis, "Result is put in feature class " + teAnalyserenFeatureClassIntersection);

			//Originele veld uit originele dataset verwijderen
			_baseline.GeoProcessor.DeleteField(roosPolygonsFeatureClass, featureClassRoosNumberAreaFieldName);
			_baseline.Log.Info(EnumLogType.ArcGis, "Deleted field " + featureClassRoosNumberAreaFieldName + " from feature class " + roosPolygonsFeatureClass);

			//Berekende velden toevoegen
			_baseline.GeoProcessor.AddFieldToFeatureClass(teAnalyserenFeatureClassIntersection, shapeAreaPercentageFieldName, "DOUBLE", 50);
			_baseline.Log.Info(EnumLogType.ArcGis, "Add field " + shapeAreaPercentageFieldName + " to feature class " + teAnalyserenFeatureClassIntersection);

			//Opgebouwde veld vullen
			expression = "[" + shapeAreaFieldName + "] / [" + featureClassRoosNumberAreaFieldName + "]";
			_baseline.GeoProcessor.CalculateField(teAnalyserenFeatureClassIntersection, shapeAreaPercentageFieldName, expression);
			_baseline.Log.Info(EnumLogType.ArcGis, "Calculated field " + shapeAreaPercentageFieldName + " for feature class " + teAnalyserenFeatureClassIntersection);
			_baseline.Log.Info(EnumLogType.ArcGis, "Field is a result of [" + shapeAreaFieldName + "] / [" + featureClassRoosNumberAreaFieldName + "]");
			return resultFeatureClassIntersected;
		}

		/// <summary>
		/// Samples an elevation surface at the rooster points chosen by bodemhoogteType and writes
		/// the result as bodemhoogte_punten in a fresh template copy of the input geodatabase. Sea
		/// variants sample elevation_raster in the baseline geodatabase, others the terrain
		/// dataset. For a sea variant whose variant has an elevation_raster_land raster, both
		/// surfaces are sampled and merged. A bodemhoogte type matching neither known type throws.
		/// </summary>
		internal IFeatureClass InterpolateShapeBodemhoogteTerrain(string baselineGdbFullPath, string bodemhoogteType, bool seaVariant, IGeometry clippingGeometry)
		{
			if (null != clippingGeometry)
			{
				_baseline.Log.Debug(EnumLogType.ArcGis, "Clipping geometry will be used");
			}

			string inputSurface;
			if (seaVariant)
			{
				inputSurface = baselineGdbFullPath + @"\elevation_raster";
			}
			else
			{
				// Non-sea variants sample the terrain elevation model inside its feature dataset.
				inputSurface = baselineGdbFullPath + @"\" + DataProtocol.Elevationmodel.TerrainFeatureDatasetname + @"\" + DataProtocol.Elevationmodel.TerrainElevationmodelName;
			}
			_baseline.Log.Info(EnumLogType.ArcGis, "RoosterGeodatabase: " + RoosterGeodatabaseFileFullName);
			IWorkspace roostergeodatabaseWorkspace = GdbWorkspaceHelper.OpenGdb(RoosterGeodatabaseFileFullName);
			IFeatureClass featureClassRoos;
			// The first type uses the bp points and the second the ws points, both matched
			// case-insensitively.
			if (string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[0], StringComparison.OrdinalIgnoreCase) == 0)
			{
				featureClassRoos = FeatureClassHelper.OpenFeatureClass(roostergeodatabaseWorkspace, RoosBpPointsFeatclsName);
			}
			else if (string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[1], StringComparison.OrdinalIgnoreCase) == 0)
			{
				featureClassRoos = FeatureClassHelper.OpenFeatureClass(roostergeodatabaseWorkspace, RoosWsPointsFeatclsName);
			}
			else
			{
				throw new BaselineException(String.Format(Baseline_Core.ErrorUnknownBodemhoogteType, bodemhoogteType));
			}
			// Only the full path is needed from here on, so the COM object is released right after
			// its name is taken.
			string featureClass = RoosterGeodatabaseFileFullName + @"\" + FeatureClassHelper.FeatClsName(featureClassRoos);
			if (Marshal.IsComObject(featureClassRoos)) Marshal.FinalReleaseComObject(featureClassRoos);
			// The template is copied into the input geodatabase before interpolation writes there.
			IWorkspace baswaqInputGeodatabaseWorkspace = CreateInvoerGdb(seaVariant);
			string outputFeatureClass = baswaqInputGeodatabaseWorkspace.PathName + @"\" + "bodemhoogte_punten";
			_baseline.Log.Debug(EnumLogType.ArcGis, "About to interpolate shape on: " + featureClass + " with: " + inputSurface);
			_baseline.GeoProcessor.SurfaceInterpolateShape(featureClass, inputSurface, outputFeatureClass, clippingGeometry);
			_baseline.Log.Info(EnumLogType.ArcGis, "Carried out interpolate shape for feature class: " + Path.GetFileName(featureClass) + ". Result: " + outputFeatureClass);

			IFeatureClass bodemhoogteFeatureClass;
			// Land merge: the land surface is sampled into a second class, and points from the
			// first class are copied into it except where, as the log message states, a land point
			// sits at the same coordinates. The first class is then deleted and the merged class
			// takes its name, so land values win at shared coordinates.
			if (seaVariant && GdbWorkspaceHelper.VariantContainsGivenRaster(_activeVariant, "elevation_raster_land"))
			{
				string inputSurfaceLand = baselineGdbFullPath + @"\elevation_raster_land";
				string outputFeatureClassLand = baswaqInputGeodatabaseWorkspace.PathName + @"\" + "bodemhoogte_punten_land";
				_baseline.Log.Debug(EnumLogType.ArcGis, "About to perform EXTRA interpolate shape on: " + featureClass + " with: " + inputSurfaceLand);
				_baseline.GeoProcessor.SurfaceInterpolateShape(featureClass, inputSurfaceLand, outputFeatureClassLand, clippingGeometry);
				_baseline.Log.Info(EnumLogType.ArcGis, "Carried out EXTRA interpolate shape for feature class: " + Path.GetFileName(featureClass) + ". Result: " + outputFeatureClassLand);
				_baseline.Log.Debug(EnumLogType.ArcGis, "About to INTELLIGENT copy points from: " + Path.GetFileName(outputFeatureClass) + " to: " + Path.GetFileName(outputFeatureClassLand));
				_baseline.Log.Debug(EnumLogType.ArcGis, "(a point from: " + Path.GetFileName(outputFeatureClass) + " won't be copied if a point from: " + Path.GetFileName(outputFeatureClassLand) + " exists at the same coordinates)");
				int copied = FeatureClassHelper.CopyRecordsToFeatureClassArcObjects(outputFeatureClass, outputFeatureClassLand, true);
				_baseline.Log.Info(EnumLogType.ArcGis, string.Format("Copied: {0} records",copied));
				_baseline.Log.Debug(EnumLogType.ArcGis, "About to delete: " + Path.GetFileName(outputFeatureClass));
				FeatureClassHelper.DeleteFeatureClass(outputFeatureClass);
				_baseline.Log.Debug(EnumLogType.ArcGis, "About to rename: " + Path.GetFileName(outputFeatureClassLand) + " to: " + Path.GetFileName(outputFeatureClass));
				FeatureClassHelper.RenameFeatureClass(outputFeatureClassLand, Path.GetFileName(outputFeatureClass));
			}

			bodemhoogteFeatureClass = FeatureClassHelper.OpenFeatureClass(baswaqInputGeodatabaseWorkspace, WaquaBodemhoogtePuntenFeatclsName);
			_baseline.Log.Info(EnumLogType.ArcGis, "Now will add and fill the field: bodenhoogte on " + Path.GetFileName(outputFeatureClass));
			// Each point's Z is copied into the bodemhoogte field, with values below -9999 clamped
			// to it.
			CopyZToFieldAndUpdateLargeNegativeSpotValues(bodemhoogteFeatureClass);
			return bodemhoogteFeatureClass;
		}

		/// <summary>
		/// Same output as InterpolateShapeBodemhoogteTerrain, but the surface is first turned into
		/// a zonal statistics raster over the rooster polygons matching the point type, keyed by
		/// the ID field, so each point samples its polygon's zonal value. Zonal rasters are written
		/// into the baseline geodatabase.
		/// </summary>
		internal IFeatureClass InterpolateShapeBodemhoogteTerrainZonal(string baselineGdbFullPath, string bodemhoogteType, bool seaVariant, IGeometry clippingGeometry)
		{
			if (null != clippingGeometry)
			{
				_baseline.Log.Debug(EnumLogType.ArcGis, "Clipping geometry will be used");
			}

			string inputSurface;
			if (seaVariant)
			{
				inputSurface = baselineGdbFullPath + @"\elevation_raster";
			}
			else
			{
				string terrain = baselineGdbFullPath + @"\" + DataProtocol.Elevationmodel.TerrainFeatureDatasetname + @"\" + DataProtocol.Elevationmodel.TerrainElevationmodelName;
				// Non-sea terrain is first converted to elevation_raster_terrain in the baseline
				// geodatabase so the zonal step has a raster to work on.
				inputSurface = baselineGdbFullPath + @"\elevation_raster_terrain";
				_baseline.Log.Debug(EnumLogType.ArcGis, "Converting terrain to Raster, input: " + terrain);
				_baseline.GeoProcessor.TerrainToRaster(terrain, inputSurface);
				_baseline.Log.Debug(EnumLogType.ArcGis, "Results TerrainToRaster: " + inputSurface);
			}

			// Used only when the variant has a land raster; it is then replaced by its zonal
			// version.
			string inputSurfaceLand = baselineGdbFullPath + @"\elevation_raster_land";

			_baseline.Log.Info(EnumLogType.ArcGis, "RoosterGeodatabase: " + RoosterGeodatabaseFileFullName);

			string featureClassRoosName;
			string roosteringFeatureClassPolygonsName;
			if (string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[0], StringComparison.OrdinalIgnoreCase) == 0)
			{
				featureClassRoosName = RoosBpPointsFeatclsName;
				roosteringFeatureClassPolygonsName = RoosBpPolygonsFeatclsName;
			}
			else if (string.Compare(bodemhoogteType, DataProtocol.BodemhoogteTypes[1], StringComparison.OrdinalIgnoreCase) == 0)
			{
				featureClassRoosName = RoosWsPointsFeatclsName;
				roosteringFeatureClassPolygonsName = RoosWsPolygonsFeatclsName;
			}
			else
			{
				throw new BaselineException(String.Format(Baseline_Core.ErrorUnknownBodemhoogteType, bodemhoogteType));
			}
			string featureClass = RoosterGeodatabaseFileFullName + @"\" + featureClassRoosName;
			string roosteringFeatureClassPolygons = RoosterGeodatabaseFileFullName + @"\" + roosteringFeatureClassPolygonsName;

			IWorkspace baswaqInputGeodatabaseWorkspace = CreateInvoerGdb(seaVariant);

			string outputFeatureClass = baswaqInputGeodatabaseWorkspace.PathName + @"\" + "bodemhoogte_punten";

			string inputSurfaceZonal = baselineGdbFullPath + @"\" + "elevation_raster_zonal";

			_baseline.Log.Debug(EnumLogType.ArcGis, "Performing zonal statistics on: " + roosteringFeatureClassPolygons + " with: " + inputSurface);
			_baseline.GeoProcessor.ZonalStatistics(roosteringFeatureClassPolygons, IdFieldName, inputSurface, inputSurfaceZonal);
			_baseline.Log.Debug(EnumLogType.ArcGis, "Results zonal statistics: " + inputSurfaceZonal);

			// The land raster check is made here and again below, and both must pass for the land
			// zonal raster to be used.
			if (seaVariant && GdbWorkspaceHelper.VariantContainsGivenRaster(_activeVariant, "elevation_raster_land"))
			{
				string inputSurfaceLandZonal = baselineGdbFullPath + @"\" + "elevation_raster_zonal_land";
				_baseline.Log.Debug(EnumLogType.ArcGis, "Performing LAND zonal statistics on: " + roosteringFeatureClassPolygons + " with: " + inputSurfaceLand);
				_baseline.GeoProcessor.ZonalStatistics(roosteringFeatureClassPolygons, IdFieldName, inputSurfaceLand, inputSurfaceLandZonal);
				_baseline.Log.Debug(EnumLogType.ArcGis, "Results zonal statistics: " + inputSurfaceLandZonal);
				inputSurfaceLand = inputSurfaceLandZonal;
			}

			// From here the points sample the zonal raster, not the original surface.
			inputSurface = inputSurfaceZonal;


			_baseline.Log.Debug(EnumLogType.ArcGis, "About to interpolate shape on: " + featureClass + " with: " + inputSurface);
			_baseline.GeoProcessor.SurfaceInterpolateShape(featureClass, inputSurface, outputFeatureClass, clippingGeometry);
			_baseline.Log.Info(EnumLogType.ArcGis, "Carried out interpolate shape for feature class: " + Path.GetFileName(featureClass) + ". Result: " + outputFeatureClass);

			if (seaVariant && GdbWorkspaceHelper.VariantContainsGivenRaster(_activeVariant, "elevation_raster_land"))
			{
				// Gives bodemhoogte_punten_land in the same geodatabase, the same name the
				// non-zonal method builds.
				string outputFeatureClassLand = outputFeatureClass + "_land";
				_baseline.Log.Debug(EnumLogType.ArcGis, "About to perform EXTRA interpolate shape on: " + featureClass + " with: " + inputSurfaceLand);
				_baseline.GeoProcessor.SurfaceInterpolateShape(featureClass, inputSurfaceLand, outputFeatureClassLand, clippingGeometry);
				_baseline.Log.Info(EnumLogType.ArcGis, "Carried out EXTRA interpolate shape for feature class: " + Path.GetFileName(featureClass) + ". Result: " + outputFeatureClassLand);
				_baseline.Log.Debug(EnumLogType.ArcGis, "About to INTELLIGENT copy points from: " + Path.GetFileName(outputFeatureClass) + " to: " + Path.GetFileName(outputFeatureClassLand));
				_baseline.Log.Debug(EnumLogType.ArcGis, "(a point from: " + Path.GetFileName(outputFeatureClass) + " won't be copied if a point from: " + Path.GetFileName(outputFeatureClassLand) + " exists at the same coordinates)");
				int copied = FeatureClassHelper.CopyRecordsToFeatureClassArcObjects(outputFeatureClass, outputFeatureClassLand, true);
				_baseline.Log.Info(EnumLogType.ArcGis, string.Format("Copied: {0} records", copied));
				_baseline.Log.Debug(EnumLogType.ArcGis, "About to delete: " + Path.GetFileName(outputFeatureClass));
				FeatureClassHelper.DeleteFeatureClass(outputFeatureClass);
				_baseline.Log.Debug(EnumLogType.ArcGis, "About to rename: " + Path.GetFileName(outputFeatureClassLand) + " to: " + Path.GetFileName(outputFeatureClass));
				FeatureClassHelper.RenameFeatureClass(outputFeatureClassLand, Path.GetFileName(outputFeatureClass));
			}

			IFeatureClass bodemhoogteFeatureClass = FeatureClassHelper.OpenFeatureClass(baswaqInputGeodatabaseWorkspace, WaquaBodemhoogtePuntenFeatclsName);
			_baseline.Log.Info(EnumLogType.ArcGis, "Now will add and fill the field: bodenhoogte on " + Path.GetFileName(outputFeatureClass));
			CopyZToFieldAndUpdateLargeNegativeSpotValues(bodemhoogteFeatureClass);

			return bodemhoogteFeatureClass;
		}

		/// <summary>
		/// Needed to 'circumvent' a Waqua (?) error regarding large negative values
		/// </summary>
		private void CopyZToFieldAndUpdateLargeNegativeSpotValues(IFeatureClass featureClass)
		{
			// Adds the bodemhoogte field as DOUBLE, then walks every feature with an update
			// cursor, writing its Z value into that field.
			_baseline.GeoProcessor.AddFieldToFeatureClassVoid(featureClass, WaquaBodemhoogteFieldName, "DOUBLE", 0);

			// A recycling cursor reuses one feature object, so each feature is written with
			// UpdateFeature before moving to the next.
			IFeatureCursor waquaFeatureCursor = featureClass.Update(null, true);
			IFeature feature = waquaFeatureCursor.NextFeature();
			while (null != feature)
			{
				var point = feature.Shape as IPoint;
				// The assert only acts in debug builds; in release builds a non-point shape
				// reaches point.Z as null.
				Debug.Assert(null != point);
				double z = point.Z;
				// Clamp: -12000 becomes -9999, while -9999 itself and -5 pass unchanged.
				if ( z < -9999 )
				{
					z = -9999d;
				}

				int fieldIndex = featureClass.FindField(WaquaBodemhoogteFieldName);
				feature.set_Value(fieldIndex, z);

				waquaFeatureCursor.UpdateFeature(feature);
				feature = waquaFeatureCursor.NextFeature();
			}
			// The cursor is released once all features are written; the feature class stays open
			// for the caller.
			if (Marshal.IsComObject(waquaFeatureCursor)) Marshal.ReleaseComObject(waquaFeatureCursor);
		}
		#endregion
	}
}
