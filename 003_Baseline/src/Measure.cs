using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Localization;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    /// <summary>
    /// A measure to assimilate into a variant. Its erase list names polygon classes "erase_&lt;name&gt;" of the measure (in
    /// its erase_polygons dataset) whose area is erased from the variant's class &lt;name&gt; (or &lt;name&gt;_routes); its
    /// append list names classes of the measure appended to the variant's class of the same name (a route class with
    /// its events). A list line may carry a path before the class name; "_events" lines are left out (events follow
    /// their routes) and "elevation_raster" is kept for the sea variant's mosaic.
    /// </summary>
    public class Measure
    {
        private readonly BaselineSystem _baseline = BaselineSystem.GetInstance();

        public Measure(string measurePath, string variantPath)
        {
            Path = measurePath;
            VariantPath = variantPath;
            EraseList = new List<MeasureObject>();
            AppendList = new List<MeasureObject>();
            List<string> lines;
            if (VariantDataHelper.ReadEraseListFile(measurePath, out lines, false)) EraseList = ToMeasureObjects(lines.Skip(1), true);
            if (VariantDataHelper.ReadAppendListFile(measurePath, out lines, false)) AppendList = ToMeasureObjects(lines.Skip(1), false);
        }

        public Measure(string temporaryVariantPath, string targetVariantPath, List<MeasureObject> eraseList, List<MeasureObject> appendList)
        {
            Path = temporaryVariantPath;
            VariantPath = targetVariantPath;
            EraseList = eraseList;
            AppendList = appendList;
        }

        public string Name { get { return System.IO.Path.GetFileName(Path.TrimEnd('\\', '/')); } }

        public string Path { get; private set; }

        /// <summary>The variant the measure is assimilated into.</summary>
        public string VariantPath { get; set; }

        public bool OperateOnTemporaryVariant { get; set; }

        public bool TerrainPresent { get; set; }

        public List<MeasureObject> EraseList { get; private set; }

        public List<MeasureObject> AppendList { get; private set; }

        public bool IsValid { get; private set; }

        private const string ErasePrefix = "erase_";
        private const string ElevationRaster = "elevation_raster";

        /// <summary>The class names of the list lines; the variant's class of an erase line is found in the variant.</summary>
        private List<MeasureObject> ToMeasureObjects(IEnumerable<string> lines, bool erase)
        {
            var variant = Directory.Exists(GdbWorkspaceHelper.ReturnFgdbPath(VariantPath)) ? (IWorkspace2)GdbWorkspaceHelper.OpenBaselineGdb(VariantPath) : null;
            var list = new List<MeasureObject>();
            foreach (var raw in lines)
            {
                var line = raw.Trim('\t', '\r', ' ');
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var name = line.Substring(line.LastIndexOfAny(new[] { '/', '\\' }) + 1);
                if (name.EndsWith("_events", StringComparison.OrdinalIgnoreCase)) continue;
                var variantName = name;
                if (erase && name.StartsWith(ErasePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    variantName = name.Substring(ErasePrefix.Length);
                    if (variant != null && !variant.get_NameExists(esriDatasetType.esriDTFeatureClass, variantName)
                        && variant.get_NameExists(esriDatasetType.esriDTFeatureClass, variantName + "_routes"))
                        variantName += "_routes";
                }
                bool partOfTerrain = DataProtocol.GetDatasetPropertiesByDatasetName(variantName).FeatureDatasetName
                    .Equals(DataProtocol.Elevationmodel.TerrainFeatureDatasetname, StringComparison.OrdinalIgnoreCase);
                list.Add(new MeasureObject(line, name, variantName, variantName.EndsWith("_routes", StringComparison.OrdinalIgnoreCase), partOfTerrain));
            }
            return list;
        }

        /// <summary>
        /// Erase lines must name an "erase_" class of the measure whose target the variant holds; append lines a class of the
        /// measure (the sea variant's elevation raster is mosaicked, not appended).
        /// </summary>
        public void Validate(bool seaVariant)
        {
            IsValid = true;
            if (!Directory.Exists(GdbWorkspaceHelper.ReturnFgdbPath(Path)))
            {
                _baseline.Log.Error(EnumLogType.Output, string.Format(Baseline_Core.ErrorMeasureNotFound, Path));
                IsValid = false;
                return;
            }
            var measureWorkspace = (IWorkspace2)GdbWorkspaceHelper.OpenBaselineGdb(Path);
            var variantWorkspace = (IWorkspace2)GdbWorkspaceHelper.OpenBaselineGdb(VariantPath);
            foreach (var item in AppendList.Where(i => !(seaVariant && i.MeasureFeatureClassName == ElevationRaster)))
            {
                if (!measureWorkspace.get_NameExists(esriDatasetType.esriDTAny, item.MeasureFeatureClassName))
                    Invalid(string.Format(Baseline_Core.ErrorFeatureClassNotExist, item.MeasureFeatureClassName));
            }
            foreach (var item in EraseList)
            {
                if (!item.MeasureFeatureClassName.StartsWith(ErasePrefix, StringComparison.OrdinalIgnoreCase))
                    Invalid(DataProtocol.Files.EraseList + ": " + item.MeasureFeatureClassName);
                else if (!measureWorkspace.get_NameExists(esriDatasetType.esriDTFeatureClass, item.MeasureFeatureClassName))
                    Invalid(string.Format(Baseline_Core.ErrorFeatureClassNotExist, item.MeasureFeatureClassName));
                else if (!variantWorkspace.get_NameExists(esriDatasetType.esriDTFeatureClass, item.VariantFeatureClassName))
                    Invalid(string.Format(Baseline_Core.ErrorFeatureClassNotExist, item.VariantFeatureClassName));
            }
        }

        private void Invalid(string message)
        {
            _baseline.Log.Error(EnumLogType.Output, Name + ": " + message);
            IsValid = false;
        }

        /// <summary>The check may be skipped when asked and the measure's last protocol check succeeded.</summary>
        public bool CanProtocolCheckBeSkipped(bool skipFlag)
        {
            var logFile = System.IO.Path.Combine(VariantDataHelper.LogPath(Path), DataProtocol.Files.ProtocolCheckLogFile);
            return skipFlag && File.Exists(logFile) && new CheckScript(CheckScriptType.ProtocolCheck, VariantType.Measure, Path).IsExecutionSuccessfull();
        }

        public bool ProtocolCheck()
        {
            return GeoProcessor.CheckVariantOrMeasure(CheckScriptType.ProtocolCheck, VariantType.Measure, Path);
        }

        /// <summary>
        /// Erases the area of each erase class from its variant class (a route class then loses the events of the routes
        /// gone), then appends the append classes (a route class with its events). On a temporary variant the erase
        /// polygons are appended to it as well, so that the combined measure carries them.
        /// </summary>
        public void Execute()
        {
            var gp = _baseline.GeoProcessor;
            var measureWorkspace = (IFeatureWorkspace)GdbWorkspaceHelper.OpenBaselineGdb(Path);
            var variantWorkspace = (IFeatureWorkspace)GdbWorkspaceHelper.OpenBaselineGdb(VariantPath);

            foreach (var item in EraseList.Where(i => !i.MeasureFeatureClassName.Equals(DataProtocol.MeasureBoundary.DatasetName, StringComparison.OrdinalIgnoreCase)))
            {
                var eraseClass = measureWorkspace.OpenFeatureClass(item.MeasureFeatureClassName);
                var variantClass = variantWorkspace.OpenFeatureClass(item.VariantFeatureClassName);
                if (OperateOnTemporaryVariant)
                {
                    if (((IWorkspace2)variantWorkspace).get_NameExists(esriDatasetType.esriDTFeatureClass, item.MeasureFeatureClassName))
                        gp.Append(FeatureClassHelper.GetPathName(eraseClass), FeatureClassHelper.GetPathName(variantWorkspace.OpenFeatureClass(item.MeasureFeatureClassName)));
                    else
                        FeatureClassHelper.CopyFeatureClass((IWorkspace)measureWorkspace, (IWorkspace)variantWorkspace, item.MeasureFeatureClassName);
                }
                var variantClassPath = FeatureClassHelper.GetPathName(variantClass);
                var erased = variantClassPath + "_erased";
                _baseline.Log.Info(EnumLogType.Output, Name + ": erasing " + item.MeasureFeatureClassName + " from " + item.VariantFeatureClassName);
                gp.Erase(variantClass, eraseClass, erased);
                gp.AppendRecordsToDatasetDeletingFirst(new List<string> { erased }, variantClassPath);
                gp.Delete(erased);
                if (item.IsRoute) KeepEventsOfRoutes((IWorkspace)variantWorkspace, item.VariantFeatureClassName);
            }

            foreach (var item in AppendList.Where(i => i.MeasureFeatureClassName != ElevationRaster))
            {
                var measureClass = measureWorkspace.OpenFeatureClass(item.MeasureFeatureClassName);
                var variantClass = variantWorkspace.OpenFeatureClass(item.VariantFeatureClassName);
                _baseline.Log.Info(EnumLogType.Output, Name + ": appending " + item.MeasureFeatureClassName + " to " + item.VariantFeatureClassName);
                gp.Append(FeatureClassHelper.GetPathName(measureClass), FeatureClassHelper.GetPathName(variantClass));
                if (item.IsRoute)
                {
                    var events = EventsOf(item.MeasureFeatureClassName);
                    if (((IWorkspace2)measureWorkspace).get_NameExists(esriDatasetType.esriDTTable, events))
                        gp.Append(GdbWorkspaceHelper.ReturnFgdbPath(Path) + "\\" + events, GdbWorkspaceHelper.ReturnFgdbPath(VariantPath) + "\\" + EventsOf(item.VariantFeatureClassName));
                }
            }

            if (TerrainPresent && !OperateOnTemporaryVariant && EraseList.Concat(AppendList).Any(i => i.PartOfTerrain))
            {
                gp.TerrainBuild(GdbWorkspaceHelper.ReturnFgdbPath(VariantPath) + "\\" + DataProtocol.Elevationmodel.TerrainFeatureDatasetname + "\\" + DataProtocol.Elevationmodel.TerrainElevationmodelName);
            }
        }

        private static string EventsOf(string routes)
        {
            return routes.Substring(0, routes.Length - "_routes".Length) + "_events";
        }

        /// <summary>Deletes the events whose route is no longer in the route class.</summary>
        private void KeepEventsOfRoutes(IWorkspace workspace, string routes)
        {
            var events = EventsOf(routes);
            if (!((IWorkspace2)workspace).get_NameExists(esriDatasetType.esriDTTable, events)) return;
            var gdb = workspace.PathName;
            var all = events + "_all";
            _baseline.GeoProcessor.CopyTable(gdb + "\\" + events, gdb + "\\" + all);
            ((IFeatureWorkspace)workspace).OpenTable(events).DeleteSearchedRows(null);
            _baseline.GeoProcessor.CopyMatchingEventRecords(workspace, routes, workspace, all, events);
            _baseline.GeoProcessor.Delete(gdb + "\\" + all);
        }

        public void WriteEraseList()
        {
            WriteList(DataProtocol.Files.EraseList, EraseList);
        }

        public void WriteAppendList()
        {
            WriteList(DataProtocol.Files.AddList, AppendList);
        }

        private void WriteList(string fileName, List<MeasureObject> list)
        {
            var file = System.IO.Path.Combine(VariantDataHelper.VariantSubDirectory(Path, DataProtocol.Directories.Lijsten).FullName, fileName);
            File.WriteAllLines(file, list.Select(i => i.OriginalLineInFile).ToArray());
        }
    }
}
