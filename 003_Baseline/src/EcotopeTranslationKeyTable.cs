/*
 * Loads a two-column comma-separated text file into a geodatabase table that maps ecotope codes to
 * roughness codes. It then writes the matching roughness code onto each feature of a feature
 * class. Open must run first to get the table, and it copies the table from the template
 * geodatabase when the workspace lacks it. Populate reads the file's heading to learn both field
 * names and their indices, which Join and the private lookup reuse, so Populate must run on the
 * same instance before Join. Every cursor used is a COM object and is released in a finally block
 * or before returning.
 */
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;
using System;
using Baseline.Localization;

namespace Baseline
{
    // A translation key table is a simple csv text file that has the format:
    // Ecotoopcode, Ruwheidscode
    // 1,1
    // 2,1
    // 3,2
    // The first line is the heading which describes the column names.
    // All lines that start with a "#" or are empty are ignored.
	public class EcotopeTranslationKeyTable
	{
        #region Public methods
		/// <summary>
		/// Leaves the instance unopened; until Open and Populate run, both field names are empty
		/// and both indices are 0.
		/// </summary>
		public EcotopeTranslationKeyTable()
		{			
			table = null;
			ecotoopCodeFieldName = "";
			ruwheidsCodeFieldName = "";
			ecotoopCodeFieldIndex = 0;
			ruwheidsCodeFieldIndex = 0;
		}

		public string RuwheidsCodeFieldName
		{
			get { return ruwheidsCodeFieldName; }
		}

		public string EcotoopCodeFieldName
		{
			get { return ecotoopCodeFieldName; }
		}

		public void Open(IWorkspace workspace)
		{
            table = TableHelper.OpenEcotopeTranslationKeyTable(workspace);
            if (table == null)
            {
                // Table does not yet exist, copy it first
                TableHelper.CopyTable(GeoDatabaseHelper.OpenBaselineGDB(BaselineSystem.GetInstance().Settings.TemplateVariantPath), "vertaalsleutel", workspace, "vertaalsleutel");
                // Reopens the table after the copy; if it is still null, the copy gave no usable
                // table, and the exception names the table, the geodatabase file and the workspace
                // path.
                table = TableHelper.OpenEcotopeTranslationKeyTable(workspace);
                if (table == null)
                {
                    throw new BaselineException(String.Format(Baseline_Core.ErrorTableNotFound, "vertaalsleutel", GeoDatabaseHelper.DataProtocol.FileNames.BaselineGDB, workspace.PathName));
                }
            }
        }

	    public void DeleteAllRecords()
	    {
            TableHelper.DeleteAllRecords(table);
	    }

        public void Populate(string translationKeyFile)
        {
            // Both checks run before any cursor is created, so a missing file or an unopened table
            // leaves the table untouched.
            if (!File.Exists(translationKeyFile))
            {
                throw new BaselineException(String.Format(Baseline_Core.ErrorTranslationFileNotExist, translationKeyFile));
            }

            if (table == null)
            {
                throw new BaselineException(Baseline_Core.ErrorTableNotOpened);
            }

            String tableName = (table as IDataset).Name;

            // A buffered insert cursor: rows are handed over as they are read and are written out
            // by the Flush after the loop.
            ICursor cursor = table.Insert(true);
            if (cursor == null)
            {
                throw new BaselineException(String.Format(Baseline_Core.ErrorInsertCursor, tableName));
            }

            try
            {
                using (StreamReader reader = new StreamReader(translationKeyFile))
                {
                    string line;
                    int lineNumber = 0;

                    while ((line = reader.ReadLine()) != null)
                    {
                        // Ignore lines starting with "#" and lines that are empty.
                        if (!line.StartsWith("#") && (line.Trim().Length != 0))
                        {
                            lineNumber++;
                            // Every counted line must hold exactly one comma: "1,2,3" gives three
                            // items and is rejected, while "1," gives two items with an empty
                            // second value.
                            String[] items = line.Split(new Char[] { ',' });
                            if (items.Length != 2)
                            {
                                throw new BaselineException(String.Format(Baseline_Core.ErrorNoPairOfValues, lineNumber, translationKeyFile));
                            }

                            // The first counted line is the heading. Its two names, with only
                            // spaces trimmed, must name existing table fields or the load stops.
                            // Their indices are kept for the data rows and for the lookup.
                            if (lineNumber == 1)
                            {
                                // heading
                                ecotoopCodeFieldName = items[0].Trim(new char[] { ' ' });
                                ruwheidsCodeFieldName = items[1].Trim(new char[]{' '});
                                ecotoopCodeFieldIndex = table.FindField(ecotoopCodeFieldName);
                                if (ecotoopCodeFieldIndex == -1)
                                {
                                    throw new BaselineException(String.Format(Baseline_Core.ErrorFieldNotFound, ecotoopCodeFieldName, tableName));
                                }

                                ruwheidsCodeFieldIndex = table.FindField(ruwheidsCodeFieldName);
                                if (ruwheidsCodeFieldIndex == -1)
                                {
                                    throw new BaselineException(String.Format(Baseline_Core.ErrorFieldNotFound, ruwheidsCodeFieldName, tableName));
                                }
                            }
                            else
                            {
                                IRowBuffer buffer = table.CreateRowBuffer();
                                // Data values are stored as the raw split text, without trimming.
                                buffer.set_Value(ecotoopCodeFieldIndex, items[0]);
                                buffer.set_Value(ruwheidsCodeFieldIndex, items[1]);

                                cursor.InsertRow(buffer);
                            }
                        }
                    }

                    // Writes any rows still held in the buffer; it is reached only if every line
                    // was accepted.
                    cursor.Flush();
                }
            }
            finally
            {
                // Runs even when a line is rejected, so the COM cursor is released in every case.
                if (cursor != null)
                    if (Marshal.IsComObject(cursor)) Marshal.FinalReleaseComObject(cursor);
            }
        }

