/*
 * Wraps a report column as a XAML building instruction and copies the column's visibility,
 * editability, name, width, header, format and wrapping from the referenced column whenever one is
 * set. The column kind is decided lazily and cached: a combo box when possible values are shown, a
 * check box for bool columns, and a text box otherwise. The XAML hook appends nothing, so GetXaml
 * only adds text here when AutoXaml is off and a non-blank Xaml string is stored.
 */
using System.Text;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.Interfaces;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Инструкции для генерации xaml для колонок
    /// </summary>
    public class RColumnXamlBildingInstruction : RXamlBildingInstruction<RReportColumn>
    {
        public RColumnXamlBildingInstruction()
        {
            _IsLoad = true;

        }
        /// <summary>
        /// The RefObject setter already runs setRefObj for RBaseObject instances, and the explicit
        /// call repeats the copy for any other object. SetSaveProp runs last, after the copied
        /// values are in place.
        /// </summary>
        public   RColumnXamlBildingInstruction(RReportColumn refObject)
        {
            _IsLoad = true;

            RefObject = refObject;
            setRefObj();
            SetSaveProp();
        }
        protected override void setRefObj()
        {
            var xamlRef = RefObject;

            if (xamlRef != null)
            {
                IsVisible = xamlRef.Visible;
                IsEditable = xamlRef.Editable;
                Name = xamlRef.Name;
                Width = xamlRef.Width;
                // Header falls back to the column name when Caption is null, empty or whitespace;
                // for example, Caption "  " with Name "SUM" gives the header "SUM".
                Header = string.IsNullOrWhiteSpace(xamlRef.Caption) ? xamlRef.Name : xamlRef.Caption;
                FormatString = xamlRef.Format;
                WrapWithOverflow = xamlRef.WrapWithOverflow;
            }
        }
        ColumnXamlType? _columnType;
        public ColumnXamlType ColumnType
        {
            get
            {


                // The type is computed once and then kept. Later changes to ShowPossValues or
                // RefObject don't alter it unless the setter is used, and a first read while
                // RefObject is null caches TextBoxColumn.
                if (_columnType == null)
                {
                    if (RefObject != null)
                    {
                        // ShowPossValues is tested before the bool check, so a bool column with
                        // possible values becomes a combo box column.
                        if (ShowPossValues)
                        {
                             _columnType = ColumnXamlType.ComboBoxColumn;
                        }

                        else if (RefObject.ColumnType == CydaLixType.Bool)
                        {
                            _columnType = ColumnXamlType.CheckBoxColumn;
                        }
                        else
                        {
                            _columnType = ColumnXamlType.TextBoxColumn;
                        }
                    }
                    else
                    {
                        _columnType = ColumnXamlType.TextBoxColumn;
                    }
                }
                return _columnType.Value;
            }
            set { _columnType = value; }
        }

        bool _wrapWithOverflow = false;
        public bool WrapWithOverflow
        {
            get { return _wrapWithOverflow; }
            set { _wrapWithOverflow = value; }
        }

        string _formatString;
        public string FormatString
        {
            get { return _formatString; }
            set { _formatString = value; RaisePropertyChanged(() => FormatString); }
        }
        bool? _showPossValues;

        public bool ShowPossValues
        {
            get {
                var ReportColumn = RefObject;
                // Null means undecided. A column with possible values turns it to true
                // permanently, while otherwise it stays null, reads as false and is re-checked on
                // every read. An explicit false from the setter sticks even when values exist.
                if (_showPossValues == null && ReportColumn != null && ReportColumn.HasPossibleValues)
                {
                    _showPossValues = true;
                } 
 
                return _showPossValues  ?? false; }
            set { 
                _showPossValues = value;
                RaisePropertyChanged(() => ShowPossValues);
            }
        }
        #region Izm 04/12/2018

        bool _rotateHeader;
        /// <summary>
        /// RotateHeader
        /// </summary>
        [RSavedProperty("RotateHeader")]
        public bool RotateHeader
        {
            get
            {
                return _rotateHeader;
            }
            set
            {
                _rotateHeader = value;
                NotifyPropertyChanged(() => RotateHeader);
            }
        }
       
        
        #endregion

        protected override void VirtGetXaml(StringBuilder parameterXaml)
        {
        }
    }
}
