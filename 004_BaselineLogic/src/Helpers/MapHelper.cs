/*
 * Finds, zooms, adds and removes layers in the active map, centred on the group layer that stands
 * for a variant. GetVariantLayerName builds that layer's name from the parent and current
 * directory names. AssignDataSourcesToLayers gives this name to new layers, and VariantInContent
 * and GetVariantLayer search for it. Lookups treat a missing active view or map as nothing found.
 */
using ArcGIS.Core.CIM;
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using Baseline.Logic.Extensions;
using log4net;

namespace Baseline.Logic.Helpers;

public static class MapHelper
{
	public static bool VariantInContent(string variantPath)
	{
		var variantLayerName = GetVariantLayerName(variantPath);
		// With no active view there is no map, so the variant is reported as not in content.
		var map = MapView.Active?.Map;
		if (map == null)
		{
			return false;
		}
		// Only top-level layers are compared, with exact case, while GetVariantLayer matches group
		// layers ignoring case.
		return map.Layers.Any(item => item.Name == variantLayerName);
	}
	public static string FindSourceInContent(string datasetPath)
	{
		// Data sources are compared as exact local-path strings. Map layers are searched before
		// standalone tables, and a table match returns its name rather than a layer path.
		var mapLayers = MapView.Active?.Map?.Layers?.Where(item => item.GetPath().LocalPath == datasetPath);

		if (mapLayers != null && mapLayers.Count() >= 1)
		{
			return mapLayers.First().GetLayerPath();
		}

		var mapTableLayers = MapView.Active?.Map?.StandaloneTables?.Where(item => item.GetPath().LocalPath == datasetPath);

		if (mapTableLayers != null && mapTableLayers.Count() >= 1)
		{
			return mapTableLayers.First().Name;
		}

		return null;
	}

	public static void Zoom(Layer layer)
	{
		// A group layer zooms to its last child, recursing through nested groups; an empty group
		// does nothing.
		if (layer is GroupLayer)
		{
			var lastLayer = ((GroupLayer)layer).Layers.LastOrDefault();
			if (lastLayer != null)
			{
				Zoom(lastLayer);
				return;
			}
		}
		else
		{
			try
			{
				MapView.Active?.ZoomTo(layer);
			}
			catch (Exception exception)
			{
				LogLogic.Instance.Error(exception);
			}
		}
	}

	public static T GetLayer<T>(string layerName) where T : Layer
	{
		if (MapView.Active?.Map?.Layers == null || !MapView.Active.Map.Layers.Any())
		{
			LogLogic.Instance.Info("Empty MapView when selecting layers");
			return default;
		}

		// The flattened list reaches layers inside groups; a name match of another layer type is
		// skipped and the search continues.
		foreach (var mapLayer in MapView.Active.Map.GetLayersAsFlattenedList())
		{
			if (mapLayer.Name == layerName)
			{
				if (mapLayer is T converted)
				{
					return converted;
				}
			}
		}

		return default;
	}

	public static List<Layer> GetElevationlayers(GroupLayer groupLayer)
	{
		var layers = new List<Layer>();

		layers.AddRange(
			groupLayer.GetLayersAsFlattenedList().Cast<Layer>().Where(layer => layer.GetDefinition() is CIMTerrainLayer)
		);

		return layers;
	}

	/// <summary>
	/// Depth-first search that returns the first layer with the exact name, checking a group before
	/// its children.
	/// </summary>
	private static Layer GetLayer(string layerName, Layer layer)
	{
		if (layer.Name == layerName)
		{
			return layer;
		}

		if (layer is GroupLayer groupLayer)
		{
			foreach (var l in groupLayer.Layers)
			{
				var foundLayer = GetLayer(layerName, l);
				if (foundLayer != null)
				{
					return foundLayer;
				}
			}
		}

		return null;
	}

	public static async Task RemoveVariantLayerAsync(string variantPath)
	{
		try
		{
			var variantLayer = GetVariantLayer(variantPath);

			if (variantLayer == null)
			{
				return;
			}

			// Only the removal runs on the queued task; any failure, including one in the lookup,
			// is logged and not rethrown.
			await QueuedTask.Run(() =>
			{
				MapView.Active?.Map?.RemoveLayer(variantLayer);
			});
		}

		catch (Exception exception)
		{
			LogLogic.Instance.Error("Fail to remove variant layer from map", exception);
		}
	}

	private static Layer GetVariantLayer(string variantPath)
	{
		var variantLayerName = GetVariantLayerName(variantPath);
		
		var groupLayers = GetAllGroupLayers();
		if (groupLayers == null)
		{
			return null;
		}

		return groupLayers.FirstOrDefault(layer => string.Equals(layer.Name, variantLayerName, StringComparison.OrdinalIgnoreCase));
	}

	public static string GetVariantLayerName(string variantPath)
	{
		if (!string.IsNullOrEmpty(variantPath))
		{
			// Parent name P and directory name V give "P - V"; a null or empty path gives an empty
			// string.
			var parent = IOHelper.ParentDirectoryName(variantPath);
			var current = IOHelper.DirectoryName(variantPath);

			return $@"{parent} - {current}";
		}

		return string.Empty;
	}

	private static IEnumerable<Layer> GetAllGroupLayers()
	{
		return MapView.Active?.Map?.Layers?.Where(item => item is GroupLayer);
	}

	public static bool AssignDataSourcesToLayers(ILog log, Geodatabase workspace, Data.Variant variant, string layerFileName)
	{
		var layer = AssignDataSourcesToLayers(log, workspace.GetPath().LocalPath, variant.Path, layerFileName);

		if (layer == null)
		{
			return false;
		}

		Zoom(layer);

		return true;
	}


	public static ArcGIS.Desktop.Mapping.Layer AssignDataSourcesToLayers(ILog log, string dataPath, string variantPath, string layerFileName)
	{
		if (!File.Exists(layerFileName))
		{
			log.Error($@"Layer file: {layerFileName} isn't available or can't be read.");
			return null;
		}

		var layerDocument = new LayerDocument(layerFileName).GetCIMLayerDocument();

		// Each definition's connection is repointed to dataPath; a failure only raises a warning,
		// and the remaining definitions are still processed.
		foreach (var definition in layerDocument.LayerDefinitions)
		{
			if (definition != null)
			{
				//#3716 Change Data source of _route layers in layer files
				if (definition.GetConnection().SetDatabaseConnection(dataPath))
				{
					LogLogic.Instance.Debug($@"Successfully changed {definition.Name} data source");
				}
				else
				{
					LogLogic.Instance.Message("Failed to set a data source", ArcGIS.Desktop.Internal.Framework.Controls.MessageType.Warning);
				}
			}
		}

		// Naming the layer after the variant lets VariantInContent and RemoveVariantLayerAsync
		// find it later.
		var layerParams = new LayerCreationParams(layerDocument) { Name = GetVariantLayerName(variantPath) };

		// Add to current map
		return LayerFactory.Instance.CreateLayer<Layer>(layerParams, MapView.Active.Map);
	}
}
