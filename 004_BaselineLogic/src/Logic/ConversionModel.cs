/*
 * Converts a variant's geodatabase into model input files in up to three passes, labelled groyne,
 * embankment and flow_blocking. Each pass exports the selected feature classes to ungenerate
 * (.gen) and attribute (.asc) files and registers them with a Baswaq instance. When there is
 * anything to process, the pass then runs that instance and renames its outputs with the pass
 * label. Convert drives the passes, and GenerateFromFeatureClasses does the per-pass work using
 * settings fixed in the constructor, such as the clip geometry, item list and folders. For a land
 * variant with flow-blocking polygons, Convert first builds a temporary terrain so the first pass
 * interpolates bottom heights from it. After the last pass the invoer geodatabase is attached to
 * map layers, and .asc and .gen files are removed unless intermediate data is kept.
 */
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.UtilityNetwork;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Catalog;
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Core.Geoprocessing;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using Baseline.Logic.Constants;
using Baseline.Logic.Data;
using Baseline.Logic.Enums;
using Baseline.Logic.Exceptions;
using Baseline.Logic.Extensions;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using Baseline.Logic.Protocol;
using Baseline.Logic.PythonManager;
using Baseline.Logic.PythonTools;
using Baseline.Logic.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Baseline.Logic.Logic
{
    /// <summary>
    /// Holds run settings copied from ConversionData at construction. Of the public members, only
    /// Overlaten, ModelType, Variant and RunId have setters; everything else a pass reads is fixed
    /// once the constructor returns.
    /// </summary>
    public class ConversionModel
    {
        private readonly string _roosterSourcePath;
        private readonly string _roosterDestinationPath;
        /// <summary>
        /// The Invoer subfolder of the destination path. Every ungenerate and attribute file, and
        /// the renamed Baswaq outputs, are written here.
        /// </summary>
        private readonly string _geometryPath;
        /// <summary>
        /// The constructor sets this to an empty string, and it is passed unchanged to every Baswaq
        /// instance.
        /// </summary>
        private readonly string _rgfFile;
        private readonly string _swanFile;
        /// <summary>
        /// Names of the return items whose flag was true, in the order ConversionData enumerated
        /// them. GenerateFromFeatureClasses compares each one case-insensitively against known
        /// dataset names.
        /// </summary>
        private readonly List<string> _itemsToProcess;
        private readonly bool _processElevationTerrain;
        /// <summary>
        /// Fixed label passed both to the Baswaq bottom-height interpolation and to
        /// CreateModelInputFile, so the two use the same name.
        /// </summary>
        private readonly string _bodemhoogteType;

        private readonly bool _rgfFileStartingStringExists;
        private bool _valid3DAnalystLicense;
        /// <summary>
        /// Name of the item that triggers the overlaten branch. It defaults to "elevated_lines" and
        /// is compared case-insensitively with each item.
        /// </summary>
        public string Overlaten { get; set; }
        public List<string> ItemsToProcess => _itemsToProcess;
        public bool ProcessElevationTerrain => _processElevationTerrain;
        private bool _elevationTerrainExists { get; set; }
        private bool _overlatenRoutesExists { get; set; }
        private bool _overlatenEventsExists { get; set; }
        private bool _itemsExist { get; set; }
        private readonly string _clippingFcPath;

        /// <summary>
        /// First geometry of the clip feature class, or null when none was chosen. It is handed to
        /// every export and interpolation call, and HasClip reports whether it is set.
        /// </summary>
        private readonly Geometry _clippingGeometry;
        public bool HasClip => _clippingGeometry != null;
        /// <summary>
        /// Chooses between the zonal and the plain shape interpolation of bottom heights in
        /// GenerateFromFeatureClasses.
        /// </summary>
        private readonly bool _useZonalStatistics;
        private ILog log { get; }

        public ModelType ModelType { get; set; }
        public Variant Variant { get; set; }

        public string RunId { get; set; }

        public ConversionModel(ILog log, ModelType modelType, Variant variant, ConversionData data)
        {
            Variant = variant;
            this.log = log;
            ModelType = modelType;
            RunId = data.RunId;
            _roosterDestinationPath = data.RoosterDestinationPath;
            // Ungenerate files are written here, and the Baswaq output .fxw file is read and
            // renamed here after each pass.
            _geometryPath = Path.Combine(_roosterDestinationPath, DataProtocol.Directories.Invoer);

            _swanFile = data.SwanFilePath;
            _rgfFile = string.Empty;
            // The Baswaq input file is read from this folder, and a copy with a pass suffix is
            // written next to it in each pass.
            _roosterSourcePath = Path.GetDirectoryName(data.SwanFilePath);

            _itemsToProcess = new List<string>();
            // Only items flagged true are kept, so an item with a false flag is never compared or
            // exported in any pass.
            foreach (var (f, value) in data.ReturnItems)
            {
                if (value)
                {
                    _itemsToProcess.Add(f);
                }
            }

            // String Equals is ordinal and case-sensitive, so the depth option must match the
            // concatenated elevation model name and terrain suffix exactly; any other value turns
            // off bottom-height processing in every pass.
            _processElevationTerrain = data.DepthOption.Equals(DataProtocol.Elevationmodel.TerrainElevationmodelName + DataProtocol.Elevationmodel.Terrain);
            _bodemhoogteType = "bodemhoogtepunten";
            _useZonalStatistics = data.ElevationInterpolation;

            if (data.ClipFeatureClass == null)
            {
                _clippingFcPath = string.Empty;
                _clippingGeometry = null;
            }
            else
            {
                // The local path feeds the Clip tool in the overlaten branch, while only the first
                // geometry of the feature class is kept for clipping exports.
                _clippingFcPath = data.ClipFeatureClass.GetPath().LocalPath;
                _clippingGeometry = data.ClipFeatureClass.GetFirstGeometry();
            }
            _valid3DAnalystLicense = true;
            _overlatenRoutesExists = true;
            _overlatenEventsExists = true;
            _elevationTerrainExists = true;
            _rgfFileStartingStringExists = true;
            _itemsExist = true;
            // Default item name that selects the overlaten branch; it can be replaced through the
            // public setter before Convert runs.
            Overlaten = "elevated_lines";
        }

        /// <summary>
        /// Runs the passes in a fixed order: groyne, with or without a temporary terrain, then
        /// embankment, then flow_blocking when flow-blocking lines have records. It then maps the
        /// invoer geodatabase and cleans up files. An exception from any pass ends the conversion
        /// before later passes, mapping and cleanup.
        /// </summary>
        public async Task Convert()
        {
            // The workspace is only checked for null here. The using declaration keeps it open
            // until Convert returns, across all passes.
            using var workspace = Variant.GetGdb();
            if (workspace == null)
            {
                log.Error($"Baseline geodatabase could not be found");
                return;
            }
            log.Info($"Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            log.Info("Using Baseline geodatabase stored at " + Variant.GdbPath);
            // An empty path is how the constructor marks "no clip", so this test matches HasClip.
            if (_clippingFcPath != string.Empty)
            {
                log.Info("Clipping featureclass will be used in the process: " + _clippingFcPath);
            }
            else
            {
                log.Info("No Clipping featureclass selected.");
            }
            var seaVariant = Variant.Surface == SurfaceType.Sea;
            if (seaVariant)
            {
                log.Info("Converting to SWAN with a sea variant");
            }
            else
            {
                log.Info("Converting to SWAN with a land variant");
            }
            var flowBlockingPolPath = $"{Variant.GdbPath}\\models\\{DataProtocol.FlowblockingPolygons.DatasetName}";
            // The && order means the count is only taken when the variant is land and the dataset
            // exists. A sea variant, or a missing or empty polygon class, goes straight to the
            // default terrain.
            if (!seaVariant && DatasetHelper.Exists(flowBlockingPolPath) && FeatureClassHelper.GetCount(flowBlockingPolPath) > 0)
            {
                var swanTerrainName = "terrain_swan";
                log.Info($"** Swan 1012 creation of new SWAN terrain: {swanTerrainName}");
                log.Info($"Swan 1012 Copying {DataProtocol.FlowblockingPolygons.DatasetName} to elevation and adding Z");
                // A copy of the polygons in the elevation dataset gets a double Z field filled
                // with 999. That field is later added to the terrain as a hard-replace surface.
                var flowblockingPolZPath = $"{Variant.GdbPath}\\elevation\\{DataProtocol.FlowblockingPolygons.DatasetName}_Z";
                GeoTools.ExportFeatures(log, flowBlockingPolPath, flowblockingPolZPath);
                GeoTools.AddField(log, flowblockingPolZPath, "Z", FieldType.Double);
                GeoTools.CalculateField(log, flowblockingPolZPath, "Z", "999");
                log.Info($"Swan 1012 Buffering {DataProtocol.FlowblockingPolygons.DatasetName} to elevation and singlepart");
                var flowblockingPolBuffPath = $"{Variant.GdbPath}\\elevation\\{DataProtocol.FlowblockingPolygons.DatasetName}_Buff";
                // The polygons are buffered by 0.1 meters and split into single parts before
                // interpolation. Each derived class is written to the elevation dataset because
                // AddGivenFeatureClassToParam builds its paths there.
                GeoTools.Buffer(log, flowBlockingPolPath, flowblockingPolBuffPath, "0.1 meters", true);
                string flowblockingPolBuffSinglePath = $"{Variant.GdbPath}\\elevation\\{DataProtocol.FlowblockingPolygons.DatasetName}_BuffSingle";
                GeoProcessor.MultipartToSinglepartRepair(log, flowblockingPolBuffPath, flowblockingPolBuffSinglePath);
                log.Info($"Swan 1012 Interpolating buffered {DataProtocol.FlowblockingPolygons.DatasetName}_BuffSingle on terrain dataset");
                var srcTerrainPath = $"{Variant.GdbPath}\\elevation\\{DataProtocol.Elevationmodel.TerrainElevationmodelName}";
                string flowblockingPolBuffInterpPath = $"{Variant.GdbPath}\\elevation\\{DataProtocol.FlowblockingPolygons.DatasetName}_Interp";
                // Drapes the buffered outlines on the source terrain, limited by the clip geometry
                // when one is set, to get a shape that is added below as a soft-replace surface.
                GeoProcessor.SurfaceInterpolateShape(log, Variant.GdbPath, flowblockingPolBuffSinglePath, srcTerrainPath, flowblockingPolBuffInterpPath, _clippingGeometry);
                var swanTerrainPath = $"{Variant.GdbPath}\\elevation\\{swanTerrainName}";
                log.Info($"Swan 1012 Creating new terrain {swanTerrainName} and adding featureclasses");
                // Creates the empty terrain in the elevation dataset with the protocol's average
                // point spacing and window-size pyramids. Its pyramid levels must exist before
                // feature classes are added and the terrain is built.
                GeoTools.CreateTerrain(log, Variant.GdbPath + "\\elevation",
                        Path.GetFileName(swanTerrainPath), DataProtocol.Elevationmodel.TerrainAveragePointSpacing, 50000, "WINDOWSIZE", "ZMINMAX");
                GeoTools.AddPyramidLevel(log, swanTerrainPath, DataProtocol.Elevationmodel.TerrainWindowSizePyramidLevels);
                // groupNum starts at 1 and each call increments it by reference, so the eight
                // feature classes below get groups 1 to 8 in call order.
                List<string> terrainAddFCInputParamList = new();
                int groupNum = 1;
                AddGivenFeatureClassToParam(terrainAddFCInputParamList, DataProtocol.Breaklines.DatasetName, "Shape", SfType.Hardline, false, ref groupNum);
                AddGivenFeatureClassToParam(terrainAddFCInputParamList, DataProtocol.TerrainJumpsRoutes.DatasetName, "Shape", SfType.Hardline, false, ref groupNum);
                AddGivenFeatureClassToParam(terrainAddFCInputParamList, DataProtocol.LandelevationPoints.DatasetName, "ELEVATION", SfType.Masspoints, true, ref groupNum);
                AddGivenFeatureClassToParam(terrainAddFCInputParamList, DataProtocol.ChannelPoints.DatasetName, "ELEVATION", SfType.Masspoints, true, ref groupNum);
                AddGivenFeatureClassToParam(terrainAddFCInputParamList, DataProtocol.WaterbodyPoints.DatasetName, "ELEVATION", SfType.Masspoints, true, ref groupNum);
                // The terrain boundary has no height field and is added as a soft clip.
                AddGivenFeatureClassToParam(terrainAddFCInputParamList, DataProtocol.BoundaryTerrain.DatasetName, 
                        null, SfType.Softclip, true, ref groupNum);
                // Only the file name is passed because the helper prefixes the elevation dataset
                // path, where both derived classes were written.
                AddGivenFeatureClassToParam(terrainAddFCInputParamList, Path.GetFileName(flowblockingPolBuffInterpPath), "Shape", SfType.Softreplace, true, ref groupNum);
                AddGivenFeatureClassToParam(terrainAddFCInputParamList, Path.GetFileName(flowblockingPolZPath), "Z", SfType.Hardreplace, true, ref groupNum);

                // All surface definitions go to the tool in one call. The terrain is built
                // afterwards, and the terrain must be complete before the first pass interpolates
                // bottom heights from it.
                GeoTools.AddFeatureClassToTerrain(log, swanTerrainPath, terrainAddFCInputParamList);

                log.Info($"Added featureclasses to swan Terrain with these parameters:\n{string.Join("\n", terrainAddFCInputParamList)}");
                log.Info($"Building new swan terrain: {swanTerrainName}");
                GeoTools.BuildTerrain(log, swanTerrainPath, "UPDATE_EXTENT");
                log.Info($"*** Swan 1012 new routine STEP 1: groyne. New terrain: {swanTerrainName} will be used for bodeminterpolation");
                // The first pass exports sections, schot lines and bottom heights, and points the
                // interpolation at the new terrain by name.
                await GenerateFromFeatureClasses(seaVariant, 1, "groyne", true, true, true, false, swanTerrainName);

                log.Info($"Swan 1012 deleting SWAN terrain: {swanTerrainName}");
                // The terrain is kept only when intermediate data is saved, but the four helper
                // feature classes below are deleted in either case.
                if (!LocalSettings.Instance.SaveIntermediate)
                {
                    GeoTools.Delete(log, swanTerrainPath);
                }

                log.Debug($"Swan 1012 deleting temporary featureclasses of SWAN terrain: {Path.GetFileName(flowblockingPolBuffInterpPath)}, {Path.GetFileName(flowblockingPolBuffSinglePath)}, {Path.GetFileName(flowblockingPolBuffPath)}, {Path.GetFileName(flowblockingPolZPath)}");
                GeoTools.Delete(log, flowblockingPolBuffInterpPath);
                GeoTools.Delete(log, flowblockingPolBuffSinglePath);
                GeoTools.Delete(log, flowblockingPolBuffPath);
                GeoTools.Delete(log, flowblockingPolZPath);
            }
            else
            {
                log.Info($"*** Swan 1012 new routine STEP 1: groyne. elevation_raster will be used for bodeminterpolation");
                // Without flow-blocking polygons, or for a sea variant, the first pass
                // interpolates from the default terrain.
                await GenerateFromFeatureClasses(seaVariant, 1, "groyne", true, true, true, false, "elevation_model_terrain");
            }

            log.Info($"*** Swan 1012 new routine STEP 2: embankment");
            // With all export flags false, this pass exports only the items handled regardless of
            // flags (overlaten, output locations and river axes) and interpolates no bottom
            // heights. It filters overlaten lines with TYPE 2.
            await GenerateFromFeatureClasses(seaVariant, 2, "embankment", false, false, false, false, "elevation_model_terrain");

            var flowBlockingLinesPath = $"{Variant.GdbPath}\\models\\{DataProtocol.FlowblockingLines.DatasetName}";
            // Pass three runs only when the flow-blocking lines exist and have records. Its last
            // argument switches the overlaten branch to the flow-blocking source.
            if (DatasetHelper.Exists(flowBlockingLinesPath) && FeatureClassHelper.GetCount(flowBlockingLinesPath) > 0)
            {
                log.Info($"*** Swan 1012 new routine STEP 3: flow_blocking");
                await GenerateFromFeatureClasses(seaVariant, 3,
                    "flow_blocking", false, false, false, true, "elevation_model_terrain");
            }
            else 
            {
                log.Warn($"*** Swan 1012 new routine STEP 3: flow_blocking. flow_blocking_lines doesn't exist or has no records, this step will be skipped.");
            }

            // Runs once, after all passes, so the layers point at whatever the passes left in the
            // invoer geodatabase.
            AddInvoerGdbToMap(seaVariant);
            if (!LocalSettings.Instance.SaveIntermediate)
            {
                // This also removes the renamed pass outputs, such as groyne_l.asc, because every
                // .asc and .gen file in the folder is matched.
                RemoveAscGenFiles();
            }
            log.Info($"Function successfully finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
        }

        /// <summary>
        /// Builds one terrain input definition for a feature class in the elevation dataset and
        /// appends its parameter string to the list. It uses the protocol's maximum resolution
        /// window size, and then advances the caller's group counter so the next feature class gets
        /// the next group.
        /// </summary>
        private void AddGivenFeatureClassToParam(List<string> terrainAddFCInputParamList, string nameFeatureClass, 
            string terrainField, SfType sfType, bool overview, ref int groupNumber) 
        {
            var terrainFeatureClass = $"{Variant.GdbPath}\\elevation\\{nameFeatureClass}";

            var terrainAddFCData = new TerrainFeatureClassParameters(
                terrainFeatureClass,
                terrainField,
                sfType,
                groupNumber,
                DataProtocol.Elevationmodel.MaxResolutionWindowSize,
                overview);

            terrainAddFCInputParamList.Add(terrainAddFCData.ToParameter());
            
            groupNumber++;
        }

        /// <summary>
        /// Runs one pass. It loops over the selected items, exporting each recognised one and
        /// registering the files with a new Baswaq instance. After the loop it exports schot lines
        /// and bottom heights when requested. Finally it runs Baswaq and renames its outputs with
        /// newNameBaswaqOutput. typeToSelect is used only as the TYPE filter for overlaten lines,
        /// and terrainName only for bottom-height interpolation.
        /// </summary>
        private async Task GenerateFromFeatureClasses(bool seaVariant, int typeToSelect, string newNameBaswaqOutput,

            bool exportSectie, bool exportSchot, bool exportBodem, bool processFlowBlockingLines, string terrainName = "elevation_model_terrain")
        {
            // A new instance is created on each call. Its CodeTable collects the files registered
            // during this call, which CreateModelInputFile uses at the end.
            var baswaq = new Baswaq(log, Variant, _roosterSourcePath, _roosterDestinationPath, _geometryPath, _rgfFile, _swanFile);
            if (processFlowBlockingLines) {
                var flowBlockingLinesPath = $"{Variant.GdbPath}\\models\\{DataProtocol.FlowblockingLines.DatasetName}";
                if (FeatureClassHelper.GetCount(flowBlockingLinesPath) == 0)
                {
                    log.Debug($"1012: skip ungenerating if flow_blocking_lines has no records, only add the invoer.gdb");
                }
            }
            using var workspace = Variant.GetGdb();
            if (workspace == null)
            {
                log.Error($"Geodatabase not found");
                return;
            }
            // Schot items are only recorded during the loop, because lines and polygons are
            // combined into one export after it.
            var createdSectieUngenerate = false;
            var hoogwatervrijLijn = false;
            var hoogwatervrijVlak = false;
            // Each name test below is a separate if, not an else-if, so every branch compares the
            // same item independently.
            foreach (var item in _itemsToProcess)
            {
                var itemExported = false;
                string unGenFileFullName = null;
                string ascFileFullName = null;

                // Sections are exported only in the pass that sets exportSectie, which is the
                // groyne pass.
                if (exportSectie && string.Compare(item, ConversionTerms.Secties, StringComparison.OrdinalIgnoreCase) == 0)
                  
                {
                    using var featureClass = workspace.OpenDataset<FeatureClass>(item);

                    if (featureClass == null)
                    {
                        log.Error($"Featureclass {item} can't be found, skipping dataset");
                        continue;
                    }

                    // The dissolved sections go to the in-memory workspace. When the dissolve
                    // reports failure, nothing is exported for this item and the loop continues.
                    var newFeatureClassName = Path.Join(@"memory", "secties_dissolved");
                    var success = GeoTools.Dissolve(log, featureClass.GetPath().LocalPath, newFeatureClassName, null, null, true);

                    if (!success.IsFailed)
                    {
                        using var sectionsDissolved = DatasetHelper.OpenFromMemory<FeatureClass>(newFeatureClassName);
                        if (sectionsDissolved != null)
                        {
                            // Every dissolved feature gets ACTIEF = 1 before export.
                            GeoTools.AddField(log, newFeatureClassName, "ACTIEF", FieldType.Integer);
                            GeoTools.CalculateField(log, newFeatureClassName, "ACTIEF", "1", "PYTHON");
                            var recordCount = EsriGenerate.UnGeneratePolygon(log, sectionsDissolved, _geometryPath, "in_sectie", true, ConversionTerms.SectiesAttributes, out unGenFileFullName, out ascFileFullName, out var exteriorRingCount, _clippingGeometry);
                            // A dissolve leaving more than one exterior ring aborts the whole
                            // conversion, as does an export with no records.
                            if (exteriorRingCount > 1)
                            {
                                log.Error($"Featureclass {ConversionTerms.Secties} has more than 1 exterior ring, invalid for baswaq!");
                                throw new BaselineException($"Featureclass {ConversionTerms.Secties} has more than 1 exterior ring, invalid for baswaq!");
                            }
                            if (recordCount == 0)
                            {
                                log.Warn($"in_sectie_v has 0 records. Invalid for baswaq!");
                                throw new BaselineException($"in_sectie_v has 0 records. Invalid for baswaq!");
                            }
                            log.Debug($"Exported to in_sectie_v from {ConversionTerms.Secties} ({recordCount} records)");
                            baswaq.CodeTable.AddSecties(unGenFileFullName, ascFileFullName);
                            itemExported = true;
                        }
                    }
                }

                // The overlaten branch is not gated by any export flag, so it runs in every pass
                // whose item list contains the Overlaten name.
                if (string.Compare(item, Overlaten, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    var overlatenRoutesFeatureClassName = string.Empty;
                    var overlatenEventsFeatureClassName = string.Empty;
                    var overlatenRoutesPath = string.Empty;
                    var overlatenRoutesPathClipped = string.Empty;
                    var overlatenEventsPath = string.Empty;
                    var overlatenEventsPathClipped = string.Empty;
                    var referenceFolderName = string.Empty;
                    var overlatenLinesCombinedPath = string.Empty;
                    var overlatenEventsCombinedPath = string.Empty;
                    log.Info("***** New procedure OVERLATEN swan 1012");
                    // Flow-blocking pass: the source lines in the models dataset get TYPE = 3 and
                    // NUMBER copied from OBJECTID. The Python tool then derives points from them.
                    if (processFlowBlockingLines)
                    {
                        var flowblockingLinesPath = $"{Variant.GdbPath}\\models\\{DataProtocol.FlowblockingLines.DatasetName}";

                        GeoTools.AddField(log, flowblockingLinesPath, "NUMBER", FieldType.Integer);
                        GeoTools.AddField(log, flowblockingLinesPath, "TYPE", FieldType.Integer);
                        GeoTools.CalculateField(log, flowblockingLinesPath, "TYPE", "3");
                        GeoTools.CalculateField(log, flowblockingLinesPath, "NUMBER", "!OBJECTID!");
                        log.Info($"3d. {DataProtocol.FlowblockingLines.DatasetName}_lines TYPE set to: 3");
                        log.Info($"3e. Creating {DataProtocol.FlowblockingLines.DatasetName}_points from {DataProtocol.FlowblockingLines.DatasetName}");
                        // .Result waits synchronously for the Python tool. A null or failed result
                        // aborts the conversion.
                        var result = PythonManager.PythonManager.RunAsync(log,
                            PythonTools.PythonTools.Instance.Get(Constants.Python.PythonModule.Input, "pointsonline").Tool,
                            new List<string> { flowblockingLinesPath, "true", "999" },
                            PythonManager.PythonManager.OverrideOutput).Result;
                        if (result == null || result.IsFailed)
                        {
                            log.Error($"Error when calling pointsonline on {flowblockingLinesPath}");
                            throw new BaselineException($"Error when calling pointsonline on {flowblockingLinesPath}");
                        }

                        // The lines below assume the tool wrote flow_blocking_points into the
                        // models dataset next to the lines.
                        referenceFolderName = "models";
                        overlatenRoutesFeatureClassName = "flow_blocking_lines";
                        overlatenEventsFeatureClassName = "flow_blocking_points";
                        overlatenRoutesPath = Variant.GdbPath + "\\" + referenceFolderName + "\\" + overlatenRoutesFeatureClassName;
                        overlatenEventsPath = Variant.GdbPath + "\\" + referenceFolderName + "\\" + overlatenEventsFeatureClassName;

                        // The derived points get fixed values: crest 999, left and right 1.
                        GeoTools.AddField(log, overlatenEventsPath, "ELEVATION_CREST", FieldType.Double);
                        GeoTools.CalculateField(log, overlatenEventsPath, "ELEVATION_CREST", "999");
                        GeoTools.AddField(log, overlatenEventsPath, "ELEVATION_LEFT", FieldType.Double);
                        GeoTools.CalculateField(log, overlatenEventsPath, "ELEVATION_LEFT", "1");
                        GeoTools.AddField(log, overlatenEventsPath, "ELEVATION_RIGHT", FieldType.Double);
                        GeoTools.CalculateField(log, overlatenEventsPath, "ELEVATION_RIGHT", "1");

                    }
                    else
                    {
                        // Other passes: routes2lines2 turns the overlaten routes into line and
                        // point classes in the elevation dataset. Their paths are remembered as
                        // the combined paths so cleanup can delete them after an erase renames the
                        // working copies.
                        referenceFolderName = "elevation";
                        var overlatenRoutesInputPath = $"{Variant.GdbPath}\\{referenceFolderName}\\{ConversionTerms.OverlatenRoutes}";
                        log.Info($"1a. Creating elevated_line_lines & elevated_line_point with routes2lines2 on {overlatenRoutesInputPath}");
                        overlatenRoutesFeatureClassName = "elevated_line_lines";
                        overlatenEventsFeatureClassName = "elevated_line_points";
                        overlatenRoutesPath = $"{Variant.GdbPath}\\{referenceFolderName}\\{overlatenRoutesFeatureClassName}";
                        overlatenEventsPath = $"{Variant.GdbPath}\\{referenceFolderName}\\{overlatenEventsFeatureClassName}";
                        overlatenLinesCombinedPath = overlatenRoutesPath;
                        overlatenEventsCombinedPath = overlatenEventsPath;
                        var result = PythonManager.PythonManager.RunAsync(log,
                            PythonTools.PythonTools.Instance.Get(Constants.Python.PythonModule.Swan, "routes2lines2").Tool,
                            new List<string> {
                                overlatenRoutesInputPath,
                                "false",
                                "true",
                            },
                            PythonManager.PythonManager.OverrideOutput).Result;
                        if (result == null || result.IsFailed)
                        {
                            log.Error($"Error when calling routes2lines2 on {ConversionTerms.OverlatenRoutes}");
                            throw new BaselineException($"Error when calling routes2lines2 on {ConversionTerms.OverlatenRoutes}");
                        }
                        log.Info($"1b. elevated_line_lines: Type={typeToSelect}");

                        // Filters the lines with a where clause built from typeToSelect, for
                        // example "TYPE = 1" in the groyne pass. A failure returns from the whole
                        // call, so no Baswaq run happens in this pass.
                        if (!GeoProcessor.RemoveRows(log, overlatenRoutesPath, $"TYPE = {typeToSelect}"))
                        {
                            log.Error($"Failed to select {typeToSelect} from {overlatenRoutesPath}, did not delete rows");
                            return;
                        }

                        using var overlatenLines = FeatureClassHelper.OpenFromPath(overlatenRoutesPath);
                        if (overlatenLines != null)
                        {
                            // The NUMBER values of the remaining lines become an IN list for the
                            // points; for example, values 4 and 7 give "NUMBER IN (4,7)". When no
                            // lines remain, every point row is deleted instead. Failures in either
                            // case are only logged.
                            var routeNumbers = overlatenLines.GetFieldValues("NUMBER");
                            log.Info($"1b. elevated_line_point: Selection based on NUMBER");
                            if (routeNumbers.Count > 0)
                            {
                                if (!GeoProcessor.RemoveRows(log, overlatenEventsPath, $"NUMBER IN ({string.Join(",", routeNumbers)})"))
                                {
                                    log.Error($"Failed to delete numbers from {overlatenEventsPath}");
                                }
                            }
                            else if (GeoTools.DeleteRows(log, overlatenEventsPath).IsFailed)
                            {
                                log.Error($"Failed to delete numbers from {overlatenEventsPath}");
                            }
                        }

                        // When flow-blocking polygons have records, both classes are erased with
                        // them into copies suffixed _erase. The later steps use those copies
                        // through the renamed feature class names.
                        var unGenerationBoundary = $"{Variant.GdbPath}\\models\\{DataProtocol.FlowblockingPolygons.DatasetName}";
                        if (DatasetHelper.Exists(unGenerationBoundary) && FeatureClassHelper.GetCount(unGenerationBoundary) > 0)
                        {
                            log.Info($"Swan 1012. Erase of {overlatenRoutesFeatureClassName} with {DataProtocol.FlowblockingPolygons.DatasetName}");
                            GeoTools.Erase(log, overlatenRoutesPath, unGenerationBoundary, overlatenRoutesPath + "_erase");
                            log.Info($"Swan 1012. Erase of {overlatenEventsFeatureClassName} with {DataProtocol.FlowblockingPolygons.DatasetName}");
                            GeoTools.Erase(log, overlatenEventsPath, unGenerationBoundary, overlatenEventsPath + "_erase");
                            overlatenRoutesFeatureClassName = overlatenRoutesFeatureClassName + "_erase";
                            overlatenEventsFeatureClassName = overlatenEventsFeatureClassName + "_erase";
                        }

                        // Rebuilt from the possibly suffixed names, so these paths point at the
                        // _erase copies when an erase ran.
                        overlatenRoutesPath = $"{Variant.GdbPath}\\{referenceFolderName}\\{overlatenRoutesFeatureClassName}";
                        overlatenEventsPath = $"{Variant.GdbPath}\\{referenceFolderName}\\{overlatenEventsFeatureClassName}";
                    }
                    // With a clip geometry, the routes are clipped into a _clip class in the same
                    // dataset. The export below opens that class by name instead of the unclipped
                    // one.
                    if (_clippingGeometry != null)
                    {
                        log.Debug($"Clip required on {overlatenRoutesFeatureClassName}");
                        overlatenRoutesFeatureClassName = overlatenRoutesFeatureClassName + "_clip";
                        overlatenRoutesPathClipped = $"{Variant.GdbPath}\\{referenceFolderName}\\{overlatenRoutesFeatureClassName}";

                        GeoTools.Clip(log, overlatenRoutesPath, _clippingFcPath, overlatenRoutesPathClipped, null, false);
                    }
                   log.Info($"5a. Generating in_overlaat_l files from {overlatenRoutesFeatureClassName}");
                    using var overlatenLinesGen = workspace.OpenDataset<FeatureClass>(overlatenRoutesFeatureClassName);
                    // Writes in_overlaat line files. The clip geometry is also passed here, on top
                    // of the Clip tool run above.
                    var recordCount = EsriGenerate.UnGeneratePolyline(log, overlatenLinesGen, null, _geometryPath, "in_overlaat", true, ConversionTerms.OverlatenRoutesAttributes, out unGenFileFullName, out ascFileFullName, _clippingGeometry);
                    // Kept because recordCount is reused for the point export and the point check
                    // needs both counts.
                    var lineCount = recordCount;
                    // An empty line export only warns, and so does the empty point export that
                    // follows it. An empty point export after exported lines stops the conversion.
                    if (recordCount == 0)
                    {
                        log.Warn($"in_overlaat_l has 0 records. Invalid for baswaq. Skipping this step");
                        
                    }
                    else
                    {
                        log.Debug($"5b. Exported to in_overlaat_l from {overlatenRoutesFeatureClassName} ({recordCount} records)");
                        baswaq.CodeTable.AddOverlatenRoutes(unGenFileFullName, ascFileFullName);
                        LogGenAndAscFiles(unGenFileFullName, overlatenRoutesFeatureClassName, ascFileFullName);
                    }
                    // Points are clipped the same way as the lines, into a _clip class opened
                    // below by name.
                    if (_clippingGeometry != null)
                    {
                        log.Debug($"Clip required on {overlatenEventsFeatureClassName}");
                        overlatenEventsFeatureClassName = overlatenEventsFeatureClassName + "_clip";
                        overlatenEventsPathClipped = $"{Variant.GdbPath}\\{referenceFolderName}\\{overlatenEventsFeatureClassName}";
                        GeoTools.Clip(log, overlatenEventsPath, _clippingFcPath, overlatenEventsPathClipped, null, false);
                    }
                    using var overlatenEventsPathCursor = workspace.OpenDataset<FeatureClass>(overlatenEventsFeatureClassName);
                    // Flow-blocking points are sorted by route id and crest elevation, and other
                    // points by the configured sort fields. The cursor is disposed explicitly on
                    // both the throwing path and the normal path.
                    RowCursor overlatenEventsSortedCursor = processFlowBlockingLines
                        ? FeatureClassHelper.SortTable(overlatenEventsPathCursor, $"{DataProtocol.RouteFeatClsProps.RouteIdFieldName},ELEVATION_CREST", true, "")
                        : FeatureClassHelper.SortTable(overlatenEventsPathCursor, ConversionTerms.OverlatenEventsSortFields, true, "");
                
                    log.Info($"5b. Generating in_overlaat_p files from {overlatenEventsFeatureClassName}");
                    recordCount = EsriGenerate.UnGeneratePoint(log, overlatenEventsSortedCursor, item, null, _geometryPath, "in_overlaat", true,
                        ConversionTerms.OverlatenEventsAttributes, out unGenFileFullName, out ascFileFullName, _clippingGeometry);
                    if (recordCount == 0 && lineCount == 0)
                    {
                        log.Warn($"in_overlaat_p has 0 records. Invalid for baswaq. Skipping this step");
                    }
                    else if (recordCount == 0)
                    {
                        log.Error($"in_overlaat_p has 0 records. Invalid for baswaq!");
                        overlatenEventsSortedCursor.Dispose();
                        throw new BaselineException($"in_overlaat_p has 0 records. Invalid for baswaq!");
                    }
                    else
                    {
                        log.Debug($"5b. Exported to in_overlaat_p from {overlatenEventsFeatureClassName} ({recordCount} records)");
                        baswaq.CodeTable.AddOverlatenEvents(unGenFileFullName, ascFileFullName);
                        LogGenAndAscFiles(unGenFileFullName, overlatenEventsFeatureClassName, ascFileFullName);
                    }

                    // The item counts as exported even when both exports were empty.
                    itemExported = true;
                    overlatenEventsSortedCursor.Dispose();
                    log.Info($"6. Now will delete all temporary featureclasses from OVERLATEN:");
                    // The flow-blocking pass deletes only the derived points and keeps the source
                    // lines in the models dataset, which now carry the added NUMBER and TYPE
                    // fields.
                    if (processFlowBlockingLines)
                    {
                        log.Info($"   {Path.GetFileName(overlatenEventsPath)}");
                        GeoTools.Delete(log, overlatenEventsPath);
                        if (overlatenEventsCombinedPath != string.Empty && overlatenEventsCombinedPath != overlatenEventsPath)
                        {
                            log.Info($"   {Path.GetFileName(overlatenEventsCombinedPath)}");
                            GeoTools.Delete(log, overlatenEventsCombinedPath);
                        }
                    }
                    else
                    {
                        // Deletes the current working classes. When an erase renamed them, the
                        // combined paths still hold the routes2lines2 output, and that is deleted
                        // too; for example, both elevated_line_points_erase and
                        // elevated_line_points go.
                        log.Info($"   {Path.GetFileName(overlatenRoutesPath)}, {Path.GetFileName(overlatenEventsPath)}");
                        GeoTools.Delete(log, overlatenRoutesPath);
                        GeoTools.Delete(log, overlatenEventsPath);
                        if (overlatenEventsCombinedPath != string.Empty && overlatenEventsCombinedPath != overlatenEventsPath)
                        {
                            log.Info($"   {Path.GetFileName(overlatenEventsCombinedPath)}, {Path.GetFileName(overlatenLinesCombinedPath)}");
                            GeoTools.Delete(log, overlatenEventsCombinedPath);
                            GeoTools.Delete(log, overlatenLinesCombinedPath);
                        }
                    }
                    // The clipped copies are only created when a clip geometry exists, so they are
                    // deleted under the same condition.
                    if (_clippingGeometry != null)
                    {
                        log.Info($"6. Now will delete temporary CLIPPED featureclasses from OVERLATEN:");
                        log.Info($"   {Path.GetFileName(overlatenEventsPathClipped)}, {Path.GetFileName(overlatenRoutesPathClipped)}");
                        GeoTools.Delete(log, overlatenEventsPathClipped);
                        GeoTools.Delete(log, overlatenRoutesPathClipped);
                    }
                    log.Info($"***** FINISHED: Procedure Overlaten");
                }

                // Output locations are not exported here. The Observations2 tool is called with
                // the variant path, an output_locations target under the geometry folder and the
                // run id, and a failure aborts the conversion.
                if (string.Compare(item, DataProtocol.OutputLocationsPoints.DatasetName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    log.Info($"6. Calling observations tool");
                    var result = PythonManager.PythonManager.RunAsync(log,
                        PythonTools.PythonTools.Instance.Get(Constants.Python.PythonModule.Swan, "Observations2").Tool,
                        ArcGIS.Desktop.Core.Geoprocessing.Geoprocessing.MakeValueArray(Variant.Path, _geometryPath + "\\output_locations", RunId),
                        null).Result;
                    if (result == null || result.IsFailed)
                    {
                        log.Error($"Error when calling Observations2 on {Variant.Name}");
                        throw new BaselineException($"Error when calling Observations2 on {Variant.Name}");
                    }
                }

                // River axes are exported in every pass that has the item. An empty export aborts
                // the conversion.
                if (string.Compare(item, ConversionTerms.RivierAssen, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using var rivierassenCursor = workspace.OpenDataset<FeatureClass>(item);
                    var recordCount = EsriGenerate.UnGeneratePolyline(log, rivierassenCursor, null, _geometryPath, "in_rivieras", false, null, out unGenFileFullName, out ascFileFullName, _clippingGeometry);
                    if (recordCount == 0)
                    {
                        log.Error($"in_rivieras_l has 0 records. Invalid for baswaq!");
                        throw new BaselineException($"in_rivieras_l has 0 records. Invalid for baswaq!");
                    }
                    log.Debug($"Exported to in_rivieras_l from {ConversionTerms.RivierAssen} ({recordCount} records)");
                    baswaq.CodeTable.AddRivierAssen(unGenFileFullName);
                    itemExported = true;
                }

                // Schot items are only flagged, and only in the pass that sets exportSchot.
                if (exportSchot)
                {
                    if (string.Compare(item, ConversionTerms.HoogwatervrijLijnen, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        hoogwatervrijLijn = true;
                        itemExported = true;
                    }

                    if (string.Compare(item, ConversionTerms.HoogwatervrijVlakken, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        hoogwatervrijVlak = true;
                        itemExported = true;
                    }


                    // Overlaten is excluded because its branch already logged its own files.
                    if (itemExported && string.Compare(item, Overlaten, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        LogGenAndAscFiles(unGenFileFullName, item, ascFileFullName);
                    }
                }
            }

            // Polygons take precedence. With polygons, their boundaries (merged with the lines
            // when both items were present) come from memory; with lines only, the line class is
            // opened directly.
            if (exportSchot)
            {
                FeatureClass hoogwatervrijFeatureClass = null;

                if (hoogwatervrijVlak)
                {
                    hoogwatervrijFeatureClass = MergeHoogwatervrijVlakken(hoogwatervrijLijn);
                }
                else if (hoogwatervrijLijn)
                {
                    hoogwatervrijFeatureClass = workspace.OpenDataset<FeatureClass>(ConversionTerms.HoogwatervrijLijnen);
                }

                if (hoogwatervrijFeatureClass != null)
                {
                    // An empty export disposes the feature class before aborting, since the
                    // dispose at the end of this block is not reached.
                    var recordCount = EsriGenerate.UnGeneratePolyline(log, hoogwatervrijFeatureClass, null, _geometryPath, "in_schot", false, null, out var unGenFileFullName, out var ascFileFullName, _clippingGeometry);
                    if (recordCount == 0)
                    {
                        log.Error($"in_schot_l has 0 records. Invalid for baswaq!");
                        hoogwatervrijFeatureClass.Dispose();
                        throw new BaselineException($"in_schot_l has 0 records. Invalid for baswaq!");
                    }
                    log.Debug($"Exported to in_schot_l from {ConversionTerms.RivierAssen} ({recordCount} records)");
                    baswaq.CodeTable.AddHoogwatervrij(unGenFileFullName);
                    log.Info($"Ungenerate file {unGenFileFullName} created for feature class {hoogwatervrijFeatureClass.GetDefinition().GetAliasName()}");
                }
                hoogwatervrijFeatureClass?.Dispose();

            }

            // Bottom heights are produced only when the terrain depth option was chosen and the
            // pass asks for them, which is the groyne pass.
            if (_processElevationTerrain & exportBodem)
            {
                FeatureClass bodemhoogteFeatureClass;
                if (_useZonalStatistics)
                {
                    log.Debug($"Use elevation interpolation option chosen, zonal statistics will be performed");
                    // terrainName selects the surface to sample, either the temporary terrain
                    // built by Convert or the default terrain.
                    bodemhoogteFeatureClass = await baswaq.InterpolateShapeBodemhoogteTerrainZonal(Variant.GdbPath, _bodemhoogteType, seaVariant, _clippingGeometry, terrainName);
                }
                else
                {
                    log.Debug($"Interpolate shape bodemhoogte, this will create bodemhoogte_punten in invoer.gdb");
                    bodemhoogteFeatureClass = await baswaq.InterpolateShapeBodemhoogteTerrain(Variant.GdbPath, _bodemhoogteType, seaVariant, _clippingGeometry, terrainName);
                }


                if (bodemhoogteFeatureClass != null)
                {
                    // Unlike the other exports, an empty bottom-height export is only logged, and
                    // the pass continues without registering it.
                    var recordCount = EsriGenerate.UnGenerateWaquaAttributes(log, bodemhoogteFeatureClass, _geometryPath, "in_bodemh", ConversionTerms.BodemhoogteAttributes, out var outputFileAttributes, _clippingGeometry);
                    if (recordCount == 0)
                    {
                        log.Error($"in_bodemh has 0 records. Invalid for baswaq!");
                    }
                    else
                    {
                        log.Debug($"Exported to in_bodemh from {ConversionTerms.RivierAssen} ({recordCount} records)");
                        baswaq.CodeTable.AddBodemhoogte(outputFileAttributes);
                        log.Info($"Attribute file {outputFileAttributes} created for bodemhoogte Terrain");
                    }
                }
                else
                {
                    log.Error($"Bodemhoogte featureclass not found, could not process bodemhoogte terrain");
                }

                bodemhoogteFeatureClass?.Dispose();
            }
            else if (!_processElevationTerrain)
            {
                log.Info($"NO bodemhoogte_punten in invoer.gdb will be created, the user didn't choose the option 'Depth from terr/raster'");
            }
            else
            {
                log.Info($"NO bodemhoogte_punten in invoer.gdb will be created, this only happens during Step 1 groyne");
            }

            // Runs Baswaq when there is anything to process. It writes the model input file, keeps
            // a copy of it with the pass suffix, executes, and deletes Baswaq's generated files.
            // It then turns a non-empty result string into an exception and renames the outputs.
            // For example, RunId "r1" in the groyne pass renames r1.fxw to r1_groyne.fxw and
            // ovlbw_l.gen to groyne_l.gen.
            if (_itemsToProcess.Count > 0 || _processElevationTerrain)
            {
                baswaq.CreateModelInputFile(RunId, _bodemhoogteType);
                string inputBaswaq = Path.Join(_roosterSourcePath, LocalSettings.Instance.BaswaqWaquaInputFile);
                string newInputBaswaq = Path.Join(_roosterSourcePath, $"{LocalSettings.Instance.BaswaqWaquaInputFile}.{newNameBaswaqOutput}");
                log.Info($"Swan 1012: Rename inputBaswaq file: {inputBaswaq} to {System.IO.Path.GetFileName(newInputBaswaq)}");
                // File.Copy and the two-argument File.Move throw when the target exists, so an
                // output left by an earlier run is deleted first.
                if (File.Exists(newInputBaswaq)) File.Delete(newInputBaswaq);
                File.Copy(inputBaswaq, newInputBaswaq);
                var result = baswaq.Execute();
                // Generated files are deleted before the result is checked, so they are removed
                // even when Baswaq reports an error.
                baswaq.DeleteGeneratedFiles();
                log.Info($"Baswaq generated files deleted in {_roosterDestinationPath}");
                if (!string.IsNullOrEmpty(result))
                {
                    throw new BaselineException(result);
                }
                string outputBaswaq = Path.Join(_geometryPath, RunId + ".fxw");
                string newOutputBaswaq = Path.Join(_geometryPath, $"{RunId}_{newNameBaswaqOutput}.fxw");
                log.Info($"Swan 1012: Rename outputBaswaq file: {outputBaswaq} to {System.IO.Path.GetFileName(newOutputBaswaq)}");
                if (File.Exists(newOutputBaswaq)) File.Delete(newOutputBaswaq);
                File.Move(outputBaswaq, newOutputBaswaq);

                string waqLen = Path.Join(_geometryPath, "ovlbw_l.asc");
                string genLen = Path.Join(_geometryPath, "ovlbw_l.gen");
                string newWaqLen = Path.Join(_geometryPath, newNameBaswaqOutput + "_l.asc");
                string newGenLen = Path.Join(_geometryPath, newNameBaswaqOutput + "_l.gen");
                log.Info($"Swan 1012: Rename asc/gen files: {System.IO.Path.GetFileNameWithoutExtension(genLen)} to {System.IO.Path.GetFileNameWithoutExtension(newGenLen)}");
                if (File.Exists(newWaqLen)) File.Delete(newWaqLen);
                File.Move(waqLen, newWaqLen);
                if (File.Exists(newGenLen)) File.Delete(newGenLen);
                File.Move(genLen, newGenLen);

                // Builds the feature classes for this pass from its renamed outputs, using the
                // pass label, the sea or land variant and the clip geometry.
                baswaq.GenerateInputFeatureClasses(newNameBaswaqOutput, seaVariant, _clippingGeometry);
            }
        }

        /// <summary>
        /// Uses a separate Baswaq instance only to create or open the invoer geodatabase, then
        /// points the configured layer file's layers at it. A failure to open it or to assign
        /// sources is logged and does not stop Convert.
        /// </summary>
        private void AddInvoerGdbToMap(bool seaVariant)
        {
            var baswaq = new Baswaq(log, Variant, _roosterSourcePath, _roosterDestinationPath, _geometryPath, _rgfFile, _swanFile);
            using var invoerGdb = baswaq.CreateAndOrOpenInvoerGdb(seaVariant);
            if (invoerGdb == null)
            {
                log.Error($"Failed to create and or open invoer GDB {seaVariant}");
                return;
            }

            try
            {
                MapHelper.AssignDataSourcesToLayers(log, invoerGdb, Variant, LocalSettings.Instance.BaswaqInvoerLayerFile);
                log.Info($"Datasources of {baswaq.WaquaGeodatabaseFileFullName} assigned to layers");
            }
            catch (Exception ex)
            {
                log.Error($"Failed to add invoer.gdb to map");
                log.Error(ex);
            }
        }

        /// <summary>
        /// Searches only the top level of the geometry folder. EndsWith is case-sensitive here, so
        /// a file ending in ".ASC" is kept.
        /// </summary>
        private void RemoveAscGenFiles()
        {
            foreach (var file in Directory.EnumerateFiles(_geometryPath).Where(f => f.EndsWith(".asc") || f.EndsWith(".gen")))
            {
                File.Delete(file);
            }
            log.Info("All .asc & .gen files deleted from geometry folder");
        }

        /// <summary>
        /// Logs only the names that were set, so an export that produced only one of the two files
        /// writes one line.
        /// </summary>
        private void LogGenAndAscFiles(string unGenFileFullName, string item, string ascFileFullName)
        {
            if (!string.IsNullOrEmpty(unGenFileFullName))
            {
                log.Info($"Ungenerate file {unGenFileFullName} created for feature class {item}");
            }

            if (!string.IsNullOrEmpty(ascFileFullName))
            {
                log.Info($"Attribute file {ascFileFullName} created for feature class {item}");
            }
        }

        /// <summary>
        /// Turns the 'hwatvrij' polygons into boundary lines in memory, merges them with the
        /// hoogwatervrij lines when those were also selected, and returns the result opened from
        /// memory. It returns null when the filtered polygons cannot be opened, and the caller
        /// disposes what it gets.
        /// </summary>
        private FeatureClass MergeHoogwatervrijVlakken(bool hoogwatervrijLijnen)
        {
            FeatureClass resultingFeatureClass = null;

            var hoogwatervrijFeatureClassName = Variant.GdbPath + "\\" + ConversionTerms.HoogwatervrijVlakken;
            var filteredPolygonFeaturesName = $@"memory\{ConversionTerms.HoogwatervrijVlakken}_filtered";

            // Only polygons whose CHARACTERISTICS value equals 'hwatvrij' become schot lines.
            string whereClause = $"CHARACTERISTICS = 'hwatvrij'";
            GeoTools.Select(log, hoogwatervrijFeatureClassName, filteredPolygonFeaturesName, whereClause);
            log.Info($"Filtered feature class {hoogwatervrijFeatureClassName} with expression {whereClause}");

            var lineName = $"{ConversionTerms.HoogwatervrijVlakken}_to_lijnen";
            using var polygonFeaturesFromMemory = DatasetHelper.OpenFromMemory<FeatureClass>(filteredPolygonFeaturesName);
            if (polygonFeaturesFromMemory != null)
            {
                // An empty polyline class with the polygons' spatial reference receives the
                // appended boundaries.
                GeoTools.CreateFeatureClass(log, "memory", lineName, string.Empty, "POLYLINE", polygonFeaturesFromMemory.GetDefinition().GetSpatialReference());

                var lineFeatureClassName = Path.Join("memory", lineName);
                // A failed append is only logged. The empty line class is still returned or
                // merged, and an empty export then aborts in the caller.
                if (GeoProcessor.AppendAsBoundary(log, filteredPolygonFeaturesName, lineFeatureClassName))
                {
                    log.Info($"Appended lines from polygon feature class {filteredPolygonFeaturesName}");
                }
                else
                {
                    log.Error($"Failed to append {filteredPolygonFeaturesName} boundaries to {lineFeatureClassName}");
                }

                if (hoogwatervrijLijnen)
                {
                    var hoogwatervrijLijnenName = string.Format($@"{Variant.GdbPath}\{ConversionTerms.HoogwatervrijLijnen}");
                    var derivedLinesName = string.Format($@"memory\{lineName}");
                    var mergedFeatureClassName = string.Format($@"memory\{ConversionTerms.HoogwatervrijVlakken}_lijnen_merged");

                    // The lines from the geodatabase root and the derived boundaries are merged
                    // into one in-memory class, which is what gets exported.
                    GeoTools.Merge(log, new List<string> { hoogwatervrijLijnenName, derivedLinesName },
                        mergedFeatureClassName);
                    log.Info($"Merged feature classes {hoogwatervrijLijnenName} and {derivedLinesName} to {mergedFeatureClassName}");

                    resultingFeatureClass = DatasetHelper.OpenFromMemory<FeatureClass>(mergedFeatureClassName);
                }
                else
                {
                    resultingFeatureClass = DatasetHelper.OpenFromMemory<FeatureClass>(lineFeatureClassName);
                }
            }

            return resultingFeatureClass;
        }
    }
}
