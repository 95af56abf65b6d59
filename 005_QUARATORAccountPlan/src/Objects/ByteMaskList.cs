/*
 * Builds and serializes a flag string made of per-position choices. CreateList runs the named
 * stored procedure and groups its rows, by a one-based position column, into ByteMaskItem entries
 * with their allowed values. It then preselects each position's choice from the matching character
 * of the given flag string. GetFromList turns the selections back into one character per item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.AccountPlan.Objects
{
    public class ByteMaskItemValue
    {
        public string Id
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
    }

    public class ByteMask : BindingList<ByteMaskItem>
    {

    }

    class ByteMaskConverter
    {
        public ByteMask CreateList(string getProc, string flag)
        {
            ByteMask result = new ByteMask();
            DataTable dt = null;
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                IRDataReader dataReader = saveProvider.GetDataReader(getProc, new RSavedParamCollection());
                // The whole result set is fetched into a table while the provider is open; rows
                // are processed after it is disposed.
                dt = dataReader.FetchInDataTable(int.MaxValue);
            }

            foreach (DataRow row in dt.Rows)
            {
                ByteMaskItemValue value = new ByteMaskItemValue()
                {
                    Description = (string)row["t80csds"],
                    Id = (string)row["t80cstk"]
                };
                // Positions are one-based in the data. Filler items are appended until the index
                // exists, so if a row for position 3 comes first, three items are created and the
                // first two stay unnamed until their rows appear.
                int index = (int)(Int64)row["t80cnmk"] - 1;
                while (result.Count <= index)
                {
                    ByteMaskItem item = new ByteMaskItem();
                    item.Choices = new System.Collections.Generic.List<ByteMaskItemValue>();
                    result.Add(item);
                }
                result[index].Name = (string)row["nameFlag"];
                result[index].Choices.Add(value);
            }

            if (flag != null)
            {
                // Flag characters beyond the item count are ignored, as are items beyond the flag
                // length. A character that matches no choice leaves Selected unset.
                for (int i = 0; i < flag.Length && i < result.Count; i++)
                {
                    string op = flag[i].ToString();
                    foreach (ByteMaskItemValue val in result[i].Choices)
                    {
                        if (val.Id == op)
                        {
                            result[i].Selected = val;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each item contributes the first character of its selected Id, or X when nothing usable
        /// is selected. For example, items selected as A, none and B give AXB.
        /// </summary>
        public string GetFromList(ByteMask bm)
        {
            string result = "";
            foreach (ByteMaskItem item in bm)
            {
                if (item.Selected != null && item.Selected.Id != null && item.Selected.Id.Length > 0)
                {
                    result += item.Selected.Id.ToCharArray()[0];
                }
                else
                {
                    result += "X";
                }
            }
            return result;
        }
    }
}
