using System;
using System.Collections.Generic;
using System.IO;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoDatabaseExtensions;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Location;
using ESRI.ArcGIS.esriSystem;

namespace Baseline
    {
    public partial class FeatureClassHelper
        {

        /// <summary>
        /// Checks if the feature class is in the feature dataset from workspace
        /// </summary>
        /// <param name="workspace">IWorkspace</param>
        /// <param name="featureclassName">feature class name</param>
        /// <returns>true if feature class exists</returns> 
        public static bool ExistsFeatureClass(IWorkspace workspace, string featureclassName)
            {
            return ((IWorkspace2)workspace).NameExists[esriDatasetType.esriDTFeatureClass, featureclassName];
            }
        
        public static bool ExistsFeatureClass(string inputdatasetPath)
        {
            
            // The workspace path is everything up to and including ".gdb" (IndexOf + 4 covers the
            // four characters of ".gdb"); e.g. "C:\\d\\a.gdb\\fd\\roads" opens "C:\\d\\a.gdb". If
            // ".gdb" is absent IndexOf returns -1 and the length becomes 3, so only the first
            // three characters are taken.
            IWorkspace inputWorkspace = GdbWorkspaceHelper.OpenGdb(inputdatasetPath.Substring(0, inputdatasetPath.IndexOf(".gdb", StringComparison.Ordinal) + 4));
            // The name is the text after the last backslash, so a feature dataset segment in the
            // path is dropped: "C:\\d\\a.gdb\\fd\\roads" yields "roads". Forward slashes are not
            // split here.
            string inputFeatClassName = inputdatasetPath.Substring(inputdatasetPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);
            
            // The opened feature class is discarded; the result comes only from NameExists below.
            OpenFeatureClass(inputWorkspace, inputFeatClassName);
            
            return ((IWorkspace2)inputWorkspace).NameExists[esriDatasetType.esriDTFeatureClass, inputFeatClassName];
        }

        /// <summary>
        /// Checks if a feature dataset exists in a GDB. Checks also if it is not empty in case param is true.
        /// </summary>
        /// <param name="workspace">IWorkspace</param>
        /// <param name="featureclassName">feature class name</param>
        /// <param name="checkAlsoForEmptyFeatureClass">bool</param>
        public static bool ExistsFeatureClass(IWorkspace workspace, string featureclassName, bool checkAlsoForEmptyFeatureClass)
        {
            bool exists= ((IWorkspace2)workspace).NameExists[esriDatasetType.esriDTFeatureClass, featureclassName];
            if (exists && checkAlsoForEmptyFeatureClass)
                {
                // Emptiness is checked only when the class exists, so OpenFeatureClass cannot
                // return null here; FeatureCount(null) counts every feature.
                exists = OpenFeatureClass(workspace, featureclassName).FeatureCount(null) > 0;
                }
            return exists;
        }

        public static string FeatClsName(IFeatureClass featCls)
            {
            var name = ((IDataset)featCls).Name;
            return name;
            }

        /// <summary>
        /// Counts all the records in a Feature class
        /// </summary>
        /// <param name="inputdatasetPath"> path of the dataset</param>
        /// <returns></returns>
        public static int CountRecordsInFeatureClass(string inputdatasetPath)
        {
            // Same path split as ExistsFeatureClass(string): the workspace ends at ".gdb" and the
            // name is the last backslash segment.
            IWorkspace inputWorkspace = GdbWorkspaceHelper.OpenGdb(inputdatasetPath.Substring(0, inputdatasetPath.IndexOf(".gdb", StringComparison.Ordinal) + 4));
            string inputFeatClassName = inputdatasetPath.Substring(inputdatasetPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);

            IFeatureClass inputFeatureClass = OpenFeatureClass(inputWorkspace, inputFeatClassName);

            // OpenFeatureClass returns null for a missing name, so a path to a nonexistent class
            // throws a NullReferenceException here rather than returning 0.
            return inputFeatureClass.FeatureCount(null);
        }
        
        /// <summary>
        /// Checks if the terrain with given prefix is in the feature dataset from workspace
        /// </summary>
        /// <param name="workspace"> IWorkspace</param>
        /// <param name="featureDatasetName">feature dataset name</param>
        /// <param name="terrainPrefix">terrain prefix</param>
        /// <returns>names of the terrains starting with terrainPrefix in featureDatasetName</returns>
        internal static List<string> TerrainsPrefixed(IWorkspace workspace, string featureDatasetName, string terrainPrefix)
        {
            var terrains = new List<string>();
            if (!GdbWorkspaceHelper.ExistsFeatureDataset(workspace, featureDatasetName))
                {
                // A missing feature dataset throws instead of returning an empty list, so callers
                // can tell "no dataset" from "no matching terrain".
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorFeatureDatasetNotExist, featureDatasetName));
                }
            var featureDataset = ((IFeatureWorkspace) workspace).OpenFeatureDataset(featureDatasetName);
            if (featureDataset != null)
                {
                var datasetsEnum = featureDataset.Subsets;
                var dataset = datasetsEnum.Next();
                while (dataset != null)
                    {
                    // Only terrains are considered; prefix match ignores case, so "Ter" matches
                    // "TERRAIN_1". An empty prefix matches every terrain.
                    if (dataset.Type == esriDatasetType.esriDTTerrain)
                        if (dataset.Name.StartsWith(terrainPrefix, StringComparison.OrdinalIgnoreCase))
                            terrains.Add(dataset.Name);
                    dataset = datasetsEnum.Next();
                    }
                }
            return terrains;
        }
        
        /// <summary>
        /// Checks if the terrain with given prefix is in the feature dataset from workspace
        /// </summary>
        /// <param name="workspace"> IWorkspace</param>
        /// <param name="featureDatasetName">feature dataset name</param>
        /// <param name="terrainPrefix">terrain prefix</param>
        /// <returns>number of terrainPrefix's existing in featureDatasetName</returns>
        internal static int ExistsTerrainsPrefixed(IWorkspace workspace, string featureDatasetName, string terrainPrefix)
        {
            int n = 0;
            if (!GdbWorkspaceHelper.ExistsFeatureDataset(workspace, featureDatasetName))
                {
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorFeatureDatasetNotExist, featureDatasetName));
                }
            var featureDataset = ((IFeatureWorkspace) workspace).OpenFeatureDataset(featureDatasetName);
            if (featureDataset != null)
                {
                var datasetsEnum = featureDataset.Subsets;
                var dataset = datasetsEnum.Next();
                while (dataset != null)
                    {
                    if (dataset.Type == esriDatasetType.esriDTTerrain)
                        {
                        // Same case-insensitive prefix rule as TerrainsPrefixed; this returns only
                        // the count.
                        if (dataset.Name.StartsWith(terrainPrefix, StringComparison.OrdinalIgnoreCase))
                            {
                            n++;
                            }
                        }

                    dataset = datasetsEnum.Next();
                    
                    }
                }


            return n;
        }

        /// <summary>
        /// Checks if the terrain is in the feature dataset from workspace
        /// </summary>
        /// <param name="workspace">IWorkspace</param>
        /// <param name="featureDatasetName">feature dataset name</param>
        /// <param name="terrainName">terrain name</param>
        /// <returns>true if terrainName exists in featureDatasetName</returns>
        public static bool ExistsTerrain(IWorkspace workspace, string featureDatasetName, string terrainName)
        {
            bool exists = false;
            if (!GdbWorkspaceHelper.ExistsFeatureDataset(workspace, featureDatasetName))
                {
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorFeatureDatasetNotExist, featureDatasetName));
                }
            var featureDataset = ((IFeatureWorkspace) workspace).OpenFeatureDataset(featureDatasetName);
            if (featureDataset != null)
                {
                var datasetsEnum = featureDataset.Subsets;
                var dataset = datasetsEnum.Next();
                while (dataset != null)
                    {
                    if (dataset.Type == esriDatasetType.esriDTTerrain)
                        if (dataset.Name.Equals(terrainName, StringComparison.OrdinalIgnoreCase))
                            {
                            exists = true;
                            break;
                            }
                    dataset = datasetsEnum.Next();
                    }
                }
            return exists;
        }

        /// <summary>
        /// Open table in the workspace by provided name
        /// </summary>
        /// <param name="workspace">workspace that contains table</param>
        /// <param name="featureclassName">name of the table</param>
        /// <returns>ITable</returns>
        public static ITable OpenTable(IWorkspace workspace, string featureclassName)
        {
            // Returns null rather than throwing when no table of that name exists; callers must
            // test for null.
            if (!((IWorkspace2)workspace).NameExists[esriDatasetType.esriDTTable, featureclassName])
                {
                return null;
                }
            return ((IFeatureWorkspace) workspace).OpenTable(featureclassName);
        }

        /// <summary>
        /// Opens feature class in the workspace by provided name
        /// </summary>
        /// <param name="workspace">workspace that contains feature class</param>
        /// <param name="featureclassName">name of the feature class</param>
        /// <returns>IFeatureClass</returns>
        public static IFeatureClass OpenFeatureClass(IWorkspace workspace, string featureclassName)
            {
            // Returns null for a missing feature class; several callers below pass this result on
            // without a null check.
            if(!((IWorkspace2)workspace).NameExists[esriDatasetType.esriDTFeatureClass, featureclassName])
                {
                return null;
                }
            return ((IFeatureWorkspace) workspace).OpenFeatureClass(featureclassName);
            }

        /// <summary>
        /// Opens the terrain in the workspace by provided name
        /// </summary>
        /// <param name="workspace">workspace that contains terrain</param>
        /// <param name="featureDatasetName">feature dataset name</param>
        /// <param name="terrainName">terrain name</param>
        /// <returns>ITerrain</returns>
        public static ITerrain OpenTerrain(IWorkspace workspace, string featureDatasetName, string terrainName)
        {
            ITerrain terrain = null;
            // Unlike ExistsTerrain, this does not check that the feature dataset exists first, so
            // a missing dataset surfaces as whatever OpenFeatureDataset does.
            var featureDataset = ((IFeatureWorkspace) workspace).OpenFeatureDataset(featureDatasetName);
            if (featureDataset != null)
                {
                var datasetsEnum = featureDataset.Subsets;
                var dataset = datasetsEnum.Next();
                while (dataset != null)
                    {
                    if (dataset.Type == esriDatasetType.esriDTTerrain)
                        if (dataset.Name.Equals(terrainName, StringComparison.OrdinalIgnoreCase))
                            {
                            // The "as" cast yields null if the dataset does not expose ITerrain,
                            // which callers treat the same as "not found".
                            terrain = dataset as ITerrain;
                            break;
                            }
                    dataset = datasetsEnum.Next();
                    }
                }
            return terrain;
        }

        /// <summary>
        /// Opens the Mosaic Dataset in the workspace by provided name
        /// </summary>
        /// <param name="workspace">workspace that contains Mosaic Dataset</param>
        /// <param name="mosaicDatasetName">Mosaic Dataset name</param>
        /// <returns>IMosaicDataset</returns>
        public static IMosaicDataset OpenMosaicDataset(IWorkspace workspace, string mosaicDatasetName)
        {
            IMosaicDataset mosaicDataset = null;
            var datasetsEnum = workspace.get_Datasets(esriDatasetType.esriDTMosaicDataset);
            var dataset = datasetsEnum.Next();
            while (dataset != null)
                {
                // Mosaic dataset names are compared ignoring case; null is returned when none
                // match.
                if (dataset.Name.Equals(mosaicDatasetName, StringComparison.OrdinalIgnoreCase))
                    {
                    mosaicDataset = (IMosaicDataset)dataset;
                    break;
                    }
                dataset = datasetsEnum.Next();
                }
            return mosaicDataset;
        }

        /// <summary>
        /// Opens Raster Dataset in the workspace by provided name
        /// </summary>
        /// <param name="workspace">workspace that contains Raster Dataset</param>
        /// <param name="rasterDatasetName">Raster Dataset name</param>
        public static IRasterDataset3 OpenRasterDataset(IWorkspace workspace, string rasterDatasetName)
        {
            // No existence check: a missing raster surfaces as the workspace call's own error.
            return (IRasterDataset3)((IRasterWorkspaceEx) workspace).OpenRasterDataset(rasterDatasetName);
        }

        /// <summary>
        /// Deletes the raster dataset from workspace
        /// </summary>
        /// <param name="workspace">workspace that contains the raster dataset</param>
        /// <param name="rasterDatasetName">raster dataset name</param>
        public static void DeleteRasterDataset(IWorkspace workspace, string rasterDatasetName)
        {
            IDataset dataset = (IDataset)((IRasterWorkspaceEx) workspace).OpenRasterDataset(rasterDatasetName);
            if (dataset.CanDelete())
                {
                dataset.Delete();
                }
        }
        
        /// <summary>
        /// Deletes the terrain from workspace and the feature classes it uses as data sources, except the weirs routes and terrain jumps routes.
        /// </summary>
        /// <param name="workspace">workspace that contains the terrain</param>
        /// <param name="featureDatasetName">feature dataset name</param>
        /// <param name="terrainName">terrain name</param>
        public static void DeleteTerrainExceptBaselineSea(IWorkspace workspace, string featureDatasetName, string terrainName)
        {
            var terrain = OpenTerrain(workspace, featureDatasetName, terrainName);
            if (terrain != null)
                {
                //gather fc's used in terrain
                IList<int> fcIds = new List<int>();
                for (int i = 0; i < terrain.DataSourceCount; i++)
                {
                    var ds = terrain.get_DataSource(i);
                    fcIds.Add(ds.FeatureClassID);
                }
                //delete terrain
                var dataset = (IDataset)terrain;
                if (dataset.CanDelete())
                    {
                    // Source feature classes are removed only after the terrain itself was
                    // deleted; if CanDelete is false nothing at all is removed.
                    dataset.Delete(); 
                    //delete the featureclasses used in the terrain, except weirs and terrain jumps routes
                    var fd = ((IFeatureWorkspace)workspace).OpenFeatureDataset(featureDatasetName);
                    if (fd != null)
                        {
                        var datasetsEnum = fd.Subsets;
                        var datasetItem = datasetsEnum.Next();
                        while (datasetItem != null)
                        {
                            if (datasetItem.Type == esriDatasetType.esriDTFeatureClass)
                                {
                                // Both route classes are kept even when they are data sources of
                                // the terrain; names are compared case-sensitively.
                                if (datasetItem.Name != DataProtocol.WeirsRoutes.DatasetName)
                                    {
                                    if (datasetItem.Name != DataProtocol.TerrainJumpsRoutes.DatasetName)
                                        {
                                        var fc = (IFeatureClass) datasetItem;
                                        if (fcIds.Contains(fc.FeatureClassID))
                                            {
                                            // Each deletion happens while the Subsets enumerator
                                            // is still being walked.
                                            if (datasetItem.CanDelete()) datasetItem.Delete();
                                            }
                                        }
                                    }
                                }
                            datasetItem = datasetsEnum.Next();
                            }
                        }
                    }
                }
        }
        
        /// <summary>
        /// Deletes the feature class from workspace.
        /// </summary>
        /// <param name="featureClass">IFeatureClass</param>
        public static void DeleteFeatureClass(IFeatureClass featureClass)
        {
            var dataset = (IDataset)featureClass;
            if (dataset.CanDelete())
                {
                dataset.Delete();
                }
        }
        
        public static void DeleteFeatureClass(string inputdatasetPath)
        {
            // Forward slashes are turned into backslashes first, since the name below is taken
            // after the last backslash.
            inputdatasetPath = inputdatasetPath.Replace("/", "\\");

            var inputWorkspace = GdbWorkspaceHelper.OpenGdb(inputdatasetPath.Substring(0, inputdatasetPath.IndexOf(".gdb", StringComparison.Ordinal) + 4));

            string inputFeatClassName = inputdatasetPath.Substring(inputdatasetPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);

            // A missing class makes OpenFeatureClass return null, and the cast in
            // DeleteFeatureClass(IFeatureClass) then works on a null reference.
            DeleteFeatureClass(OpenFeatureClass(inputWorkspace, inputFeatClassName));
        }

        /// <summary>
        /// Renames the feature class with new name
        /// </summary>
        /// <param name="featureClass">IFeatureClass</param>
        /// <param name="newName">new name</param>
        public static void RenameFeatureClass(IFeatureClass featureClass, string newName)
        {
            var dataset = (IDataset)featureClass;
            // When the dataset cannot be renamed, nothing happens and no error is raised, so
            // callers cannot tell whether the rename took place.
            if (dataset.CanRename())
                {
                dataset.Rename(newName);
                }
        }

        public static void RenameFeatureClass(string inputdatasetPath, string newName)
        {
            inputdatasetPath = inputdatasetPath.Replace("/", "\\");

            var inputWorkspace = GdbWorkspaceHelper.OpenGdb(inputdatasetPath.Substring(0, inputdatasetPath.IndexOf(".gdb", StringComparison.Ordinal) + 4));

            string inputFeatClassName = inputdatasetPath.Substring(inputdatasetPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);

            RenameFeatureClass(OpenFeatureClass(inputWorkspace, inputFeatClassName), newName);
        }

        /// <summary>
        /// Gets the feature class shape type
        /// </summary>
        /// <param name="workspace">featureclass workspace</param>
        /// <param name="featureclassName">feature class name</param>
        /// <returns>esriGeometryType</returns>
        public static esriGeometryType DetermineShapeType(IWorkspace workspace, string featureclassName)
            {
            if(!((IWorkspace2)workspace).NameExists[esriDatasetType.esriDTFeatureClass, featureclassName])
                {
                // esriGeometryNull serves as the "does not exist" marker.
                return esriGeometryType.esriGeometryNull;
                }
            return ((IFeatureWorkspace) workspace).OpenFeatureClass(featureclassName).ShapeType;
            }


        /// <summary>
        /// Gets the path name of the feature class
        /// </summary>
        /// <param name="featureClass">IFeatureClass</param>
        /// <returns>path name</returns>
        public static string GetPathName(IFeatureClass featureClass)
        {
            if (featureClass == null)
                return null;

            var dataset = (IDataset)featureClass;

            string datasetname = "";

            if(featureClass.FeatureDataset != null)
            {
				// A class inside a feature dataset gets "dataset\\" between the workspace path and
				// its name, e.g. "C:\\d\\a.gdb\\fd\\roads"; a standalone class yields
				// "C:\\d\\a.gdb\\roads".
				datasetname = string.Format("{0}{1}", featureClass.FeatureDataset.Name, Path.DirectorySeparatorChar);
            }
			
            // Shapefiles live as files in a folder workspace, so ".shp" is appended and the
            // feature dataset part is left out.
            if(dataset.Category.Contains("Shapefile"))
            {
                return string.Format("{0}{1}{2}.shp", dataset.Workspace.PathName,Path.DirectorySeparatorChar, dataset.Name);
            }
            
			return string.Format("{0}{1}{2}{3}", dataset.Workspace.PathName, Path.DirectorySeparatorChar, datasetname, dataset.Name);
        }

        /// <summary>
        /// Opens the point events of an event table located on routes as a feature class
        /// </summary>
        /// <param name="routeWorkspace">RouteWorkspace</param>
        /// <param name="routeFeatClsName">routeFeatClsName</param>
        /// <param name="eventWorkspace">eventWorkspace</param>
        /// <param name="eventableName">eventableName</param>
        /// <returns>IFeatureClass</returns>
        public static IFeatureClass OpenRoutePointEventFeatureClass(IWorkspace routeWorkspace, string routeFeatClsName, IWorkspace eventWorkspace, string eventableName)
        {
            IFeatureClass routeFeatureClass = OpenFeatureClass(routeWorkspace, routeFeatClsName);
            if (routeFeatureClass == null)
            {
                return null;
            }
            IName routeName = ((IDataset)routeFeatureClass).FullName;
            // The older route classes are keyed on NUMMER (the older protocol's route id), the newer on NUMBER.
            string routeIdFieldName = routeFeatureClass.FindField(DataProtocol.RouteFeatClsProps.RouteIdFieldName) >= 0 ? DataProtocol.RouteFeatClsProps.RouteIdFieldName : GeoDatabaseHelper.DataProtocol.HoogtelijnenRouteProps.RouteIdFieldName;

            // The route locator reads route ids and measures from the route class using the field
            // names and units in DataProtocol.RouteFeatClsProps; an empty where clause uses all
            // routes.
            IRouteLocatorName routeLocatorName = new RouteMeasureLocatorNameClass();
            routeLocatorName.RouteFeatureClassName = routeName;
            routeLocatorName.RouteIDFieldName = routeIdFieldName;
            routeLocatorName.RouteIDIsUnique = DataProtocol.RouteFeatClsProps.IdIsUnique;
            routeLocatorName.RouteMeasureUnit = DataProtocol.RouteFeatClsProps.MeasureUnit;
            routeLocatorName.RouteWhereClause = "";
            
            IRouteEventProperties2 routeEventProperties = new RouteMeasurePointPropertiesClass();
            routeEventProperties.EventMeasureUnit = DataProtocol.RouteFeatClsProps.MeasureUnit;
            routeEventProperties.EventRouteIDFieldName = routeIdFieldName;

            // An error field is added to the event class, so events that cannot be located on a
            // route still appear with the reason in that field.
            routeEventProperties.AddErrorField = true;
            routeEventProperties.ErrorFieldName = DataProtocol.RouteFeatClsProps.ErrorFieldName;
            
            var routeMeasPointProps = routeEventProperties as IRouteMeasurePointProperties2;
            routeMeasPointProps.AsPointFeature = DataProtocol.RouteFeatClsProps.AsPointFeature;
            routeMeasPointProps.MeasureFieldName = DataProtocol.RouteFeatClsProps.MeasureFieldName;

            // This event table check comes after the route class was already opened; null is
            // returned for either one missing.
            if(!((IWorkspace2)eventWorkspace).NameExists[esriDatasetType.esriDTTable, eventableName])
            {
                return null;
            }
            ITable eventTable = ((IFeatureWorkspace) eventWorkspace).OpenTable(eventableName);
            IName eventableTableName = ((IDataset)eventTable).FullName;

            IRouteEventSourceName routeEventSourceName = new RouteEventSourceNameClass();
            routeEventSourceName.EventTableName = eventableTableName;
            routeEventSourceName.EventProperties = (IRouteEventProperties)routeEventProperties;
            routeEventSourceName.RouteLocatorName = routeLocatorName;
            var routeEventSourceName1 = routeEventSourceName as IName;
            // Opening the name builds a dynamic event layer rather than a stored class; "as"
            // yields null if the result is not a feature class.
            return routeEventSourceName1.Open() as IFeatureClass;
        }

        /// <summary>
        /// Creates the feature class by provided parameters
        /// </summary>
        /// <param name="workspace">IWorkspace</param>
        /// <param name="spatialReference">ISpatialReference</param>
        /// <param name="featureClassName">feature class name</param>
        /// <param name="shapeType">esriGeometryType</param>
        public static IFeatureClass CreateFeatureClass(IWorkspace workspace, ISpatialReference spatialReference, string featureClassName, esriGeometryType shapeType)
            {
            try
                {
                IFeatureWorkspace featureWorkspace = (IFeatureWorkspace) workspace;
                IFields shapeFields = new FieldsClass();
                IFeatureClass fc;
                //use IGeometryDefEdit interface to set the geometry definition for the shape field.
                IGeometryDef geometryDef = new GeometryDefClass();
                ((IGeometryDefEdit) geometryDef).GeometryType_2 = shapeType;
                ((IGeometryDefEdit) geometryDef).HasM_2 = false;
                ((IGeometryDefEdit) geometryDef).HasZ_2 = false;
                ((IGeometryDefEdit) geometryDef).SpatialReference_2 = spatialReference;
                IFields featureFields;

                // The class gets only Shape and OBJECTID; callers add any attribute fields later.
                IField field = new FieldClass();
                IFieldEdit field_edit = (IFieldEdit) field;
                field_edit.Name_2 = "Shape";
                field_edit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                field_edit.GeometryDef_2 = geometryDef;
                ((IFieldsEdit) shapeFields).AddField(field);

                field = new FieldClass();
                field_edit = (IFieldEdit) field;
                field_edit.Name_2 = "OBJECTID";
                field_edit.Type_2 = esriFieldType.esriFieldTypeOID;
                ((IFieldsEdit) shapeFields).AddField(field);

                featureFields = shapeFields;

                // create the feature class
                fc = featureWorkspace.CreateFeatureClass(featureClassName, featureFields,
                    null, null, esriFeatureType.esriFTSimple, "Shape", null);

                if(fc == null)
                    {
                    return null;
                    }
                return fc;
                }
            catch(Exception)
                {
                return null;
                }
            }

        /// <summary>
        /// Creates the feature class by provided parameters
        /// </summary>
        /// <param name="workspace">IWorkspace</param>
        /// <param name="featureClassName">feature class name</param>
        /// <param name="referenceFeatureClass">ireference feature class</param>
        public static IFeatureClass CreateFeatureClass(IWorkspace workspace, string featureClassName, IFeatureClass referenceFeatureClass)
            {
            // An existing class is reused and emptied instead of recreated, so its current schema
            // is kept even if it differs from the reference class.
            if (ExistsFeatureClass(workspace, featureClassName))
                {
                var fc = OpenFeatureClass(workspace, featureClassName);
                DeleteAllRecords(fc);
                return fc;
                }

            try
                {
                IFeatureClass fc;
                var referenceDataset = (IGeoDataset)(IDataset)referenceFeatureClass;
                IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;

                //create fields collection
                var shapeFields = new FieldsClass(); var fieldsEdit = (IFieldsEdit)shapeFields;
                //clsid
                var clsid = new UIDClass(); clsid.Value = "esriGeodatabase.Feature";
                //geometry definition
                IGeometryDef geometryDef = new GeometryDefClass();
                var geometryDefEdit = (IGeometryDefEdit)geometryDef;
                geometryDefEdit.GeometryType_2 = referenceFeatureClass.ShapeType; 
                geometryDefEdit.HasM_2 = false;
                // Unlike the other overload, this creates Z-enabled geometry, so inserted shapes
                // must carry Z values.
                geometryDefEdit.HasZ_2 = true;
                geometryDefEdit.SpatialReference_2 = referenceDataset.SpatialReference;

                //Shape field 
                IField field = new FieldClass(); var fieldEdit = (IFieldEdit)field;
                fieldEdit.Name_2 = "Shape";
                fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                fieldEdit.GeometryDef_2 = geometryDef;
                fieldsEdit.AddField(field);

                //oid
                field = new FieldClass(); fieldEdit = (IFieldEdit)field;
                fieldEdit.Name_2 = "OBJECTID";
                fieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
                fieldsEdit.AddField(field);

                //all other fields
                for (int j = 0; j < referenceFeatureClass.Fields.FieldCount; j++)
                    {
                    IField f = referenceFeatureClass.Fields.get_Field(j);
                    string fieldName = f.Name;
                    // OID and geometry fields are skipped because new ones were added above; the
                    // reference's length and area fields are skipped since the geodatabase
                    // maintains those itself.
                    if (f.Type != esriFieldType.esriFieldTypeOID && f.Type != esriFieldType.esriFieldTypeGeometry)
                        {
                        if (referenceFeatureClass.LengthField == null || referenceFeatureClass.LengthField.Name != fieldName)
                            {
                            if (referenceFeatureClass.AreaField == null || referenceFeatureClass.AreaField.Name != fieldName)
                                {
                                fieldsEdit.AddField(f);
                                }
                            }
                        }
                    }

                var featureFields = shapeFields;
                // create the feature class
                if (referenceFeatureClass.FeatureDataset != null)
                    {
                    fc = referenceFeatureClass.FeatureDataset.CreateFeatureClass(featureClassName, featureFields, clsid, null, esriFeatureType.esriFTSimple, "Shape", null);
                    }
                else
                    {
                    fc = featureWorkspace.CreateFeatureClass(featureClassName, featureFields,clsid , null, esriFeatureType.esriFTSimple, "Shape", null);
                    }
                
                if (fc == null)
                    {
                    return null;
                    }
                return fc;
                }
            catch (Exception)
                {
                return null;
                }
            }

        /// <summary>
        /// Copies the feature class in the same workspace
        /// </summary>
        /// <param name="workspace">IWorkspace</param>
        /// <param name="fromFeatureClassName">from feature class name</param>
        /// <param name="toFeatureClassName">to feature class name</param>
        /// <remarks>Throws an exception if error occures while executiog geoprocessing</remarks>
        public static void CopyFeatureClass(IWorkspace workspace, string fromFeatureClassName, string toFeatureClassName)
            {
            //input dataset path
            fromFeatureClassName = workspace.PathName + "\\" + fromFeatureClassName;
            
            //if output dataset exists
            if (OpenFeatureClass(workspace, toFeatureClassName) != null)
                {
                    // Feature class exists; it is kept because deleting it takes too many resources
                    return;
                }
            
            //output dataset path
            toFeatureClassName = workspace.PathName + "\\" + toFeatureClassName;

            //execute copy
            Geoprocessor gp = new Geoprocessor();
            // OverwriteOutput is set, but the early return above means an existing target is never
            // overwritten by this overload.
            gp.OverwriteOutput = true;
            gp.AddOutputsToMap = false;
            Copy copy = new Copy();
            copy.in_data = fromFeatureClassName;
            copy.out_data = toFeatureClassName;

            // Execute returns null on failure; severity 2 asks for error messages only, which go
            // into the exception text.
            if (gp.Execute(copy, null) == null)
                {
                object sev = 2;
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorGeoproccesingOperation, "copy featureclass", gp.GetMessages(ref sev)));
                }
            }
        
        /// <summary>
        /// Copies the feature class from one workspace to another
        /// </summary>
        /// <param name="fromWorkspace">IWorkspace</param>
        /// <param name="toWorkspace">IWorkspace</param>
        /// <param name="featureClassName">feature class name</param>
        /// <remarks>Throws an exception if error occures while executiog geoprocessing</remarks>
        public static void CopyFeatureClass(IWorkspace fromWorkspace, IWorkspace toWorkspace, string featureClassName)
            {
            var featureClass = OpenFeatureClass(fromWorkspace, featureClassName);
            if (featureClass == null)
                {
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorGeoproccesingOperation, "CopyFeatureClass", "featureclass to copy: " + featureClassName + " does not exist"));
                }
            string datasetname= "";
            if (featureClass.FeatureDataset != null)
                datasetname = featureClass.FeatureDataset.Name + "\\";
            //output and input dataset paths
            string outputFc = toWorkspace.PathName + "\\" + datasetname + featureClassName;
            string inputFc = fromWorkspace.PathName + "\\" + datasetname + featureClassName;

            //execute copy
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            gp.AddOutputsToMap = false;
            Copy copy = new Copy();
            copy.in_data = inputFc;
            copy.out_data = outputFc;

            if (gp.Execute(copy, null) == null)
                {
                object sev = 2;

                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorGeoproccesingOperation, "copy featureclass", gp.GetMessages(ref sev)));
                }
            }

        /// <summary>
        /// Copies the feature class from one workspace to another
        /// </summary>
        /// <param name="fromFeatureClassName">from feature class name</param>
        /// <param name="toFeatureClassName">to feature class name</param>
        /// <remarks>Throws an exception if error occures while executiog geoprocessing</remarks>
        public static void CopyFeatureClass(string fromFeatureClassName, string toFeatureClassName)
        {
            //execute copy
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            gp.AddOutputsToMap = false;
            Copy copy = new Copy();
            copy.in_data = fromFeatureClassName;
            copy.out_data = toFeatureClassName;

            if (gp.Execute(copy, null) == null)
            {
                object sev = 2;

                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorGeoproccesingOperation, "copy featureclass", gp.GetMessages(ref sev)));
            }
        }

        public static void CopyFeatureClass(IWorkspace fromWorkspace, DatasetProperties fromDataset, IWorkspace toWorkspace, DatasetProperties toDataset)
        {
            // The feature dataset segment is always inserted; with an empty FeatureDatasetName the
            // path gets a doubled backslash.
            string outputFc = toWorkspace.PathName + "\\" + toDataset.FeatureDatasetName + "\\" + toDataset.DatasetName;
            string inputFc = fromWorkspace.PathName + "\\" + fromDataset.FeatureDatasetName + "\\" + fromDataset.DatasetName;

            //execute copy
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            gp.AddOutputsToMap = false;
            Copy copy = new Copy();
            copy.in_data = inputFc;
            copy.out_data = outputFc;

            if (gp.Execute(copy, null) == null)
            {
                object sev = 2;

                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorGeoproccesingOperation, "copy featureclass", gp.GetMessages(ref sev)));
            }
        }

        public static void CopyFeatures(IWorkspace workspace, string fromFeatureClassName, string toFeatureClassName, bool overwrite)
        {
            // overwrite true replaces the target with CopyFeatures; false appends into the
            // existing target.
            if (overwrite)
            {
                CopyFeatures(workspace, fromFeatureClassName, toFeatureClassName);
            }
            else 
            {
                AppendFeatures(workspace, fromFeatureClassName, toFeatureClassName);
            }
        }

        private static void CopyFeatures(IWorkspace workspace, string fromFeatureClassName, string toFeatureClassName)
        {
        
            // Names starting with "IN_MEMORY" (case-sensitive) are used as given; names shorter
            // than 9 characters take the first branch without calling Substring.
            if (fromFeatureClassName.Length < 9 || string.CompareOrdinal(fromFeatureClassName.Substring(0,9), "IN_MEMORY") != 0)
            {
                bool isInGdb = false;
                string from_folder_path = System.IO.Path.GetDirectoryName(fromFeatureClassName);
                // A source whose folder is an existing ".gdb" directory is treated as a full path
                // already; anything else is resolved relative to the workspace.
                if (from_folder_path != null && (!from_folder_path.Equals(String.Empty) && System.IO.Directory.Exists(from_folder_path) && from_folder_path.ToLower().EndsWith(".gdb")))
                    isInGdb = true;

                if(!isInGdb)
                    fromFeatureClassName = workspace.PathName + "\\" + fromFeatureClassName;
            }

            IFeatureClass outputDataset = OpenFeatureClass(workspace, toFeatureClassName);
            if (outputDataset != null)
            {
                IDataset dataset = (IDataset) outputDataset;
                var datasetname = "";
                if (outputDataset.FeatureDataset != null)
                    datasetname = outputDataset.FeatureDataset.Name + "\\";
                // An existing target is rebuilt from its own workspace and feature dataset, so the
                // copy lands inside its feature dataset rather than at workspace root.
                toFeatureClassName = dataset.Workspace.PathName + "\\" + datasetname + dataset.Name;
            }
            else
            {
                toFeatureClassName = workspace.PathName + "\\" + toFeatureClassName;
            }

            //execute copy
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            gp.AddOutputsToMap = false;
            CopyFeatures copyFeatures = new CopyFeatures();
            copyFeatures.in_features = fromFeatureClassName;
            copyFeatures.out_feature_class = toFeatureClassName;

            if (gp.Execute(copyFeatures, null) == null)
            {
                object sev = 2;
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorGeoproccesingOperation, "copy featureclass", gp.GetMessages(ref sev)));
            }
        }

        private static void AppendFeatures(IWorkspace workspace, string fromFeatureClassName, string toFeatureClassName)
        {
            if (fromFeatureClassName.Length < 9 || string.CompareOrdinal(fromFeatureClassName.Substring(0, 9), "IN_MEMORY") != 0)
            {
                bool isInGdb = false;
                string from_folder_path = System.IO.Path.GetDirectoryName(fromFeatureClassName);
                if (from_folder_path != null && (!from_folder_path.Equals(String.Empty) && System.IO.Directory.Exists(from_folder_path) && from_folder_path.ToLower().EndsWith(".gdb")))
                    isInGdb = true;

                if (!isInGdb)
                    fromFeatureClassName = workspace.PathName + "\\" + fromFeatureClassName;
            }

            // The target must already exist: a null outputDataset causes a NullReferenceException
            // on the next lines.
            IFeatureClass outputDataset = OpenFeatureClass(workspace, toFeatureClassName);
            IDataset dataset = (IDataset) outputDataset;
            var datasetname = "";
            if(outputDataset.FeatureDataset != null)
                datasetname = outputDataset.FeatureDataset.Name + "\\";
            toFeatureClassName = dataset.Workspace.PathName + "\\" + datasetname + dataset.Name;

            //execute append
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            gp.AddOutputsToMap = false;
            StringBuilder sInputCat = new StringBuilder();
            // Append takes a semicolon-separated list of inputs; here the list holds one path plus
            // a trailing semicolon.
            sInputCat.AppendFormat("{0};", fromFeatureClassName);

            ESRI.ArcGIS.DataManagementTools.Append appendCat = new ESRI.ArcGIS.DataManagementTools.Append();
            appendCat.inputs = sInputCat.ToString();
            appendCat.target = toFeatureClassName;

            if (gp.Execute(appendCat, null) == null)
            {
                object sev = 2;
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorGeoproccesingOperation, "append features", gp.GetMessages(ref sev)));
            }
        }

        /// <summary>
        /// Copies records from the table in one workspace to another table in another workspace using ArcObjects
        /// So advantage is that workspace can be remote database like SQL Server and ArcObjects work perfectly.
        /// </summary>
        /// <param name="inputTablePath">dataset that is subject of copying, must have path to workspace</param>
        /// <param name="outputTablePath">dataset that is output, must have path to workspace</param>        
        public static int CopyRecordsToTableArcObjects(string inputTablePath, string outputTablePath)
        {
            var inputWorkspace = GdbWorkspaceHelper.OpenGdb(inputTablePath.Substring(0, inputTablePath.IndexOf(".gdb", StringComparison.Ordinal) + 4));
            var outputWorkspace = GdbWorkspaceHelper.OpenGdb(outputTablePath.Substring(0, outputTablePath.IndexOf(".gdb", StringComparison.Ordinal) + 4));

            string inputFeatClassName = inputTablePath.Substring(inputTablePath.LastIndexOf("\\", StringComparison.Ordinal) + 1);
            string outputFeatClassName = outputTablePath.Substring(outputTablePath.LastIndexOf("\\", StringComparison.Ordinal) + 1);

            
            var inputTable = OpenTable(inputWorkspace, inputFeatClassName);
            var outputTable = OpenTable(outputWorkspace, outputFeatClassName);
            if(inputTable != null && outputTable != null)
                {
                // Recycling cursor: each row object is overwritten on NextRow, so
                // InsertRowsFromCursor copies values before advancing.
                var cursor = inputTable.Search(null, true);
                int numberOfCopiedRows = InsertRowsFromCursor(cursor, outputTable);
                // The search cursor is released explicitly so its read lock on the input table
                // ends now and not at garbage collection.
                if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                
                inputTable = null;
                outputTable = null;
                outputWorkspace = null;
                return numberOfCopiedRows;
                }
            // Reached when either table is missing; the message does not say which one.
            throw new BaselineException("One of the following featureclass was not found: " + inputFeatClassName + " OR " + outputFeatClassName);
        }

        
        /// <summary>
        /// Copies records from the featureclass in one workspace to another featureclass in another workspace using ArcObjects
        /// So advantage is that workspace can be remote database like SQL Server and ArcObjects work perfectly.
        /// </summary>
        /// <param name="inputdatasetPath">dataset that is subject of copying, must have path to workspace</param>
        /// <param name="outputDatasetPath">dataset that is output, must have path to workspace</param>
        /// <param name="replacePoint">Whether the point has to be replaced by the current, or only use the new point when it is not there</param>
        public static int CopyRecordsToFeatureClassArcObjects(string inputdatasetPath, string outputDatasetPath, bool replacePoint=false)
        {
            BaselineSystem system = BaselineSystem.GetInstance();
            inputdatasetPath = inputdatasetPath.Replace("/", "\\");
            outputDatasetPath = outputDatasetPath.Replace("/", "\\");
            system.Log.Debug(EnumLogType.General, "   CopyRecords with ArcObjects from: " + inputdatasetPath + " to " + outputDatasetPath);

            var inputWorkspace = GdbWorkspaceHelper.OpenGdb(inputdatasetPath.Substring(0, inputdatasetPath.IndexOf(".gdb", StringComparison.Ordinal) + 4));
            var outputWorkspace = GdbWorkspaceHelper.OpenGdb(outputDatasetPath.Substring(0, outputDatasetPath.IndexOf(".gdb", StringComparison.Ordinal) + 4));

            string inputFeatClassName = inputdatasetPath.Substring(inputdatasetPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);
            string outputFeatClassName = outputDatasetPath.Substring(outputDatasetPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);

            
            var inputFeatureClass = OpenFeatureClass(inputWorkspace, inputFeatClassName);
            var outputFeatureClass = OpenFeatureClass(outputWorkspace, outputFeatClassName);
            if(inputFeatureClass != null && outputFeatureClass != null)
                {
                var cursor = inputFeatureClass.Search(null, true);
                int numberOfCopiedFeatures;
                if (replacePoint)
	                {
		                // replacePoint true skips input features that intersect anything already
		                // in the target; false inserts every feature.
		                numberOfCopiedFeatures = InsertFeaturesFromCursorReplacingPoint(cursor, outputFeatureClass);
	                }
                else
                {
	                numberOfCopiedFeatures = InsertFeaturesFromCursor(cursor, outputFeatureClass);
                }
                if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                
                inputFeatureClass = null;
                outputFeatureClass = null;
                outputWorkspace = null;
                return numberOfCopiedFeatures;
                }


            throw new BaselineException("One of the following featureclass was not found: " + inputFeatClassName + " OR " + outputFeatClassName);
        }

        /// <summary>
        /// Copies records from the featureclass in one workspace to another featureclass in another workspace using ArcObjects
        /// So advantage is that workspace can be remote database like SQL Server and ArcObjects work perfectly.
        /// Also editsession on gdb is used.  Geodatabase is closed after copy willl whole session is stopped.
        /// </summary>
        /// <param name="inputdatasetPath">dataset that is subject of copying, must have path to workspace</param>
        /// <param name="outputDatasetPath">dataset that is output, must have path to workspace</param>
        public static int CopyRecordsToFeatureClassArcObjectsWithEditSession(string inputdatasetPath, string outputDatasetPath)
        {
            BaselineSystem system = BaselineSystem.GetInstance();
            inputdatasetPath = inputdatasetPath.Replace("/", "\\"); 
            outputDatasetPath = outputDatasetPath.Replace("/", "\\");
            system.Log.Debug(EnumLogType.General, "   CopyRecordsWithEditSession from: " + inputdatasetPath + " to " + outputDatasetPath);

            var inputWorkspace = GdbWorkspaceHelper.OpenGdb(inputdatasetPath.Substring(0, inputdatasetPath.IndexOf(".gdb", StringComparison.Ordinal) + 4));
            var outputWorkspace = GdbWorkspaceHelper.OpenGdb(outputDatasetPath.Substring(0, outputDatasetPath.IndexOf(".gdb", StringComparison.Ordinal) + 4));

            string inputFeatClassName = inputdatasetPath.Substring(inputdatasetPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);
            string outputFeatClassName = outputDatasetPath.Substring(outputDatasetPath.LastIndexOf("\\", StringComparison.Ordinal) + 1);

            
            var inputFeatureClass = OpenFeatureClass(inputWorkspace, inputFeatClassName);
            var outputFeatureClass = OpenFeatureClass(outputWorkspace, outputFeatClassName);
            if (inputFeatureClass != null && outputFeatureClass != null)
            {
                var workspaceEdit = (IWorkspaceEdit)outputWorkspace;
                // StartEditing(false) opens the edit session without undo/redo; StopEditing(true)
                // saves. If an insert throws, the session stays open and nothing is saved.
                workspaceEdit.StartEditing(false);
                var cursor = inputFeatureClass.Search(null, true);
            
                int numberOfCopiedFeatures = InsertFeaturesFromCursor(cursor, outputFeatureClass);
                if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);

                workspaceEdit.StopEditing(true);
                
                inputFeatureClass = null;
                outputFeatureClass = null;
                outputWorkspace = null;
                return numberOfCopiedFeatures;
            }


            throw new BaselineException("One of the following featureclass was not found: " + inputFeatClassName + " OR " + outputFeatClassName);
            
        }

        /// <summary>
        /// Copies records from the featureclass in one workspace to another featureclass in another workspace using ArcObjects
        /// So advantage is that workspace can be remote database like SQL Server and ArcObjects work perfectly.
        /// </summary>
        /// <param name="inSearchCursor">out object of feature cursor search</param>
        /// <param name="outFeatureClass">output featureclass object</param>
        /// <returns>number of inserted records</returns>
        private static int InsertFeaturesFromCursorOperation(IFeatureCursor inSearchCursor, IFeatureClass outFeatureClass, IWorkspaceEdit workspaceEdit)
        {
            int numOfInsertedRecords = 0;
            int editCounter = 0;
            workspaceEdit.StartEditOperation();

            // Insert(true) opens a buffered insert cursor, so rows are only guaranteed written
            // after Flush; every exit path below flushes before releasing the cursor.
            IFeatureCursor insertCursor = outFeatureClass.Insert(true);
            var pFeatureBuffer = outFeatureClass.CreateFeatureBuffer();
            IFeatureClassLoad featureClassLoad = outFeatureClass as IFeatureClassLoad;
            //Loading Mode
            featureClassLoad.LoadOnlyMode = true;

            var inFeature = inSearchCursor.NextFeature();

            while (inFeature != null)
            {
                for (int iField = 0; iField < inSearchCursor.Fields.FieldCount; iField++)
                {
                    var currentField = inSearchCursor.Fields.get_Field(iField);
                    if (currentField.Editable && pFeatureBuffer.Fields.FindField(currentField.Name) != -1)
                    {
                        // The FindField check above already proved the index exists, so this test
                        // of the returned field adds no other condition; the value is written at
                        // the same index.
                        if(pFeatureBuffer.Fields.get_Field(pFeatureBuffer.Fields.FindField(currentField.Name)) != null)
                            pFeatureBuffer.set_Value(pFeatureBuffer.Fields.FindField(currentField.Name), inFeature.get_Value(iField));
                    }
                }

                pFeatureBuffer.Shape = inFeature.ShapeCopy;
                insertCursor.InsertFeature(pFeatureBuffer);
                // Every 10001 inserted features (editCounter climbs 0..10000 before resetting) the
                // cursor is flushed and the edit operation closed and reopened, keeping each
                // operation bounded in size; a fresh cursor and buffer are then created because
                // the old ones are released.
                if (editCounter == 10000)
                {
                    insertCursor.Flush();
                    editCounter = 0;
                    // The buffer and cursor are released before StopEditOperation so the operation
                    // can close with no open insert cursor on the class; the replacements are
                    // created only after StartEditOperation.
                    if (Marshal.IsComObject(pFeatureBuffer)) Marshal.ReleaseComObject(pFeatureBuffer);
                    if (Marshal.IsComObject(insertCursor)) Marshal.ReleaseComObject(insertCursor);
                    workspaceEdit.StopEditOperation();
                    workspaceEdit.StartEditOperation();
                    insertCursor = outFeatureClass.Insert(true);
                    pFeatureBuffer = outFeatureClass.CreateFeatureBuffer();
                }
                else
                {
                    editCounter++;
                }
                inFeature = inSearchCursor.NextFeature();
                // The count is raised after the insert and after advancing, so it equals the
                // number of InsertFeature calls, including those still buffered when a batch
                // boundary is reached.
                numOfInsertedRecords++;
            }
            // Flush here writes the last partial batch; without it up to 10000 buffered features
            // could be lost when the cursor is released.
            insertCursor.Flush();
            if (Marshal.IsComObject(pFeatureBuffer)) Marshal.ReleaseComObject(pFeatureBuffer);
            if (Marshal.IsComObject(insertCursor)) Marshal.ReleaseComObject(insertCursor);
            // LoadOnlyMode is switched back off before the edit operation closes; if any insert
            // throws, the class stays in load-only mode because there is no finally block.
            featureClassLoad.LoadOnlyMode = false;
            workspaceEdit.StopEditOperation();
            return numOfInsertedRecords;
        }

        /// <summary>
        /// Copies records from the featureclass in one workspace to another featureclass in another workspace using ArcObjects
        /// So advantage is that workspace can be remote database like SQL Server and ArcObjects work perfectly.
        /// </summary>
        /// <param name="inSearchCursor">out object of feature cursor search</param>
        /// <param name="outFeatureClass">output featureclass object</param>
        /// <returns>number of inserted records</returns>
        private static int InsertFeaturesFromCursor(IFeatureCursor inSearchCursor, IFeatureClass outFeatureClass)
        {
            int numOfInsertedRecords = 0;
            IFeatureCursor insertCursor = outFeatureClass.Insert(true);
            var pFeatureBuffer = outFeatureClass.CreateFeatureBuffer();
            IFeatureClassLoad featureClassLoad = outFeatureClass as IFeatureClassLoad;
            //Loading Mode
            featureClassLoad.LoadOnlyMode = true;

            var inFeature = inSearchCursor.NextFeature();
            while (inFeature != null)
            {
                for (int iField = 0; iField < inSearchCursor.Fields.FieldCount; iField++)
                {
                    IField currentField = inSearchCursor.Fields.get_Field(iField);
                    int outputFieldIndex = pFeatureBuffer.Fields.FindField(currentField.Name);

                    if (currentField.Editable && outputFieldIndex != -1)
                    {
                        // Values are matched by field name, not position; input fields that are
                        // not editable (object id, shape length/area) or that have no same-named
                        // output field are skipped, and output fields with no match keep whatever
                        // value the reused buffer held from the previous feature.
                        pFeatureBuffer.set_Value(outputFieldIndex, inFeature.get_Value(iField));
                    }
                }
                // ShapeCopy gives the buffer its own geometry instance, so the reused buffer never
                // shares a geometry with the input feature that the cursor recycles.
                pFeatureBuffer.Shape = inFeature.ShapeCopy;
                insertCursor.InsertFeature(pFeatureBuffer);
                // The input cursor was opened recycling (Search(null, true)), so inFeature is
                // overwritten by each NextFeature call and must be fully copied into the buffer
                // before advancing.
                inFeature = inSearchCursor.NextFeature();
                numOfInsertedRecords++;
            }
            insertCursor.Flush();
            if (Marshal.IsComObject(insertCursor)) Marshal.ReleaseComObject(insertCursor);
            if (Marshal.IsComObject(pFeatureBuffer)) Marshal.ReleaseComObject(pFeatureBuffer);
            featureClassLoad.LoadOnlyMode = false;
            return numOfInsertedRecords;
        }

        /// <summary>
        /// Copies records from the featureclass in one workspace to another featureclass in another workspace using ArcObjects
        /// So advantage is that workspace can be remote database like SQL Server and ArcObjects work perfectly.
        /// </summary>
        /// <remarks>It verifies if the feature already exists before adding it (looks for features on same coordinate in target)</remarks>
        /// <param name="inSearchCursor">out object of feature cursor search</param>
        /// <param name="outFeatureClass">output featureclass object</param>
        /// <returns>number of inserted records</returns>
        private static int InsertFeaturesFromCursorReplacingPoint(IFeatureCursor inSearchCursor, IFeatureClass outFeatureClass)
        {
            int numOfInsertedRecords = 0;
            var insertCursor = outFeatureClass.Insert(true);
            var pFeatureBuffer = outFeatureClass.CreateFeatureBuffer();
            
            // Features are inserted only when the target holds no feature intersecting the input
            // shape; features inserted earlier in this same loop may still be in the insert buffer
            // and not counted by FeatureCount, so two overlapping inputs in one run can both be
            // inserted.
            for (IFeature feature = inSearchCursor.NextFeature(); feature != null; feature = inSearchCursor.NextFeature())
            {
                
	                var spFilter = new SpatialFilterClass();
	                spFilter.Geometry = feature.Shape;
	                spFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
				// FeatureCount with an Intersects filter is one query against the target per input
				// feature, so the cost grows with input size.
				if (outFeatureClass.FeatureCount(spFilter) == 0)
				{
					for (int iField = 0; iField < inSearchCursor.Fields.FieldCount; iField++)
		                {
		                    IField currentField = inSearchCursor.Fields.get_Field(iField);
		                    int outputFieldIndex = pFeatureBuffer.Fields.FindField(currentField.Name);

		                    if (currentField.Editable && outputFieldIndex != -1)
		                    {
		                        pFeatureBuffer.set_Value(outputFieldIndex, feature.get_Value(iField));
		                    }
		                }
		                pFeatureBuffer.Shape = feature.ShapeCopy;
		                insertCursor.InsertFeature(pFeatureBuffer);
						// Only inserted features are counted; skipped duplicates do not
						// contribute, so the result can be smaller than the input count.
						numOfInsertedRecords++;
				}
            }
            // This variant never enables load-only mode, because the per-feature spatial query
            // above reads the target while inserting.
            insertCursor.Flush();
            if (Marshal.IsComObject(insertCursor)) Marshal.ReleaseComObject(insertCursor);
            if (Marshal.IsComObject(pFeatureBuffer)) Marshal.ReleaseComObject(pFeatureBuffer);
            return numOfInsertedRecords;
        }


        private static int InsertRowsFromCursor(ICursor inSearchCursor, ITable outFeatureClass)
        {
            // outFeatureClass here is a plain table; the buffered insert cursor is flushed once
            // after all rows, so a failure before Flush can leave rows unwritten.
            var insertCursor = outFeatureClass.Insert(true);
            var pRowBuffer = outFeatureClass.CreateRowBuffer();

            int numOfInsertedRecords = 0;
            var inRow = inSearchCursor.NextRow();
            while (inRow != null)
            {
                for (int iField = 0; iField < inSearchCursor.Fields.FieldCount; iField++)
                {
                    var currentField = inSearchCursor.Fields.get_Field(iField);
                    var outFieldIndex = pRowBuffer.Fields.FindField(currentField.Name);
                    if (currentField.Editable && outFieldIndex != -1)
                    {
                        // Rows are matched by field name; non-editable input fields and names
                        // missing from the output are skipped, and unmatched output fields keep
                        // the buffer's previous value.
                        pRowBuffer.set_Value(outFieldIndex, inRow.get_Value(iField));
                    }
                }
                insertCursor.InsertRow(pRowBuffer);
                inRow = inSearchCursor.NextRow();
                numOfInsertedRecords++;
            }
            insertCursor.Flush();
            if (Marshal.IsComObject(pRowBuffer)) Marshal.ReleaseComObject(pRowBuffer);
            if (Marshal.IsComObject(insertCursor)) Marshal.ReleaseComObject(insertCursor);
            return numOfInsertedRecords;
        }

        /// <summary>
        /// Adds the new field to feature class. An existing field with the same name is deleted first.
        /// </summary>
        /// <param name="featureClass">IFeatureClass</param>
        /// <param name="fieldName">field name</param>
        /// <param name="fieldType">esriFieldType</param>
        /// <param name="isNullable">bool</param>
        /// <param name="length">length of the field</param>
        public static void AddField(IFeatureClass featureClass, string fieldName, esriFieldType fieldType, bool isNullable, int length)
        {
            int index = featureClass.FindField(fieldName);
            if (index != -1)
            {
                // An existing field of this name is dropped first, so its data is lost and the new
                // field starts empty.
                DeleteField(featureClass, index);
            }

            ISchemaLock schemaLock = featureClass as ISchemaLock;
            try
            {
                // An exclusive schema lock is needed to change the schema; the finally block
                // always drops back to shared even when AddField fails.
                schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                //create the field
                IField field = new FieldClass();
                //do not call properties in this way:  field.Name = "Name2 ";
                var fieldEdit = (IFieldEdit) field;
				fieldEdit.Name_2 = fieldName;
				fieldEdit.Type_2 = fieldType;
				fieldEdit.IsNullable_2 = isNullable;
                // Length applies to text fields; the overload below omits it and uses the default.
                fieldEdit.Length_2 = length;

                featureClass.AddField(field);
            }
            finally
            {
                schemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
            }
        }

        /// <summary>
        /// Adds the new field to feature class. An existing field with the same name is deleted first.
        /// </summary>
        /// <param name="featureClass">IFeatureClass</param>
        /// <param name="fieldName">field name</param>
        /// <param name="fieldType">esriFieldType</param>
        /// <param name="isNullable">bool</param>
        public static void AddField(IFeatureClass featureClass, string fieldName, esriFieldType fieldType, bool isNullable)
        {
            int index = featureClass.FindField(fieldName);
            if (index != -1)
            {
                DeleteField(featureClass, index);
            }

            ISchemaLock schemaLock = featureClass as ISchemaLock;
            try
            {
                schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                //create the field
                IField field = new FieldClass();
                //do not call properties in this way:  field.Name = "Name2 ";
                var fieldEdit = (IFieldEdit) field;
				fieldEdit.Name_2 = fieldName;
				fieldEdit.Type_2 = fieldType;
				fieldEdit.IsNullable_2 = isNullable;

                featureClass.AddField(field);
            }
            finally
            {
                schemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
            }
        }

        /// <summary>
        /// Deletes the field from feature class
        /// </summary>
        /// <param name="featureClass">IFeatureClass</param>
        /// <param name="fieldPos">position of field</param>
        public static void DeleteField(IFeatureClass featureClass, int fieldPos)
        {
            // The field is fetched before taking the lock; an out-of-range position fails here,
            // before any lock change.
            IField field = featureClass.Fields.get_Field(fieldPos);
            ISchemaLock schemaLock = featureClass as ISchemaLock;

            try
            {
                schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                featureClass.DeleteField(field);
            }
            finally
            {
                schemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
            }
        }
        
        /// <summary>
        /// Deletes all rows in a featureclass using geoprocessing tool
        /// </summary>
        /// <param name="featureClass">IFeatureClass</param>
        /// <remarks>Throws an exception if error occures while executiog geoprocessing</remarks>
        public static void DeleteAllRecords(IFeatureClass featureClass)
        {
            //execute delete
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            gp.AddOutputsToMap = false;
            DeleteFeatures delete = new DeleteFeatures();
            delete.in_features = featureClass;
            // The geoprocessor is given the feature class object directly rather than a path.
            if (gp.Execute(delete, null) == null)
                {
                object sev = 2;
                throw new BaselineException(string.Format(Localization.Baseline_Core.ErrorGeoproccesingOperation, "delete features", gp.GetMessages(ref sev)));
                }
        }

        /// <summary>
        /// Deletes all rows in a table using ArcObjects
        /// </summary>
        /// <param name="table">ITable</param>
        public static void DeleteAllRecordsArcObjects(ITable table)
        {
            // A null filter deletes every row.
            table.DeleteSearchedRows(null);
        }

        /// <summary>
        /// Deletes all rows in a featureclass using ArcObjects with editsession
        /// </summary>
        /// <param name="featCls">IFeatureClass</param>
        public static int DeleteAllRecordsArcObjectsWithEditSession(IFeatureClass featCls)
        {
            var workspace = ((IDataset)featCls).Workspace;
            var workspaceEdit = (IWorkspaceEdit)workspace;
            workspaceEdit.StartEditing(false);
            workspaceEdit.StartEditOperation();

            int numOfDeletedRecords = 0;
            // A recycling update cursor is used; DeleteFeature removes the row the cursor
            // currently sits on.
            var delCursor = featCls.Update(null, true);
            var feature = delCursor.NextFeature();
            while (feature != null)
            {
                delCursor.DeleteFeature();
                numOfDeletedRecords++;
                feature = delCursor.NextFeature();
            }
            if (Marshal.IsComObject(delCursor)) Marshal.ReleaseComObject(delCursor);

            workspaceEdit.StopEditOperation();
            // Edits are saved only if the loop completes; an exception leaves the session open
            // with nothing stored.
            workspaceEdit.StopEditing(true);
            return numOfDeletedRecords;
        }

        /// <summary>
        /// Reads the string value from provided feature. Checks for DBNull.
        /// </summary>
        /// <param name="feature">IFeature</param>
        /// <param name="fieldIndex">field index (position)</param>
        /// <returns>string value</returns>
        public static string ReadStringValue(IFeature feature, int fieldIndex)
        {
            // -1 is what FindField returns for a missing field, so a missing field reads as an
            // empty string, the same as a null value.
            if (fieldIndex == -1)
                {
                return string.Empty;
                }
            object v = feature.get_Value(fieldIndex);
            if (v == DBNull.Value)
                {
                return string.Empty;
                }
            return Convert.ToString(v);
        }

        /// <summary>
        /// Reads the integer value from provided feature. Checks for DBNull.
        /// </summary>
        /// <param name="feature">IFeature</param>
        /// <param name="fieldIndex">field index (position)</param>
        /// <returns>integer value</returns>
	    public static int ReadIntegerValue(IFeature feature, int fieldIndex)
	    {
			// A missing field and a null value both read as 0, so 0 cannot be told apart from "no
			// value".
			if (fieldIndex == -1)
			{
				return 0;
			}
		    object v = feature.get_Value(fieldIndex);
		    if (v == DBNull.Value)
		    {
				return 0;
		    }
		    // Convert.ToInt32 rounds non-integer numbers and throws for values outside the Int32
		    // range.
		    return Convert.ToInt32(v);
	    }

	    /// <summary>
        /// Splits polygons by provided featureclasses that are polygon
        /// </summary>
        /// <param name="clippingFc">polygon featureclass that is subject of split</param>        
        public static List<string> SplitPolygonsToFeatureClasses(IFeatureClass clippingFc)
        {
            
            List<string> splitsOnClip = new List<string>();
            //get names
            var cursor = clippingFc.Search(null, true);
            IFeature feature = cursor.NextFeature();
            while (feature != null)
            {
                // The cast requires a string "Name" field; a null value throws an
                // InvalidCastException, and duplicate names are kept, so each duplicate gets its
                // own pass below.
                string value = (string)feature.get_Value(cursor.FindField("Name"));
                splitsOnClip.Add(value);
                feature = cursor.NextFeature();
            }

            if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);

            //foreach name
            //copy the featureclass
            //and keep only the features with that name
            foreach (string splitOnClip in splitsOnClip)
            {

                var featureClass = (IDataset)clippingFc;
                var backUpFCName = "temp_clip_" + splitOnClip;
                // Each name gets a full copy of the whole class; the copy overload returns early
                // when "temp_clip_<name>" already exists, so an older copy is reused and filtered
                // again.
                CopyFeatureClass(featureClass.Workspace, featureClass.Name, backUpFCName);


                // Single quotes are doubled so a name like "O'Neil" stays one SQL literal; rows
                // with any other name, including a null Name, are the ones deleted.
                string whereClause = "Name <> '" + splitOnClip.Replace("'", "''") + "'";
                var qf = new QueryFilterClass();
                qf.WhereClause = whereClause;
                ITable tempTable = (ITable)OpenFeatureClass(featureClass.Workspace, backUpFCName);
                tempTable.DeleteSearchedRows(qf);
                
            }

            return splitsOnClip;
        }
        
        /// <summary>
        /// Reads first geometry from feature class.  
        /// </summary>
        /// <param name="clippingFc">feature class, preferrably with just 1 geometry</param>      
        public static IGeometry ReadFirstGeoemtryFromFeatureClass(IFeatureClass clippingFc)
        {
            var cursor = clippingFc.Search(null, true);
            IFeature feature = cursor.NextFeature();
            // The cursor is released before the shape is read; with a recycling cursor the feature
            // is still referenced. An empty class gives a null feature and a
            // NullReferenceException.
            if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
            return feature.Shape;
        }


        }
    }
