using System;
using System.Collections.Generic;
using Baseline.Localization;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    /// <summary>
    /// Re-binding of map layers after the older functions rewrote a feature class or terrain of a variant, and the
    /// water-level model layer; the older terrains lie in the older protocol's terrain feature dataset.
    /// </summary>
    public partial class MapHelper
    {
        /// <summary>Points the layers of the variant's group layer named as the feature class at that feature class.</summary>
        public void AssignDatasourceToLayer(string variantPath, IFeatureClass featureClass)
        {
            var group = GetVariantLayer(variantPath) as ICompositeLayer;
            if (group == null || featureClass == null)
                return;
            string name = ((IDataset)featureClass).Name;
            foreach (var layer in Layers(group))
            {
                var featureLayer = layer as IFeatureLayer;
                if (featureLayer != null && string.Equals(featureLayer.Name, name, StringComparison.OrdinalIgnoreCase))
                    featureLayer.FeatureClass = featureClass;
            }
            RefreshActiveView();
        }

        /// <summary>Binds the terrain layers of the variant's group layer again to their terrains.</summary>
        public void AssignTerrainDatasourceToLayer(IWorkspace workspace, string variantPath)
        {
            var group = GetVariantLayer(variantPath) as ICompositeLayer;
            if (group == null)
                return;
            foreach (var layer in Layers(group))
            {
                var terrainLayer = layer as ITerrainLayer;
                if (terrainLayer == null)
                    continue;
                var terrain = FeatureClassHelper.OpenTerrain(workspace, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, terrainLayer.Name);
                if (terrain != null)
                    terrainLayer.Terrain = terrain;
            }
            RefreshActiveView();
        }

        /// <summary>
        /// Adds the layers of a model's layer file as a group "project - variant - model name", their terrain layers
        /// bound to the model's terrain (the water-level model: the prefix and the model name).
        /// </summary>
        public void AssignDatasourcesToLayers(IWorkspace workspace, string variantPath, string layerFileName, ModelType modelType, string modelName)
        {
            ILayerFile layerFile = LayerHelper.OpenLayerFile(layerFileName);
            if (layerFile == null || layerFile.Layer == null)
                throw new BaselineException(string.Format(Baseline_Core.ErrorGeneralFileFeatureClassFailure, layerFileName));

            string terrainName = modelType == ModelType.WaterLevel ? GeoDatabaseHelper.DataProtocol.Elevationmodels.WaterLevelModelPrefix + modelName : modelName;
            var groupLayer = new GroupLayerClass();
            groupLayer.Name = IOHelper.ParentDirectoryName(variantPath) + " - " + IOHelper.DirectoryName(variantPath) + " - " + modelName;
            var layers = layerFile.Layer as ICompositeLayer;
            var items = layers != null ? Layers(layers) : new List<ILayer> { layerFile.Layer };
            foreach (var layer in items)
            {
                var terrainLayer = layer as ITerrainLayer;
                if (terrainLayer != null)
                {
                    var terrain = FeatureClassHelper.OpenTerrain(workspace, GeoDatabaseHelper.DataProtocol.Elevationmodels.TerrainFeatureDatasetname, terrainName);
                    if (terrain == null)
                        continue;
                    terrainLayer.Name = terrainName;
                    terrainLayer.Terrain = terrain;
                }
                if (layer.Valid)
                    groupLayer.Add(layer);
            }
            AddLayerToMap(groupLayer);
            RefreshActiveView();
        }

        private static List<ILayer> Layers(ICompositeLayer group)
        {
            var layers = new List<ILayer>();
            for (int i = 0; i < group.Count; i++)
            {
                var layer = group.get_Layer(i);
                var inner = layer as ICompositeLayer;
                if (inner != null)
                    layers.AddRange(Layers(inner));
                else
                    layers.Add(layer);
            }
            return layers;
        }
    }
}
