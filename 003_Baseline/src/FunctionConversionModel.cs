using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Baseline
{
    /// <summary>
    /// Conversion of the active variant to SWAN model input, with the parameters of the SWAN dialog
    /// (FunctionConversionModelUI): [0] variant folder, [1] model name, [2] folder of the SWAN input
    /// file, [3] SWAN input file, [4] datasets to convert, [5] elevation model name, [6] elevation
    /// interpolation, [7] clip feature class or null. The chosen datasets are exported for baswaq, which
    /// turns them into model files on the grid of the SWAN file; these are read back into invoer.gdb.
    /// WAQUA and Delft3D take the older dialog's list (FunctionConversionModelUI.Legacy.cs) on a variant of the older
    /// protocol: [2] the model's grid folder, [3] its RGF file, which is baswaq's grid, [6] the bed-level type, [7] water
    /// levels and [8] the water-level model; they export the older datasets, with the measuring points, wells, river
    /// kilometres, structures and roughness beside them, and WriteToListFile saves the list for a batch.
    /// </summary>
    public class FunctionConversionModel : BaselineFunction
    {
        /// <summary>Key of the weirs ("overlaten") in the dataset selection.</summary>
        public const string Overlaten = "overlaten";

        private readonly string _variant;
        private readonly string _modelName;
        private readonly string _swanFolder;
        private readonly string _swanFile;
        private readonly Dictionary<string, bool> _datasets;
        private readonly string _elevationModel;
        private readonly bool _zonalInterpolation;
        private readonly IFeatureClass _clipFeatureClass;
        private readonly bool _older;
        private readonly string _gridFile;
        private readonly string _bodemhoogteType = DataProtocol.BodemhoogteTypes[0];
        private readonly ModelType _modelType;
        private readonly bool _waterlevels;
        private readonly string _waterlevelModel;

        public FunctionConversionModel(ModelType modelType, object parameters)
            : base(modelType, 5)
        {
            var list = (List<object>)parameters;
            _variant = (string)list[0];
            _modelName = (string)list[1];
            _swanFolder = (string)list[2];
            _datasets = (Dictionary<string, bool>)list[4];
            _elevationModel = (string)list[5];
            _older = modelType != ModelType.Swan;
            _modelType = modelType;
            if (_older)
            {
                _gridFile = (string)list[3];
                _bodemhoogteType = (string)list[6];
                _waterlevels = (bool)list[7];
                _waterlevelModel = (string)list[8];
                return;
            }
            _swanFile = (string)list[3];
            _zonalInterpolation = (bool)list[6];
            _clipFeatureClass = (IFeatureClass)list[7];
        }

        /// <summary>
        /// Saves the older dialog's values as the variant's WAQUA or Delft3D list, read back by that dialog's batch path: run
        /// id, grid folder, RGF file, the chosen datasets, the terrain and its bed-level type when chosen, and the water-level
        /// prefix and model when water levels are.
        /// </summary>
        public void WriteToListFile()
        {
            LegacyDataProtocol dp = GeoDatabaseHelper.DataProtocol;
            var list = new List<string> { _modelName, _swanFolder, _gridFile };
            foreach (KeyValuePair<string, bool> dataset in _datasets)
                if (dataset.Value)
                    list.Add(dataset.Key);
            if (_elevationModel == dp.Elevationmodels.BodemHoogteElevationmodelName + dp.Elevationmodels.Terrain)
                list.AddRange(new[] { _elevationModel, _bodemhoogteType });
            if (_waterlevels)
                list.AddRange(new[] { dp.Elevationmodels.WaterLevelModelPrefix, _waterlevelModel });
            if (_modelType == ModelType.Delft3D)
                GeoDatabaseHelper.WriteDelft3DListFile(_variant, list);
            else
                GeoDatabaseHelper.WriteWaquaListFile(_variant, list);
        }

        public void Validate()
        {
            if (_older)
            {
                GeoDatabaseHelper.CheckActiveVariant(_variant);
                if (!File.Exists(_gridFile))
                    throw new BaselineException("The grid file " + _gridFile + " does not exist.");
                return;
            }
            VariantDataHelper.CheckActiveVariant(_variant);
            if (!File.Exists(_swanFile) || !new SwanData(_swanFile).IsValid())
                throw new BaselineException("The SWAN input file " + _swanFile + " is not valid.");
        }

        public override void Execute()
        {
            ReportProgress();
            string functionLoggerName = Baseline.Log.ActivateFunctionLogger(GetType().Name, _older ? GeoDatabaseHelper.LogPath(_variant) : VariantDataHelper.LogPath(_variant));
            Baseline.Log.Info(EnumLogType.Function, "Function logging now continues at this path: " + functionLoggerName);
            Baseline.Log.Info(EnumLogType.Function, string.Format("Function activated at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
            bool seaVariant = VariantDataHelper.IsSeaVariant(_variant);

            // As in the RGF conversion, only the first geometry of the clipping feature class is used.
            IGeometry clippingGeometry = null;
            if (_clipFeatureClass != null)
                clippingGeometry = FeatureClassHelper.ReadFirstGeoemtryFromFeatureClass(_clipFeatureClass);

            // The rooster geodatabase, the baswaq input and its log stay in the folder of the SWAN file; the exported
            // datasets and the model files baswaq makes of them are in its geometry folder, read back into invoer.gdb.
            string invoerPath = Path.Combine(_swanFolder, _older ? GeoDatabaseHelper.DataProtocol.DirectoryNames.Invoer : DataProtocol.Directories.Invoer);
            Directory.CreateDirectory(invoerPath);
            var baswaq = new Baswaq(Baseline, _variant, _swanFolder, _swanFolder, invoerPath, _older ? _gridFile : new SwanData(_swanFile).GridFilenameRgf, _swanFile);
            IWorkspace workspace = _older ? GeoDatabaseHelper.OpenBaselineGDB(_variant) : GdbWorkspaceHelper.OpenBaselineGdb(_variant);
            ExportDatasets(baswaq, workspace, invoerPath, clippingGeometry);
            ReportProgress();

            // Bed levels are interpolated on the points of the rooster geodatabase only when the depth option chose the terrain.
            if (_elevationModel == (_older ? GeoDatabaseHelper.DataProtocol.Elevationmodels.BodemHoogteElevationmodelName + GeoDatabaseHelper.DataProtocol.Elevationmodels.Terrain
                : DataProtocol.Elevationmodel.TerrainElevationmodelName + DataProtocol.Elevationmodel.Terrain))
            {
                IFeatureClass bodemhoogte = _zonalInterpolation
                    ? baswaq.InterpolateShapeBodemhoogteTerrainZonal(workspace.PathName, _bodemhoogteType, seaVariant, clippingGeometry)
                    : baswaq.InterpolateShapeBodemhoogteTerrain(workspace.PathName, _bodemhoogteType, seaVariant, clippingGeometry);
                string ascFileFullName;
                if (EsriGenerate.UnGenerateWaquaAttributes(bodemhoogte, invoerPath, "in_bodemh", new List<string> { Baswaq.WaquaBodemhoogteFieldName }, out ascFileFullName, clippingGeometry) > 0)
                    baswaq.CodeTable.AddBodemhoogte(ascFileFullName);
                else
                    Baseline.Log.Error(EnumLogType.Function, "in_bodemh has 0 records. Invalid for baswaq!");
            }
            ReportProgress();

            baswaq.CreateModelInputFile(_modelName, _bodemhoogteType);
            string error = baswaq.Execute();
            baswaq.DeleteGeneratedFiles();
            if (!string.IsNullOrEmpty(error))
                throw new BaselineException(error);
            ReportProgress();

            baswaq.GenerateInputFeatureClasses(seaVariant, clippingGeometry);
            ReportProgress();
            Baseline.Log.Info(EnumLogType.Function, string.Format("Function successfully finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
            Baseline.Log.FinishFunctionLogger();
        }

        /// <summary>
        /// Writes the chosen datasets as ungenerate (and attribute) files into the geometry folder and enters each file in
        /// baswaq's code table: river-bed zones as sections (dissolved into one polygon, ACTIEF = 1), the weirs' routes
        /// and events, the river centre lines, output locations, and the flow-blocking lines and 'hwatvrij' polygon
        /// outlines together as one high-water-free line file. The older roughness is no input of baswaq and goes beside
        /// it: the polygons cut with the u and v cells of the grid's rooster geodatabase (made by the RGF conversion in the
        /// grid folder), each piece with its cell and its share of that cell, the lines and points as they are.
        /// </summary>
        private void ExportDatasets(Baswaq baswaq, IWorkspace workspace, string invoerPath, IGeometry clip)
        {
            string unGen, asc;
            int count;
            LegacyDataProtocol dp = GeoDatabaseHelper.DataProtocol;
            string sectiesName = _older ? dp.Secties.Name : DataProtocol.RiverBedZones.DatasetName;
            string routesName = _older ? dp.OverlatenRoutes.Name : DataProtocol.WeirsRoutes.DatasetName;
            string eventsName = _older ? dp.OverlatenEvents.Name : DataProtocol.WeirsEvents.DatasetName;
            string routeIdName = _older ? dp.HoogtelijnenRouteProps.RouteIdFieldName : DataProtocol.RouteFeatClsProps.RouteIdFieldName;
            string assenName = _older ? dp.RivierAssen.Name : DataProtocol.RiverCenterLines.DatasetName;
            string uitvoerName = _older ? dp.Uitvoerlocaties.Name : DataProtocol.OutputLocationsPoints.DatasetName;
            if (Chosen(sectiesName))
            {
                string dissolved = @"IN_MEMORY\secties_dissolved";
                IFeatureClass secties = Baseline.GeoProcessor.Dissolve(FeatureClassHelper.GetPathName(FeatureClassHelper.OpenFeatureClass(workspace, sectiesName)), null, dissolved);
                Baseline.GeoProcessor.AddFieldToFeatureClassVoid(secties, "ACTIEF", "LONG", 0);
                IFeatureCursor update = secties.Update(null, false);
                for (IFeature feature = update.NextFeature(); feature != null; feature = update.NextFeature())
                {
                    feature.set_Value(secties.FindField("ACTIEF"), 1);
                    update.UpdateFeature(feature);
                }
                int rings;
                count = EsriGenerate.UnGeneratePolygon(secties, invoerPath, "in_sectie", true, new List<string> { "ACTIEF" }, out unGen, out asc, out rings, clip);
                if (rings > 1)
                    throw new BaselineException("Featureclass " + sectiesName + " has more than 1 exterior ring, invalid for baswaq!");
                if (count == 0)
                    throw new BaselineException("in_sectie_v has 0 records. Invalid for baswaq!");
                baswaq.CodeTable.AddSecties(unGen, asc);
            }
            if (Chosen(Overlaten))
            {
                IFeatureClass routes = FeatureClassHelper.OpenFeatureClass(workspace, routesName);
                if (EsriGenerate.UnGeneratePolyline(routes, routeIdName, invoerPath, "in_overlaat", true, new List<string> { routeIdName }, out unGen, out asc, clip) > 0)
                    baswaq.CodeTable.AddOverlatenRoutes(unGen, asc);
                else
                    Baseline.Log.Warn(EnumLogType.Function, "in_overlaat_l has 0 records. Invalid for baswaq. Skipping this step");
                IFeatureClass events = FeatureClassHelper.OpenRoutePointEventFeatureClass(workspace, routesName, workspace, eventsName);
                if (EsriGenerate.UnGeneratePoint(events.Search(null, true), eventsName, null, invoerPath, "in_overlaat", true, _older ? OlderOverlatenEventsAttributes : OverlatenEventsAttributes, out unGen, out asc, clip) == 0)
                    throw new BaselineException("in_overlaat_p has 0 records. Invalid for baswaq!");
                baswaq.CodeTable.AddOverlatenEvents(unGen, asc);
            }
            if (Chosen(assenName))
            {
                IFeatureClass rivierassen = FeatureClassHelper.OpenFeatureClass(workspace, assenName);
                // The older dialog ticks the river axes with the weirs, also where the variant has none.
                if (rivierassen == null || EsriGenerate.UnGeneratePolyline(rivierassen, null, invoerPath, "in_rivieras", false, null, out unGen, out asc, clip) == 0)
                    throw new BaselineException("in_rivieras_l has 0 records. Invalid for baswaq!");
                baswaq.CodeTable.AddRivierAssen(unGen);
            }
            ExportPoints(workspace, uitvoerName, invoerPath, "in_uitvoer", baswaq.CodeTable.AddUitvoerlocaties, clip);
            // The datasets only the older dialog offers (WAQUA and Delft3D).
            ExportPoints(workspace, dp.Meetpunten.Name, invoerPath, "in_meetpunt", baswaq.CodeTable.AddMeetpunten, clip);
            ExportPoints(workspace, dp.BronnenPutten.Name, invoerPath, "in_bronput", baswaq.CodeTable.AddBronnenPutten, clip);
            ExportPoints(workspace, dp.RivierKilometerPunten.Name, invoerPath, "in_rivierkm", baswaq.CodeTable.AddRivierKilometerPunten, clip);
            ExportPoints(workspace, dp.Kunstwerken.Name, invoerPath, "in_kunstwerk", baswaq.CodeTable.AddKunstwerken, clip);
            if (Chosen(dp.RivierKilometerLijnen.Name) && EsriGenerate.UnGeneratePolyline(FeatureClassHelper.OpenFeatureClass(workspace, dp.RivierKilometerLijnen.Name), null, invoerPath, "in_rivierkm", true, null, out unGen, out asc, clip) > 0)
                baswaq.CodeTable.AddRivierKilometerLijnen(unGen, asc);
            IFeatureClass hoogwatervrij = _older
                ? HoogwatervrijLijnen(workspace, dp.HoogwatervrijLijnen.Name, dp.HoogwatervrijVlakken.Name, "KENMERK", Chosen(dp.HoogwatervrijLijnen.Name), Chosen(dp.HoogwatervrijVlakken.Name))
                : HoogwatervrijLijnen(workspace, DataProtocol.FlowblockingLines.DatasetName, DataProtocol.FlowblockingPolygons.DatasetName, "CHARACTERISTICS", Chosen(DataProtocol.FlowblockingLines.DatasetName), Chosen(DataProtocol.FlowblockingPolygons.DatasetName));
            if (hoogwatervrij != null)
            {
                if (EsriGenerate.UnGeneratePolyline(hoogwatervrij, null, invoerPath, "in_schot", false, null, out unGen, out asc, clip) == 0)
                    throw new BaselineException("in_schot_l has 0 records. Invalid for baswaq!");
                baswaq.CodeTable.AddHoogwatervrij(unGen);
            }
            if (Chosen(dp.RuwheidVlakken.Name))
            {
                EsriGenerate.UnGenerateWaquaAttributes(baswaq.IntersectRoosUPolygons(workspace, "Shape_Area", "PERCENTAGE"), invoerPath, "in_ruwheid_u", RuwheidAttributes, out asc, clip);
                EsriGenerate.UnGenerateWaquaAttributes(baswaq.IntersectRoosVPolygons(workspace, "Shape_Area", "PERCENTAGE"), invoerPath, "in_ruwheid_v", RuwheidAttributes, out asc, clip);
            }
            if (Chosen(dp.RuwheidLijnen.Name))
                EsriGenerate.UnGeneratePolyline(FeatureClassHelper.OpenFeatureClass(workspace, dp.RuwheidLijnen.Name), null, invoerPath, "in_ruwheid", true, null, out unGen, out asc, clip);
            if (Chosen(dp.RuwheidPunten.Name))
                EsriGenerate.UnGeneratePoint(FeatureClassHelper.OpenFeatureClass(workspace, dp.RuwheidPunten.Name).Search(null, true), dp.RuwheidPunten.Name, null, invoerPath, "in_ruwheid", true, null, out unGen, out asc, clip);
        }

        /// <summary>A roughness piece's grid cell, roughness code and share of the cell.</summary>
        private static readonly List<string> RuwheidAttributes = new List<string> { Baswaq.MCoordFieldName, Baswaq.NCoordFieldName, "RUWHEIDSCODE", "PERCENTAGE" };

        /// <summary>The crest, left, right, type, slopes, width and roughness of the weir events, in baswaq's order.</summary>
        private static readonly List<string> OverlatenEventsAttributes = new List<string>
        {
            "ELEVATION_CREST", "ELEVATION_LEFT", "ELEVATION_RIGHT", "TYPE", "SLOPE_LEFT", "SLOPE_RIGHT", "CREST_WIDTH", "ROUGHNESS_CODE"
        };

        /// <summary>The older weir events' fields, in the same order.</summary>
        private static readonly List<string> OlderOverlatenEventsAttributes = new List<string>
        {
            "kruinhoogte", "linkerhoogte", "rechterhoogte", "type", "taludhellinglinks", "taludhellingrechts", "kruinbreedte", "ruwheidscode"
        };

        /// <summary>A chosen point dataset as ungenerate and attribute files, entered in the code table when it has points.</summary>
        private void ExportPoints(IWorkspace workspace, string dataset, string invoerPath, string fileName, Action<string, string> add, IGeometry clip)
        {
            string unGen, asc;
            if (Chosen(dataset) && EsriGenerate.UnGeneratePoint(FeatureClassHelper.OpenFeatureClass(workspace, dataset).Search(null, true), dataset, null, invoerPath, fileName, true, null, out unGen, out asc, clip) > 0)
                add(unGen, asc);
        }

        private bool Chosen(string dataset)
        {
            bool chosen;
            return _datasets.TryGetValue(dataset, out chosen) && chosen;
        }

        /// <summary>
        /// The chosen flow-blocking lines and the outlines of the flow-blocking polygons marked 'hwatvrij' in one line
        /// class of the scratch geodatabase, or null when neither is chosen.
        /// </summary>
        private static IFeatureClass HoogwatervrijLijnen(IWorkspace workspace, string linesName, string polygonsName, string kenmerkField, bool lines, bool polygons)
        {
            if (!lines && !polygons)
                return null;
            IWorkspace scratch = GdbWorkspaceHelper.ReturnFileGdbDefaultScratchWorkspace();
            const string name = "hoogwatervrij_lijnen";
            if (FeatureClassHelper.ExistsFeatureClass(scratch, name))
                FeatureClassHelper.DeleteFeatureClass(Path.Combine(scratch.PathName, name));
            IFeatureClass source = FeatureClassHelper.OpenFeatureClass(workspace, linesName);
            IFeatureClass result = FeatureClassHelper.CreateFeatureClass(scratch, ((IGeoDataset)source).SpatialReference, name, esriGeometryType.esriGeometryPolyline);
            IFeatureCursor insert = result.Insert(true);
            if (lines)
            {
                IFeatureCursor cursor = source.Search(null, false);
                for (IFeature feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
                    Insert(result, insert, feature.ShapeCopy);
            }
            if (polygons)
            {
                IFeatureClass vlakken = FeatureClassHelper.OpenFeatureClass(workspace, polygonsName);
                IFeatureCursor cursor = vlakken.Search(new QueryFilterClass { WhereClause = kenmerkField + " = 'hwatvrij'" }, false);
                for (IFeature feature = cursor.NextFeature(); feature != null; feature = cursor.NextFeature())
                {
                    var rings = (IGeometryCollection)feature.ShapeCopy;
                    var outline = new PolylineClass();
                    object missing = Type.Missing;
                    for (int i = 0; i < rings.GeometryCount; i++)
                    {
                        var path = new PathClass();
                        path.AddPointCollection((IPointCollection)rings.get_Geometry(i));
                        ((IGeometryCollection)outline).AddGeometry(path, ref missing, ref missing);
                    }
                    Insert(result, insert, outline);
                }
            }
            insert.Flush();
            return result;
        }

        private static void Insert(IFeatureClass featureClass, IFeatureCursor cursor, IGeometry shape)
        {
            IFeatureBuffer buffer = featureClass.CreateFeatureBuffer();
            buffer.Shape = shape;
            cursor.InsertFeature(buffer);
        }

        private void ReportProgress()
        {
            Progress++;
            if (ProgressUpdate != null)
                ProgressUpdate(Progress);
        }
    }
}
