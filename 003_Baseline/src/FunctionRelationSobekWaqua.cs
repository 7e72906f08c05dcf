namespace Baseline
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using ESRI.ArcGIS.Geodatabase;
    using Baseline.Localization;

    public class FunctionRelationSobekWaqua : BaselineFunction
    {
        /// <summary>
        /// Initializes a new instance of the FunctionRelationSobekWaqua class.
        /// </summary>
        public FunctionRelationSobekWaqua()
            : base("Relation Sobek Waqua", 5)
        {
        }

        /// <summary>
        /// Creates a LGN for Sobek in csv format via a union between the section and grid.
        /// </summary>
        /// <param name="uiResult">Object with UIResults.</param>
        public override void Execute(object uiResult)
        {
            // With no UI result there is nothing to process, so the function ends silently before
            // any logging or progress.
            if (uiResult == null)
            {
                return;
            }

            if (this.ProgressUpdate != null)
            {
                this.ProgressUpdate(this.Progress++);
            }

            // Activate log
            baseline.Log.ActivateFunctionLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, GeoDatabaseHelper.LogPath(this.settings.ActiveVariant));
            baseline.Log.Info(EnumLogType.Core, string.Format("Function activated at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));

            // Retrieve UIResults
            var uiresult = uiResult as Dictionary<string, string>;
            string section, grid, lakes, sobekvak;
            uiresult.TryGetValue("section", out section);
            uiresult.TryGetValue("grid", out grid);
            uiresult.TryGetValue("lakes", out lakes);
            uiresult.TryGetValue("sobekvak", out sobekvak);
            // The segment layer must come from the Sobek base geodatabase. The check is a
            // case-insensitive match on the file name inside the path, so a layer from any other
            // location is rejected.
            if (sobekvak != null && !sobekvak.ToLower().Contains(GeoDatabaseHelper.DataProtocol.FileNames.SobekGdbFile))
            {
                throw new BaselineException(string.Format(Baseline_Core.ErrorSobekVakNotInBasisGDB, sobekvak, GeoDatabaseHelper.DataProtocol.FileNames.SobekGdbFile));
            }

            string resultpath;
            uiresult.TryGetValue("resultpath", out resultpath);

            // GP: Union sobekvak and section polygons
            string unionsectionsobekfilestring = @"IN_MEMORY\TempUnion1";
            baseline.Log.Info(EnumLogType.Core, "Start union of sobekvak with sections...");
            var unionsectionsobekfeatureclass = baseline.GeoProcessor.Union(section, sobekvak, unionsectionsobekfilestring);

            if (this.ProgressUpdate != null)
            {
                this.ProgressUpdate(this.Progress++);
            }

            // The KENMERK value from the sections is copied into KENMERKSECTIES. This keeps it
            // under its own name after the later unions with lakes and grid, which can also carry
            // a KENMERK field.
            baseline.GeoProcessor.AddFieldToFeatureClass(unionsectionsobekfilestring, "KENMERKSECTIES", unionsectionsobekfeatureclass.Fields.get_Field(unionsectionsobekfeatureclass.Fields.FindField("KENMERK")));
            // This uses VB-style field syntax. It runs before the lakes union so that only section
            // features carry the value.
            baseline.GeoProcessor.CalculateField(unionsectionsobekfilestring, "KENMERKSECTIES", "[KENMERK]");

            // GP: Union with lakes
            string locationstring = unionsectionsobekfilestring;
            // When there are no lakes, the section/segment union is passed straight to the grid
            // union.
            if (lakes != null)
            {
                locationstring = @"IN_MEMORY\TempUnion2";
                baseline.Log.Info(EnumLogType.Core, "Start union with lakes...");
                baseline.GeoProcessor.Union(lakes, unionsectionsobekfilestring, locationstring);
            }

            if (this.ProgressUpdate != null)
            {
                this.ProgressUpdate(this.Progress++);
            }

            // Calculate areas of grid area
            // (necessary to determine MAXWERKING fraction when MAXWERKING is partly determined by the
            // section SHAPE area instead of grid area)
            try
            {
                // Adding the field fails when the grid already has AREA_TOT from an earlier run.
                // That error is swallowed, and the field is still recalculated below.
                baseline.GeoProcessor.AddFieldToFeatureClass(grid, "AREA_TOT", "DOUBLE");
            }
            catch
            {
                // do nothing
            }

            baseline.Log.Info(EnumLogType.Core, "Start calculating areas...");
            // AREA_TOT takes the area of the whole grid cell before the union splits it.
            // SHAPE_AREA in the output then holds the area of each piece. For example, a 100 m²
            // cell split in two gives rows with AREA_TOT 100 and SHAPE_AREA values such as 40 and
            // 60.
            baseline.GeoProcessor.CalculateField(grid, "AREA_TOT", "[SHAPE_AREA]");

            if (this.ProgressUpdate != null)
            {
                this.ProgressUpdate(this.Progress++);
            }

            // GP : Union with grid
            string outputpath = @"IN_MEMORY\TempUnion3";
            baseline.Log.Info(EnumLogType.Core, "Start union with grid...");

            // The grid goes first, so its attributes such as M_COORD, N_COORD and AREA_TOT sit
            // next to those of the segment, section and lake on every piece.
            var unionfeatureclass = baseline.GeoProcessor.Union(grid, locationstring, outputpath);

            if (this.ProgressUpdate != null)
            {
                this.ProgressUpdate(this.Progress++);
            }

            // Write to CSV
            // List of attributes that will be written to file and to prevent null values in the csv.
            // NOTE1: Make sure the order is equal to the required order of the receiving model!
            // NOTE2: Only fields listed here are exported to CSV!
            List<string> attributenames = new List<string>();
            attributenames.Add("VAK");
            attributenames.Add("SECTIE");
            attributenames.Add("ID9999");
            attributenames.Add("M_COORD");
            attributenames.Add("N_COORD");
            attributenames.Add("AREA_TOT");
            attributenames.Add("SHAPE_AREA");
            attributenames.Add("AANGETAKT");
            attributenames.Add("MAAIVELDHOOGTE");
            attributenames.Add("KENMERKSECTIES");

            baseline.Log.Info(EnumLogType.Core, "Writing " + resultpath + @"\" + GeoDatabaseHelper.DataProtocol.FileNames.SobekResultsCsvFile);
            this.WriteToCSV(unionfeatureclass, resultpath + @"\" + GeoDatabaseHelper.DataProtocol.FileNames.SobekResultsCsvFile, attributenames);

            if (this.ProgressUpdate != null)
            {
                this.ProgressUpdate(this.Progress++);
            }

            baseline.Log.Info(EnumLogType.Core, string.Format("Function successfully finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            baseline.Log.FinishFunctionLogger();
        }

        /// <summary>
        /// Write feature class to csv
        /// </summary>
        /// <param name="inputFeatureClass">input feature class.</param>
        /// <param name="outputFileName">output file name</param>
        /// <param name="attributeNames">list of attribute names.</param>
        private void WriteToCSV(IFeatureClass inputFeatureClass, string outputFileName, List<string> attributeNames)
        {
            IFeatureCursor featurecursor = null;

            try
            {
                StreamWriter sw = null;

                if (string.IsNullOrEmpty(outputFileName))
                {
                    return;
                }

                // This overwrites any existing file. The writer is closed only on the success
                // path, so an exception while writing leaves the file handle open.
                sw = new StreamWriter(outputFileName, false);

                IQueryFilter qf = new QueryFilterClass();

                // GP: Exclude all zero values from csv
                qf.WhereClause = "M_COORD <> 0 AND N_COORD <> 0 AND VAK <> 0 AND SECTIE <> 0";

                featurecursor = inputFeatureClass.Search(qf, false);
                IFeature feature = featurecursor.NextFeature();

                while (feature != null)
                {
                    this.WriteCSVLine(feature, sw, attributeNames);
                    feature = featurecursor.NextFeature();
                }

                sw.Close();
            }
            finally
            {
                if (featurecursor != null && System.Runtime.InteropServices.Marshal.IsComObject(featurecursor))
                {
                    // The COM cursor holds a geodatabase lock until it is released. It is released
                    // even when writing fails.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(featurecursor);
                }
            }
        }

        /// <summary>
        /// Writes line for csv all features
        /// </summary>
        /// <param name="feature">feature to write to line</param>
        /// <param name="streamWriter">Streamwriter for the file</param>
        /// <param name="attributeNames">Valid list attributes that will be written to file</param>
        private void WriteCSVLine(IFeature feature, StreamWriter streamWriter, List<string> attributeNames)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // Iterate over given list
            foreach (string attributename in attributeNames)
            {
                int attributeindex = feature.Fields.FindField(attributename);

                // A listed name found on the feature is written from its value. Only ID9999,
                // SHAPE_AREA, AANGETAKT and MAAIVELDHOOGTE have fallbacks, so any other missing
                // name is dropped and the later columns shift.
                if (attributeindex != -1)
                {
                    // determine type and write attribute to file in correct format
                    string values;
                    switch (feature.Fields.get_Field(attributeindex).Type)
                    {
                        case esriFieldType.esriFieldTypeOID:
                            continue;
                       // Skipping OID and geometry fields adds no column, so a listed name that
                       // resolves to one of these types shifts every later column left by one.
                       case esriFieldType.esriFieldTypeGeometry:
                            continue;

                       case esriFieldType.esriFieldTypeSingle:
                       case esriFieldType.esriFieldTypeDouble:
                            double attributevalue = Convert.ToDouble(feature.get_Value(attributeindex));
                            // N6 gives six decimals plus group separators in the custom culture.
                            // If that culture's decimal or group separator is a comma, one value
                            // spans several CSV columns.
                            values = attributevalue.ToString("N6", baseline.CustomCultureInfo);
                            break;
                        case esriFieldType.esriFieldTypeString:
                            // String values are wrapped in single quotes. They are not escaped, so
                            // a value that contains a comma splits the column.
                            values = string.Format("'{0}'", feature.get_Value(attributeindex));
                            break;
                        default:
                            values = string.Format("{0}", feature.get_Value(attributeindex));
                            break;
                    }

                    stringBuilder.AppendFormat("{0},", values);
                }
                else if (attributename == "ID9999")
                {
                    // hard coded value
                    stringBuilder.Append("-9999,");
                }
                else if (attributename == "SHAPE_AREA")
                {
                    // When the union output has no SHAPE_AREA field, the area is taken from the
                    // geometry itself. It uses the same N6 format and culture as double fields, so
                    // the column stays uniform.
                    double value = (feature.Shape as ESRI.ArcGIS.Geometry.IArea).Area;
                    stringBuilder.Append(value.ToString("N6", baseline.CustomCultureInfo) + ",");
                }
                else if (attributename == "AANGETAKT")
                {
                    // hard coded value  
                    stringBuilder.Append("0" + ",");
                }
                else if (attributename == "MAAIVELDHOOGTE")
                {
                    // hard coded value
                    stringBuilder.AppendFormat(
                        "{0},",
                        string.Format("{0:0.000000}", 0));
                }
            }

            // remove final ','
            stringBuilder.Remove(stringBuilder.Length - 1, 1);

            streamWriter.WriteLine(stringBuilder.ToString());
        }
    }
}
