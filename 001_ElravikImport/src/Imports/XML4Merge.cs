/*
 * Folds the level-tagged rows built by XML4 into flat rows, expecting them in document order so
 * each parent precedes its children. The passes run in a fixed order: level 4 into level 3, then
 * levels 3 and 4 into level 2, then level 1 into everything below it. A row to drop has its Level
 * negated, and DeleteUnusedRows removes the negated rows after each pass, because the next pass
 * indexes rows by position and reads their Level. Whether children are merged up into their
 * parent, or the parent's values are pushed down into the children, depends on whether the child
 * block carries an Amount.
 */
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace Elravik.Import.Imports
{
    class XML4Merge
    {
        public static void MergeLevels(System.Data.DataTable dt)
        {
            MergeLevelsFourAndThree(dt);

            DeleteUnusedRows(dt);

            MergeLevelsFourThreeAndTwo(dt);

            DeleteUnusedRows(dt);

            MergeWithFirstLevel(dt);

            DeleteUnusedRows(dt);
        }
        /// <summary>
        /// Walks backwards so a deletion never shifts rows not yet visited. AcceptChanges commits
        /// the deletions, so the next pass sees only the remaining rows at compact positions.
        /// </summary>
        private static void DeleteUnusedRows(System.Data.DataTable dt)
        {
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = dt.Rows[i];
                int level = System.Convert.ToInt32(dr["Level"]);
                if (level < 0)
                {
                    dr.Delete();
                }
            }
            dt.AcceptChanges();
        }
        /// <summary>
        /// Scans forward. Each level-1 row is marked for deletion and its non-empty values are
        /// captured by column ordinal. Those values are then prepended with '|' to the rows after
        /// it, up to the next level-1 row or the end. Account 100 on the level-1 row turns a
        /// child's Account 200 into 100|200 and fills an empty one with 100. Rows before the first
        /// level-1 row are untouched.
        /// </summary>
        private static void MergeWithFirstLevel(System.Data.DataTable dt)
        {
            Dictionary<int, string> firstLevelData = new Dictionary<int, string>();
            int rowIndex = 0;
            int firstLevelStart = 0;
            bool isInFirstLevel = false;

            foreach (DataRow dr in dt.Rows)
            {
                int level = System.Convert.ToInt32(dr["Level"]);
                bool isDataLeft = false;
                if (rowIndex == dt.Rows.Count - 1)
                {
                    isDataLeft = true;
                }

                // On the last row the end bound is rowIndex + 1, so the last row is included. If
                // the last row is itself level 1, AddLevelData stops at it, and the block it then
                // opens is never applied, so it is deleted without passing its values on.
                if ((level == 1 & isInFirstLevel) || (isDataLeft & isInFirstLevel))
                {
                    if (isDataLeft)
                    {
                        AddLevelData(dt, firstLevelStart, rowIndex + 1, firstLevelData);
                    }
                    else
                    {
                        AddLevelData(dt, firstLevelStart, rowIndex, firstLevelData);
                    }
                    isInFirstLevel = false;
                }

                if (level == 1 && isInFirstLevel == false)
                {
                    dr["Level"] = System.Convert.ToInt32(dr["Level"]) * -1;//This Level access is used for delete
                    firstLevelData = CaptureData(dt, dr);
                    firstLevelStart = rowIndex;
                    isInFirstLevel = true;
                }
                rowIndex++;
            }
        }
        /// <summary>
        /// Scans bottom-up, treating a run of level-4 rows as the children of the level-3 row
        /// directly above them. noOfLevelFourElementStart is the lowest row of the run.
        /// isAmountInLevelFour follows the Amount of the topmost level-4 row, since each level-4
        /// row overwrites it. A level-1 or level-2 row above the run ends it and leaves those rows
        /// as they are. Without an Amount column, children are always merged up.
        /// </summary>
        private static void MergeLevelsFourAndThree(System.Data.DataTable dt)
        {
            bool chkAmount = false;
            if (dt.Columns.Contains("Amount"))
            {
                chkAmount = true;
            }

            bool isAmountInLevelFour = false;
            int noOfLevelFourElementStart = -1;
            bool isInLevelFour = false;

            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = dt.Rows[i];
                int level = System.Convert.ToInt32(dr["Level"]);
                if (level == 4 & chkAmount)
                {
                    string amount = dr["Amount"].ToString().Trim();
                    if (amount == "")
                    {
                        isAmountInLevelFour = false;
                    }
                    else
                    {
                        isAmountInLevelFour = true;
                    }
                    if (noOfLevelFourElementStart == -1)
                    {
                        noOfLevelFourElementStart = i;
                    }
                    isInLevelFour = true;
                }
                else if (level == 4 && chkAmount == false)
                {
                    isAmountInLevelFour = false;
                    if (noOfLevelFourElementStart == -1)
                        noOfLevelFourElementStart = i;
                    isInLevelFour = true;
                }

                // The children carry amounts, so they keep their rows. The level-3 row is deleted
                // after its non-empty values, except Level and Amount, are prepended to each
                // child. For a parent Ref R1 and children with Amount 10 and 5, both children get
                // Ref R1, or R1|theirs if they had one.
                if (level == 3 & isAmountInLevelFour & isInLevelFour)
                {
                    DataRow drTo = dt.Rows[i];
                    drTo["Level"] = System.Convert.ToInt32(drTo["Level"]) * -1;//This Level access is used for delete                    
                    for (int x = noOfLevelFourElementStart; x > i; x--)
                    {
                        DataRow drFrom = dt.Rows[x];
                        foreach (DataColumn col in dt.Columns)
                        {
                            string valueFrom = drTo[col.ColumnName].ToString();
                            if (valueFrom != "" && col.ColumnName != "Level" && col.ColumnName != "Amount")
                            {
                                if (drFrom[col.ColumnName].ToString() != "")
                                {
                                    drFrom[col.ColumnName] = valueFrom + "|" + drFrom[col.ColumnName].ToString();
                                }
                                else
                                {
                                    drFrom[col.ColumnName] = valueFrom;
                                }
                            }
                        }
                    }

                    isAmountInLevelFour = false;
                    noOfLevelFourElementStart = -1;
                    isInLevelFour = false;
                }
                else if (level == 3 && isAmountInLevelFour == false && isInLevelFour)
                {
                    DataRow drTo = dt.Rows[i];
                    foreach (DataColumn col in dt.Columns)
                    {
                        string collectValue = "";
                        for (int x = noOfLevelFourElementStart; x > i; x--)
                        {
                            DataRow dr2 = dt.Rows[x];
                            if (System.Convert.ToInt32(dr2["Level"]) > 1)
                            {
                                // The > 1 check negates each child only once, since this step
                                // repeats for every column.
                                dr2["Level"] = System.Convert.ToInt32(dr2["Level"]) * -1;//This Level access is used for delete
                            }
                            if (col.ColumnName != "Level" && col.ColumnName != "Amount")
                            {
                                string value = dr2[col.ColumnName].ToString().Trim();
                                // Joins the non-empty values of all child rows, bottom row first.
                                // An empty value is skipped.
                                if (value != "" && collectValue != "")
                                {
                                    collectValue = collectValue + "|" + value;
                                }
                                else if (value != "")
                                {
                                    collectValue = value;
                                }
                            }
                        }
                        if (collectValue != "")
                        {
                            if (drTo[col.ColumnName].ToString() != "" && col.ColumnName != "Level" && col.ColumnName != "Amount")
                            {
                                drTo[col.ColumnName] = drTo[col.ColumnName].ToString() + "|" + collectValue;
                            }
                            else
                            {
                                drTo[col.ColumnName] = collectValue;
                            }
                        }

                    }

                    isAmountInLevelFour = false;
                    noOfLevelFourElementStart = -1;
                    isInLevelFour = false;
                }
                else if (level < 3 && level > 0 & isInLevelFour)
                {
                    isAmountInLevelFour = false;
                    noOfLevelFourElementStart = -1;
                    isInLevelFour = false;
                }
            }
        }
        /// <summary>
        /// Same logic one level up. Any run of level-3 and level-4 rows, which are the ones left
        /// after the previous pass, counts as the children of the level-2 row above it. A level-1
        /// row above the run ends it without merging.
        /// </summary>
        private static void MergeLevelsFourThreeAndTwo(System.Data.DataTable dt)
        {
            bool chkAmount = false;
            if (dt.Columns.Contains("Amount"))
            {
                chkAmount = true;
            }

            bool isAmountInLevelsHigher = false;
            int noOfLevelsHigherElementStart = -1;
            bool isInLevelsHigher = false;

            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = dt.Rows[i];
                int level = System.Convert.ToInt32(dr["Level"]);
                if ((level == 4 || level == 3) & chkAmount)
                {
                    string amount = dr["Amount"].ToString().Trim();
                    if (amount == "")
                    {
                        isAmountInLevelsHigher = false;
                    }
                    else
                    {
                        isAmountInLevelsHigher = true;
                    }
                    if (noOfLevelsHigherElementStart == -1)
                    {
                        noOfLevelsHigherElementStart = i;
                    }
                    isInLevelsHigher = true;
                }
                else if (level == 4 || level == 3 )
                {
                    if (chkAmount == false)
                    {
                        isAmountInLevelsHigher = false;
                        if (noOfLevelsHigherElementStart == -1)
                            noOfLevelsHigherElementStart = i;
                        isInLevelsHigher = true;
                    }
                }

                if (level == 2 & isAmountInLevelsHigher & isInLevelsHigher)
                {
                    DataRow drTo = dt.Rows[i];
                    drTo["Level"] = System.Convert.ToInt32(drTo["Level"]) * -1;//This Level access is used for delete                    
                    for (int x = noOfLevelsHigherElementStart; x > i; x--)
                    {
                        DataRow drFrom = dt.Rows[x];
                        foreach (DataColumn col in dt.Columns)
                        {
                            string valueFrom = drTo[col.ColumnName].ToString();
                            if (valueFrom != "" && col.ColumnName != "Level" && col.ColumnName != "Amount")
                            {
                                if (drFrom[col.ColumnName].ToString() != "")
                                {
                                    drFrom[col.ColumnName] = valueFrom + "|" + drFrom[col.ColumnName].ToString();
                                }
                                else
                                {
                                    drFrom[col.ColumnName] = valueFrom;
                                }
                            }
                        }
                    }

                    isAmountInLevelsHigher = false;
                    noOfLevelsHigherElementStart = -1;
                    isInLevelsHigher = false;
                }
                else if (level == 2 && isAmountInLevelsHigher == false && isInLevelsHigher)
                {
                    DataRow drTo = dt.Rows[i];
                    foreach (DataColumn col in dt.Columns)
                    {
                        string collectValue = "";
                        for (int x = noOfLevelsHigherElementStart; x > i; x--)
                        {
                            DataRow dr2 = dt.Rows[x];
                            if (System.Convert.ToInt32(dr2["Level"]) > 1)
                            {
                                dr2["Level"] = System.Convert.ToInt32(dr2["Level"]) * -1;//This Level access is used for delete
                            }
                            if (col.ColumnName != "Level" && col.ColumnName != "Amount")
                            {
                                string value = dr2[col.ColumnName].ToString().Trim();
                                if (value != "" && collectValue != "")
                                {
                                    collectValue = collectValue + "|" + value;
                                }
                                else if (value != "")
                                {
                                    collectValue = value;
                                }
                            }
                        }
                        if (collectValue != "")
                        {
                            if (drTo[col.ColumnName].ToString() != "" && col.ColumnName != "Level" && col.ColumnName != "Amount")
                            {
                                drTo[col.ColumnName] = drTo[col.ColumnName].ToString() + "|" + collectValue;
                            }
                            else
                            {
                                drTo[col.ColumnName] = collectValue;
                            }
                        }

                    }

                    isAmountInLevelsHigher = false;
                    noOfLevelsHigherElementStart = -1;
                    isInLevelsHigher = false;
                }
                else if (level < 2 && level > 0 & isInLevelsHigher)
                {
                    isAmountInLevelsHigher = false;
                    noOfLevelsHigherElementStart = -1;
                    isInLevelsHigher = false;
                }
            }
        }
        /// <summary>
        /// Keyed by ordinal so AddLevelData can write by column index. Empty values are left out,
        /// so they never add a stray '|' in a child.
        /// </summary>
        private static Dictionary<int, string> CaptureData(System.Data.DataTable dt, DataRow dr)
        {
            Dictionary<int, string> levelData = new Dictionary<int, string>();
            foreach (DataColumn col in dt.Columns)
            {
                int columnIndex = col.Ordinal;
                string value = dr[col.ColumnName].ToString();
                if (value != "" && col.ColumnName != "Level")//Level is not to count down in the later Add
                {
                    levelData[columnIndex] = value;
                }
            }
            return levelData;
        }
        /// <summary>
        /// Touches only the rows strictly between startIndex and endIndex, which skips the level-1
        /// row at startIndex, and stops early at any level-1 row.
        /// </summary>
        private static void AddLevelData(System.Data.DataTable dt, int startIndex, int endIndex, Dictionary<int, string> levelData)
        {
            for (int x = startIndex + 1; x < endIndex; x++)
            {
                DataRow drTo = dt.Rows[x];

                int level = System.Convert.ToInt32(drTo["Level"]);
                if (level == 1)
                {
                    break;
                }

                foreach (KeyValuePair<int, string> lv in levelData)
                {
                    if (drTo[lv.Key].ToString() != "")
                    {
                        drTo[lv.Key] = lv.Value + "|" + drTo[lv.Key].ToString();
                    }
                    else
                    {
                        drTo[lv.Key] = lv.Value;
                    }
                }
            }
        }
    }
}
