using System.Data;
using System.Globalization;

namespace DalteRia;
public static class DataUtility
{
    /// <summary>
    /// Returns a copy of the engine's table in which each text column whose non-empty values all
    /// read as numbers (invariant culture) is typed decimal; other columns, rows and order are kept.
    /// </summary>
    public static DataTable FixDataTableColumnFormat(DataTable table)
    {
        DataTable result = table.Clone();
        var numericColumns = table.Columns.Cast<DataColumn>()
            .Where(column => column.DataType == typeof(string) && IsNumericColumn(table, column))
            .Select(column => column.Ordinal).ToList();
        foreach (int ordinal in numericColumns)
            result.Columns[ordinal].DataType = typeof(decimal);

        foreach (DataRow row in table.Rows)
            result.Rows.Add(row.ItemArray.Select((value, ordinal) => numericColumns.Contains(ordinal) ? ToDecimal(value) : value).ToArray());
        return result;
    }

    private static bool IsNumericColumn(DataTable table, DataColumn column)
    {
        var values = table.Rows.Cast<DataRow>().Select(row => row[column] as string).Where(value => !string.IsNullOrWhiteSpace(value)).ToList();
        return values.Count > 0 && values.All(value => decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
    }

    private static object ToDecimal(object? value)
    {
        return value is string text && !string.IsNullOrWhiteSpace(text) ? decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) : DBNull.Value;
    }
}
