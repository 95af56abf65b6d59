/*
 * Links a report transition to another report, packing the target report's short name and an
 * optional parameter string into the inherited Target as name¤params. TargetReportName and
 * OperParam split Target at the '¤' separator, and each setter rebuilds Target while keeping the
 * other part. RTransitionOperationParameters parses key=value; pairs out of the parameter part on
 * demand. The target report is fetched lazily by name and cached, and SetTargetReport subscribes
 * to the report so that a ShortName change rewrites Target. Three boolean options live as bits in
 * the inherited Flags.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager.Report;
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using System.Xml;

namespace QUARATOR.Business.TypeManager.Report
{
    [RSavedClassProperty("R11NAME", "Name")]
    public class RReport2ReportTransition:RReportTransition, IReport2ReportTransition
    {
        /// <summary>
        /// Wraps the parameter text fixed at construction; every property re-runs its regex on that
        /// text, so a changed OperParam needs a new instance.
        /// </summary>
        public class RTransitionOperationParameters
        {
            private string _operParam;
            public RTransitionOperationParameters(string operParam)
            {
                _operParam = operParam;
            }

            /// <summary>
            /// Takes the shortest text between "TemplateFormName=" and the next semicolon:
            /// "TemplateFormName=F1;ReportDir=out;" gives "F1". A pair without a closing semicolon
            /// does not match, and a missing key yields an empty string; the next four properties
            /// read their keys the same way.
            /// </summary>
            public string TemplateFormName
            {
                get
                {
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("TemplateFormName=(.*?);");
                    System.Text.RegularExpressions.Match match = reg.Match(_operParam);
                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                    return String.Empty;
                }
            }
            public string ReportDir
            {
                get
                {
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("ReportDir=(.*?);");
                    System.Text.RegularExpressions.Match match = reg.Match(_operParam);
                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                    return String.Empty;
                }
            }
            public string SavePath
            {
                get
                {
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("SavePath=(.*?);");
                    System.Text.RegularExpressions.Match match = reg.Match(_operParam);
                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                    return String.Empty;
                }
            }
            public string ExportFormatString
            {
                get
                {
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("ExportFormatString=(.*?);");
                    System.Text.RegularExpressions.Match match = reg.Match(_operParam);
                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                    return String.Empty;
                }
            }
            public string EncodingString
            {
                get
                {
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("EncodingString=(.*?);");
                    System.Text.RegularExpressions.Match match = reg.Match(_operParam);
                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                    return String.Empty;
                }
            }
            /// <summary>
            /// An absent key means false; a present value goes through Convert.ToBoolean, which
            /// accepts "true" or "false" in any letter case and throws FormatException on other
            /// text.
            /// </summary>
            public bool FileDivision
            {
                get
                {
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("FileDivision=(.*?);");
                    System.Text.RegularExpressions.Match match = reg.Match(_operParam);
                    return match.Success && Convert.ToBoolean(match.Groups[1].Value); 
                }
            }

            /// <summary>
            /// Unlike FileDivision, an absent key means true; only an explicit false value turns it
            /// off.
            /// </summary>
            public bool CloseMasterWindowIfOk
            {
                get
                {
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("CloseMasterWindowIfOk=(.*?);");
                    System.Text.RegularExpressions.Match match = reg.Match(_operParam);
                    return !match.Success || Convert.ToBoolean(match.Groups[1].Value);
                }
            }
        }

        /// <summary>
        /// Cached result of the TargetReport lookup; the TargetReportName setter clears it.
        /// </summary>
        CydaLixReport _targetReport;

        public RReport2ReportTransition(CydaLixReport report)
            : base(report)
        {
            SetTypeID(RObjectStandardTypes.Report2ReportTransition);
            this._transitionType = RTransitionType.Report2Report;
        }

        public RReport2ReportTransition()
        {
        }

        /// <summary>
        /// When editing with no stored name, the getter fills base.Name from the target: the full
        /// report name if RReportsList knows the short name, otherwise the short name itself. After
        /// that a user-entered name is kept, and the getter's own write raises no notification.
        /// </summary>
        [RSavedProperty("", "Name")]
        public string Name
        {
            get
            {
                if (ForEdit && String.IsNullOrEmpty(base.Name) && !String.IsNullOrEmpty(TargetReportName))
                {
                    //если не новый и стандартное имя пустое то подтягиваем актуальное имя с базы, 
                    //для того чтобы пользователь мог дать свое имя переходу
                    base.Name = (RReportsList.ExistShortName(TargetReportName, -1) ? RReportsList.GetFullName(this.TargetReportName) : TargetReportName);
                }

                return base.Name;
            }
            set 
            { 
                base.Name = value; 
                NotifyPropertyChanged("Name"); 
            }
        }

        /// <summary>
        /// The part of Target before the first '¤': "R2¤SavePath=a;" gives "R2", "R2" gives "R2",
        /// and a null Target gives an empty string.
        /// </summary>
        [RSavedProperty("TargetReportName")]
        public string TargetReportName 
        {
            get
            {
                if (Target != null)
                    return Target.Split('¤')[0];
                return String.Empty;
            }
            set 
            {
                // Clearing the cache makes TargetReport look the report up again under the new
                // name.
                _targetReport = null;
                SetTargedReportName(value);
            }
        }

        /// <summary>
        /// Rebuilds Target from the new name and the current OperParam, which is read before Target
        /// changes, then trims a trailing separator: "R2" with no parameters gives "R2", not "R2¤".
        /// A new transition with an empty Name takes the report's full or short name.
        /// </summary>
        void SetTargedReportName(string value)
        {
            Target = String.Format("{0}¤{1}", value, OperParam).TrimEnd('¤');
            if (New && String.IsNullOrEmpty(Name))
            {
                base.Name = (RReportsList.ExistShortName(value, -1) ? RReportsList.GetFullName(value) : value);
            }
            NotifyPropertyChanged(() => TargetReportName);
        }

        IReport IReport2ReportTransition.TargetReport
        {
            get { return this.TargetReport; }
        }

        /// <summary>
        /// Looks the report up by TargetReportName only while nothing is cached and the indexer
        /// reports no error for "TargetReport". Any failure is logged and becomes an error on
        /// TargetReportName, and the cache stays null so a later read retries.
        /// </summary>
        public CydaLixReport TargetReport
        {
            get
            {
                if (_targetReport == null && String.IsNullOrEmpty(this["TargetReport"]))
                {
                    try
                    {
                        _targetReport = CydaLixReport.GetReport(TargetReportName);
                        RemoveError("TargetReportName");
                    }
                    catch (Exception e)
                    {
                        string s = String.Format("Не найден отчет '{0}' описанный при настройке перехода ", TargetReportName);
                        QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(new Exception(s));
                        AddError("TargetReportName", "", false, s); 
                    }
                }
                return _targetReport;
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription to the new report and writes its ShortName into
        /// Target, so later renames of that report reach Target through
        /// _targetReport_PropertyChanged.
        /// </summary>
        internal void SetTargetReport(CydaLixReport report)
        {
            if (_targetReport != null)
                _targetReport.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_targetReport_PropertyChanged);
            _targetReport = report;
            SetTargedReportName(_targetReport.ShortName);
            if (_targetReport != null)
                _targetReport.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_targetReport_PropertyChanged);
        }

        private void _targetReport_PropertyChanged(object se, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShortName" && _targetReport != null)
                SetTargedReportName(_targetReport.ShortName);
        }

        /// <summary>
        /// The three options are bits of the inherited Flags; each setter rewrites the whole Flags
        /// value and also raises "Changed".
        /// </summary>
        public bool EnterOtherParameters
        {
            get { return ((RReport2ReportTransitionFlags)Flags).BitGet(RReport2ReportTransitionFlags.EnterOtherParameters); }
            set 
            {
                Flags = (int)((RReport2ReportTransitionFlags)Flags).SetFlag(RReport2ReportTransitionFlags.EnterOtherParameters, value);
                NotifyPropertyChanged("EnterOtherParameters");
                NotifyPropertyChanged("Changed");
            }
        }

        public bool UsingMaster
        {
            get { return ((RReport2ReportTransitionFlags)Flags).BitGet(RReport2ReportTransitionFlags.UsingMaster); }
            set 
            {
                Flags = (int)((RReport2ReportTransitionFlags)Flags).SetFlag(RReport2ReportTransitionFlags.UsingMaster, value);
                NotifyPropertyChanged("UsingMaster");
                NotifyPropertyChanged("Changed");
            }
        }

        public bool IsSubReport
        {
            get { return ((RReport2ReportTransitionFlags)Flags).BitGet(RReport2ReportTransitionFlags.IsSubReport); }
            set
            {
                Flags = (int)((RReport2ReportTransitionFlags)Flags).SetFlag(RReport2ReportTransitionFlags.IsSubReport, value);
                NotifyPropertyChanged("IsSubReport");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// The second '¤'-separated segment of Target, or empty when there is none; "R2¤" also
        /// gives an empty string. The setter always writes the separator, so an empty value leaves
        /// a trailing '¤' that VirtLoad trims on load, and it drops the parsed parameters so they
        /// are rebuilt from the new text.
        /// </summary>
        public string OperParam
        {
            get
            {
                if (Target != null )
                {
                    string[] targetParts = Target.Split('¤');
                    if( targetParts.Length > 1)
                        return targetParts[1];
                }
                return String.Empty;
            }
            set 
            { 
                Target = String.Format("{0}¤{1}", this.TargetReportName, value);
                this.NotifyPropertyChanged(() => OperParam);
                this._operationParameters = null;
                this.NotifyPropertyChanged(() => OperationParameters);
            }
        }

        RTransitionOperationParameters _operationParameters;
        public RTransitionOperationParameters OperationParameters
        {
            get 
            {
                if (_operationParameters == null)
                {
                    _operationParameters = new RTransitionOperationParameters(this.OperParam);;
                }
                return _operationParameters;
            }
        }


        /// <summary>
        /// After the base load, a trailing separator is trimmed so Target matches the form
        /// SetTargedReportName produces; SetDinProp is applied only to editable objects.
        /// </summary>
        protected override void  VirtLoad(IDataRecord rec)
        {
 	         base.VirtLoad(rec);
             Target = Target.TrimEnd('¤');
             if (this.ForEdit)
             {
                 SavedPropColl.SetDinProp(this);
             }
        }

        /// <summary>
        /// Handles TypeID the same way as the operation transition: a numeric attribute sets the
        /// type id before the base reads the node.
        /// </summary>
        public override void LoadFromXmlNode(XmlNode root)
        {
            string typeIDString = QUARATOR.Core.XMLHelper.GetAttrSafety(root, "TypeID");
            long typeID ;
            if (long.TryParse(typeIDString, out typeID))
            {
                SetTypeID(typeID);
            }
            base.LoadFromXmlNode(root);
        }

    }

}
