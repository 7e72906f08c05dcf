// Stand-in for the GenericParsing library: GenericParserAdapter, the delimited-text reader that
// the EsriGenerate classes (003, 004) use to load an attribute file into a DataSet.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using GenericParsing.FieldTypes;

namespace GenericParsing.FieldTypes
{
    /// <summary>How the fields of a line are found.</summary>
    public enum FieldType
    {
        Delimited,
        FixedWidth
    }
}

namespace GenericParsing
{
    /// <summary>Reads a delimited text file into a DataSet holding one table of text columns.</summary>
    public class GenericParserAdapter : IDisposable
    {
        private readonly string _path;

        public GenericParserAdapter(string path)
        {
            _path = path;
        }

        public char? ColumnDelimiter { get; set; } = ',';
        public bool FirstRowHasHeader { get; set; }
        public int SkipStartingDataRows { get; set; }
        /// <summary>
        /// This stub never reads MaxBufferSize, while the library uses it to size its read buffer.
        /// </summary>
        public int MaxBufferSize { get; set; } = 4096;
        /// <summary>Rows to read at most; 0 reads all.</summary>
        public int MaxRows { get; set; }
        public List<char> TextQualifiers { get; set; } = new List<char> { '"' };
        /// <summary>
        /// GetDataSet splits every line at ColumnDelimiter whatever this holds, so FixedWidth reads
        /// as Delimited here, unlike the library, which then cuts fields by column widths.
        /// </summary>
        public FieldType TextFieldType { get; set; } = FieldType.Delimited;

        public DataSet GetDataSet()
        {
            var table = new DataTable();
            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            bool header = FirstRowHasHeader;
            int skip = SkipStartingDataRows;
            int rows = 0;
            using (var reader = new StreamReader(_path))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    var fields = Split(line);
                    if (header)
                    {
                        foreach (var name in fields)
                            table.Columns.Add(name);
                        header = false;
                        continue;
                    }
                    if (skip > 0)
                    {
                        skip--;
                        continue;
                    }
                    while (table.Columns.Count < fields.Count)
                        table.Columns.Add("Column" + (table.Columns.Count + 1));
                    var row = table.NewRow();
                    for (int i = 0; i < fields.Count; i++)
                        row[i] = fields[i];
                    table.Rows.Add(row);
                    if (MaxRows > 0 && ++rows >= MaxRows)
                        break;
                }
            }
            return dataSet;
        }

        private List<string> Split(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            char? quote = null;
            char delimiter = ColumnDelimiter ?? ',';
            foreach (char c in line)
            {
                if (quote != null)
                {
                    if (c == quote) quote = null; else field.Append(c);
                }
                else if (field.ToString().Trim().Length == 0 && TextQualifiers != null && TextQualifiers.Contains(c))
                {
                    field.Clear();
                    quote = c;
                }
                else if (c == delimiter)
                {
                    fields.Add(field.ToString().Trim());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            fields.Add(field.ToString().Trim());
            return fields;
        }

        public void Dispose()
        {
        }
    }
}
