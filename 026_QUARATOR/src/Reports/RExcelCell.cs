/*
 * Fills one Excel template cell per data row by replacing placeholder strings in the cell's
 * original text with row values. FieldNameList and ServiseFields are parallel lists: the field at
 * index i fills the placeholder at index i, so ServiseFields must hold at least as many entries.
 * Values go either to the worksheet cell at Column and the given row, or into an object array at a
 * given position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.DataExport;
using QUARATOR.Protocol.Core;
using _Excel = Microsoft.Office.Interop.Excel; 


namespace QUARATOR.Reports
{
    public class RExcelCell
    {
        public List<string> FieldNameList = new List<string>();
        public List<string> ServiseFields = new List<string>();
        public int Column = 0;
        public string OldText;
        public string Value;

        public bool HasFormula
        {
            get; private set;
        }

        public RExcelCell(int col, string oldValue, bool hasFormula)
        {
            Column = col;
            OldText = oldValue;
            this.HasFormula = hasFormula;
        }
        public void SetValue(CYDALIXDataRowWrapper collectionRow, _Worksheet sheet, int rowNumber)
        {
            if (HasFormula)
                return;
            int i = 0;
            object result = null;
            // Worked example: OldText "Sum #A#" with placeholder #A# and row value 12.5 gives the
            // string "Sum 12.5". OldText exactly "#A#" gives no replacement, and the raw 12.5 is
            // written with its type kept.
            Value = OldText;
            foreach (string s in FieldNameList)
            {
                object value = string.Empty;
                try
                {
                    value = collectionRow[s];
                }
                catch
                {

                    // A missing field only logs a warning; value stays an empty string, so the
                    // placeholder becomes empty text.
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.TypeWarning,
                       $"Вывод отчета->в колонке {this.Column} Не найденно поле {s}");
        
                }
                // The comparison uses the text after earlier replacements, so a typed value is
                // kept only when the remaining text equals this placeholder exactly.
                if (Value!= ServiseFields[i]) 
                       Value = Value.Replace(ServiseFields[i], value.ToString());
                else result = value;
                i++;
            }
            var address = ExcelWorking.LetterAddres(Column) + rowNumber;
            var rg = sheet.get_Range(address, address);
         
            if (result == null) 
                rg.Value2 = Value;
            else rg.Value2 = result;
           
        }


        public void SetValue(CYDALIXDataRowWrapper collectionRow, object[,] outer, long row, int column)
        {
            // Formula cells are not allowed on the array path; callers must leave them out or this
            // throws.
            if (HasFormula)
                throw new Exception();
            int i = 0;
            object result = null;
            Value = OldText;
            foreach (string s in FieldNameList)
            {
                object value = string.Empty;
                try
                {
                    value = collectionRow[s];
                }
                catch 
                {
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.TypeWarning,
                        $"Вывод отчета->в колонке {Column} Не найденно поле {s}");
    
                }
                if (Value != ServiseFields[i])
                    Value = Value.Replace(ServiseFields[i], value.ToString());
                else result = value;
                i++;
            }
            try
            {
  
                if (result == null)
                    outer[row, column] = Value;
                else outer[row, column] = result;
               
            }
            catch(Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Unlike SetValue, HasFormula is not checked, and every value is inserted as text, so the
        /// cell always receives a string.
        /// </summary>
        public void SetValueF(CYDALIXDataRowWrapper collectionRow, _Worksheet sheet, int rowNumber)
        {
            int i = 0;
            Value = OldText;
            foreach (string s in FieldNameList)
            {
                var value = "";
                try
                {
                    value = collectionRow[s].ToString();
                }
                catch
                {

                      
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.TypeWarning,
                     $"Вывод отчета->в колонке {this.Column} Не найденно поле {s}");
            
                }
                Value = Value.Replace(ServiseFields[i], value);
                i++;
            }

            var address = ExcelWorking.LetterAddres(Column) + rowNumber.ToString();
            var rg = sheet.get_Range(address, address);
            rg.Value2 = Value;
           
        }

    }
}
