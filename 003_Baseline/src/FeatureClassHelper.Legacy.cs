/*
 * Removes a terrain together with the feature classes that fed it, and rewrites the field aliases
 * of one feature class. The terrain path collects the source class IDs while the terrain still
 * exists, deletes the terrain, then walks the feature dataset and deletes the classes whose IDs
 * match.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;

namespace Baseline
{
    public partial class FeatureClassHelper
    {
        /// <summary>Deletes the terrain and every feature class of the feature dataset it uses as a data source.</summary>
        public static void DeleteTerrainAll(IWorkspace workspace, string featureDatasetName, string terrainName)
        {
            var terrain = OpenTerrain(workspace, featureDatasetName, terrainName);
            // A missing terrain ends the call without deleting anything.
            if (terrain == null)
                return;
            var fcIds = new List<int>();
            for (int i = 0; i < terrain.DataSourceCount; i++)
                fcIds.Add(terrain.get_DataSource(i).FeatureClassID);
            var dataset = (IDataset)terrain;
            // A terrain that cannot be deleted stops the call, so its source classes are kept too.
            if (!dataset.CanDelete())
                return;
            dataset.Delete();
            // Matches are gathered first and deleted only after the subset enumeration has
            // finished.
            var sources = new List<IDataset>();
            var datasets = ((IFeatureWorkspace)workspace).OpenFeatureDataset(featureDatasetName).Subsets;
            for (var item = datasets.Next(); item != null; item = datasets.Next())
                if (item.Type == esriDatasetType.esriDTFeatureClass && fcIds.Contains(((IFeatureClass)item).FeatureClassID))
                    sources.Add(item);
            // Sources that cannot be deleted are skipped without notice.
            foreach (var source in sources)
                if (source.CanDelete()) source.Delete();
        }

        /// <summary>Replaces oldValue by newValue in the alias of every field of the feature class.</summary>
        public static void ReplaceCharacterInFieldAliasName(IWorkspace workspace, string featureClassName, string oldValue, string newValue)
        {
            IFeatureClass featureClass = OpenFeatureClass(workspace, featureClassName);
            var schemaEdit = (IClassSchemaEdit)featureClass;
            for (int i = 0; i < featureClass.Fields.FieldCount; i++)
            {
                IField field = featureClass.Fields.get_Field(i);
                // Null aliases are skipped. For example, alias "a_b" with oldValue "_" and
                // newValue " " becomes "a b".
                if (field.AliasName != null && field.AliasName.Contains(oldValue))
                    schemaEdit.AlterFieldAliasName(field.Name, field.AliasName.Replace(oldValue, newValue));
            }
        }
    }
}
