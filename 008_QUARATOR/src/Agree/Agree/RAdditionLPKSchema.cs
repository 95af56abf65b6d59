/*
 * Defines the addition to an LPK calculation schema: an RObject whose values are loaded through
 * MOP.LOAD_ADDITION_LPK_SCHEMA and both saved and deleted through MOP.SAVE_ADDITION_LPK_SCHEMA,
 * with attributes binding each property to a procedure parameter. Every property getter calls
 * CheckLoad before returning its field, and every setter raises NotifyPropertyChanged. Two service
 * adapters sit beside it. One asks MOP.EXIST_ADDITION_LPK for the ID of the addition that belongs
 * to a schema, and RLPKSchema uses it on load. The other passes a schema, an agreement and an
 * operation date to HISTORYREF.Correct_GPSI.
 */
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;
namespace QUARATOR.Agree.Agree
{
	/// <summary>
	/// Класс реализует дополнение к схеме расчета ЛПК для расчета ЛПК связанного со схемой события
    /// </summary>
    [RSavedClassProperty("", "IsDeleted", "Deleted", DeleteName = "IsDeleted", SavedOraType = QUARATOR.Common.DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("RecordID", "RecordID", "ID", DeleteName = "RecordID", LoadOraType = QUARATOR.Common.DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = QUARATOR.Common.DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RDeleteProcedure("MOP.SAVE_ADDITION_LPK_SCHEMA", ThisOnly = true, AutoAddErrorParam = true)]
    [RSavedProcedure("MOP.SAVE_ADDITION_LPK_SCHEMA", ThisOnly = true, AutoAddErrorParam = true)]
    [RSavedClassProperty("", "IsNew", "New", DeleteName = "IsNew", SavedOraType = QUARATOR.Common.DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("MOP.LOAD_ADDITION_LPK_SCHEMA", ThisOnly = true)]
    public class RAdditionLPKSchema : QUARATOR.Common.RObject
    {
        /// <summary>
        /// The parameterless constructor is the same as passing false for the new flag; RLPKSchema
        /// uses it when it rebuilds an addition from XML.
        /// </summary>
        public RAdditionLPKSchema() : this(false) { }
        public RAdditionLPKSchema(bool bNew): base(bNew) { }
        /// <summary>
        /// Builds an object for an existing record by its ID; RLPKSchema constructs one this way
        /// and then calls Load when the addition ID it found is greater than zero.
        /// </summary>
        public RAdditionLPKSchema(decimal id) : base(id) { }
        /// <summary>
        /// Takes the ID through the base ID constructor and only then sets New, so an object can
        /// carry a known ID while still being flagged as new.
        /// </summary>
        public RAdditionLPKSchema(decimal id, bool bNew): base(id) 
        {
            New = bNew;
        }

        #region Поля класса

        private decimal _schemaID;
        
        private decimal _startDay;
        
        private string _unitOfTimeMeasureValBind;
        
        private decimal _unitOfTimeMeasureNumBind;
        
        /// <summary>
        /// Nullable, unlike the other numeric fields, so the day difference can stay unset instead
        /// of holding 0.
        /// </summary>
        private decimal? _periodDayDiff;
        
        private decimal _arch; 
      
        #endregion

        #region Реализация интерфейса

        /// <summary>
		/// ИД родительской схемы расчета ЛПК
        /// </summary>
        [RSavedProperty("C53RPSI", "SchemaID", DeleteName = "SchemaID")]
		[RValidateProperty]
        public decimal SchemaID
        {
            get
            {
                // Every getter in this class goes through CheckLoad before it reads its backing
                // field, and every setter writes the field directly without that call.
                CheckLoad();
                return _schemaID;
            }
            set
            {
                _schemaID = value;
                NotifyPropertyChanged(() => SchemaID);
            }
        }
		
		/// <summary>
        /// Начало отсчета для расчета ЛПК в отношении связанного 
        /// договорного штрафа схемой
        /// </summary>
        [RSavedProperty("C53BRPB", "StartDay", DeleteName = "StartDay")]
        public decimal StartDay
        {
            get
            {
                CheckLoad();
                return _startDay;
            }
            set
            {
                _startDay = value;
                NotifyPropertyChanged(() => StartDay);
            }
        }
		
		/// <summary>
        /// Единица измерения переиода для расчета ЛПК в отношении связанного 
        /// договорного штрафа схемой
        /// </summary>
        [RSavedProperty("C53BRUV", "UnitOfTimeMeasureValBind", DeleteName = "UnitOfTimeMeasureValBind")]
        public string UnitOfTimeMeasureValBind
        {
            get
            {
                CheckLoad();
                return _unitOfTimeMeasureValBind;
            }
            set
            {
                _unitOfTimeMeasureValBind = value;
                NotifyPropertyChanged(() => UnitOfTimeMeasureValBind);
            }
        }
		
		/// <summary>
        /// Количество единиц периода для расчета ЛПК в отношении связанного 
        /// договорного штрафа схемой
        /// </summary>
        [RSavedProperty("C53BRUN", "UnitOfTimeMeasureNumBind", DeleteName = "UnitOfTimeMeasureNumBind")]
        public decimal UnitOfTimeMeasureNumBind
        {
            get
            {
                CheckLoad();
                return _unitOfTimeMeasureNumBind;
            }
            set
            {
                _unitOfTimeMeasureNumBind = value;
                NotifyPropertyChanged(() => UnitOfTimeMeasureNumBind);
            }
        }
		
		/// <summary>
        /// Разница с конечной датой платежа (кол-во дней)
        /// </summary>
        [RSavedProperty("C53BRDD", "PeriodDayDiff", DeleteName = "PeriodDayDiff")]
        public decimal? PeriodDayDiff
        {
            get
            {
                CheckLoad();
                return _periodDayDiff;
            }
            set
            {
                _periodDayDiff = value;
                NotifyPropertyChanged(() => PeriodDayDiff);
            }
        }
		
		/// <summary>
        /// Архив
        /// </summary>
        [RSavedProperty("C53_ARH", "Arch", DeleteName = "Arch")]
        public decimal Arch
        {
            get
            {
                CheckLoad();
                return _arch;
            }
            set
            {
                _arch = value;
                NotifyPropertyChanged(() => Arch);
            }
        }
		
		#endregion

        #region Переопределение виртуальных методов

        /// <summary>
        /// Adds class-specific checks to the errors the base returns for the same property; only
        /// "ID" and "SchemaID" are checked here, and any other name returns the base result
        /// unchanged.
        /// </summary>
        protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            QUARATOR.Core.IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {

                case "ID":

                    // An ID of 0 is reported whether or not the object is new, unlike the ID check
                    // in RLPKSchema, which skips new objects.
                    if (ID == 0)
                    {
                        QUARATOR.Core.IError error = new QUARATOR.Common.RError("TEXT", "Идентификатор расширения схемы ЛПК не задан");
                        errors.Add(error);
                    }
                    break;
                case "SchemaID":
                {
                    // SchemaID is the link to the parent schema, and 0 is treated as not set; any
                    // nonzero value, including a negative one, passes.
                    if (SchemaID == 0) {
                        QUARATOR.Core.IError error = new QUARATOR.Common.RError("TEXT", "Идентификатор схемы ЛПК не задан");
                        errors.Add(error);
                    }
                }
                break;
            }

            return errors;
        }

        #endregion
    }

	   /// <summary>
    /// Проверка существования дополнения к схеме расчета ЛПК
    /// </summary>
    [QUARATOR.Common.RServiceName("MOP.EXIST_ADDITION_LPK", AutoAddErrorParam = false, ThisOnly=true)]
    public class ExistAdditionSchemaLPKAdarter : QUARATOR.Common.RExecServiceAdapter
    {
        /// <summary>
        /// Only the schema ID is sent; after Execute, the function's return value lands in Exist,
        /// and RLPKSchema treats a value above 0 as the ID of an addition to load. No error
        /// parameter is added, because AutoAddErrorParam is false.
        /// </summary>
        public ExistAdditionSchemaLPKAdarter(decimal schemaID) {
            SchemaID = schemaID;
        }
		/// <summary>
		/// ИД схемы расчета ЛПК
		/// </summary>
        [QUARATOR.Common.RServiceProperty("SCHEMA_ID")]
		public decimal SchemaID { get; set; }
		/// <summary>
        /// ИД существующего дополнения к схеме расчета ЛПК
        /// </summary>
        [QUARATOR.Common.RServiceProperty("Exist", Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = QUARATOR.Common.DbParameterType.Decimal)]
	    public decimal Exist { get; set; }
    }

	/// <summary>
    /// Сервис корректирует актуальность связи определенной схемы со обтределенным соглашением
    /// </summary>
    [QUARATOR.Common.RServiceName("HISTORYREF.Correct_GPSI", AutoAddErrorParam = false, ThisOnly=true)]
    public class CorrectHistoryLinkSchemaToAgreeAdarter : QUARATOR.Common.RExecServiceAdapter
    {
		/// <summary>
		/// Stores the three values that are sent as PGPSI, PAGID and POPERDAY when the adapter is
		/// executed; the adapter declares no output value.
		/// </summary>
		public CorrectHistoryLinkSchemaToAgreeAdarter(decimal schemaID, decimal agidID, System.DateTime operDate) {
			SchemaID = schemaID;
			AgidID = agidID;
			OperDate = operDate;
		}
		
        [QUARATOR.Common.RServiceProperty("PGPSI")]
        public decimal SchemaID { get; set; }

		[QUARATOR.Common.RServiceProperty("PAGID")]
        public decimal AgidID { get; set; }

		[QUARATOR.Common.RServiceProperty("POPERDAY")]
        public System.DateTime OperDate { get; set; }
    }
}
