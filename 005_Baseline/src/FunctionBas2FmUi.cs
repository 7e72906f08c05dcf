/*
 * Collects the settings for converting a Baseline variant database into Flexible Mesh input files
 * and returns them as a 25-entry string list. Execute prefills the dialog either from a stored
 * parameters file in batch mode or from the active variant. From the variant, most conversion
 * checkboxes are ticked only if the matching Baseline dataset exists. The returned order is the
 * contract: the input folder first, then one entry per Labels item in Labels order. The batch
 * branch reads the same positions back, so controls, Labels and parameter indexes must be changed
 * together.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.Catalog;

namespace Baseline
{
    namespace Functions
    {
        public class FunctionBas2FmUi
        {
            /// <summary>
            /// Captions indexed 0 to 23 as marked; the input folder caption comes from Localization
            /// and is not in this list, so Labels[i] matches returned and stored parameter i + 1.
            /// </summary>
            public readonly List<string> Labels;

            public FunctionBas2FmUi()
            {
                Labels = new List<string>();
                Labels.Add("In: model name"); //0
                Labels.Add("In: netCDF GDB"); //1
                Labels.Add("In: grid netCDF"); //2
                Labels.Add("In: netgeom netCDF"); //3
                Labels.Add("In: model boundary"); //4
                Labels.Add("Use cdf enclosure if present"); //5
                Labels.Add("Convert Baseline sections outline to enclosure polygon"); //6
                Labels.Add("Update elevation in grid netCDF"); //7
                Labels.Add("Use elevation interpolation"); //8
                Labels.Add("Elevation on cell nodes or centers"); //9
                Labels.Add("Convert fixed weirs"); //10
                Labels.Add("Convert flow blocking polygons"); //11
                Labels.Add("Convert flow blocking lines"); //12
                Labels.Add("Convert land use polygons"); //13
                Labels.Add("Convert land use lines"); //14
                Labels.Add("Convert land use points"); //15
                Labels.Add("Convert calibration section polygons"); //16
                Labels.Add("Convert bed characteristics"); //17
                Labels.Add("Convert bridges"); //18
                Labels.Add("Convert sources/sinks"); //19
                Labels.Add("Convert structures"); //20
                Labels.Add("Convert output locations"); //21
                Labels.Add("Convert cross sections"); //22
                Labels.Add("Convert initial water level"); //23
            }

            /// <summary>
            /// Method that executes the function: converts the Baseline database to FM
            /// </summary>
            /// <returns>the parameters specified</returns>
            public List<string> Execute(bool batch)
            {
                // Filled from the parameters file in batch mode; only its first 25 entries are
                // read.
                List<string> parameters;
                List<string> returnParameters = null;
                Settings settings = BaselineSystem.GetInstance().Settings;
                string inputDir;
                string cdfFilePrefix = string.Empty;
                string bas2fmOutputDir = string.Empty;
                string netCdfFile = string.Empty;
                string netGeomCombi = string.Empty;
                string modelBoundary = string.Empty;
                bool useEnclosureCdf = false;
                bool convertModelBoundary = false;
                // Bed level update starts ticked, while the enclosure and model boundary options
                // start unticked in interactive runs.
                bool updateBedLevel = true;
                bool useElevationInterpolation = false;
                // Serves as both captions and values of the radio list; elevationOnCellType is the
                // preselected index, 0 meaning nodes.
                List<string> elevOnCellType = new List<string>() { "nodes", "centers" };
                int elevationOnCellType = 0;
                // Flags without an initializer are assigned in both branches below, which definite
                // assignment requires before they are passed to the checkboxes.
                bool convertFixedWeirs;
                bool convertFlowblockingPolygons;
                bool convertFlowblockingLines;
                bool convertLandUsePolygons;
                bool convertLandUseLines;
                // Calibration sections, bed characteristics and initial water level get no dataset
                // check, so an interactive run leaves them unticked.
                bool convertLandUsePoints = false;
                bool convertCalibrationSections = false;
                bool convertBedCharacteristics = false;
                bool convertBridges;
                bool convertSourceSinks;
                bool convertStructures;
                bool convertOutputLocations;
                bool convertCrossSections;
                bool convertInitialWaterlevel = false;

                //pre-set the values if data already available
                var btnbar = new ButtonBarContents(true, true, true);
                var baseForm = new BaseForm("Baseline database to Flexible Mesh input files", btnbar, "dest_3_1");

                // Batch mode prefers the stored file; if reading it fails, the interactive
                // defaults are used instead.
                if (batch && VariantDataHelper.ReadBas2FmParametersFile(settings.ActiveVariantPath, out parameters))
                {
                    // Positions follow the returned list: 0 input folder, 1 model name, 2 output
                    // folder, 3 grid, 4 netgeom, 5 model boundary, then options and flags; a list
                    // shorter than 25 throws ArgumentOutOfRangeException.
                    inputDir = parameters[0];
                    cdfFilePrefix = parameters[1];
                    bas2fmOutputDir = parameters[2];
                    netCdfFile = parameters[3];
                    netGeomCombi = parameters[4];
                    modelBoundary = parameters[5];
                    // bool.Parse accepts True or False in any case, with surrounding spaces, and
                    // throws FormatException otherwise; nothing here catches it, so a malformed
                    // file ends Execute with that exception.
                    useEnclosureCdf = bool.Parse(parameters[6]);
                    convertModelBoundary = bool.Parse(parameters[7]);
                    updateBedLevel = bool.Parse(parameters[8]);
                    useElevationInterpolation = bool.Parse(parameters[9]);
                    // Maps the stored word back to a radio index, ignoring case: centers gives 1,
                    // NODES gives 0, and an unknown word gives -1.
                    elevationOnCellType = elevOnCellType.FindIndex(a => a.Equals(parameters[10], StringComparison.OrdinalIgnoreCase));
                    convertFixedWeirs = bool.Parse(parameters[11]);
                    convertFlowblockingPolygons = bool.Parse(parameters[12]);
                    convertFlowblockingLines = bool.Parse(parameters[13]);
                    convertLandUsePolygons = bool.Parse(parameters[14]);
                    convertLandUseLines = bool.Parse(parameters[15]);
                    convertLandUsePoints = bool.Parse(parameters[16]);
                    convertCalibrationSections = bool.Parse(parameters[17]);
                    convertBedCharacteristics = bool.Parse(parameters[18]);
                    convertBridges = bool.Parse(parameters[19]);
                    convertSourceSinks = bool.Parse(parameters[20]);
                    convertStructures = bool.Parse(parameters[21]);
                    convertOutputLocations = bool.Parse(parameters[22]);
                    convertCrossSections = bool.Parse(parameters[23]);
                    convertInitialWaterlevel = bool.Parse(parameters[24]);
                }
                else
                {
                    // The interactive branch starts from the active variant folder and leaves the
                    // model name, netCDF files and model boundary empty.
                    inputDir = settings.ActiveVariantPath;
                    cdfFilePrefix = string.Empty;
                    // E.g. ActiveVariantPath C:\v1 gives C:\v1\<Modellen>\<Bas2Fm>, built by plain
                    // concatenation with backslashes.
                    bas2fmOutputDir = settings.ActiveVariantPath + "\\" + DataProtocol.Directories.Modellen + "\\" +
                                      DataProtocol.Directories.Bas2Fm;
                    netCdfFile = string.Empty;
                    netGeomCombi = string.Empty;
                    modelBoundary = string.Empty;

                    // Each dataset check sets only the initial tick; the user can still change it
                    // in the dialog.
                    convertFixedWeirs = VariantDataHelper.ExistsGivenBaselineDataset(inputDir,
                        DataProtocol.WeirsRoutes.DatasetName);
                    convertFlowblockingPolygons = VariantDataHelper.ExistsGivenBaselineDataset(inputDir,
                        DataProtocol.FlowblockingPolygons.DatasetName);
                    convertFlowblockingLines = VariantDataHelper.ExistsGivenBaselineDataset(inputDir,
                        DataProtocol.FlowblockingLines.DatasetName);
                    convertLandUsePolygons = VariantDataHelper.ExistsGivenBaselineDataset(inputDir,
                        DataProtocol.RoughnessPolygons.DatasetName);
                    convertLandUseLines =
                        VariantDataHelper.ExistsGivenBaselineDataset(inputDir, DataProtocol.RoughnessLines.DatasetName);
                    convertLandUsePoints =
                        VariantDataHelper.ExistsGivenBaselineDataset(inputDir, DataProtocol.RoughnessPoints.DatasetName);
                    convertBridges =
                        VariantDataHelper.ExistsGivenBaselineDataset(inputDir, DataProtocol.BridgeRoutes.DatasetName);
                    convertSourceSinks =
                        VariantDataHelper.ExistsGivenBaselineDataset(inputDir, DataProtocol.LateralsPoints.DatasetName);
                    convertStructures =
                        VariantDataHelper.ExistsGivenBaselineDataset(inputDir, DataProtocol.StructuresLines.DatasetName);
                    convertOutputLocations =
                        VariantDataHelper.ExistsGivenBaselineDataset(inputDir, DataProtocol.OutputLocationsPoints.DatasetName);
                    convertCrossSections =
                        VariantDataHelper.ExistsGivenBaselineDataset(inputDir, DataProtocol.CrossSections.DatasetName);

                    // Elevation interpolation is preselected only for a variant that IsSeaVariant
                    // reports as sea.
                    useElevationInterpolation = VariantDataHelper.IsSeaVariant(inputDir);
                }

                // The first control is the input folder, stored and returned at index 0 ahead of
                // all Labels items.
                var prInputFolder = baseForm.AddFolderControl(Localization.Baseline_UI.LblSelectInputDirectory,
                    inputDir, true);
                var prCdfFile = baseForm.AddStringControl(Labels[0], cdfFilePrefix, false);
                // Captioned with Labels[1] and prefilled with the bas2fm output folder; returned
                // at index 2.
                var prOutputFolder = baseForm.AddFolderControl(Labels[1], bas2fmOutputDir, false);
                var prInputGridFile = baseForm.AddFileControl(Labels[2], netCdfFile, "netCDF|*.nc");
                var prInputNetgeomFile = baseForm.AddFileControl(Labels[3], netGeomCombi, "netCDF|*.nc");
                // The filter limits browsing to polygon feature classes for the model boundary.
                IGxObjectFilter filter = new GxFilterPolygonFeatureClassesClass();
                var prInputModelBoundary = new OpenFeatureClassDialogControl(Labels[4], modelBoundary, filter, true);
                // Built outside the form and added as a custom control, so its value is read from
                // the control itself below.
                baseForm.AddCustomControl(prInputModelBoundary);

                var cbEnclosureCdf = baseForm.AddCheckBoxControl(Labels[5], useEnclosureCdf);
                var cbConvertModelBnd = baseForm.AddCheckBoxControl(Labels[6], convertModelBoundary);
                var cbUpdateBedlevel = baseForm.AddCheckBoxControl(Labels[7], updateBedLevel);
                var cbUseElevInterp = baseForm.AddCheckBoxControl(Labels[8], useElevationInterpolation);
                // The same list supplies captions and values; the entry written to index 10 is the
                // one the batch branch expects as a word.
                var findbcType = baseForm.AddRadioButtonListControl(Labels[9], elevOnCellType, elevOnCellType,
                    elevationOnCellType);
                var cbFixedWeirs = baseForm.AddCheckBoxControl(Labels[10], convertFixedWeirs);
                var cbFlowBlockPolygons = baseForm.AddCheckBoxControl(Labels[11], convertFlowblockingPolygons);
                var cbFlowBlockLines = baseForm.AddCheckBoxControl(Labels[12], convertFlowblockingLines);
                var cbLandusePolygons = baseForm.AddCheckBoxControl(Labels[13], convertLandUsePolygons);
                var cbLandusePLines = baseForm.AddCheckBoxControl(Labels[14], convertLandUseLines);
                var cbLandusePoints = baseForm.AddCheckBoxControl(Labels[15], convertLandUsePoints);
                var cbCalibSections = baseForm.AddCheckBoxControl(Labels[16], convertCalibrationSections);
                var cbBedChar = baseForm.AddCheckBoxControl(Labels[17], convertBedCharacteristics);
                var cbBridges = baseForm.AddCheckBoxControl(Labels[18], convertBridges);
                var cbSrcSink = baseForm.AddCheckBoxControl(Labels[19], convertSourceSinks);
                var cbStructures = baseForm.AddCheckBoxControl(Labels[20], convertStructures);
                var cbOutputLoc = baseForm.AddCheckBoxControl(Labels[21], convertOutputLocations);
                var cbXsections = baseForm.AddCheckBoxControl(Labels[22], convertCrossSections);
                var cbInitWaterlevel = baseForm.AddCheckBoxControl(Labels[23], convertInitialWaterlevel);
                

                baseForm.ShowDialog();
                if (baseForm.DialogResult == DialogResult.OK)
                {
                    returnParameters = new List<string>();
                    // The order here must mirror the batch reads above, since index i of this list
                    // is read back from parameters[i].
                    returnParameters.Add(prInputFolder.ReturnValue.ToString());
                    returnParameters.Add(prCdfFile.ReturnValue.ToString());
                    returnParameters.Add(prOutputFolder.ReturnValue.ToString());
                    returnParameters.Add(prInputGridFile.ReturnValue.ToString());
                    returnParameters.Add(prInputNetgeomFile.ReturnValue.ToString());
                    // The boundary comes from the text box, so whatever path text is in it is
                    // returned unchanged.
                    returnParameters.Add(prInputModelBoundary.TextBox.Text);
                    returnParameters.Add(cbEnclosureCdf.ReturnValue.ToString());
                    returnParameters.Add(cbConvertModelBnd.ReturnValue.ToString());
                    returnParameters.Add(cbUpdateBedlevel.ReturnValue.ToString());
                    returnParameters.Add(cbUseElevInterp.ReturnValue.ToString());
                    returnParameters.Add(findbcType.ReturnValue.ToString());
                    returnParameters.Add(cbFixedWeirs.ReturnValue.ToString());
                    returnParameters.Add(cbFlowBlockPolygons.ReturnValue.ToString());
                    returnParameters.Add(cbFlowBlockLines.ReturnValue.ToString());
                    returnParameters.Add(cbLandusePolygons.ReturnValue.ToString());
                    returnParameters.Add(cbLandusePLines.ReturnValue.ToString());
                    returnParameters.Add(cbLandusePoints.ReturnValue.ToString());
                    returnParameters.Add(cbCalibSections.ReturnValue.ToString());
                    returnParameters.Add(cbBedChar.ReturnValue.ToString());
                    returnParameters.Add(cbBridges.ReturnValue.ToString());
                    returnParameters.Add(cbSrcSink.ReturnValue.ToString());
                    returnParameters.Add(cbStructures.ReturnValue.ToString());
                    returnParameters.Add(cbOutputLoc.ReturnValue.ToString());
                    returnParameters.Add(cbXsections.ReturnValue.ToString());
                    returnParameters.Add(cbInitWaterlevel.ReturnValue.ToString());
                }
                // Disposed on both outcomes; returnParameters stays null on cancel.
                baseForm.Dispose();
                return returnParameters;
            }
        }
    }
}
