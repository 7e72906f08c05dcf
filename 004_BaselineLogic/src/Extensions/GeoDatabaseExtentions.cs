using ArcGIS.Core.Data;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Core.Data.Raster;
using ArcGIS.Core.Data.Topology;
using ArcGIS.Core.Geometry;
using Baseline.Logic.Enums;
using Baseline.Logic.Helpers;
using Baseline.Logic.Processing;
using log4net;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic;

namespace Baseline.Logic.Extensions;

public static class GeoDatabaseExtentions
{
    /// <summary>
    /// Check if the geodatabase exists based on the specified name.
    /// </summary>
    /// <param name="database"><see cref="Geodatabase"/></param>
    /// <param name="name">Name of the dataset</param>
    /// <param name="isMemory">Is the workspace in memory</param>
    /// <returns></returns>
    public static bool Exists(this Geodatabase database, string name, bool isMemory = false)
    {
        // Dataset kinds are checked one after another and the first match returns true, so a name
        // used by any kind counts as existing.
        if (database.GetDefinitions<FeatureClassDefinition>().FirstOrDefault(item => item.GetName() == name)
            != null)
        {
            return true;
        }

        if (database.GetDefinitions<TableDefinition>().FirstOrDefault(item => item.GetName() == name) != null)
        {
            return true;
        }

        if (database.GetDefinitions<RasterDatasetDefinition>().FirstOrDefault(item => item.GetName() == name)
            != null)
        {
            return true;
        }

        // Mosaic datasets and topologies are only queried when the workspace is not in memory.
        if (!isMemory
            && database.GetDefinitions<MosaicDatasetDefinition>().FirstOrDefault(item => item.GetName() == name)
            != null)
        {
            return true;
        }

        if (!isMemory
            && database.GetDefinitions<TopologyDefinition>().FirstOrDefault(item => item.GetName() == name) != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Check if the <paramref name="database"/> has the same spatial reference as specified by <paramref name="wkid"/>.
    /// </summary>
    /// <param name="database"><see cref="Geodatabase"/></param>
    /// <param name="wkid">Well known id of <see cref="SpatialReference"/></param>
    /// <returns></returns>
    public static bool CompareSpatialReference(this Geodatabase database, int wkid)
    {
        // Only feature datasets are compared; feature classes at the root are not checked here.
        var fDefinitions = database.GetDefinitions<FeatureDatasetDefinition>();

        foreach (var fDefinition in fDefinitions)
        {
            if (fDefinition.GetSpatialReference().Wkid != wkid)
            {
                // One feature dataset with a different wkid is enough to return false; a database
                // with no feature datasets returns true.
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Get a list of all spatial references besides the <paramref name="wkid"/> of the used <see cref="SpatialReference"/>.
    /// </summary>
    /// <param name="database"><see cref="Geodatabase"/></param>
    /// <param name="wkid">Well known id of <see cref="SpatialReference"/> to ignore.</param>
    /// <returns></returns>
    public static List<string> GetOtherSpatialReferences(this Geodatabase database, int wkid)
    {
        var output = new List<string>();
        var fDefinitions = database.GetDefinitions<FeatureDatasetDefinition>();

        foreach (var fDefinition in fDefinitions)
        {
            var fWkid = fDefinition.GetSpatialReference().Wkid;
            if (fWkid != wkid)
            {
                // Each entry reads as "name - (wkid)".
                output.Add($"{fDefinition.GetName()} - ({fWkid})");
            }
        }
        return output;
    }


    /// <summary>
    /// Assigns the wkid to every feature dataset and every root feature class; returns false if any
    /// single assignment failed, but keeps going after a failure.
    /// </summary>
    public static bool SetProjection(this Geodatabase geodatabase, ILog log, int wkid)
    {
        var success = true;

        // When every feature dataset already has the wkid nothing is changed, including root
        // feature classes.
        if (!CompareSpatialReference(geodatabase, wkid))
        {
            var spatialReference = SpatialReferenceBuilder.CreateSpatialReference(wkid);
            var definitions = geodatabase.GetDefinitions<FeatureDatasetDefinition>();

            foreach (var definition in definitions)
            {
                var f = GeoTools.DefineProjection(log, Path.Join(geodatabase.GetPath().LocalPath, definition.GetName()), spatialReference);
                if (f.IsFailed)
                {
                    success = false;
                }
            }

            var definitions2 = geodatabase.GetDefinitions<FeatureClassDefinition>();
            foreach (var definition in definitions2)
            {
                using var definitionFeature = geodatabase.OpenDataset<FeatureClass>(definition.GetName());

                // Feature classes inside a feature dataset take its projection from the dataset
                // assigned above, so they are skipped.
                if (definitionFeature.GetFeatureDataset() is not null)
                {
                    continue;
                }

                var f = GeoTools.DefineProjection(log, definitionFeature.GetPath().LocalPath, spatialReference);

                if (f.IsFailed)
                {
                    success = false;
                }
            }

            // This is logged even when some assignments failed.
            LogLogic.Instance.Info($"Coordinate system: {wkid} assigned to datasets in: {geodatabase.GetPath().LocalPath}");

        }
        else
        {
            LogLogic.Instance.Info($"Spatial reference of {geodatabase.GetPath().LocalPath} is already {wkid}, nothing to project");
        }

        return success;
    }

    /// <summary>
    /// Takes the spatial reference of the first feature dataset only; null when there are none.
    /// </summary>
    public static SpatialReference GetProjection(this Geodatabase geodatabase)
    {
        var result = geodatabase.GetDefinitions<FeatureDatasetDefinition>();
        return result.FirstOrDefault()?.GetSpatialReference();
    }
    /// <summary>
    /// Create feature dataset in the database.
    /// </summary>
    /// <param name="database"><see cref="Geodatabase"/></param>
    /// <param name="datasetName">Dataset name</param>
    /// <param name="spatialReference"><see cref="SpatialReference"/></param>
    /// <returns><see cref="bool"/> false: When dataset already exists. true: When dataset created.</returns>
    public static bool CreateFeatureDataset(this Geodatabase database, string datasetName, SpatialReference spatialReference)
    {
        // An existing dataset is left untouched, whatever its spatial reference.
        if (database.Contains<FeatureDatasetDefinition>(datasetName))
        {
            return false;
        }

        var schemaBuilder = new SchemaBuilder(database);

        schemaBuilder.Create(new FeatureDatasetDescription(datasetName, spatialReference));

        schemaBuilder.Build();

        return true;
    }



    /// <summary>
    /// Check if the <see cref="Definition"/> <typeparam name="T"/> exists in the <paramref name="database"/>.
    /// </summary>
    /// <param name="database"><see cref="Geodatabase"/></param>
    /// <param name="name">Name of the definition.</param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static bool Contains<T>(this Geodatabase database, string name) where T : Definition
        => database.GetDefinitions<T>().Any(item => item.GetName() == name);

    /// <returns>Null when it wasn't be able to retreive the <typeparamref name="T"/></returns>
    public static T OpenIfContains<T>(this Geodatabase database, string name) where T : Dataset
    {
        try
        {
            return database.OpenDataset<T>(name);
        }
        catch
        {
            return null;
        }

    }

    /// <remarks>In this check the item does not have to be empty.</remarks>
    public static bool ContainsFeatureClass(this Geodatabase database, string name, bool notEmpty = false)
    {
        var definitions = database.GetDefinitions<FeatureClassDefinition>();
        // With notEmpty set, a feature class that exists but has no rows counts as absent.
        if (definitions is null || definitions.Count <= 0)
        {
            return false;
        }

        var findDefinition = definitions.FirstOrDefault(item => item?.GetName() == name, null);

        if (findDefinition is null)
        {
            return false;
        }

        if (notEmpty)
        {
            var dataset = database.OpenDataset<FeatureClass>(findDefinition.GetName());
            return dataset.GetCount() > 0;
        }

        return true;
    }

    /// <summary>
    /// Check whether a feature class, table or other type of definition exists within a feature dataset.
    /// </summary>
    /// <param name="database">Geodatabase</param>
    /// <param name="datasetName">FeatureDataset name</param>
    /// <param name="name">Feature class, table or other type</param>
    /// <returns><see cref="bool"/></returns>
    public static bool ContainsInDataset(this Geodatabase database, string datasetName, string name)
    {
        try
        {
            // A missing feature dataset makes GetDefinition throw, and that is reported as false.
            var ds = database.GetDefinition<FeatureDatasetDefinition>(datasetName);
            return database.GetRelatedDefinitions(ds, DefinitionRelationshipType.DatasetInDataset)
                .Any(item => item.GetName() == name);
        }
        catch
        {
            return false;
        }
    }

    public static IEnumerable<string> GetFeatureDatasetNames(this Geodatabase database)
    {
        try
        {
            return database.GetDefinitions<FeatureDatasetDefinition>().Select(item => item.GetName()).ToList();
        }
        catch
        {
            // Any failure while reading definitions gives an empty sequence instead of an
            // exception.
            return Enumerable.Empty<string>();
        }
    }

    /// <summary>
    /// Get the datasets in the <paramref name="datasetName"/>.
    /// </summary>
    /// <param name="database"><see cref="Geodatabase"/></param>
    /// <param name="datasetName">Feature dataset name</param>
    /// <returns></returns>
    public static IEnumerable<Definition> GetDatasetsInFeatureDataset(this Geodatabase database, string datasetName)
    {
        if (database.Contains<FeatureDatasetDefinition>(datasetName))
        {
            var ds = database.GetDefinition<FeatureDatasetDefinition>(datasetName);
            return database.GetRelatedDefinitions(ds, DefinitionRelationshipType.DatasetInDataset);
        }

        return Enumerable.Empty<Definition>();
    }

    /// <summary>
    /// Delete the feature classes which are empty.
    /// </summary>
    /// <param name="geodatabase"></param>
    /// <returns></returns>
    public static bool DeleteEmptyFeatureClasses(this Geodatabase geodatabase)
    {
        // All deletions are collected and applied in one Build call at the end.
        var schemaBuilder = new SchemaBuilder(geodatabase);

        var definitions = geodatabase.GetDefinitions<FeatureClassDefinition>();
        foreach (var definition in definitions)
        {
            if (geodatabase.Contains<FeatureClassDefinition>(definition.GetName()))
            {
                using var featureClass = geodatabase.OpenDataset<FeatureClass>(definition.GetName());

                // Only feature classes with zero rows are deleted; tables and rasters are left
                // alone.
                if (featureClass.GetCount() == 0)
                {
                    var featureClassDescription = new FeatureClassDescription(definition);
                    schemaBuilder.Delete(featureClassDescription);
                }
            }
        }

        // Returns the result of Build; with nothing queued the builder runs with no edits.
        return schemaBuilder.Build();
    }

    public static SurfaceType GetSurface(this Geodatabase geodatabase)
    {
        // The presence of a raster named "elevation_raster" is what marks a database as sea;
        // everything else is land.
        if(geodatabase.Contains<RasterDatasetDefinition>("elevation_raster"))
        {
            return SurfaceType.Sea;
        }

        return SurfaceType.Land;
    }

}
