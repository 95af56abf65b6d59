/*
 * Builds one template row of a worksheet and fills it with data during construction. Each cell
 * text is searched for markers in braces. A plain {Name} marks a field that is filled from the
 * first record. A marker with an angle-bracket condition, such as {Sum<Kind == 'A'>}, makes the
 * row a collection row: the row is copied once for each record that passes the condition, the
 * values are written in blocks, and the template row is deleted. Conditions are turned into
 * JavaScript by putting record values in place of column names, and are evaluated with Evaluator.
 * RowNumber tells the caller where processing ended, and RParseExpection carries parse and
 * evaluation errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;
using MB.JsEvaluator;
using QUARATOR.Collection;
using QuaratorDataExort = QUARATOR.DataExport;

namespace QUARATOR.Reports
{
    public class RExcelRow
    {
        /// <summary>
        /// JavaScript helper put before every condition, so a condition can call IsLike(Field,
        /// 'pattern') or IsLike(Field, 'pattern', flags); flags default to 'ig', and the result is
        /// whether the pattern is found in the string.
        /// </summary>
        private const string _functions = @"function IsLike(str,reg,i)
                { 
                  
                   if (typeof i == 'undefined') i = 'ig';
                    var regg = new RegExp(reg,i);
                    if(str.search(regg)<0)
                    {return  false ;}
                    else
                    {return  true; } 
                };";

        private readonly object _empty = Type.Missing;
        private readonly object _true = true;
        private string _beginRegMask = @"\{";
        private string _endRegMask = @"\}";
        private Regex _fieldReg;
        /// <summary>
        /// Built on first use from the brace masks. The lazy .*? ends each marker at the first
        /// closing brace, so one cell can hold several markers, and group 1 is the inner text
        /// without surrounding spaces.
        /// </summary>
        private Regex FieldReg
        {
            get
            {
                if (_fieldReg == null)
                {
                    _fieldReg = new Regex(_beginRegMask + @"\s*(.*?)\s*" + _endRegMask);
                }
                return _fieldReg;
            }
        }

        /// <summary>
        /// Splits a marker's inner text into a word name (group 1) and an optional
        /// &lt;condition&gt; (group 2 with brackets, group 3 without). IgnorePatternWhitespace
        /// makes the spaces in the pattern meaningless, so "Sum &lt;x&gt;" gives name Sum and
        /// condition x.
        /// </summary>
        private readonly Regex _fieldNameReg = new Regex(@" \s*  (\w*) \s*   (\<(.*)\>)? ",
           RegexOptions.IgnorePatternWhitespace);

        public int SheetNumber;

        private _Worksheet Sheet;
        public int RowNumber;
        /// <summary>
        /// Holds the condition of the last marker in the row that had angle brackets.
        /// </summary>
        public string Where;
        public bool IsEmpty = true; //признак пустой строки
        public bool IsForInsertCollection = false; //признак необходимости дублирования строки
        /// <summary>
        /// One entry for each column from 1 to maxCol, so index i belongs to column i+1.
        /// </summary>
        public List<RExcelCell> Cells = new List<RExcelCell>();

        /// <summary>
        /// Flag fo cells with fomulas
        /// </summary>
        private bool? _anyCellHaveFomula;
        private bool AnyCellHaveFomula
        {
            get
            {
                if (_anyCellHaveFomula == null)
                {
                    foreach (RExcelCell cell in Cells)
                    {
                        if (cell.HasFormula)
                        {
                            _anyCellHaveFomula = true;
                            break;
                        }
                    }
                    if (_anyCellHaveFomula == null)
                    {
                        _anyCellHaveFomula = false;
                    }
                }
                return _anyCellHaveFomula.Value;
            }
        }

        /// <summary>
        /// Find first cell with fomula (by begin) and cell with out fomulas or none count by wields
        /// </summary>
        private int GetEndRangeWithOutFormula(int begin)
        {
            // Returns the index of the last cell before the next formula cell at or after begin,
            // or the last index if there is none. With a formula at index 3 among cells 0..4:
            // begin 0 gives 2, begin 3 gives 2 (less than begin, so the caller skips it), and
            // begin 4 gives 4.
            for (int i = begin; i < Cells.Count; i++)
            {
                if (Cells[i].HasFormula)
                {
                    return i - 1;
                }
            }
            return Cells.Count - 1;
        }

        public RExcelRow(ObservableCollection<CYDALIXDataRowWrapper> collection, _Worksheet sheet, int rowNumber, int maxCol)
        {
            RowNumber = rowNumber;
            Sheet = sheet;

            for (int i = 1; i <= maxCol; i++)
            {
                string cellIndex = QuaratorDataExort.ExcelWorking.LetterAddres(i) + RowNumber.ToString();
                Range choiceRange = sheet.Range[cellIndex, cellIndex];
                string oldText;
                // For formula cells the formula text is read instead of the shown value, so
                // markers inside formulas are found as well.
                if ((bool)choiceRange.HasFormula)
                {
                    oldText = ((object)choiceRange.Formula).ToString();
                }
                else
                {
                    oldText = ((object)choiceRange.Value2) == null ? null : ((object)choiceRange.Value2).ToString(); ;
                }
                RExcelCell cell = new RExcelCell(i, oldText, (bool)choiceRange.HasFormula);
                if (!String.IsNullOrEmpty(cell.OldText))
                {
                    MatchCollection col = FieldReg.Matches(cell.OldText);
                    foreach (Match incell in col)
                    {
                        // Any marker makes the row non-empty; rows without markers are left
                        // untouched.
                        IsEmpty = false;
                        String fieldName;
                        var wh = incell.Groups[1].Value;
                        var regMatch = _fieldNameReg.Match(wh);
                        if (regMatch.Success)
                        {
                            fieldName = regMatch.Groups[1].Value.Trim();
                            // Brackets alone are enough: {Name<>} still makes a collection row,
                            // and its empty condition later selects every record.
                            if (!String.IsNullOrEmpty(regMatch.Groups[2].Value))
                            {
                                IsForInsertCollection = true;
                                Where = regMatch.Groups[3].Value;
                            }
                            cell.FieldNameList.Add(fieldName);
                            cell.ServiseFields.Add(incell.Groups[0].Value);
                        }
                        else
                        {
                            throw new RParseExpection("Ошибка разбора  Ряд-" + rowNumber + " Колонка-" + i);
                        }
                    }
                }
                Cells.Add(cell);
            }
            if (!IsEmpty)
            {

                if (!IsForInsertCollection)
                {
                    // A plain row uses only the first record (index 0).
                    SetRowValues(collection, 0);
                }
                else
                {
                    InsertRowValues(collection, Where);

                }
            }

        }

        private void SetRowValues(ObservableCollection<CYDALIXDataRowWrapper> collection, int counter)
        {
            // With no records the cells keep their marker text.
            if (collection.Count == 0) return;
            foreach (RExcelCell cell in Cells)
            {
                cell.SetValue(collection[counter], Sheet, RowNumber);
            }
        }

        /// <summary>
        /// Writes one record into row `row` of the block array, placing cell i at column i - begin.
        /// </summary>
        private void GetRowArr(CYDALIXDataRowWrapper dataRow, object[,] outer, long row, int begin, int end)
        {
            for (int i = begin; i <= end; i++)
            {
                Cells[i].SetValue(dataRow, outer, row, i - begin);
            }
        }
        private void InsertRowValues(ObservableCollection<CYDALIXDataRowWrapper> collection, string @where)
        {
            ObservableCollection<CYDALIXDataRowWrapper> fits = new ObservableCollection<CYDALIXDataRowWrapper>();
            // A blank condition takes all records as they are; otherwise each record is filtered
            // through the JavaScript condition.
            if (String.IsNullOrEmpty(@where.Trim()))
            {
                fits = collection;
            }
            else
            {
                fits = FilterCollectionByCondition(collection, @where, RowNumber);
            }
            if (fits.Count > 0)
            {
                // Puts fits.Count copies of the template row above it, so the template row itself
                // moves down to RowNumber + fits.Count.
                InsertRows(fits.Count);
                for (int i = 0; i < Cells.Count; i++)
                {
                    // Consecutive cells without formulas are written as one rectangular Value2
                    // block, while formula cells keep the formulas copied from the template. With
                    // a formula at index 2 of 5 cells and 3 records at row 5, columns A:B of rows
                    // 5..7 are written first; then i jumps past the formula cell, and D:E are
                    // written.
                    int endRange = GetEndRangeWithOutFormula(i);
                    if (endRange < i)
                        continue;
                    var outerArr = new object[fits.Count, endRange - i + 1];
                    long len = 0;
                    foreach (CYDALIXDataRowWrapper dataRow in fits)
                    {
                        GetRowArr(dataRow, outerArr, len, i, endRange);
                        len++;
                    }
                    String startIndex;
                    String endIndex;
                    startIndex = (QuaratorDataExort.ExcelWorking.LetterAddres(i + 1)) + RowNumber.ToString();
                    endIndex = QuaratorDataExort.ExcelWorking.LetterAddres(endRange + 1) +
                               (RowNumber + fits.Count - 1).ToString();
                    Range choiceRange = Sheet.Range[startIndex, endIndex].Rows;
                    choiceRange.Value2 = outerArr;
                    // Together with the loop's own i++, this skips the formula cell that ended the
                    // run, or ends the loop when the run reached the last cell.
                    i = endRange + 1;
                }
            }
            // RowNumber now points at the moved template row, and that row is deleted. With no
            // matching records nothing is inserted, and the template row at the original RowNumber
            // is removed.
            RowNumber += fits.Count;
            CurrentRange.EntireRow.Delete(XlDirection.xlToLeft);
        }

   

        private void InsertRowsold(long coll)
        {
            Range range = CurrentRange;
            object isFormula = true;
            range.Copy(_empty);
            for (int i = 0; i < coll; i++)
            {
                range.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, isFormula);
            }
        }


        /// <summary>
        /// Copies row RowNumber from column A to the last used column, then inserts cells over coll
        /// rows starting there, shifting down. With the copied row on the clipboard, Excel fills
        /// the inserted cells with copies of it. For RowNumber 5 and coll 3, A5:..5 is copied into
        /// rows 5..7, and the template ends up at row 8.
        /// </summary>
        private void InsertRows(long coll)
        {

            String startIndex;
            String endIndexCopy;
            String endIndexPast;

            startIndex = QuaratorDataExort.ExcelWorking.LetterAddres(1) + RowNumber.ToString();
            endIndexCopy = QuaratorDataExort.ExcelWorking.LetterAddres(QuaratorDataExort.ExcelWorking.LastColumn(Sheet)) +
                           RowNumber.ToString();
            endIndexPast = QuaratorDataExort.ExcelWorking.LetterAddres(QuaratorDataExort.ExcelWorking.LastColumn(Sheet)) +
                           (RowNumber + coll - 1).ToString();

            Range choiceRange = Sheet.Range[startIndex, endIndexCopy].Rows;
            choiceRange.Copy(System.Reflection.Missing.Value);

            Range rCopyToRange = Sheet.Range[startIndex, endIndexPast];
            rCopyToRange.Insert(XlInsertShiftDirection.xlShiftDown, System.Reflection.Missing.Value);

        }
        /// <summary>
        /// Добавление и копирование строки
        /// </summary>
        private void InsertRow()
        {
            String startIndex;
            String endIndex;
            startIndex = QuaratorDataExort.ExcelWorking.LetterAddres(1) + RowNumber.ToString();
            endIndex = QuaratorDataExort.ExcelWorking.LetterAddres(QuaratorDataExort.ExcelWorking.LastColumn(Sheet)) +
                       RowNumber.ToString();
            Range choiceRange = Sheet.Range[startIndex, endIndex].Rows;
            choiceRange.Copy(_empty);
            choiceRange.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, _empty);
        }

        /// <summary>
        /// Диапазон ячеек текущей строки
        /// </summary>
        private Range CurrentRange
        {
            // Computed on every access, so it follows changes to RowNumber and to the sheet's last
            // column.
            get
            {
                String startIndex;
                String endIndex;
                startIndex = QuaratorDataExort.ExcelWorking.LetterAddres(1) + RowNumber.ToString();
                endIndex = QuaratorDataExort.ExcelWorking.LetterAddres(QuaratorDataExort.ExcelWorking.LastColumn(Sheet)) +
                           RowNumber.ToString();
                Range choiceRange = Sheet.Range[startIndex, endIndex].Rows;
                return choiceRange;
            }
        }

        /// <summary>
        /// Filters records by a condition written with column names. Words in the condition are
        /// matched against the column names of the first record's table without regard to case. For
        /// each record, every such name is replaced by that record's value as a JavaScript literal,
        /// and the text is evaluated. For example, "Sum &gt; 100" with Sum = 12,5 becomes "12.5
        /// &gt; 100", and the record is dropped. An empty input gives an empty result.
        /// </summary>
        public static ObservableCollection<CYDALIXDataRowWrapper> FilterCollectionByCondition(
            ObservableCollection<CYDALIXDataRowWrapper> inputCollection, string whereExpression)
        {
            var rCollection = new ObservableCollection<CYDALIXDataRowWrapper>();
            var collColumns = new List<string>();
            var mc = Regex.Matches(whereExpression, @"[a-zA-Zа-яА-Я]+\w*");
            //собираем колонки патерна        
            if (inputCollection.Count > 0)
            {
                foreach (DataColumn clm in inputCollection[0].Row.Table.Columns)
                {
                    foreach (Match match in mc)
                    {
                        if (match.Value.ToUpper() == clm.ColumnName.ToUpper())
                        {
                            collColumns.Add(clm.ColumnName);
                        }
                    }
                }
            }
            //заменяем патерны на значения.. выполняем выражение в JS... проверяем результат  корректность true или false
            foreach (CYDALIXDataRowWrapper sheetDataRow in inputCollection)
            {
                var wherePattern = whereExpression;
                foreach (string clm in collColumns)
                {
                    // If a replacement throws, it is skipped and the name stays in the expression
                    // as written.
                    try //если псевдоним случайно совпадет со служебным словом JS выражения имеющего менее 2х букв,может не заменится верно
                       //Например выражение  'a like xx' ,а имя переменной А                      
                    {
                        // A quoted name such as 'Kind' becomes a string using the same quote. A
                        // bare name must stand alone between non-word characters, so a column A
                        // leaves AB untouched.
                        var search = @"(?<q>['""])" + clm + @"\k<q>|(?<=^|\W)" + clm + @"(?=$|\W)";  //без @ сработает некорректно так как \ будет упрятана ...
                        string value = sheetDataRow[clm].ToString();
                        wherePattern = Regex.Replace(wherePattern, search,
                            m => m.Groups["q"].Success ? ToJsString(value, m.Groups["q"].Value[0]) : ToJsValue(value),
                            RegexOptions.IgnoreCase);
                    }
                    catch
                    {
                    }
                }
                // Each record gets a fresh Evaluator. The result is compared as text: "true" keeps
                // the record, "false" drops it, and anything else raises RParseExpection with both
                // the condition as written and the condition after substitution.
                Evaluator ev = new Evaluator();
                var rr = ev.Eval(_functions + wherePattern);
                if (rr == "true")
                {
                    rCollection.Add(sheetDataRow);
                }
                else if(rr!="false")
                {
                    throw new RParseExpection(" Выражение " + whereExpression + " должно возвращать логическое значение " + wherePattern + "\n" );
                }
            }
            return rCollection;
        }

        private static string ToJsValue(string value)
        {
            // Numbers and true/false go in bare; everything else becomes a quoted string. Example:
            // "12,5" goes in as 12.5.
            if (Regex.IsMatch(value, @"^(-?[0-9]+([.,][0-9]+)?|true|false)$", RegexOptions.IgnoreCase))
            {
                return value.Replace(',', '.');
            }
            return ToJsString(value, '"');
        }

        private static string ToJsString(string value, char quote)
        {
            var sb = new StringBuilder();
            sb.Append(quote);
            foreach (char c in value)
            {
                if (c == '\\' || c == '\'' || c == '"' || c < 0x20 || c == '\u2028' || c == '\u2029')
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    sb.Append(c);
                }
            }
            sb.Append(quote);
            return sb.ToString();
        }

        /// <summary>
        /// Adds the row number to any filtering error and turns it into RParseExpection, which
        /// ExcelReportExecute catches to show the message and continue with output.
        /// </summary>
        private static ObservableCollection<CYDALIXDataRowWrapper> FilterCollectionByCondition(
          ObservableCollection<CYDALIXDataRowWrapper> inputCollection, string whereExpression, long rowNumber)
        {
            try
            {
                return FilterCollectionByCondition(inputCollection, whereExpression);
            }

            catch (RParseExpection ex)
            {
                throw new RParseExpection("Ряд " + rowNumber + " " + ex.Message);
            }
            catch (Exception ex)
            {
                throw new RParseExpection("Ряд " + rowNumber + " " + ex.Message);
            }

        }
    }

    /// <summary>
    /// Exception for template parsing and condition evaluation errors, kept separate so
    /// ExcelReportExecute can handle these apart from other failures.
    /// </summary>
    public class RParseExpection : Exception
    {
        public RParseExpection(string Message) : base(Message) { }
    }

}
