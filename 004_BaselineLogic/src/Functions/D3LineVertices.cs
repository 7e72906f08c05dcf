/*
 * Builds a scratch point feature class that holds one point per vertex of the 3D breakline and
 * terrain-jump polylines, each labelled with its Z value, and shows it through a layer made from a
 * .lyrx template. The constructor opens the scratch geodatabase. ActivateAsync must then succeed:
 * it finds the source layers by dataset name, clears points from an earlier run, and creates the
 * feature class and its map layer when needed. Add3DVerticeLabels then queries the source layers
 * with a geometry and appends vertex points. The feature class lives across activations until
 * Dispose releases it together with the geodatabase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.CIM;
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Editing;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using Baseline.EventAggregator;
using Baseline.EventAggregator.Events;
using Baseline.Logic.Helpers;
using Baseline.Logic.Properties;
using Baseline.Logic.Protocol;

namespace Baseline.Logic.Functions;

public class D3LineVertices : IDisposable
{
	/// <summary>
	/// Guards Dispose so the feature class and geodatabase are released at most once.
	/// </summary>
	private bool _disposed = false;
	
	/// <summary>
	/// Filled by ActivateAsync and null before that, which Add3DVerticeLabels checks before it
	/// queries any layer.
	/// </summary>
	private List<FeatureLayer> Breaklines3dLayers { get; set; }
	private List<FeatureLayer> Terrainjumps3dLayers { get; set; }
	
	/// <summary>
	/// Map layer whose data connection AddVerticeLayerToMap points at D3VerticeFeatureClass.
	/// </summary>
	private FeatureLayer D3VerticeFeatureLayer { get; set; }
	/// <summary>
	/// Created once on the first successful activation and reused afterwards; later activations
	/// only empty it.
	/// </summary>
	private FeatureClass D3VerticeFeatureClass { get; set; }
	
	/// <summary>
	/// Owned by this instance and disposed in Dispose after the feature class.
	/// </summary>
	private Geodatabase TempGeoDatabase { get; set; }
	
	public D3LineVertices()
	{
		TempGeoDatabase = GeodatabaseHelper.GetScratchGeodatabase();
	}
    
	public async Task<bool> ActivateAsync(string templatePath)
	{
		// Passing true to FindLayers also searches inside group layers.
		Breaklines3dLayers = MapView.Active.Map.FindLayers(DataProtocol.Breaklines.DatasetName, true).OfType<FeatureLayer>().ToList();
		Terrainjumps3dLayers = MapView.Active.Map.FindLayers(DataProtocol.TerrainJumpsRoutes.DatasetName, true).OfType<FeatureLayer>().ToList();
        
		try
		{
			// Activation fails only when both kinds of layer are missing; either kind alone is
			// enough.
			if (Breaklines3dLayers.Any() == false && Terrainjumps3dLayers.Any() == false)
			{
				EventAggregator.EventAggregator.Instance.PublishEvent(
					new MessageboxEvent(BaselineUI.Error3dLayersNotFound)
				);
				return false;
			}

            if (MapView.Active?.Map == null)
            {
                EventAggregator.EventAggregator.Instance.PublishEvent(
                    new MessageboxEvent(BaselineUI.MapNotFound)
                );
                return false;
            }
            
            // On reactivation every old vertex point is deleted, since the "1=1" clause matches
            // all rows. The extent is read before the delete so that the refresh covers where the
            // old points were.
            if (D3VerticeFeatureClass != null)
                await QueuedTask.Run(() =>
                    {
                        // delete all vertice points
                        var extent = D3VerticeFeatureClass.GetExtent();
                        D3VerticeFeatureClass.DeleteRows(new QueryFilter()
                        {
                            WhereClause = "1=1"
                        });
                        EventAggregator.EventAggregator.Instance.PublishEvent(
                            new RefreshMapEventArgs(extent));
                    }
                );

            var layerTemplate = Path.Combine(templatePath, "vertexCoordinates.lyrx");

            if (!File.Exists(layerTemplate))
            {
                EventAggregator.EventAggregator.Instance.PublishEvent(
                    new MessageboxEvent("Templates not found.")
                );
                return false;
            }

            await QueuedTask.Run(() =>
                {
                    // The ??= creates or opens the feature class only on the first activation;
                    // without an active map a fixed spatial reference id is used instead.
                    D3VerticeFeatureClass ??=
                        GetOrCreateVerticeFeatureClassAsync(
                            MapView.Active?.Map.SpatialReference ??
                            SpatialReferenceBuilder.CreateSpatialReference(28992)).Result;
                    
                    if (D3VerticeFeatureClass == null)
                    {
                        EventAggregator.EventAggregator.Instance.PublishEvent(
                            new MessageboxEvent(BaselineUI.Error3dLayersNotFound)
                        );
                        return;
                    }
                    
                    // With no active view the ?. gives null, and null == false is false, so no
                    // layer is added then; a layer that is unset or not in the map is added.
                    if (MapView.Active?.Map.Layers.Contains(D3VerticeFeatureLayer) == false)
                    {
                        AddVerticeLayerToMap(layerTemplate);
                    }

                }
            );
			return true;
		}
		catch (Exception exception)
		{
			// Any exception is logged with its stack trace and the method falls through to return
			// false.
			LogLogic.Instance.Error(exception.Message);
			LogLogic.Instance.Error(exception.StackTrace);
			LogLogic.Instance.Info($"Tool ShowCoordinates incorrectly finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
		}

        return false;
    }

    /// <summary>
    /// Reuses a map layer whose name matches the template's first layer definition, so that
    /// repeated activations do not add duplicates; otherwise it creates the layer from the
    /// template. In both cases the layer is then bound to the scratch feature class. It is only
    /// called inside QueuedTask.Run.
    /// </summary>
    private void AddVerticeLayerToMap(string layerTemplate)
    {
        var layerDoc = new LayerDocument(layerTemplate);
        var cimLyr = layerDoc.GetCIMLayerDocument();

        var layerParams = new FeatureLayerCreationParams(cimLyr);

        var foundLayer =
            MapView.Active.Map.FindLayers(cimLyr.LayerDefinitions.FirstOrDefault()?.Name, true).FirstOrDefault() as
                FeatureLayer;

        if (foundLayer != null)
        {
            D3VerticeFeatureLayer = foundLayer;
        }
        else
        {
            D3VerticeFeatureLayer = LayerFactory.Instance.CreateLayer<FeatureLayer>(layerParams, MapView.Active?.Map);
        }

        D3VerticeFeatureLayer.SetDataConnection(D3VerticeFeatureClass.GetDataConnection(), true);
    }

    /// <summary>
    /// The QueuedTask below is not awaited, so true means the work was scheduled, not that the
    /// points were written.
    /// </summary>
    public bool Add3DVerticeLabels(Geometry geometry)
    {
        if (D3VerticeFeatureClass == null || Terrainjumps3dLayers == null || Breaklines3dLayers == null)
        {
            EventAggregator.EventAggregator.Instance.PublishEvent(
                new MessageboxEvent(BaselineUI.Error3dLayersNotFound)
            );
            return false;
        }

        var sf = new SpatialQueryFilter
        {
            FilterGeometry = geometry,
            SpatialRelationship = SpatialRelationship.Intersects,
        };
		
        // All terrain-jump layers are processed first, then all breakline layers, and a single
        // refresh follows.
        QueuedTask.Run(() =>
            {
                foreach (var terrainJumpLayer in Terrainjumps3dLayers)
                {
                    Add3DVericeLabelsOnLayer(sf, terrainJumpLayer);
                }

                foreach (var breakLinesLayer in Breaklines3dLayers)
                {
                    Add3DVericeLabelsOnLayer(sf, breakLinesLayer);
                }

                // The refresh covers the query geometry, and an empty tool id then resets the
                // active tool.
                EventAggregator.EventAggregator.Instance.PublishEvent(new RefreshMapEventArgs(geometry));
                //Force a refresh after the edit operation and release selection
                EventAggregator.EventAggregator.Instance.PublishEvent(new SetActiveToolEventArgs(string.Empty));
            }
        );
        return true;
    }

    /// <summary>
    /// Appends one point row per vertex of every polyline that intersects the filter; features with
    /// other shapes are skipped. Earlier points remain until the next ActivateAsync clears them.
    /// </summary>
    private void Add3DVericeLabelsOnLayer(SpatialQueryFilter sf, FeatureLayer layer)
    {
        if (D3VerticeFeatureClass == null)
        {
            LogLogic.Instance.Error("D3VerticeFeatureClass is empty");
            return;
        }

        if (layer == null)
        {
            LogLogic.Instance.Error("Something went wrong while adding vertices to layer, layer could not be found");
            return;
        }
        
        using var rows = layer.Search(sf)
        ;

        if (rows == null)
        {
            return;
        }

        var definition = D3VerticeFeatureClass.GetDefinition();
        
        while (rows.MoveNext())
        {
            if (rows.Current is Feature sourceFeature)
            {
                if (sourceFeature.GetShape() is Polyline line)
                {
                    foreach (var point in line.Points)
                    {
                        using var rowBuffer = D3VerticeFeatureClass.CreateRowBuffer();
                        // The "#0.00" format gives two decimals and at least one integer digit,
                        // for example Z 3.14159 becomes "3.14", 0.5 becomes "0.50" and -1.236
                        // becomes "-1.24".
                        rowBuffer["label"] = $"{point.Z:#0.00}";
                        // The shape field name comes from the definition rather than a fixed name,
                        // and the point keeps its Z for the Z-enabled shape.
                        rowBuffer[definition.GetShapeField()] = point;
                        D3VerticeFeatureClass.CreateRow(rowBuffer);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Creates the "vertexCoordinates" dataset when the helper reports it absent, then opens it by
    /// that same name.
    /// </summary>
    private Task<FeatureClass> GetOrCreateVerticeFeatureClassAsync(SpatialReference sr)
    {
        return QueuedTask.Run(() =>
            {
                if (!GeodatabaseHelper.ExistsFeatureDataset(
                        TempGeoDatabase,
                        "vertexCoordinates"
                    ))
                {
                    CreateVerticeFeatureClass(sr);
                }

                return TempGeoDatabase.OpenDataset<FeatureClass>("vertexCoordinates");
            }
        );
    }

    /// <summary>
    /// Schema: an object id, a 255-character "label" string and a Z-enabled point shape in the
    /// given spatial reference. A failed Build is only logged and not thrown, so the open that
    /// follows is what meets the missing dataset.
    /// </summary>
    private void CreateVerticeFeatureClass(SpatialReference sr)
    {
        var idField = FieldDescription.CreateObjectIDField();
        var labelField = FieldDescription.CreateStringField("label", 255);

        var fields = new List<FieldDescription> { idField, labelField };

        var shapeDescription = new ShapeDescription(GeometryType.Point, sr) { HasZ = true };

        var featureClassDescription = new FeatureClassDescription("vertexCoordinates", fields, shapeDescription);

        var schemaBuilder = new SchemaBuilder(TempGeoDatabase);
        
        schemaBuilder.Create(featureClassDescription);

        if (!schemaBuilder.Build())
        {
            var errors = schemaBuilder.ErrorMessages;
                    
            LogLogic.Instance.Error("Error creating temporary layer " + string.Join(';', errors));
        }
    }

    /// <summary>
    /// The feature class is disposed before the geodatabase it belongs to; the properties keep
    /// their references after disposal.
    /// </summary>
    public void Dispose()
    {
        if (!_disposed)
        {
            // We are disposing the featureclass here as it should be re-created when a temporary geodatabase is closed
            D3VerticeFeatureClass?.Dispose();
            TempGeoDatabase?.Dispose();
        }

        _disposed = true;
    }
}
