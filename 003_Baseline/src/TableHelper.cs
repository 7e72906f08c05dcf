/*
 * Static helpers for geodatabase tables through ArcObjects: sorting into a cursor, existence and
 * row checks, opening tables, deleting fields, rows or whole tables, and copying through the Copy
 * geoprocessing tool. The existence checks use IWorkspace2.get_NameExists with the table dataset
 * type. OpenTable returns null instead of throwing when the name is absent, and ExistsSelect and
 * the empty-table check rely on that. A workspace passed in must also implement IFeatureWorkspace
 * and IWorkspace2, or the casts throw InvalidCastException.
 */
namespace Baseline
{
    using Baseline.Localization;
    using ESRI.ArcGIS.DataManagementTools;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geoprocessing;
    using ESRI.ArcGIS.Geoprocessor;
    using System.Runtime.InteropServices;

    public class TableHelper
    {
        public static ICursor SortTable(ITable table, string sortFields, bool allAscending)
        {
            // With an empty where clause no query filter is set, so every row is sorted.
            return SortTable(table, sortFields, allAscending, string.Empty);
        }

        public static ICursor SortTable(ITable table, string sortFields, bool allAscending, string whereclause)
        {
            ITableSort tableSort = new TableSortClass();
            tableSort.Table = table;
            // Fields takes the whole comma-separated string, for example "NAME, CODE", and the
            // loop below then sets the sort direction for each trimmed name.
            tableSort.Fields = sortFields;

            // Each comma-separated field gets the same direction; surrounding spaces are trimmed
            // from each field name.
            foreach (string field in sortFields.Split(','))
            {
                tableSort.set_Ascending(field.Trim(), allAscending);
            }

            // The clause is compared with string.Empty, so only the empty string skips the filter.
            if (whereclause != string.Empty)
            {
                IQueryFilter queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = whereclause;
                tableSort.QueryFilter = queryFilter;
            }

            // The sort runs without a progress tracker, and Rows is read afterwards to get a
            // cursor over the sorted result.
            tableSort.Sort(null);

            return tableSort.Rows;
        }

        public static bool ExistsTable(IWorkspace workspace, string tableName)
        {
            return ((IWorkspace2)workspace).get_NameExists(esriDatasetType.esriDTTable, tableName);
        }

        public static bool ExistsTable(IWorkspace workspace, string tableName, bool checkAlsoForEmptyTable)
        {
            // Rows are counted only when asked and when the table exists. For example, an existing
            // table with zero rows gives false with checkAlsoForEmptyTable true, and true
            // otherwise.
            var exists = ExistsTable(workspace, tableName);
            if (!exists || !checkAlsoForEmptyTable)
            {
                return exists;
            }

            exists = OpenTable(workspace, tableName).RowCount(null) > 0;
            return exists;

        }

        public static ITable OpenTable(IWorkspace workspace, string tableName)
        {
            var tableWorkspace = (IFeatureWorkspace)workspace;
            // Checking the name before opening makes a missing table return null, which
            // ExistsSelect tests for.
            if (!((IWorkspace2)workspace).get_NameExists(esriDatasetType.esriDTTable, tableName))
            {
                return null; // table bestaat ook niet
            }                   

            return tableWorkspace.OpenTable(tableName);
        }

        public const string TranslationKeyTableName = "vertaalsleutel";

        /// <summary>
        /// Follows the same rule as OpenTable, returning null when the fixed translation key table
        /// is absent.
        /// </summary>
        public static ITable OpenEcotopeTranslationKeyTable(IWorkspace workspace)
        {
            var tableWorkspace = (IFeatureWorkspace)workspace;
            if (!((IWorkspace2)workspace).get_NameExists(esriDatasetType.esriDTTable, TranslationKeyTableName))
            {
                return null; // table bestaat ook niet
            }

            return tableWorkspace.OpenTable(TranslationKeyTableName);
        }

        public static void DeleteField(ITable table, string fieldName)
        {
            int fieldPos = table.Fields.FindField(fieldName);
            IField fieldToDelete = table.Fields.get_Field(fieldPos);

            ISchemaLock tableLock = (ISchemaLock)table;
            try
            {
                // An exclusive schema lock is taken before the field is removed, and the finally
                // block sets it back to shared whether or not the delete succeeds.
                tableLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                table.DeleteField(fieldToDelete);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                tableLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
            }
        }

        public static void DeleteTable(ITable table)
        {
            var fdtTable = (IDataset)table;
            fdtTable.Delete();
        }

        public static void DeleteAllRecords(ITable theTable)
        {
            // A null filter matches every row, so the table is emptied but its schema stays.
            theTable.DeleteSearchedRows(null);
        }

        public static void CopyTable(IWorkspace fromWorkspace, string fromTableName, IWorkspace toWorkspace, string toTableName)
        {
            // Each name is joined to its workspace's PathName with a backslash: workspace path W
            // and name T become W\T.
            fromTableName = fromWorkspace.PathName + "\\" + fromTableName;
            toTableName = toWorkspace.PathName + "\\" + toTableName;

            var geoProcessor = new Geoprocessor();
            // OverwriteOutput lets an existing target table be replaced, and AddOutputsToMap keeps
            // the result out of any map.
            geoProcessor.OverwriteOutput = true;
            geoProcessor.AddOutputsToMap = false;

            var copyTool = new Copy();
            copyTool.in_data = fromTableName;
            copyTool.out_data = toTableName;

            // A null result from Execute counts as failure. Error level 2 asks GetMessages for
            // error-severity messages, which become the exception text.
            if (geoProcessor.Execute(copyTool, null) == null)
            {
                object errorLevel = 2;

                // Throw message
                throw new BaselineException(string.Format(Baseline_Core.ErrorGeoproccesingOperation, "copy table", geoProcessor.GetMessages(ref errorLevel)));
            }
        }

        /// <summary>
        /// Does the same copy as the workspace overload, but the caller supplies both full paths.
        /// </summary>
        public static void CopyTable(string fromTableFullName, string toTableFullName)
        {
            var geoProcessor = new Geoprocessor();
            geoProcessor.OverwriteOutput = true;
            geoProcessor.AddOutputsToMap = false;

            var copyTool = new Copy();
            copyTool.in_data = fromTableFullName;
            copyTool.out_data = toTableFullName;

            if (geoProcessor.Execute(copyTool, null) == null)
            {
                object errorLevel = 2;

                // Throw message
                throw new BaselineException(string.Format(Baseline_Core.ErrorGeoproccesingOperation, "copy table", geoProcessor.GetMessages(ref errorLevel)));
            }
        }

        public static bool ExistsSelect(IWorkspace workspace, string tableName, string queryString)
        {
            bool exist = false;

            // OpenTable returns null for a missing table, which has no rows to select.
            var table = OpenTable(workspace, tableName);
            if (table == null)
            {
                return false;
            }
            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = queryString;
            // A recycling cursor is enough, because only whether NextRow returns any row matters.
            var cursor = table.Search(queryFilter, true);
            exist = cursor.NextRow() != null;
            // The cursor is released as soon as the check is done, rather than waiting for the
            // garbage collector.
            if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
            return exist;
        }

        public static void DeleteRows(ITable table, string queryString)
        {
            // A null query deletes nothing, whereas DeleteAllRecords passes a null filter that
            // removes every row.
            if (queryString == null)
            {
                return;
            }

            IQueryFilter queryFilter = new QueryFilterClass {WhereClause = queryString};
            table.DeleteSearchedRows(queryFilter);
        }
    }
}
