using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using CrystalDecisions.Shared;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.CoreActivities.DataExport.Crystall
{
    /// <summary>
    /// Логика взаимодействия для ExcelExportDialog.xaml
    /// </summary>
    public partial class ExcelExportDialogView : RContentControl
    {
        private static ExcelDataOnlyFormatOptions _excelFormatOptions;


        public ExcelExportDialogView()
        {
            this.InitializeComponent();


            //Подключаем сохраняемый вид формы
#if DEBUG
            var path = "D:\\2.08.0016.1\\TestInterfase\\TestInterfase\\ExcelExportDialogView.xaml";

            if (File.Exists(path))
            {
                var xaml = File.ReadAllText(path);
                var savedView = XamlReader.Parse(xaml) as ContentControl;
                if (savedView != null)
                {
                    this.Content = savedView.Content;
                }
            }
#endif

            this.DataContext = new ExcelExportDialogModel(this, this.ExcelFormatOptions);
        }


        public ExcelDataOnlyFormatOptions ExcelFormatOptions
        {
            get
            {
                if (_excelFormatOptions == null)
                {
                    _excelFormatOptions = new ExcelDataOnlyFormatOptions();
                }
                return _excelFormatOptions;
            }
            set { _excelFormatOptions = value; }
        }
    }

    public class ExcelExportDialogModel : ObservableObject
    {
        private enum modeExport { IsCommon = 0, IsMinimal = 1, IsCustom = 2}

        private bool _isCommon;
        public bool IsCommon
        {
            get { return _isCommon; }
            set 
            { 
                _isCommon = value;
                RaisePropertyChanged(() => IsCommon);
            }
        }

        private bool _isMinimal;
        public bool IsMinimal
        {
            get { return _isMinimal; }
            set 
            { 
                _isMinimal = value;
                RaisePropertyChanged(() => IsMinimal);
            }
        }

        private bool _isCustom;
        public bool IsCustom
        {
            get { return _isCustom; }
            set 
            { 
                _isCustom = value;
                RaisePropertyChanged(() => IsCustom);
            }
        }

        private static modeExport _modeExport;

        private ICollectionView _avaiableColumnWigthView;
        public ICollectionView AvaiableColumnWigthView
        {
            get
            {
                if (_avaiableColumnWigthView == null)
                {
                    _avaiableColumnWigthView = CollectionViewSource.GetDefaultView(_avaiableColumnWigth);
                    _avaiableColumnWigthView.Filter = AvaiableColumnWigthViewFilter;
                }
                return _avaiableColumnWigthView;
            }
        }

        private Dictionary<int,string> _avaiableColumnWigth;
        public Dictionary<int,string> AvaiableColumnWigth
        {
            get
            {
                if (_avaiableColumnWigth == null)
                {
                    _avaiableColumnWigth = new Dictionary<int, string>();
                    _avaiableColumnWigth.Add((int)AreaSectionKind.ReportHeader, "Верхний клолонтитул отчета");
                    _avaiableColumnWigth.Add((int)AreaSectionKind.PageHeader, "Верхний клолонтитул страницы");
                    _avaiableColumnWigth.Add((int)AreaSectionKind.Detail, "Сведения");
                    _avaiableColumnWigth.Add((int)AreaSectionKind.PageFooter, "Нижний клолонтитул страницы");
                    _avaiableColumnWigth.Add((int)AreaSectionKind.ReportFooter, "Нижний клолонтитул отчета");
                    
                    AvaiableColumnWigthView.Refresh();
                }
                return _avaiableColumnWigth;
            }
        }

        private bool AvaiableColumnWigthViewFilter(object obj)
        {
            if (!ExportPageHeadersAndFooters)
            {
                var type = obj.GetType();
                var kvp = (KeyValuePair<int, string>)obj;

                if (kvp.Key == (int)AreaSectionKind.PageHeader || kvp.Key == (int)AreaSectionKind.PageFooter)
                {
                    return false;
                }
            }

            return true;
        }

        public int ExcelAreaType
        {
            get { return (int)_excelFormatOptions.ExcelAreaType; }
            set 
            { 
                _excelFormatOptions.ExcelAreaType = (AreaSectionKind)value;
                RaisePropertyChanged(() => ExcelAreaType);
            }
        }

        public double ExcelConstantColumnWidth
        {
            get { return _excelFormatOptions.ExcelConstantColumnWidth; }
            set 
            {
                _excelFormatOptions.ExcelConstantColumnWidth = value;
                RaisePropertyChanged(() => ExcelConstantColumnWidth);
            }
        }

        public bool ExcelUseConstantColumnWidth
        {
            get { return _excelFormatOptions.ExcelUseConstantColumnWidth; }
            set 
            {
                _excelFormatOptions.ExcelUseConstantColumnWidth = value;
                RaisePropertyChanged(() => ExcelUseConstantColumnWidth);
            }
        }

        public bool ExportObjectFormatting
        {
            get { return _excelFormatOptions.ExportObjectFormatting; }
            set
            {
                _excelFormatOptions.ExportObjectFormatting = value;
                RaisePropertyChanged(() => ExportObjectFormatting);
            }
        }

        public bool ExportImages
        {
            get { return _excelFormatOptions.ExportImages; }
            set
            {
                _excelFormatOptions.ExportImages = value;
                RaisePropertyChanged(() => ExportImages);
            }
        }

        public bool UseWorksheetFunctionsForSummaries
        {
            get { return _excelFormatOptions.UseWorksheetFunctionsForSummaries; }
            set
            {
                _excelFormatOptions.UseWorksheetFunctionsForSummaries = value;
                RaisePropertyChanged(() => UseWorksheetFunctionsForSummaries);
            }
        }

        public bool MaintainRelativeObjectPosition
        {
            get { return _excelFormatOptions.MaintainRelativeObjectPosition; }
            set
            {
                _excelFormatOptions.MaintainRelativeObjectPosition = value;
                RaisePropertyChanged(() => MaintainRelativeObjectPosition);
            }
        }

        public bool MaintainColumnAlignment
        {
            get { return _excelFormatOptions.MaintainColumnAlignment; }
            set
            {
                _excelFormatOptions.MaintainColumnAlignment = value;
                RaisePropertyChanged(() => MaintainColumnAlignment);
            }
        }

        public bool ExportPageHeadersAndFooters
        {
            get { return _excelFormatOptions.ExportPageHeaderAndPageFooter; }
            set
            {
                _excelFormatOptions.ExportPageHeaderAndPageFooter = value;
                AvaiableColumnWigthView.Refresh();
                RaisePropertyChanged(() => ExportPageHeadersAndFooters);
            }
        }

        public bool SimplifyPageHeaders
        {
            get { return _excelFormatOptions.SimplifyPageHeaders; }
            set
            {
                _excelFormatOptions.SimplifyPageHeaders = value;
                RaisePropertyChanged(() => SimplifyPageHeaders);
            }
        }

        public bool ShowGroupOutlines
        {
            get { return _excelFormatOptions.ShowGroupOutlines; }
            set
            {
                _excelFormatOptions.ShowGroupOutlines = value;
                RaisePropertyChanged(() => ShowGroupOutlines);
            }
        }






        ExcelDataOnlyFormatOptions _excelFormatOptions = new ExcelDataOnlyFormatOptions();

        ExcelExportDialogView _parent;
        public ExcelExportDialogModel(ExcelExportDialogView parent, ExcelDataOnlyFormatOptions excelFormatOptions)
        {
            _parent = parent;

            switch (_modeExport)
            {
                case modeExport.IsCommon:
                    {
                        IsCommon = true;
                        break;
                    }
                case modeExport.IsMinimal:
                    {
                        IsMinimal = true;
                        break;
                    }
                case modeExport.IsCustom:
                    {
                        IsCustom = true;
                        break;
                    }
                default:
                    break;
            }

            

            _excelFormatOptions = excelFormatOptions.Clone() as ExcelDataOnlyFormatOptions;
        }


        public ICommand _okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new RDelegateCommand(OnOk, CanOk);
                }
                return _okCommand;
            }
        }



        private void OnOk()
        {
            if (IsCommon)
            {
                _parent.ExcelFormatOptions = new ExcelDataOnlyFormatOptions();
                _modeExport = modeExport.IsCommon;
            }

            if (IsMinimal)
            {
                _parent.ExcelFormatOptions = new ExcelDataOnlyFormatOptions();
                _parent.ExcelFormatOptions.ExportImages = false;
	            _parent.ExcelFormatOptions.ExcelAreaGroupNumber = 0;
	            _parent.ExcelFormatOptions.ExcelAreaType = AreaSectionKind.Detail;
	            _parent.ExcelFormatOptions.ExcelConstantColumnWidth = 1000;
	            _parent.ExcelFormatOptions.ExcelUseConstantColumnWidth = false;
	            _parent.ExcelFormatOptions.ExportImages = false;
	            _parent.ExcelFormatOptions.ExportObjectFormatting = false;
	            _parent.ExcelFormatOptions.ExportPageHeaderAndPageFooter = false;
	            _parent.ExcelFormatOptions.MaintainColumnAlignment = false;
	            _parent.ExcelFormatOptions.MaintainRelativeObjectPosition = false;
	            _parent.ExcelFormatOptions.ShowGroupOutlines = false;
	            _parent.ExcelFormatOptions.SimplifyPageHeaders = false;
	            _parent.ExcelFormatOptions.UseWorksheetFunctionsForSummaries = false;
                _modeExport = modeExport.IsMinimal;
            }

            if (IsCustom)
            {
                _parent.ExcelFormatOptions = _excelFormatOptions;
                _parent.ExcelFormatOptions.ExcelAreaGroupNumber = 1;
                _modeExport = modeExport.IsCustom;
            }

            _parent.Close();
        }

        private bool CanOk()
        {
            return true;
        }




        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new RDelegateCommand(OnCancel, CanCancel);
                }
                return _CancelCommand;
            }
        }

        private void OnCancel()
        {
            _parent.Close();
        }

        private bool CanCancel()
        {
            return true;
        }
    }
}
