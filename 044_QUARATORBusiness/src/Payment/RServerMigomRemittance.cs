/*
 * Server-side remittance that maps the base class's payer, recipient, bank and staff fields onto
 * two RProviderRemittanceContractor objects and onto users and a department fetched on demand.
 * Payer and Recipient are created lazily after CheckLoad. Their Client and PointOfService objects
 * back every code, name, country and bank property. Bank addresses travel as a four-part
 * comma-separated string through ParseBankAddress and CreateBankAddress. Saving writes the payer
 * client, then the recipient client, then the remittance itself. An exception whose collection
 * holds only warnings does not stop saving; any other is rethrown. NeedToSave also reports pending
 * changes in either loaded client.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Address;
using QUARATOR.External_System;

namespace QUARATOR.Business.Payment
{
	/// <summary>
	/// RServerMigomRemittance - serverside implementation
	/// </summary>
	public class RServerMigomRemittance: Payment.RBaseValidatedRemittance
	{
		#region Конструкторы
		/// <summary>
		/// Создает новый объект RServerMigomRemittance
		/// </summary>
		public RServerMigomRemittance()
		{
			Initialize();
		}
		/// <summary>
		/// Создает новый объект RServerMigomRemittance
		/// с заданным идентификатором и типом
		/// </summary>
		/// <param name="p_nID">ID</param>
		/// <param name="p_nType">Тип</param>
		public RServerMigomRemittance(decimal p_nID, long p_nType) : base(p_nID, p_nType)
		{
			Initialize();
		}
		/// <summary>
		/// Создает объект RServerMigomRemittance
		/// с заданным ID
		/// </summary>
		/// <param name="p_nID"></param>
		public RServerMigomRemittance(decimal p_nID) : base(p_nID)
		{
			Initialize();
		}
		#endregion
		#region Инициализация

		private void Initialize()
		{
			// Every constructor goes through Initialize, so this flag starts false whichever
			// overload is used.
			NeedUserValidate = false;
		}

		/// <summary>
		/// Заполняет объект из базы данных
		/// </summary>
		public virtual void LoadAll()
		{
			// Loads the remittance only once, then fully loads both clients. The Payer and
			// Recipient getters also call CheckLoad before returning.
			if (!IsLoad) Load();
			Payer.Client.LoadAll();
			Recipient.Client.LoadAll();
		}


		#endregion	
		
		//плательщик 
		private RProviderRemittanceContractor objPayer;

		/// <summary>
		/// Плательщик
		/// </summary>
		public RProviderRemittanceContractor Payer
		{
			get
			{ 
				// CheckLoad runs before the lazy creation, so reading the payer first brings the
				// remittance up to date. If no contractor was loaded, an empty one is created, so
				// this getter does not return null.
				CheckLoad();
				if ( objPayer == null )
				{
					objPayer = new RProviderRemittanceContractor();
				}
				return objPayer; 
			}
			set
			{
				objPayer = value;
				NotifyPropertyChanged("Payer");
			}
		}

		/// <summary>
		/// Код плательщика
		/// </summary>
		protected override decimal? DCOD
		{
			get
			{
				return Payer.Client.ID;
			}
			set
			{
				// A null code is ignored and leaves the current client in place. A non-null code
				// fetches an RHistoricalClient by that ID and sets IsCreateNewIfLoadFail on it.
				if(value != null)
				{
                    Payer.Client = RBusinessObjectFactory.Current.GetObject(value.Value, typeof(RHistoricalClient)) as RHistoricalClient;
					Payer.Client.IsCreateNewIfLoadFail = true;
				}
			}
		}

		protected override long? DBST
		{
			get
			{
				return Payer.Client.TypeID;
			}
		}

		/// <summary>
		/// Дата рождения плательщика
		/// </summary>
		protected override DateTime? PayerBithDate
		{
			get
			{
				return Payer.Client.BITH;
			}
		}

		/// <summary>
		/// Место рождения плательщика
		/// </summary>
		protected override string PayerBithPlace
		{
			get
			{
				return Payer.Client.BithPlace;
			}
		}

		/// <summary>
		/// Страна гражданства плательщика
		/// </summary>
		protected override ICountry PayerCountry
		{
			get
			{
				return Payer.Client.Citizenship;
			}
		}

		/// <summary>
		/// Фамилия/Имя/Отчество плательщика
		/// </summary>
		public override string PayerFIO
		{
			get
			{
				return Payer.GetDenomination();
			}
		}

		/// <summary>
		/// ИНН плательщика
		/// </summary>
		public override string PayerINN
		{
			get
			{
				return Payer.Client.INN;
			}
		}

		/// <summary>
		/// БИК банка плательщика
		/// </summary>
		protected override string BankPayerBIC
		{
			get
			{
				// The payer bank "BIC" is the point-of-service ID rendered as text.
				return Convert.ToString(Payer.PointOfService.ID);
			}
			set
			{
				// Null or empty input is ignored. Otherwise the text goes through
				// Convert.ToDecimal, so "105" sets ID 105 and non-numeric text such as "abc"
				// throws FormatException.
				if (value != null && value != String.Empty)
				{
					Payer.PointOfService.ID = Convert.ToDecimal(value);
				}
			}
		}

		/// <summary>
		/// Корсчет банка плательщика
		/// </summary>
		protected override string BankPayerLoroAccount
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Наименование банка плательщика
		/// </summary>
		protected override string BankPayerName
		{
			get
			{
				return Payer.PointOfService.Name;
			}
			set
			{
				Payer.PointOfService.Name = value;
			}
		}

		/// <summary>
		/// Местоположение банка плательщика
		/// </summary>
		protected override string BankPayerSWIFT
		{
			get
			{
				return Payer.PointOfService.Code;
			}
			set
			{
				Payer.PointOfService.Code = value;
			}
		}

		/// <summary>
		/// Адрес банка плательщика
		/// </summary>
		protected override string BankPayerAddress
		{
			get
			{
				// The getter joins the address parts with CreateBankAddress; the setter splits
				// text back into them with ParseBankAddress.
				return CreateBankAddress(Payer.PointOfService.ProviderAddress);
			}
			set
			{
				ParseBankAddress(value, Payer.PointOfService.ProviderAddress);
			}
		}

		/// <summary>
		/// Страна банка плательщика
		/// </summary>
		protected override RCountry BankPayerCountry
		{
			get
			{
				return Payer.PointOfService.ProviderAddress.Country;
			}
			set
			{
				Payer.PointOfService.ProviderAddress.Country = value;
			}
		}

		private RProviderRemittanceContractor objRecipient;

		/// <summary>
		/// Получатель
		/// </summary>
		public RProviderRemittanceContractor Recipient
		{
			get
			{ 
				CheckLoad();
				if ( objRecipient == null )
				{
					objRecipient = new RProviderRemittanceContractor();
				}
				return objRecipient; 
			}
			set
			{
				objRecipient = value;
				NotifyPropertyChanged("Recipient");
			}
		}

		/// <summary>
		/// Код получателя
		/// </summary>
		protected override decimal? CCOD
		{
			get
			{
				return Recipient.Client.ID;
			}
			set
			{
				if(value != null)
				{
					// Same rule as DCOD: null keeps the current recipient client, and a value
					// loads a new one by ID.
					Recipient.Client = RBusinessObjectFactory.Current.GetObject(value.Value, typeof(RHistoricalClient)) as RHistoricalClient;
					Recipient.Client.IsCreateNewIfLoadFail = true;
				}
			}
		}

		protected override long? CBST
		{
			get
			{
				return Recipient.Client.TypeID;
			}
		}

		/// <summary>
		/// Фамилия/Имя/Отчество получателя
		/// </summary>
		public override string RecipientFIO
		{
			get
			{
				return Recipient.GetDenomination();
			}
		}

		/// <summary>
		/// ИНН получателя
		/// </summary>
		public override string RecipientINN
		{
			get
			{
				return Recipient.Client.INN;
			}
			set
			{
				Recipient.Client.INN = value;
			}
		}

		/// <summary>
		/// Страна гражданства получателя
		/// </summary>
		protected override ICountry RecipientCountry
		{
			get
			{
				return Recipient.Client.Citizenship;
			}
			set
			{
				Recipient.Client.Citizenship = value;
			}
		}

		protected override RemittanceRecipientType RecipientType
		{
			get
			{
				return Recipient.Type;
			}
			set
			{
				Recipient.Type = value;
			}
		}

		/// <summary>
		/// БИК банка получателя
		/// </summary>
		protected override string BankRecipientBIC
		{
			get
			{
				// Unlike the payer's getter, this one uses ToString instead of Convert.ToString;
				// the setter applies the same null/empty and numeric rules.
				return Recipient.PointOfService.ID.ToString();
			}
			set
			{
				if (value != null && value != String.Empty)
				{
					Recipient.PointOfService.ID = Convert.ToDecimal(value);
				}
			}
		}

		/// <summary>
		/// Корсчет банка получателя
		/// </summary>
		protected override string BankRecipientLoroAccount
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Наименование банка получателя
		/// </summary>
		protected override string BankRecipientName
		{
			get
			{
				return Recipient.PointOfService.Name;
			}
			set
			{
				Recipient.PointOfService.Name = value;
			}
		}

		/// <summary>
		/// Местоположение банка получателя
		/// </summary>
		protected override string BankRecipientSWIFT
		{
			get
			{
				return Recipient.PointOfService.Code;
			}
			set
			{
				Recipient.PointOfService.Code = value;
			}
		}

		/// <summary>
		/// Адрес банка получателя
		/// </summary>
		protected override string BankRecipientAddress
		{
			get
			{
				return CreateBankAddress(Recipient.PointOfService.ProviderAddress);
			}
			set
			{
				ParseBankAddress(value, Recipient.PointOfService.ProviderAddress);
			}
		}

		/// <summary>
		/// Страна банка получателя
		/// </summary>
		protected override RCountry BankRecipientCountry
		{
			get
			{
				return Recipient.PointOfService.ProviderAddress.Country;
			}
			set
			{
				Recipient.PointOfService.ProviderAddress.Country = value;
			}
		}

		private RUser objCreator;

		/// <summary>
		/// Исполнитель
		/// </summary>
		public RUser Creator
		{
			get
			{
				// Reads base.CreatorID rather than the override. The override derives its value
				// from Creator, so using it here would make the two getters call each other
				// without end.
				if (objCreator == null && base.CreatorID != null)
				{
					objCreator = RBusinessObjectFactory.Current.GetObject(base.CreatorID.Value, typeof(RUser)) as RUser;
				}
				return objCreator;
			}
			set
			{
				objCreator = value;
				NotifyPropertyChanged("Creator");
			}
		}

		/// <summary>
		/// Идентифыикатор исполнителя
		/// </summary>
		protected override decimal? CreatorID
		{
			get
			{
				if (Creator == null)
				{
					return null;
				}
				return Creator.ID;
			}
			set
			{
				// Stores the new ID in the base and drops the cached user, so the next read of
				// Creator fetches the user for the new ID.
				base.CreatorID = value;
				Creator = null;
			}
		}

		private IDepartment objDepartment;

		/// <summary>
		/// Департамент исполнения документа
		/// </summary>
		public IDepartment Department
		{
			get
			{
				if (objDepartment == null)
				{
					// Fetched once by DepartmentID and cached. A later change to DepartmentID
					// alone does not refresh the cache.
					objDepartment = RBusinessObjectFactory.Current.GetObject(DepartmentID, typeof(IDepartment)) as IDepartment;
				}
				return objDepartment;
			}
			set
			{
				objDepartment = value;
				// Copies the department's ID back so DepartmentID matches the cached object. This
				// expects a non-null department, because its ID is read.
				this.DepartmentID = objDepartment.ID;
			}
		}

		private RUser objInspector;

		/// <summary>
		/// Инспектор
		/// </summary>
		public RUser Inspector
		{
			get
			{
				// Unlike Creator, this getter calls CheckLoad before resolving the user from
				// base.InspectorID.
				CheckLoad();
				if (objInspector == null)
				{
					if (base.InspectorID != null)
					{
						objInspector = RBusinessObjectFactory.Current.GetObject(base.InspectorID.Value, typeof(RUser)) as RUser;
					}
				}
				return objInspector;
			}
			set
			{
				objInspector = value;
			}
		}

		/// <summary>
		/// Идентификатор инспектора
		/// </summary>
		protected override decimal? InspectorID
		{
			get
			{
				if (Inspector == null)
				{
					return null;
				}
				return Inspector.ID;
			}
			set
			{
				base.InspectorID = value;
				// Clears only the cache, with no change notification; the next read resolves the
				// inspector from the new ID.
				objInspector = null;
			}
		}

		public override bool NeedToSave
		{
			get
			{
				if (base.NeedToSave)
					return true;
				// Uses the fields, not the properties, so this check neither triggers loading nor
				// creates empty contractors.
				if (objPayer != null && objPayer.Client != null
					&& objPayer.Client.NeedToSave)
					return true;
				if (objRecipient != null && objRecipient.Client != null
					&& objRecipient.Client.NeedToSave)
					return true;
				return false;
			}
		}

		#region Реализация методов базового класса
		/// <summary>
		/// Реализация события при изменении нового объекта
		/// </summary>
		protected override void OnNewChanged()
		{
			base.OnNewChanged();
			// The New flag is passed down to both clients only once the remittance is loaded.
			if (IsLoad)
			{
				if (Payer != null && Payer.Client != null)
					Payer.Client.New = New;
				if (Recipient != null && Recipient.Client != null)
					objRecipient.Client.New = New;
			}
		}

		/// <summary>
		/// Реализация удаления объекта из базы данных
		/// </summary>
		/// <param name="pConnection">Соединение с БД</param>
		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			RErrorCollection lcl_errors = new RErrorCollection();
			base.VirtDelete(pConnection);
		}

		/// <summary>
		/// Реализация сохранения объекта в базе данных
		/// </summary>
		/// <param name="pConnection">Соединение с БД</param>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// Clients are saved before the remittance. An exception made only of warnings is added
			// to lcl_errors and saving continues; any other exception is rethrown, and the later
			// steps are skipped.
			RErrorCollection lcl_errors = new RErrorCollection();
			try
			{
				Payer.Client.Save(pConnection);
			}
			catch(RGeneralException ex)
			{
				if(ex.ErrorCollection.ContainsOnlyWarnings)
				{
					lcl_errors.AddRange(ex.ErrorCollection);
				}
				else
				{
					throw ex;
				}
			}
			try
			{
				Recipient.Client.Save(pConnection);
			}
			catch(RGeneralException ex)
			{
                if (ex.ErrorCollection.ContainsOnlyWarnings)
                {
                    lcl_errors.AddRange(ex.ErrorCollection);
                }
                else
                {
                    throw ex;
                }
            }
            // The remittance record is written only when New or Changed. The two client Save calls
            // above run regardless of these flags.
            if (New || Changed)
			{
				try
				{
					base.VirtSave(pConnection);
			    }
				catch(RGeneralException ex)
				{
					if(ex.ErrorCollection.ContainsOnlyWarnings)
					{
						lcl_errors.AddRange(ex.ErrorCollection);
					}
					else
					{
						throw ex;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Заполняет адрес банка из переданной строки
		/// </summary>
		/// <param name="bankAddressString">Строка адреса</param>
		/// <param name="bankAddress">Адрес</param>
		protected void ParseBankAddress(string bankAddressString, RAddress bankAddress)
		{
			// Exactly four comma-separated parts fill Region, Area, City and PopulationAggregate
			// in that order, so "R,A,C,P" sets all four. Any other count stores the whole text in
			// PopulationAggregate; for example, "Minsk" goes there unchanged.
			string[] lcl_addressStrings = bankAddressString.Split(new char[] { ',' });
			if (lcl_addressStrings.Length !=4)
			{
				bankAddress.PopulationAggregate.Name = bankAddressString;
				return;
			}
			for (int i=0; i < lcl_addressStrings.Length; i++)
			{
				switch (i)
				{
					case 0:
						{
						bankAddress.Region.Name = lcl_addressStrings[i];
						break;
						}
					case 1:
						{
						bankAddress.Area.Name = lcl_addressStrings[i];
						break;
						}
					case 2:
						{
						bankAddress.City.Name = lcl_addressStrings[i];
						break;
						}
					case 3:
						{
						bankAddress.PopulationAggregate.Name = lcl_addressStrings[i];
						break;
						}
				}
			}
		}

		/// <summary>
		/// Возвращает строку содержащую адрес банка
		/// </summary>
		/// <param name="bankAddress">Адрес банка</param>
		/// <returns>Строка</returns>
		protected string CreateBankAddress(RAddress bankAddress)
		{
			// Builds the four-part form that ParseBankAddress reads. A missing Area or City adds
			// an empty slot only when something precedes it. For example, Region "R", no Area,
			// City "C" and PopulationAggregate "P" give "R,,C,P", which parses back into four
			// parts. With no Region and only Area "A" and City "C", the result is "A,C,", which
			// splits into three parts and would be stored whole as PopulationAggregate.
			string res = string.Empty;
			if (bankAddress.Region != null && bankAddress.Region.Name != string.Empty)
			{
				res = bankAddress.Region.Name + ",";
			}
			if (bankAddress.Area != null && bankAddress.Area.Name != string.Empty)
			{
				res += bankAddress.Area.Name + ",";
			}
			else
			{
				if (res != string.Empty)
				{
					res += ",";
				}
			}
			if (bankAddress.City != null && bankAddress.City.Name != string.Empty)
			{
				res += bankAddress.City.Name + ",";
			}
			else
			{
				if (res != string.Empty)
				{
					res += ",";
				}
			}
			if (bankAddress.PopulationAggregate != null && bankAddress.PopulationAggregate.Name != string.Empty)
			{
				res += bankAddress.PopulationAggregate.Name;
			}
			return res;
		}

		private RAnyService objProviderService = null;
		/// <summary>
		/// Сервис провайдера
		/// </summary>
		public RAnyService ProviderService
		{
			get
			{
				// Looked up once from TypeID and cached; a later change to TypeID does not refresh
				// it.
				if (objProviderService == null)
				{
					objProviderService = RAnyService.GetProviderServiceByMeta(TypeID);
				}
				return objProviderService;
			}
		}
	}
}
