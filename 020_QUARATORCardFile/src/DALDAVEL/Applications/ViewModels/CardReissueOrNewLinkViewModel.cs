using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Card.DALDAVEL.Presentation;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.XamlControls;
using QUARATOR.Activity.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Класс ViewModel для создания документа "Новая линкованная карта" или "Перевыпуск карты" 
	/// на сторонах: Карточный файл, Клиенты, Клиенты банка.
	/// </summary>
	public class CardReissueOrNewLinkViewModel : CardGroupMultiEditOperationViewModel
	{
		private bool isShowDatePeriod = false;

		/// <summary>
		/// Конструктор ViewModel.
		/// </summary>
		/// <param name="activity">Текущая активность.</param>
		public CardReissueOrNewLinkViewModel(IActivity activity) : base(activity)
		{
		}
		
		/// <summary>
		/// Отменить пересчет ФИО на эмбоссируемой карте при изменении продукта.
		/// </summary>
		protected bool noRecalculateClientEmbossName = false;

		/// <summary>
		/// Признак создания документа по пакету продуктов.
		/// </summary>
		protected bool formedByCardGroup = false;

		/// <summary>
		/// Зафиксированные ФИО на карте. Справочник CardOperationID -> EmbossingClientName
		/// </summary>
		private Dictionary<decimal, string> fixClientEmbossingName = null;

		/// <summary>
		/// Зафиксированные ФИО на карте. Справочник CardOperationID -> EmbossingClientName
		/// </summary>
		protected Dictionary<decimal, string> FixClientEmbossingName
		{
			get
			{
				if (fixClientEmbossingName == null)
				{
					fixClientEmbossingName = new Dictionary<decimal, string>();
				}
				return fixClientEmbossingName;
			}
		}

		/// <summary>
		/// Признак создания документа по пакету продуктов.
		/// </summary>
		public bool FormedByCardGroup
		{
			get
			{
				return formedByCardGroup;
			}

			set
			{
				formedByCardGroup = value;
				RaisePropertyChanged(() => FormedByCardGroup);
			}
		}

		/// <summary>
		/// Дата окончания действия карты в документе.
		/// </summary>
		public DateTime? DateOfExpiry
		{
			get
			{
				return SelectedDocument == null ? (DateTime?)null : SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry;
			}

			set
			{
				if (value.HasValue)
				{
					DateTime inDt = value.Value;
					
					// The expiry date is always moved to the last day of the chosen month,
					// whatever day was picked. For example, 10 Feb 2024 becomes 29 Feb 2024, and
					// 10 Feb 2025 becomes 28 Feb 2025.
					SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry = new DateTime(inDt.Year, inDt.Month, DateTime.DaysInMonth(inDt.Year, inDt.Month));					
				}
				else
				{
					SelectedDocument.ExtendedCardSourceDoc.DateOfExpiry = null;
				}

				RaisePropertyChanged(() => DateOfExpiry);
				FixChangeProperty();
			}
		}

		/// <summary>
		/// Дата начала действия карты в документе.
		/// </summary>
		public DateTime? StartingDate
		{
			get
			{
				return SelectedDocument == null ? (DateTime?)null : SelectedDocument.ExtendedCardSourceDoc.StartingDate;
			}

			set
			{
				if (value.HasValue)
				{
					DateTime inDt = value.Value;

					// The starting date is always moved to the first day of the chosen month, so
					// 17 Mar 2025 is stored as 1 Mar 2025.
					SelectedDocument.ExtendedCardSourceDoc.StartingDate = new DateTime(inDt.Year, inDt.Month, 1);
				}
				else
				{
					SelectedDocument.ExtendedCardSourceDoc.StartingDate = null;
				}

				RaisePropertyChanged(() => StartingDate);
				FixChangeProperty();
			}
		}

		/// <summary>
		/// Признак отображения окна для работы с датами действия карты.
		/// </summary>
		public bool IsShowDatePeriod
		{
			get
			{
				return isShowDatePeriod;
			}

			set
			{
				isShowDatePeriod = value;
				RaisePropertyChanged(() => IsShowDatePeriod);
			}
		}

		/// <summary>
		/// ФИО на карте клиента в документе.
		/// </summary>
		public string EmbossingClientName
		{
			get
			{
				return SelectedDocument == null ? string.Empty : SelectedDocument.ExtendedCardSourceDoc.EmbossingClientName;
			}

			set
			{
				SelectedDocument.ExtendedCardSourceDoc.EmbossingClientName = value;
				RaisePropertyChanged(() => EmbossingClientName);
				FixChangeProperty();
			}
		}

		/// <summary>
		/// Номер карты.
		/// </summary>
		public string CardNumber
		{
			get
			{
				// A null number is replaced by an empty string in the document itself, so bindings
				// and the Equals check in the setter never see null.
				if (string.IsNullOrEmpty(SelectedDocument.CardNumber))
				{
					SelectedDocument.CardNumber = string.Empty;
				} 
				return SelectedDocument.CardNumber;
			}

			set
			{
				string oldCardNumber = SelectedDocument.CardNumber;
				SelectedDocument.CardNumber = value;
				
				RaisePropertyChanged(() => CardNumber);
				//Запрос параметров преподготовленой карты
				if (!SelectedDocument.CardNumber.Equals(oldCardNumber))
				{
					if (SelectedDocument.ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange && !string.IsNullOrEmpty(SelectedDocument.CardNumber))
					{
						// Setting the properties below, rather than the fields, raises a
						// notification for each one and records the change, and the two date
						// setters also snap the values to month bounds.
						RCardBase preparedCard = RCardBase.GetCardByNumber(SelectedDocument.CardNumber) as RCardBase;
						if (preparedCard != null)
						{
							SelectedDocument.ExtendedCardSourceDoc.EmbossingCompanyName = preparedCard.CompanyEmbossName;
							EmbossingClientName = preparedCard.CardholdEmbossName;
							StartingDate = preparedCard.StardCardDate;
							DateOfExpiry = preparedCard.ExpiryDate;
							CardDesign = preparedCard.CardDising as RCardDising;
							RaisePropertyChanged(() => CardDesigns);
						}
					}
					
					// The save runs even when the card is not in a prepared range, so every
					// changed number is written out.
					SelectedDocument.SaveP002Autonomous();
				}

				FixChangeProperty();
			}
		}

		/// <summary>
		/// Признак добавления пустого пакета продукта.
		/// </summary>
		protected override bool AddEmptyCardGroup
		{
			get
			{
				// An empty package entry is offered only when documents are not built from a
				// package.
				return !FormedByCardGroup;
			}
		}
		
		/// <summary>
		/// Виртуальная. Вызывается непосредственно перед сохранением документов (линкованная карта, выключение исходной карты, выключение карты по истечению срока действия, выключение карты с краткосрочным АКБ) 
		/// на всех документах текущего сеанса.
		/// </summary>
		protected override void OnStarting()
		{
			var needNullDistributionDepartment = false;
			var activityWithNullDistributionDepartment = Activity as ICardSetDistributionDepartmentByReportActivity;
			if (activityWithNullDistributionDepartment != null && !activityWithNullDistributionDepartment.NullDistributionDepartment.IsNull)
			{
				if (activityWithNullDistributionDepartment.NullDistributionDepartment.Value.Value)
				{
					needNullDistributionDepartment = true;
				}
			}
			
			foreach (RBaseCardSourceDoc doc in Documents)
			{
				// The field is set directly, without going through SelectedDocument, so the
				// per-document properties and helpers called below act on this doc.
				selectedDocument = doc;
				// This flag stays set while the doc is filled in, so each intermediate change is
				// not recorded. It is cleared and the change is fixed once at the end of the
				// iteration.
				banForFixChangeProperty = true;

				//Когда Активность имеет возможность задавать Пакет Продуктов
				if (RCardGroupCollectionPull.HaveChooseTree)
				{
					// Clearing the cached list makes CardGroups rebuild for the current doc before
					// it is counted.
					cardGroups = null;
					//Когда Пакет Продуктов только один
					if (CardGroups.Count == 2)
					{
						doc.ExtendedCardSourceDoc.CardGroup = CardGroups[1] as RCardGroup;
					}
					else if (CardGroups.Count > 2 && doc.ExtendedCardSourceDoc.ReissueCard != null)
					{
						// When there are several packages, the reissued card's own package is
						// carried over. If there is no reissue card, the doc's package is left as
						// it is.
						doc.ExtendedCardSourceDoc.CardGroup = doc.ExtendedCardSourceDoc.ReissueCard.CardGroup as RCardGroup;
					}
				}

				//Если выбран пакет продукта
				if (doc.ExtendedCardSourceDoc.CardGroup != null)
				{
					//Если не завбит ЦКД и Документ собирается по пакету продукта
					if (doc.ExtendedCardSourceDoc.CardBinRange == null || formedByCardGroup)
					{
						doc.ExtendedCardSourceDoc.CardBinRange = doc.ExtendedCardSourceDoc.CardGroup.CardBinRange as RCardRange;
						
						if (doc.ExtendedCardSourceDoc.CardBinRange != null)
						{
							// This runs while selectedDocument points at doc. It clears the card
							// number and recalculates the name and expiry, so it must come before
							// a new number is generated.
							OnChangeCardBinRange();
							//Если не преподготовленная карта то запрашиваем номер карты
							if (!doc.ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange)
							{
								CardNumber = CardManager.GenerateCardNumber(CardNumberContext.CardRange, CardNumberContext.Agree, CardNumberContext.CardOperationDocumentID, CardNumberContext.ScriptState);
							}
						}
						doc.ExtendedCardSourceDoc.CardDesign = doc.ExtendedCardSourceDoc.CardGroup.CardDesign;						
					}
				}

				//Если собираем по ПП, то назначим ДБК по выбранному ПП
				if (formedByCardGroup && doc.ExtendedCardSourceDoc.CardGroup != null)
				{
					doc.ExtendedCardSourceDoc.CardDesign = doc.ExtendedCardSourceDoc.CardGroup.CardDesign;
				}

				// The range and design caches are dropped so that the lookups below return the
				// instances from the current collections rather than stale objects.
				cardRanges = null;
				if (doc.ExtendedCardSourceDoc.CardBinRange != null)
				{
					// The range is replaced by the matching item from the CardRanges collection,
					// found by ID, so that equality checks against collection items hold.
					doc.ExtendedCardSourceDoc.CardBinRange = CardRanges.getDataRange(doc.ExtendedCardSourceDoc.CardBinRange.ID) as RCardRange;
				}

				//Корректируем номер карты, чтобы он был из преподготовленной
				if (doc.ExtendedCardSourceDoc.CardBinRange != null && doc.ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange && !string.IsNullOrEmpty(doc.CardNumber))
				{
					// A card number in a prepared range is kept only if that card exists in the
					// same range and is in the required state and client binding. Otherwise the
					// number is cleared.
					bool findFlag = FindPreparedCard(doc.CardNumber, doc.ExtendedCardSourceDoc.CardBinRange);
					if (!findFlag)
					{
						doc.CardNumber = string.Empty;
					}
				}

				if (doc.ExtendedCardSourceDoc.CardBinRange != null)
				{
					cardDesigns = null;
				}
				else
				{
					// A doc with no range gets an empty design collection, so the design lookup
					// below has nothing to match.
					cardDesigns = new RCardDisingCollection();
				}
				
				if (doc.ExtendedCardSourceDoc.CardDesign != null)
				{
					// The design ID goes through an int cast before the decimal lookup. This drops
					// any fractional part, and an ID outside the int range would overflow.
					doc.ExtendedCardSourceDoc.CardDesign = CardDesigns.getDisgn((decimal)(int)doc.ExtendedCardSourceDoc.CardDesign.ID) as RCardDising;
				}
				//Если требуется, то очистим отделение распространения
				if (needNullDistributionDepartment && (doc.ExtendedCardSourceDoc.DistributionDepartment != null))
				{
					doc.ExtendedCardSourceDoc.DistributionDepartment = null;
				}
				
				banForFixChangeProperty = false;
				FixChangeProperty();
			}

			// After the loop, the group-mode starting date defaults to the operating date held in
			// ScriptState.
			MultiStartingDate = ScriptState.OPDT;
		}

		/// <summary>
		/// Виртуальный. Вызывается каждый раз, когда выбирается действующий документ.
		/// </summary>
		protected override void OnSelectedDocument()
		{
			CheckCardRangeForSelectedDocument();

			RaisePropertyChanged(() => DateOfExpiry);
			RaisePropertyChanged(() => StartingDate);
			RaisePropertyChanged(() => DistributionDepartment);
			RaisePropertyChanged(() => EmbossingClientName);
			RaisePropertyChanged(() => CardNumber);
			CheckPAN(false);
			IsShowDatePeriod = false;
		}

		/// <summary>
		/// Выполняется, если у карты изменился признак выбора карты (WEB).
		/// </summary>
		protected override void OnChangeCardBinRange()
		{
			CheckPAN(true);
			// For prepared ranges the name and dates come from the prepared card in the CardNumber
			// setter, so they are not recalculated here.
			if (!SelectedDocument.ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange)
			{
				if (!noRecalculateClientEmbossName)
				{
					SetEmbossingClientName();
				}

				//Выставим дату окончания действия
				if (StartingDate != null)
				{
					// The package's own expiry rule is used only when a real package is selected
					// (ID not 0) with a non-zero ExpiryMonth. In every other case the range's rule
					// is used.
					DateTime dt = SelectedCardGroups != null && SelectedCardGroups.ID != 0 && SelectedCardGroups.ExpiryMonth != 0 ? 
						SelectedCardGroups.GetCardDateOfExpiry(SelectedDocument.ExtendedCardSourceDoc.ReissueCard, StartingDate.Value) :
						SelectedDocument.ExtendedCardSourceDoc.CardBinRange.GetCardDateOfExpiry(SelectedDocument.ExtendedCardSourceDoc.ReissueCard, StartingDate.Value);
					DateOfExpiry = dt;
				}
			}
		}

		/// <summary>
		/// Пакет продуктов клиента.
		/// </summary>
		public override RCardGroup SelectedCardGroups
		{
			get
			{
				return base.SelectedCardGroups;
			}

			set
			{
				base.SelectedCardGroups = value;

				if (base.SelectedCardGroups != null)
				{
					// The online parameters are cleared first, so that only the new package's
					// values remain after the copy.
					SelectedDocument.ExtendedCardSourceDoc.SetNullOnlineParameters();
					base.SelectedCardGroups.OnlineParameters.CopyAllOnlineParametersTo(SelectedDocument.ExtendedCardSourceDoc.OnlineParameters, true);
				}
			}
		}

		/// <summary>
		/// Групповой режим. Вносит новые параметры в один документ.
		/// </summary>
		/// <param name="doc">Тек. документ.</param>
		protected override void GroupModeOkSingle(RBaseCardSourceDoc doc)
		{
			// Group mode edits each doc through the same fields as the single-document path, so
			// selectedDocument is pointed at doc first.
			selectedDocument = doc;
			banForFixChangeProperty = true;

			if (IsCheckedMultiCardGroup)
			{
				// Choosing the empty placeholder entry removes the package from the doc instead of
				// assigning the placeholder.
				doc.ExtendedCardSourceDoc.CardGroup = SelectedMultiCardGroup != RCardDataRangeCollectionPull.EmptyCardRange ? SelectedMultiCardGroup : null;
				
				if (doc.ExtendedCardSourceDoc.CardGroup != null)
				{
					doc.ExtendedCardSourceDoc.CardGroup.OnlineParameters.CopyTo(doc.ExtendedCardSourceDoc.OnlineParameters);					
				}
			}

			if (IsCheckedMultiCardRanges)
			{
				// Range-dependent data is regenerated only when the range really changes, so docs
				// already on the target range keep their number, name and design.
				if (doc.ExtendedCardSourceDoc.CardBinRange != MultiCardBinRange)
				{
					doc.ExtendedCardSourceDoc.CardBinRange = MultiCardBinRange != RCardDataRangeCollectionPull.EmptyCardRange ? MultiCardBinRange : null;
					
					if (doc.ExtendedCardSourceDoc.CardBinRange != null && !doc.ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange)
					{
						doc.CardNumber = CardManager.GenerateCardNumber(doc.ExtendedCardSourceDoc.CardBinRange, doc.ExtendedCardSourceDoc.ReissueCard.Agree, doc.OperationDocumentID, this.ScriptState);
					}
					else
					{ 
						doc.CardNumber = string.Empty;
					}
					// A fixed name stored for this doc takes precedence over the name computed
					// from the client and range.
					if (doc.ExtendedCardSourceDoc.CardBinRange != null && !doc.ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange && !noRecalculateClientEmbossName && doc.ExtendedCardSourceDoc.Client != null)
					{
						string fixName = GetFixClientEmbossingName(doc.ID);
						doc.ExtendedCardSourceDoc.EmbossingClientName = string.IsNullOrEmpty(fixName) ? RCardBase.GetClientEmbossName(doc.ExtendedCardSourceDoc.Client, doc.ExtendedCardSourceDoc.CardBinRange) : fixName;
					}
					// The range's designs are recalculated; a doc with no range gets an empty design
					// collection, as the range setter does.
					if (doc.ExtendedCardSourceDoc.CardBinRange != null)
					{
						RecalculateDesigns(doc);
					}
					else
					{
						cardDesigns = new RCardDisingCollection();
					}
				}
			}

			// Prepared-range cards keep the design and dates read from the prepared card, so group
			// design and date changes are not applied to them.
			if (doc.ExtendedCardSourceDoc.CardBinRange == null || !doc.ExtendedCardSourceDoc.CardBinRange.IsPreparedCardRange)
			{
				if (IsCheckedMultiCardDesign)
				{
					doc.ExtendedCardSourceDoc.CardDesign = CardDesigns.getDisgn((decimal) (int) MultiCardDesign.ID) as RCardDising;
				}
				
				if (IsCheckedMultiDate)
				{
					doc.ExtendedCardSourceDoc.StartingDate = MultiStartingDate;
					doc.ExtendedCardSourceDoc.DateOfExpiry = MultiDateOfExpiry;
				}
			}

			banForFixChangeProperty = false;
			// Validation and change fixing are marshalled to the UI thread, which suggests this
			// method may be called from another thread. Invoke blocks until they finish.
			System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
				{
					doc.ValidateEx(CardDesigns);
					FixChangeProperty(doc);					
				}));
		}

		/// <summary>
		/// Выполняется только при создании новых связанной карты. Позволяет пользовательскому ViewModel перехватить команду сохранения.
		/// </summary>
		/// <returns>Истина, если удалось сохранить, иначе ложь.</returns>
		protected override bool SaveDocuments()
		{
			// Обычное сохранение документов отменено.
			return false;
		}

		/// <summary>
		/// Команда на установку дат действия карты.
		/// </summary>
		public ICommand SetDatePeriodCommand
		{
			get
			{
				// A new command instance is returned on every get, so bindings that read the
				// property again receive a different object.
				return new RDelegateCommand(SetDatePeriod, CanSetDatePeriod);				
			}
		}

		/// <summary>
		/// Метод, вызываемый командой установки дат действпия карт.
		/// </summary>
		private void SetDatePeriod()
		{
			if (CanSetDatePeriod())
			{
				try
				{
					if (IsShowGroupMode)
					{
						// The period end is moved back one day, so the card expires on the last
						// day inside the period rather than on the first day after it.
						MultiDateOfExpiry = DatePeriod.GetFinishPeriodDate(MultiStartingDate.Value)?.AddDays(-1);
					}
					else
					{
						DateOfExpiry = DatePeriod.GetFinishPeriodDate(StartingDate.Value)?.AddDays(-1);
					}
				}
				catch (RGeneralException)
				{
					MessageBox.Show(@"Ошибка вычисления даты окончания действия карты", @"Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				IsShowDatePeriod = false;
			}
		}

		/// <summary>
		/// Проверка возможности вычисления даты окончания карт.
		/// </summary>
		/// <returns>Истина - если указан тип периода и продолжительность периоа, иначе ложь.</returns>
		private bool CanSetDatePeriod()
		{
			if (DatePeriod.PeriodTypeCode != RPeriodCode.None && DatePeriod.NumberOfPeriods > 0)
			{
				if (!IsShowGroupMode)
					return StartingDate != null;

				return MultiStartingDate != null;
			}

			return false;
		}

		/// <summary>
		/// Команда установки даты действия карты.
		/// </summary>
		public ICommand ShowDatePeriodCommand
		{
			get
			{
				return new RDelegateCommand(ShowDatePeriod, CanShowDatePeriod);
			}
		}

		/// <summary>
		/// Открытие формы дат действия карт.
		/// </summary>
		private void ShowDatePeriod()
		{
			IsShowDatePeriod = true;				
		}

		/// <summary>
		/// Команда на закрытие формы ввода/расчета дат действия карты.
		/// </summary>
		public ICommand HideDatePeriodCommand
		{
			get
			{
				return new RDelegateCommand(HideDatePeriod);
			}
		}

		/// <summary>
		/// Команда расчета ФИО на эмбоссируемой карте.
		/// </summary>
		public ICommand GetEmbossingClientNameCommand
		{
			get
			{
				return new RDelegateCommand(SetEmbossingClientName);
			}
		}

		/// <summary>
		/// Закрытие формы дат действия карт.
		/// </summary>
		private void HideDatePeriod()
		{
            IsShowDatePeriod = false;
		}

		/// <summary>
		/// Проверка возможности показа формы дат действия карты..
		/// </summary>
		/// <returns>Истина - если можно открывать окно, иначе ложь.</returns>
		private bool CanShowDatePeriod()
		{
			if (!IsShowGroupMode)
				return StartingDate != null;

			return MultiStartingDate != null;
		}

		/// <summary>
		/// Перерасчет номера карты.
		/// </summary>
		/// <param name="reCreatePAN">True - перерасчитать, False - нет.</param>
		protected void CheckPAN(bool reCreatePAN)
		{
			// Если надо перерасчитать номер карты - очищаем строку PAN. Ее переформирует поведение XamlForm карты.
			if (reCreatePAN)
			{
				// The number is only emptied here. The card form rebuilds the PAN from the context
				// created below, so the context must be built after the clear.
				CardNumber = string.Empty;
			}
			// The context captures the current range, agreement, document ID and number.
			// OnStarting reads it when it generates a number.
			CardNumberContext = new RCardNumberViewContext(CardBinRange, SelectedDocument.ExtendedCardSourceDoc.ReissueCard.Agree, SelectedDocument.OperationDocumentID, CardNumber, this.ScriptState);
		}

		/// <summary>
		/// Расчет ФИО на эмбоссируему карту.
		/// </summary>
		protected void SetEmbossingClientName()
		{
			if (SelectedDocument != null)
			{
				var fixName = GetFixClientEmbossingName(SelectedDocument.ID);
				// A fixed name, if one exists, takes precedence over the calculated one. An empty
				// string counts as no fixed name.
				EmbossingClientName = string.IsNullOrEmpty(fixName) ? GetEmbossingClientName() : fixName;
			}
			else
			{
				EmbossingClientName = string.Empty;
			}
		}

		/// <summary>
		/// Установка зафиксированного ФИО.
		/// </summary>
		/// <param name="seid">SEID карточки.</param>
		/// <param name="name">ФИО.</param>
		protected void SetFixClientEmbossingName(decimal seid, string name)
		{
			// The first value stored for a key wins. Later calls with the same key are ignored and
			// do not replace it.
			if (!FixClientEmbossingName.ContainsKey(seid))
			{
				FixClientEmbossingName.Add(seid, name);
			}
		}

		/// <summary>
		/// Удалить ФИО.
		/// </summary>
		/// <param name="seid">SEID карточки.</param>
		protected void RemoveFixClientEmbossingName(decimal seid)
		{
			if (FixClientEmbossingName.ContainsKey(seid))
			{
				FixClientEmbossingName.Remove(seid);
			}
		}

		/// <summary>
		/// Получить ФИО на карте.
		/// </summary>
		/// <param name="seid">SEID карточки.</param>
		/// <returns>ФИО.</returns>
		protected string GetFixClientEmbossingName(decimal seid)
		{
			var result = string.Empty;
			// TryGetValue sets result to null when the key is missing, so it is reset to empty to
			// keep the empty-string contract.
			if (!FixClientEmbossingName.TryGetValue(seid, out result))
			{
				result = string.Empty;
			}

			return result;
		}
		/// <summary>
		/// Метод определения: является ли карта преподготовленой картой в диапазоне.
		/// </summary>
		/// <param name="findCardNumber">Номер карты.</param>
		/// <param name="range">Диапазон карты.</param>
		/// <returns>Истена, если предпогтовленая карта.</returns>
		private bool FindPreparedCard(string findCardNumber, ICardRange range)
		{
			bool result = false;
			ICard findCard = null;
			try
			{
				// A missing card is reported by an exception, which is treated here the same as a
				// null result.
				findCard = CardManager.GetCard(findCardNumber);
			}
			catch (RDBNotFoundException)
			{
				findCard = null;
			}

			if (findCard != null && findCard.CardDateRange.ID == range.ID && findCard.State.ApplicationStateID == 15 && findCard.ClientID == -1)
			{
				result = true;
			}

			return result;
		}
	}

	/// <summary>
	/// Класс для интерполяции ошибоок документа.
	/// </summary>
	public class IsValidRBaseCardSourceDocToBoolConverter : IMultiValueConverter
	{
		/// <summary>
		/// Деолегат, конвертация Value.
		/// </summary>
		/// <param name="values">Документ карты.</param>
		/// <param name="targetType">Контруктор ошибок.</param>
		/// <param name="parameter">Не используется.</param>
		/// <param name="culture">Не используется.</param>
		/// <returns>Тип видимости блока ошибок.</returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// This inverts the error-visibility converter: it shows content when the error block
			// is collapsed and hides it when the block is shown.
			return (Visibility)c.Convert(values, targetType, parameter, culture) == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Знечение для класса IsNoValidRBaseCardSourceDocToBoolConverter.
		/// </summary>
		private static IsNoValidRBaseCardSourceDocToBoolConverter c = 
			new IsNoValidRBaseCardSourceDocToBoolConverter();

		/// <summary>
		/// Делегат конвертирования обратно.
		/// </summary>
		/// <param name="value">Входное значение.</param>
		/// <param name="targetTypes">Выходное значение.</param>
		/// <param name="parameter">Не используется.</param>
		/// <param name="culture">Не используется.</param>
		/// <returns>Не используется.</returns>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}		
	}
	/// <summary>
	/// Класс для интерполяции тип видимости блока ошибок.
	/// </summary>
	public class IsNoValidRBaseCardSourceDocToBoolConverter : IMultiValueConverter
	{
		/// <summary>
		/// Делегат, конвертация Value.
		/// </summary>
		/// <param name="values">Документ карты и колекция карт.</param>
		/// <param name="targetType">Интерполятор.</param>
		/// <param name="parameter">Не используется.</param>
		/// <param name="culture">Не используется.</param>
		/// <returns>Тип видимости блока ошибок.</returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			Visibility result = Visibility.Collapsed;
			RBaseCardSourceDoc doc = null;
			Dictionary<decimal, RBaseCardSourceDoc> selectedMap = null;
			if (values.Length > 0)
			{
				doc = values[0] as RBaseCardSourceDoc;
			}
			if (values.Length > 1)
			{
				selectedMap = values[1] as Dictionary<decimal, RBaseCardSourceDoc>;
			}
			if (doc != null)
			{
				// A doc is validated only when there is no selection map or its ID is in the map.
				// Docs outside the selection show no error block.
				bool identMarge = true;
				if (selectedMap != null)
				{
					// The map is locked while it is read, which suggests it is shared and may be
					// modified from another thread.
					lock (selectedMap)
					{
						if (!selectedMap.ContainsKey(doc.ID))
						{
							identMarge = false;
						}
					}
				}
				
				if (identMarge)
				{
					var errors = doc.Validate();
					// Warnings alone never show the block; at least one real error is needed.
					result = errors.Count == 0 || errors.ContainsOnlyWarnings ? Visibility.Collapsed : Visibility.Visible;
				}
			}
			return result;
		}

		/// <summary>
		/// Делегат конвертирования обратно.
		/// </summary>
		/// <param name="value">Входное значение.</param>
		/// <param name="targetTypes">Выходное значение.</param>
		/// <param name="parameter">Не используется.</param>
		/// <param name="culture">Не используется.</param>
		/// <returns>Не используется.</returns>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Класс для обработки текстов ошибок.
	/// </summary>
	public class ErrorCollectionRBaseCardSourceDocToBoolConverter : IMultiValueConverter
	{
		/// <summary>
		/// Делегат, конвертация Value.
		/// </summary>
		/// <param name="values">Документ карты и колекция карт.</param>
		/// <param name="targetType">Интерполятор.</param>
		/// <param name="parameter">Не используется.</param>
		/// <param name="culture">Не используется.</param>
		/// <returns>Текст ошибок.</returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string result = string.Empty;
			RBaseCardSourceDoc doc = null;
			Dictionary<decimal, RBaseCardSourceDoc> selectedMap = null;
			if (values.Length > 0)
			{
				doc = values[0] as RBaseCardSourceDoc;
			}
			if (values.Length > 1)
			{
				selectedMap = values[1] as Dictionary<decimal, RBaseCardSourceDoc>;
			}
			if (doc != null)
			{
				bool identMarge = true;
				if (selectedMap != null)
				{
					lock (selectedMap)
					{
						if (!selectedMap.ContainsKey(doc.ID))
						{
							identMarge = false;
						}
					}
				}

				bool first = true;
				StringBuilder sb = new StringBuilder();
				if (identMarge)
				{
					var errors = doc.Validate();
					if (errors.Count != 0 && !errors.ContainsOnlyWarnings)
					{
						foreach (IError t in errors)
						{
							// Only entries marked as errors are listed, one per line with no
							// trailing newline. Warnings are skipped.
							if (t.IsError)
							{
								if (!first)
								{
									sb.AppendLine();
								}
								sb.Append(t.Text);
								first = false;
							}
						}
					}
				}
				result = sb.ToString();
			}
			return result;
		}

		/// <summary>
		/// Делегат конвертирования обратно.
		/// </summary>
		/// <param name="value">Входное значение.</param>
		/// <param name="targetTypes">Выходное значение.</param>
		/// <param name="parameter">Не используется.</param>
		/// <param name="culture">Не используется.</param>
		/// <returns>Не используется.</returns>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
