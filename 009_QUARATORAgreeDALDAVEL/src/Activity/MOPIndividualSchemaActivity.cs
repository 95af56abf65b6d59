namespace QUARATOR.Agree.DALDAVEL.Activity
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Agree.Agree;
    using QUARATOR.Agree.DALDAVEL.Application.Presentations;
    using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Индивидуальная схема расчета МОП
    /// </summary>
    internal class MOPIndividualSchemaActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public MOPIndividualSchemaActivity(IScriptState scriptState) : base(scriptState) { }

        #region Property

        /// <summary>
        /// Lazily created so ReadOnly.IsNull is safe to call in OnStarting.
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
        /// Falls back to the single operation document's primary object when not supplied.
        /// </summary>
        [ActivityParameter(AlternativeName = "КодДоговора")]
        public NumberWrapper AgreeID
        {
            get
            {
                if (nAgreeID == null)
                {
                    nAgreeID = new NumberWrapper();
                }
                return nAgreeID;
            }
            set { nAgreeID = value; }
        }

        #endregion

        #region методы

        /// <summary>
        ///  Метод возвращает ссылку на представление
        /// </summary>
        protected override IView OnGetView()
        {
            return new MOPSchemaView();
        }

        /// <summary>
        /// Метод возвращает ссылку на модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new MOPSchemaViewModel(this);
        }

        /// <summary>
        /// Метод инициализации
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Cast to RCreditAgreeBase below, so it must be a credit agreement.
            RBaseAgree agree;

            // проверка на наличие одного доккумента
            if (this.ScriptState.OperationDocuments.Count > 1)
            {
                // Terminate does not stop this method, so initialization continues after this
                // error.
                this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                base.Terminate();
            }

            // если параметр ReadOnly не задан, присваиваем  ему значение по умолчанию = 0

            if (this.ReadOnly.IsNull)
            {
                // Default 0 opens the scheme screen for editing or creation.
                this.ReadOnly.Value = 0;
            }
            // AgreeID is created lazily, so IsNull is safe to call here.
            if (this.AgreeID.IsNull || this.AgreeID.Value == null)
            {
                if (this.ScriptState.OperationDocuments.Count == 1)
                {
                    // Only an unambiguous single document supplies the agreement.
                    AgreeID = new NumberWrapper(ScriptState.OperationDocuments[0].PrimaryObjectID);
                }
            }
            // Errors are recorded, and Terminate ends initialization here.
            if (this.AgreeID.Value == null)
            {
                this.ScriptState.AddError("TEXT", "Не задан договор!");
                this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                base.Terminate();
            }            

            // The identifier is set at this point.
            agree = RBaseAgree.GetAgree(AgreeID.Value.Value);

            // устанавливаем режим Работа на странице выбора схем и выбираем существующую схему (если это не новый кредитный договор)
            if (this.ReadOnly.Value == 0)
            {
                // A value of 0 means no mandatory-payment scheme yet; unlike the grace-period
                // scheme, an existing one is loaded explicitly.
                if (((RCreditAgreeBase)agree).CompulsoryPaymentSchemeID != 0)
                {
                    (this.ViewModel as MOPSchemaViewModel).EditMode = ViewModelEditMode.Modify;
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema = new RMOPSchema(((RCreditAgreeBase)agree).CompulsoryPaymentSchemeID);
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema.Agree = agree;
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema.Load();
                }
                else
                {
                    // создаем новую схему
                    (this.ViewModel as MOPSchemaViewModel).EditMode = ViewModelEditMode.New;
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema = new RMOPSchema(true);
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema.Agree = agree;

                    // устанавливаем наименование объекта
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema.Name = "Схема расчёта МОП для договора " + agree.Name + " (" + agree.ID + ") (операция создания " + this.ScriptState.OPID + ")";
                }
            }
            // устанавливаем режим просмотра и выбираем схему с указанным ID
            else
            {
                (this.ViewModel as MOPSchemaViewModel).EditMode = ViewModelEditMode.View;

                // In view mode a missing scheme only adds an error; no scheme object is assigned.
                if (((RCreditAgreeBase)agree).CompulsoryPaymentSchemeID != 0)
                {
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema = new RMOPSchema(((RCreditAgreeBase)agree).CompulsoryPaymentSchemeID);
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema.Agree = agree;
                    (this.ViewModel as MOPSchemaViewModel).MOPSchema.Load();
                }
                else
                {
                    // The agreement name runs straight into "не задана" with no space.
                    this.ScriptState.AddError("TEXT", "Схема МОП для договора " + agree.Name + "не задана!"); ;
                }
            }
            // Runs after the view model has been given its mode and scheme.
            base.OnStarting(activityParameters);
        }
        #endregion
    }
}
