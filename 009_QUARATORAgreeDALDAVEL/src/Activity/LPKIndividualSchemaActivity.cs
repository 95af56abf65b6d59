namespace QUARATOR.Agree.DALDAVEL.Activity
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Agree.Agree;
    using QUARATOR.Agree.DALDAVEL.Application.Presentations;
    using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using System.Windows;

    /// <summary>
    /// Индивидуальная схема расчета дат выполнения регламентных действий
    /// </summary>
    internal class LPKIndividualSchemaActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public LPKIndividualSchemaActivity(IScriptState scriptState) : base(scriptState) { }

        #region Property

        /// <summary>
        /// Created lazily so ReadOnly is never null when OnStarting reads IsNull.
        /// </summary>
        NumberWrapper nReadOnly;

        /// <summary>
        /// Режим активности (False - работа на экране схемы (добавление, редактирование, удаление периода действия схемы, True - выбор схемы)) 
        /// </summary>
        [ActivityParameter(AlternativeName = "ТолькоПросмотр")]
        public NumberWrapper ReadOnly
        {
            get
            {
                if (nReadOnly == null)
                {
                    nReadOnly = new NumberWrapper();
                }
                return nReadOnly;
            }
            set
            {
                nReadOnly = value;
            }
        }

        /// <summary>
        /// Идентификатор кредитного договора
        /// </summary>
        NumberWrapper nAgreeID;
        /// <summary>
        /// When this parameter is absent, OnStarting takes the agreement from the single operation
        /// document.
        /// </summary>
        [ActivityParameter(AlternativeName = "КодДоговора")]
        public NumberWrapper AgreeID
        {
            get { return nAgreeID; }
            set { nAgreeID = value; }
        }

        #endregion

        #region методы

        /// <summary>
        ///  Метод возвращает ссылку на представление
        /// </summary>
        protected override IView OnGetView()
        {
            return new LPKSchemaView();
        }

        /// <summary>
        /// Метод возвращает ссылку на модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new LPKSchemaViewModel(this);
        }

        /// <summary>
        /// Метод инициализации
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Loaded once and cast to RCreditAgreeBase below, so the agreement must be a credit
            // agreement.
            RBaseAgree agree;

            // проверка на наличие одного доккумента
            if (this.ScriptState.OperationDocuments.Count > 1)
            {
                // Terminate does not return from this method, so the steps below still run after
                // this error.
                this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                base.Terminate();
            }

            // если параметр ReadOnly не задан, присваиваем  ему значение по умолчанию = 0

            if (this.ReadOnly.IsNull)
            {
                // Default here is 0, the editing mode, unlike LPKSchemaActivity where the default
                // is 1.
                this.ReadOnly.Value = 0;
            }
            // The parameter has no lazy getter, so AgreeID is null here when the script omits
            // it.
            if (this.AgreeID == null || this.AgreeID.IsNull || this.AgreeID.Value == null)
            {
                if (this.ScriptState.OperationDocuments.Count == 1)
                {
                    // The identifier comes from the operation document only when exactly one is
                    // present.
                    AgreeID = new NumberWrapper(ScriptState.OperationDocuments[0].PrimaryObjectID);
                }
            }
            // With no agreement found, both errors are added; GetAgree below still runs
            // afterwards.
            if(this.AgreeID == null || this.AgreeID.Value == null)
            {
                this.ScriptState.AddError("TEXT", "Не задан договор!");
                this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                base.Terminate();
            }

            // Value.Value unwraps the nullable identifier and throws if it is still empty.
            agree = RBaseAgree.GetAgree(AgreeID.Value.Value);

            // устанавливаем режим Работа на странице выбора схем и выбираем существующую схему (если это не новый кредитный договор)
            if (this.ReadOnly.Value == 0)
            {
                // A scheme identifier of 0 means the agreement has no grace-period scheme, so a
                // new one is created instead.
                if (((RCreditAgreeBase)agree).GracePeriodSchemeID != 0)
                {
                    (this.ViewModel as LPKSchemaViewModel).EditMode = ViewModelEditMode.Modify;
                    (this.ViewModel as LPKSchemaViewModel).LPKSchema = new RLPKSchema(((RCreditAgreeBase)agree).GracePeriodSchemeID);
                    (this.ViewModel as LPKSchemaViewModel).LPKSchema.Agreement = agree;
                }
                else
                {
                    // создаем новую схему
                    (this.ViewModel as LPKSchemaViewModel).EditMode = ViewModelEditMode.New;
                    (this.ViewModel as LPKSchemaViewModel).LPKSchema = new RLPKSchema(true);
                    (this.ViewModel as LPKSchemaViewModel).LPKSchema.Agreement = agree;

                    // устанавливаем наименование объекта
                    (this.ViewModel as LPKSchemaViewModel).LPKSchema.Name = "Схема расчёта дат ЛПК для договора " + agree.Name + " (" + agree.ID + ") (операция создания " + this.ScriptState.OPID + ")";
                }
            }
            // устанавливаем режим просмотра и выбираем схему
            else
            {
                (this.ViewModel as LPKSchemaViewModel).EditMode = ViewModelEditMode.View;

                // In view mode a missing scheme only adds an error; no scheme object is assigned
                // to the view model.
                if (((RCreditAgreeBase)agree).GracePeriodSchemeID != 0)
                {
                    (this.ViewModel as LPKSchemaViewModel).LPKSchema = new RLPKSchema(((RCreditAgreeBase)agree).GracePeriodSchemeID);
                    (this.ViewModel as LPKSchemaViewModel).LPKSchema.Agreement = agree;
                }
                else
                {
                    // The name is concatenated directly before "не задана" with no space between
                    // them.
                    this.ScriptState.AddError("TEXT", "Схема ЛПК для договора " + agree.Name + "не задана!"); ;
                }
            }
            (this.ViewModel as LPKSchemaViewModel).IsVisibileAgreeTab = System.Windows.Visibility.Visible;
            // Base start runs after the view model has been fully prepared.
            base.OnStarting(activityParameters);
        }
        #endregion
    }
}