        public void Join(IFeatureClass featureClass)
        {
            // Adds an integer field, named after the heading's second column, to the feature class
            // before any value is written.
            FeatureClassHelper.AddField(featureClass, RuwheidsCodeFieldName, esriFieldType.esriFieldTypeInteger, true);

            // An update cursor over every feature, since no filter is given; it is not recycling.
            IFeatureCursor cursor = featureClass.Update(null, false);
            try
            {
                IFeature feature = cursor.NextFeature();
                while (feature != null)
                {
                    // The ecotope field must hold strings; a null value is looked up as an empty code.
                    string ecotoopCode = Convert.ToString(feature.get_Value(featureClass.FindField(EcotoopCodeFieldName)));
                    // A feature whose code has no row in the table gets -1 here, is not updated
                    // and keeps its current value.
                    int ruwheidsCode = GetRuwheidsCode(ecotoopCode);

                    if(ruwheidsCode != -1)
                    {
                        feature.set_Value(featureClass.FindField(RuwheidsCodeFieldName), ruwheidsCode);
                        cursor.UpdateFeature(feature);
                    }                    

                    feature = cursor.NextFeature();
                }
            }
            finally
            {
                if (cursor != null)
                    if (Marshal.IsComObject(cursor)) Marshal.FinalReleaseComObject(cursor);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Finds the first table row whose ecotope field equals the code. It quotes the value and
        /// doubles embedded single quotes, so the code O'1 gives the clause &lt;field&gt; = 'O''1'.
        /// It returns -1 when no cursor comes back or no row matches.
        /// </summary>
        private int GetRuwheidsCode(string ecotoopCode)
        {
            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = String.Format("{0} = '{1}'", ecotoopCodeFieldName, (ecotoopCode ?? String.Empty).Replace("'", "''"));
            ICursor cursor = table.Search(queryFilter, true);
            if (cursor == null)
                return -1;
            IRow row = cursor.NextRow();
            if (row == null)
            {
                if (Marshal.IsComObject(cursor)) Marshal.FinalReleaseComObject(cursor);
                return -1;
            }
            if (Marshal.IsComObject(cursor)) Marshal.FinalReleaseComObject(cursor);

            // The row is read after its cursor is released; the unboxing cast needs the stored
            // value to be a boxed Int32 and throws otherwise.
            return (int)row.get_Value(ruwheidsCodeFieldIndex);
        }
        #endregion


        #region Private member variables

        /// <summary>
        /// Set by Open and null until then, which Populate checks.
        /// </summary>
        ITable table;

        String ecotoopCodeFieldName;
        String ruwheidsCodeFieldName;

        /// <summary>
        /// Field positions in the translation table, set from the heading by Populate and used both
        /// for inserts and for reading the roughness code.
        /// </summary>
        int ecotoopCodeFieldIndex;
        int ruwheidsCodeFieldIndex;
        #endregion
    }
}
