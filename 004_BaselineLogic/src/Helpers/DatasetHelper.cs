/*
 * Opens or tests a dataset given by a full path. The last path segment is taken as the dataset
 * name, and the rest of the path is used to find the workspace. Paths starting with "memory" use
 * the in-memory geodatabase. Other paths go through GeodatabaseHelper.OpenDatabase, which needs an
 * existing ".gdb" folder. A missing workspace or dataset gives null or false rather than an
 * exception.
 */
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Core;
using Baseline.Logic.Extensions;

namespace Baseline.Logic.Helpers;

public static class DatasetHelper
{
	public static T OpenFromPath<T>(string path) where T : Dataset
	{
		//User selected in memory, use alternative.
		if (path.StartsWith("memory"))
		{
			return OpenFromMemory<T>(path);
		}

		var datasetName = Path.GetFileName(path);

		// Paths that are not geodatabases, such as shapefiles, fall through to null; open errors
		// are logged and also give null.
		if (path.Contains(".gdb"))
		{
			using var geodatabase = GeodatabaseHelper.OpenDatabase(path);

			if (geodatabase != null)
			{
				try
				{
					return geodatabase.OpenDataset<T>(datasetName);
				}
				catch (Exception e)
				{
					LogLogic.Instance.Error(e);
				}
			}
		}

		return default(T);
	}

	public static T OpenFromMemory<T>(string path) where T : Dataset
	{
		var datasetName = Path.GetFileName(path);

		using var geodatabase = new Geodatabase(new MemoryConnectionProperties());

		// This checks for a feature class, so a memory table of that name still gives null.
		if (geodatabase.ContainsFeatureClass(datasetName))
		{
			return geodatabase.OpenDataset<T>(datasetName);
		}

		return default(T);
	}

	public static bool ExistsInMemory(string name)
	{
		using Geodatabase geodatabase = new(new MemoryConnectionProperties());
		return geodatabase.Exists(name, true);
	}

	public static bool Exists(string path)
	{
		if (path.StartsWith("memory"))
		{
			return ExistsInMemory(Path.GetFileName(path));
		}

		var datasetName = Path.GetFileName(path);
		
		using var geodatabase = GeodatabaseHelper.OpenDatabase(path);

		if (geodatabase != null)
		{
			return geodatabase.Exists(datasetName, false);
		}

		return false;
	}

	public static bool Contains<T>(string path) where T : Definition
	{
		if (path.StartsWith("memory"))
		{
			return ExistsInMemory(Path.GetFileName(path));
		}

		using var geodatabase = GeodatabaseHelper.OpenDatabase(path);

		if (geodatabase != null)
		{
			var datasetName = Path.GetFileName(path);
			return geodatabase.Contains<T>(datasetName);
		}

		return false;
	}
}
