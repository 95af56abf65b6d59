/*
 * Holds a scheduled job's name, report, run flags, executing operator, workplace, department,
 * criteria tree and schedule, and checks that these settings fit together. Scalar properties call
 * CheckLoad before returning their backing field. Related objects (operator, workplace,
 * department, criteria report and tree) are cached and resolved lazily from stored IDs or names.
 * Setting an ID drops the cached object, and setting an object rewrites the ID. Run options are
 * bits of one decimal Flags value, and saving writes a changed criteria tree, then the job itself,
 * then a changed schedule collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Schedule;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using System.ComponentModel;

namespace QUARATOR.Business.ScheduleTask
{
    #region Предопределённые процедуры

    // Each attribute pairs a load-side name with a save-side parameter name and a property. For
    // example, Name goes with i40name and p_sNAME. ID is an Input on load but InputOutput on save,
    // and New has an empty load-side name, so it appears only on the save side.
    [RSavedProcedure("JOBUTILS.Job_Save", CallLoad = false)]
    [RLoadProcedure("JOBUTILS.Job_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("i40name", "p_sNAME", "Name")]
    [RSavedClassProperty("i40scde", "p_nSCDE", "ApplicationStateID")]
    [RSavedClassProperty("i40obtp", "p_nOBTP", "TypeID")]

    #endregion

    /// <summary>
    /// Базовый класс регламентных задания
    /// </summary>
    public abstract class RBaseScheduleTask : RBusinessObject
    {
        #region Поля

        /// <summary>
        /// Stays null until ScheduleCollection is first read. NeedToSave and VirtSave test this
        /// field, so a schedule that was never read is never saved.
        /// </summary>
        private RObjectScheduleCollection objScheduleCollection;

        private decimal? nOracleJobID;

        private string sOracleJobName;

        private DateTime? dtLastWorkTime;

        private DateTime? dtNextWorkTime;

        private string sReportName;

        private string sReportParameters;

        /// <summary>
        /// Raw bit mask behind every flag property. Each flag getter reads one bit of it through
        /// FlagsEnumeration.
        /// </summary>
        private decimal nFlags;

        private RScheduleTaskFlags enumScheduleTaskFlags;

        private decimal? nTypicalOperationId;

        private decimal? nOperatorId;

        /// <summary>
        /// Cached user resolved from nOperatorId. It is reset whenever OperatorId is assigned, and
        /// the workplace, department, criteria report and tree caches below follow the same
        /// pattern.
        /// </summary>
        private IUser objOperator;

        private decimal? nWorkplaceId;

        private IWorkstation objWorkplace;

        private decimal? nDepartmentId;

        private IDepartment objDepartment;

        private string sCriteriaReportName;

        private CydaLixReport objCriteriaReport;

        private decimal? nCriteriaTreeId;

        private RConditionTree objCriteriaTree;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Базовый конструктор
        /// </summary>
        public RBaseScheduleTask()
        {

        }

        #endregion

        #region Методы

        /// <summary>
        /// Возвращает массив параметров отчета
        /// </summary>
        public List<NamedValue> GetParameterCollection()
        {
            // Parses a string such as "From=1;To=5" into two items. A null or empty
            // ReportParametersString returns an empty list without splitting.
            List<NamedValue> lstCollection = new List<NamedValue>();

            if (!string.IsNullOrEmpty(this.ReportParametersString))
            {
                string[] parameterSeparators = new string[] { ";" };
                string[] strParameterList;

                // StringSplitOptions.None keeps empty segments, so "A=1;" yields an empty second
                // item, which the length check below then skips.
                strParameterList = this.ReportParametersString.Split(parameterSeparators, StringSplitOptions.None);

                foreach (string strItem in strParameterList)
                {
                    string[] valueSeparators = new string[] { "=" };
                    // Items without "=" are skipped; text after a second "=" is dropped.
                    string[] strTrans = strItem.Split(valueSeparators, StringSplitOptions.None);

                    // The text after '=' is passed as the first NamedValue argument and the text
                    // before it as the second, so "From=1" gives "1" and "From".
                    if (strTrans.Length > 1)
                        lstCollection.Add(new NamedValue(strTrans[1], strTrans[0]));
                }
            }

            return lstCollection;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Расписание
        /// </summary>
        public RObjectScheduleCollection ScheduleCollection
        {
            get
            {
                // The collection is built with this task as owner and loaded once. Later reads
                // return the same instance, with any unsaved edits still in it.
                if (this.objScheduleCollection == null)
                {
                    this.objScheduleCollection = new RObjectScheduleCollection(this);
                    this.objScheduleCollection.Load();
                }

                return this.objScheduleCollection;
            }
        }

        /// <summary>
        /// Идентификатор Oracle JOB'а
        /// </summary>
        [RSavedProperty("i40jbid", "p_nJBID", SavedOraType = DbParameterType.Number,
                        SavedDirection = ParameterDirection.InputOutput)]
        protected decimal? OracleJobID
        {
            get
            {
                // CheckLoad runs before every read of a saved field in this class, so the value is
                // read only after that call.
                this.CheckLoad();
                return this.nOracleJobID;
            }
            set
            {
                this.nOracleJobID = value;
                this.NotifyPropertyChanged(() => this.OracleJobID);
            }
        }

        /// <summary>
        /// Имя ORACLE Job для регл. задания
        /// </summary>
        [RSavedProperty("i40jbnm", "p_sJBNM", SavedOraType = DbParameterType.NVarchar2,
                        SavedDirection = ParameterDirection.InputOutput, SavedSize = 30)]
        protected string OracleJobName
        {
            get
            {
                this.CheckLoad();
                return this.sOracleJobName;
            }
            set
            {
                this.sOracleJobName = value;
                this.NotifyPropertyChanged(() => this.OracleJobName);
            }
        }

        /// <summary>
        /// Время последненго выполнения
        /// </summary>
        [RSavedProperty("LAST_DATE", "")]
        public DateTime? LastWorkTime
        {
            // LAST_DATE and NEXT_DATE have an empty save-side name and private setters, so code
            // outside this class can only read these times.
            get
            {
                this.CheckLoad();
                return this.dtLastWorkTime;
            }
            private set
            {
                this.dtLastWorkTime = value;
                this.NotifyPropertyChanged(() => this.LastWorkTime);
            }
        }

        /// <summary>
        /// Время следующего запуска
        /// </summary>
        [RSavedProperty("NEXT_DATE", "")]
        public DateTime? NextWorkTime
        {
            get
            {
                this.CheckLoad();
                return this.dtNextWorkTime;
            }
            private set
            {
                this.dtNextWorkTime = value;
                this.NotifyPropertyChanged(() => this.NextWorkTime);
            }
        }

        /// <summary>
        /// Короткое имя отчета
        /// </summary>
        [RSavedProperty("i40rpnm", "p_sRPNM")]
        public virtual string ReportName
        {
            get
            {
                this.CheckLoad();
                return sReportName;
            }
            // This base setter raises no notification. RScheduleTask overrides it to drop its
            // cached report and announce Report.
            protected set
            {
                sReportName = value;
            }
        }

        /// <summary>
        /// Параметры отчета
        /// </summary>
        [RSavedProperty("i40rppm", "p_sRPPM")]
        public string ReportParametersString
        {
            get
            {
                this.CheckLoad();
                return this.sReportParameters;
            }
            set
            {
                this.sReportParameters = value;
                this.NotifyPropertyChanged(() => this.ReportParametersString);
            }
        }

        /// <summary>
        /// The setter stores the raw value, refreshes the typed copy and announces only IsLogging.
        /// Subclasses override it to announce their own flag properties. The per-flag setters write
        /// through FlagsEnumeration instead, so they do not pass through this setter.
        /// </summary>
        [RSavedProperty("i40flgs", "p_nFLGS")]
        protected virtual decimal Flags
        {
            get
            {
                this.CheckLoad();
                return this.nFlags;
            }

            set
            {
                this.nFlags = value;
                enumScheduleTaskFlags = (RScheduleTaskFlags)nFlags;

                this.NotifyPropertyChanged(() => this.IsLogging);
            }
        }

        /// <summary>
        /// Набор меток регламентного задания
        /// </summary>
        protected virtual RScheduleTaskFlags FlagsEnumeration
        {
            get
            {
                // Goes through the virtual Flags getter, so CheckLoad runs before the bits are
                // read.
                return (RScheduleTaskFlags)Flags;
            }
            set
            {
                // Writes nFlags directly, skipping the Flags setter and its notifications. Every
                // flag property therefore raises its own notification after assigning here.
                nFlags = (decimal)value;
            }
        }

        /// <summary>
        /// Признак логирования
        /// </summary>
        public bool IsLogging
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet(FlagsEnumeration, RScheduleTaskFlags.Logging);
            }
            set
            {
                // Only the Logging bit changes. Every other bit of the mask keeps its current
                // value.
                if (value)
                    FlagsEnumeration = BitUtility.BitSet(FlagsEnumeration, RScheduleTaskFlags.Logging);
                else
                    FlagsEnumeration = BitUtility.BitClear(FlagsEnumeration, RScheduleTaskFlags.Logging);

                this.NotifyPropertyChanged(() => this.IsLogging); ;
            }
        }

        /// <summary>
        /// Запрет перезапуска
        /// </summary>
        public bool IsProhibitionOfRestart
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet(FlagsEnumeration, RScheduleTaskFlags.ProhibitionOfRestart);
            }
            set
            {
                if (value)
                    FlagsEnumeration = BitUtility.BitSet(FlagsEnumeration, RScheduleTaskFlags.ProhibitionOfRestart);
                else
                    FlagsEnumeration = BitUtility.BitClear(FlagsEnumeration, RScheduleTaskFlags.ProhibitionOfRestart);

                this.NotifyPropertyChanged(() => this.IsProhibitionOfRestart);
            }
        }

        /// <summary>
        /// Признак подтверждения запуска из меню клиента
        /// </summary>
        [RValidateProperty()]
        public bool IsConfirmLaunch
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet(FlagsEnumeration, RScheduleTaskFlags.ConfirmLaunch);
            }
            set
            {
                if (value)
                    FlagsEnumeration = BitUtility.BitSet(FlagsEnumeration, RScheduleTaskFlags.ConfirmLaunch);
                else
                    FlagsEnumeration = BitUtility.BitClear(FlagsEnumeration, RScheduleTaskFlags.ConfirmLaunch);

                this.NotifyPropertyChanged(() => this.IsConfirmLaunch);
                // IsStartOnClient is announced as well because validation links the two flags:
                // confirmation is allowed only together with client start.
                this.NotifyPropertyChanged(() => this.IsStartOnClient);
            }
        }

        /// <summary>
        /// Признак запуска оп клиенту (в противном случае на сервере)
        /// </summary>
        [RValidateProperty()]
        public virtual bool IsStartOnClient
        {
            get
            {
                this.CheckLoad();
                return BitUtility.BitGet(FlagsEnumeration, RScheduleTaskFlags.StartOnClient);
            }
            set
            {
                // Client start clears operator, workplace, department and logging, which
                // VirtCheckValue requires only for server start. Server start clears the confirm
                // bit, so this setter does not itself leave server start combined with
                // confirmation.
                if (value)
                {
                    FlagsEnumeration = BitUtility.BitSet(FlagsEnumeration, RScheduleTaskFlags.StartOnClient);

                    // Going through the public setters also nulls the stored IDs and raises their
                    // own notifications.
                    this.Operator = null;
                    this.Workplace = null;
                    this.Department = null;
                    this.IsLogging = false;
                }
                else
                {
                    FlagsEnumeration = BitUtility.BitClear(FlagsEnumeration, RScheduleTaskFlags.StartOnClient);
                    // IsConfirmLaunch raises both notifications itself, and they are raised again
                    // below.
                    this.IsConfirmLaunch = false;
                }

                this.NotifyPropertyChanged(() => this.IsConfirmLaunch);
                this.NotifyPropertyChanged(() => this.IsStartOnClient);
            }
        }

        /// <summary>
        /// Идентификатор запланированной операции
        /// </summary>
        [RSavedProperty("i40optp", "p_nOPTP")]
        protected virtual decimal? TypicalOperationId
        {
            get
            {
                this.CheckLoad();
                return this.nTypicalOperationId;
            }
            set
            {
                this.nTypicalOperationId = value;
            }
        }

        /// <summary>
        /// Идентификатор выполняющего пользователя
        /// </summary>
        [RSavedProperty("i40emid", "p_nEMID")]
        protected decimal? OperatorId
        {
            get
            {
                this.CheckLoad();
                return this.nOperatorId;
            }
            set
            {
                this.nOperatorId = value;
                // The cache is dropped so the next Operator read resolves the new ID.
                this.objOperator = null;
                this.NotifyPropertyChanged(() => this.Operator);
            }
        }

        /// <summary>
        /// Выполняющий пользователь
        /// </summary>
        [RValidateProperty()]
        public IUser Operator
        {
            get
            {
                if (this.objOperator == null)
                {
                    // With a null ID the lifted >= yields false, so only a non-negative stored ID
                    // is looked up. Otherwise null is returned and nothing is cached, so the next
                    // read tests again.
                    if (this.OperatorId >= 0 && this.OperatorId != null)
                        this.objOperator = RUser.GetUser(OperatorId.Value);
                }

                return this.objOperator;
            }
            set
            {
                this.objOperator = value;

                // The setter writes nOperatorId directly rather than through OperatorId, so the
                // object just assigned stays cached. A null user clears the ID.
                if (this.objOperator != null)
                    this.nOperatorId = this.objOperator.ID;
                else
                    this.nOperatorId = null;

                this.NotifyPropertyChanged(() => this.Operator);
            }
        }

        /// <summary>
        /// Идентификатор рабочего места
        /// </summary>
        [RSavedProperty("i40ofid", "p_nOFID")]
        protected decimal? WorkplaceId
        {
            get
            {
                this.CheckLoad();
                return this.nWorkplaceId;
            }
            set
            {
                this.nWorkplaceId = value;
                this.objWorkplace = null;
                this.NotifyPropertyChanged(() => this.Workplace);
            }
        }

        /// <summary>
        /// Рабочее место
        /// </summary>
        [RValidateProperty()]
        public IWorkstation Workplace
        {
            get
            {
                if (this.objWorkplace == null)
                {
                    // Same rule as Operator: a lookup happens only for a non-null, non-negative
                    // ID.
                    if (this.WorkplaceId >= 0 && this.WorkplaceId != null)
                        this.objWorkplace = RWorkstation.GetWorkstation(WorkplaceId.Value);
                }

                return this.objWorkplace;

            }
            set
            {
                this.objWorkplace = value;

                // As with Operator, the field is written directly so the assigned workstation is
                // not discarded.
                if (this.objWorkplace != null)
                    this.nWorkplaceId = this.objWorkplace.ID;
                else
                    this.nWorkplaceId = null;

                this.NotifyPropertyChanged(() => this.Workplace);
            }
        }

        /// <summary>
        /// Идентификатор подразделения
        /// </summary>
        [RSavedProperty("i40owid", "p_nOWID")]
        protected decimal? DepartmentId
        {
            get
            {
                this.CheckLoad();
                return this.nDepartmentId;
            }
            set
            {
                this.nDepartmentId = value;
                this.objDepartment = null;
                this.NotifyPropertyChanged(() => this.Department);
            }
        }

        /// <summary>
        /// Подразделение
        /// </summary>
        [RValidateProperty()]
        public IDepartment Department
        {
            get
            {
                if (this.objDepartment == null)
                {
                    if (this.DepartmentId >= 0 && this.DepartmentId != null)
                        this.objDepartment = RDepartment.GetDepartment(this.DepartmentId.Value);
                }

                return this.objDepartment;
            }
            set
            {
                this.objDepartment = value;

                // A null department clears the stored ID, which fails the server-start check in
                // VirtCheckValue.
                if (this.objDepartment != null)
                {
                    this.nDepartmentId = this.objDepartment.ID;
                }
                else
                {
                    this.nDepartmentId = null;
                }

                this.NotifyPropertyChanged(() => this.Department);
            }
        }

        /// <summary>
        /// Имя типового отчета для формирования критерия
        /// </summary>
        [RSavedProperty("i40crep", "p_sCREP")]
        protected string CriteriaReportName
        {
            get
            {
                this.CheckLoad();
                return this.sCriteriaReportName;
            }
            set
            {
                this.sCriteriaReportName = value;
                // Only the cached report is reset here. The current criteria tree and its ID are
                // left unchanged.
                this.objCriteriaReport = null;
                this.NotifyPropertyChanged(() => this.CriteriaReport);
            }
        }

        /// <summary>
        /// Типовой отчет для формирования критерия
        /// </summary>
        public CydaLixReport CriteriaReport
        {
            get
            {
                // A blank or whitespace-only name returns null with no lookup. If GetReport
                // returns null, the cache stays empty and the lookup repeats on the next read.
                if (this.objCriteriaReport == null && !string.IsNullOrWhiteSpace(this.CriteriaReportName))
                {
                    objCriteriaReport = CydaLixReport.GetReport(this.CriteriaReportName);
                }

                return this.objCriteriaReport;
            }
            set
            {
                this.objCriteriaReport = value;

                // A null report stores an empty name rather than null, and CriteriaReport then
                // resolves to null because the name is blank.
                if (this.objCriteriaReport != null)
                {
                    this.sCriteriaReportName = this.objCriteriaReport.ShortName;
                }
                else
                {
                    this.sCriteriaReportName = string.Empty;
                }

                // Changing the report discards the current tree through the CriteriaTree setter,
                // which unsubscribes it and clears nCriteriaTreeId. The next CriteriaTree read
                // then creates a fresh tree if a report is set.
                this.CriteriaTree = null;

                this.NotifyPropertyChanged(() => this.CriteriaReport);
            }
        }

        /// <summary>
        /// Идентификатор объекта критерия "Дерево условий"
        /// </summary>
        [RSavedProperty("i40ctre", "p_nCTRE")]
        protected decimal? CriteriaTreeId
        {
            get
            {
                this.CheckLoad();
                return this.nCriteriaTreeId;
            }
            set
            {
                this.nCriteriaTreeId = value;
                this.objCriteriaTree = null;
                this.NotifyPropertyChanged(() => this.CriteriaTree);
            }
        }

        /// <summary>
        /// Объект дерева условий 
        /// </summary>
        public RConditionTree CriteriaTree
        {
            get
            {
                if (this.objCriteriaTree == null)
                {
                    // This test is > 0, while Operator, Workplace and Department accept 0. An ID
                    // of 0 or null falls through to the report branch.
                    if (this.CriteriaTreeId > 0 && this.CriteriaTreeId != null)
                    {
                        objCriteriaTree = RBusinessObjectFactory.Current.GetObject(this.CriteriaTreeId, typeof(RConditionTree)) as RConditionTree;
                    }
                    else if (this.CriteriaReport != null)
                    {
                        // With no stored tree but with a criteria report, a new tree is created
                        // and marked New, so NeedToSave and VirtSave pick it up. With neither,
                        // null is returned and the check is repeated on the next read.
                        objCriteriaTree = RBusinessObjectFactory.Current.CreateObject(typeof(RConditionTree)) as RConditionTree;
                        objCriteriaTree.New = true;
                    }

                    // The subscription lets CriteriaTree_PropertyChanged copy the tree's ID into
                    // nCriteriaTreeId whenever the tree reports an ID change.
                    if (this.objCriteriaTree != null)
                        (this.objCriteriaTree as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(this.CriteriaTree_PropertyChanged);
                }

                return this.objCriteriaTree;
            }
            set
            {
                // Отписываемся от событий
                if (this.objCriteriaTree != null)
                    (this.objCriteriaTree as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(this.CriteriaTree_PropertyChanged);

                // The old tree is unsubscribed first, so it can no longer overwrite this task's
                // tree ID.
                this.objCriteriaTree = value;

                // Подписываемся на события
                if (this.objCriteriaTree != null)
                {
                    (this.objCriteriaTree as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(this.CriteriaTree_PropertyChanged);

                    // The ID is copied now, and the handler copies it again on any later ID change
                    // of the tree.
                    this.nCriteriaTreeId = this.objCriteriaTree.ID;
                }
                else
                {
                    this.nCriteriaTreeId = null;
                }

                this.NotifyPropertyChanged(() => this.CriteriaTree);
            }
        }

        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// По изменению свойства объекта критерия (ID объекта) установливает
        /// это значение для выгры
        /// </summary>
        private void CriteriaTree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ID changes are handled. The field is written directly, so neither the cached
            // tree nor its subscription is touched and no notification is raised.
            if (e.PropertyName == "ID")
            {
                this.nCriteriaTreeId = this.objCriteriaTree.ID;
            }
        }

        #endregion

        /// <summary>
        /// Виртуальный метод проверки корректности вводимого значения свойства
        /// </summary>
        /// <param name="propName">Проверяемое свойство</param>
        /// <param name="propValue">Проверяемое значение</param>
        /// <returns>проверка корректности вводимого значения свойства</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Errors are appended to the base result. propName is compared case-insensitively, and
            // only the first matching branch runs, so each call checks one rule group.
            IErrorCollection objErrors = base.VirtCheckValue(propName, propValue);

            if (String.Compare(propName, "Name", true) == 0)
            {
                if (string.IsNullOrEmpty(this.Name))
                {
                    objErrors.Add(new RError("TEXT", "Не указано наименование регламента"));
                }
            }
            else if (String.Compare(propName, "IsStartOnClient", true) == 0 ||
                String.Compare(propName, "IsConfirmLaunch", true) == 0)
            {
                // For example, setting IsConfirmLaunch to true while server start is selected
                // makes a check of either property report this error.
                if (this.IsStartOnClient == false && this.IsConfirmLaunch == true)
                {
                    objErrors.Add(new RError("TEXT", "Подтверждать запуск можно только в случае старта на клиенте"));
                }
            }
            else if (String.Compare(propName, "Operator", true) == 0)
            {
                // Operator, workplace and department are required only for server start. With
                // client start these three checks pass even when the values are null.
                if (this.IsStartOnClient == false && this.Operator == null)
                {
                    objErrors.Add(new RError("TEXT", "Выберите оператора, под которым будет исполняться регламетное задание"));
                }
            }
            else if (String.Compare(propName, "Workplace", true) == 0)
            {
                if (this.IsStartOnClient == false && this.Workplace == null)
                {
                    objErrors.Add(new RError("TEXT", "Выберите рабочее место, на котором будет исполняться регламетное задание"));
                }
            }
            else if (String.Compare(propName, "Department", true) == 0)
            {
                if (this.IsStartOnClient == false && this.Department == null)
                {
                    objErrors.Add(new RError("TEXT", "Выберите подразделение, в котором будет исполняться регламетное задание"));
                }
            }

            return objErrors;
        }

        /// <summary>
        /// Признак необходимости сохранения объекта
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // The cached fields are tested, not the properties, so asking whether to save
                // never creates or loads a tree or schedule collection.
                if (base.NeedToSave)
                    return true;

                if (this.objCriteriaTree != null && this.objCriteriaTree.NeedToSave)
                    return true;

                if (this.objScheduleCollection != null && this.objScheduleCollection.Changed)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Сохранение объекта
        /// </summary>
        /// <param name="pConnection"></param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The tree is saved before the task. If that save changes the tree's ID, the handler
            // copies it into nCriteriaTreeId before the task's own row is written.
            if (this.objCriteriaTree != null && this.objCriteriaTree.NeedToSave)
            {
                this.objCriteriaTree.Save(pConnection);
            }

            base.VirtSave(pConnection);

            // Schedules are written after the task's own save, and only if the collection was read
            // and has changed.
            if (this.objScheduleCollection != null && this.objScheduleCollection.Changed)
                this.objScheduleCollection.Save(pConnection);
        }
    }
}
