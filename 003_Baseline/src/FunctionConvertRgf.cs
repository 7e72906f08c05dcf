/*
 * Turns a grid definition (an RGF file or a SWAN definition file) into Baswaq input, runs Baswaq
 * for a variant, and builds the grid feature classes from the result. The constructor reads the
 * dialog list: variant, file, selection, an optional clipping feature class and an optional mode.
 * Fewer than four entries selects the older data protocol helpers. Validate gathers every problem
 * into one exception. Execute picks one of three Baswaq input routes and deletes the generated
 * files afterwards. WriteToListFile records the file relative to the variant, together with the
 * only-roosmnl flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;


namespace Baseline
{
    /// <summary>
    /// Convert RGF
    /// </summary>
    public class FunctionConvertRgf : BatchFunction
    {
        private readonly object _uiResult;
        private readonly string _activeVariant;
        private readonly string _rgfFileFullName;
        private readonly bool _onlyRoosmnl;
        private readonly string _outputDir;
        private readonly SwanData _swanData;
        private readonly bool _convertGrdToRgf;
        // The older dialog gives three values, for a variant of the older data protocol.
        private readonly bool _older;

        // FB-10555: clip rgf with terrain size
        private readonly string _clippingFcPath;
        private readonly IGeometry _clippingGeometry;

        #region constructors and initialisation

        public FunctionConvertRgf(object uiResult)
            : base("Convert RGF", -1)
        {
            _uiResult = uiResult;
            if (_uiResult == null) return;

            var uiParameters = (List<object>)_uiResult;
            _activeVariant = (string)uiParameters[0];
            _rgfFileFullName = (string)uiParameters[1];
            // With three entries, for example, _older is true and uiParameters[3] is never read.
            _older = uiParameters.Count < 4;

            // Convert if Swan definition file is chosen else keep as is
            _swanData = new SwanData(_rgfFileFullName);
            if (_swanData.IsValid())
            {
                // For a SWAN file of RGF grid type, the RGF file it names replaces the chosen
                // file. Any other grid type leaves an empty name, and that empty name later skips
                // the file existence check.
                _rgfFileFullName = _swanData.GridType.Equals("SwanGridTypeRGF") ? _swanData.GridFilenameRgf : string.Empty;
            }
            else
            {
                // A file that is not valid SWAN input is treated as a plain RGF file.
                _swanData = null;
            }

            Dictionary<string, bool> selection = (Dictionary<string, bool>)uiParameters[2];
            _onlyRoosmnl = false;
            // Only the last entry's value survives the loop. An empty dictionary leaves
            // _onlyRoosmnl false.
            foreach (var labelSelection in selection)
            {
                _onlyRoosmnl = labelSelection.Value;
            }

            // With no RGF name, the output directory comes from the folder of the file originally
            // chosen.
            _outputDir = (_rgfFileFullName.Equals(string.Empty)) ? IOHelper.FilePath((string) uiParameters[1]) : IOHelper.FilePath(_rgfFileFullName);

          // A fifth entry is read only together with SWAN data. "grd_to_rgf" (case ignored)
          // selects the GRD conversion, which counts two progress steps. Otherwise there are 4
          // steps for only roosmnl and 11 for the full run.
          if (uiParameters.Count > 4 && _swanData != null) // internal
          {
                _convertGrdToRgf = ((string) uiParameters[4]).Equals("grd_to_rgf",
                    StringComparison.InvariantCultureIgnoreCase);
                ProgressSteps = 2;
            }
            else
            {
                ProgressSteps = _onlyRoosmnl ? 4 : 11;
            }

         // FB-10555
         var value = _older ? null : uiParameters[3];
         if (value == null)
         {
             _clippingFcPath = string.Empty;
             _clippingGeometry = null;
            }
         else
         {
           // Only the first geometry in the feature class is kept for clipping.
           IFeatureClass fc = (IFeatureClass) value;
           _clippingFcPath = FeatureClassHelper.GetPathName(fc);
              _clippingGeometry = FeatureClassHelper.ReadFirstGeoemtryFromFeatureClass(fc);
         }
        }

        #endregion constructors and initialisation

        #region methods

        public override void Validate()
        {
            StringBuilder stringBuilder = new StringBuilder() ;
            // Older-protocol variants are checked with GeoDatabaseHelper and newer ones with
            // VariantDataHelper; the same split applies to the grid directory check and the list
            // file.
            if (_older) GeoDatabaseHelper.CheckActiveVariant(_activeVariant);
            else VariantDataHelper.CheckActiveVariant(_activeVariant);

            if (!_rgfFileFullName.Equals(string.Empty) && !IOHelper.FileExists(_rgfFileFullName))
            {
                stringBuilder.AppendFormat(
                  "RGF file '{0}' does not exist{1}",
                  _rgfFileFullName,
                  Environment.NewLine);
            }

            if (!(_older ? GeoDatabaseHelper.IsRoosterDir(_activeVariant, _outputDir) : VariantDataHelper.IsRoosterDir(_activeVariant, _outputDir)))
            {
               stringBuilder.AppendFormat(
                "RGF file '{0}' is not located in a grid directory{1}. It should be located in the directory '../[variant or measure]/modellen/[modeltype]/[rooster]/..'.",
                _outputDir,
                Environment.NewLine);
            }

            if (_swanData != null && !_swanData.IsValid())
            {
              stringBuilder.AppendFormat(
                "Swan definition file '{0}' is not valid{1}",
                _swanData.SwanInputFilename,
                Environment.NewLine);
               if (_swanData.GridType.Equals("SwanGridTypeRGF") && !_swanData.GridFilenameDescription.Equals(string.Empty))
               {
                  stringBuilder.AppendFormat(_swanData.GridFilenameDescription);
               }
            }

         // All messages are combined under one heading and thrown together. ValidationResult is
         // set only when no message was added.
         if (stringBuilder.Length > 0)
         {
            stringBuilder.Insert(0, "Validation RGF and SWAN resulted in the following errors:" + "\n");
            throw new BaselineException(stringBuilder.ToString());
        }

            ValidationResult = true;
    }

        /// <summary>
        /// Execute general function for: FunctionConvertRgf
        /// </summary>
      public override void Execute()
      {
        // Do not progress things which are not part of the user interface completion.
        if (_uiResult == null) return;

        ProgressUpdate?.Invoke(Progress++);

      string functionLoggerName = Baseline.Log.ActivateFunctionLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, VariantDataHelper.LogPath(_activeVariant));
        Baseline.Log.Info(EnumLogType.SubSection, "Function logging now continues at this path: " + functionLoggerName);
        Baseline.Log.Info(EnumLogType.SubSection, string.Format("Function activated at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));

        if (_clippingFcPath != string.Empty) Baseline.Log.Info(EnumLogType.SubSection, "Clipping featureclass will be used in the process: " + _clippingFcPath);

        Baswaq baswaqInput;
        // The GRD conversion takes priority. Rectilinear SWAN grids come next, and every other
        // case is converted as RGF.
        if (_convertGrdToRgf)
        {
            Baseline.Log.Info(EnumLogType.SubSection, string.Format("Baswaq option: conversion of GRD to RGF"));
            baswaqInput = new Baswaq(_activeVariant, Baseline, _swanData.GridFilenameGrd);
            baswaqInput.CreateGrdToRgfInputfile(_swanData.GridMinMax);
        }
        else
         if (_swanData != null && _swanData.GridType.Equals("SwanGridTypeRectilinear"))
         {
            Baseline.Log.Info(EnumLogType.SubSection, string.Format("Baswaq option: conversion of rectilinear grid"));
            baswaqInput = new Baswaq(Baseline, _activeVariant, _outputDir, _rgfFileFullName);
            baswaqInput.CreateRectilinearGridInputFile(_swanData.EquidistantGridDef);
         }
            else
            {
            Baseline.Log.Info(EnumLogType.SubSection, string.Format("Baswaq option: conversion to RGF. Rooster files (roos*.gen) will be generated."));

            baswaqInput = new Baswaq(Baseline, _activeVariant, _outputDir, _rgfFileFullName);
            baswaqInput.CreateRgfInputFile();
            }

      ProgressUpdate?.Invoke(Progress++);

        // Checked before Baswaq runs and passed on to the feature class generation.
        bool terrainExists = GdbWorkspaceHelper.VariantContainsElevationRaster(_activeVariant);
        Baseline.Log.Info(EnumLogType.SubSection, "Baswaq process initiated");
        string errorMessage = baswaqInput.Execute();
            // Generated files are removed before throwing, so a failed run leaves none behind in
            // the output directory.
            if (!string.IsNullOrEmpty(errorMessage))
            {
            baswaqInput.DeleteGeneratedFiles();
            throw new BaselineException(errorMessage);
            }
            ProgressUpdate?.Invoke(Progress++);
        Baseline.Log.Info(EnumLogType.SubSection, "Baswaq process successfully finished");

        if (!_convertGrdToRgf)
        {
        // Progress is passed by value, together with the callback, so the generation reports from
        // the current step onwards.
        baswaqInput.GenerateRoosterFeatureClasses(_onlyRoosmnl, terrainExists, ProgressUpdate, Progress, _clippingGeometry);
        }
        else
        {
        Baseline.Log.Info(EnumLogType.SubSection, string.Format("Baswaq option: conversion of GRD to RGF, NO RoosterFeatureclasses are created in this case"));
        }
      baswaqInput.DeleteGeneratedFiles();

        Baseline.Log.Info(EnumLogType.SubSection, "Baswaq generated files deleted in " + _outputDir);
        Baseline.Log.Info(EnumLogType.SubSection, string.Format("Function successfully finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
        Baseline.Log.FinishFunctionLogger();
      }

      public void WriteToListFile()
      {
          WriteToListFile(false);
      }

      public void WriteToCompareListFile()
      {
          WriteToListFile(true);
      }

      public void WriteToListFile(bool toCompareLijsten)
      {
          if (_uiResult == null) return;

          // The list entry holds the file path relative to the variant and the only-roosmnl flag
          // as "True" or "False".
          var rgfListItem = new []
          {
              RelativePathAgainstVariant(_rgfFileFullName),
              _onlyRoosmnl.ToString()
          };

            if (_older) GeoDatabaseHelper.WriteRgfListFile(_activeVariant, rgfListItem, toCompareLijsten);
            else VariantDataHelper.WriteRgfListFile(_activeVariant, rgfListItem, toCompareLijsten);
        }

        /// <summary>
        /// Convert file path to relative path.
        /// </summary>
        /// <param name="fullPath">File path to convert.</param>
        /// <returns>Path relative to variant folder.</returns>
        private string RelativePathAgainstVariant(string fullPath)
        {
            // Every occurrence of the variant path is removed. For example, variant C:\v and file
            // C:\v\modellen\x.rgf give \modellen\x.rgf.
            return fullPath.Replace(_activeVariant, null);
        }
        #endregion methods
    }
}
