/*
 * Opens feature classes, their definitions and counts from a path, and renames or sorts through
 * the geodatabase schema and query APIs. ItemFactory first classifies the path. Shapefiles are
 * opened from a file-system datastore built on their folder, and anything else is handed to
 * DatasetHelper. GetCount and both Rename overloads build on OpenFromPath, so they accept the same
 * paths and return 0 or false when nothing opens.
 */
using System.Text.RegularExpressions;
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Desktop.Core;
using Baseline.Logic.Extensions;

namespace Baseline.Logic.Helpers;

public static class FeatureClassHelper
{
	public static FeatureClassDefinition GetDefinitionFromPath(string path)
	{
		if (path == null || path == string.Empty)
		{
			return null;
		}

		var item = ItemFactory.Instance.Create(path);

		if (item == null)
		{
			return null;
		}

		if (item.Type == "Shapefile")
		{
			// The greedy pattern captures everything up to the last backslash, so
			// "C:\data\roads.shp" gives the folder "C:\data\"; a path with no backslash matches
			// nothing, and the method returns null.
			var regex = new Regex(@"(.*\\)", RegexOptions.None, TimeSpan.FromSeconds(60));
			var result = regex.Matches(item.Path);

			if (result.Count > 0)
			{
				var fileSystemDataStore = new FileSystemDatastore(new FileSystemConnectionPath(new Uri(result[0].Value), FileSystemDatastoreType.Shapefile));
				var definition = fileSystemDataStore.GetDefinition<FeatureClassDefinition>(item.Name);

				return definition;
			}
		}

		else
		{
			var featureClass = DatasetHelper.OpenFromPath<FeatureClass>(path);

			if (featureClass != null)
			{
				return featureClass.GetDefinition();
			}
		}

		return null;
	}

	/// <summary>
	/// As in GetDefinitionFromPath, there is no File.Exists check here, so geodatabase and memory
	/// paths can reach DatasetHelper.
	/// </summary>
	public static FeatureClass OpenFromPath(string path)
	{
		if (path == null || path == string.Empty)
		{
			return null;
		}

		var item = ItemFactory.Instance.Create(path);

		if (item == null)
		{
			return null;
		}

		if (item.Type == "Shapefile")
		{
			var regex = new Regex(@"(.*\\)", RegexOptions.None, TimeSpan.FromSeconds(60));
			var result = regex.Matches(item.Path);

			if (result.Count > 0)
			{
				var fileSystemDataStore = new FileSystemDatastore(new FileSystemConnectionPath(new Uri(result[0].Value), FileSystemDatastoreType.Shapefile));
				return fileSystemDataStore.OpenDataset<FeatureClass>(item.Name);
			}
		}

		else
		{
			return DatasetHelper.OpenFromPath<FeatureClass>(path);
		}

		return null;
	}

	public static long GetCount(string path)
	{
		var featureClass = OpenFromPath(path);

		if (featureClass != null)
		{
			return featureClass.GetCount();
		}

		// A path that cannot be opened also reports zero, which looks the same as an empty feature
		// class.
		return 0;
	}

	public static bool Rename(string featureClassPath, string newName)
	{
		// The feature class is disposed when this method returns, after the rename has been built.
		using var featureClass = OpenFromPath(featureClassPath);

		if (featureClass != null)
		{
			return Rename(featureClass, newName);
		}

		return false;
	}

	public static bool Rename(FeatureClass featureClass, string newName)
	{
		// Only geodatabase datastores take the schema rename here, so shapefile feature classes
		// give false; Build returns whether the schema change succeeded.
		if (featureClass.GetDatastore() is Geodatabase geodatabase)
		{
			var description = new FeatureClassDescription(featureClass.GetDefinition());

			var schemaBuilder = new SchemaBuilder(geodatabase);
			schemaBuilder.Rename(description, newName);

			return schemaBuilder.Build();
		}
		
		return false;
	}

	/// <summary>
	///		For table sorting
	/// </summary>
	/// <param name="table"></param>
	/// <param name="sortFields">Array of fields. Ascending or Descending can preferably set for each field.</param>
	/// <param name="allAscending"></param>
	/// <param name="whereclause"></param>
	/// <returns></returns>
	public static RowCursor SortTable(Table table, string sortFields, bool allAscending, string whereclause = "")
	{
		// Names are split on commas without trimming, and any name with no matching field is
		// skipped, so the sort may use fewer fields than were given.
		var sortColumns = sortFields.Split(",");
		var fields = new List<SortDescription>();

		foreach (var column in sortColumns)
		{
			var field = table.GetField(column); 
			if (field != null)
			{
				var sort = new SortDescription(field);
				fields.Add(sort);

				if (allAscending)
				{
					sort.SortOrder = SortOrder.Ascending;
				}
			}
		}

		var tableSortDescription = new TableSortDescription(fields)
		{
		};

		if (!string.IsNullOrEmpty(whereclause))
		{
			tableSortDescription.QueryFilter.WhereClause = whereclause;
		}

		return table.Sort(tableSortDescription);
	}
}
