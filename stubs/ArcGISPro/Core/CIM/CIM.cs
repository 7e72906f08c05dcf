// Stand-in for ArcGIS.Core.CIM (ArcGIS Pro SDK): the layer-document classes the add-in reads and
// repoints, filled from a .lyrx file (JSON).
using System.Text.Json.Nodes;

namespace ArcGIS.Core.CIM
{
    public enum esriUnits { esriUnknownUnits, esriMeters, esriKilometers }

    public abstract class CIMObject { }

    public class CIMDataConnection : CIMObject { }

    public class CIMStandardDataConnection : CIMDataConnection
    {
        public string WorkspaceConnectionString { get; set; } = "";
        public string Dataset { get; set; } = "";
    }

    public class CIMFeatureDatasetDataConnection : CIMDataConnection
    {
        public string WorkspaceConnectionString { get; set; } = "";
        public string Dataset { get; set; } = "";
        public string FeatureDataset { get; set; } = "";
    }

    public class CIMRouteEventDataConnection : CIMDataConnection
    {
        public CIMDataConnection RouteFeatureClass { get; set; } = new CIMStandardDataConnection();
        public CIMDataConnection EventTable { get; set; } = new CIMStandardDataConnection();
    }

    public class CIMDefinition : CIMObject
    {
        public string Name { get; set; } = "";
        public string URI { get; set; } = "";
    }

    public class CIMBaseLayer : CIMDefinition { }

    public class CIMFeatureTable : CIMObject
    {
        public CIMDataConnection DataConnection { get; set; } = new CIMStandardDataConnection();
    }

    public class CIMFeatureLayer : CIMBaseLayer
    {
        public CIMFeatureTable FeatureTable { get; set; } = new();
    }

    public class CIMTerrainLayer : CIMBaseLayer
    {
        public CIMDataConnection DataConnection { get; set; } = new CIMStandardDataConnection();
    }

    public class CIMRasterLayer : CIMBaseLayer
    {
        public CIMDataConnection DataConnection { get; set; } = new CIMStandardDataConnection();
    }

    public class CIMMosaicLayer : CIMBaseLayer
    {
        public CIMDataConnection MosaicDatasetConnection { get; set; } = new CIMStandardDataConnection();
    }

    public class CIMGroupLayer : CIMBaseLayer
    {
        public string[] Layers { get; set; } = Array.Empty<string>();
    }

    public class CIMLayerDocument : CIMObject
    {
        public CIMDefinition[] LayerDefinitions { get; set; } = Array.Empty<CIMDefinition>();
        public string[] Layers { get; set; } = Array.Empty<string>();

        /// <summary>Reads the layer definitions of a .lyrx document (camel-cased JSON with "type" names).</summary>
        public static CIMLayerDocument FromJson(string json)
        {
            var root = JsonNode.Parse(json);
            var document = new CIMLayerDocument
            {
                Layers = (root?["layers"] as JsonArray)?.Select(n => (string?)n ?? "").ToArray() ?? Array.Empty<string>()
            };
            document.LayerDefinitions = (root?["layerDefinitions"] as JsonArray)?.Select(Definition).ToArray() ?? Array.Empty<CIMDefinition>();
            return document;
        }

        private static CIMDefinition Definition(JsonNode? node)
        {
            // Only these five layer types are read here. Any other or missing type becomes a plain
            // CIMBaseLayer with just Name and URI, while Pro's reader builds the named CIM class
            // with its properties.
            CIMDefinition definition = (string?)node?["type"] switch
            {
                "CIMFeatureLayer" => new CIMFeatureLayer { FeatureTable = new CIMFeatureTable { DataConnection = Connection(node?["featureTable"]?["dataConnection"]) } },
                "CIMTerrainLayer" => new CIMTerrainLayer { DataConnection = Connection(node?["dataConnection"]) },
                "CIMRasterLayer" => new CIMRasterLayer { DataConnection = Connection(node?["dataConnection"]) },
                "CIMMosaicLayer" => new CIMMosaicLayer { MosaicDatasetConnection = Connection(node?["mosaicDatasetConnection"]) },
                "CIMGroupLayer" => new CIMGroupLayer { Layers = (node?["layers"] as JsonArray)?.Select(n => (string?)n ?? "").ToArray() ?? Array.Empty<string>() },
                _ => new CIMBaseLayer()
            };
            definition.Name = (string?)node?["name"] ?? "";
            definition.URI = (string?)node?["uRI"] ?? "";
            return definition;
        }

        /// <summary>
        /// A connection of any other type is read here as a standard connection that keeps only the
        /// workspace and the dataset, unlike Pro's reader, which builds the named connection class.
        /// </summary>
        private static CIMDataConnection Connection(JsonNode? node) => (string?)node?["type"] switch
        {
            "CIMFeatureDatasetDataConnection" => new CIMFeatureDatasetDataConnection
            {
                WorkspaceConnectionString = (string?)node?["workspaceConnectionString"] ?? "",
                Dataset = (string?)node?["dataset"] ?? "",
                FeatureDataset = (string?)node?["featureDataset"] ?? ""
            },
            "CIMRouteEventDataConnection" => new CIMRouteEventDataConnection
            {
                RouteFeatureClass = Connection(node?["routeFeatureClass"]),
                EventTable = Connection(node?["eventTable"])
            },
            _ => new CIMStandardDataConnection
            {
                WorkspaceConnectionString = (string?)node?["workspaceConnectionString"] ?? "",
                Dataset = (string?)node?["dataset"] ?? ""
            }
        };
    }
}
