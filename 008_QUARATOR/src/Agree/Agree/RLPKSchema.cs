/*
 * Models an LPK calculation schema: an RObject of type SchemaPreferentialPeriodCredit whose fields
 * are loaded through MOP.LOAD_LPK_SCHEMA and saved or deleted through MOP.SAVE_LPK_SCHEMA. It owns
 * at most one RAdditionLPKSchema. That addition's ID is found on load by calling
 * MOP.EXIST_ADDITION_LPK, the addition is fetched lazily on first access, saved right after the
 * schema through the same provider, and nested under an AdditionSchema element in the XML form.
 * The linked agreement is also fetched lazily, from the business object factory, and fetched again
 * when AgreementID no longer matches the cached one.
 */
using System;
using System.Xml;

namespace QUARATOR.Agree.Agree
{
    using QUARATOR.Business.Agree;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata.Reflection;

	/// <summary>
	/// Класс реализует схему расчета ЛПК
    /// </summary>
    [RSavedClassProperty("C52RPSN", "SchemaName", "Name", DeleteName = "SchemaName")]
    [RSavedClassProperty("", "IsDeleted", "Deleted", DeleteName = "IsDeleted", SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("SchemaID", "SchemaID", "ID", DeleteName = "SchemaID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "IsNew", "New", DeleteName = "IsNew", SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("MOP.LOAD_LPK_SCHEMA", ThisOnly = true)]
    [RDeleteProcedure("MOP.SAVE_LPK_SCHEMA", ThisOnly = true, AutoAddErrorParam = true)]
    [RSavedProcedure("MOP.SAVE_LPK_SCHEMA", ThisOnly = true, AutoAddErrorParam = true)]
    public class RLPKSchema : RObject
    {
        /// <summary>
        /// Both constructors that call the base set the type ID, and the other two chain through
        /// them, so every instance carries the SchemaPreferentialPeriodCredit type.
        /// </summary>
        public RLPKSchema(bool bNew) : base(bNew)
        {
            SetTypeID(RObjectStandardTypes.SchemaPreferentialPeriodCredit);
        }

        public RLPKSchema() : this(false) { }

        public RLPKSchema(decimal id) : base(id)
        {
            SetTypeID(RObjectStandardTypes.SchemaPreferentialPeriodCredit);
        }

        /// <summary>
        /// Chains through the ID constructor so that the type ID gets set, then sets New.
        /// </summary>
        public RLPKSchema(decimal id, bool bNew) : this(id)
        {
            New = bNew;
        }

        #region Поля класса

        private decimal _destination;
        
        private string _algorithmDetermStartDay;
        
        private string _unitOfTimeMeasureVal;
        
        private decimal _unitOfTimeMeasureNum;
       
        private decimal? _datum;
        
        private decimal? _dayDiff;
       
        private decimal? _methodCorrectionDate;
        
        private decimal _arch;
     
        private decimal? _durationLimit;
       
        private decimal _agreementID;
        
        /// <summary>
        /// Cache for Agreement; the Agreement getter keeps it in step with _agreementID, while the
        /// AgreementID setter leaves it as it is.
        /// </summary>
        private RBaseAgree _agreement = null;
       
        private decimal _methodCorrectionDateBind;
       
        private decimal? _durationLimitBind;

        /// <summary>
        /// Cache for AdditionSchema; it is filled lazily from _additionSchemaID, by the setter, or
        /// by VirtLoadFromXML.
        /// </summary>
        private RAdditionLPKSchema _additionSchema = null;
        /// <summary>
        /// Not bound to any saved column; only VirtLoad sets it, from the MOP.EXIST_ADDITION_LPK
        /// result, so it stays 0 on an object that was never loaded.
        /// </summary>
        private decimal _additionSchemaID;

        #endregion

        #region Реализация интерфейса

        /// <summary>
		/// Назначение
        /// </summary>
        [RSavedProperty("C52RPSD", "Destination", DeleteName = "Destination")]
        public decimal Destination
        {
            get
            {
                CheckLoad();
                return _destination;
            }
            set
            {
                _destination = value;
                NotifyPropertyChanged(() => Destination);
            }
        }

        /// <summary>
        /// Начало отсчета
        /// </summary>
        [RSavedProperty("C52RPBM", "AlgorithmDetermStartDay", DeleteName = "AlgorithmDetermStartDay")]
        public string AlgorithmDetermStartDay
        {
            get
            {
                CheckLoad();
                return _algorithmDetermStartDay;
            }
            set
            {
                _algorithmDetermStartDay = value;
                NotifyPropertyChanged(() => AlgorithmDetermStartDay);
            }
        }
		
		/// <summary>
        /// Единица измерения периода ЛОД
        /// </summary>
        [RSavedProperty("C52RPUV", "UnitOfTimeMeasureVal", DeleteName = "UnitOfTimeMeasureVal")]
        public string UnitOfTimeMeasureVal
        {
            get
            {
                CheckLoad();
                return _unitOfTimeMeasureVal;
            }
            set
            {
                _unitOfTimeMeasureVal = value;
                NotifyPropertyChanged(() => UnitOfTimeMeasureVal);
            }
        }
		
		/// <summary>
        /// Количество единиц периода ЛОД
        /// </summary>
        [RSavedProperty("C52RPUN", "UnitOfTimeMeasureNum", DeleteName = "UnitOfTimeMeasureNum")]
		[RValidateProperty]
        public decimal UnitOfTimeMeasureNum
        {
            get
            {
                CheckLoad();
                return _unitOfTimeMeasureNum;
            }
            set
            {
                _unitOfTimeMeasureNum = value;
                NotifyPropertyChanged(() => UnitOfTimeMeasureNum);
            }
        }
		
		/// <summary>
        /// Дата
        /// </summary>
        [RSavedProperty("C52RPDM", "Datum", DeleteName = "Datum")]
        public decimal? Datum
        {
            get
            {
                CheckLoad();
                return _datum;
            }
            set
            {
                _datum = value;
                NotifyPropertyChanged(() => Datum);
            }
        }
		
		/// <summary>
        /// Вычитаемое (календ. дней)
        /// </summary>
        [RSavedProperty("C52RPDD", "DayDiff", DeleteName = "DayDiff")]
        public decimal? DayDiff
        {
            get
            {
                CheckLoad();
                return _dayDiff;
            }
            set
            {
                _dayDiff = value;
                NotifyPropertyChanged(() => DayDiff);
            }
        }
		
		/// <summary>
        /// ИД метода включения в расчет
        /// </summary>
        [RSavedProperty("C52RDCM", "MethodCorrectionDate", DeleteName = "MethodCorrectionDate")]
        public decimal? MethodCorrectionDate
        {
            get
            {
                CheckLoad();
                return _methodCorrectionDate;
            }
            set
            {
                _methodCorrectionDate = value;
                NotifyPropertyChanged(() => MethodCorrectionDate);
            }
        }
		
		/// <summary>
        /// Архив
        /// </summary>
        [RSavedProperty("C52_ARH", "Arch", DeleteName = "Arch")]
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
		
		/// <summary>
        /// Предел (количество дней)
        /// </summary>
        [RSavedProperty("C52RPDL", "DurationLimit", DeleteName = "DurationLimit")]
        public decimal? DurationLimit
        {
            get
            {
                CheckLoad();
                return _durationLimit;
            }
            set
            {
                _durationLimit = value;
                NotifyPropertyChanged(() => DurationLimit);
            }
        }
		
		/// <summary>
        /// ИД соглашения
        /// </summary>
        [RSavedProperty("C52AGID", "AgreementID", DeleteName = "AgreementID")]
        public decimal AgreementID
        {
            get
            {
                CheckLoad();
                return _agreementID;
            }
            set
            {
                _agreementID = value;
                NotifyPropertyChanged(() => AgreementID);
                // Agreement is derived from AgreementID, so its listeners are notified too; the
                // cached object is not cleared here, because the getter detects the mismatch on
                // the next read.
                NotifyPropertyChanged(() => Agreement);
            }
        }
		
		/// <summary>
		/// Соглашение 
		/// </summary>
		public RBaseAgree Agreement 
		{ 
			get	
			{
				// && binds tighter than ||, so this fetches when nothing is cached and the ID is
				// positive, or when the cached agreement's ID differs from AgreementID. For
				// example, with agreement 5 cached and AgreementID changed to 7, the next read
				// fetches 7; with no cache and AgreementID 0, the getter returns null.
				if (_agreement == null && AgreementID > 0 || _agreement != null && _agreement.ID != AgreementID)
				{
                    _agreement = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject<RBaseAgree>(AgreementID);
				}
				
				return _agreement;
			}
			set 
			{ 
				// Writes the field directly, bypassing the AgreementID setter, and reads value.ID,
				// so value must not be null; afterwards the cache and the ID agree, and both
				// properties are announced.
				_agreementID = value.ID;
				_agreement = value;
				NotifyPropertyChanged(() => AgreementID);
                NotifyPropertyChanged(() => Agreement);
			}
		}
		/// <summary>
        /// ИД метода включения в расчет для связанного схемой события
        /// </summary>
        [RSavedProperty("C52BDCM", "MethodCorrectionDateBind", DeleteName = "MethodCorrectionDateBind")]
        public decimal MethodCorrectionDateBind
        {
            get
            {
                CheckLoad();
                return _methodCorrectionDateBind;
            }
            set
            {
                _methodCorrectionDateBind = value;
                NotifyPropertyChanged(() => MethodCorrectionDateBind);
            }
        }
		
		/// <summary>
        /// предел (количество дней) для связанного схемой события
        /// </summary>
        [RSavedProperty("C52BPDL", "DurationLimitBind", DeleteName = "DurationLimitBind")]
        public decimal? DurationLimitBind
        {
            get
            {
                CheckLoad();
                return _durationLimitBind;
            }
            set
            {
                _durationLimitBind = value;
                NotifyPropertyChanged(() => DurationLimitBind);
            }
        }

        public RAdditionLPKSchema AdditionSchema
        {
            get {
                // Creates and loads the addition only once; after the cache is set, later reads
                // return it even if AdditionSchemaID changes. An ID of 0, which is what the field
                // holds when no addition was found or before any load, gives null.
                if (_additionSchema == null && AdditionSchemaID > 0) {
                    _additionSchema = new RAdditionLPKSchema(AdditionSchemaID);
                    _additionSchema.Load();
                }

                return _additionSchema;
            }
            set { 
                _additionSchema=value; 
                NotifyPropertyChanged(()=>AdditionSchema);
            }
        }

        /// <summary>
        /// Private and read-only; like the public getters it goes through CheckLoad before
        /// returning the ID that VirtLoad stored.
        /// </summary>
        private decimal AdditionSchemaID
        {
            get
            {
                CheckLoad();
                return _additionSchemaID;
            }
        }

        #endregion

        #region Переопределение виртуальных методов

        /// <summary>
        /// Adds checks on top of the base results: ID 0 is an error only for objects that are not
        /// new, so a new schema may have ID 0; Name must not be null or empty; UnitOfTimeMeasureNum
        /// must not be 0.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            switch (propName) {

                case "ID":

                    if (ID == 0 && !New) {
                        errors.Add(new RError("TEXT", "Не задан идентификатор схемы расчета ЛПК"));
                    }
                    break;

                case "Name":
                    if (string.IsNullOrEmpty(Name)) {
	                    IError err = new RError("TEXT", "Не заданно название схемы расчета ЛПК");
                        errors.Add(err);
                    }
                    break;
                case "UnitOfTimeMeasureNum":
                {
                    // Only zero is rejected here; a negative count passes this check.
                    if (UnitOfTimeMeasureNum == 0) {
                        errors.Add(new RError("TEXT", "Неверно указано количество единиц периода!"));
                    }
                    break;
                }
            }

            return errors;
        }

        protected override void VirtSave(IRSaveProvider pConnection) {
            
            // The schema's own save runs before the addition's; SaveAdditionForBindAction is a
            // separate virtual step, so a subclass can replace how the addition is saved.
            base.VirtSave(pConnection);

            SaveAdditionForBindAction(pConnection);
        }

        protected virtual void SaveAdditionForBindAction(IRSaveProvider pConnection) {
            // Reading AdditionSchema here may first load the addition from the database if only
            // its ID is known, so an addition that was loaded and left unchanged is saved again as
            // well.
            if (AdditionSchema != null) {
                AdditionSchema.Save(pConnection);
            }
        }

        protected override void VirtLoad(IRSaveProvider pConnection) {

            base.VirtLoad(pConnection);

            // Runs after the base load has filled the schema's fields; the _additionSchema cache
            // is not reset, so an addition cached before a reload is still returned afterwards.
            var exist = new ExistAdditionSchemaLPKAdarter(ID);
            exist.Execute(pConnection);
            _additionSchemaID = exist.Exist;
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {

            // XmlDocument.OwnerDocument is null when parent is itself the document, so this
            // fallback covers appending straight to a document.
            XmlDocument doc = (parent.OwnerDocument ?? parent) as XmlDocument;

            XmlNode node = base.VirtAppendToXML(parent);

            // Reading AdditionSchema may load the addition from the database just so it can be
            // serialized.
            if (AdditionSchema != null) {

                XmlElement elem = null;

                // The wrapper element goes under the schema node that the base returned, and the
                // addition writes itself inside it; VirtLoadFromXML reads this same shape back.
                elem = doc.CreateElement("AdditionSchema");
                node.AppendChild(elem);

                AdditionSchema.AppendToXML(elem);
            }

            return node;
            
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            base.VirtLoadFromXML(node);

            // SelectSingleNode with a bare name finds only a direct child called AdditionSchema;
            // its first child is taken as the addition's own node, the one appended inside the
            // wrapper when writing.
            XmlNode childNode = node.SelectSingleNode("AdditionSchema");
            if (childNode != null) {
                RAdditionLPKSchema scheme = new RAdditionLPKSchema();
                scheme.LoadFromXML(childNode.FirstChild);
                // Goes through the setter, so the rebuilt addition replaces any cached one and
                // raises a change notification; when the element is missing, the existing cache
                // stays.
                AdditionSchema = scheme;
            }
        }
        #endregion
       
    }
}
