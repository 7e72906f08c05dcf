/*
 * Locates, opens and creates file geodatabases from paths, and reads or adjusts their schema:
 * spatial references, route-id indexes and compare tolerances. OpenDatabase is the shared entry
 * point and cuts a path down to its ".gdb" folder. The baseline helpers pair it with
 * GetPathToBaselineDatabase to reach a variant's baseline geodatabase. Returned geodatabases are
 * left open for the caller to dispose.
 */
using ArcGIS.Core.CIM;
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using Baseline.Logic.Protocol;
using System.Text;
using System.Text.RegularExpressions;
using LocalSettings = Baseline.Logic.Util.LocalSettings;
using Baseline.Logic.Extensions;

namespace Baseline.Logic.Helpers;

public static class GeodatabaseHelper
{
	public static Geodatabase CreateAndOrOpenDatabase(string path)
	{
		// When nothing opens, the whole path becomes the new file geodatabase location, so it is
		// expected to name the .gdb folder itself.
		var geodatabase = OpenDatabase(path);

		if (geodatabase == null)
		{
			return SchemaBuilder.CreateGeodatabase(new FileGeodatabaseConnectionPath(new Uri(path)));
		}

		return geodatabase;
	}

	public static Geodatabase OpenDatabase(string path)
	{
		string gdbPath;

		// The greedy pattern keeps everything up to the last "gdb" in the path, so
		// "C:\v\baseline.gdb\roads" becomes "C:\v\baseline.gdb".
		var regex = new Regex(@"(.*gdb)", RegexOptions.None, TimeSpan.FromSeconds(60));
		var match = regex.Matches(path);

		if (match.Count > 0)
		{
			gdbPath = match[0].Value;

			if (Directory.Exists(gdbPath))
			{
				return new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(gdbPath)));
			}

