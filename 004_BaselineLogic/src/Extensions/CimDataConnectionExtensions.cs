/*
 * Rewrites the workspace connection string of layer data connections so they point at a new
 * database path. Feature-dataset and standard connections are rewritten directly, route-event
 * connections recurse into their two parts, and any other type or unexpected string shape returns
 * false.
 */
using ArcGIS.Core.CIM;
using Baseline.Logic.Helpers;

namespace Baseline.Logic.Extensions;
public static class CimDataConnectionExtensions
{
    /// <summary>
    /// This prefix must already appear in the string, in any casing. The whole string is then
    /// replaced by this prefix plus the path, so "C:\a.gdb" gives "DATABASE=C:\a.gdb".
    /// </summary>
    public const string ConnectionStart = "DATABASE=";

    /// <summary>
    /// Set the workspace (filegdb) path for the connection
    /// </summary>
    public static bool SetDatabaseConnection(this CIMDataConnection connection, string path)
    {
        if (connection is CIMFeatureDatasetDataConnection fc)
        {
            if (fc.WorkspaceConnectionString.Contains(ConnectionStart, StringComparison.InvariantCultureIgnoreCase))
            {
                fc.WorkspaceConnectionString = ConnectionStart + path;
                return true;
            }
            return false;
        }
        if (connection is CIMStandardDataConnection s)
        {
            if (s.WorkspaceConnectionString.Contains(ConnectionStart, StringComparison.InvariantCultureIgnoreCase))
            {
                s.WorkspaceConnectionString = ConnectionStart + path;
                return true;
            }
            return false;
        }
        if (connection is CIMRouteEventDataConnection rec)
        {
            // Both parts of the route-event connection are rewritten. Because && short-circuits,
            // the event table is left unchanged when the route feature class fails.
            return rec.RouteFeatureClass.SetDatabaseConnection(path) && rec.EventTable.SetDatabaseConnection(path);
        }
        return false;
    }

    public static bool SetDatabaseConnection(this List<CIMDataConnection> connections, string path)
    {
        bool result = true;
        // Stops at the first connection that can't be set, and connections already changed stay
        // changed. An empty list returns true.
        foreach (var connection in connections)
        {
            result = connection.SetDatabaseConnection(path);
            if (!result)
                return false;
        }
        return result;
    }
}
