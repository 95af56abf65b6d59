/*
 * Keeps a special payment record that is loaded, saved and deleted through the stored procedures
 * named in its attributes, and links it to a source remittance or communal payment through SEID
 * and RefferenceType. Every stored-property getter calls CheckLoad before it reads its field, and
 * every setter raises change notifications. GetBySEID asks a service for the record's ID and type
 * code, then has the object factory build and load the matching object. RGISPayment and
 * RIdentPayment fix TypeID in their constructors. RGISPayment also builds payer IDs, checks the
 * UIN, decides when an unfinished record is trimmed, and adds or removes zero-valued parameters
 * @3, @5, @6 and @7 in a parameter collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Budget;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Core;

namespace QUARATOR.Business.Payment
{
	#region RSpecialPayment

	/// <summary>Реализует специальный платеж</summary>
	[RSavedClassProperty("n63stat", "p_nSTAT", "ApplicationStateID")]
	[RSavedClassProperty(".", "p_nNew", "New")]
	[RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Number,
		SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
	[RSavedClassProperty("n63obtp", "p_nOBTP", "TypeID", DeleteName = "")]
	[RSavedProcedure("REMITTANCE.GISPayment_Save", CallLoad = false)]
	[RDeleteProcedure("REMITTANCE.GISPayment_Delete", AutoAddErrorParam = false)]
	[RLoadProcedure("REMITTANCE.GISPayment_GetCRS")]
	public class RSpecialPayment : RBusinessObject
	{
		#region Fields

		/// <summary>Тип последнего действия по платежу</summary>
		private int m_nLastActionType;

		/// <summary>Айдишник документа источника</summary>
		private decimal m_nSEID = 0m;

		/// <summary>Платёжный документ</summary>
		private IObject m_objPayment = null;

		/// <summary>Вид основания платежа</summary>
		private int m_nRefferenceType;

		/// <summary>Системный идентификатор</summary>
		private string m_sSystemIdentifier = null;

		/// <summary>
		/// Payer identifier, filled by RGISPayment.CalculatePayerID; the getter turns null into an
		/// empty string, and RGISPayment.IsDeleted treats empty or "0" as unfilled.
		/// </summary>
		private string m_sPayerID = null;

		/// <summary>УИН</summary>
		private string m_sSupplierBillID = null;

		/// <summary>Дата обращения о печати</summary>
		private DateTime? m_dRequestDate = null;

		/// <summary>Дата ответа о печати</summary>
		private DateTime? m_dResponseDate = null;

		/// <summary>Код последней ошибки при печати квитанции</summary>
		private string m_sErrorCode = null;

		/// <summary>Параметр последней ошибки при печати квитанции</summary>
		private string m_sErrorParam = null;

		/// <summary>Айдишник распоряжения</summary>
		private decimal? m_nLegalPaymentID = null;
		#endregion

		#region Constructors

		public RSpecialPayment(decimal id)
			: base(id)
		{
			// Runs after base(id); SystemIdentifier is virtual, so in RGISPayment this assignment
			// goes through the override's setter.
			Initialization();
		}

		public RSpecialPayment()
		{
			Initialization();
		}

		#endregion

		#region Properties

		/// <summary>Системный идентификатор</summary>
		[RSavedProperty("N63SYID", "p_sSYID", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.VarChar, SavedSize = 32)]
		public virtual string SystemIdentifier
		{
			get
			{
				CheckLoad();
				// CheckLoad runs first so a stored value wins; null is then replaced by an empty
				// string, so callers get empty rather than null.
				if(string.IsNullOrEmpty(m_sSystemIdentifier))
					m_sSystemIdentifier = string.Empty;
				return m_sSystemIdentifier;
			}
			set
			{
				m_sSystemIdentifier = value;
				NotifyPropertyChanged("SystemIdentifier");
			}
		}

		/// <summary>Иден</summary>
		[RSavedProperty("N63PAID", "p_sPAID")]
		public string PayerID
		{
			get
			{
				CheckLoad();
				if(string.IsNullOrEmpty(m_sPayerID))
					m_sPayerID = string.Empty;
				return m_sPayerID;
			}
			set
			{
				m_sPayerID = value;
				NotifyPropertyChanged("PayerID");
			}
		}

		/// <summary>УИН клиента/застрахованного</summary>
		[RSavedProperty("N63SBID", "p_sSBID")]
		public string SupplierBillID
		{
			get
			{
				CheckLoad();
				if(string.IsNullOrEmpty(m_sSupplierBillID))
					m_sSupplierBillID = string.Empty;
				return m_sSupplierBillID;
			}
			set
			{
				m_sSupplierBillID = value;
				NotifyPropertyChanged("SupplierBillID");
				// IsActial is declared only in RGISPayment and is derived from SupplierBillID, so
				// its name is notified here as well.
				NotifyPropertyChanged("IsActial");
			}
		}

		/// <summary>Код последней ошибки при печати квитанции</summary>
		[RSavedProperty("N63ERRC", "p_sERRC")]
		public string ErrorCode
		{
			get
			{
				CheckLoad();
				if(string.IsNullOrEmpty(m_sErrorCode))
					m_sErrorCode = string.Empty;
				return m_sErrorCode;
			}
			set
			{
				m_sErrorCode = value;
				NotifyPropertyChanged("ErrorCode");
			}
		}

		/// <summary>Параметр ошибки при печати квитанции</summary>
		[RSavedProperty("N63ERRP", "p_sERRP")]
		public string ErrorParam
		{
			get
			{
				CheckLoad();
				if(string.IsNullOrEmpty(m_sErrorParam))
					m_sErrorParam = string.Empty;
				return m_sErrorParam;
			}
			set
			{
				m_sErrorParam = value;
				NotifyPropertyChanged("ErrorParam");
			}
		}

		/// <summary>Вид основания платежа</summary>
		[RSavedProperty("N63TPRF", "p_nTPRF")]
		internal int IntRefferenceType
		{
			get
			{
				CheckLoad();
				return m_nRefferenceType;
			}
			set
			{
				m_nRefferenceType = value;
				NotifyPropertyChanged("IntRefferenceType");
				// RefferenceType is a typed view over this int, so listeners of either name are
				// told.
				NotifyPropertyChanged("RefferenceType");
			}
		}
		public RSpecialSourceDocPaymentTypes RefferenceType
		{
			// The cast has no range check: a stored number with no enum member comes back as an
			// unnamed enum value.
			get { return (RSpecialSourceDocPaymentTypes)IntRefferenceType; }
			set
			{
				IntRefferenceType = (int)value;
			}
		}

		/// <summary>Тип последнего действия по платежу</summary>
		[RSavedProperty("N63CHST", "p_nCHST")]
		internal int IntLastActionType
		{
			get
			{
				CheckLoad();
				return m_nLastActionType;
			}
			set
			{
				m_nLastActionType = value;
				NotifyPropertyChanged("IntLastActionType");
			}
		}
		public RSpecialPaymentLastAction LastActionType
		{
			// Same plain cast as RefferenceType; any stored int passes through unchanged.
			get { return (RSpecialPaymentLastAction)IntLastActionType; }
			set
			{
				IntLastActionType = (int)value;
			}
		}

		/// <summary>Идентификатор документа-источника</summary>
		[RSavedProperty("N63SEID", "p_nSEID")]
		internal decimal SEID
		{
			get
			{
				CheckLoad();
				// With no linked document, the stored ID is used. With one, its ID wins unless it
				// is 0: stored 10 and document ID 0 give 10, while document ID 25 gives 25.
				if(m_objPayment == null)
					return m_nSEID;

				return ((IBDObjectReference)m_objPayment).ID == 0 ? m_nSEID : ((IBDObjectReference)m_objPayment).ID;
			}
			set
			{
				m_nSEID = value;
				// Clears the cached document so the next Payment read loads it again by the new
				// ID; a null value doesn't change m_nSEID in that setter.
				Payment = null;
				NotifyPropertyChanged("SEID");
				NotifyPropertyChanged("Payment");
			}
		}

		/// <summary>Платёжный документ</summary>
		public IObject Payment
		{
			get
			{
				// Loads lazily and only for the two known reference kinds with SEID > 0; in every
				// other case Payment stays null.
				if(m_objPayment == null)
				{
					if(RefferenceType == RSpecialSourceDocPaymentTypes.Remittance && (this.SEID > 0))
					{
						// The factory returns the remittance by the source ID, and it is loaded at
						// once so callers see its data.
						m_objPayment = RBusinessObjectFactory.Current.GetObject(SEID, typeof(RBaseRemittance)) as RBaseRemittance;
						m_objPayment.Load();
					}
					else
						if(RefferenceType == RSpecialSourceDocPaymentTypes.Communal && (this.SEID > 0))
						{
							m_objPayment = RBusinessObjectFactory.Current.GetObject(SEID, typeof(RBaseCommunalPayment)) as RBaseCommunalPayment;
							m_objPayment.Load();
						}
				}
				return m_objPayment;
			}
			set
			{
				m_objPayment = value;
				// Copies the document's ID into the stored field, so SEID still gives that ID
				// after the cached object is cleared.
				if(m_objPayment != null)
					m_nSEID = m_objPayment.ID;
				NotifyPropertyChanged("Payment");
			}
		}

		/// <summary>Дата обращения о печати</summary>
		[RSavedProperty("N63RQDT", "p_dtRQDT")]
		public DateTime? RequestDate
		{
			get
			{
				CheckLoad();
				return m_dRequestDate;
			}
			set
			{
				m_dRequestDate = value;
				NotifyPropertyChanged("RequestDate");
			}
		}

		/// <summary>Дата ответа о печати</summary>
		[RSavedProperty("N63RSDT", "p_dtRSDT")]
		public DateTime? ResponseDate
		{
			get
			{
				CheckLoad();
				return m_dResponseDate;
			}
			set
			{
				m_dResponseDate = value;
				NotifyPropertyChanged("ResponseDate");
			}
		}

		/// <summary>Айдишник распоряжения</summary>
		[RSavedProperty("N63LPID", "p_nLPID")]
		internal decimal? LegalPaymentID
		{
			get
			{
				CheckLoad();
				return m_nLegalPaymentID;
			}
			set
			{
				m_nLegalPaymentID = value;
				NotifyPropertyChanged("LegalPaymentID");
			}
		}

		/// <summary>Нужно ли удалить последнее действие</summary>
		public bool IsDeleteLastAction { get; private set; }

		/// <summary>
		/// Cached once it is set, including the sysdate fallback; the SEID and Payment setters do
		/// not reset it.
		/// </summary>
		private DateTime? paymentCreationDate = null;
		/// <summary>Дата создания платежа, по которому формируется документ, либо текущая дата, если платежа нет, то есть на него нет ссылки</summary>
		public DateTime? PaymentCreationDate
		{
			get
			{
				CheckLoad();
				if(!paymentCreationDate.HasValue)
				{
					// Reads the creation date from the linked document whose kind matches
					// RefferenceType; a missing document leaves the value empty.
					if(RefferenceType == RSpecialSourceDocPaymentTypes.Remittance)
					{
						RBaseRemittance remittance = this.Payment as RBaseRemittance;
						paymentCreationDate = remittance == null ? (DateTime?)null : remittance.CreateDate;
					}
					else
						if(RefferenceType == RSpecialSourceDocPaymentTypes.Communal)
						{
							RBaseCommunalPayment communalPayment = this.Payment as RBaseCommunalPayment;
							paymentCreationDate = communalPayment == null ? (DateTime?)null : communalPayment.CreationDate;
						}
				}
				if(!paymentCreationDate.HasValue)
					paymentCreationDate = REnvironment.Current.SystemPreferences.DBSysdate;
				return paymentCreationDate;
			}
		}

		#endregion

		#region Methods

		private void Initialization()
		{
			// Uses the setters, so each start value also raises a change notification.
			SystemIdentifier = string.Empty;
			PayerID = string.Empty;
			SupplierBillID = string.Empty;
		}

		/// <summary>Загружает платеж по идентификатору документа-источника</summary>
		/// <param name="p_nSEID">Идентификатор документа-источника</param>
		public static RSpecialPayment GetBySEID(decimal p_nSEID, RSpecialSourceDocPaymentTypes p_Type = RSpecialSourceDocPaymentTypes.Remittance)
		{
			decimal nID = 0m;
			long nObtp = 0;
			RSpecialPayment specialPayment = null;
			// When p_nSEID is zero or negative, no database call is made and null is returned.
			if(p_nSEID > 0)
			{
				// A pooled provider is taken only for this lookup and is disposed by the using
				// block.
				using(IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					// The service maps the source ID and reference kind to the record's ID and
					// type code; an ID of 0 means no record exists.
					RGetBudgetOBID services = new RGetBudgetOBID(p_nSEID, (int)p_Type);
					services.Execute(saveProvider);
					nID = services.OBID;
					nObtp = services.OBTP;
				}
			}
			if(nID > 0)
			{
				// The type code decides which class the factory builds, which lets
				// RGISPayment.GetBySEID cast the result to its own type.
				specialPayment = RBusinessObjectFactory.Current.GetObject(nID, nObtp) as RSpecialPayment;
				specialPayment.Load();
			}
			return specialPayment;
		}

		public virtual void SaveInVirtualTables(IRSaveProvider pConnection)
		{
			// The service reads this object's properties and runs on the connection the caller
			// passes in and still owns.
			RGISPaymentSaveVirtualService service = new RGISPaymentSaveVirtualService(this);
			service.Execute(pConnection);
		}

		public static RSpecialPaymentTypes CheckIsSpecialPayment(IObject payment, RSpecialSourceDocPaymentTypes paymentType)
		{
			// The service decides from the document and its kind which special-payment type
			// applies; it runs with no provider argument.
			RGISPaymentCheckIsBudgetService service = new RGISPaymentCheckIsBudgetService(payment, paymentType);
			service.Execute();
			return service.Result;
		}

		#endregion

		#region implementation of interface IBOUpdatable

		public override bool NeedToSave
		{
			get
			{
				// Any object that is not deleted counts as needing a save, even when nothing
				// changed.
				return base.NeedToSave || !this.Deleted;
			}
		}

		/// <summary>Сохраняет объект в БД</summary>
		protected override void VirtSave(IRSaveProvider provider)
		{
			// Given NeedToSave, this holds for every object that is not deleted; deleted ones are
			// written only when New, Changed or the base flag asks for it.
			if((New || Changed || NeedToSave))
			{
				try
				{
					// Writes the attributed properties through REMITTANCE.GISPayment_Save; the
					// flag below is cleared only after a save that raised no exception.
					SavedPropColl.Save(this, provider);
					IsDeleteLastAction = false;
				}
				catch(RGeneralException ex)
				{
					// When the errors are only warnings, they are copied to the provider and the
					// save carries on, but IsDeleteLastAction keeps its old value; any real error
					// is rethrown.
					if(ex.ErrorCollection.ContainsOnlyWarnings)
						provider.ErrorCollection.AddRange(ex.ErrorCollection);
					else
						throw;
				}
			}
		}

		/// <summary>Удаляет объект в БД</summary>
		protected override void VirtDelete(IRSaveProvider provider)
		{
			// The base delete runs first, so the flag is set only if it does not throw.
			base.VirtDelete(provider);
			IsDeleteLastAction = true;
		}
		#endregion
	}

	#endregion RSpecialPayment

	#region RGISPayment

	/// <summary>Реализует платёж ГИС за информацию</summary>
	public class RGISPayment : RSpecialPayment
	{
		#region Fields

		#endregion

		#region Contructors

		public RGISPayment(decimal id)
			: base(id)
		{
			Initialization();
		}

		public RGISPayment()
		{
			Initialization();
		}
		#endregion

		#region Methods

		private void Initialization()
		{
			// Runs after the base constructor, so this type code replaces any value the base set.
			TypeID = 792;
		}

		/// <summary>Формирует ид плательщика</summary>
		/// <param name="client">Клиент</param>
		/// <param name="metod">Способ формирования</param>
		public void CalculatePayerID(INatural client, RGetBudgetPayerIDMetods metod)
		{
			// The service builds the ID from the client and the chosen method; the result is only
			// assigned and not saved.
			RGetBudgetPayerID services = new RGetBudgetPayerID(client, metod);
			services.Execute();
			this.PayerID = services.PayerID;
		}

		/// <summary>Формирует ПИН плательщика - юр.лица</summary>
		/// <param name="legal">Юр.лицо</param>
		/// <param name="metod">Способ формирования</param>
		public void CalculatePayerID(ILegal legal, RGetBudgetPayerIDMetods metod)
		{
			// Same as the client overload, but for a legal entity.
			RGetBudgetPayerID services = new RGetBudgetPayerID(legal, metod);
			services.Execute();
			this.PayerID = services.PayerID;
		}

		/// <summary>Загружает платеж по идентификатору документа-источника</summary>
		/// <param name="p_nSEID">Идентификатор документа-источника</param>
		new public static RGISPayment GetBySEID(decimal p_nSEID, RSpecialSourceDocPaymentTypes p_Type = RSpecialSourceDocPaymentTypes.Remittance)
		{
			// If the record is missing or is a different subclass, the as-cast gives null and a
			// new object is created.
			RGISPayment gisPayment = RSpecialPayment.GetBySEID(p_nSEID, p_Type) as RGISPayment;
			if(gisPayment == null)
			{
				// A new object is marked New and starts as Formed with a Registration action. SEID
				// is not set here, so the caller has to link the source document.
				gisPayment = RBusinessObjectFactory.Current.CreateObject(typeof(RGISPayment)) as RGISPayment;
				gisPayment.New = true;
				gisPayment.RefferenceType = p_Type;
				gisPayment.Status = GISPaymentState.Formed;
				gisPayment.LastActionType = RSpecialPaymentLastAction.Registration;
			}
			return gisPayment;
		}

		/// <summary>
        /// Проверка ее по контрольному разряду делается на сохранении нового объекта, 
        /// поэтому метод проверяет для свойства SupplierBillID контрольный разряд
        /// </summary>
        public bool CheckSupplierBillID()
        {
            // The service checks the control digit of SupplierBillID and returns the result
            // without saving.
            RGISPaymentCheckUINService service = new RGISPaymentCheckUINService(this);
            service.Execute();
            return service.Result;
        }

        #region Implementation RBaseObject

        /// <summary>Проверяет, заполнено ли поле</summary>
        /// <param name="p_sField">Значение поля</param>
        private bool IsFilled(string p_sField)
        {
            // "0" counts as empty because this class's SystemIdentifier getter puts "0" in place
            // of an empty value.
            if(string.IsNullOrEmpty(p_sField) || p_sField == "0")
                return false;
            return true;
        }

        /// <summary>Автообрезание объекта. Возвращает true, если объект можно удалить без ошибок</summary>
        protected override bool IsDeleted()
        {
            // Trims a saved record (ID > 0) that has no payer ID, no system identifier other than
            // "0" and no UIN. For example ID 40, PayerID "", SystemIdentifier "0" and an empty UIN
            // give true.
            if(base.IsDeleted())
                return true;
            // Объект обрезать, если уже завис
            // PayerID означает, что был успешный запрос чего либо и его надо удалить из БД при обрезании.
            // IDSY - если уже пришел ответ на печать квитанции, то его надо удалить из БД при обрезании.
            if((ID > 0) &&
               !IsFilled(PayerID) &&
               !IsFilled(this.SystemIdentifier) &&
               !IsActial)
                return true;
            return false;
        }
        #endregion
       
        #endregion

        #region Properties

        /// <summary>
        /// Идентификатор, полученный в ответе на печать квитанции, либо "0", если он не задан
        /// </summary>
		public override string SystemIdentifier
		{
			get
			{
			CheckLoad();
			// The base getter already turns null into empty, so only an empty value becomes "0".
			// It is stored through the base setter, so a notification is raised from inside the
			// getter.
			if(string.IsNullOrEmpty(base.SystemIdentifier))
				base.SystemIdentifier = "0";
			return base.SystemIdentifier;
			}
			set
			{
				base.SystemIdentifier = value;
				NotifyPropertyChanged("SystemIdentifier");
			}
		}

        /// <summary>
        /// Признак заполненности УИН
        /// </summary>
        public bool IsActial
        {
            get
            {
                // True as soon as SupplierBillID has any text; it is not checked for validity
                // here.
                return !string.IsNullOrEmpty(SupplierBillID);
            }
        }

        /// <summary>
        /// Список 0 для сформированных квитанций для ПРО БПО
        /// </summary>
        private static List<String> objZeros107NPaymentParameters = null;
        /// <summary>
        /// Список 0 для сформированных квитанций для ПРО БПО
        /// </summary>
        private static List<String> Zeros107NPaymentParameter
        {
            get
            {
                // Built on first access and shared by all instances;
                // RemoveZeros107NPaymentParameters and GetAddZeros107NPaymentParameters both use
                // it.
                if(objZeros107NPaymentParameters == null)
                {
                    objZeros107NPaymentParameters = new List<string>();
                    objZeros107NPaymentParameters.Add("@3");
                    objZeros107NPaymentParameters.Add("@5");
                    objZeros107NPaymentParameters.Add("@6");
                    objZeros107NPaymentParameters.Add("@7");
                }
                return objZeros107NPaymentParameters;
            }
        }

		/// <summary>Стадия оплаты</summary>
        public GISPaymentState Status
        {
			get
			{
				// Status is a typed view of ApplicationStateID, which the class attribute saves as
				// the state column.
				return (GISPaymentState)ApplicationStateID;
			}
            set
            {
                ApplicationStateID = (int)value; 
            }
        }

        #endregion

        #region Methods

        /// <summary>Удаляет из распоряжения нули для параметров ПРО(@3,@5,@6,@7)</summary>
        public static void RemoveZeros107NPaymentParameters(RProviderLegalPaymentParameterCollection parameters)
        {
            // Matches are collected first and removed afterwards, because removing items during
            // the foreach would change the collection it enumerates.
            List<RProviderLegalPaymentParameter> removeParameters = new List<RProviderLegalPaymentParameter>();
            foreach(RProviderLegalPaymentParameter parameter in parameters)
            {
                // A parameter is removed only when its name is in the list and its value is
                // exactly "0"; "00" or "0.0" stay.
                if(Zeros107NPaymentParameter.Contains(parameter.Name) && parameter.Value == "0")
                    removeParameters.Add(parameter);
            }
            if(removeParameters.Count > 0)
            {
                foreach(RProviderLegalPaymentParameter parameter in removeParameters)
                    parameters.Remove(parameter);
            }
        }

        /// <summary>Возвращает список нулевых параметров распоряжения для ПРО</summary>
        public static RProviderLegalPaymentParameterCollection GetAddZeros107NPaymentParameters(RProviderLegalPaymentParameterCollection parameters)
        {
            // The result is built on the given collection and linked to the same
            // ProviderLegalPayment, which must not be null.
            RProviderLegalPaymentParameterCollection addParameters = new RProviderLegalPaymentParameterCollection(parameters);
            addParameters.ProviderLegalPayment = parameters.ProviderLegalPayment;
            if(parameters.ProviderLegalPayment.Template != null)
            {
                RProviderLegalPaymentParameter parameter = null;
                foreach(var item in parameters.ProviderLegalPayment.Template.Parameters)
                {
                    // A direct cast, so every template parameter must be an
                    // RTypicalLegalPaymentTemplateParameter or an InvalidCastException is thrown.
                    RTypicalLegalPaymentTemplateParameter templateParameter = (RTypicalLegalPaymentTemplateParameter)item;
                    if(Zeros107NPaymentParameter.Contains(templateParameter.TypicalLegalPaymentParameter.Code))
                    {
                        // For each template parameter whose code is in the list, a parameter with
                        // that code and the value "0" is added; a template with codes @3 and @5
                        // adds two.
                        parameter = new RProviderLegalPaymentParameter(true);
                        parameter.LegalPayment = parameters.ProviderLegalPayment;
                        parameter.Value = "0";
                        parameter.Name = templateParameter.TypicalLegalPaymentParameter.Code;
                        addParameters.Add(parameter);
                    }
                }
            }
            return addParameters;
        }

        #endregion
    }

	#endregion RGISPayment

	#region RIdentPayment

	/// <summary>Реализует платёж Идентификация в ФЦП</summary>
	public class RIdentPayment : RSpecialPayment
	{
		#region Fields

		#endregion

		#region Contructors

		public RIdentPayment(decimal id)
			: base(id)
		{
			Initialization();
		}

		public RIdentPayment()
		{
			Initialization();
		}
		#endregion

		#region Methods

		private void Initialization()
		{
			// Runs after the base constructor, so every RIdentPayment has this type code.
			TypeID = 925;
		}

		#endregion
	}

	#endregion RIdentPayment
}