			return null;
		}

		else
		{
			return null;
		}
	}

	public static bool ExistsFeatureDataset(Geodatabase geodatabase, string featureClassName)
	{
		try
		{
			geodatabase.GetDefinition<FeatureClassDefinition>(featureClassName).Dispose();
			return true;
		}

		catch
		{
			return false;
		}
	}

	public static Geodatabase OpenBaselineGdb(string variantPath)
	{
		var path = GetPathToBaselineDatabase(variantPath);

		if (!Directory.Exists(path))
		{
			return null;
		}

		return OpenDatabase(path);
	}

	public static bool SetRouteIndices(Geodatabase geodatabase, string routeIdFieldName)
	{
		var result = true;

		var databaseRouteFeatureClasses = geodatabase.GetDefinitions<FeatureClassDefinition>()
			.Where(databaseFeatureClass => databaseFeatureClass.GetName().ToLower().EndsWith("_routes"));

		foreach (var definition in databaseRouteFeatureClasses)
		{
			// Route feature classes stop at the first failure and return false before any events
			// table is touched.
			result = SetIndex(geodatabase.OpenDataset<FeatureClass>(definition.GetName()), routeIdFieldName);

			if (!result)
			{
				return result;
			}
		}

		var databaseTables = geodatabase.GetDefinitions<TableDefinition>()
			.Where(databaseTables => databaseTables.GetName().ToLower().EndsWith("_events"));

		foreach (var definition in databaseTables)
		{
			// This loop does not stop early, so the result is that of the last "_events" table, or
			// of the route pass when there are none.
			result = SetIndex(geodatabase.OpenDataset<Table>(definition.GetName()), routeIdFieldName);
		}

		return result;
	}

	private static bool SetIndex(Table table, string fieldNameToIndex)
	{
		var result = false;
		var field = table.GetDefinition().GetFields().FirstOrDefault(item => item.Name.ToLower() == fieldNameToIndex.ToLower());

		if (field == null)
		{
			return false;
		}

		//Set index if index is missing
		var index = table.GetDefinition().GetIndexes().FirstOrDefault(item => item.GetFields().Any(field => field.Name.ToLower() == fieldNameToIndex.ToLower()));
		// Any existing index that includes the field counts, even a composite one. Otherwise a
		// single-field index is added; for example, field "RouteId" gives "Idx_RouteId".
		if (index == null)
		{
			var geodatabase = ((Datastore)table.GetDatastore()) as Geodatabase;
			var sb = new SchemaBuilder(geodatabase);
			var tableDesc = new TableDescription(table.GetDefinition());
			var indexDesc = new AttributeIndexDescription("Idx_" + field.Name, tableDesc, new List<string> { field.Name });
			sb.Create(indexDesc);

			result = sb.Build();
		}
		else
		{
			result = true;
		}

		return result;
	}

	public static string GetPathToBaselineDatabase(string variantPath)
	{
		if (variantPath.EndsWith(DataProtocol.Files.BaselineGdb))
		{
			LogLogic.Instance.Warn("Get path to baseline gdb: Path is already a baseline.gdb");
			return variantPath;
		}

		// A path below the baseline geodatabase is cut back to the part before its name, and the
		// name is then appended again, so a variant folder and paths inside its baseline resolve
		// alike.
		if (variantPath.Contains(DataProtocol.Files.BaselineGdb))
		{
			variantPath = variantPath.Split(DataProtocol.Files.BaselineGdb)[0];
		}

		return Path.Combine(variantPath, DataProtocol.Files.BaselineGdb);
	}
	
	public static SpatialReference DetermineSpatialReference(Geodatabase geodatabase)
	{
		var featureClassDefinitions = geodatabase.GetDefinitions<FeatureClassDefinition>();

		// The first feature class decides; WKID 28992 is used only when the geodatabase has no
		// feature classes.
		if (featureClassDefinitions.Any())
		{
			return featureClassDefinitions[0].GetSpatialReference();
		}

		return new SpatialReferenceBuilder(28992).ToSpatialReference();
	}

	public static SpatialReference DetermineTemplateSpatialReference()
	{
		// A missing template geodatabase gives the same WKID 28992 fallback; an opened one is
		// disposed after reading.
		var templatePath = LocalSettings.Instance.GetTemplateDatasetPath(VariantType.Variant, Enums.SurfaceType.Land);
		using var geodatabase = OpenDatabase(templatePath);
		if (geodatabase == null)
		{
			return new SpatialReferenceBuilder(28992).ToSpatialReference();
		}
		return DetermineSpatialReference(geodatabase);
	}

	public static string GetTableCompareToleranceString(TableDefinition tableDefinition, double tolerance)
	{
		StringBuilder result = new();

		var doubleValues = tableDefinition.GetFields().Where(field => field.FieldType == FieldType.Double);

		foreach (var item in doubleValues)
		{
			result.Append($"{item.Name} {tolerance};");
		}

		// Each double field becomes "name tolerance", and the entries are joined by semicolons.
		// Fields A and B with tolerance 1 give "A 1;B 1", and no double fields give an empty
		// string.
		return result.ToString().TrimEnd(';');
	}

	public static bool CompareSpatialReference(IEnumerable<Definition> Definitions, int srID)
	{
		// Only feature dataset and feature class definitions are compared by WKID; other
		// definitions are ignored, and an empty list gives true.
		foreach (var Definition in Definitions)
		{
			if (Definition is FeatureDatasetDefinition fDef)
			{
				if (fDef.GetSpatialReference().Wkid != srID)
				{
					return false;
				}
			}

			if (Definition is FeatureClassDefinition fcDef)
			{
				if (fcDef.GetSpatialReference().Wkid != srID)
				{
					return false;
				}
			}
		}
		return true;
	}

	public static Geodatabase GetScratchGeodatabase()
	{
		// The memory geodatabase is opened on the queued task thread and waited for synchronously
		// through Result.
		return QueuedTask.Run(() => new Geodatabase(new MemoryConnectionProperties("BaselineMemDB"))).Result;
	}

	public static bool CompactBaselineGdb(string variantPath)
	{
		var baselineGdb = GeodatabaseHelper.OpenBaselineGdb(variantPath);
		return false;
	}

	public static bool VariantContains<T>(Data.Variant variant, string datasetName) where T : Definition
	{
		using var gdb = variant.GetGdb();
		if (gdb != null)
		{
			return gdb.Contains<T>(datasetName);
		}
		return false;
	}
}
