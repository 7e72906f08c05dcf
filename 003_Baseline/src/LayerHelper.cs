using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    /// <summary>
    /// Provides helper methods for layers, such as saving to layer file, joining fields etc.
    /// and supports other related procedures
    /// </summary>
    public class LayerHelper
    {
        /// <summary>
        /// This helper method simply persists a layer as a layer file to the specified path
        /// </summary>
        /// <param name="layerFileFullName">full path</param>
        /// <param name="layer">layer object</param>
        public static void CreateLayerFile(string layerFileFullName, ILayer layer)
        {
            // New() only creates the file object for the given path; nothing reaches disk until
            // Save() is called after the contents are set.
            ILayerFile layerFile = new LayerFileClass();
            layerFile.New(layerFileFullName);

            // ReplaceContents copies the layer into the file, so later changes to the live layer
            // are not reflected in the saved file.
            layerFile.ReplaceContents(layer);

            layerFile.Save();
        }
	    
        /// <summary>
        /// Open a layerfile with the specified path
        /// </summary>
        /// <param name="layerPath">full path of the layerfile</param>
        /// <returns></returns>
        public static ILayerFile OpenLayerFile(string layerPath)
        {
            ILayerFile layerFile = new LayerFileClass();
            // Both checks must pass: IsLayerFile tests the path as a layer file and IsPresent
            // tests that it exists. If either fails the caller gets null rather than an exception.
            if (layerFile.get_IsLayerFile(layerPath) && layerFile.get_IsPresent(layerPath))
            {
                layerFile.Open(layerPath);
                return layerFile;
            }
            return null;
        }

        /// <summary>
        /// Join (relate really) a GeoFeatureLayer with a table (or featureclass) 
        /// based on on the join and table fields specified
        /// </summary>
        /// <param name="featureLayer">GeoFeatureLayer object</param>
        /// <param name="table">Table object</param>
        /// <param name="layerField">Name of the join field in the GeoFeatureLayer</param>
        /// <param name="tableField">Nme of the join field in the table</param>
        public static void JoinTableToLayer(IGeoFeatureLayer featureLayer,
                                            ITable table,
                                            System.String layerField,
                                            System.String tableField)
        {
            // The relationship class is built in memory only, so the join never changes the
            // underlying table or feature class and is lost when the layer is no longer displayed.
            IMemoryRelationshipClassFactory memoryRelFactory = new MemoryRelationshipClassFactoryClass();

            // The table is the origin and the layer's display feature class is the destination;
            // the field order must match that pairing. One-to-one cardinality means each feature
            // picks up at most one table row.
            IRelationshipClass relationshipClass = memoryRelFactory.Open("Join",
                                                                         table as IObjectClass,
                                                                         tableField,
                                                                         (IObjectClass)featureLayer.
                                                                             DisplayFeatureClass,
                                                                         layerField,
                                                                         "forward",
                                                                         "backward",
                                                                         esriRelCardinality.esriRelCardinalityOneToOne);

            IDisplayRelationshipClass pDisplayRelationshipClass = featureLayer as IDisplayRelationshipClass;
            // A left outer join keeps every feature, including those with no matching table row,
            // whose joined fields then show as empty.
            pDisplayRelationshipClass.DisplayRelationshipClass(relationshipClass, esriJoinType.esriLeftOuterJoin);
        }

        /// <summary>
        /// Removes the join between a GeoFeatureLayer and a table (or featureclass)
        /// </summary>
        /// <param name="featureLayer">GeoFeatureLayer object</param>
        public static void UnJoinTableToLayer(IGeoFeatureLayer featureLayer)
        {
            IDisplayRelationshipClass
                pDisplayRelationshipClass = featureLayer as IDisplayRelationshipClass;

            // Passing null as the relationship class clears whatever join the layer has; the join
            // type given here has no effect.
            pDisplayRelationshipClass.DisplayRelationshipClass(null, esriJoinType.esriLeftOuterJoin);
        }


    }
}
