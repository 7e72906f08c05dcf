/*
 * Wraps the focus map and active view of a running ArcMap application. It adds, finds and removes
 * layers, refreshes or zooms the view, converts screen pixels to map units, and draws short-lived
 * symbols straight onto the screen display. Its main path is AssignDatasourcesToLayers: it opens a
 * layer file, copies the description and credits, and walks the file's layers in recursion to bind
 * each one to data in a geodatabase workspace, deleting layers with no data and counting warnings.
 * It then copies the valid layers into a new group layer named "project - variant", adds that
 * group and zooms to the chosen extent. The only state is the application reference, and every
 * method reads the current document from it on each call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Baseline.Localization;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GeoDatabaseExtensions;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using stdole;

namespace Baseline
{
    public partial class MapHelper
    {
        /// <summary>
        /// Set once by the constructor. No method caches the document or map taken from it, so each
        /// call acts on whichever map has focus at that moment.
        /// </summary>
        private IApplication _application;

        /// <summary>
        /// Returns the spatial reference of the focus map as it is when called, not a copy made at
        /// construction.
        /// </summary>
        public ISpatialReference GetSpatialReference()
        {
            var mxDoc = (IMxDocument)_application.Document;
            var map = mxDoc.FocusMap;

            return map.SpatialReference;
        }

        public MapHelper(IApplication application)
        {
            _application = application;
        }

        // Add a featureclass to the map and return the featurelayer object
        // If top=true then move the layer to the top
        public IFeatureLayer AddFeatureLayer(IFeatureClass featureClass, string name, bool visible, bool top)
        {
            // A new feature layer wraps the given class. Its name and visibility are set before
            // AddLayer, so it enters the map already in that state.
            IFeatureLayer featureLayer = new FeatureLayerClass();
            featureLayer.FeatureClass = featureClass;
            ILayer layer = featureLayer; ;
            layer.Name = name;
            IMap map = ((IMxDocument)_application.Document).FocusMap;
            layer.Visible = visible; 
            map.AddLayer(layer);
            if (top)
            {
                // Index 0 is the first position in the map's layer list, which is the top of the
                // table of contents.
                map.MoveLayer(layer, 0);
            }

            return featureLayer;
        }

        /// <summary>
        /// Replaces the layer's renderer with the one stored in the layer file and turns annotation
        /// on. The layer's feature class is left as it is, so only the symbology comes from the
        /// file.
        /// </summary>
        public void ApplyLayerFilerToLayer(IFeatureLayer featureLayer, string lyrFile)
        {
            var geoFeaturelayer = (IGeoFeatureLayer)featureLayer;
            geoFeaturelayer.Renderer = GetRendererFromLayerFile(lyrFile);
            geoFeaturelayer.DisplayAnnotation = true;
        }

        private IFeatureRenderer GetRendererFromLayerFile(string lyrFile)
        {
            // Setting the path on the catalog object loads the layer file, and its Layer property
            // then gives the stored top-level layer.
            GxLayer gx = new GxLayerClass();
            (gx as IGxFile).Path = lyrFile;

            ILayer layer2 = (ILayer)gx.Layer;

            // A direct cast, so a layer file whose top layer is not a geo feature layer makes this
            // throw InvalidCastException rather than return null.
            var geoFeaturelayer = (IGeoFeatureLayer)layer2;

            return geoFeaturelayer.Renderer;
        }

        // Use this to remove a layer from the focusmap.
        internal void RemoveFeatureLayer(IFeatureLayer featureLayer)
        {
            IMxDocument mxdoc = (IMxDocument)_application.Document;

            // Removes the given layer object from the focus map. Layers with the same name that
            // are different objects are not affected.
            mxdoc.FocusMap.DeleteLayer(featureLayer);
        }

        private void AddLayerToMap(ILayer layer)
        {
            var map = ((IMxDocument)_application.Document).FocusMap;
            // The add is skipped when ExistsInTheMap finds this same layer object already in the
            // map, so calling twice with one object does not add it twice.
            if (!ExistsInTheMap(layer))
            {
                map.AddLayer(layer);
            }
        }

        public void RemoveAllLayers()
        {
            var map = ((IMxDocument)_application.Document).FocusMap;

            // Empties the focus map of all its layers in one call.
            map.ClearLayers();
        }

        /// <summary>
        /// Checks by object reference, not by name. Feature layers are searched with the
        /// feature-layer enumeration and group layers with the recursive group-layer enumeration.
        /// Any other layer type returns false.
        /// </summary>
        private bool ExistsInTheMap(ILayer layerToCheck)
        {
            if (layerToCheck is IFeatureLayer)
            {
                IEnumLayer features = GetAllFeatureLayers();
                if (features != null)
                {
                    var layer = features.Next() as IFeatureLayer;
                    while (layer != null)
                    {
                        // The == on interface references compares object identity, so a layer with
                        // an equal name but a different object does not count as a match.
                        if (layer == layerToCheck)
                            return true;

                        layer = features.Next() as IFeatureLayer;
                    }
                }

                return false;
            }
            
            if (layerToCheck is IGroupLayer)
            {
                IEnumLayer features = GetAllGroupLayers(true);
                if (features != null)
                {
                    var layer = features.Next() as IGroupLayer;
                    while (layer != null)
                    {
                        if (layer == layerToCheck)
                            return true;

                        layer = features.Next() as IGroupLayer;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when the focus map has no layers, so every caller must check for null
        /// before calling Next. Otherwise it returns the map's layers filtered by the UID below,
        /// searched through nested groups as well.
        /// </summary>
        private IEnumLayer GetAllFeatureLayers()
        {
            var document = (IMxDocument) _application.Document;
            UID uid = new UIDClass();
            uid.Value = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}";
            var map = document.FocusMap;

            if (map.LayerCount == 0)
                return null;

            return map.get_Layers(uid, true); // with recursive
        }

        /// <summary>
        /// Works like GetAllFeatureLayers but with a different UID filter, and lets the caller
        /// choose recursion. GetVariantLayer passes false so that only top-level groups are
        /// searched.
        /// </summary>
        private IEnumLayer GetAllGroupLayers(bool recursive)
        {
            var document = (IMxDocument) _application.Document;
            UID uid = new UIDClass();
            uid.Value = "{EDAD6644-1810-11D1-86AE-0000F8751720}";
            var map = document.FocusMap;

            if (map.LayerCount == 0)
                return null;

            return map.get_Layers(uid, recursive);
        }

        public void RefreshContentsView()
        {
            IMxDocument mxDoc = (IMxDocument)this._application.Document;
            // Refreshes the first contents view of the document, the table of contents pane.
            mxDoc.get_ContentsView(0).Refresh(null);
        }

        public void RefreshActiveView()
        {
            IMxDocument mxDoc = (IMxDocument)_application.Document;
            mxDoc.ActiveView.Refresh();
        }

        public void RefreshBackgroundActiveView()
        {
            IMxDocument mxDoc = (IMxDocument)_application.Document;
            // Redraws only the background phase of the whole view. The null data and null envelope
            // arguments mean no single element and no limited area.
            mxDoc.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewBackground, null, null);
        }

        public void RefreshGeographyActiveView()
        {
            IMxDocument mxDoc = (IMxDocument)_application.Document;
            // Same as the background refresh but for the geography phase, where the layers are
            // drawn.
            mxDoc.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
        }

        /// <summary>
        /// Sets the view extent first and then does a full refresh, so the new extent is what gets
        /// drawn.
        /// </summary>
        private void ZoomToExtentAndRefreshActiveView(IEnvelope envelope)
        {
            IMxDocument mxDoc = (IMxDocument)_application.Document;
            mxDoc.ActiveView.Extent = envelope;
            mxDoc.ActiveView.Refresh();
        }

        /// <summary>
        /// True when a top-level group layer named after this variant path exists, the same name
        /// that AssignDatasourcesToLayers and AddLayerFileToMap give their groups.
        /// </summary>
        public bool IsVariantOrMeasureInMap(string variantPath)
        {
            return GetVariantLayer(variantPath) != null;
        }

        public void RemoveVariantLayer(string variantPath)
        {
            // Does nothing when no matching top-level group exists, so a repeated call is
            // harmless.
            var varTxt = GetVariantLayer(variantPath);

            if (varTxt != null)
            {
                IMxDocument mxDoc = (IMxDocument)_application.Document;
                mxDoc.FocusMap.DeleteLayer(varTxt);
            }
        }

        /// <summary>
        /// Finds the variant's group layer by name. The name is built from the path's parent
        /// directory and directory names, and only top-level groups are compared. For example, if
        /// the helpers yield ProjA and Var1, it looks for "ProjA - Var1" and also matches "proja -
        /// var1".
        /// </summary>
        private ILayer GetVariantLayer(string variantPath)
        {
            var project = IOHelper.ParentDirectoryName(variantPath);
            var variant = IOHelper.DirectoryName(variantPath);
            string currentGroupLayerName = project + " - " + variant;

            var grpLayers = GetAllGroupLayers(false);
            if (grpLayers == null)
                return null;

            var layer = grpLayers.Next();
            while (layer != null)
            {
                // Ordinal comparison that ignores case. The first match in map order is returned.
                if (string.Compare(layer.Name, currentGroupLayerName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return layer;
                }

                layer = grpLayers.Next();
            }

            return null;
        }

        /// <summary>
        /// Loads the layer file for one variant and binds its layers to the workspace. Layers whose
        /// data is missing are deleted and counted in nWarnings. The remaining valid layers are
        /// copied into a new named group, which is added to the map, and the view zooms to the
        /// envelope found during binding.
        /// </summary>
        public void AssignDatasourcesToLayers(IWorkspace workspace, string variantPath, string layerFileName, out int nWarnings)
        {
            // The measure detail and measure generalized layers are also called variants in the code.
            var variantType = VariantDataHelper.DetermineVariantType(variantPath);

            // An unreadable file or one with no layer ends in a BaselineException carrying the
            // file name, before any map change is made.
            ILayerFile layerFile = LayerHelper.OpenLayerFile(layerFileName);
            if (layerFile == null || layerFile.Layer == null)
            {
                // Should not happen, is checked already...
                throw new BaselineException(string.Format(Baseline_Core.ErrorGeneralFileFeatureClassFailure, layerFileName));
            }

            // Serve a lyr-file, which represents one variant (e.g. greaterarnhem variant 15)
            // One layer, a grouplayer, contains the feature classes per version (e.g. grebe_region_albl, 
            // grebe_area_region_bank_sign).
            // A featurelayer within the grouplayer must assigned its related featureclass in the geodatabase, 
            // then removed from the layerfile.
            // In the end the grouplayer is added to the ArcMap table of contents.

            // Build the grouplayer with a featurelayer per featureclass included
            var project = IOHelper.ParentDirectoryName(variantPath);
            var variant = IOHelper.DirectoryName(variantPath);

            //Create the grouplayer, give the name and the description
            var layerForMxd = new GroupLayerClass();
            // This "project - variant" name is what GetVariantLayer later searches for, so the two
            // must stay in step.
            layerForMxd.Name = string.Format(project + " - " + variant);
            CopyDescriptionAndCreditsLayer(layerForMxd, layerFile);
            
            var test = (ICompositeLayer)layerFile.Layer;
            // Binding has to run before the copy loop below, because it deletes unresolved layers
            // from the file's group and sets the data that decides each layer's Valid flag.
            var envelope = AssignDatasourcesToLayer(workspace, test, variantType, out nWarnings);
            for (var i = 0; i < test.Count; i++)
            {
                // Only layers that report Valid after binding are moved into the new group.
                // Invalid ones are left behind without adding to the warning count.
                if (test.get_Layer(i).Valid)
                {
                    layerForMxd.Add(test.get_Layer(i));
                }
                    
            }
            
            // Adds the group only if this exact object is not already in the map. A new group
            // object is made on every call.
            AddLayerToMap(layerForMxd);

            // Zoom in for a measure or a variant. Not for a related table.
            if (envelope != null)
                ZoomToExtentAndRefreshActiveView(envelope);
        }

        // Variant of the method 'AssignDatasourcesToLayers' without link to geodatabase 
        public void AddLayerFileToMap(string variantPath, string layerFileName, out int nWarnings)
        {
            // There is no geodatabase binding here, so no warnings can arise and the count is
            // always zero.
            nWarnings = 0;

            ILayerFile layerFile = LayerHelper.OpenLayerFile(layerFileName);
            if (layerFile == null || layerFile.Layer == null)
            {
                // Should not happen, is checked already...
                throw new BaselineException(string.Format(Baseline_Core.ErrorGeneralFileFeatureClassFailure, layerFileName));
            }

            // Serve a lyr-file, which represents one variant (e.g. greaterarnhem variant 15)
            // One layer, a grouplayer, contains the feature classes per version (e.g. grebe_region_albl, 
            // grebe_area_region_bank_sign).

            // Build the grouplayer with a featurelayer per featureclass included
            var project = IOHelper.ParentDirectoryName(variantPath);
            var variant = IOHelper.DirectoryName(variantPath);

            //Create the grouplayer, give the name and the description
            var layerForMxd = new GroupLayerClass();
            layerForMxd.Name = string.Format(project + " - " + variant);

            // The layers are added with whatever data sources the layer file itself stores. Only
            // layers that already report Valid are kept.
            var test = (ICompositeLayer)layerFile.Layer;
            for (int i = 0; i < test.Count; i++)
            {
                if (test.get_Layer(i).Valid)
                {
                        layerForMxd.Add(test.get_Layer(i));
                }
            }

            AddLayerToMap(layerForMxd);
        }

        // Iterates recursive and assigns datasources to layers.
        private IEnvelope AssignDatasourcesToLayer(IWorkspace workspace, ICompositeLayer layers, VariantType variantType, out int nWarnings)
        {
            // Binds every child of one composite layer to data in the workspace and walks down
            // into nested groups. It returns the envelope to zoom to, and through nWarnings the
            // number of feature layers that were deleted because their class was missing,
            // including those in nested groups.
            BaselineSystem bs = BaselineSystem.GetInstance();

            IEnvelope envelope = null;

            // The layer could be a group layer
            var groupLayer1 = layers as IGroupLayer;
            nWarnings = 0;
    
            // The loop runs from the last index down, so deleting the layer at i does not move the
            // layers still to be visited at lower indices.
            for (int i = layers.Count - 1; i >= 0; i--)
            {
                ILayer layer2 = layers.get_Layer(i);

                if (layer2 is IFeatureLayer)
                {
                    var featureLayer = layer2 as IFeatureLayer;

                    // For a route event generate an event feature class (on-the-fly)
                    IFeatureClass featureClass;
                    // Route event layers have no stored class. An event feature class is built at
                    // run time from a route class in the same workspace.
                    if (featureLayer.DataSourceType.Equals("Route Event Source", StringComparison.OrdinalIgnoreCase))
                    {
                        bs.Log.Debug(EnumLogType.Normal,
                            "Generating on-the-fly event featureclass for '" + featureLayer.Name + "'");
                        // The route class name comes from the layer name. For example, layer
                        // "dike_events" reads routes from "dike_routes" and events from the table
                        // "dike_events".
                        featureClass = FeatureClassHelper.OpenRoutePointEventFeatureClass(workspace,
                            featureLayer.Name.Replace("_events", "_routes"),
                            workspace,
                            featureLayer.Name);
                    }
                    else
                    {
                        // For any other feature layer, the layer name must equal the feature class
                        // name in the workspace.
                        featureClass = FeatureClassHelper.OpenFeatureClass(workspace, featureLayer.Name);
                    }

                    if (featureClass != null)
                    {
                        featureLayer.FeatureClass = featureClass;
                    }

                    if (featureClass != null)
                    {
                        // For a measure, the zoom extent is the area of interest of the layer
                        // bound to the measure boundary dataset. For a variant, it is the one
                        // bound to the river bed zones dataset. A later match in this loop, which
                        // means a lower index, overwrites an earlier one.
                        if (variantType == VariantType.Measure)
                        {
                            if (string.Compare(FeatureClassHelper.FeatClsName(featureClass),
                                    DataProtocol.MeasureBoundary.DatasetName,
                                    StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                bs.Log.Info(EnumLogType.Normal, "Measure: Envelope for zooming from: " +
                                                               DataProtocol.MeasureBoundary.DatasetName);
                                envelope = featureLayer.AreaOfInterest;
                            }
                        }

                        if (variantType == VariantType.Variant)
                        {
                            if (string.Compare(FeatureClassHelper.FeatClsName(featureClass),
                                    DataProtocol.RiverBedZones.DatasetName,
                                    StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                bs.Log.Info(EnumLogType.Normal, "Variant: Envelope for zooming from: " +
                                                               DataProtocol.RiverBedZones.DatasetName);
                                envelope = featureLayer.AreaOfInterest;
                            }
                        }
                    }
                    else
                    {
                        // A missing class is logged, counted and removed from the group, so it
                        // never reaches the group added to the map.
                        bs.Log.Warn(EnumLogType.Normal,
                            "Featureclass '" + featureLayer.Name + "' does not exist in '" + workspace.PathName + "'");
                        nWarnings++;
                        groupLayer1.Delete(layer2);
                    }
                } 
                else if (layer2 is IGroupLayer)
                {
                    int nestedWarnings;
                    // Nested groups are handled by recursion, and their warnings are added to this
                    // level's count.
                    IEnvelope env = AssignDatasourcesToLayer(workspace, layer2 as ICompositeLayer, variantType, out nestedWarnings);
                    nWarnings += nestedWarnings;
                    // An envelope from a nested group is used only if this level has none yet. A
                    // direct match found later at this level still replaces it.
                    if (envelope == null && env != null)
                        envelope = env;
                }
                else if (layer2 is ITerrainLayer)
                {
                    bs.Log.Debug(EnumLogType.Normal, "Assigning terraindataset to layer: '" + layer2.Name + "'");
                    // Terrain, raster and mosaic layers do not add to nWarnings, even when
                    // AssignTerrain or AssignMosaicDataset deletes the layer.
                    AssignTerrain(workspace, layer2, groupLayer1);
                }
                else if (layer2 is IRasterLayer)
                {
                    bs.Log.Debug(EnumLogType.Normal, "Assigning elevation_raster to layer: " + layer2.Name);
                    AssignRasterDataset(workspace, layer2);
                }
                else if (layer2 is IMosaicLayer)
                {
                    bs.Log.Debug(EnumLogType.Normal,
                        "Assigning elevation_mosaic to layer: " + layer2.Name + " (if exists)");
                    AssignMosaicDataset(workspace, layer2, groupLayer1);
                }
            }

            return envelope;
        }

        private static void CopyDescriptionAndCreditsLayer(IGroupLayer layerForMxd, ILayerFile layerFile)
        {
            ((ILayerGeneralProperties) (layerForMxd)).LayerDescription =
                ((ILayerGeneralProperties) (layerFile.Layer)).LayerDescription;

            for (int j = 0; j < ((ILayerExtensions) (layerFile.Layer)).ExtensionCount; j++)
            {
                if (!(((ILayerExtensions) (layerFile.Layer)).get_Extension(j) is IServerLayerExtension))
                {
                    continue;
                }

                object names, values;
                ((IServerLayerExtension) ((ILayerExtensions) (layerFile.Layer)).get_Extension(j)).ServerProperties
                    .GetAllProperties(out names, out values);

                Array namesArray = (Array) names;
                Array valuesArray = (Array) values;

                for (int i = 0; i < namesArray.Length; i++)
                {
                    // The property name is matched with exact, case-sensitive equality.
                    if (namesArray.GetValue(i).ToString().Equals("CopyrightText"))
                    {
                        // The group gets the credit only while it has no extensions yet, so a
                        // second call on the same group adds nothing more.
                        if (((ILayerExtensions) (layerForMxd)).ExtensionCount == 0)
                        {
                            IPropertySet propertySet = new PropertySetClass();

                            propertySet.SetProperty("CopyrightText", valuesArray.GetValue(i));

                            IServerLayerExtension serverLayerExtension = new ServerLayerExtensionClass();
                            serverLayerExtension.ServerProperties = propertySet;
                            ((ILayerExtensions) (layerForMxd)).AddExtension(serverLayerExtension);
                        }

                        return;
                    }
                }

                // Only the first server layer extension is looked at. Any later ones are ignored
                // even if they hold the property.
                return;
            }
        }

        /// <summary>
        /// Always builds the raster layer from the dataset named "elevation_raster", whatever the
        /// layer's own name is.
        /// </summary>
        private void AssignRasterDataset(IWorkspace workspace, ILayer layer)
        {
            IRasterLayer rasterLayer = (IRasterLayer) layer;
            IRasterDataset3 rasterDataset = FeatureClassHelper.OpenRasterDataset(workspace, "elevation_raster");
            rasterLayer.CreateFromDataset(rasterDataset);
        }

        /// <summary>
        /// Builds the layer from the "elevation_mosaic" dataset. When the workspace has none, it
        /// logs a warning and deletes the layer from the given group instead.
        /// </summary>
        private void AssignMosaicDataset(IWorkspace workspace, ILayer layer, IGroupLayer groupLayer)
        {
            BaselineSystem bs = BaselineSystem.GetInstance();

            IMosaicLayer mosaicLayer = (IMosaicLayer) layer;
            IMosaicDataset mosaicDataset = FeatureClassHelper.OpenMosaicDataset(workspace, "elevation_mosaic");
            if (mosaicDataset != null)
            {
                mosaicLayer.CreateFromMosaicDataset(mosaicDataset);
            }
            else
            {
                bs.Log.Warn(EnumLogType.Normal, "No mosaic dataset found in FGDB for layer: " + layer.Name +
                                                ", will remove from grouplayer");
                groupLayer.Delete(layer);
            }
        }

        /// <summary>
        /// Sets the workspace's spatial reference on the layer and then looks up a terrain named
        /// after the layer, first in the elevation model's feature dataset and then in "models". A
        /// found terrain is assigned and its state is logged. When none is found, the layer is
        /// deleted from the group.
        /// </summary>
        private void AssignTerrain(IWorkspace workspace, ILayer layer, IGroupLayer groupLayer)
        {
            BaselineSystem bs = BaselineSystem.GetInstance();

            // First fix an error in the gdb. The IGeoDataset.SpatialReference of the raster dataset may be a projected
            // coordinate system with a very long name (100) and will crash the loading of the terrain. We therefore
            // set the SpatialReference of the layer to the SpatialReference of the workspace.
            ITerrainLayer terrainLayer = (ITerrainLayer)layer;

            terrainLayer.SpatialReference = GdbWorkspaceHelper.DetermineSpatialReference(workspace);

            IDataLayer dataLayer = (IDataLayer)terrainLayer;

            // The search in "models" runs only when the elevation model dataset gives no terrain.
            ITerrain terrain = FeatureClassHelper.OpenTerrain(workspace, DataProtocol.Elevationmodel.TerrainFeatureDatasetname, terrainLayer.Name);
            if (terrain == null)
              {
                 terrain = FeatureClassHelper.OpenTerrain(workspace, "models", terrainLayer.Name);
             }
            if (terrain != null)
              {
                // A terrain with a null FullName is neither assigned nor deleted, so the layer
                // stays in the group with no data.
                if (((IDataset)terrain).FullName != null)
                {
                    terrainLayer.Terrain = terrain;
                    bs.Log.Debug(EnumLogType.Normal, "Terrain layer " + layer.Name + " assigned to terrain: " + terrain.Name);
                    // A dirty terrain is reported as dirty even when it is also invalid. Neither
                    // case stops the assignment made above.
                    if (terrain.IsDirty || (!terrain.IsValid))
                    {
                        if (terrain.IsDirty)
                        {
                            bs.Log.Warn(EnumLogType.Normal, string.Format("Terrain: " + terrainLayer.Name + " is dirty. It needs a rebuild action."));
                        }
                        else
                        {
                            bs.Log.Warn(EnumLogType.Normal,
                                string.Format("Terrain: " + terrainLayer.Name + " is not valid. It needs a rebuild action."));
                          }
                    }
                }
          }
            else
              {
              bs.Log.Warn(EnumLogType.Normal, "No terrain found in FGDB for layer: " + terrainLayer.Name +
                    ", will remove from grouplayer");
           groupLayer.Delete(layer);
            }
        }

        /// <summary>
        /// Recomputes the class breaks of the first usable TIN elevation color ramp renderer of a
        /// terrain layer. It takes a histogram weighted by area, classifies it with natural breaks,
        /// and writes the breaks, labels and low-break values. It returns after one renderer has
        /// been updated.
        /// </summary>
        private static void TerrainUpdateElevationRenderer(ITerrainLayer terrainLayer)
        {
            for (int k = 0; k < terrainLayer.RendererCount; k++)
            {
                ITerrainRenderer rend = terrainLayer.GetRenderer(k) as ITerrainRenderer;
                if (rend != null)
                {
                    if (rend is TinElevationRenderer && rend.CanRender())
                    {
                        TinHistogramClass hist = new TinHistogramClass();
                        hist.HistogramType = esriTinHistogramType.esriTinHistogramArea;
                        hist.Tin = rend.Tin;
                        hist.Sampling = rend as IDataSampling;
                        object values;
                        object freqs;
                        ((IHistogram)hist).GetHistogram(out values, out freqs);

                        ITinColorRampRenderer colorRampRend = rend as ITinColorRampRenderer;
                        int numBreaks = colorRampRend.BreakCount;
                        NaturalBreaksClass classifier = new NaturalBreaksClass();
                        // numBreaks is passed by ref, so the classifier may return fewer classes
                        // than the renderer asked for. The loops below use that returned count.
                        classifier.Classify(values, freqs, ref numBreaks);
                        double[] breaks = (double[])classifier.ClassBreaks;

                        // An empty break array leaves this renderer unchanged and moves on to the
                        // next one.
                        if (breaks.Length == 0)
                            continue;

                        // breaks holds one more value than there are classes. Element 0 is the
                        // overall minimum, and element j+1 is the upper bound of class j.
                        colorRampRend.MinimumBreak = breaks[0];
                        // Only logs a warning when the renderer's class count differs from the
                        // classifier's. The values are still written.
                        if (colorRampRend.BreakCount != breaks.Length - 1)
                        {
                            BaselineSystem.GetInstance().Log.Warn(EnumLogType.Normal,
                                string.Format(Baseline_Core.WarnColorRampClasses, terrainLayer.Name));
                        }
                        IClassBreaksUIProperties rendUI = (IClassBreaksUIProperties) rend;

                        INumberFormat numFormat = rendUI.NumberFormat;

                        // For ascending order, class j gets upper break j+1 and low break j, with
                        // a matching label. For example, breaks {0,10,20,30} with three classes
                        // give "0 - 10", "10 - 20" and "20 - 30".
                        if (colorRampRend.SortClassesAscending)
                        {
                            for (int j = 0; j < numBreaks; j++)
                            {
                                colorRampRend.set_Break(j, breaks[j + 1]);
                                colorRampRend.set_Label(j,
                                    numFormat.ValueToString(breaks[j]) + " - " +
                                    numFormat.ValueToString(breaks[j + 1]));
                                    colorRampRend.set_Description(j,
                                    numFormat.ValueToString(breaks[j]) + " - " + numFormat.ValueToString(breaks[j + 1]));
                                        rendUI.set_LowBreak(j, breaks[j]);
                            }
                            return;
                        }
                        else
                        {
                            // Breaks and low breaks are written in the same ascending order as
                            // above. Only the labels and descriptions are placed in reverse.
                            for (int j = 0; j < numBreaks; j++)
                            {
                                colorRampRend.set_Break(j, breaks[j + 1]);
                                rendUI.set_LowBreak(j, breaks[j]);
                            }
                            
                            for (int j = 0; j < numBreaks; j++)
                            {
                                // The label for range j goes to class numBreaks-j-1. With breaks
                                // {0,10,20,30}, class 0 is labelled "20 - 30" and class 2 "0 -
                                // 10".
                                colorRampRend.set_Label(numBreaks - j - 1,
                                    numFormat.ValueToString(breaks[j]) + " - " +
                                    numFormat.ValueToString(breaks[j + 1]));
                                colorRampRend.set_Description(numBreaks - j - 1,
                                    numFormat.ValueToString(breaks[j]) + " - " +
                                    numFormat.ValueToString(breaks[j + 1]));
                            }
                            return;
                        }
                    }
                }
            }
        }

        // Return false if a layer has another projection than sridToCompareTo  
        public bool CompareProjectionOfMapLayers(int sridToCompareTo)
        {
            // Returns false at the first feature layer whose spatial reference factory code
            // differs from the given code. It returns true when all match, and also when the map
            // has no layers.
            IEnumLayer features = GetAllFeatureLayers();
            if (features != null)
            {
                var layer = features.Next() as IFeatureLayer;
                while (layer != null)
                {
                    if (((IGeoDataset)layer).SpatialReference.FactoryCode != sridToCompareTo)
                    {
                        return false;
                    }
                    layer = features.Next() as IFeatureLayer;
                }
            }
            return true;
        }

        // Returns a layer by providing only a layername
        public IFeatureLayer ReturnLayer (string layerName) {
            // Returns the first feature layer, nested groups included, whose name equals layerName
            // exactly and with case. Returns null if none matches or the map is empty.
            IEnumLayer features = GetAllFeatureLayers();
            if (features != null)
            {
                var layer = features.Next() as IFeatureLayer;
                while (layer != null)
                {
                    if (layer.Name==layerName) {
                        return layer;
                    }
                    layer = features.Next() as IFeatureLayer;
                }
            }
            return null;
        }

        // Returns the layers matching the given layernames
        public List<IFeatureLayer> ReturnLayers(List<string> layerNames)
        {
            // Collects every feature layer, nested groups included, whose name is in the list,
            // matched case-sensitively. Two layers sharing a name are both added. If none match,
            // the list is empty, never null.
            List<IFeatureLayer> FeatureLayers = new List<IFeatureLayer>();
            IEnumLayer features = GetAllFeatureLayers();
            if (features != null)
            {
                var layer = features.Next() as IFeatureLayer;
                while (layer != null)
                {
                    if (layerNames.Contains(layer.Name))
                    {
                        FeatureLayers.Add(layer);
                    }
                    layer = features.Next() as IFeatureLayer;
                }
            }
            return FeatureLayers;
        }

        /// <summary>
        /// Turns device pixel coordinates into a point in map units through the active view's
        /// current display transformation, so the result depends on the extent shown right now.
        /// </summary>
        public IPoint GetMapPoint(int x, int y)
        {
            IMxDocument mapscreen = (IMxDocument)_application.Document;

            return mapscreen.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
        }

        /// <summary>
        /// Returns a rubber-band envelope feedback bound to the active view's screen display. The
        /// caller supplies the points that shape it.
        /// </summary>
        public INewEnvelopeFeedback2 CreateEnvelopeFeedback()
        {
            IMxDocument mapscreen = (IMxDocument)_application.Document;

            INewEnvelopeFeedback2 enveloper = new NewEnvelopeFeedbackClass();
            enveloper.Display = mapscreen.ActiveView.ScreenDisplay;
            return enveloper;
        }

        /// <summary>
        /// Scales a pixel count by map units per pixel, taken as the visible map width over the
        /// device frame width. For example, 1000 map units across 500 pixels gives 2 units per
        /// pixel, so 10 pixels becomes 20.
        /// </summary>
        public double ConvertPixelsToDistance(double pixelUnits)
        {
            IMxDocument mapscreen = (IMxDocument)_application.Document;

            IDisplayTransformation pDT = mapscreen.ActiveView.ScreenDisplay.DisplayTransformation;
            tagRECT pDeviceRECT;
            pDeviceRECT = pDT.DeviceFrame;

            var DispWidth = pDeviceRECT.right - pDeviceRECT.left;
            double MapUnits_Per_Pixel = pDT.VisibleBounds.Width / DispWidth;
            return pixelUnits * MapUnits_Per_Pixel;
        }

        /// <summary>
        /// Draws a cross marker straight onto the screen display. It is not added to the map or to
        /// any graphics layer, so a redraw of the view paints over it.
        /// </summary>
        public void DrawPoint(IPoint geometry)
        {
            //Get the active view and the screen display
            IMxDocument mapscreen = (IMxDocument)_application.Document;
            IActiveView aview = mapscreen.ActiveView;

            RgbColor color = new RgbColorClass();
            color.Red = 0;
            color.Green = 102;
            color.Blue = 255;

            SimpleMarkerSymbolClass simpleMarkerSymbol = new SimpleMarkerSymbolClass();
            simpleMarkerSymbol.Style = esriSimpleMarkerStyle.esriSMSCross;
            ISymbol siso = simpleMarkerSymbol as ISymbol;

            simpleMarkerSymbol.Color = color;
            simpleMarkerSymbol.Size = 12;
            simpleMarkerSymbol.OutlineSize = 2;

            IScreenDisplay sd = aview.ScreenDisplay;
            // Drawing with no screen cache puts the symbol directly on the visible display.
            sd.StartDrawing(0, (Int16)esriScreenCache.esriNoScreenCache);
            sd.SetSymbol(siso);
            sd.DrawPoint(geometry);
            sd.FinishDrawing();
        }

        public void FlashPolyline(IPolyline geometry)
        {
            IMxDocument mapscreen = (IMxDocument)_application.Document;
            IActiveView aview = mapscreen.ActiveView;


            RgbColor color = new RgbColorClass();
            color.Red = 0;
            color.Green = 153;
            color.Blue = 51;
            int IntervalMS = 250;

            IScreenDisplay sd = aview.ScreenDisplay;
            sd.StartDrawing(0, (Int16)esriScreenCache.esriNoScreenCache);

            SimpleLineSymbolClass sls = new SimpleLineSymbolClass();

            ISymbol siso = sls as ISymbol;
            // With this raster operation, drawing the same shape twice restores the pixels under
            // it. The four draws below therefore show, hide, show and hide the line, and the
            // screen ends as it began.
            siso.ROP2 = esriRasterOpCode.esriROPNotXOrPen;
            sls.Width = 6;
            sls.Color = color;

            sd.SetSymbol(siso);
            sd.DrawPolyline(geometry);
            // Each pause is 250 ms, and the three pauses hold the calling thread for about 750 ms
            // before FinishDrawing.
            Sleep(IntervalMS);

            sd.DrawPolyline(geometry);
            Sleep(IntervalMS);

            sd.DrawPolyline(geometry);
            Sleep(IntervalMS);

            sd.DrawPolyline(geometry);


            sd.FinishDrawing();
        }

        /// <summary>
        /// Flashes a character marker at the point in the same way FlashPolyline flashes a line.
        /// Four draws with the inverting raster operation leave the display unchanged at the end.
        /// </summary>
        public void FlashPoint(IPoint geometry)
        {
            IMxDocument mapscreen = (IMxDocument)_application.Document;
            IActiveView aview = mapscreen.ActiveView;


            RgbColor color = new RgbColorClass();
            color.Red = 0;
            color.Green = 153;
            color.Blue = 51;

            int IntervalMS = 250;

            IScreenDisplay sd = aview.ScreenDisplay;
            sd.StartDrawing(0, (Int16)esriScreenCache.esriNoScreenCache);

            CharacterMarkerSymbolClass cmk = new CharacterMarkerSymbolClass();

            stdole.IFont font = new stdole.StdFontClass();
            font.Name = "ESRI Default Marker";
            cmk.Font = font as stdole.IFontDisp;
            // The marker is the glyph at this index in the named marker font, drawn at size 30.
            cmk.CharacterIndex = 69;
            cmk.Color = color;
            cmk.Size = 30;

            ISymbol siso = cmk as ISymbol;
            siso.ROP2 = esriRasterOpCode.esriROPNotXOrPen;

            sd.SetSymbol(siso);
            sd.DrawPoint(geometry);
            Sleep(IntervalMS);

            sd.DrawPoint(geometry);
            Sleep(IntervalMS);

            sd.DrawPoint(geometry);
            Sleep(IntervalMS);

            sd.DrawPoint(geometry);


            sd.FinishDrawing();
        }

        /// <summary>
        /// Blocks whichever thread calls it for the given number of milliseconds, so during a flash
        /// that thread does nothing else.
        /// </summary>
        private static void Sleep(int miliSeconds)
        {
            Thread.Sleep(miliSeconds);
        }
    }
}
