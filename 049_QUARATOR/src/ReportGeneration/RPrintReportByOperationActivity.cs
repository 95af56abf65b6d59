/*
 * Turns the script-supplied parameters of a print-report step into the fields of
 * RBaseReportActivity: report name, parameter string, template form, output mode, export format
 * and parameter input. When FindParam is true, ConvertParam adds Операция (the script's OPID) and
 * DocumentID (the SEID, or the IDs of the operation documents) to the parameter string. It adds
 * each one only if the report declares it and the string lacks it, and it throws when a report
 * ends up with neither. RVizardReportActivity reuses the same conversion with that block turned
 * off. When no report name is given, it swaps in a report-selection view and
 * MasterReportSelectViewModel instead.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.ReportGeneration.MasterReport;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.ImplementArchTemplate;
using QUARATOR.Controls;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.CoreActivities.MasterDisplay.TemplateList;
using QUARATOR.ExternalSystem.Terradata;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.DataAccess;
using QUARATOR.Core.Exceptions;
using QUARATOR.Exceptions;
using QUARATOR.Formser.TypeManager;
using QUARATOR.Business.BankOperation.DataOperation;
using QUARATOR.Data.ExternalSystem;

namespace QUARATOR.ReportGeneration
{
    #region Activity

 
    /// <summary>
    /// Each property below is exposed to scripts under the AlternativeName of its ActivityParameter
    /// attribute; ConvertParam reads them and copies the results into the base-class fields whose
    /// names end in Base.
    /// </summary>
    public class PrintReportByOperationActivity : RBaseReportActivity
    {
        private StringWrapper _reportName = new StringWrapper();
       
        private StringWrapper _templateFormName = new StringWrapper();
      
        private NumberWrapper _outputMode = new NumberWrapper();
      
        private StringWrapper _outputDevice = new StringWrapper();
       
        /// <summary>
        /// Defaults to false; when a script sets it to true, ConvertParam terminates the step
        /// unless the script state is repeating.
        /// </summary>
        private BoolWrapper _liteExex = new BoolWrapper(false);

        private BoolWrapper _inputParam = new BoolWrapper(false);
        /// <summary>
        /// These four start as null and are created on first read by their properties, so the
        /// getters never return null, even after a null is assigned through a setter.
        /// </summary>
        private StringWrapper _parametersString;
        private NumberWrapper _typeOutputFile;
        private StringWrapper _groupName;
        private BoolWrapper _dosEncoding;



        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        protected StringWrapper ReportName
        {
            get { return _reportName; }
            set { _reportName = value; }
        }
        [ActivityParameter(AlternativeName = "ФормаВывода")]
        protected StringWrapper TemplateFormName
        {
            get { return _templateFormName; }
            set { _templateFormName = value; }
        }
        [ActivityParameter(AlternativeName = "РежимВывода")]
        public NumberWrapper OutputMode
        {
            get { return _outputMode; }
            set { _outputMode = value; }
        }
        [ActivityParameter(AlternativeName = "УстройствоВывода")]
        public StringWrapper OutputDevice
        {
            get { return _outputDevice; }
            set { _outputDevice = value; }
        }
        [ActivityParameter(AlternativeName = "ОтложитьВыполнение")]
        public BoolWrapper LiteExex
        {
            get { return _liteExex; }
            set { _liteExex = value; }
        }
        [ActivityParameter(AlternativeName = "ВводПараметров")]
        public BoolWrapper InputParam
        {
            // The field starts as a false wrapper, and this check re-creates it if a null was
            // assigned through the setter.
            get
            {
                if (_inputParam == null)
                {
                    _inputParam = new BoolWrapper();
                }
                
                return _inputParam; }
            set { _inputParam = value; }
        }

        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        protected StringWrapper ParametersString1
        {
            get
            {
                if (_parametersString == null)
                    _parametersString = new StringWrapper();
                return _parametersString;
            }
            set { _parametersString = value; }
        }

        [ActivityParameter(AlternativeName = "ТипФайлаВывода")]
        public NumberWrapper TypeOutputFile
        {
            get
            {
                if (_typeOutputFile == null)
                    _typeOutputFile = new NumberWrapper();
                return _typeOutputFile;
            }
            set { _typeOutputFile = value; }
        }

        [ActivityParameter(AlternativeName = "ИмяГруппы")]
        public StringWrapper GroupName
        {
            get
            {
                if (_groupName == null)
                    _groupName = new StringWrapper();
                return _groupName;
            }
            set { _groupName = value; }
        }

        [ActivityParameter(AlternativeName = "DOSКодировка")]
        public BoolWrapper DosEncoding
        {
            get
            {
                if (_dosEncoding == null)
                    _dosEncoding = new BoolWrapper();
                return _dosEncoding;
            }
            set { _dosEncoding = value; }
        }

        public PrintReportByOperationActivity(IScriptState scriptState)
            : base(scriptState)
    	{
        }

        /// <summary>
        /// Numeric codes read from TypeOutputFile: TXT is 1 and each later member counts up by one,
        /// so RTF is 2 and so on up to STAROFFICE at 9.
        /// </summary>
        enum ExportFormatType
        {
            REPORT_OUTPUTFORMAT_TXT = 1,
            REPORT_OUTPUTFORMAT_RTF,
            REPORT_OUTPUTFORMAT_DOC,
            REPORT_OUTPUTFORMAT_HTML,
            REPORT_OUTPUTFORMAT_XLS,
            REPORT_OUTPUTFORMAT_PDF,
            REPORT_OUTPUTFORMAT_CSV,
            REPORT_OUTPUTFORMAT_DBF,
            REPORT_OUTPUTFORMAT_STAROFFICE
        }
        /// <summary>
        /// RVizardReportActivity clears this, and ConvertParam then skips the whole block that
        /// copies ParametersString1 into ParametersStringBase and adds Операция or DocumentID.
        /// </summary>
        protected bool FindParam = true;

        /// <summary>
        /// Order matters: the deferred-execution check runs before base.ConvertParam, so a
        /// terminated step converts nothing. ReportNameBase is set before the parameter block
        /// because that block loads the report by it.
        /// </summary>
        protected override void ConvertParam()
        {
                if (LiteExex.Value == true && !this.ScriptState.IsRepeating)
                {
                    Terminate();
                return ;
            }
            base.ConvertParam();
            // A null report name becomes empty so CydaLixReport.GetReport receives a string.
            this.ReportNameBase =  ReportName.Value  ??   string.Empty; 
            // Exceptions other than RReportNotFoundException, including the two thrown below, are
            // not caught here and leave ConvertParam.
            if (FindParam)
            {
                try
                {
                    // The script's string is the starting point; the additions below are appended
                    // to it as ';Name= value' pieces.
                    ParametersStringBase = ParametersString1.Value;

                    bool HOperation = ParameterExt.ParametrExistInParametersString(ParametersString1.Value, "Операция");
                    bool DocumentID = ParameterExt.ParametrExistInParametersString(ParametersString1.Value, "DocumentID");
                    // The report is loaded only when at least one of the two names is absent from
                    // the string, since only then are its parameter definitions needed.
                    if ((!HOperation) || (!DocumentID))
                    {
                        CydaLixReport report = CydaLixReport.GetReport(this.ReportNameBase);
                        if (!HOperation)
                        {
                            // Операция is added only when the report itself declares a parameter
                            // of that name; for example, OPID 42 appends ';Операция= 42' and
                            // writes a debug message to the protocol.
                            RReportParameter parameter = report.Parameters.FindByName("Операция");
                            if (parameter != null)
                            {
                                ParametersStringBase = ParametersStringBase + ";Операция= " + this.ScriptState.OPID;
                                REnvironment.Current.Protocol.PutDebugMessage("Этап 221 установлен параметр Операция= " + this.ScriptState.OPID);
                                HOperation = true;
                            }
                        }

                        if (!DocumentID)
                        {
                            StringBuilder DN = new StringBuilder();

                            IReportParameter parameter = report.Parameters.FindByName("DocumentID");
                            if (parameter != null)
                            {
                                // f marks the first document, so a comma goes before every ID but
                                // the first.
                                bool f = true;

                                // A non-null SEID takes precedence, and the operation documents
                                // are then not read.
                                if (this.ScriptState.SEID != null )
                                {
                                    ParametersStringBase = ParametersStringBase + ";DocumentID= " + this.ScriptState.SEID;
                                    DocumentID = true;
                                }
                                else
                                {
                                    // Example: documents with IDs 5 and 7 build '5,7' and append
                                    // ';DocumentID= 5,7'. If the report marks DocumentID as
                                    // OnlyOneValue, reaching the second document throws instead.
                                    // With no documents nothing is appended and DocumentID stays
                                    // false.
                                    foreach (IOperationDocument doc in this.ScriptState.OperationDocuments)
                                    {
                                        if (!f)
                                        {
                                            if (parameter.OnlyOneValue)
                                            {
                                                throw new Exception(String.Format("В отчете {0} Не найдены параметр  DocumentID  имеет только одно значение а запущен по нескольким операционным докуменам OPID={1}", report.ShortName, this.ScriptState.OPID));
                                            }
                                            DN.Append(",");

                                        }
                                        DN.Append(doc.ID);
                                        DocumentID = true;
                                        f = false;
                                    }
                                    if (DN.Length > 0)
                                    {
                                        ParametersStringBase = ParametersStringBase + ";DocumentID= " + DN;
                                    }
                                }
                            }
                        }

                        // Fails the step when neither value could be supplied, whether the report
                        // lacks both definitions or there was no SEID and no operation document.
                        if (!HOperation && !DocumentID)
                        {
                            throw new Exception(String.Format("В отчете {0} Не найдены параметры DocumentID или Операция  обязательные для использования в 221 этапе", report.ShortName));

                        }
                    }
                }
                catch (RReportNotFoundException ex)
                {
                    // An RReportNotFoundException anywhere in the block is recorded as a SYS_ERROR
                    // in the script state and sets CloseThis instead of propagating; the rest of
                    // ConvertParam still runs.
                    this.ScriptState.AddError("SYS_ERROR", ex.Message);
                    this.CloseThis = true;
                }

            }

            ///Формы
            this.TemplateFormNameBase = TemplateFormName.Value ?? string.Empty;


            ///Режим вывода
            OutputModeConvert(OutputMode, OutputDevice);


            ///Формат
            {      
                // With no output file type, ExportFormatStringBase is left as it was. Otherwise
                // the number is cast to ExportFormatType and mapped to the format name the base
                // class takes.
                if(  TypeOutputFile.Value  !=null )
			      {
                ExportFormatType ExportFormat;

                // Example: 5 casts to REPORT_OUTPUTFORMAT_XLS and gives 'Excel'; a code outside 1
                // to 9 falls to default and changes nothing.
                ExportFormat = (ExportFormatType)System.Convert.ToInt32(TypeOutputFile.Value  .Value);
                switch (ExportFormat)
                {
                    case ExportFormatType.REPORT_OUTPUTFORMAT_TXT:
                        ExportFormatStringBase = "TXT";
                        break;
                    case ExportFormatType.REPORT_OUTPUTFORMAT_CSV:
                        ExportFormatStringBase = "CSV";
                        break;
                    case ExportFormatType.REPORT_OUTPUTFORMAT_DBF:
                        ExportFormatStringBase = "DBF";
                        break;
                    case ExportFormatType.REPORT_OUTPUTFORMAT_DOC:
                        ExportFormatStringBase = "WORD";
                        break;
                    // STAROFFICE shares the WORD format string with DOC.
                    case ExportFormatType.REPORT_OUTPUTFORMAT_STAROFFICE:
                        ExportFormatStringBase = "WORD";
                        break;
                    case ExportFormatType.REPORT_OUTPUTFORMAT_HTML:
                        ExportFormatStringBase = "HTML";
                        break;
                    case ExportFormatType.REPORT_OUTPUTFORMAT_PDF:
                        ExportFormatStringBase = "PDF";
                        break;
                    case ExportFormatType.REPORT_OUTPUTFORMAT_RTF:
                        ExportFormatStringBase = "RTF";
                        break;
                    case ExportFormatType.REPORT_OUTPUTFORMAT_XLS:
                        ExportFormatStringBase = "Excel";
                        break;
                    default:
                        break;
                }
            }
            }


            ///Ввод параметров
            InputParamConvert(InputParam);

            ///Закрывать мастер
            CloseMasterWindowIfOkBase = true;
        }
    }


    /// <summary>
    /// With a report name, it starts through the parent with FindParam off. Without one, it
    /// supplies the report-selection view and its view model.
    /// </summary>
    public class RVizardReportActivity : PrintReportByOperationActivity
    {
         public RVizardReportActivity(IScriptState scriptState) : base(scriptState)
            
        { }
         /// <summary>
         /// A null ReportName wrapper, or one whose value IsNull, skips base.OnStarting entirely.
         /// FindParam is cleared before the base call so that any conversion the base triggers
         /// already sees it off.
         /// </summary>
         protected override void OnStarting(IActivityParameters parameters)
         {
             if (this.ReportName != null)
             {
                 if (this.ReportName.IsNull)
                 {
                     return;
                 }
                 this.FindParam = false;
                 base.OnStarting(parameters);
             }
         }
         /// <summary>
         /// Uses the same test as OnGetViewModel, so a missing name selects the picker view
         /// together with its matching view model.
         /// </summary>
         protected override QUARATOR.View.Core.IView OnGetView()
         {
             if (this.ReportName == null || this.ReportName.IsNull)
             {
                 return new MasterReport.MasterSelectReportView();
             }
             return base.OnGetView();
         }
         protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
         {
             if (this.ReportName == null || this.ReportName.IsNull)
             {
                 QUARATOR.Reports.MasterReportSelectViewModel result = new QUARATOR.Reports.MasterReportSelectViewModel(this);
                
                 return result;
             }
             return base.OnGetViewModel();
         }
        
    }


    #endregion

}
