using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Localization;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    /// <summary>
    /// A measure to assimilate into a variant: the feature classes of its erase list lose the area of the measure's
    /// contour polygons in the variant, the feature classes of its append list are appended to the variant.
    /// A list line names the measure's class, optionally followed by ";" and the variant's class when that differs.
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
            if (VariantDataHelper.ReadEraseListFile(measurePath, out lines, false)) EraseList = lines.Skip(1).Select(ToMeasureObject).ToList();
            if (VariantDataHelper.ReadAppendListFile(measurePath, out lines, false)) AppendList = lines.Skip(1).Select(ToMeasureObject).ToList();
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

        private static MeasureObject ToMeasureObject(string line)
        {
            var names = line.Split(';').Select(n => n.Trim()).ToArray();
            string measureName = names[0];
            string variantName = names.Length > 1 && names[1].Length > 0 ? names[1] : measureName;
            bool partOfTerrain = DataProtocol.GetDatasetPropertiesByDatasetName(measureName).FeatureDatasetName?
                .Equals(DataProtocol.Elevationmodel.TerrainFeatureDatasetname, StringComparison.OrdinalIgnoreCase) ?? false;
            return new MeasureObject(line, measureName, variantName, measureName.EndsWith("_routes", StringComparison.OrdinalIgnoreCase), partOfTerrain);
        }

        /// <summary>Every class the lists name must exist: append classes in the measure, erase classes in the variant.</summary>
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
            foreach (var item in AppendList.Where(i => !(seaVariant && i.MeasureFeatureClassName == "elevation_raster")))
            {
                if (!measureWorkspace.get_NameExists(esriDatasetType.esriDTAny, item.MeasureFeatureClassName))
                {
                    _baseline.Log.Error(EnumLogType.Output, Name + ": " + string.Format(Baseline_Core.ErrorFeatureClassNotExist, item.MeasureFeatureClassName));
                    IsValid = false;
                }
            }
            foreach (var item in EraseList)
            {
                if (!variantWorkspace.get_NameExists(esriDatasetType.esriDTAny, item.VariantFeatureClassName))
                {
                    _baseline.Log.Error(EnumLogType.Output, Name + ": " + string.Format(Baseline_Core.ErrorFeatureClassNotExist, item.VariantFeatureClassName));
                    IsValid = false;
                }
            }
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

        /// <summary>Erases the contour area from the erase classes of the variant, then appends the append classes.</summary>
        public void Execute()
        {
            var gp = _baseline.GeoProcessor;
            var measureGdb = GdbWorkspaceHelper.ReturnFgdbPath(Path);
            var variantGdb = GdbWorkspaceHelper.ReturnFgdbPath(VariantPath);
            var measureWorkspace = (IFeatureWorkspace)GdbWorkspaceHelper.OpenBaselineGdb(Path);
            var variantWorkspace = (IFeatureWorkspace)GdbWorkspaceHelper.OpenBaselineGdb(VariantPath);

            if (EraseList.Count > 0)
            {
                var contour = measureWorkspace.OpenFeatureClass(DataProtocol.MeasureBoundary.DatasetName);
                foreach (var item in EraseList)
                {
                    var variantClass = variantWorkspace.OpenFeatureClass(item.VariantFeatureClassName);
                    var erased = variantGdb + "\\" + item.VariantFeatureClassName + "_erased";
                    _baseline.Log.Info(EnumLogType.Output, Name + ": erasing the measure area from " + item.VariantFeatureClassName);
                    gp.Erase(variantClass, contour, erased);
                    gp.AppendRecordsToDatasetDeletingFirst(new List<string> { erased }, FeatureClassHelper.GetPathName(variantClass));
                    gp.Delete(erased);
                }
            }

            foreach (var item in AppendList.Where(i => i.MeasureFeatureClassName != "elevation_raster"))
            {
                var measureClass = measureWorkspace.OpenFeatureClass(item.MeasureFeatureClassName);
                var variantClass = variantWorkspace.OpenFeatureClass(item.VariantFeatureClassName);
                _baseline.Log.Info(EnumLogType.Output, Name + ": appending " + item.MeasureFeatureClassName + " to " + item.VariantFeatureClassName);
                gp.Append(FeatureClassHelper.GetPathName(measureClass), FeatureClassHelper.GetPathName(variantClass));
            }

            if (TerrainPresent && !OperateOnTemporaryVariant && EraseList.Concat(AppendList).Any(i => i.PartOfTerrain))
            {
                gp.TerrainBuild(variantGdb + "\\" + DataProtocol.Elevationmodel.TerrainFeatureDatasetname + "\\" + DataProtocol.Elevationmodel.TerrainElevationmodelName);
            }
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
