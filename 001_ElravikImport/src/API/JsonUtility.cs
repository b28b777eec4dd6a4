/*
 * Turns a JSON array of objects into a DataTable of string columns, with one row per element.
 * FlattenJsonToDataTable parses the text. For each element it first calls AddColumnsFromJObject to
 * grow the schema, then AddValuesFromJObject to fill a new row. Both helpers must therefore walk
 * properties with the same prefix rules, or they will disagree on column names. Nested objects
 * become prefixed columns and arrays are dropped. An element that lacks a property leaves that
 * cell DBNull.
 */
using System;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elravik.Import.API
{
    class JsonUtility
    {
        public static DataTable FlattenJsonToDataTable(string jsonResponse)
        {
            DataTable dataTable = new DataTable();

            if (string.IsNullOrEmpty(jsonResponse))
            {
                return dataTable;
            }

            // The text must be a top-level array, or Parse throws. Each element must also be an
            // object, or the cast below throws.
            JArray jsonArray = JArray.Parse(jsonResponse);

            // Add columns to table from first JObject
            if (jsonArray.Count > 0)
            {
                // The first element gives the column order; the loop below adds the columns of
                // properties that appear only in later elements.
                JObject firstObject = (JObject)jsonArray[0];
                AddColumnsFromJObject(dataTable, firstObject, "");
            }

            foreach (JToken jsonToken in jsonArray)
            {
                JObject jsonObject = (JObject)jsonToken;
                AddColumnsFromJObject(dataTable, jsonObject, "");
                DataRow dataRow = dataTable.NewRow();
                AddValuesFromJObject(dataRow, jsonObject, "");
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        private static void AddColumnsFromJObject(DataTable dt, JObject jObject, string prefix)
        {
            foreach (JProperty property in jObject.Properties())
            {
                // A nested object adds its name plus an underscore to the prefix, so {"a":{"b":1}}
                // yields the column a_b. Arrays fall through both branches and get no column.
                if (property.Value.Type == JTokenType.Object)
                {
                    // Recursive call for JObjects
                    AddColumnsFromJObject(dt, (JObject)property.Value, prefix + property.Name + "_");
                }
                else if (property.Value.Type != JTokenType.Array)
                {
                    // Add column/property as string if not exists
                    if (!dt.Columns.Contains(prefix + property.Name))
                    {
                        dt.Columns.Add(prefix + property.Name, typeof(string));
                    }
                }
            }
        }

        private static void AddValuesFromJObject(DataRow dr, JObject jObject, string prefix)
        {
            foreach (JProperty property in jObject.Properties())
            {
                if (property.Value.Type == JTokenType.Object)
                {
                    // Recursive call for JObjects
                    AddValuesFromJObject(dr, (JObject)property.Value, prefix + property.Name + "_");
                }
                else if (property.Value.Type != JTokenType.Array)
                {
                    // Float values go through decimal, so the cell holds plain decimal digits
                    // formatted with the current culture.
                    if (property.Value.Type == JTokenType.Float)
                    {
                        dr[prefix + property.Name] = Convert.ToDecimal(property.Value).ToString();
                    }
                    else
                    {
                        dr[prefix + property.Name] = property.Value.ToString();
                    }
                }
            }
        }
    }
}
