/*
 * Models one account of a bank product: an account type and currency, interest schemas and their
 * accrual settings, numbering rules, references to other accounts, packed boolean flags, tariffs
 * and available schemas. Each referenced object is stored as an id field and resolved lazily from
 * RBusinessObjectFactory or RStandardCollectionPull, and the resolved object is dropped whenever
 * its id changes. Setters cascade: changing the account type, currency, a reference flag or the
 * referenced child account clears the settings that depend on it, so incompatible values are not
 * left behind. Statement settings live as XML in ExtendProperties, and three NamedValue checklists
 * are built from that XML and write each tick back into it. A "Cancel" periodicity is kept
 * exclusive with every other choice. Saving first validates the statement choices; VirtSave then
 * clears and rewrites the available schemas and the tariffs, keyed by the currency and account
 * type seen when those collections were first loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.ABS.Interfaces;

using QUARATOR.BankProduct.Product.Service;
using QUARATOR.TypeManager.Common;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;

namespace QUARATOR.BankProduct.Product
{
	/// <summary>
	/// Класс, описывающий счет банковского продукта
	/// </summary>
	/// <remarks>Порядок вызова событий (событие - (вызывает)(может вызывать)(должно вызывать)):
	/// AccountType - (NSBad)(ACTag; ABADr; IBADr)(IBACCr; NSAcc; IBAND)
	/// AccrualInterestPeriodStartMethod - (NSBad)(IPSMDr)(IPUTr)
	/// AccrualInterestPeriodStartMethodID - (NSAcc)()(IPUTr)
	/// AccrualInterestPeriodTimeTypeID - (NSAcc; IPUTr)(IPSMDr)()
	/// AccrualInterestPeriodTimeType - (IPSMDr)(IPUTr)()
	/// AccrualInterestPeriodTimeUnit - (IPSMDr)()()
	/// AccrualInterestStartType - (IPSMDr)(ISINIr)()
	/// AccrualInterestStartDaysOffset - (IPSMDr)()()
	/// AccountClassifierID - (NSAcc)(APTYPr)()
	/// AccountCBClassifier - (APTYPr)()()
	/// AccountInterestMethodAfterContractEndDateID - (?)()()
	/// AccountInterestMethodAfterContractEndDate - (ISINIr)(PSISASr; SISASr)()
	/// AccountInterestMethodAfterContractEndDateBeforeProlongID - (?)()()
	/// AccountInterestMethodAfterContractEndDateBeforeProlong - (ISINIr)(PSISASr; SISASr)()
	/// AccountInterestSchemaAfterContractEndDate - (PSISASr)(?)(PSISBFr)
	/// AccountInterestSchemaIDAfterContractEndDate - (NSAcc)()(PSISASr)
	/// AccountInterestSchemaIDAfterContractEndDateBeforeProlong - (NSAcc)()(PSISBFr)
	/// AccountInterestSchemaIDAfterContractEndDateBeforeProlongID - (?)()()
	/// AccountNumTemplate - (NSAcc)()()
	/// AccountNumberMask - (NSAcc)()()
	/// AccountType - (NSAcc; ACTag; ABADr; IBADr)(IBand; IBACCr)()
	/// ArchiveID - (?)()()
	/// BalanceAccountNumber - (NSAcc; BACC)(AccountII; ReferenceAnotherAgreeAccountType)()
	/// Currency - (NSAcc; IBACCr; IBAND; ACTag; ABADr;IBADr)(IBAND)()
	/// CurrencyID - (NSAcc; IBACCr; IBAND; ACTag; ABADr; IBADr)()()
	/// Flags - (NSBad)()()
	/// FlagsEnumeration - (?)()()
	/// InterestAccountCalcVariant - (?)()()
	/// InterestAccountCalcVariantID - (?)()()
	/// InterestDateCorrectionMethod - (?)()()
	/// InterestDateCorrectionMethodID - (?)()()
	/// InterestPeriodSchemeID - (?)()()
	/// InterestSchemaSelectTree - (NSAcc; ACTag; ABAD; IBADr)()()
	/// InterestSchemaSelectTreeID - (NSAcc)()()
	/// IsAccountForFixingLoanDebtCommission - (?)()()
	/// IsAccountForFixingLoanDebtInterest - (?)()()
	/// IsAccountInterestSchemaFixed - (IBSchFr)()()
	/// IsAccountInterestSchemaStartFromLastPayment - (IPSDr)()()
	/// IsAccountReducedInterestSchemaFixed - (IBSchFr)()()
	/// IsBalanceAccountNumberRefToAccountII - (ACGRr)()()
	/// IsCartAccount - (NSBad)()()
	/// IsDisableLinkSchemaOnOpeningContract - (?)()()
	/// IsExcludingCapitalizedReducedInterest - (?)()()
	/// IsExistsOpenAccounts - (?)()()
	/// IsIncludeProlongDateForAccountInterestSchema - (?)()()
	/// IsIncludeProlongDateForAccountReducedInterestSchema - (?)()()
	/// IsLoanDebtAccount - (?)()()
	/// IsMainAccountLink - (?)()()
	/// IsOverdueLoanDebtAccount - (?)()()
	/// IsReducedAccountInterestSchemaStartFromLastPayment - (?)()()
	/// IsReferenceParentBalanceAccount - (AGROr)(NSAcc)()
	/// IsReferenceParentTypeAccount - (AGROr)(NSAcc)()
	/// IsReferenceToAnotherContractAccount - (?)(ACTag; AAFr; NSAcc)()
	/// Metric - (?)()()
	/// MetricID - (NSAcc)()()
	/// Product - (ACGRr; ACTag)(ACGRr; IBAND; IBACCr; ACGRr; ACFLr; ARHr; AGRTPr; ACTYPr)() !!!
	/// ProductGroupListOtherContract - ?)()()
	/// ProductID - ()()(ACGRr)
	/// ReducedAccountInterestSchema - (DINGr; NSBad; IBand; IBACCr)(DINGr)()
	/// ReducedAccountInterestSchemaID - (NSAcc)()()
	/// ReducedInterestSchemaSelectTree - (NSAcc; ACTag; ABAD; IBADr)()()
	/// ReducedInterestSchemaSelectTreeID - (NSAcc)()()
	/// ReferenceAccountType - (NSAcc; IBand; IBACCr; ACTag; ABADr; IBADr)(NSAcc)(AAFr)
	/// ReferenceAccountTypeID - ()()(NSAcc; IBACCr)
	/// ReferenceAnotherAgreeAccountType - (?)()()
	/// AccountII - (NSBad; ACTag; AAFr; NSAcc)(NSAcc; ACGR)()
	/// ProductGroupListOtherContract - (ACTag; AAFr; NSAcc)()()
	/// TariffCollection - (NSAcc; ACTag; ABADr; IBADr)()() !!!
	/// 
	/// Изменения в коллекции среды счета продукта
	/// AvailableInterestSchemaCollection - (NSAcc; ACTag; ABADr; IBADr; IBand; IBACCr)()() !!!
	/// </remarks>
	[RLoadProcedure("PRODUCT.DUMMY", AutoAddErrorParam=false)]
	[RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
	[RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
	[RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
	[RSavedProcedure("PRODUCT.Account_Save", AutoAddErrorParam=true, ThisOnly=true)]
	[RSavedClassProperty("", "p_bNew", "New")]
	[RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType=DbParameterType.Number, SavedOraType=DbParameterType.Number, LoadDirection=ParameterDirection.Input, SavedDirection=ParameterDirection.InputOutput)]
	[RDeleteProcedure("PRODUCT.Account_Delete", AutoAddErrorParam=true, ThisOnly=true)]
	public class RProductAccount : RObject
	{
		#region Приватные поля

		/// <summary>
		/// Raw XML text of the extended properties. It is the only persisted form;
		/// xmlExtendProperties is a parsed copy, and the setters of ExtendProperties and
		/// ExtendPropertiesXML keep the two in step.
		/// </summary>
		private string sExtendProperties;
		/// <summary>
		/// Parsed cache of sExtendProperties. Null means the next read of ExtendPropertiesXML
		/// parses the text again, or builds a default template when the text is empty.
		/// </summary>
		private XmlDocument xmlExtendProperties;
		/// <summary>
		/// Checklist of statement periodicities built from XML node 156. It stays null until first
		/// read, and is reset to null whenever the XML is replaced so that it is rebuilt.
		/// </summary>
		private ObservableCollection<NamedValue> objPeriodicityStatementsList;
		/// <summary>
		/// Checklist of statement recipients built from XML node 153. Its items write back into the
		/// XML through WhoProvidedStatements_PropertyChanged.
		/// </summary>
		private ObservableCollection<NamedValue> objWhoProvidedStatementsList;
		/// <summary>
		/// Checklist of statement issuing modes built from XML node 123. Its items write back into
		/// the XML through ProcedureIssuingStatements_PropertyChanged.
		/// </summary>
		private ObservableCollection<NamedValue> objProcedureIssuingStatementsList;

		/// <summary>
		/// Идентификатор банковского продукта
		/// </summary>
		private decimal nProductID;
		/// <summary>
		/// Банковский продукт
		/// </summary>
		private RProductBase objProduct;
		/// <summary>
		/// Идентификатор счета
		/// </summary>
		private decimal nAccountTypeID;
		/// <summary>
		/// Счет
		/// </summary>
		private IAccountType objAccountType;
		/// <summary>
		/// Идентификатор схемы процентов на счете
		/// </summary>
		private decimal? nAccountInterestSchemaID;
		/// <summary>
		/// Схема процентов на счете
		/// </summary>
		private IShema objAccountInterestSchema;
		/// <summary>
		/// Период начисления процентов по счету
		/// </summary>
		private decimal? nAccrualInterestPeriodTimeUnit;
		/// <summary>
		/// Идентификатор схемы для пониженных процентов на счете
		/// </summary>
		private decimal? nReducedAccountInterestSchemaID;
		/// <summary>
		/// Схема для пониженных процентов на счете
		/// </summary>
		private IShema objReducedAccountInterestSchema;
		/// <summary>
		/// тип периода начисления процентов по счету
		/// </summary>
		private string sAccrualInterestPeriodTimeTypeID;
		/// <summary>
		/// Тип периода начисления процентов по счету
		/// </summary>
		private RStandardCollectionItem objAccrualInterestPeriodTimeType;
		/// <summary>
		/// Идентификатор типа начала начисления процентов
		/// </summary>
		private decimal? nAccrualInterestStartTypeID;
		/// <summary>
		/// На сколько дней сдвинуть начало начисления процентов
		/// </summary>
		private decimal? nAccrualInterestStartDaysOffset;
		/// <summary>
		/// Фиксированная схема процентов по счету
		/// </summary>
		private decimal? nIsAccountInterestSchemaFixed;
		/// <summary>
		/// Идентификатор счета для которого существует ссылка (Дочерний счет продукта)
		/// </summary>
		private decimal? nReferenceAccountTypeID;
		/// <summary>
		/// Счет для которого существует ссылка (Дочерний счет продукта)
		/// </summary>
		private IAccountType objReferenceAccountType;
		/// <summary>
		/// Ссылка на счет
		/// </summary>
		private decimal nARH;
		/// <summary>
		/// Балансовый номер счета
		/// </summary>
		private string sBalanceAccountNumber;
		/// <summary>
		/// Счет второго порядка
		/// </summary>
		private IAccountingPlanAccount objAccountII;
		/// <summary>
		/// Коллекция отощащенной группы для счета второго порядка другого продукта
		/// </summary>
		private ObservableCollection<RProductGroup> objProductGroupListOtherContract;
		/// <summary>
		/// Групповое имя счета для другого договора
		/// </summary>
		private IAccountType objReferenceAnotherAgreeAccountType;
		/// <summary>
		/// Шаблон номера лицевого счета
		/// </summary>
		private string sAccountNumTemplate;
		/// <summary>
		/// Идентификатор валюты счета
		/// </summary>
		private decimal? nCurrencyID;
		/// <summary>
		/// Валюта счета
		/// </summary>
		private ICurrency objCurrency;
		/// <summary>
		/// Флаги
		/// </summary>
		private decimal nFlags;
		/// <summary>
		/// Маска лицевого номера счета
		/// </summary>
		private string sAccountNumberMask;
		/// <summary>
		/// Идентификатор метода корректировки дат
		/// </summary>
		private decimal? nInterestDateCorrectionMethodID;
		/// <summary>
		/// Идентификатор варианта расчета процентов по счету
		/// </summary>
		private decimal? nInterestAccountCalcVariantID;
		/// <summary>
		/// Вариант расчета процентов по счету 
		/// </summary>
		private RStandardCollectionItem objInterestAccountCalcVariant;
		/// <summary>
		/// Идентификатор схемы процентов после окончания договора
		/// </summary>
		private decimal? nAccountInterestSchemaIDAfterContractEndDate;
		/// <summary>
		/// Схема процентов после окончания договора
		/// </summary>
		private IShema objAccountInterestSchemaAfterContractEndDate;
		/// <summary>
		/// Идентификатор метода расчета процентов после окончания договора
		/// </summary>
		private decimal nAccountInterestMethodAfterContractEndDateID;
		/// <summary>
		/// Идентификатор метода расчета процентов после окончания договора без учета пролонгации договора
		/// </summary>
		private decimal nAccountInterestMethodAfterContractEndDateBeforeProlongID;
		/// <summary>
		/// Идентификатор схемы процентов после окончания договора без учета пролонгации договора
		/// </summary>
		private decimal? nAccountInterestSchemaIDAfterContractEndDateBeforeProlongID;
		/// <summary>
		/// Схема процентов после окончания договора без учета пролангации договора
		/// </summary>
		private IShema objAccountInterestSchemaIDAfterContractEndDateBeforeProlong;
		/// <summary>
		/// Алгоритм начислений процентов
		/// </summary>
		private string sAccrualInterestPeriodStartMethodID;
		/// <summary>
		/// Алгоритм начислений процентов
		/// </summary>
		private RAlgoritmBeginDayWork objAccrualInterestPeriodStartMethod;
		/// <summary>
		/// Идентификатор нетипизированного дерева схема для счета
		/// </summary>
		private decimal? nInterestSchemaSelectTreeID;
		/// <summary>
		/// Нетипизированное дерево схемы для счета
		/// </summary>
		private RNamedListOfChoice objInterestSchemaSelectTree;
		/// <summary>
		/// Идентификатор нетипизированного дерева схема пониженной
		/// </summary>
		private decimal? nReducedInterestSchemaSelectTreeID;
		/// <summary>
		/// Нетипизированное дерево схема пониженной
		/// </summary>
		private RNamedListOfChoice objReducedInterestSchemaSelectTree;
		/// <summary>
		/// Схема начисления процентов
		/// </summary>
		private decimal? nInterestPeriodSchemeID;
		/// <summary>
		/// Идентификатор единицы измерения
		/// </summary>
		private decimal? nMetricID;
		/// <summary>
		/// Единица измерения
		/// </summary>
		private RMetric objMetric;
		/// <summary>
		/// Идентификатор вида счета по классификации ЦБ
		/// </summary>
		private string sAccountClassifierID;
		/// <summary>
		/// Вид счета по класификации ЦБ
		/// </summary>
		private RStandardCollectionItem objAccountCBClassifier;
		/// <summary>
		/// Коллекция тарифов по счету
		/// </summary>
		private RProductAccountTariffLinkCollection objTariffList;
		/// <summary>
		/// Признак необходимости выполнения сервиса удаления динамических списков для продуктового счета перед сохранением
		/// </summary>
		private bool bNeedDeleteTariffsBeforeSaving;
		/// <summary>
		/// Коллекция доступных схем счета
		/// </summary>
		private RInterestSchemaCollection objAvailableInterestSchemaCollection;
		/// <summary>
		/// Признак необходимости выполнения сервиса для удаления динамических списков по схемам для продуктового счета
		/// </summary>
		private bool bNeedDeleteAvailableInterestSchemaBeforeSaving;
		/// <summary>
		/// Старая валюта счета
		/// </summary>
		private ICurrency objOldCurrency;
		/// <summary>
		/// Старый тип счета
		/// </summary>
		private IAccountType objOldAccountType;
		/// <summary>
		/// Существует ли действующий продукт - Вклад КС с пролонгацией
		/// </summary>
		private bool? bIsExistsOpenAccounts;
		#endregion

		#region Конструкторы

		/// <summary>
		/// конструктор нового банковского продукта без указания класса владельца
		/// </summary>
		/// <param name="p_bIsNew">Признак, что создается новый объект</param> 
		public RProductAccount(bool p_bIsNew)
			: base(p_bIsNew)
		{
		}

		/// <summary>
		/// конструктор нового объекта банковского продукта без указания класса владельца
		/// </summary>
		public RProductAccount()
		{
		}

		/// <summary>
		/// конструктор нового банковского продукта
		/// </summary>
		/// <param name="p_bIsNew">Признак, что создается новый объект</param>
		/// <param name="p_objProduct">Банковский продукт</param>
		internal RProductAccount(bool p_bIsNew, RProductBase p_objProduct)
			: base(p_bIsNew)
		{
			//базовый банковский продукт
			this.Product = p_objProduct;
		}

		#endregion

		#region Свойства

		/// <summary>
		/// Текст доп. параметров в формате xml
		/// </summary>
		[RSavedProperty("T36STEX", "p_sSTEX")]
		private string ExtendProperties
		{
			// The getter goes through CheckLoad before it returns the stored text, like every
			// other persisted getter in this class.
			get
			{
				CheckLoad();
				return sExtendProperties;
			}
			set
			{
				// A new text invalidates the parsed document and the periodicity checklist, so
				// both are rebuilt from this text on their next read instead of showing stale
				// ticks.
				sExtendProperties = value;
				xmlExtendProperties = null;
				SelectedPeriodicityStatementsList = null;
				NotifyPropertyChanged(() => ExtendProperties);
				NotifyPropertyChanged(() => ExtendPropertiesXML);
			}
		}

		/// <summary>
		/// Текст доп. параметров в формате xml - произвольное адресное хранилище для счетов (а возможно и для других объектов поведения)
		/// </summary>
		public XmlDocument ExtendPropertiesXML
		{
			get
			{
				// Parsing is lazy and happens once per invalidation. Empty text yields the default
				// template for the current AccountType. Malformed text makes XmlDocument.LoadXml
				// throw an XmlException here.
				if (xmlExtendProperties == null)
				{
					if (String.IsNullOrEmpty(ExtendProperties))
					{
						// The default document is only cached here and not copied into
						// sExtendProperties. The text stays empty until a checklist edit writes
						// InnerXml back, or the document is assigned through the setter.
						xmlExtendProperties = ExtendProperties_GetDefault(AccountType);
					}
					else
					{
						xmlExtendProperties = new XmlDocument();
						xmlExtendProperties.LoadXml(ExtendProperties);
					}
				}
				return xmlExtendProperties;
			}
			// Private setter. Assigning null, as the AccountType setter does, clears the text as
			// well, so the next read regenerates the default template for the new account type.
			private set
			{
				xmlExtendProperties = value;
				if (xmlExtendProperties == null)
				{
					sExtendProperties = null;
				}
				else
				{
					sExtendProperties = xmlExtendProperties.InnerXml;
				}
				// Only the periodicity checklist is reset here; the AccountType setter resets the
				// other two lists itself after assigning null.
				SelectedPeriodicityStatementsList = null;
				NotifyPropertyChanged(() => ExtendPropertiesXML);
				NotifyPropertyChanged(() => ExtendProperties);
			}
		}

		/// <summary>
		/// Коллекция периодичностей страниц выписки
		/// </summary>
		public ObservableCollection<NamedValue> SelectedPeriodicityStatementsList
		{
			get
			{
				// Built on first read. Each item of the PeriodicityStatements collection becomes a
				// NamedValue that is true only when node /root/{node 156 StringID}/{item StringID}
				// exists and its inner text is exactly "true". Any other text, or a missing node,
				// gives false.
				if (objPeriodicityStatementsList == null)
				{
					List<NamedValue> objPeriodicityStatementsList_TempList = new List<NamedValue>();
					objPeriodicityStatementsList = new ObservableCollection<NamedValue>();

					XmlElement xmlRoot = ExtendPropertiesXML.DocumentElement;
					IStandardCollectionItem objValuesNode = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection).FindByID(156);
					// When collection item 156 is not found, or the document has no root element,
					// the loop is skipped and an empty list is cached.
					if (objValuesNode != null && xmlRoot != null)
					{
						XmlNode xmlNode_Temp;
						NamedValue objTempItem;
						foreach (IStandardCollectionItem objItem in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements))
						{
							xmlNode_Temp = xmlRoot.SelectSingleNode("/root/" + objValuesNode.StringID + "/" + objItem.StringID);
							if (xmlNode_Temp != null && xmlNode_Temp.InnerText == "true")
							{
								objTempItem = new NamedValue(true, objItem.Name);
							}
							else
							{
								objTempItem = new NamedValue(false, objItem.Name);
							}
							// The handler is attached to each NamedValue before sorting. The
							// sorted ObservableCollection holds the same instances, so the
							// subscriptions remain in place.
							objTempItem.PropertyChanged += new PropertyChangedEventHandler(PeriodicityStatementsReference_PropertyChanged);
							objPeriodicityStatementsList_TempList.Add(objTempItem);
						}
					}
					// Items are ordered by Name. CollectionChanged is attached after the
					// collection is built, so the initial items do not raise it.
					objPeriodicityStatementsList = new ObservableCollection<NamedValue>(objPeriodicityStatementsList_TempList.OrderBy(entry => entry.Name));
					objPeriodicityStatementsList.CollectionChanged += new NotifyCollectionChangedEventHandler(PeriodicityStatements_CollectionChanged);
				}
				return objPeriodicityStatementsList;
			}
			// Moves the item and collection handlers from the old list to the new one, so a
			// replaced list stops writing into the XML. Assigning null lets the next read rebuild
			// the list from ExtendPropertiesXML.
			private set
			{
				if (objPeriodicityStatementsList != null)
				{
					foreach (NamedValue objItem in objPeriodicityStatementsList)
					{
						objItem.PropertyChanged -= new PropertyChangedEventHandler(PeriodicityStatementsReference_PropertyChanged);
					}
					objPeriodicityStatementsList.CollectionChanged -= new NotifyCollectionChangedEventHandler(PeriodicityStatements_CollectionChanged);
				}
				objPeriodicityStatementsList = value;
				if (objPeriodicityStatementsList != null)
				{
					foreach (NamedValue objItem in objPeriodicityStatementsList)
					{
						objItem.PropertyChanged += new PropertyChangedEventHandler(PeriodicityStatementsReference_PropertyChanged);
					}
					objPeriodicityStatementsList.CollectionChanged += new NotifyCollectionChangedEventHandler(PeriodicityStatements_CollectionChanged);
				}
				NotifyPropertyChanged(() => SelectedPeriodicityStatementsList);
			}
		}

		/// <summary>
		/// Коллекция листов выписки
		/// </summary>
		public ObservableCollection<NamedValue> SelectedWhoProvidedStatementsList
		{
			get
			{
				// Same build as the periodicity list, but it reads node 153 and the
				// WhoProvidedStatements collection. A missing node or root gives an empty list.
				if (objWhoProvidedStatementsList == null)
				{
					List<NamedValue> objPeriodicityStatementsList_TempList = new List<NamedValue>();

					XmlElement xmlRoot = ExtendPropertiesXML.DocumentElement;
					IStandardCollectionItem objValuesNode = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection).FindByID(153);
					if (objValuesNode != null && xmlRoot != null)
					{
						XmlNode xmlNode_Temp;
						NamedValue objTempItem;
						foreach (IStandardCollectionItem objItem in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.WhoProvidedStatements))
						{
							xmlNode_Temp = xmlRoot.SelectSingleNode("/root/" + objValuesNode.StringID + "/" + objItem.StringID);
							if (xmlNode_Temp != null && xmlNode_Temp.InnerText == "true")
							{
								objTempItem = new NamedValue(true, objItem.Name);
							}
							else
							{
								objTempItem = new NamedValue(false, objItem.Name);
							}
							// Every item is wired to WhoProvidedStatements_PropertyChanged, so
							// ticking a recipient updates the XML at once.
							objTempItem.PropertyChanged += new PropertyChangedEventHandler(WhoProvidedStatements_PropertyChanged);
							objPeriodicityStatementsList_TempList.Add(objTempItem);
						}
					}
					// Ordered by Name, the same as the other two checklists.
					objWhoProvidedStatementsList = new ObservableCollection<NamedValue>(objPeriodicityStatementsList_TempList.OrderBy(entry => entry.Name));
					objWhoProvidedStatementsList.CollectionChanged += new NotifyCollectionChangedEventHandler(WhoProvidedStatements_CollectionChanged);
				}
				return objWhoProvidedStatementsList;
			}
			// Swaps the handler subscriptions from the old list to the new one. Null forces a
			// rebuild on the next read.
			private set
			{
				if (objWhoProvidedStatementsList != null)
				{
					foreach (NamedValue objItem in objWhoProvidedStatementsList)
					{
						objItem.PropertyChanged -= new PropertyChangedEventHandler(WhoProvidedStatements_PropertyChanged);
					}
					objWhoProvidedStatementsList.CollectionChanged -= new NotifyCollectionChangedEventHandler(WhoProvidedStatements_CollectionChanged);
				}
				objWhoProvidedStatementsList = value;
				if (objWhoProvidedStatementsList != null)
				{
					foreach (NamedValue objItem in objWhoProvidedStatementsList)
					{
						objItem.PropertyChanged += new PropertyChangedEventHandler(WhoProvidedStatements_PropertyChanged);
					}
					objWhoProvidedStatementsList.CollectionChanged += new NotifyCollectionChangedEventHandler(WhoProvidedStatements_CollectionChanged);
				}
				NotifyPropertyChanged(() => SelectedWhoProvidedStatementsList);
			}
		}

		/// <summary>
		/// Коллекция порядка выдачи выписки
		/// </summary>
		public ObservableCollection<NamedValue> SelectedProcedureIssuingStatementsList
		{
			get
			{
				// Same build again, for node 123 and the ProcedureIssuingStatements collection.
				if (objProcedureIssuingStatementsList == null)
				{
					List<NamedValue> objPeriodicityStatementsList_TempList = new List<NamedValue>();

					XmlElement xmlRoot = ExtendPropertiesXML.DocumentElement;
					IStandardCollectionItem objValuesNode = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection).FindByID(123);
					if (objValuesNode != null && xmlRoot != null)
					{
						XmlNode xmlNode_Temp;
						NamedValue objTempItem;
						foreach (IStandardCollectionItem objItem in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ProcedureIssuingStatements))
						{
							xmlNode_Temp = xmlRoot.SelectSingleNode("/root/" + objValuesNode.StringID + "/" + objItem.StringID);
							if (xmlNode_Temp != null && xmlNode_Temp.InnerText == "true")
							{
								objTempItem = new NamedValue(true, objItem.Name);
							}
							else
							{
								objTempItem = new NamedValue(false, objItem.Name);
							}
							// Every item is wired to ProcedureIssuingStatements_PropertyChanged,
							// so ticking an issuing mode writes the node at once.
							objTempItem.PropertyChanged += new PropertyChangedEventHandler(ProcedureIssuingStatements_PropertyChanged);
							objPeriodicityStatementsList_TempList.Add(objTempItem);
						}
					}
					objProcedureIssuingStatementsList = new ObservableCollection<NamedValue>(objPeriodicityStatementsList_TempList.OrderBy(entry => entry.Name));
					objProcedureIssuingStatementsList.CollectionChanged += new NotifyCollectionChangedEventHandler(ProcedureIssuingStatements_CollectionChanged);
				}
				return objProcedureIssuingStatementsList;
			}
			// Swaps the subscriptions to the new list. The AccountType setter assigns null here so
			// that the list follows the regenerated default XML.
			private set
			{
				if (objProcedureIssuingStatementsList != null)
				{
					foreach (NamedValue objItem in objProcedureIssuingStatementsList)
					{
						objItem.PropertyChanged -= new PropertyChangedEventHandler(ProcedureIssuingStatements_PropertyChanged);
					}
					objProcedureIssuingStatementsList.CollectionChanged -= new NotifyCollectionChangedEventHandler(ProcedureIssuingStatements_CollectionChanged);
				}
				objProcedureIssuingStatementsList = value;
				if (objProcedureIssuingStatementsList != null)
				{
					foreach (NamedValue objItem in objProcedureIssuingStatementsList)
					{
						objItem.PropertyChanged += new PropertyChangedEventHandler(ProcedureIssuingStatements_PropertyChanged);
					}
					objProcedureIssuingStatementsList.CollectionChanged += new NotifyCollectionChangedEventHandler(ProcedureIssuingStatements_CollectionChanged);
				}
				NotifyPropertyChanged(() => SelectedProcedureIssuingStatementsList);
			}
		}

		/// <summary>
		/// Идентификатор банковского продукта
		/// </summary>
		[RSavedProperty("T36AGRC", "p_nAGRC")]
		private decimal ProductID
		{
			// Persisted product id. The constructor that takes a product, and the Product setter,
			// fill it from the product object.
			get
			{
				CheckLoad();
				return nProductID;
			}
			set
			{
				// Dropping objProduct makes the Product getter fetch the product for the new id on
				// its next read.
				nProductID = value;
				objProduct = null;
				NotifyPropertyChanged(() => Product);
			}
		}

		/// <summary>
		/// Объект банковского продукта - конфигурация банковского продукта
		/// </summary>
		public RProductBase Product
		{
			get
			{
				// Loads the product through the factory only for a positive id; an id of zero
				// leaves Product null. The loaded product is subscribed so that its ID, category,
				// New and Currency changes reach Product_PropertyChanged.
				if (objProduct == null && ProductID > 0)
				{
					objProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>(ProductID);
					objProduct.PropertyChanged += Product_PropertyChanged;
				}
				return objProduct;
			}
			set
			{
				// Null is rejected with ArgumentNullException. Otherwise the old product is
				// unsubscribed before the new one is stored, its ID is copied into nProductID and
				// it is subscribed in turn, so only one product feeds Product_PropertyChanged.
				if (value != null)
				{
					if (objProduct != null)
					{
						objProduct.PropertyChanged -= Product_PropertyChanged;
					}
					objProduct = value;
					if (objProduct != null)
					{
						nProductID = objProduct.ID;
						objProduct.PropertyChanged += Product_PropertyChanged;
					}
					else
					{
						nProductID = 0;
					}

				}
				else
				{
					throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса счета банковского продукта");
				}
				NotifyPropertyChanged(() => Product);
			}
		}

		#endregion

		#region События

		private void ProcedureIssuingStatements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Keeps the write-back handler attached to items added to the issuing-mode checklist
			// and detaches it from removed items, so only current items update the XML.
			if (e.NewItems != null)
			{
				foreach (RProductGroup objItem in e.NewItems)
				{
					objItem.PropertyChanged += new PropertyChangedEventHandler(ProcedureIssuingStatements_PropertyChanged);
				}
			}
			if (e.OldItems != null)
			{
				foreach (RProductGroup objItem in e.OldItems)
				{
					objItem.PropertyChanged -= new PropertyChangedEventHandler(ProcedureIssuingStatements_PropertyChanged);
				}
			}
		}

		private void WhoProvidedStatements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Same bookkeeping for the recipient checklist: added items get
			// WhoProvidedStatements_PropertyChanged, removed items lose it.
			if (e.NewItems != null)
			{
				foreach (RProductGroup objItem in e.NewItems)
				{
					objItem.PropertyChanged += new PropertyChangedEventHandler(WhoProvidedStatements_PropertyChanged);
				}
			}
			if (e.OldItems != null)
			{
				foreach (RProductGroup objItem in e.OldItems)
				{
					objItem.PropertyChanged -= new PropertyChangedEventHandler(WhoProvidedStatements_PropertyChanged);
				}
			}
		}

		private void PeriodicityStatements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Same bookkeeping for the periodicity checklist and
			// PeriodicityStatementsReference_PropertyChanged.
			if (e.NewItems != null)
			{
				foreach (RProductGroup objItem in e.NewItems)
				{
					objItem.PropertyChanged += new PropertyChangedEventHandler(PeriodicityStatementsReference_PropertyChanged);
				}
			}
			if (e.OldItems != null)
			{
				foreach (RProductGroup objItem in e.OldItems)
				{
					objItem.PropertyChanged -= new PropertyChangedEventHandler(PeriodicityStatementsReference_PropertyChanged);
				}
			}
		}

		private void WhoProvidedStatements_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NamedValue objChangedItem = sender as NamedValue;

			// Reacts only to changes of Value. Every WhoProvidedStatements item whose Name equals
			// the changed entry's Name has its XML node under node 153 set to "true" or "false".
			// Nodes missing from the document are not created.
			if (e.PropertyName == "Value" && objChangedItem != null)
			{
				XmlElement xmlRoot = ExtendPropertiesXML.DocumentElement;
				IStandardCollectionItem objValuesNode = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection).FindByID(153);

				// A Value that is not a bool yields null here, and null is written as "false".
				bool? bool_NamedValue = objChangedItem.Value as bool?;
				if (objValuesNode != null && xmlRoot != null)
				{
					List<IStandardCollectionItem> objTempList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.WhoProvidedStatements).Where(entry => entry.Name == objChangedItem.Name).ToList();
					foreach (IStandardCollectionItem objItem in objTempList)
					{
						string xPath = "/root/" + objValuesNode.StringID + "/" + objItem.StringID;
						XmlNode xNode_Temp = xmlRoot.SelectSingleNode(xPath);
						if (xNode_Temp != null)
						{
							if (bool_NamedValue == true)
							{
								xNode_Temp.InnerXml = "true";
							}
							else
							{
								xNode_Temp.InnerXml = "false";
							}
						}
					}
					// The text is updated through the field, not the ExtendProperties setter. That
					// setter would null the periodicity list and detach the items that are being
					// edited right now.
					sExtendProperties = ExtendPropertiesXML.InnerXml;
					NotifyPropertyChanged(() => ExtendProperties);
					NotifyPropertyChanged(() => ExtendPropertiesXML);
					// Choosing a recipient undoes a cancelled statement: every ticked periodicity
					// entry named like a "Cancel" item is set to false. That change re-enters
					// PeriodicityStatementsReference_PropertyChanged with false, which only writes
					// "false" and cascades no further.
					if (bool_NamedValue == true)
					{
						objTempList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.ShortName == "Cancel").ToList();
						foreach (IStandardCollectionItem objItem in objTempList)
						{
							List<NamedValue> objTempList_1 = SelectedPeriodicityStatementsList.Where(entry => entry.Name == objItem.Name && (bool?)entry.Value == true).ToList();
							foreach (NamedValue objTempItem in objTempList_1)
							{
								objTempItem.Value = false;
							}
						}
					}
				}
			}
		}

		private void ProcedureIssuingStatements_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NamedValue objChangedItem = sender as NamedValue;

			// Same write-back as the recipient handler, but for node 123 and the
			// ProcedureIssuingStatements collection.
			if (e.PropertyName == "Value" && objChangedItem != null)
			{
				XmlElement xmlRoot = ExtendPropertiesXML.DocumentElement;
				IStandardCollectionItem objValuesNode = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection).FindByID(123);

				bool? bool_NamedValue = objChangedItem.Value as bool?;
				if (objValuesNode != null && xmlRoot != null)
				{
					List<IStandardCollectionItem> objTempList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ProcedureIssuingStatements).Where(entry => entry.Name == objChangedItem.Name).ToList();
					foreach (IStandardCollectionItem objItem in objTempList)
					{
						string xPath = "/root/" + objValuesNode.StringID + "/" + objItem.StringID;
						XmlNode xNode_Temp = xmlRoot.SelectSingleNode(xPath);
						if (xNode_Temp != null)
						{
							if (bool_NamedValue == true)
							{
								xNode_Temp.InnerXml = "true";
							}
							else
							{
								xNode_Temp.InnerXml = "false";
							}
						}
					}
					// Written through the field for the same reason as in the recipient handler:
					// the checklists under edit must not be rebuilt.
					sExtendProperties = ExtendPropertiesXML.InnerXml;
					NotifyPropertyChanged(() => ExtendProperties);
					NotifyPropertyChanged(() => ExtendPropertiesXML);
					// Ticking an issuing mode also unticks a ticked "Cancel" periodicity. The
					// nested handler call receives false and stops there.
					if (bool_NamedValue == true)
					{
						objTempList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.ShortName == "Cancel").ToList();
						foreach (IStandardCollectionItem objItem in objTempList)
						{
							List<NamedValue> objTempList_1 = SelectedPeriodicityStatementsList.Where(entry => entry.Name == objItem.Name && (bool?)entry.Value == true).ToList();
							foreach (NamedValue objTempItem in objTempList_1)
							{
								objTempItem.Value = false;
							}
						}
					}
				}
			}
		}

		private void PeriodicityStatementsReference_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NamedValue objChangedItem = sender as NamedValue;

			// Writes the ticked periodicity into node 156, and also notes whether the collection
			// entry that matched by Name has ShortName "Cancel". That choice decides which of the
			// two cascades below runs.
			if (e.PropertyName == "Value" && objChangedItem != null)
			{
				XmlElement xmlRoot = ExtendPropertiesXML.DocumentElement;
				IStandardCollectionItem objValuesNode = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection).FindByID(156);

				bool? bool_NamedValue = objChangedItem.Value as bool?;
				if (objValuesNode != null && xmlRoot != null)
				{
					List<IStandardCollectionItem> objTempList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.Name == objChangedItem.Name).ToList();
					bool isCancelSelected = false;
					foreach (IStandardCollectionItem objItem in objTempList)
					{
						string xPath = "/root/" + objValuesNode.StringID + "/" + objItem.StringID;
						XmlNode xNode_Temp = xmlRoot.SelectSingleNode(xPath);
						if (objItem.ShortName == "Cancel")
						{
							if (bool_NamedValue == true)
							{
								isCancelSelected = true;
							}
						}
						if (xNode_Temp != null)
						{
							if (bool_NamedValue == true)
							{
								xNode_Temp.InnerXml = "true";
							}
							else
							{
								xNode_Temp.InnerXml = "false";
							}
						}
					}
					sExtendProperties = ExtendPropertiesXML.InnerXml;
					NotifyPropertyChanged(() => ExtendProperties);
					NotifyPropertyChanged(() => ExtendPropertiesXML);
					// Cancel ticked: every other ticked periodicity, every issuing mode and every
					// recipient is set to false. For example, with one periodicity and one
					// recipient ticked, ticking Cancel leaves only the Cancel node "true". Each
					// untick re-enters a handler with false, which writes "false" and recurses no
					// further.
					if (isCancelSelected == true)
					{
						foreach (NamedValue objItem in SelectedPeriodicityStatementsList)
						{
							if (!objItem.Equals(objChangedItem) && (bool?)objItem.Value == true)
							{
								objItem.Value = false;
							}
						}
						// Reading these lists builds them from the XML if they were not opened
						// yet. Their nodes are already updated here by the handlers raised from
						// the unticks.
						foreach (NamedValue objItem in SelectedProcedureIssuingStatementsList)
						{
							if ((bool?)objItem.Value == true)
							{
								objItem.Value = false;
							}
						}
						foreach (NamedValue objItem in SelectedWhoProvidedStatementsList)
						{
							if ((bool?)objItem.Value == true)
							{
								objItem.Value = false;
							}
						}
					}
					else
					{
						// A regular periodicity was ticked, so any ticked Cancel entry is
						// unticked, which keeps Cancel and real periodicities exclusive.
						if (bool_NamedValue == true)
						{
							objTempList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.ShortName == "Cancel").ToList();
							foreach (IStandardCollectionItem objItem in objTempList)
							{
								List<NamedValue> objTempList_1 = SelectedPeriodicityStatementsList.Where(entry => entry.Name == objItem.Name && (bool?)entry.Value == true).ToList();
								foreach (NamedValue objTempItem in objTempList_1)
								{
									objTempItem.Value = false;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Обработчик события изменения состояния банковского продукта
		/// </summary>
		private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// ID keeps the stored product id in step after the product gets its id. A change of
			// TypicalAgreeCategoryID clears both reference-parent flags.
			if (e.PropertyName == "ID")
			{
				nProductID = Product.ID;
			}
			else if (e.PropertyName == "TypicalAgreeCategoryID")
			{
				//обязательно должно быть первым
				//если задать родительский балансовый номер счёта - обнулится выбранный продукт
				this.IsReferenceParentBalanceAccount = false;
				// Each flag setter acts only when the bit actually changes, so resetting a flag
				// that is already false does nothing.
				this.IsReferenceParentTypeAccount = false;
			}
			else if (e.PropertyName == "New")
			{
				// Only a switch to New == true is passed on to the account; a product that stops
				// being new does not reset the account's New.
				if (Product.New == true)
				{
					New = true;
				}
			}
			else if (e.PropertyName == "Currency" && AccountType != null)
			{
				// Accounts of type 1 or 21 take their currency from the product, so they follow
				// any later product currency change; other account types keep their own currency.
				if (AccountType.ID == 1 || AccountType.ID == 21)
				{
					Currency = Product.Currency;
				}
			}
		}
		#endregion

		#region Тип Счета
		/// <summary>
		/// Идентификатор счета
		/// </summary>
		[RSavedProperty("T36ACGN", "p_nACGN")]
		private decimal AccountTypeID
		{
			get
			{
				// Raw persisted id. The AccountType getter resolves it only while no object is
				// cached.
				CheckLoad();
				return nAccountTypeID;
			}
			set
			{
				// Stores only a different value. It does not touch objAccountType, so a cached
				// type object keeps being returned by the getter.
				if (nAccountTypeID != value)
				{
					nAccountTypeID = value;
					NotifyPropertyChanged(() => AccountType);

				}
			}
		}

		/// <summary>
		/// Счет
		/// </summary>
		/// <remarks>
		/// В нашей банковской системе используется классификация валютно-финансовых счетов (синтетических счетов - имен балансовых счетов второго порядка),
		/// в которую входят как ссудные/пассивные/транзитные счета, так и счета сопровождения ссуд/пассивов.
		/// В идеале только ссудные/пассивные/транзитные счета считаются "счетами", по которым возникают запутанные отношения: ссуды/пассивы/операционные дни (операции);
		/// только от жизни этих счетов зависит жизнь ссуды/пассива;
		/// счета сопровождения ссуды, не обладая самостоятельной бухгалтерской жизнью, привязаны к ссуде и ссудному отношению, и закрываются при закрытии ссуды.
		/// Счета сопровождения пассива, не имеющие самостоятельной бухгалтерской жизни, обычно не привязаны к пассиву и его жизни, и не закрываются при закрытии пассива.
		/// Часть счетов сопровождения является технологическими счетами пассива, которые не являются счетами по определению а обеспечивают работу этого пассива.
		/// По факту в коде и БД в качестве информационных объектов "Счет" (которые поклонники БЖ требуют выгнать заоблачные дали) выступают
		/// все счета из классификации, кроме супер-счетов (счетов архива). 
		/// Все свойства и методы банковских продуктов, касающиеся ссуд и пассивов одинаковы для этих двух видов типовых счетов,
		/// поскольку в любом случае базой является счет в классификации имен балансовых счетов второго порядка.
		/// 
		/// Одно из явных отличий счетов ссуд/пассивов от счетов сопровождения ссуд/пассивов, это то
		/// что счета сопровождения (кроме технологических) не разрешается привязывать к счетам другого договора.
		/// Для этого надо привязывать к истинным счетам - счетам ссуд/пассивов.
		/// </remarks>
		[RValidateProperty]
		public IAccountType AccountType
		{
			get
			{
				// Resolved through the factory on first read when the id is positive; otherwise
				// null.
				if (objAccountType == null && AccountTypeID > 0)
				{
					objAccountType = RBusinessObjectFactory.Current.GetObject<IAccountType>(AccountTypeID);
				}
				return objAccountType;
			}
			set
			{
				// Null is rejected. Assigning a type equal to the current one does nothing, so
				// none of the resets below run.
				if (value == null)
				{
					throw new ArgumentNullException("Не допустимое значение для свойства AccountType объекта класса 'Счет продукта'");
				}
				if (objAccountType == null || !objAccountType.Equals(value))
				{
					objAccountType = value;
					nAccountTypeID = objAccountType.ID;
					// A new account type makes the schema tree, the available schemas, the tariffs
					// and the CB classifier invalid. Clearing the two collections through their
					// setters flags a delete-before-save on saved accounts.
					InterestSchemaSelectTree = null;
					AvailableInterestSchemaCollection = null;
					TariffCollection = null;
					AccountCBClassifier = null;
					//Для текущего счета валюта берется из продукта
					if (AccountType.ID == 1 || AccountType.ID == 21)
					{
						// Goes through this.Product, so an account built without a product and
						// given type 1 or 21 depends on Product resolving from ProductID.
						Currency = this.Product.Currency;
					}
					//подготовить шаблон доп параметров
					//при загрузке счета не срабатывает! При создании только свойство "расчётный" принимает значения вместе с именем счета
					ExtendPropertiesXML = null;
					SelectedWhoProvidedStatementsList = null;
					SelectedProcedureIssuingStatementsList = null;
					NotifyPropertyChanged(() => AccountType);

				}
			}
		}
		#endregion
		#region Схема процентов на счете
		/// <summary>
		/// Идентификатор схемы процентов на счете
		/// </summary>
		[RSavedProperty("T36INBG", "p_nINBG")]
		public decimal? AccountInterestSchemaID
		{
			get
			{
				// Persisted id of the main interest schema; AccountInterestSchema resolves it
				// lazily.
				CheckLoad();
				return nAccountInterestSchemaID;
			}
			set
			{
				// Drops the resolved schema so the getter loads the one for the new id. The
				// dependent accrual settings are not reset on this path, only through the
				// AccountInterestSchema setter.
				nAccountInterestSchemaID = value;
				objAccountInterestSchema = null;
				NotifyPropertyChanged(() => AccountInterestSchema);
				NotifyPropertyChanged(() => AccountInterestSchemaID);
			}
		}

		/// <summary>
		/// Схема процентов на счете
		/// </summary>
		public IShema AccountInterestSchema
		{
			get
			{
				if (objAccountInterestSchema == null)
				{
					// A null id or one of zero or less fails the lifted comparison, and the getter
					// returns null.
					if (AccountInterestSchemaID > 0)
					{
						objAccountInterestSchema = RBusinessObjectFactory.Current.GetObject<IShema>((decimal)AccountInterestSchemaID);
					}
				}
				return objAccountInterestSchema;
			}
			set
			{
				// Clearing the schema also clears everything derived from it: period start method,
				// time unit and type, start type, date correction, reduced schema tree, reduced
				// schema and the fixed flag. This way no accrual settings remain without a schema.
				objAccountInterestSchema = value;
				if (objAccountInterestSchema == null)
				{
					nAccountInterestSchemaID = null;
					AccrualInterestPeriodStartMethodID = String.Empty;
					AccrualInterestPeriodTimeUnit = null;
					AccrualInterestPeriodTimeType = null;
					AccrualInterestStartType = RAccrualStartTypes.None;
					InterestDateCorrectionMethod = RDateCorrectionMethods.None;
					ReducedInterestSchemaSelectTree = null;
					ReducedAccountInterestSchema = null;
					IsAccountInterestSchemaFixed = false;
				}
				else
				{
					// The id is taken through IBDObjectReference, so any schema assigned here must
					// implement that interface or the cast throws.
					nAccountInterestSchemaID = ((IBDObjectReference)objAccountInterestSchema).ID;
				}
				NotifyPropertyChanged(() => AccountInterestSchemaID);
				NotifyPropertyChanged(() => AccountInterestSchema);
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeUnit);
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeType);
				NotifyPropertyChanged(() => AccrualInterestPeriodStartMethod);
			}
		}
		#endregion
		#region Период начисления процентов по счету
		/// <summary>
		/// Период начисления процентов по счету
		/// </summary>
		[RSavedProperty("T36BINP", "p_nBINP")]
		[RValidateProperty]
		public decimal? AccrualInterestPeriodTimeUnit
		{
			get
			{
				// Persisted accrual period length. VirtCheckValue reports an error only for
				// negative values, and the period-type and start-type checks only apply when it is
				// above zero.
				CheckLoad();
				return nAccrualInterestPeriodTimeUnit;
			}
			set
			{
				nAccrualInterestPeriodTimeUnit = value;
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeUnit);
			}
		}
		#endregion
		#region Схема для пониженных процентов на счете
		/// <summary>
		/// Идентификатор схемы для пониженных процентов на счете
		/// </summary>
		[RSavedProperty("T36DING", "p_nDING")]
		public decimal? ReducedAccountInterestSchemaID
		{
			get
			{
				// Persisted id of the reduced interest schema.
				CheckLoad();
				return nReducedAccountInterestSchemaID;
			}
			set
			{
				// The id changes without dropping objReducedAccountInterestSchema; the getter
				// reloads only while that cache is null.
				nReducedAccountInterestSchemaID = value;
				NotifyPropertyChanged(() => ReducedAccountInterestSchemaID);
				NotifyPropertyChanged(() => ReducedAccountInterestSchema);
			}
		}

		/// <summary>
		/// Схема для пониженных процентов на счете
		/// </summary>
		public IShema ReducedAccountInterestSchema
		{
			get
			{
				// Lazy load by positive id, in the same way as the main schema.
				if (objReducedAccountInterestSchema == null)
				{
					if (ReducedAccountInterestSchemaID > 0)
					{
						objReducedAccountInterestSchema = RBusinessObjectFactory.Current.GetObject<IShema>((decimal)ReducedAccountInterestSchemaID);
					}
				}
				return objReducedAccountInterestSchema;
			}
			set
			{
				// Clearing the reduced schema clears its three flags: fixed, excluding capitalized
				// interest and including the prolongation date. Both after-contract-end methods
				// are signalled because their validation fails when ReducedInterestSchema is
				// chosen and no reduced schema remains.
				objReducedAccountInterestSchema = value;
				if (objReducedAccountInterestSchema == null)
				{
					nReducedAccountInterestSchemaID = null;
					IsAccountReducedInterestSchemaFixed = false;
					IsExcludingCapitalizedReducedInterest = false;
					IsIncludeProlongDateForAccountReducedInterestSchema = false;
				}
				else
				{
					nReducedAccountInterestSchemaID = ((IBDObjectReference)objReducedAccountInterestSchema).ID;
				}
				NotifyPropertyChanged(() => ReducedAccountInterestSchemaID);
				NotifyPropertyChanged(() => ReducedAccountInterestSchema);
				NotifyPropertyChanged(() => AccountInterestMethodAfterContractEndDate);
				NotifyPropertyChanged(() => AccountInterestMethodAfterContractEndDateBeforeProlong);
			}
		}
		#endregion
		#region тип периода начисления процентов по счету

		/// <summary>
		/// тип периода начисления процентов по счету
		/// </summary>
		[RSavedProperty("T36IPUT", "p_sIPUT")]
		public string AccrualInterestPeriodTimeTypeID
		{
			get
			{
				// String key into the RCollectionDetail standard collection.
				CheckLoad();
				return sAccrualInterestPeriodTimeTypeID;
			}
			set
			{
				// Drops the cached item so that the getter looks up the new key.
				sAccrualInterestPeriodTimeTypeID = value;
				objAccrualInterestPeriodTimeType = null;
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeTypeID);
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeType);
			}
		}

		/// <summary>
		/// Тип периода начисления процентов по счету
		/// </summary>
		[RValidateProperty]
		public RStandardCollectionItem AccrualInterestPeriodTimeType
		{
			get
			{
				// An empty or null key means no period type. Otherwise the item is found by its
				// string id, and null is returned when the key is unknown.
				if (this.objAccrualInterestPeriodTimeType == null && String.IsNullOrEmpty(this.AccrualInterestPeriodTimeTypeID) == false)
				{
					this.objAccrualInterestPeriodTimeType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollectionDetail).FindByID(this.AccrualInterestPeriodTimeTypeID);
				}
				return this.objAccrualInterestPeriodTimeType;
			}
			set
			{
				// Clearing stores String.Empty rather than null as the key; the getter treats both
				// as "no type".
				this.objAccrualInterestPeriodTimeType = value;
				if (this.objAccrualInterestPeriodTimeType != null)
				{
					this.sAccrualInterestPeriodTimeTypeID = this.objAccrualInterestPeriodTimeType.StringID;
				}
				else
				{
					this.sAccrualInterestPeriodTimeTypeID = String.Empty;
				}
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeTypeID);
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeType);
			}
		}
		#endregion
		#region Тип начала начисления процентов

		/// <summary>
		/// Идентификатор типа начала начисления процентов
		/// </summary>
		[RSavedProperty("T36IPSD", "p_nIPSD")]
		private decimal? AccrualInterestStartTypeID
		{
			get
			{
				// Raw stored start-type code; AccrualInterestStartType maps it to the enum.
				CheckLoad();
				return nAccrualInterestStartTypeID;
			}
			set
			{
				nAccrualInterestStartTypeID = value;
				NotifyPropertyChanged(() => AccrualInterestStartType);
			}
		}
		/// <summary>
		/// Тип начала начисления процентов
		/// </summary>
		[RValidateProperty]
		public RAccrualStartTypes AccrualInterestStartType
		{
			get
			{
				// null maps to None, 0 maps to FirstDayOfPeriod, and every other number maps to
				// LastDayOfPeriod. A stored 1 or 5 both read as LastDayOfPeriod.
				if (AccrualInterestStartTypeID == null)
				{
					return RAccrualStartTypes.None;
				}

				else if (AccrualInterestStartTypeID == 0)//по умолчанию
				{
					return RAccrualStartTypes.FirstDayOfPeriod;
				}
				else
				{
					return RAccrualStartTypes.LastDayOfPeriod;
				}
			}
			set
			{
				// Inverse mapping: None is stored as null, FirstDayOfPeriod as 0, and any other
				// enum value as 1.
				if (value == RAccrualStartTypes.None)
				{
					nAccrualInterestStartTypeID = null;
				}
				else if (value == RAccrualStartTypes.FirstDayOfPeriod)
				{
					nAccrualInterestStartTypeID = 0;
				}
				else
				{
					nAccrualInterestStartTypeID = 1;
				}
				NotifyPropertyChanged(() => AccrualInterestStartType);
			}
		}
		#endregion
		#region На сколько дней сдвинуть начало начисления процентов

		/// <summary>
		/// На сколько дней сдвинуть начало начисления процентов
		/// </summary>
		[RSavedProperty("T36ISDD", "p_nISDD")]
		public decimal? AccrualInterestStartDaysOffset
		{
			get
			{
				// Persisted day shift of the accrual start, stored as given with no range check
				// here.
				CheckLoad();
				return nAccrualInterestStartDaysOffset;
			}
			set
			{
				nAccrualInterestStartDaysOffset = value;
				NotifyPropertyChanged(() => AccrualInterestStartDaysOffset);
			}
		}
		#endregion
		#region Фиксированная схема процентов
		/// <summary>
		/// Идентификатор фиксированной схемы процентов
		/// </summary>
		[RSavedProperty("T36IRCF", "p_nIRCF")]
		private decimal? AccountInterestSchemaFixed
		{
			get
			{
				// Stored fixed-schema marker read by IsAccountInterestSchemaFixed.
				CheckLoad();
				return nIsAccountInterestSchemaFixed;
			}
			set
			{
				nIsAccountInterestSchemaFixed = value;
				NotifyPropertyChanged(() => IsAccountInterestSchemaFixed);
			}
		}
		/// <summary>
		/// Является фиксированной схемой процентов
		/// </summary>
		public bool IsAccountInterestSchemaFixed
		{
			get
			{
				// Null and 0 read as false; any other stored number, for example 1 or 2, reads as
				// true.
				if (AccountInterestSchemaFixed == null
					|| AccountInterestSchemaFixed == 0)
				{
					return false;
				}
				return true;
			}
			set
			{
				// Writes only 1 or 0, so after any assignment the stored value is never null.
				if (value == true)
				{
					nIsAccountInterestSchemaFixed = 1;
				}
				else
				{
					nIsAccountInterestSchemaFixed = 0;
				}
				NotifyPropertyChanged(() => IsAccountInterestSchemaFixed);
			}
		}
		#endregion
		#region Счет для которого существует ссылка (Дочерний счет продукта)
		/// <summary>
		/// Идентификатор счета для которого существует ссылка (Дочерний счет продукта)
		/// </summary>
		[RSavedProperty("T36RAAF", "p_nRAAF")]
		public decimal? ReferenceAccountTypeID
		{
			get
			{
				// Persisted id of the child account type that this account refers to.
				CheckLoad();
				return nReferenceAccountTypeID;
			}
			set
			{
				// On a real change the cached type is dropped. The resets performed by the
				// ReferenceAccountType setter do not run on this path.
				if (nReferenceAccountTypeID != value)
				{
					nReferenceAccountTypeID = value;
					objReferenceAccountType = null;
					NotifyPropertyChanged(() => ReferenceAccountType);
				}
			}
		}

		/// <summary>
		/// Счет для которого существует ссылка (Дочерний счет продукта)
		/// </summary>
		public IAccountType ReferenceAccountType
		{
			get
			{
				if (objReferenceAccountType == null)
				{
					// Resolved by positive id, and null otherwise.
					if (ReferenceAccountTypeID > 0)
					{
						objReferenceAccountType = RBusinessObjectFactory.Current.GetObject<IAccountType>((decimal)ReferenceAccountTypeID);
					}
				}
				return objReferenceAccountType;
			}
			set
			{
				// Runs whenever the new value is a different reference from the cached one,
				// including null to non-null and back. Assigning the same instance does nothing.
				if (objReferenceAccountType == null && value != null
					|| objReferenceAccountType != null && !objReferenceAccountType.Equals(value)
					|| objReferenceAccountType != value)
				{
					objReferenceAccountType = value;
					if (objReferenceAccountType == null)
					{
						// Clearing the reference only clears the id. Settings that were wiped when
						// the reference was set are not restored.
						nReferenceAccountTypeID = null;
					}
					else
					{
						// A referencing account takes its numbering, schemas, tariffs and accrual
						// rules from the referenced account, so all of its own such settings are
						// blanked below.
						nReferenceAccountTypeID = objReferenceAccountType.ID;
						// Null here drops the cached AccountII too, through the
						// BalanceAccountNumber setter.
						BalanceAccountNumber = null;
						// Empty strings do not loop back: the AccountNumTemplate setter clears
						// ReferenceAccountType only for a non-empty template.
						AccountNumberMask = String.Empty;
						AccountNumTemplate = String.Empty;
						InterestSchemaSelectTree = null;
						AvailableInterestSchemaCollection = null;
						TariffCollection = null;
						IsDisableLinkSchemaOnOpeningContract = false;
						IsAccountInterestSchemaFixed = false;
						IsAccountInterestSchemaStartFromLastPayment = false;
						//условия схемы для процентов
						AccountInterestSchema = null;
						AccrualInterestPeriodStartMethodID = String.Empty;
						AccrualInterestPeriodTimeUnit = null;
						AccrualInterestPeriodTimeType = null;
						AccrualInterestStartType = RAccrualStartTypes.None;
						InterestDateCorrectionMethod = RDateCorrectionMethods.None;
						InterestAccountCalcVariant = null;
						IsIncludeProlongDateForAccountInterestSchema = false;
						// Setting a method first clears its matching after-end schema. With
						// InterestSchema the cleared id becomes null, not 0.
						AccountInterestMethodAfterContractEndDateBeforeProlong = RAccountInterestMethodsBeyondPeriod.InterestSchema;
						AccountInterestSchemaIDAfterContractEndDateBeforeProlong = null;
						AccountInterestMethodAfterContractEndDate = RAccountInterestMethodsBeyondPeriod.InterestSchema;
						AccountInterestSchemaAfterContractEndDate = null;
						//условия схемы для пониженных процентов
						ReducedInterestSchemaSelectTree = null;
						ReducedAccountInterestSchema = null;
						IsReducedAccountInterestSchemaStartFromLastPayment = false;
						IsAccountReducedInterestSchemaFixed = false;
						IsExcludingCapitalizedReducedInterest = false;
						IsIncludeProlongDateForAccountReducedInterestSchema = false;
						//ключи доп параметров - вид счёта
						AccountCBClassifier = null;
					}
					NotifyPropertyChanged(() => ReferenceAccountType);
				}
			}
		}
		#endregion
		#region Ссылка на счет
		/// <summary>
		/// Ссылка на счет
		/// </summary>
		[RSavedProperty("t36_arh", "p_nARH")]
		private decimal ArchiveID
		{
			get
			{
				// Persisted link value; the setter stores it without any change notification.
				CheckLoad();
				return nARH;
			}
			set
			{
				nARH = value;
			}
		}
		#endregion
		#region Балансовый номер счета

		/// <summary>
		/// Балансовый номер счета
		/// </summary>
		[RSavedProperty("T36BACC", "p_sBACC")]
		public string BalanceAccountNumber
		{
			get
			{
				// Holds either a second-order account name or, for parent-type references, an
				// account type id written as text. Which one it is depends on the reference flags.
				CheckLoad();
				return sBalanceAccountNumber;
			}
			set
			{
				// On a change, the cached second-order account is dropped, and both AccountII and
				// ReferenceAnotherAgreeAccountType are signalled, since either of them may be
				// derived from this string.
				if (sBalanceAccountNumber != value)
				{
					sBalanceAccountNumber = value;
					objAccountII = null;

					NotifyPropertyChanged(() => BalanceAccountNumber);
					NotifyPropertyChanged(() => AccountII);
					NotifyPropertyChanged(() => ReferenceAnotherAgreeAccountType);

				}
			}
		}

		/// <summary>
		/// Является ли реквизит BalanceAccountNumber ссылкой на счет второго порядка
		/// </summary>
		public bool IsBalanceAccountNumberRefToAccountII
		{
			get
			{
				// True for ordinary accounts. For accounts that reference another contract, it is
				// true only when IsReferenceParentBalanceAccount is set. For example, reference
				// flag on and parent-balance flag off gives false.
				if (!IsReferenceToAnotherContractAccount //для обычных продуктов
					|| (IsReferenceToAnotherContractAccount //для центрального учета
					&& this.IsReferenceParentBalanceAccount == true))
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Счет второго порядка
		/// </summary>
		[RValidateProperty]
		public IAccountingPlanAccount AccountII
		{
			get
			{
				// Resolves only when the number counts as a second-order account name and is not
				// empty. A lookup that finds nothing leaves null, and the lookup is retried on the
				// next read.
				if (objAccountII == null
					&& IsBalanceAccountNumberRefToAccountII
					&& !String.IsNullOrEmpty(BalanceAccountNumber))
				{
					List<QUARATOR.AccountPlan.Models.RAccountingPlanAccount> legalList = new List<QUARATOR.AccountPlan.Models.RAccountingPlanAccount>();
					// Products of type 180 search the legal second-order account list; every other
					// product type searches the natural list. The first entry whose Name equals
					// the number wins.
					if (this.Product.TypeID == 180)
					{
						legalList = RBankProductCollectionPull.LegalAccountIICollection.Where(entry => entry.Name == BalanceAccountNumber).ToList(); 
					}
					else
					{
						legalList = RBankProductCollectionPull.NaturalAccountIICollection.Where(entry => entry.Name == BalanceAccountNumber).ToList();
					}
					

					if (legalList.Count() > 0)
					{
						objAccountII = legalList[0];
					}
				}
				return objAccountII;
			}
			set
			{
				// The name is written into the field directly, so the BalanceAccountNumber setter
				// does not drop the object that was just assigned.
				objAccountII = value;
				if (objAccountII != null)//счет второго порядка
				{
					sBalanceAccountNumber = objAccountII.Name;
					// A second-order account excludes a child reference and a parent-type
					// reference. The latter is cleared only when its setter's three-flag guard
					// passes.
					ReferenceAccountType = null;
					ReferenceAnotherAgreeAccountType = null;
					if (ProductGroupListOtherContract != null)
					{
						ProductGroupListOtherContract.Clear();
					}
					// Ordinary accounts inherit the pattern and mask of the second-order account,
					// and only into empty fields, so values entered by hand are kept. Accounts
					// that reference another contract or a parent have both cleared.
					if (!this.IsReferenceToAnotherContractAccount && !this.IsReferenceParentBalanceAccount)
					{
						if (String.IsNullOrEmpty(AccountNumTemplate))
						{
							AccountNumTemplate = objAccountII.AccountNodeNumberPattern;
						}
						if (String.IsNullOrEmpty(AccountNumberMask))
						{
							AccountNumberMask = objAccountII.AccountNodeMask;
						}
					}
					else
					{
						AccountNumTemplate = String.Empty;
						AccountNumberMask = String.Empty;
					}
				}
				else
				{
					// Clearing stores an empty string, not null.
					sBalanceAccountNumber = String.Empty;
				}
				NotifyPropertyChanged(() => BalanceAccountNumber);
				NotifyPropertyChanged(() => AccountII);
			}
		}
		#endregion
		#region Групповое имя счета для другого договора
		/// <summary>
		/// Коллекция отощащенной группы для счета второго порядка другого продукта
		/// </summary>
		public ObservableCollection<RProductGroup> ProductGroupListOtherContract
		{
			get
			{
				// Built only for accounts that reference another contract and have neither parent
				// flag. It maps each object link of typical link 206 and member 421 to a product
				// group through its member id. In every other case the getter returns null, so
				// callers check for null.
				if (objProductGroupListOtherContract == null
					&& IsReferenceToAnotherContractAccount
					&& !this.IsReferenceParentBalanceAccount
					&& !this.IsReferenceParentTypeAccount)
				{
					objProductGroupListOtherContract = new ObservableCollection<RProductGroup>(ObjectLinkCollection.Where(entry =>
																			   entry.TypicalLink.ID == 206
																			   && entry.TypicalLinkMember.ID == 421).Select(entry => RBankProductCollectionPull.BankProductGroupList.FindByID(entry.Member.ID)));
					// Once built, the list stays cached even if the flags change later. Its edits
					// are turned into object link changes by the handler below.
					objProductGroupListOtherContract.CollectionChanged += new NotifyCollectionChangedEventHandler(ProductGroupListOtherContract_CollectionChanged);
				}
				return objProductGroupListOtherContract;
			}
		}

		private void ProductGroupListOtherContract_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Add and remove events carry item lists; Reset, which Clear raises, does not, so it
			// is handled in the branch below.
			if (e.Action != NotifyCollectionChangedAction.Reset)
			{
				if (e.NewItems != null)
				{
					foreach (RProductGroup objItem in e.NewItems)
					{
						// An added group first reuses an existing 206/421 link to the same member
						// and revives it if it was marked deleted. Only when there is no such link
						// is a new one created.
						List<IObjectLink> objTempList = ObjectLinkCollection.Where(entry =>
																			   entry.TypicalLink.ID == 206
																			   && entry.TypicalLinkMember.ID == 421
																			   && entry.Member.ID == objItem.ID).ToList();
						if (objTempList.Count() > 0)
						{
							if (objTempList[0].Deleted == true)
							{
								objTempList[0].Deleted = false;
							}
						}
						else
						{
							RObjectLink objLink = RBusinessObjectFactory.Current.CreateObject<IObjectLink>() as RObjectLink;
							RTypicalLinkMember objMember = RBusinessObjectFactory.Current.GetObject<RTypicalLinkMember>(421);
							// The new link joins this account to the group through member 421, in
							// Active state, recorded for the current user.
							objLink.Create(objMember, this, new RTypicalLinkRole(), objItem, new RTypicalLinkRole(), null, null, REnvironment.Current.User, String.Empty, RTypicalLinkMemberState.Active);
							ObjectLinkCollection.Add(objLink);
						}
					}
				}
				if (e.OldItems != null)
				{
					foreach (RProductGroup objItem in e.OldItems)
					{
						// A removed group marks its first link that is not yet deleted as Deleted
						// rather than removing it, so the deletion remains to be saved.
						List<IObjectLink> objTempList = ObjectLinkCollection.Where(entry =>
																			   entry.TypicalLink.ID == 206
																			   && entry.TypicalLinkMember.ID == 421
																			   && entry.Member.ID == objItem.ID
																			   && entry.Deleted != true).ToList();
						if (objTempList.Count() > 0)
						{
							objTempList[0].Deleted = true;
						}
					}
				}
			}
			else
			{
				// Clear raises Reset with no OldItems, so every live 206/421 link of this account
				// is marked Deleted.
				List<IObjectLink> objTempList = ObjectLinkCollection.Where(entry =>
																			   entry.TypicalLink.ID == 206
																			   && entry.TypicalLinkMember.ID == 421
																			   && entry.Deleted != true).ToList();
				foreach (IObjectLink objItem in objTempList)
				{
					objItem.Deleted = true;
				}
			}
			NotifyPropertyChanged(() => ProductGroupListOtherContract);
		}

		/// <summary>
		/// Групповое имя счета для другого договора
		/// </summary>
		[RValidateProperty]
		public IAccountType ReferenceAnotherAgreeAccountType
		{
			get
			{
				// Resolves only for a reference to another contract with both parent flags set and
				// a number present. The number is then read as a decimal account type id, and text
				// that fails decimal.TryParse leaves null.
				if (objReferenceAnotherAgreeAccountType == null //кэш
					&& IsReferenceToAnotherContractAccount //является ссылкой на счет                    
					&& !String.IsNullOrEmpty(BalanceAccountNumber) //выбран
					&& this.IsReferenceParentBalanceAccount == true //ссылается на ГИ счета
					&& this.IsReferenceParentTypeAccount == true)  //ссылается на ГИ счета
				{
					decimal nAccountInterestSchemaID = 0;
					if (decimal.TryParse(BalanceAccountNumber, out nAccountInterestSchemaID) == true)
					{
						objReferenceAnotherAgreeAccountType = RBusinessObjectFactory.Current.GetObject<IAccountType>(nAccountInterestSchemaID);

					}
				}

				return objReferenceAnotherAgreeAccountType;
			}
			set
			{
				// Assignments are ignored unless the account references another contract and both
				// parent flags are set.
				if (this.IsReferenceToAnotherContractAccount == true
					&& this.IsReferenceParentBalanceAccount == true
					&& this.IsReferenceParentTypeAccount == true)
				{
					objReferenceAnotherAgreeAccountType = value;
					if (objReferenceAnotherAgreeAccountType != null)//счет второго порядка
					{
						sBalanceAccountNumber = objReferenceAnotherAgreeAccountType.ID.ToString();

						AccountII = null;
						ReferenceAccountType = null;
						if (ProductGroupListOtherContract != null)
						{
							ProductGroupListOtherContract.Clear();
						}
					}
					else
					{
						sBalanceAccountNumber = String.Empty;
					}
					NotifyPropertyChanged(() => BalanceAccountNumber);
					NotifyPropertyChanged(() => ReferenceAnotherAgreeAccountType);
				}
			}
		}
		#endregion
		#region Шаблон номера лицевого счета

		/// <summary>
		/// Шаблон номера лицевого счета
		/// </summary>
		[RSavedProperty("T36ANTM", "p_sANTM")]
		public string AccountNumTemplate
		{
			get
			{
				// Pattern used for the account number. Setting a non-empty one excludes a child
				// reference.
				CheckLoad();
				return sAccountNumTemplate;
			}
			set
			{
				sAccountNumTemplate = value;
				// Empty or null leaves ReferenceAccountType alone, which lets the
				// ReferenceAccountType and flag setters blank the template without recursing.
				if (String.IsNullOrEmpty(sAccountNumTemplate) == false)
				{
					this.ReferenceAccountType = null;
				}
				NotifyPropertyChanged(() => AccountNumTemplate);
			}
		}
		#endregion
		#region Валюта счета
		/// <summary>
		/// Идентификатор валюты счета
		/// </summary>
		[RSavedProperty("T36ACRC", "p_nACRC")]
		public decimal? CurrencyID
		{
			get
			{
				// Persisted currency id. After the Currency setter has cleared the currency it is
				// 0, not null.
				CheckLoad();
				return nCurrencyID;
			}
			set
			{
				// Only a real change drops the cached currency. The collection resets done by the
				// Currency setter do not run on this path.
				if (nCurrencyID != value)
				{
					nCurrencyID = value;
					objCurrency = null;
					NotifyPropertyChanged(()=>CurrencyID);
					NotifyPropertyChanged(()=>Currency);
				}
			}
		}

		/// <summary>
		/// Валюта счета
		/// </summary>
		[RValidateProperty]
		public ICurrency Currency
		{
			get
			{
				if (objCurrency == null)
				{
					// Resolved by positive id; an id of 0 or null gives no currency.
					if (CurrencyID > 0)
					{
						objCurrency = RBusinessObjectFactory.Current.GetObject<ICurrency>((decimal)CurrencyID);
					}
				}
				return objCurrency;
			}
			set
			{
				// Runs when the new value is a different reference, with no Equals-only shortcut.
				if (objCurrency != null && !objCurrency.Equals(value)
					|| objCurrency != value)
				{
					objCurrency = value;
					if (objCurrency == null)
					{
						// A stored 0 also makes the getter return null, and VirtCheckValue raises
						// no missing-currency error when CurrencyID is 0. A null CurrencyID does
						// raise it, because null != 0 holds.
						nCurrencyID = 0;//сделано принудительно не null; чтобы счет всегда сохранялся в БД
					}
					else
					{
						nCurrencyID = objCurrency.ID;
					}

					// Available schemas, tariffs and the schema tree depend on the currency, so
					// all three are cleared and reloaded on their next read.
					AvailableInterestSchemaCollection = null;
					TariffCollection = null;
					InterestSchemaSelectTree = null;
					NotifyPropertyChanged(()=>Currency);
					NotifyPropertyChanged(()=>CurrencyID);
				}
			}
		}

		#endregion
		#region Флаги
		/// <summary>
		/// Флаги
		/// </summary>
		[RSavedProperty("T36ACFL", "p_nACFL")]
		private decimal Flags
		{
			get
			{
				// All Is* flag properties below read their bit from this one number.
				CheckLoad();
				return nFlags;
			}
			set
			{
				// Assigning the whole number can change any bit, so every bit-backed property is
				// signalled.
				nFlags = value;
				NotifyPropertyChanged(() => IsReferenceToAnotherContractAccount);
				NotifyPropertyChanged(() => IsCartAccount);
				NotifyPropertyChanged(() => IsMainAccountLink);
				NotifyPropertyChanged(() => IsReducedAccountInterestSchemaStartFromLastPayment);
				NotifyPropertyChanged(() => IsAccountInterestSchemaStartFromLastPayment);
				NotifyPropertyChanged(() => IsLoanDebtAccount);
				NotifyPropertyChanged(() => IsOverdueLoanDebtAccount);
				NotifyPropertyChanged(() => IsAccountReducedInterestSchemaFixed);
				NotifyPropertyChanged(() => IsExcludingCapitalizedReducedInterest);
				NotifyPropertyChanged(() => IsAccountForFixingLoanDebtInterest);
				NotifyPropertyChanged(() => IsAccountForFixingLoanDebtCommission);
				NotifyPropertyChanged(() => IsReferenceParentBalanceAccount);
				NotifyPropertyChanged(() => IsIncludeProlongDateForAccountInterestSchema);
				NotifyPropertyChanged(() => IsIncludeProlongDateForAccountReducedInterestSchema);
				NotifyPropertyChanged(() => IsReferenceParentTypeAccount);
				NotifyPropertyChanged(() => IsDisableLinkSchemaOnOpeningContract);
			}
		}

		/// <summary>
		/// Флаги
		/// </summary>
		private RProductAccountFlag FlagsEnumeration
		{
			get
			{
				// Cast through int: any fractional part is truncated, and a value outside the int
				// range makes the conversion throw OverflowException.
				return (RProductAccountFlag)(int)Flags;
			}
			set
			{
				// Written to the field without notification; each flag setter signals its own
				// property after calling this.
				nFlags = (decimal)(int)value;
			}
		}

		/// <summary>
		/// Является отсылкой к счету другого продукта
		/// </summary>
		public bool IsReferenceToAnotherContractAccount
		{
			get
			{
				// Bit ReferenceAccountOfAnotherContract: the account stands for an account of
				// another contract rather than one of its own.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.ReferenceAccountOfAnotherContract);
			}
			set
			{
				// The setter does not check whether the bit changed, so assigning the current
				// value still runs every reset below.
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.ReferenceAccountOfAnotherContract, value);
				// A child reference and its own numbering are dropped in both directions.
				this.ReferenceAccountType = null;
				this.AccountNumberMask = String.Empty;
				this.AccountNumTemplate = String.Empty;
				if (value == true)
				{
					// Turning the reference on wipes every setting of its own: schemas, trees,
					// collections, accrual rules, reduced-schema flags and the CB classifier.
					// These come from the referenced contract's account instead.
					AccountInterestSchema = null;
					AccountNumberMask = null;
					AccountNumTemplate = null;
					InterestSchemaSelectTree = null;
					AvailableInterestSchemaCollection = null;
					TariffCollection = null;
					IsDisableLinkSchemaOnOpeningContract = false;
					IsAccountInterestSchemaFixed = false;
					IsAccountInterestSchemaStartFromLastPayment = false;
					AccrualInterestPeriodStartMethodID = String.Empty;
					AccrualInterestPeriodTimeUnit = null;
					AccrualInterestPeriodTimeType = null;
					AccrualInterestStartType = RAccrualStartTypes.None;
					InterestDateCorrectionMethod = RDateCorrectionMethods.None;
					InterestAccountCalcVariant = null;
					IsIncludeProlongDateForAccountInterestSchema = false;
					AccountInterestMethodAfterContractEndDateBeforeProlong = RAccountInterestMethodsBeyondPeriod.InterestSchema;
					AccountInterestSchemaIDAfterContractEndDateBeforeProlong = null;
					AccountInterestMethodAfterContractEndDate = RAccountInterestMethodsBeyondPeriod.InterestSchema;
					AccountInterestSchemaAfterContractEndDate = null;
					ReducedInterestSchemaSelectTree = null;
					ReducedAccountInterestSchema = null;
					IsReducedAccountInterestSchemaStartFromLastPayment = false;
					IsAccountReducedInterestSchemaFixed = false;
					IsExcludingCapitalizedReducedInterest = false;
					IsIncludeProlongDateForAccountReducedInterestSchema = false;
					AccountCBClassifier = null;//ключи доп параметров - вид счёта
				}
				else
				{
					// With the bit already off, the getter builds no new list. Only a list cached
					// earlier is cleared, and its Reset marks the 206/421 links deleted.
					if (ProductGroupListOtherContract != null)
					{
						ProductGroupListOtherContract.Clear();
					}
					// Clearing AccountII empties the balance number. Both parent flags are then
					// reset, since they only have meaning for a reference.
					AccountII = null;
					this.IsReferenceParentTypeAccount = false;
					this.IsReferenceParentBalanceAccount = false;
				}
				NotifyPropertyChanged(() => IsReferenceToAnotherContractAccount);
			}
		}

		/// <summary>
		/// Является корзинным счетом
		/// </summary>
		public bool IsCartAccount
		{
			get
			{
				// Every simple flag property from here on reads one bit, and its setter passes
				// only that bit to BitUtility.SetFlag and stores the whole result back.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.IsCartAccount);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.IsCartAccount, value);
				NotifyPropertyChanged(() => IsCartAccount);
			}
		}

		/// <summary>
		/// Если тип предложения Propose_To_Main_Account, то его или добавить в ссылки на счет BankProductProperty.MAIN_ACCOUNT, либо сделать IsMainAccountLink = true
		/// </summary>
		public bool IsMainAccountLink
		{
			get
			{
				// Bit MainAccountLink, with no side effects on other settings.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.MainAccountLink);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.MainAccountLink, value);
				NotifyPropertyChanged(() => IsMainAccountLink);
			}
		}

		/// <summary>
		/// Начислять проценты, начиная с последнего платежа
		/// </summary>
		public bool IsReducedAccountInterestSchemaStartFromLastPayment
		{
			get
			{
				// Bit ProcentMode; this bit is read by the reduced-schema property, not the main
				// one.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.ProcentMode);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.ProcentMode, value);
				NotifyPropertyChanged(() => IsReducedAccountInterestSchemaStartFromLastPayment);
			}
		}

		/// <summary>
		/// только для FUN_PRODUCT_EDIT
		/// </summary>
		public bool IsAccountInterestSchemaStartFromLastPayment
		{
			get
			{
				// Bit MainProcentMode, used by the main interest schema. It is reset together with
				// the other main-schema settings when a reference is set.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.MainProcentMode);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.MainProcentMode, value);
				NotifyPropertyChanged(() => IsAccountInterestSchemaStartFromLastPayment);
			}
		}

		/// <summary>
		/// Задолженность по ссуде
		/// </summary>
		public bool IsLoanDebtAccount
		{
			get
			{
				// Bit IsDebtAccount, with no side effects.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.IsDebtAccount);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.IsDebtAccount, value);
				NotifyPropertyChanged(() => IsLoanDebtAccount);
			}
		}

		/// <summary>
		/// Просроченная задолженность по ссуде
		/// </summary>
		public bool IsOverdueLoanDebtAccount
		{
			get
			{
				// Bit IsBadDebtAccount, with no side effects.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.IsBadDebtAccount);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.IsBadDebtAccount, value);
				NotifyPropertyChanged(() => IsOverdueLoanDebtAccount);
			}
		}

		/// <summary>
		/// Вариант фиксированной схемы начисления процентов 
		/// </summary>
		/// <remarks>
		/// Если true, то после выбора схемы она будет оставаться выбранной для будущих договоров,
		/// т.е. в следующий раз она останется отмеченной.
		/// </remarks>
		public bool IsAccountReducedInterestSchemaFixed
		{
			get
			{
				// Bit CalculationInterestOnLowFixedRateScheme. The ReducedAccountInterestSchema
				// setter clears it when the reduced schema is removed.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.CalculationInterestOnLowFixedRateScheme);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.CalculationInterestOnLowFixedRateScheme, value);
				NotifyPropertyChanged(() => IsAccountReducedInterestSchemaFixed);
			}
		}

		/// <summary>
		/// Начислять проценты на счёт вознаграждения, без учета капитализации процентов
		/// </summary>
		public bool IsExcludingCapitalizedReducedInterest
		{
			get
			{
				// Bit ExcludingCapitalizedInterest; it is also cleared when the reduced schema is
				// removed.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.ExcludingCapitalizedInterest);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.ExcludingCapitalizedInterest, value);
				NotifyPropertyChanged(() => IsExcludingCapitalizedReducedInterest);
			}
		}

		/// <summary>
		/// Счет для фиксации задолженности по процентам по ссуде
		/// </summary>
		public bool IsAccountForFixingLoanDebtInterest
		{
			get
			{
				// Bit AccountForFixingInterest, with no side effects.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.AccountForFixingInterest);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.AccountForFixingInterest, value);
				NotifyPropertyChanged(() => IsAccountForFixingLoanDebtInterest);
			}
		}

		/// <summary>
		/// Счет для фиксации задолженности по комиссиям по ссуде
		/// </summary>
		public bool IsAccountForFixingLoanDebtCommission
		{
			get
			{
				// Bit AccountForFixingCommission, with no side effects.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.AccountForFixingCommission);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.AccountForFixingCommission, value);
				NotifyPropertyChanged(() => IsAccountForFixingLoanDebtCommission);
			}
		}

		/// <summary>
		/// Является родительским балансовым номером дочернего счета
		/// </summary>
		[RValidateProperty]
		public bool IsReferenceParentBalanceAccount
		{
			get
			{
				// Bit ReferenceAccount. Together with the reference bit it makes
				// BalanceAccountNumber count as a second-order account name.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.ReferenceAccount);
			}
			set
			{
				// Acts only when the bit really changes, so the Product category handler can reset
				// it without side effects when it is already off.
				if (BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.ReferenceAccount) != value)
				{
					FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.ReferenceAccount, value);
					if (value == false)
					{
						// Turning it off drops the second-order account and empties the balance
						// number.
						AccountII = null;
					}
					else
					{
						//так как родительские счета являются счетами второго порядка
						// а ЦБ учитывает разделение продуктов
						if (ProductGroupListOtherContract != null)
						{
							// Turning it on stops the group list from being built, and a cached
							// list is cleared so its links are marked deleted. AccountII is
							// signalled because the number now resolves as an account name.
							ProductGroupListOtherContract.Clear();
						}
						this.NotifyPropertyChanged(() => AccountII);
					}
					// The parent-type reference is cleared; its setter only acts while all three
					// reference flags are set.
					ReferenceAnotherAgreeAccountType = null;
					AccountNumTemplate = String.Empty;
					AccountNumberMask = String.Empty;
					NotifyPropertyChanged(() => IsReferenceParentBalanceAccount);
				}
			}
		}

		/// <summary>
		/// Включать дату пролонгации в срок вознаграждения по счету
		/// </summary>
		public bool IsIncludeProlongDateForAccountInterestSchema
		{
			get
			{
				// Bit Flag12; the AccountInterestSchema-related resets clear it.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.Flag12);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.Flag12, value);
				NotifyPropertyChanged(() => IsIncludeProlongDateForAccountInterestSchema);
			}
		}

		/// <summary>
		/// Включать дату пролонгации в срок вознаграждения по счету
		/// </summary>
		public bool IsIncludeProlongDateForAccountReducedInterestSchema
		{
			get
			{
				// Bit Flag13; the ReducedAccountInterestSchema setter clears it together with the
				// other reduced flags.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.Flag13);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.Flag13, value);
				NotifyPropertyChanged(() => IsIncludeProlongDateForAccountReducedInterestSchema);
			}
		}

		/// <summary>
		/// Является родительским грпуповым именем дочернего счета
		/// </summary>
		[RValidateProperty]
		public bool IsReferenceParentTypeAccount
		{
			get
			{
				// Bit Flag14. Set together with the parent-balance flag, it makes
				// BalanceAccountNumber an account type id rather than an account name.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.Flag14);
			}
			set
			{
				// Acts only on a real change, the same as the parent-balance flag.
				if (BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.Flag14) != value)
				{
					FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.Flag14, value);
					if (value == true)
					{
						// Turning it on drops the second-order account and clears any cached group
						// list. ReferenceAnotherAgreeAccountType is signalled because the number
						// can now resolve to an account type.
						AccountII = null;
						//так как родительские счета являются счетами второго порядка
						// а ЦБ учитывает разделение продуктов
						if (ProductGroupListOtherContract != null)
						{
							ProductGroupListOtherContract.Clear();
						}
						this.NotifyPropertyChanged(() => ReferenceAnotherAgreeAccountType);
					}
					else
					{
						// Turning it off clears the parent-type reference, and AccountII is
						// signalled because the number may count as an account name again.
						ReferenceAnotherAgreeAccountType = null;
						NotifyPropertyChanged(() => AccountII);
					}
					AccountNumTemplate = String.Empty;
					AccountNumberMask = String.Empty;
					NotifyPropertyChanged(() => IsReferenceParentTypeAccount);
				}
			}
		}

		/// <summary>
		/// Отключить схему доступную для договора
		/// </summary>
		public bool IsDisableLinkSchemaOnOpeningContract
		{
			get
			{
				// Bit Flag15; the reference setters clear it along with the other schema settings.
				return BitUtility.BitGet(FlagsEnumeration, RProductAccountFlag.Flag15);
			}
			set
			{
				FlagsEnumeration = BitUtility.SetFlag(FlagsEnumeration, RProductAccountFlag.Flag15, value);
				NotifyPropertyChanged(() => IsDisableLinkSchemaOnOpeningContract);
			}
		}
		#endregion
		#region Маска лицевого номера счета
		/// <summary>
		/// Маска лицевого номера счета
		/// </summary>
		[RSavedProperty("T36MASK", "p_sMASK")]
		public string AccountNumberMask
		{
			get
			{
				// Persisted number mask. AccountII fills it only when it is empty, and the
				// reference setters blank it.
				CheckLoad();
				return sAccountNumberMask;
			}
			set
			{
				sAccountNumberMask = value;
				NotifyPropertyChanged(() => AccountNumberMask);
			}
		}
		#endregion
		#region Метод корректировки дат
		/// <summary>
		/// Идентификатор метода корректировки дат
		/// </summary>
		[RSavedProperty("T36IDCM", "p_nIDCM")]
		private decimal? InterestDateCorrectionMethodID
		{
			get
			{
				// Raw stored date correction code, mapped by InterestDateCorrectionMethod.
				CheckLoad();
				return nInterestDateCorrectionMethodID;
			}
			set
			{
				nInterestDateCorrectionMethodID = value;
				NotifyPropertyChanged(() => InterestDateCorrectionMethod);
			}
		}
		/// <summary>
		/// Метод корректировки дат
		/// </summary>
		public RDateCorrectionMethods InterestDateCorrectionMethod
		{

			get
			{
				// null and 0 map to WithoutCorrection, 1 to LastWorkDay, 2 to NextWorkDay, and any
				// other number, for example 3, to None.
				if (InterestDateCorrectionMethodID == 0 || InterestDateCorrectionMethodID == null)
				{
					return RDateCorrectionMethods.WithoutCorrection;
				}
				if (InterestDateCorrectionMethodID == 1)
				{
					return RDateCorrectionMethods.LastWorkDay;
				}
				if (InterestDateCorrectionMethodID == 2)
				{
					return RDateCorrectionMethods.NextWorkDay;
				}
				return RDateCorrectionMethods.None;
			}
			set
			{
				// Inverse mapping; None and any other value are stored as null. Because the getter
				// reads null as WithoutCorrection, assigning None reads back as WithoutCorrection.
				if (value == RDateCorrectionMethods.WithoutCorrection)
				{
					nInterestDateCorrectionMethodID = 0;
				}
				else if (value == RDateCorrectionMethods.LastWorkDay)
				{
					nInterestDateCorrectionMethodID = 1;
				}
				else if (value == RDateCorrectionMethods.NextWorkDay)
				{
					nInterestDateCorrectionMethodID = 2;
				}
				else
				{
					nInterestDateCorrectionMethodID = null;
				}
				NotifyPropertyChanged(() => InterestDateCorrectionMethod);
			}
		}
		#endregion
		#region Вариант расчета процентов по счету
		/// <summary>
		/// Идентификатор варианта расчета процентов по счету
		/// </summary>
		[RSavedProperty("T36IAVC", "p_nIAVC")]
		private decimal? InterestAccountCalcVariantID
		{
			get
			{
				// Persisted calculation variant id, looked up in the RInterestAccountCalcVariant
				// collection.
				CheckLoad();
				return nInterestAccountCalcVariantID;
			}
			set
			{
				// Drops the cached item so that the getter looks it up again.
				nInterestAccountCalcVariantID = value;
				objInterestAccountCalcVariant = null;
				NotifyPropertyChanged(() => InterestAccountCalcVariant);
			}
		}

		/// <summary>
		/// Вариант расчета процентов по счету 
		/// </summary>
		[RValidateProperty]
		public RStandardCollectionItem InterestAccountCalcVariant
		{
			get
			{
				if (this.objInterestAccountCalcVariant == null)
				{
					// A positive id is looked up after an int cast; null or an id of zero or less
					// falls back to item 1, so the getter returns the default item rather than
					// null whenever item 1 exists.
					if (this.InterestAccountCalcVariantID > 0)
					{
						this.objInterestAccountCalcVariant = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RInterestAccountCalcVariant).FindByID((int)this.InterestAccountCalcVariantID);
					}
					else
					{
						this.objInterestAccountCalcVariant = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RInterestAccountCalcVariant).FindByID(1);//По умолчанию
					}
				}
				return this.objInterestAccountCalcVariant;
			}
			set
			{
				// Null stores id 1 and leaves the cache empty, so the next read resolves item 1.
				// Because of this, the null check in VirtCheckValue normally sees the default
				// item.
				this.objInterestAccountCalcVariant = value;
				if (this.objInterestAccountCalcVariant == null)
				{
					this.nInterestAccountCalcVariantID = 1;//По умолчанию
					this.objInterestAccountCalcVariant = null;
				}
				else
				{
					this.nInterestAccountCalcVariantID = this.objInterestAccountCalcVariant.ID;
				}
				NotifyPropertyChanged(() => InterestAccountCalcVariant);
			}
		}
		#endregion
		#region Схема процентов после окончания договора
		/// <summary>
		/// Идентификатор схемы процентов после окончания договора
		/// </summary>
		[RSavedProperty("T36ISBC", "p_nISBC")]
		public decimal? AccountInterestSchemaIDAfterContractEndDate
		{
			get
			{
				// Persisted id of the schema used after the contract end date.
				CheckLoad();
				return nAccountInterestSchemaIDAfterContractEndDate;
			}
			set
			{
				// Drops the cached schema so the getter reloads it for the new id.
				nAccountInterestSchemaIDAfterContractEndDate = value;
				objAccountInterestSchemaAfterContractEndDate = null;
				NotifyPropertyChanged(() => AccountInterestSchemaAfterContractEndDate);
				NotifyPropertyChanged(() => AccountInterestSchemaIDAfterContractEndDate);
			}
		}

		/// <summary>
		/// Схема процентов после окончания договора
		/// </summary>
		public IShema AccountInterestSchemaAfterContractEndDate
		{
			get
			{
				if (objAccountInterestSchemaAfterContractEndDate == null)
				{
					// Only positive ids load. The 0 written for OtherInterestSchema therefore
					// reads back as no schema.
					if (AccountInterestSchemaIDAfterContractEndDate > 0)
					{
						objAccountInterestSchemaAfterContractEndDate = RBusinessObjectFactory.Current.GetObject<IShema>((decimal)AccountInterestSchemaIDAfterContractEndDate);
					}
				}
				return objAccountInterestSchemaAfterContractEndDate;
			}
			set
			{
				// Whether null becomes 0 or null depends on the current method. For example, with
				// method OtherInterestSchema and no schema, 0 is stored; with InterestSchema, null
				// is stored.
				objAccountInterestSchemaAfterContractEndDate = value;
				if (objAccountInterestSchemaAfterContractEndDate == null)
				{
					//при пустой схеме и методе, отличном от другой схемы, идентификатор обнуляется
					if (AccountInterestMethodAfterContractEndDate == RAccountInterestMethodsBeyondPeriod.OtherInterestSchema)
					{
						//сделано принудительно не null; чтобы счет всегда сохранялся в БД
						nAccountInterestSchemaIDAfterContractEndDate = 0;
					}
					else
					{
						nAccountInterestSchemaIDAfterContractEndDate = null;
					}
				}
				else
				{
					// The cast requires the schema to implement IBDObjectReference.
					nAccountInterestSchemaIDAfterContractEndDate = ((IBDObjectReference)objAccountInterestSchemaAfterContractEndDate).ID;
				}
				NotifyPropertyChanged(() => AccountInterestSchemaAfterContractEndDate);
				NotifyPropertyChanged(() => AccountInterestSchemaIDAfterContractEndDate);
			}
		}
		#endregion
		#region Метод расчета процентов после окончания договора
		/// <summary>
		/// Идентификатор метода расчета процентов после окончания договора
		/// </summary>
		[RSavedProperty("T36IBCF", "p_nIBCF")]
		private decimal AccountInterestMethodAfterContractEndDateID
		{
			get
			{
				// Raw stored method code for interest after the contract end.
				CheckLoad();
				return nAccountInterestMethodAfterContractEndDateID;
			}
			set
			{
				// Stores the code without clearing the schema, unlike the enum setter.
				nAccountInterestMethodAfterContractEndDateID = value;
				NotifyPropertyChanged(() => AccountInterestMethodAfterContractEndDate);
			}
		}

		/// <summary>
		/// Метод расчета процентов после окончания договора
		/// </summary>
		[RValidateProperty]
		public RAccountInterestMethodsBeyondPeriod AccountInterestMethodAfterContractEndDate
		{
			get
			{
				// Cast through int to the enum, so any stored number gives an enum value,
				// including numbers not defined in it.
				return (RAccountInterestMethodsBeyondPeriod)(int)AccountInterestMethodAfterContractEndDateID;
			}
			set
			{
				// The method is stored before the schema is cleared, because the schema setter
				// reads the new method to choose between 0 and null.
				nAccountInterestMethodAfterContractEndDateID = (decimal)(int)value;
				AccountInterestSchemaAfterContractEndDate = null;
				NotifyPropertyChanged(() => AccountInterestMethodAfterContractEndDate);
				// ReducedAccountInterestSchema is signalled because choosing ReducedInterestSchema
				// makes a missing reduced schema a validation error.
				NotifyPropertyChanged(() => ReducedAccountInterestSchema);
			}
		}
		#endregion
		#region Метод расчета процентов после окончания договора без учета пролонгации договора
		/// <summary>
		/// Идентификатор метода расчета процентов после окончания договора без учета пролонгации договора
		/// </summary>
		[RSavedProperty("T36IBPF", "p_nIBPF")]
		private decimal AccountInterestMethodAfterContractEndDateBeforeProlongID
		{
			get
			{
				// Raw stored method code for the before-prolongation variant.
				CheckLoad();
				return nAccountInterestMethodAfterContractEndDateBeforeProlongID;
			}
			set
			{
				nAccountInterestMethodAfterContractEndDateBeforeProlongID = value;
				NotifyPropertyChanged(() => AccountInterestMethodAfterContractEndDateBeforeProlong);
			}
		}

		/// <summary>
		/// Метод расчета процентов после окончания договора без учета пролонгации договора
		/// </summary>
		[RValidateProperty]
		public RAccountInterestMethodsBeyondPeriod AccountInterestMethodAfterContractEndDateBeforeProlong
		{
			get
			{
				// Same int-to-enum cast as the after-end method.
				return (RAccountInterestMethodsBeyondPeriod)(int)AccountInterestMethodAfterContractEndDateBeforeProlongID;
			}
			set
			{
				// Ordered as in the after-end setter: the method is stored first, so clearing the
				// schema stores 0 for OtherInterestSchema and null otherwise.
				nAccountInterestMethodAfterContractEndDateBeforeProlongID = (decimal)(int)value;
				AccountInterestSchemaIDAfterContractEndDateBeforeProlong = null;
				NotifyPropertyChanged(() => AccountInterestMethodAfterContractEndDateBeforeProlong);
				NotifyPropertyChanged(() => ReducedAccountInterestSchema);
			}
		}
		#endregion
		#region Схема процентов после окончания договора без учета пролонгации договора
		/// <summary>
		/// Идентификатор схемы процентов после окончания договора без учета пролонгации договора
		/// </summary>
		[RSavedProperty("T36ISBP", "p_nISBP")]
		public decimal? AccountInterestSchemaIDAfterContractEndDateBeforeProlongID
		{
			get
			{
				// Persisted id of the before-prolongation after-end schema.
				CheckLoad();
				return nAccountInterestSchemaIDAfterContractEndDateBeforeProlongID;
			}
			set
			{
				// Drops the cached schema so the next read reloads it.
				nAccountInterestSchemaIDAfterContractEndDateBeforeProlongID = value;
				objAccountInterestSchemaIDAfterContractEndDateBeforeProlong = null;
				NotifyPropertyChanged(() => AccountInterestSchemaIDAfterContractEndDateBeforeProlongID);
				NotifyPropertyChanged(() => AccountInterestSchemaIDAfterContractEndDateBeforeProlong);
			}
		}

		/// <summary>
		/// Схема процентов после окончания договора без учета пролонгации договора
		/// </summary>
		public IShema AccountInterestSchemaIDAfterContractEndDateBeforeProlong
		{
			get
			{
				if (this.objAccountInterestSchemaIDAfterContractEndDateBeforeProlong == null)
				{
					// Loads only for ids above zero.
					if (AccountInterestSchemaIDAfterContractEndDateBeforeProlongID > 0)
					{
						this.objAccountInterestSchemaIDAfterContractEndDateBeforeProlong = RBusinessObjectFactory.Current.GetObject<IShema>((decimal)AccountInterestSchemaIDAfterContractEndDateBeforeProlongID);
					}
				}
				return this.objAccountInterestSchemaIDAfterContractEndDateBeforeProlong;
			}
			set
			{
				// Null becomes 0 under OtherInterestSchema and null otherwise, decided by the
				// method stored before this call.
				this.objAccountInterestSchemaIDAfterContractEndDateBeforeProlong = value;
				if (objAccountInterestSchemaIDAfterContractEndDateBeforeProlong == null)
				{
					if (AccountInterestMethodAfterContractEndDateBeforeProlong == RAccountInterestMethodsBeyondPeriod.OtherInterestSchema)
					{
						//сделано принудительно не null; чтобы счет всегда сохранялся в БД
						nAccountInterestSchemaIDAfterContractEndDateBeforeProlongID = 0;
					}
					else
					{
						nAccountInterestSchemaIDAfterContractEndDateBeforeProlongID = null;
					}
				}
				else
				{
					nAccountInterestSchemaIDAfterContractEndDateBeforeProlongID = ((IBDObjectReference)objAccountInterestSchemaIDAfterContractEndDateBeforeProlong).ID;
				}
				NotifyPropertyChanged(() => AccountInterestSchemaIDAfterContractEndDateBeforeProlongID);
				NotifyPropertyChanged(() => AccountInterestSchemaIDAfterContractEndDateBeforeProlong);
			}
		}
		#endregion
		#region Алгоритм начислений процентов

		/// <summary>
		/// Алгоритм начислений процентов
		/// </summary>
		[RSavedProperty("T36IPBM", "p_sIPBM")]
		private string AccrualInterestPeriodStartMethodID
		{
			get
			{
				// Algorithm text persisted as the period start method; "-1" and empty both mean
				// none.
				CheckLoad();
				return sAccrualInterestPeriodStartMethodID;
			}
			set
			{
				// Drops the built algorithm object so the getter rebuilds it from the new text.
				sAccrualInterestPeriodStartMethodID = value;
				objAccrualInterestPeriodStartMethod = null;
				NotifyPropertyChanged(() => AccrualInterestPeriodStartMethod);
			}
		}

		/// <summary>
		/// Алгоритм начислений процентов
		/// </summary>
		public RAlgoritmBeginDayWork AccrualInterestPeriodStartMethod
		{
			get
			{
				// A RAlgoritmBeginDayWork is built from the stored text unless the text is empty
				// or "-1". Its caption names the account type and the currency, with "<null>" for
				// a missing one.
				if (objAccrualInterestPeriodStartMethod == null
					&& !String.IsNullOrEmpty(AccrualInterestPeriodStartMethodID)
					&& AccrualInterestPeriodStartMethodID != "-1")
				{
					objAccrualInterestPeriodStartMethod = new RAlgoritmBeginDayWork(AccrualInterestPeriodStartMethodID, "Период начисления процентов по счету " + ((AccountType != null) ? AccountType.Name : "<null>") + " в валюте " + ((Currency != null) ? Currency.Name : "<null>") + "");
					// Subscribed so that edits made inside the algorithm object flow back into the
					// stored text.
					objAccrualInterestPeriodStartMethod.PropertyChanged += new PropertyChangedEventHandler(objAccrualInterestPeriodStartMethod_PropertyChanged);
				}
				return objAccrualInterestPeriodStartMethod;
			}
			set
			{
				// The handler is moved from the old object to the new one before the text is
				// copied, so only the current object writes back.
				if (objAccrualInterestPeriodStartMethod != null)
				{
					objAccrualInterestPeriodStartMethod.PropertyChanged -= new PropertyChangedEventHandler(objAccrualInterestPeriodStartMethod_PropertyChanged);
				}
				objAccrualInterestPeriodStartMethod = value;
				if (objAccrualInterestPeriodStartMethod != null)
				{
					sAccrualInterestPeriodStartMethodID = objAccrualInterestPeriodStartMethod.Algoritm;
					objAccrualInterestPeriodStartMethod.PropertyChanged += new PropertyChangedEventHandler(objAccrualInterestPeriodStartMethod_PropertyChanged);
				}
				else
				{
					// No algorithm stores an empty string, which the getter reads as none.
					sAccrualInterestPeriodStartMethodID = String.Empty;
				}
				NotifyPropertyChanged(() => AccrualInterestPeriodStartMethod);
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeType);
				NotifyPropertyChanged(() => AccrualInterestPeriodTimeUnit);
				NotifyPropertyChanged(() => AccrualInterestStartType);
			}
		}

		private void objAccrualInterestPeriodStartMethod_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the Algoritm property is copied back; other changes of the algorithm object do
			// not touch the persisted text.
			if (e.PropertyName == "Algoritm")
			{
				sAccrualInterestPeriodStartMethodID = this.AccrualInterestPeriodStartMethod.Algoritm;
			}
		}
		#endregion
		#region Нетипизированное дерево схема счета
		/// <summary>
		/// Идентификатор нетипизированного дерева схема для счета
		/// </summary>
		[RSavedProperty("T36ISCT", "p_nISCT")]
		private decimal? InterestSchemaSelectTreeID
		{
			get
			{
				// Persisted id of the selection tree for the main schema.
				CheckLoad();
				return nInterestSchemaSelectTreeID;
			}
			set
			{
				// Drops the cached tree so the getter reloads it.
				nInterestSchemaSelectTreeID = value;
				objInterestSchemaSelectTree = null;
				NotifyPropertyChanged(() => InterestSchemaSelectTree);
			}
		}
		/// <summary>
		/// Нетипизированное дерево схемы для счета
		/// </summary>
		public RNamedListOfChoice InterestSchemaSelectTree
		{
			get
			{
				if (objInterestSchemaSelectTree == null)
				{
					// Loads only for positive ids.
					if (InterestSchemaSelectTreeID > 0)
					{
						objInterestSchemaSelectTree =
							RBusinessObjectFactory.Current.GetObject<RNamedListOfChoice>((decimal)InterestSchemaSelectTreeID);
					}
				}
				return objInterestSchemaSelectTree;
			}
			set
			{
				objInterestSchemaSelectTree = value;
				if (objInterestSchemaSelectTree == null)
				{
					nInterestSchemaSelectTreeID = null;
				}
				else
				{
					nInterestSchemaSelectTreeID = objInterestSchemaSelectTree.ID;
				}
				// A new tree changes which schemas are available, so the available-schema
				// collection is cleared and flagged for deletion before saving.
				AvailableInterestSchemaCollection = null;
				NotifyPropertyChanged(() => InterestSchemaSelectTree);
			}
		}
		#endregion
		#region Нетипизированное дерево схема пониженной
		/// <summary>
		/// Идентификатор нетипизированного дерева схема пониженной
		/// </summary>
		[RSavedProperty("T36RSCT", "p_nRSCT")]
		private decimal? ReducedInterestSchemaSelectTreeID
		{
			get
			{
				// Persisted id of the selection tree for the reduced schema.
				CheckLoad();
				return nReducedInterestSchemaSelectTreeID;
			}
			set
			{
				// Drops the cached reduced tree so the getter reloads it.
				nReducedInterestSchemaSelectTreeID = value;
				objReducedInterestSchemaSelectTree = null;
				NotifyPropertyChanged(() => ReducedInterestSchemaSelectTree);
			}
		}
		/// <summary>
		/// Нетипизированное дерево схема пониженной
		/// </summary>
		public RNamedListOfChoice ReducedInterestSchemaSelectTree
		{
			get
			{
				if (objReducedInterestSchemaSelectTree == null)
				{
					// Loads only for positive ids.
					if (ReducedInterestSchemaSelectTreeID > 0)
					{
						objReducedInterestSchemaSelectTree =
							RBusinessObjectFactory.Current.GetObject<RNamedListOfChoice>((decimal)ReducedInterestSchemaSelectTreeID);

					}
				}
				return objReducedInterestSchemaSelectTree;
			}
			set
			{
				// Unlike the main tree, replacing this tree leaves the available-schema collection
				// alone.
				objReducedInterestSchemaSelectTree = value;
				if (objReducedInterestSchemaSelectTree == null)
				{
					nReducedInterestSchemaSelectTreeID = null;
				}
				else
				{
					nReducedInterestSchemaSelectTreeID = objReducedInterestSchemaSelectTree.ID;
				}
				NotifyPropertyChanged(() => ReducedInterestSchemaSelectTree);
			}
		}
		#endregion
		#region Схема начисления процентов
		/// <summary>
		/// Идентификатор схемы начисления процентов
		/// </summary>
		[RSavedProperty("T36IPSI", "p_nIPSI")]
		private decimal? InterestPeriodSchemeID
		{
			get
			{
				// Persisted scheme id; nothing in this class reads it apart from this property.
				CheckLoad();
				return nInterestPeriodSchemeID;
			}
			set
			{
				nInterestPeriodSchemeID = value;
				NotifyPropertyChanged(() => InterestPeriodSchemeID);
			}
		}
		#endregion
		#region Единица измерения
		/// <summary>
		/// Идентификатор единицы измерения
		/// </summary>
		[RSavedProperty("T36METR", "p_nMETR")]
		private decimal? MetricID
		{
			get
			{
				// Persisted unit id, resolved by the Metric property.
				CheckLoad();
				return nMetricID;
			}
			set
			{
				// Drops the cached unit so the getter reloads it.
				nMetricID = value;
				objMetric = null;
				NotifyPropertyChanged(() => Metric);
			}
		}
		/// <summary>
		/// Единица измерения
		/// </summary>
		public RMetric Metric
		{
			get
			{
				if (objMetric == null)
				{
					// Loads only for positive ids.
					if (MetricID > 0)
					{
						objMetric = RBusinessObjectFactory.Current.GetObject<RMetric>((decimal)MetricID);
					}
				}
				return objMetric;
			}
			set
			{
				// Null stores a null id; otherwise the unit's ID is copied.
				objMetric = value;
				if (objMetric == null)
				{
					nMetricID = null;
				}
				else
				{
					nMetricID = objMetric.ID;
				}
				NotifyPropertyChanged(() => Metric);
			}
		}
		#endregion
		#region Вид счета по класификации ЦБ
		/// <summary>
		/// Идентификатор вида счета по классификации ЦБ
		/// </summary>
		[RSavedProperty("T36ATYP", "p_sATYP")]
		private string AccountClassifierID
		{
			get
			{
				// String key into the RAccountCBClassifier collection.
				CheckLoad();
				return sAccountClassifierID;
			}
			set
			{
				// Drops the cached classifier so the getter looks it up again.
				sAccountClassifierID = value;
				objAccountCBClassifier = null;
				NotifyPropertyChanged(() => AccountClassifierID);
				NotifyPropertyChanged(() => AccountCBClassifier);
			}
		}

		/// <summary>
		/// Вид счета по класификации ЦБ
		/// </summary>
		[RValidateProperty]
		public RStandardCollectionItem AccountCBClassifier
		{
			get
			{
				// An empty key means no classifier; an unknown key also gives null.
				if (objAccountCBClassifier == null && !String.IsNullOrEmpty(AccountClassifierID))
				{
					objAccountCBClassifier = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RAccountCBClassifier).FindByID(AccountClassifierID);
				}
				return objAccountCBClassifier;
			}
			set
			{
				// Null stores String.Empty as the key.
				objAccountCBClassifier = value;
				if (objAccountCBClassifier != null)
				{
					sAccountClassifierID = objAccountCBClassifier.StringID;
				}
				else
				{
					sAccountClassifierID = String.Empty;
				}
				NotifyPropertyChanged(() => AccountCBClassifier);
			}
		}
		#endregion
		#region Коллекция тарифов по счету
		/// <summary>
		/// Коллекция тарифов по счету
		/// </summary>
		public RProductAccountTariffLinkCollection TariffCollection
		{
			get
			{
				// Created on first read for this account and loaded at once. The currency and
				// account type seen at that moment are remembered, only if none were remembered
				// before, so VirtSave can clear rows stored under those old keys.
				if (objTariffList == null)
				{
					objTariffList = new RProductAccountTariffLinkCollection(this, false);
					objTariffList.Load();
					if (Currency != null && objOldCurrency == null)
					{
						objOldCurrency = Currency;
					}
					if (AccountType != null && objOldAccountType == null)
					{
						objOldAccountType = AccountType;
					}
				}
				return objTariffList;
			}
			set
			{
				// Reassigning the same instance does nothing. A saved account marks its stored
				// tariffs for deletion before the next save, and clearing to null reloads the
				// collection on the next read.
				if (objTariffList != value)
				{
					objTariffList = value;
					if (!New)
					{
						bNeedDeleteTariffsBeforeSaving = true;
					}
					NotifyPropertyChanged(()=> TariffCollection);
				}
			}
		}
		#endregion
		#region Коллекция доступных схем
		/// <summary>
		/// Коллекция доступных схем
		/// </summary>
		public RInterestSchemaCollection AvailableInterestSchemaCollection
		{
			get
			{
				// Needs an account type and a currency id; otherwise null is returned. A currency
				// id of 0, stored after clearing the currency, still builds a collection for 0.
				if (objAvailableInterestSchemaCollection == null)
				{
					if (AccountType != null)
					{
						if (CurrencyID != null)
						{
							objAvailableInterestSchemaCollection = new RInterestSchemaCollection(Product, (decimal)CurrencyID, AccountType);
							objAvailableInterestSchemaCollection.Load();
							// Remembers the first currency and account type, as TariffCollection
							// does. Whichever collection loads first records them.
							if (Currency != null && objOldCurrency == null)
							{
								objOldCurrency = Currency;
							}
							if (AccountType != null && objOldAccountType == null)
							{
								objOldAccountType = AccountType;
							}
						}
					}
				}
				return objAvailableInterestSchemaCollection;
			}
			set
			{
				// Unlike the tariff setter, this runs even for the same instance, so saved
				// accounts are always flagged for deletion before saving.
				objAvailableInterestSchemaCollection = value;
				if (!New)
				{
					bNeedDeleteAvailableInterestSchemaBeforeSaving = true;
				}
				if (objAvailableInterestSchemaCollection != null)
				{
					// Stamps the current product and account type on every item, so the saved
					// schemas carry the account's present keys.
					foreach (RAvailableInterestSchema objItem in objAvailableInterestSchemaCollection)
					{
						objItem.Product = Product;
						objItem.AccountType = AccountType;
					}
				}
				NotifyPropertyChanged(()=> AvailableInterestSchemaCollection);
				
			}
		}
		#endregion
		#region IsNeedToSave
		/// <summary>
		/// Признак необходимости сохранения объекта
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				// Also saves when a loaded collection has unsaved changes. The fields are checked
				// rather than the properties, so this check never loads a collection.
				if (base.NeedToSave == true)
				{
					return true;
				}
				if (objAvailableInterestSchemaCollection != null
					&& objAvailableInterestSchemaCollection.Changed == true)
				{
					return true;
				}
				if (objTariffList != null && objTariffList.Changed == true)
				{
					return true;
				}
				return false;
			}
		}
		#endregion IsNeedToSave
		#region Существует ли открытый счет по продукту 
		/// <summary>
		/// Существует ли действующий продукт - Вклад КС с пролонгацией
		/// </summary>
		public bool IsExistsOpenAccounts
		{
			get
			{
				// The result is cached in the nullable field after the first read. A new account
				// is answered with false without querying.
				if (bIsExistsOpenAccounts == null)
				{
					if (New == true)
					{
						bIsExistsOpenAccounts = false;
					}
					else
					{
						// Starts as true before the query and becomes false only when the service
						// returns IsExist of 0.
						bIsExistsOpenAccounts = true;
						using (IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
						{
							// The pooled provider is locked for the whole service call and
							// released when the using block ends.
							lock (objProvider)
							{
								RErrorCollection objErrorCollection = new RErrorCollection();
								RIsExistOpenAccountService objExecServiceAdapter = new RIsExistOpenAccountService(this);

								try
								{
									objExecServiceAdapter.Execute(objProvider);
									// Errors left on the provider are moved into the local
									// collection and cleared from the provider, and the result is
									// not taken.
									if (objProvider.ErrorCollection != null && objProvider.ErrorCollection.Count() > 0)
									{
										objErrorCollection.AddRange(objProvider.ErrorCollection);
										objProvider.ErrorCollection.Clear();
									}
									else
									{
										bIsExistsOpenAccounts = objExecServiceAdapter.IsExist == 0 ? false : true;
									}
								}
								catch (RGeneralException ex)
								{
									// An exception that holds only warnings is collected and
									// thrown again below as one RGeneralException; any other
									// exception is rethrown at once.
									if (ex.ErrorCollection.ContainsOnlyWarnings == true)
									{
										objErrorCollection.AddRange(ex.ErrorCollection);
									}
									else
									{
										throw ex;
									}
								}
								if (objErrorCollection.Count > 0)
								{
									throw new RGeneralException(objErrorCollection);
								}
							}
						}
					}
				}
				return (bool)bIsExistsOpenAccounts;
			}
		}
		#endregion

		#region Методы

		#region Создание объекта

		/// <summary>
		/// создает новый банковский продукт в под указанным родительским продуктом
		/// </summary>
		/// <param name="p_objOwnerProduct">Родительский банковский продукт</param>
		/// <returns>банковский продукт</returns>
		public static RProductAccount MakeNewAccount(RProductBase p_objOwnerProduct)
		{
			// The constructor sets Product, which subscribes to product changes. The new account
			// is then added to the product's AccountCollection, so it is saved with the product.
			RProductAccount objAccount = new RProductAccount(true, p_objOwnerProduct);
			p_objOwnerProduct.AccountCollection.Add(objAccount);
			return objAccount;
		}
		#endregion

		#region Функции с сохранением свойств счета в XML тексте

		/// <summary>
		/// Возвращает станадартный XML для свойств счетов
		/// </summary>
		/// <param name="p_objAccountType">счет для которого должен быть сгенерирован текст</param>
		/// <returns>стандатрный xml документ</returns>
		private static XmlDocument ExtendProperties_GetDefault(IAccountType p_objAccountType)
		{
			// Builds <root> holding one element per node item 123, 153 and 156. Each element's
			// children are the items of the standard collection whose type equals that node item's
			// ID. The StringID values become element names, so they must be valid XML names or
			// LoadXml throws.
			XmlDocument objExtendPropertyXML = new XmlDocument();
			StringBuilder txtClientProperties = new StringBuilder();
			IStandardCollectionItem objValuesNode;
			List<int> objTempList = new List<int>();
			objTempList.Add(123); // режим выдачи выписки 
			objTempList.Add(153); // кому выдавать выписку
			objTempList.Add(156); // периодичность выдачи выписки
			txtClientProperties.Append("<root>");
			foreach (int nItem in objTempList)
			{
				objValuesNode = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection).FindByID(nItem);
				// Node items that are not found are skipped, so the template can hold fewer than
				// three groups.
				if (objValuesNode != null)
				{
					txtClientProperties.Append("<" + objValuesNode.StringID + ">");
					// The node item's numeric ID is cast straight to RStandardCollectionTypes, so
					// the template relies on those enum values matching the collection ids.
					foreach (IStandardCollectionItem objItem in RStandardCollectionPull.GetStandardCollection((RStandardCollectionTypes)objValuesNode.ID))
					{
						txtClientProperties.Append("<" + objItem.StringID + ">");
						// 21 - CAccountTypeCBK.Main
						if (p_objAccountType != null
							&& (p_objAccountType.ID == 1 || p_objAccountType.ID == 21))
						{
							// объекты помеченные как отменен будут тоже инициализированны отрицательно
							if (objItem.ShortName == "Default")
							{
								txtClientProperties.Append("true");
							}
							else
							{
								txtClientProperties.Append("false");
							}
						}
						else
						{
							// все остальные счета получать выписку не могут вообще
							if (objItem.ShortName == "Cancel")
							{
								txtClientProperties.Append("true");
							}
							else
							{
								txtClientProperties.Append("false");
							}
						}
						txtClientProperties.Append("</" + objItem.StringID + ">");
					}
					txtClientProperties.Append("</" + objValuesNode.StringID + ">");
				}
			}
			txtClientProperties.Append("</root>");
			objExtendPropertyXML.LoadXml(txtClientProperties.ToString());
			return objExtendPropertyXML;
		}
		#endregion

		/// <summary>
		/// Возвращает коллекцию ссылочных объектов, входящих в данный 
		/// </summary>
		/// <returns>из случаев когда все еще не загружено возвращает пустую коллекцию</returns>
		public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
		{
			// Only non-null references are listed. Reading these properties loads them from the
			// factory if needed, and reading TariffCollection creates and loads the tariff list.
			List<IBDObjectReference> objUsedObjects = new List<IBDObjectReference>();

			if (AccountType != null)
			{
				objUsedObjects.Add(AccountType);
			}
			if (InterestSchemaSelectTree != null)
			{
				objUsedObjects.Add(InterestSchemaSelectTree);
			}
			if (ReducedInterestSchemaSelectTree != null)
			{
				objUsedObjects.Add(ReducedInterestSchemaSelectTree);
			}
			if (ReducedAccountInterestSchema != null)
			{
				objUsedObjects.Add(ReducedAccountInterestSchema);
			}
			if (AccountInterestSchema != null)
			{
				objUsedObjects.Add(AccountInterestSchema);
			}
			if (AccountInterestSchemaAfterContractEndDate != null)
			{
				objUsedObjects.Add(AccountInterestSchemaAfterContractEndDate);
			}
			if (AccountInterestSchemaIDAfterContractEndDateBeforeProlong != null)
			{
				objUsedObjects.Add(AccountInterestSchemaIDAfterContractEndDateBeforeProlong);
			}
			
			if (TariffCollection != null)
			{
				// Each tariff link contributes the objects it refers to itself.
				foreach (RProductAccountTariffLink objItem in TariffCollection)
				{
					objUsedObjects.AddRange(objItem.GetReferencesOnUsedObjects());
				}
			}
			return objUsedObjects;
		}

		#region Инициализация

		/// <summary>
		/// Процедура доинициализации класса "счет банковского продукта"
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// Assigned after base.Initialize, so this type code replaces whatever the base set.
			base.TypeID = 1071;
		}
		#endregion Инициализация

		#region Сохранение

		/// <summary>
		/// Выполняет проверку, то что счет валидный и его можно сохранять
		/// </summary>
		/// <param name="pConnection">поставщик данных</param>
		/// <returns>Ошибки, если есть</returns>
		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
		{
			bool bIsSelected = false;
			// Runs the algorithm validation only when the base reported no errors, and its result
			// replaces the collection.
			IErrorCollection objErrorCollection = base.VirtValidateBeforeSaving(pConnection);
			if (objErrorCollection.Count() == 0 && objAccrualInterestPeriodStartMethod != null)
			{
				objErrorCollection = objAccrualInterestPeriodStartMethod.Validate(pConnection);
			}
			// The statement checks run only for checklists that were built in this session. A null
			// list means the user never touched it, and the list is skipped.
			if (objAccountType != null)
			{
				List<IStandardCollectionItem> objCancelKeyTempList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.ShortName == "Cancel").ToList();

				if (objPeriodicityStatementsList != null)
				{
					// Applies to account ID 1 or to account TypeID 21: at least one periodicity
					// must be ticked.
					if (objAccountType.ID == 1 // счет
						|| objAccountType.TypeID == 21)// CAccountTypeCBK.Main)
					{
						bool isPeriodSelected = false;
						foreach (NamedValue objItem in objPeriodicityStatementsList)
						{
							if ((bool?)objItem.Value == true)
							{
								isPeriodSelected = true;
								// A ticked entry whose Name belongs to a "Cancel" item stops the
								// scan. With Cancel chosen, no issuing mode or recipient is
								// required, so the two checks below are skipped.
								List<IStandardCollectionItem> objTempList = objCancelKeyTempList.Where(entry => entry.Name == objItem.Name).ToList();
								if (objTempList.Count() > 0)
								{
									//пользователь выбрал отмену получения выписки
									bIsSelected = true;
									break;
								}
							}
						}
						if (!isPeriodSelected)
						{
							objErrorCollection.Add(new RGeneralException("TEXT", "За счётом " + objAccountType.Name + " не выбрана периодичность получения выписки"));
						}
					}
				}
				if (!bIsSelected)
				{
					if (objProcedureIssuingStatementsList != null)
					{
						// Without Cancel, at least one issuing mode must be ticked.
						if (objAccountType.ID == 1 // счет
							|| objAccountType.TypeID == 21)// CAccountTypeCBK.Main)
						{
							bool isProcedureSelected = false;
							foreach (NamedValue objItem in objProcedureIssuingStatementsList)
							{
								if ((bool?)objItem.Value == true)
								{
									isProcedureSelected = true;
									break;
								}
							}
							if (!isProcedureSelected)
							{
								objErrorCollection.Add(new RGeneralException("TEXT", "За счётом " + objAccountType.Name + " не выбран порядок выдачи выписки"));
							}
						}
					}
					if (objWhoProvidedStatementsList != null)
					{
						// Without Cancel, at least one recipient must be ticked.
						if (objAccountType.ID == 1 // счет
							|| objAccountType.TypeID == 21)// CAccountTypeCBK.Main)
						{
							bool isWhoProvidedSelected = false;
							foreach (NamedValue objItem in objWhoProvidedStatementsList)
							{
								if ((bool?)objItem.Value == true)
								{
									isWhoProvidedSelected = true;
									break;
								}
							}
							if (!isWhoProvidedSelected)
							{
								objErrorCollection.Add(new RGeneralException("TEXT", "За счётом " + objAccountType.Name + " не выбран получатель выписки"));
							}
						}
					}
				}
			}
			return objErrorCollection;
		}

		/// <summary>
		/// Виртуальный метод сохранения счета продукта со всеми свойствами
		/// </summary>
		/// <param name="pConnection">провайдер</param>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// The base save runs first. After it come the two collections, each cleared and then
			// saved.
			base.VirtSave(pConnection);

			//последовательно занести характеристики счета продукта по закладкам (правой системы)
			//"общие", "Параметры формирования", "Расчет процентов", "Тарифы"

			if (bNeedDeleteAvailableInterestSchemaBeforeSaving 
				&& objOldCurrency != null 
				&& objOldAccountType != null)
			{
				// инициализация сервиса для удаления динамических списков по схемам для продуктового счета
				RProductAccountAvailableSchemaListClearService objExecServiceAdapter =
					new RProductAccountAvailableSchemaListClearService(ProductID,
																	   objOldCurrency.ID,
																	   objOldAccountType.ID);
				// Deletes the available-schema rows stored under the product and the first-seen
				// currency and account type. This runs before the new collection saves, so the
				// rows just written are not removed.
				objExecServiceAdapter.Execute(pConnection);
			}
			if (objAvailableInterestSchemaCollection != null
				&& objAvailableInterestSchemaCollection.Changed == true)
			{
				// Saves only when the collection reports changes.
				objAvailableInterestSchemaCollection.Save(pConnection);
			}

			if (bNeedDeleteTariffsBeforeSaving
				&& objOldCurrency != null
				&& objOldAccountType != null)
			{
				// инициализация сервиса для удаления динамических списков для продуктового счета
				RProductAccountTariffsListClearService objExecServiceAdapter =
					new RProductAccountTariffsListClearService(ProductID,
															   objOldCurrency.ID,
															   objOldAccountType.ID);
				// The same clear-then-save order for tariffs, keyed by the first-seen currency and
				// account type.
				objExecServiceAdapter.Execute(pConnection);
			}
			if (objTariffList != null && objTariffList.Changed == true)
			{
				// Saves only when the tariff collection reports changes.
				objTariffList.Save(pConnection);
			}
		}
		#endregion Сохранение

		#region Проверка значения свойства

		/// <summary>
		/// Метод проверки значения параметра
		/// </summary>
		/// <param name="propName">Имя параметра</param>
		/// <param name="propValue">значение параметра</param>
		/// <returns>Коллекция ошибок</returns>
		protected override IErrorCollection VirtCheckValue(string propName, Object propValue)
		{
			// Dispatches by property name, ignoring case. Most checks are skipped for accounts
			// that reference another contract or a child account, since those settings are blanked
			// there.
			IErrorCollection objErrorCollection = base.VirtCheckValue(propName, propValue);

			if (String.Compare(propName, "AccountType", true) == 0)
			{
				// Обязательно должен быть выбран счёт
				IAccountType objAccountType = (IAccountType)propValue;
				// A missing account type is always an error.
				if (objAccountType == null)
				{
					objErrorCollection.Add(new RError("TEXT", "Не выбрано групповое имя счета продукта"));
				}
			}
			else if (String.Compare(propName, "Currency", true) == 0)
			{
				ICurrency objCurrency = (ICurrency)propValue;
				// A null currency with CurrencyID 0, the value the Currency setter stores on
				// clearing, passes. A null CurrencyID fails because null != 0 is true.
				if (objCurrency == null && CurrencyID != 0)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " не выбрана валюта"));
				}
			}
			else if (String.Compare(propName, "AccountII", true) == 0)
			{
				IAccountingPlanAccount objValue = propValue as IAccountingPlanAccount;
				// An ordinary account needs a second-order account. A parent-balance reference
				// that is not also a parent-type reference needs one as well.
				if (objValue == null
					&& !IsReferenceToAnotherContractAccount
					&& ReferenceAccountType == null)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не выбран счет второго порядка"));
				}
				else if (IsReferenceParentTypeAccount == false
					&& IsReferenceParentBalanceAccount == true
					&& objValue == null)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не указана ссылка на балансовый номер счёта базового договора"));
				}
			}
			else if (String.Compare(propName, "AccrualInterestPeriodTimeType", true) == 0)
			{
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				// A period type is required only when the period length is above zero.
				if (objValue == null
					&& !IsReferenceToAnotherContractAccount
					&& ReferenceAccountType == null
					&& AccrualInterestPeriodTimeUnit > 0)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не задан период начисления процентов"));
				}
			}
			else if (String.Compare(propName, "AccrualInterestPeriodTimeUnit", true) == 0)
			{
				decimal? nValue = propValue as Decimal?;
				// Only negative lengths are rejected; null and zero pass.
				if (nValue < 0
					&& nValue != null
					&&!IsReferenceToAnotherContractAccount
					&& ReferenceAccountType == null)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не задан период начисления процентов"));
				}
			}
			else if (String.Compare(propName, "AccrualInterestStartType", true) == 0)
			{
				RAccrualStartTypes objValue = (RAccrualStartTypes)propValue;
				// A start type is required only when the period length is above zero.
				if (objValue == RAccrualStartTypes.None
					&& !IsReferenceToAnotherContractAccount
					&& ReferenceAccountType == null
					&& AccrualInterestPeriodTimeUnit > 0)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не задан период начисления процентов"));
				}
			}
			else if (String.Compare(propName, "InterestAccountCalcVariant", true) == 0)
			{
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				// Required only when a period start method exists. Because the getter falls back
				// to item 1, this rarely sees null.
				if (objValue == null
					&& !IsReferenceToAnotherContractAccount
					&& ReferenceAccountType == null
					&& AccrualInterestPeriodStartMethod != null)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не выбран вариант расчета процентов по счету"));
				}
			}
			else if (String.Compare(propName, "AccountInterestMethodAfterContractEndDate", true) == 0
				|| String.Compare(propName, "AccountInterestMethodAfterContractEndDateBeforeProlong", true) == 0)
			{
				RAccountInterestMethodsBeyondPeriod objValue = (RAccountInterestMethodsBeyondPeriod)propValue;
				// Either after-end method set to ReducedInterestSchema requires a reduced schema
				// to be chosen.
				if (objValue == RAccountInterestMethodsBeyondPeriod.ReducedInterestSchema
					&& !IsReferenceToAnotherContractAccount
					&& ReferenceAccountType == null
					&& ReducedAccountInterestSchema == null)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не выбрана пониженная схема расчета процентов"));
				}
			}
			else if (String.Compare(propName, "AccountCBClassifier", true) == 0)
			{
				//если счет не технологический, то заставляем выбрать вид счёта
				IStandardCollectionItem objValue = propValue as IStandardCollectionItem;
				// Technological account types are exempt from choosing a CB classifier.
				if (objValue == null
					&& !IsReferenceToAnotherContractAccount
					&& ReferenceAccountType == null
					&& AccountType != null
					&& AccountType.IsTechnological == false)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не выбран вид счёта ЦБ"));
				}
			}
			else if (String.Compare(propName, "ReferenceAnotherAgreeAccountType", true) == 0)
			{
				// A parent-type reference must resolve to an account type.
				if (IsReferenceParentTypeAccount
					&& ReferenceAnotherAgreeAccountType == null)
				{
					objErrorCollection.Add(new RError("TEXT", "Для счета " + (AccountType != null ? AccountType.Name : "<null>") + " в валюте " + (Currency != null ? Currency.Name : "<null>") + " не указана ссылка на груповое имя счёта базового договора"));
				}
			}
			return objErrorCollection;
		}
		#endregion

		#region Полная загрузка

		/// <summary>
		/// Виртуальный метод полной загрузки
		/// </summary>
		protected override void VirtFullLoad()
		{
			base.VirtFullLoad();

			// After the base load, forces the tariffs and the available schemas to be created and
			// fully loaded as well.
			this.TariffCollection.FullLoad();
			this.AvailableInterestSchemaCollection.FullLoad();
		}
		#endregion

		#region Свойства выбранного продукта

		/// <summary>
		/// Возвращает дерево схем доступных для выбора
		/// </summary>
		/// <param name="p_objSchemaType">Тип схемы</param>
		/// <param name="p_bIsUseTreeIfPossible">Признак, что необходимо использовать предварительную выборку (в случаи доступности в данном контексте)</param>
		/// <returns>загруженная коллекция схем</returns>
		public RInterestSchemaCollection GetAvailableSchemas(RAvailableInterestSchemaTypes p_objSchemaType, bool p_bIsUseTreeIfPossible)
		{
			RInterestSchemaCollection objCollection;
			using (IRSaveProvider pProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				lock (pProvider)
				{
					// The main tree is used only for Main requests with p_bIsUseTreeIfPossible.
					// The reduced tree is used only for Reduced requests with that flag. For
					// example, a Main request with no main tree passes a null tree id.
					decimal? nTreeID = null;
					if (InterestSchemaSelectTree != null
						&& p_bIsUseTreeIfPossible == true
						&& p_objSchemaType == RAvailableInterestSchemaTypes.Main)
					{
						nTreeID = InterestSchemaSelectTree.ID;
					}
					else
					{
						if (ReducedInterestSchemaSelectTree != null)
							if (p_bIsUseTreeIfPossible == true
								&& p_objSchemaType == RAvailableInterestSchemaTypes.Reduced)
							{
								nTreeID = ReducedInterestSchemaSelectTree.ID;
							}
					}
					// Missing values are replaced before the service call: account type 0,
					// currency -1 and agreement category 0.
					RInterestSchema_GetAvailListService objExecServiceAdapter =
						new RInterestSchema_GetAvailListService(Product.ID, 
															   AccountType == null ? 0 : AccountType.ID,
															   Currency == null ? -1 : Currency.ID,
															   this.Product.TypicalAgreeCategory == null ? 0 : (decimal)this.Product.TypicalAgreeCategory.Value,
															   (decimal)p_objSchemaType, nTreeID);

					// The collection is bound to this service adapter and loaded while the pooled
					// provider is still locked.
					objCollection = new RInterestSchemaCollection(Product);
					objCollection.Adapter = objExecServiceAdapter;

					//выполняем запрос
					objCollection.Load(pProvider);
				}
			}
			return objCollection;
		}
		#endregion Свойства выбранного продукта
		#endregion
	}
}
