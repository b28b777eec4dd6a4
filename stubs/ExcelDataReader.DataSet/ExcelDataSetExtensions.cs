// Stand-in for the NuGet package ExcelDataReader.DataSet, which the package registry here does not
// serve. Only what Elravik.Import's Excel reader calls: ExcelDataSetConfiguration.UseColumnDataType
// and IExcelDataReader.AsDataSet(configuration), one DataTable per sheet with every cell's value,
// read through the real ExcelDataReader reader.
using System;
using System.Data;

namespace ExcelDataReader
{
    public class ExcelDataSetConfiguration
    {
        /// <summary>The engine sets false: every column holds the cells' values as objects.</summary>
        public bool UseColumnDataType { get; set; } = true;
    }

    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration configuration)
        {
            var dataSet = new DataSet();
            do
            {
                var table = new DataTable(reader.Name);
                while (reader.Read())
                {
                    while (table.Columns.Count < reader.FieldCount)
                        table.Columns.Add("Column" + table.Columns.Count, typeof(object));
                    var row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[i] = reader.GetValue(i) ?? DBNull.Value;
                    table.Rows.Add(row);
                }
                dataSet.Tables.Add(table);
            } while (reader.NextResult());
            dataSet.AcceptChanges();
            return dataSet;
        }
    }
}

