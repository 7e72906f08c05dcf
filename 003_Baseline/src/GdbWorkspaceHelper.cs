using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Baseline.Localization;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.SpatialAnalystTools;

namespace Baseline
{
    /// <summary>
    /// Utilities for interaction with GDB
    /// </summary>
    public static class GdbWorkspaceHelper
    {
        /// <summary>
        ///     Open or create GDB/FileGDB
        /// </summary>
        /// <param name="path">Path to the database</param>
        /// <returns>
        ///     IWorkspace
        /// </returns>
        public static IWorkspace CreateAndOrOpenFileGdbWorkspace(string path)
        {
            var workspace = OpenGdb(path);
            if (workspace == null)
            {
                // Create
                IWorkspaceName workspaceName;
                IWorkspaceFactory workspaceFactory =
                    (IWorkspaceFactory)Activator.CreateInstance(typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass)); // Explicit Cast

                // The parent folder must already exist. The last part of the path becomes the
                // geodatabase name.
                workspaceName = workspaceFactory.Create(Path.GetDirectoryName(path), Path.GetFileName(path), null, 0);

                workspace = (IWorkspace)((IName)workspaceName).Open();
            }
            return workspace;
        }

        /// <summary>
        ///     Open GDB/FileGDB workspace if it exists
        /// </summary>
        /// <param name="gdbFileFullName">
        ///     The fully qualified FGDB path and filename (without extension).
        /// </param>
        /// <returns>
        ///     IWorkspace
        /// </returns>
        public static IWorkspace OpenGdb(string gdbFileFullName)
        {
            var factory = (IWorkspaceFactory)Activator.CreateInstance(typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass)); // Explicit Cast
            // Returns null, not an exception, when no geodatabase exists at the path.
            // CreateAndOrOpenFileGdbWorkspace relies on this to decide whether to create one.
            return factory.IsWorkspace(gdbFileFullName) ? factory.OpenFromFile(gdbFileFullName, 0) : null;
        }

        /// <summary>
        ///     Check if a given featuredataset exists in the given workspace
        /// </summary>
        public static bool ExistsFeatureDataset(IWorkspace workspace, string featureDatasetName)
        {
            IEnumDatasetName enumDataSetNames = workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName dataSetName = enumDataSetNames.Next();
            while (dataSetName != null)
            {
                // Names are trimmed and compared without regard to case. ToLower depends on the
                // current culture.
                if (dataSetName.Name.Trim().ToLower() == featureDatasetName.Trim().ToLower())
                {
                    return true;
                }
                dataSetName = enumDataSetNames.Next();
            }
            return false;
        }

        /// <summary>
        ///     Open GDB IWorkspace from the given path
        /// </summary>
        /// <param name="variantPath">Path to variant where Database is located</param>
        /// <returns>
        ///     IWorkspace
        /// </returns>
        public static IWorkspace OpenBaselineGdb(string variantPath)
        {
            string dataBasePath = ReturnFgdbPath(variantPath);

            if (!Directory.Exists(dataBasePath))
            {
                throw new BaselineException("FGDB doesn't exist in given variant path: " + dataBasePath);
            }
            var factory = (IWorkspaceFactory)Activator.CreateInstance(typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass));
            // Opens the path built again by ReturnFgdbPath, the same one the Directory.Exists
            // check above tested. A file geodatabase is a folder, so the existence test uses
            // Directory and not File.
            return factory.OpenFromFile(ReturnFgdbPath(variantPath), 0);
        }

        /// <summary>
        /// Open GDB IWorkspace from the given path
        /// </summary>
        /// <param name="variantPath">path to variant where Database is located</param>
        /// <param name="compactDatabase">if false, no compact is performed</param>
        /// <param name="setRouteIndices">if false, no route indices are set</param>
        /// <param name="compactResult"></param>
        /// <param name="indexResult"></param>
        /// <returns>IWorkspace</returns>
        public static IWorkspace OpenBaselineGdb(string variantPath, bool compactDatabase, bool setRouteIndices, out bool compactResult, out bool indexResult)
        {
            IWorkspace workspace = OpenBaselineGdb(variantPath);
            compactResult = false;
            indexResult = false;

            // OpenBaselineGdb either throws or returns a workspace, so the null checks only guard
            // against the factory returning null.
            if (workspace != null && compactDatabase)
            {
                var compact = (IDatabaseCompact)workspace;
                if (compact.CanCompact())
                {
                    // Compaction runs before indexing, so the indexes are added to the database
                    // after it has been compacted.
                    compact.Compact();
                    compactResult = true;
                }
            }

            if (workspace != null && setRouteIndices)
            {
                indexResult = SetRouteIndices(workspace, DataProtocol.RouteFeatClsProps.RouteIdFieldName);
            }

            return workspace;
        }

        /// <summary>
        /// Open Baseline FileGDB IWorkspace and compact this database.
        /// </summary>
        /// <param name="variantPath">The path pointing to the database</param>
        /// <returns>True, when the database was compacted.</returns>
        public static bool CompactBaselineGdb(string variantPath)
        {
            IWorkspace workspace = OpenBaselineGdb(variantPath);

            bool compactResult = false;
            if (workspace != null)
            {
                var compact = (IDatabaseCompact)workspace;
                // If CanCompact is false, nothing is done and the method returns false without
                // raising an error.
                if (compact.CanCompact())
                {
                    compact.Compact();
                    compactResult = true;
                }
            }

            return compactResult;
        }

        /// <summary>
        ///     Sets indices on Feature Classes and/or Standalone Tables.
        ///     Feature Classes: ends with "_routes"; Set index on "routeIdFieldName".
        ///     Tables: ends with "_events"; Set index given field.
        /// </summary>
        /// <param name="workspace">
        ///     Opened IWorkspace
        /// </param>
        /// <param name="routeIdFieldName">
        ///     The route id field name.
        /// </param>
        private static bool SetRouteIndices(IWorkspace workspace, string routeIdFieldName)
        {
            bool indexResult = false;

            IEnumDatasetName fdEnumDataSetName =
                workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            fdEnumDataSetName.Reset();
            IDatasetName featureDatasetName = fdEnumDataSetName.Next();

            while (featureDatasetName != null)
            {
                IEnumDatasetName featClassEnumDataSetName = featureDatasetName.SubsetNames;
                featClassEnumDataSetName.Reset();
                IDatasetName featClassDataSetName = featClassEnumDataSetName.Next();

                while (featClassDataSetName != null)
                {
                    // Only classes inside feature datasets are visited. "_routes" classes at the
                    // workspace root are not indexed.
                    if (featClassDataSetName.Name.ToLower().EndsWith("_routes"))
                    {
                       // Each call overwrites indexResult, so the method returns the outcome of
                       // the last "_routes" or "_events" dataset visited, not whether any index
                       // was added. With no matching datasets it returns false.
                       indexResult = SetIndex(workspace, routeIdFieldName, featClassDataSetName);
                    }
                    featClassDataSetName = featClassEnumDataSetName.Next();
                }
                featureDatasetName = fdEnumDataSetName.Next();
            }

            IEnumDatasetName tableEnumDataSetName = workspace.get_DatasetNames(esriDatasetType.esriDTTable);
            tableEnumDataSetName.Reset();
            IDatasetName standAloneTableDatasetName = tableEnumDataSetName.Next();

            while (standAloneTableDatasetName != null)
            {
                if (standAloneTableDatasetName.Name.ToLower().EndsWith("_events"))
                {
                    // Event tables are indexed on the route id field name too, not on a field of
                    // their own.
                    indexResult = SetIndex(workspace, routeIdFieldName, standAloneTableDatasetName);
                }
                standAloneTableDatasetName = tableEnumDataSetName.Next();
            }

            return indexResult;
        }

        private static bool SetIndex(IWorkspace workspace, string fieldNameToIndex, IDatasetName dsName)
        {
            bool result = false;
            bool exists = false;
            ITable table = (ITable)((IName)dsName).Open();
            int fld = table.FindField(fieldNameToIndex);
            if (fld != -1)
            {
                IEnumIndex idx = table.Indexes.FindIndexesByFieldName(fieldNameToIndex);
                idx.Reset();
                IIndex index = idx.Next();

                // We have only 1 index as possible result as we query for an index based on the field's name 
                while (index != null)
                {
                    // The loop body always breaks on its first pass, so this only tests whether
                    // any index on the field exists. Its name, uniqueness and the other fields in
                    // it are not checked.
                    exists = true;
                    break;
                }
            }

            // Also reached when the field is missing from the table (FindField returned -1). The
            // geoprocessor is then asked to index a field that does not exist.
            if (!exists)
            {
                var geoProcessor = BaselineSystem.GetInstance().GeoProcessor;
                geoProcessor.AddAttributeIndex(
                    Path.Combine(workspace.PathName, dsName.Name),
                    fieldNameToIndex,
                    "idx_" + fieldNameToIndex);

                // True only means the geoprocessing call returned. The tool's own result is not
                // read here.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Get full geodatabase filenamepath (no extension) from the execution folder.
        /// </summary>
        /// <param name="variantPath">
        /// The variant Path.
        /// </param>
        public static string ReturnFgdbPath(string variantPath)
        {
            return Path.Combine(variantPath, DataProtocol.Files.BaselineGdb);
        }

        /// <summary>
        /// Find featureclasses without features and remove them from gdb.
        /// </summary>
        /// <param name="workspace">
        /// The workspace.
        /// </param>
        public static void RemoveEmptyFeatureClasses(IWorkspace workspace)
        {
            var emptyFeatureClasses = new List<IFeatureClass>();

            var workspaceEdit = (IFeatureWorkspace)workspace;

            IEnumDatasetName datasetNameEnumerator =
                workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName datasetName = datasetNameEnumerator.Next();

            while (datasetName != null)
            {
                IEnumDataset datasetEnumerator =
                    workspaceEdit.OpenFeatureDataset(datasetName.Name).Subsets;
                var fc = (IFeatureClass)datasetEnumerator.Next();

                while (fc != null)
                {
                    // A null query filter counts all rows.
                    if (fc.FeatureCount(null) == 0)
                    {
                        emptyFeatureClasses.Add(fc);
                    }
                    fc = (IFeatureClass)datasetEnumerator.Next();
                }
                datasetName = datasetNameEnumerator.Next();
            }

            // Deletion happens after both enumerations have finished, so no dataset is removed
            // while the geodatabase is still being enumerated.
            foreach (IFeatureClass fc in emptyFeatureClasses)
            {
                ((IDataset)fc).Delete();
            }
        }

        /// <summary>
        ///     Search for the workspace for the spatial reference.
        /// </summary>
        /// <returns>ISpatialReference</returns>
        public static ISpatialReference DetermineSpatialReference(IWorkspace workspace)
        {
            var workspaceEdit = (IFeatureWorkspace)workspace;

            IEnumDatasetName datasetNameEnumerator =
                workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName datasetName = datasetNameEnumerator.Next();
            while (datasetName != null)
            {
                var fc =
                    (IFeatureClass)(workspaceEdit.OpenFeatureDataset(datasetName.Name).Subsets.Next());

                // Returns the spatial reference of the first feature class in the first non-empty
                // feature dataset. Feature classes at the root are never looked at, and null means
                // none was found.
                if (fc != null)
                {
                    return ((IGeoDataset)fc).SpatialReference;
                }
                datasetName = datasetNameEnumerator.Next();
            }

            return null;
        }

        ///<summary>
        ///Get match attributes and tolerance string of the class
        ///</summary>
        public static string GetFeatureClassCompareToleranceString(
            IWorkspace workspace, DatasetProperties dataset, double tolerance)
        {
            string toleranceString = String.Empty;

            var workspaceFeature = (IFeatureWorkspace)workspace;
            IFeatureClass featureClass =
                workspaceFeature.OpenFeatureClass(dataset.DatasetName);

            for (int ff = 0; ff < featureClass.Fields.FieldCount; ff++)
            {
                IField field = featureClass.Fields.get_Field(ff);
                if (field.Type == esriFieldType.esriFieldTypeDouble)
                {
                    // The tolerance is formatted with the current culture, so the decimal
                    // separator may be a comma.
                    toleranceString += String.Format("{0} {1};", field.Name, tolerance);
                }
            }

            // Example: double fields X and Y with tolerance 0.5 produce "X 0.5;Y 0.5;", which
            // becomes "X 0.5;Y 0.5". With no double fields the result is an empty string.
            if (toleranceString.EndsWith(";"))
            {
                toleranceString = toleranceString.TrimEnd(";".ToCharArray());
            }

            return toleranceString;
        }

        ///<summary>
        ///Get match attributes and tolerance string of the table
        ///</summary>
        public static string GetTableCompareToleranceString(
            IWorkspace workspace, DatasetProperties dataset, double tolerance)
        {
            string toleranceString = String.Empty;

            var workspaceFeature = (IFeatureWorkspace)workspace;
            ITable table =
                workspaceFeature.OpenTable(dataset.DatasetName);

            for (int ff = 0; ff < table.Fields.FieldCount; ff++)
            {
                IField field = table.Fields.get_Field(ff);
                if (field.Type == esriFieldType.esriFieldTypeDouble)
                {
                    // The rules for the feature class version apply: only double fields are
                    // listed, and the tolerance uses culture-dependent formatting.
                    toleranceString += String.Format("{0} {1};", field.Name, tolerance);
                }
            }

            if (toleranceString.EndsWith(";"))
            {
                toleranceString = toleranceString.TrimEnd(";".ToCharArray());
            }

            return toleranceString;
        }

        /// <summary>
        ///     Search for dataset in FeatureDataset if featureDatasetName is given, when empty search at root
        ///     Workspace level. Examples: enterprise, personal and filegeodatabase
        /// </summary>
        public static esriDatasetType DetermineDatasetType(IWorkspace workspace, string featureDatasetName,
                                                           string datasetName)
        {
            IEnumDataset enumDataSets;
            if (string.IsNullOrEmpty(featureDatasetName))
            {
                enumDataSets = workspace.get_Datasets(esriDatasetType.esriDTAny); // All in the baseline root workspace.
            }
            else
            {
                if (!ExistsFeatureDataset(workspace, featureDatasetName))
                {
                    throw new BaselineException(string.Format(Baseline_Core.ErrorFeatureDatasetNotExist, featureDatasetName));
                }

                enumDataSets = ((IFeatureWorkspace)workspace).OpenFeatureDataset(featureDatasetName).Subsets;
            }

            IDataset dataset = enumDataSets.Next();
            while (dataset != null)
            {
                // With no feature dataset name, the root enumeration also includes feature
                // datasets, so their children are searched before the dataset's own name is
                // compared. A feature dataset and a child with the same name resolve to the child.
                if (dataset.Type == esriDatasetType.esriDTFeatureDataset)
                {
                    IEnumDataset datasets = ((IFeatureDataset)dataset).Subsets;
                    IDataset subDs = datasets.Next();
                    while (subDs != null)
                    {
                        if (subDs.Name.Equals(datasetName, StringComparison.OrdinalIgnoreCase))
                        {
                            return subDs.Type;
                        }
                        subDs = datasets.Next();
                    }
                }

                if (dataset.Name.Equals(datasetName, StringComparison.OrdinalIgnoreCase))
                {
                    return dataset.Type;
                }

                dataset = enumDataSets.Next();
            }

            // esriDTAny is used as the "not found" result.
            return esriDatasetType.esriDTAny;
        }

        /// <summary>
        ///     Determine if the given SQL whereclause exceeds the maximum allowed whereclause length.
        /// </summary>
        public static bool ExceedsMaxWhereclauseLength(IWorkspace workspace, string whereClause)
        {
            IWorkspaceProperty workspaceProperty =
                ((IWorkspaceProperties)workspace).get_Property(
                    esriWorkspacePropertyGroupType.esriWorkspacePropertyGroup,
                    (int)esriWorkspacePropertyType.esriWorkspacePropMaxWhereClauseLength);
            int maximumLength;

            if (workspaceProperty.IsSupported)
            {
                maximumLength = Convert.ToInt32(workspaceProperty.PropertyValue);
            }
            else
            {
                return false;
            }
            // The value -1 means the workspace has no limit, so no where clause is too long. When
            // the property is not supported the method returns false above, so no limit is
            // applied at all.
            if (maximumLength == -1)
            {
                return false;
            }
            // Example: with a maximum of 4000, a clause of 4001 characters exceeds it and one of
            // exactly 4000 does not.
            return whereClause.Length > maximumLength;
        }

        /// <summary>
        ///     Compare workspace projection.
        /// </summary>
        /// <returns>True, when spatial reference is identical with the given spatial reference id.</returns>
        public static bool CompareWorkspaceProjection(IWorkspace workspace, int srID)
        {
            // Classes inside feature datasets are not enumerated here. They are covered through
            // their feature dataset's spatial reference.
            return CompareDatasetProjection(workspace.get_Datasets(esriDatasetType.esriDTFeatureDataset), srID)
                && CompareDatasetProjection(workspace.get_Datasets(esriDatasetType.esriDTFeatureClass), srID);
        }

        /// <summary>
        ///     Compare dataset with unknown type in IEnumDataset with the given spatial reference
        /// </summary>
        /// <returns>
        ///     true, when projection equals to srID
        /// </returns>
        public static bool CompareDatasetProjection(IEnumDataset datasets, int srID)
        {
            IDataset dataset = datasets.Next();
            while (dataset != null)
            {
                // FactoryCode is 0 for a custom spatial reference without a well-known id, so such
                // datasets never match a real srID. An empty enumeration returns true.
                int factoryCode = ((IGeoDataset)dataset).SpatialReference.FactoryCode;
                if (factoryCode != srID)
                {
                    return false;
                }
                dataset = datasets.Next();
            }
            return true;
        }


        /// <summary>
        /// Return spatial reference object.
        /// </summary>
        public static object SpatialReferenceObject(int srID)
        {
            try
            {
                ISpatialReferenceFactory2 spatialReferenceFactory =
                    new SpatialReferenceEnvironmentClass();
                return spatialReferenceFactory.CreateSpatialReference(srID);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     Find the projection information for the geodatabase. Check each featuredataset spatial reference.
        ///     If the current spatial reference doesn't equal the given spatialReference,
        ///     then alter the template projection definition to spatialReference.
        /// </summary>
        /// <param name="geodatabasePath">
        ///     A string containing the full qualified path to a geodatabase.
        /// </param>
        /// <param name="srID"></param>
        public static void SetGdbProjection(string geodatabasePath, int srID)
        {
            BaselineSystem system = BaselineSystem.GetInstance();
            // SpatialReferenceObject returns null for an srID it cannot create. That case is
            // reported as an error before any dataset is altered.
            var spatialReference =
                SpatialReferenceObject(srID) as ISpatialReference;
            if (spatialReference == null)
            {
                throw new BaselineException("Spatial reference cannot be created for id: " + srID);
            }
            // OpenGdb returns null when the path is not a geodatabase. CompareWorkspaceProjection
            // would then fail on the null workspace.
            IWorkspace userTemplateVariantWorkspace = OpenGdb(geodatabasePath);

            // Only change projection if necessary, setting projection slows process down.
            if (!CompareWorkspaceProjection(userTemplateVariantWorkspace, srID))
            {
                SetDatasetsProjection(userTemplateVariantWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset),
                                      spatialReference);
                SetDatasetsProjection(userTemplateVariantWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass),
                                      spatialReference);
                system.Log.Info(EnumLogType.FileOnly, string.Format("coordinate system: {0} assigned to datasets in FGDB: {1}", srID, geodatabasePath));
            }

            // The workspace is released in this method because it opened it. This line is skipped
            // if an exception is thrown above.
            if (Marshal.IsComObject(userTemplateVariantWorkspace)) Marshal.ReleaseComObject(userTemplateVariantWorkspace);
        }

        /// <summary>
        /// Alter projection of the given datasets.
        /// </summary>
        public static void SetDatasetsProjection(IEnumDataset datasets, ISpatialReference spatialReference)
        {
            IDataset dataset = datasets.Next();
            while (dataset != null)
            {
                // This is a COM reference comparison, not a comparison of coordinate systems. A
                // spatial reference read back from a dataset is generally not the same object as
                // the one passed in, so AlterSpatialReference runs on almost every dataset.
                if (((IGeoDataset)dataset).SpatialReference != spatialReference)
                {
                    ((IGeoDatasetSchemaEdit)dataset).AlterSpatialReference(spatialReference);
                }
                // Each dataset is released as soon as it has been handled, so the caller must not
                // hold any of these objects from the enumerator.
                if (Marshal.IsComObject(dataset)) Marshal.ReleaseComObject(dataset);
                dataset = datasets.Next();
            }
        }

        public static void SetProjectedTemplatesProjection(Settings settings, int srID)
        {
            SetGdbProjection(settings.UserTemplateVariantGdbPath, srID);
            SetGdbProjection(settings.UserTemplateMeasureGdbPath, srID);
            SetGdbProjection(settings.UserTemplateBaswaqWaquaGdbPath, srID);
            SetGdbProjection(settings.UserTemplateBaswaqRgfGdbPath, srID);
            SetGdbProjection(settings.UserInputModuleGdbPath, srID);
        }
        /// <summary>
        ///     The default scratch space of the fgdb.
        /// </summary>
        /// <returns>
        ///     IWorkspace
        /// </returns>
        public static IWorkspace ReturnFileGdbDefaultScratchWorkspace()
        {
            var factory = (IScratchWorkspaceFactory)Activator.CreateInstance(typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBScratchWorkspaceFactoryClass)); // Explicit Cast
            return factory.DefaultScratchWorkspace;
        }

        /// <summary>
        ///  Check if spatial Workspace contains an elevation raster input
        /// </summary>
        public static bool VariantContainsElevationRaster(string variantPath)
        {
            // Looks for a raster with the fixed name "elevation_raster" at the workspace root. The
            // workspace opened here is never released.
            var result = WorkspaceContainsRasterElevation(OpenBaselineGdb(variantPath), "elevation_raster");
            return result;
        }

        /// <summary>
        /// Check if spatial Workspace contains a given raster dataset
        /// </summary>
        public static bool VariantContainsGivenRaster(string variantPath, string rasterName)
        {
            var result = WorkspaceContainsRasterElevation(OpenBaselineGdb(variantPath), rasterName);
            return result;
        }

        /// <summary>
        ///  Check if spatial Workspace contains a terrain dataset
        /// </summary>
        public static bool VariantContainsTerrain(string variantPath, string nameTerrain)
        {
            var result = WorkspaceContainsTerrain(OpenBaselineGdb(variantPath), nameTerrain);
            return result;
        }

        /// <summary>
        /// Check if spatial Workspace contains a given mosaic dataset
        /// </summary>
        public static bool WorkspaceContainsMosaicElevation(IWorkspace workspace, string nameMosaic)
        {
            // get_NameExists needs the workspace to implement IWorkspace2. If it does not, the
            // cast throws.
            if (((IWorkspace2)workspace).get_NameExists(esriDatasetType.esriDTMosaicDataset, nameMosaic))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Check if spatial Workspace contains a given raster dataset
        /// </summary>
        public static bool WorkspaceContainsRasterElevation(IWorkspace workspace, string nameRaster)
        {
            if (((IWorkspace2)workspace).get_NameExists(esriDatasetType.esriDTRasterDataset, nameRaster))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Check if spatial Workspace contains a given terrain dataset
        /// </summary>
        public static bool WorkspaceContainsTerrain(IWorkspace workspace, string nameTerrain)
        {
            if (((IWorkspace2)workspace).get_NameExists(esriDatasetType.esriDTTerrain, nameTerrain))
            {
                return true;
            }

            return false;
        }
    }
}
