using System.Collections.Generic;
using System.Linq;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// All entry data is read and written through the RStoplistEntry returned by StoplistEntry. The
	/// class itself keeps only the current grid selections, the lazily created commands and a few
	/// cached lookup lists. Edit mode, error collections and the OK and Close plumbing come from
	/// RBaseEditablePhaseViewModel.
	/// </summary>
	public class StoplistSubjectEditViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
	{
		/// <summary>
		/// Признак первичной загрузки коллекции стоп-листов
		/// </summary>
		private bool m_bStoplistsFirstLoad = true;

		/// <summary>
		/// Backing field for StoplistEntry. It stays null until the getter loads it, except in
		/// Create mode, where the constructor may assign it directly from a natural person or
		/// through the protected setter.
		/// </summary>
		private QUARATOR.FinancialMonitoring.RStoplistEntry m_StoplistEntry;
		/// <summary>
		/// Holds the collection returned by Stoplists. While m_bStoplistsFirstLoad is true, every
		/// read replaces it with a new copy of RStoplistCollection.StoplistCollection.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<QUARATOR.FinancialMonitoring.IStoplist> m_Stoplists;
		/// <summary>
		/// Filled on the first read of StoplistSubjectStates from the entry's metadata. Because it
		/// is assigned only while null, later changes to the metadata are not picked up.
		/// </summary>
		private System.Collections.Generic.List<QUARATOR.Business.TypeManager.IState> m_StoplistSubjectStates;
		/// <summary>
		/// Row selected in the alternative-names grid. The SelectedAlternativeName... properties
		/// read and write through it, and the delete command acts on it. The other m_Selected...
		/// fields below play the same role for their own lists.
		/// </summary>
		private QUARATOR.FinancialMonitoring.RStoplistEntryName m_SelectedAlternativeName;
		/// <summary>
		/// Each command field is created on the first read of its public property and then reused,
		/// so every binding receives the same ICommand instance.
		/// </summary>
		private System.Windows.Input.ICommand m_AddAlternativeNameCommand;
		private System.Windows.Input.ICommand m_DeleteAlternativeNameCommand;
		private QUARATOR.FinancialMonitoring.RStoplistEntryBirthdate m_SelectedBirthdate;
		private System.Windows.Input.ICommand m_AddBirthdateCommand;
		private System.Windows.Input.ICommand m_DeleteBirthdateCommand;
		/// <summary>
		/// Filtered view over all address types, created once. Its filter lambda reads
		/// IsNaturalSubject each time it is evaluated, not when the view is built, so the filter
		/// always uses the current subject type.
		/// </summary>
		private QUARATOR.Collection.RListCollectionView<QUARATOR.FinancialMonitoring.RStoplistEntryAddressType> m_AddressTypes;
		private QUARATOR.FinancialMonitoring.RStoplistEntryAddress m_SelectedAddress;
		private System.Windows.Input.ICommand m_AddAddressCommand;
		private System.Windows.Input.ICommand m_DeleteAddressCommand;
		/// <summary>
		/// Identity document types for the currently chosen stoplist. The SelectedStoplist setter
		/// resets this field to null so that IdentDocTypes rebuilds the list for the new stoplist.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<QUARATOR.FinancialMonitoring.RStoplistEntryIdentDocType> m_IdentDocTypes;
		private QUARATOR.FinancialMonitoring.RStoplistEntryIdentDoc m_SelectedIdentDoc;
		private System.Windows.Input.ICommand m_AddIdentDocCommand;
		private System.Windows.Input.ICommand m_DeleteIdentDocCommand;
		private QUARATOR.FinancialMonitoring.RStoplistEntryIdentDocRange m_SelectedIdentDocRange;
		private System.Windows.Input.ICommand m_AddIdentDocRangeCommand;
		private System.Windows.Input.ICommand m_DeleteIdentDocRangeCommand;
		private QUARATOR.FinancialMonitoring.RStoplistEntryRole m_SelectedRole;
		private System.Windows.Input.ICommand m_AddRoleCommand;
		private System.Windows.Input.ICommand m_DeleteRoleCommand;
		private QUARATOR.FinancialMonitoring.RStoplistEntrySanction m_SelectedSanction;
		private System.Windows.Input.ICommand m_AddSanctionCommand;
		private System.Windows.Input.ICommand m_DeleteSanctionCommand;

		/// <summary>
		/// Сервис сообщений
		/// </summary>
		private QUARATOR.View.Core.IMessageBoxService messageBox;
		/// <summary>
		/// Сервис сообщений
		/// </summary>
		protected QUARATOR.View.Core.IMessageBoxService MessageBox
		{
			// Resolved from the service locator on first use and kept in messageBox afterwards.
			// Only OnOkCommand uses it, for the yes/no confirmation.
			get
			{
				if (this.messageBox == null)
				{
					this.messageBox = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.View.Core.IMessageBoxService>();
				}
				return this.messageBox;
			}
		}

		/// <summary>
		/// Признак доступности элементов экрана
		/// </summary>
		public bool IsEnabled
		{
			// IsEnabled and IsReadOnly both derive from the base class's IsCanEditObject, so they
			// are always exact opposites. Every per-field flag below is built from one of them.
			get { return this.IsCanEditObject; }
		}
		/// <summary>
		/// Признак редактирования элементов экрана
		/// </summary>
		public bool IsReadOnly
		{
			get { return !this.IsCanEditObject; }
		}
		/// <summary>
		/// Признак того, что кнопка удаления видима
		/// </summary>
		public bool IsDeleteButtonVisible
		{
			// The delete button and the Execute button are never shown together: Delete mode shows
			// only the former, and every other mode shows only the latter.
			get { return (EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Delete); }
		}
		/// <summary>
		/// Признак того, что кнопка Выполнить видима
		/// </summary>
		public bool IsOkButtonVisible
		{
			get { return !(EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Delete); }
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public StoplistSubjectEditViewModel(QUARATOR.Activity.Core.IActivity activity)
			: base(activity)
		{
			// The activity is expected to be a StoplistSubjectEditActivity. EditMode has to be set
			// before anything else, because the StoplistEntry getter and both subject-type filters
			// branch on it.
			this.EditMode = (activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).WorkingMode;

			// Any failure during setup is caught below, including exceptions thrown from inside
			// the lazy StoplistEntry getter. The exception is stored as the only script error and
			// the activity is terminated.
			try
			{
				if ((activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).WorkingMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Create)
				{
					// In Create mode, a single operation document with type id 8 seeds the new
					// entry from that natural person. A single document of any other type leaves
					// m_StoplistEntry null, so the null check below runs the lazy getter. There,
					// type id 221 in Create mode loads nothing and returns null, and any other id
					// throws; in both cases the activity ends.
					if (this.ScriptState.OperationDocuments.Count == 1)
					{
						decimal natId = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
						decimal natClass = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

						// EditMode was already set to Create just above, so in practice only the
						// type-id comparison decides this branch.
						if ((this.EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Create) && (natClass == 8))
						{
							// The natural person is fetched by the document's primary object id
							// and handed to the RStoplistEntry constructor, which builds the entry
							// from it.
							QUARATOR.Business.Client.INatural objNat = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject<QUARATOR.Business.Client.INatural>(natId);
							m_StoplistEntry = new QUARATOR.FinancialMonitoring.RStoplistEntry(objNat);
						}
					}
					else
					{
						// With no operation document, or with several, a blank entry is created
						// through the business object factory under the standard stoplist-entry
						// type.
						this.StoplistEntry =
							QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(QUARATOR.Core.RObjectStandardTypes.StoplistEntry) as QUARATOR.FinancialMonitoring.RStoplistEntry;
					}

					// Catches a factory result that is not an RStoplistEntry as well as the
					// single-document cases traced above, so no later step runs without an entry.
					if (this.StoplistEntry == null)
					{
						throw new QUARATOR.Common.RGeneralException("Не удалось создать запись стоп-листа");
					}

					// A null type-for-create is treated the same as PhysicalPerson, both here and
					// in StoplistSubjectTypes.
					QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectTypeForCreate? typeForCreate =
						(activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).StoplistSubjectTypeForCreate;
					// The entry is marked New explicitly, including one built from a natural
					// person, because SaveStoplistEntry and the rollback path both act on this
					// entry.
					this.StoplistEntry.New = true;
					// Picks the first key of StoplistSubjectTypes that matches the request:
					// PhysicalPerson for a null or physical request, LegalPerson otherwise. If
					// nothing matches, FirstOrDefault yields the enum's default value. Assigning
					// through the property setter also raises the labels and the address types
					// that depend on the subject type.
					this.SelectedStoplistSubjectType =
						this.StoplistSubjectTypes.
						Where(
							kvp => typeForCreate == null || typeForCreate == QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectTypeForCreate.PhysicalPerson
								? kvp.Key == QUARATOR.FinancialMonitoring.StoplistSubjectType.PhysicalPerson
								: kvp.Key == QUARATOR.FinancialMonitoring.StoplistSubjectType.LegalPerson).
						Select(kvp => kvp.Key).
						FirstOrDefault();
				}
				else
				{
					// In Edit, Delete and View modes, reading StoplistEntry here triggers the lazy
					// load. An entry without rights on its stoplist ends the screen with a message
					// that names that stoplist.
					if (!this.StoplistEntry.HasRight)
					{
						throw new QUARATOR.Common.RGeneralException(string.Format("Нет прав на стоп-лист \"{0}\"", this.StoplistEntry.Stoplist.Name));
					}
				}
			}
			catch (System.Exception ex)
			{
				// Clearing first makes the caught exception the only error the activity's caller
				// sees.
				this.ScriptState.ErrorCollection.Clear();
				this.ScriptState.ErrorCollection.Add(ex);
				this.Activity.Terminate();
			}

			// Runs after the try block, so the required-field errors for the main name and the
			// stoplist are registered before the view binds for the first time.
			CheckProperty();
		}

		#region Общие свойства и методы

		/// <summary>
		/// Провести проверки на значения полей записи
		/// </summary>
		private void CheckProperty()
		{
			// Основное имя
			if (string.IsNullOrWhiteSpace(this.MainName))
			{
				// Errors are keyed by the bound property name, so the message appears on the
				// matching field. RemoveError clears it once the value is valid. The MainName and
				// SelectedStoplist setters call this method again after every change.
				this.AddError("MainName", new QUARATOR.Common.RError("TEXT", "Основное имя субъекта должно быть задано"));
			}
			else
			{
				this.RemoveError("MainName");
			}

			// Стоп-лист
			if (this.SelectedStoplist == null)
			{
				// A missing stoplist is flagged the same way. Together with the main name, this is
				// one of only two fields checked while the user is still editing.
				this.AddError("SelectedStoplist", new QUARATOR.Common.RError("TEXT", "Стоп-лист должен быть задан"));
			}
			else
			{
				this.RemoveError("SelectedStoplist");
			}
		}

		/// <summary>
		/// Действия при проверке объекта
		/// </summary>
		/// <param name="param">Режим сохранения записи</param>
		protected override void OnValidate(object param)
		{
			// The base check runs first. Then the entry's own Validate result is taken as the
			// working collection, the screen rules below add to it, and at the end the whole
			// collection is copied into ErrorCollection.
			base.OnValidate(param);

			//Проверка операций над полями записи
			QUARATOR.Core.IErrorCollection errorCollection = StoplistEntry.Validate();

			// param must be a StoplistSubjectSaveMode. In Delete mode only the base check and the
			// entry's own checks apply, so an entry with incomplete child rows can still be
			// deleted.
			StoplistSubjectSaveMode mode = (StoplistSubjectSaveMode)param;

			// Добавление и редактирование записи можно только через сохранение записи
			if (mode == StoplistSubjectSaveMode.Save)
			{
				// Альтернативные имена
				if (StoplistEntry.Names.Count(name => string.IsNullOrWhiteSpace(name.Name)) > 0)
				{
					// Any alternative name that is null, empty or whitespace blocks the save. A
					// single message is added, however many such rows there are.
					errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Альтернативное имя не может быть пустым"));
				}

				// Уд. личности
				if (StoplistEntry.IdentDocs.Count(doc => string.IsNullOrWhiteSpace(doc.Series) && string.IsNullOrWhiteSpace(doc.Number) && string.IsNullOrWhiteSpace(doc.PlaceAndDateOfIssue)) > 0)
				{
					// An identity document fails only when series, number and place-and-date of
					// issue are all blank. Filling in any one of the three is enough to pass.
					errorCollection.Add(new QUARATOR.Common.RError("TEXT", "В уд. личности не задано ни одно поле"));
				}

				// Диапазоны
				foreach (QUARATOR.FinancialMonitoring.IStoplistEntryIdentDocRange identDocRange in StoplistEntry.IdentDocRanges)
				{
					// Series is required only for the SeriesRange type, matching
					// IsSelectedIdentDocRangeSeriesReadOnly, which locks the series for the NumberRange
					// type.
					if (identDocRange.RangeType == QUARATOR.FinancialMonitoring.StoplistEntryIdentDocRangeType.SeriesRange && string.IsNullOrWhiteSpace(identDocRange.Series))
					{
						// Ranges are checked one at a time inside the loop, so two incomplete
						// ranges add their messages twice, once for each range.
						errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Не задана серия диапазона"));
					}
					// Both bounds are required for every range type. Only their presence is
					// checked; their values are not compared with each other.
					if (string.IsNullOrWhiteSpace(identDocRange.RangeStart))
					{
						errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Не задана левая граница диапазона"));
					}
					if (string.IsNullOrWhiteSpace(identDocRange.RangeEnd))
					{
						errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Не задана правая граница диапазона"));
					}
				}

				// Даты рождения
				if (StoplistEntry.Birthdates.Count(date => string.IsNullOrWhiteSpace(date.BirthYear) && date.BirthDate == null) > 0)
				{
					// A birth or registration date row needs at least a year or a full date. A row
					// with neither adds one shared message.
					errorCollection.Add(new QUARATOR.Common.RError("TEXT", "В дате рождения не задано ни одно поле"));
				}

				// Несоответствие даты рождения году рождения в дате рождения
				if (StoplistEntry.Birthdates.Count(date => !string.IsNullOrWhiteSpace(date.BirthYear) && date.BirthDate != null && date.BirthDate.Value.Year.ToString() != date.BirthYear) > 0)
				{
					// When both are given, the year text must equal the date's year exactly as
					// text. For example, date 1975-03-02 with year "1975" passes, while "75" or "
					// 1975" fails, because Year.ToString() yields "1975".
					errorCollection.Add(new QUARATOR.Common.RError("TEXT", "В дате рождения год в полях Год и Дата не совпадает"));
				}

				// Роли
				if (StoplistEntry.Roles.Count(role => string.IsNullOrWhiteSpace(role.Type)) > 0)
				{
					// A role only needs a non-blank type. Category, title and comment are
					// optional.
					errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Не задан тип роли"));
				}

				// Санкции
				if (StoplistEntry.Sanctions.Count(san => string.IsNullOrWhiteSpace(san.ListReference)) > 0)
				{
					// A sanction needs a non-blank list reference, which the screen edits as
					// SelectedSanctionText. The comment is optional.
					errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Не задана санкция"));
				}
			}

			// Ошибки записываем на экран
			this.ErrorCollection.AddRange(errorCollection);
		}

		/// <summary>
		/// Сохранение записи
		/// </summary>
		/// <param name="provider">Поставщик сохранения</param>
		/// <param name="mode">Режим сохранения записи</param>
		private void SaveStoplistEntry(QUARATOR.Common.IRSaveProvider provider, StoplistSubjectSaveMode mode)
		{
			// Deletion is expressed by setting Deleted on the entry and then saving it through the
			// same provider, so save and delete share one path.
			if (mode == StoplistSubjectSaveMode.Delete)
			{
				this.StoplistEntry.Deleted = true;
			}

			// Runs inside the transaction opened by OnOkCommand. This method neither commits nor
			// rolls back; its caller does both.
			this.StoplistEntry.Save(provider);

			// For a newly created entry, the ID assigned during Save is written back to the
			// activity so the activity's caller can find the new record.
			if (this.IsNewObject)
			{
				(this.Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).StoplistSubjectId = this.StoplistEntry.ID;
			}
		}

		/// <summary>
		/// Команда Выполнить
		/// </summary>
		/// <param name="param">Режим сохранения записи</param>
		protected override void OnOkCommand(object param)
		{
			// Текст сообщения
			string message = "";
			// Режим сохранения записи
			StoplistSubjectSaveMode saveMode = (StoplistSubjectSaveMode)param;

			// Выбираем текст подтверждения
			switch (saveMode)
			{
				// Only Save and Delete have their own prompt text. Any other mode leaves the
				// message empty, but the question is still shown.
				case StoplistSubjectSaveMode.Save:
					message = "Сохранить запись стоп-листа?";
					break;
				case StoplistSubjectSaveMode.Delete:
					message = "Удалить запись стоп-листа?";
					break;
			}

			// Выводим подтверждение
			var messageResult = this.MessageBox.Show(message, "Подтверждение операции",
														QUARATOR.View.Core.MessageBoxServiceButton.YesNo,
														QUARATOR.View.Core.MessageBoxServiceImage.Question);
			// Any answer other than Yes leaves the entry untouched and the screen open.
			if (messageResult == QUARATOR.View.Core.MessageBoxServiceResult.Yes)
			{
				//получаем поставщик из пула
				using (QUARATOR.Common.IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
				{
					// The pooled provider stays locked for the whole operation, including the
					// retry, and the using block disposes of it afterwards.
					lock (provider)
					{
						// Flow: on the first attempt's RGeneralException, roll back, show the
						// errors, and if ShowErrors returns true, try once more. Any other
						// exception rolls back and is reported without a retry. base.OnOkCommand
						// runs only after a commit.
						try
						{
							// Старт транзакции
							provider.BeginTransaction(this.ScriptState);

							// Сохранение записи
							this.SaveStoplistEntry(provider, saveMode);

							//фиксация транзакции
							provider.Commit();

							// Reached only after a successful commit; the base handler then
							// completes the command.
							base.OnOkCommand(param);
						}
						catch (QUARATOR.Common.RGeneralException gex)
						{
							//проверим ошибки на возможность сохранения
							if (provider.IsTransactionActive)
							{
								// Each rollback path calls RollbackSetNew on the entry right
								// before Rollback, and only while the provider still reports an
								// active transaction.
								StoplistEntry.RollbackSetNew();
								//завершение транзакции - откат
								provider.Rollback();
							}

							//определим - продолжать попытки сохранения или нет
							if (this.ShowErrors(gex.ErrorCollection))
							{
								// Вторая попытка: старт транзакции
								try
								{
									// Старт транзакции
									provider.BeginTransaction(this.ScriptState);

									// Сохранение записи
									this.SaveStoplistEntry(provider, saveMode);

									//фиксация транзакции
									provider.Commit();

									// On success, the retry completes the command exactly as the
									// first attempt would have.
									base.OnOkCommand(param);
								}
								catch (QUARATOR.Common.RGeneralException retryException)
								{
									//если не только предупреждения о перезаписи контента - то прерываем сохранение
									if (retryException.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
									{
										// A retry that fails with one or more real errors is
										// abandoned. The exception is recorded in the script state
										// and the errors are shown again; there is no third
										// attempt.
										if (provider.IsTransactionActive)
										{
											StoplistEntry.RollbackSetNew();
											//завершение транзакции - откат
											provider.Rollback();
										}
										this.ScriptState.ErrorCollection.Add(retryException);
										this.ShowErrors(retryException.ErrorCollection);
									}
									else //продолжаем попытки сохранения
									{
										// With warnings only, the transaction that is still open
										// is committed as it stands. If it is no longer active,
										// nothing is committed and the command stays unfinished.
										if (provider.IsTransactionActive)
										{
											//завершение транзакции - фиксация
											provider.Commit();

											base.OnOkCommand(param);
										}
									}
								}
								catch (System.Exception ex)
								{
									// Other exceptions during the retry get the same rollback,
									// recording and display as on the first attempt.
									if (provider.IsTransactionActive)
									{
										StoplistEntry.RollbackSetNew();
										//завершение транзакции - откат
										provider.Rollback();
									}

									this.ScriptState.ErrorCollection.Add(ex);
									this.ShowErrors(ex);
								}
							}
						}
						catch (System.Exception ex)
						{
							// Catches any non-RGeneralException failure of the first attempt.
							// These failures are not retried.
							if (provider.IsTransactionActive)
							{
								StoplistEntry.RollbackSetNew();
								//завершение транзакции - откат
								provider.Rollback();
							}

							// The exception is kept among the script state's errors and is also
							// shown to the user.
							this.ScriptState.ErrorCollection.Add(ex);
							this.ShowErrors(ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Блокирование действия по сохранению записи
		/// </summary>
		/// <param name="param">Режим сохранения записи</param>
		protected override bool OnCanOkCommand(object param)
		{
			// Starts from the base class's answer. A false from the base is never turned into true
			// here.
			bool res = base.OnCanOkCommand(param);

			if (res)
			{
				// Delete is allowed regardless of temporary errors. Every other mode keeps the
				// command disabled while GetTemporaryErrors contains any item.
				if (this.IsDeleteObject)
				{
					res = true;
				}
				else
				{
					res = this.GetTemporaryErrors.Count() == 0;
				}
			}

			return res;
		}

		/// <summary>
		/// Команда Отменить
		/// </summary>
		protected override void OnCloseCommand()
		{
			// Clearing the errors and then adding USER_CANCEL leaves cancellation as the only
			// outcome the activity's caller receives.
			this.ScriptState.ErrorCollection.Clear();
			this.ScriptState.ErrorCollection.Add(QUARATOR.Common.RError.USER_CANCEL);
			base.OnCloseCommand();
		}

		#endregion

		#region Общие поля

		/// <summary>
		/// Запись стоп-листа
		/// </summary>
		public RStoplistEntry StoplistEntry
		{
			get
			{
				// Loaded once and then cached. The source depends on whether the script state
				// carries exactly one operation document.
				if (this.m_StoplistEntry == null)
				{
					if (this.ScriptState.OperationDocuments.Count == 1)
					{
						decimal stoplistId = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
						long classId = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

						// With one document, its type id must be 221 or the getter throws, and the
						// document's primary object id is used as the entry id.
						if (classId != 221)
						{
							throw new QUARATOR.Common.RGeneralException("Неверный тип объекта в основном элементе (" + classId + ")");
						}

						// Edit and Delete create a fresh object and Load it by id, so they work on
						// the currently stored data. View takes the factory's object by id and
						// type. In Create mode nothing is loaded here and the getter returns null.
						if ((this.EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Edit) || (this.EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Delete))
						{
							// Создаём и загружаем
							this.m_StoplistEntry = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(typeof(QUARATOR.FinancialMonitoring.IStoplistEntry)) as QUARATOR.FinancialMonitoring.RStoplistEntry;
							this.m_StoplistEntry.ID = stoplistId;
							this.m_StoplistEntry.Load();
						}
						else if (this.EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.View)
						{
							// Берём из кэша
							this.m_StoplistEntry = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(stoplistId, classId) as QUARATOR.FinancialMonitoring.RStoplistEntry;
						}

						(this.Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).StoplistSubjectId = stoplistId;
					}
					else
					{
						// Without exactly one document, the id comes from the activity's
						// StoplistSubjectId, which must hold a value. Only Edit and View are
						// handled; Create and Delete leave the entry null.
						if (this.EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Edit)
						{
							this.m_StoplistEntry = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(typeof(QUARATOR.FinancialMonitoring.IStoplistEntry)) as QUARATOR.FinancialMonitoring.RStoplistEntry;

							this.m_StoplistEntry.ID = (this.Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).StoplistSubjectId.Value;
							this.m_StoplistEntry.Load();
						}
						else if (this.EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.View)
						{
							this.m_StoplistEntry = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject<QUARATOR.FinancialMonitoring.IStoplistEntry>((this.Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).StoplistSubjectId.Value) as QUARATOR.FinancialMonitoring.RStoplistEntry;
						}
					}
				}

				return this.m_StoplistEntry;
			}
			// Used by the constructor in Create mode. Unlike the other setters, it raises no
			// change notification.
			protected set
			{
				this.m_StoplistEntry = value;
			}
		}
		/// <summary>
		/// Признак доступности физлица
		/// </summary>
		public bool IsNaturalSubject
		{
			// Every value other than PhysicalPerson counts as legal, so IsLegalSubject is the
			// exact negation of this flag.
			get { return this.StoplistEntry.MemberType == QUARATOR.FinancialMonitoring.StoplistSubjectType.PhysicalPerson; }
		}
		/// <summary>
		/// Признак доступности юрлица
		/// </summary>
		public bool IsLegalSubject
		{
			get { return !this.IsNaturalSubject; }
		}
		/// <summary>
		/// Основное имя субъекта
		/// </summary>
		public string MainName
		{
			get { return this.StoplistEntry.Name; }
			// Validates again after every edit, so the required-name error appears or clears as
			// soon as the user types.
			set
			{
				this.StoplistEntry.Name = value;
				this.CheckProperty();

				this.RaisePropertyChanged(() => this.MainName);
			}
		}
		/// <summary>
		/// Тип записи стоп-листа (для комобо)
		/// </summary>
		public System.Collections.Generic.IDictionary<QUARATOR.FinancialMonitoring.StoplistSubjectType, string> StoplistSubjectTypes
		{
			get
			{
				// Builds a new dictionary on every read from all StoplistSubjectType values and
				// their display texts, keeping only the values that pass the filter chosen below.
				System.Func<KeyValuePair<QUARATOR.FinancialMonitoring.StoplistSubjectType, string>, bool> filter;

				if ((this.Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).WorkingMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Create)
				{
					QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectTypeForCreate? typeForCreate = (this.Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectEditActivity).StoplistSubjectTypeForCreate;

					// In Create mode, a null or physical request keeps only PhysicalPerson. Any
					// other request keeps every value except PhysicalPerson, which is broader than
					// the LegalPerson match the constructor uses.
					filter =
						kvp => typeForCreate == null || typeForCreate == QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.StoplistSubjectTypeForCreate.PhysicalPerson
							? kvp.Key == QUARATOR.FinancialMonitoring.StoplistSubjectType.PhysicalPerson
							: kvp.Key != QUARATOR.FinancialMonitoring.StoplistSubjectType.PhysicalPerson;
				}
				else
				{
					// Outside Create mode the dictionary holds only the entry's current type, so
					// the combo shows that type but offers nothing else to pick.
					filter =
						kvp => kvp.Key == this.SelectedStoplistSubjectType;
				}

				return QUARATOR.Core.EnumUtility.GetDictionary<QUARATOR.FinancialMonitoring.StoplistSubjectType>().
					Where(filter).
					ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
			}
		}
		/// <summary>
		/// Признак доступности выбора типа записи
		/// </summary>
		public bool IsStoplistSubjectTypeEnabled
		{
			// The subject type can be chosen only for a new entry on an editable screen.
			// IsStoplistEnabled applies the same rule to the stoplist choice.
			get { return this.IsEnabled && this.IsNewObject; }
		}
		/// <summary>
		/// Текущий выбранный тип субъекта
		/// </summary>
		public QUARATOR.FinancialMonitoring.StoplistSubjectType SelectedStoplistSubjectType
		{
			get { return this.StoplistEntry.MemberType; }
			set
			{
				// Changing the type switches the name label, the tab headers and the address type
				// filter, so all of these are re-raised together with the two subject flags.
				this.StoplistEntry.MemberType = value;

				this.RaisePropertyChanged(() => this.SelectedStoplistSubjectType);
				this.RaisePropertyChanged(() => this.IsNaturalSubject);
				this.RaisePropertyChanged(() => this.IsLegalSubject);
				this.RaisePropertyChanged(() => this.TabAlternativeNamesHeader);
				this.RaisePropertyChanged(() => this.NameLabelText);
				this.RaisePropertyChanged(() => this.TabDatesHeader);
				this.RaisePropertyChanged(() => this.AddressTypes);
			}
		}
		/// <summary>
		/// Пол
		/// </summary>
		public System.Collections.Generic.IDictionary<QUARATOR.FinancialMonitoring.StoplistSubjectGender, string> Genders
		{
			get
			{
				return QUARATOR.Core.EnumUtility.GetDictionary<QUARATOR.FinancialMonitoring.StoplistSubjectGender>();
			}
		}
		/// <summary>
		/// Текущий выбранный пол
		/// </summary>
		public QUARATOR.FinancialMonitoring.StoplistSubjectGender SelectedGender
		{
			get { return this.StoplistEntry.Gender; }
			set
			{
				this.StoplistEntry.Gender = value;

				this.RaisePropertyChanged(() => this.SelectedGender);
			}
		}
		/// <summary>
		/// ИНН
		/// </summary>
		public string INN
		{
			get { return this.StoplistEntry.INN; }
			// INN, OKPO, OGRN and the other text properties down to Description write straight to
			// the entry and raise only themselves. Only MainName and SelectedStoplist trigger
			// CheckProperty.
			set
			{
				this.StoplistEntry.INN = value;
				this.RaisePropertyChanged(() => this.INN);
			}
		}
		/// <summary>
		/// ОКПО
		/// </summary>
		public string OKPO
		{
			get { return this.StoplistEntry.OKPO; }
			set
			{
				this.StoplistEntry.OKPO = value;
				this.RaisePropertyChanged(() => this.OKPO);
			}
		}
		/// <summary>
		/// ОГРН
		/// </summary>
		public string OGRN
		{
			get { return this.StoplistEntry.OGRN; }
			set
			{
				this.StoplistEntry.OGRN = value;
				this.RaisePropertyChanged(() => this.OGRN);
			}
		}
		/// <summary>
		/// Гражданство
		/// </summary>
		public string Citizenship
		{
			get { return this.StoplistEntry.Citizenship; }
			set
			{
				this.StoplistEntry.Citizenship = value;
				this.RaisePropertyChanged(() => this.Citizenship);
			}
		}
		/// <summary>
		/// Национальность
		/// </summary>
		public string Nationality
		{
			get { return this.StoplistEntry.Nationality; }
			set
			{
				this.StoplistEntry.Nationality = value;
				this.RaisePropertyChanged(() => this.Nationality);
			}
		}
		/// <summary>
		/// Руководители
		/// </summary>
		public string DirectorsInfo
		{
			get { return this.StoplistEntry.DirectorsInfo; }
			set
			{
				this.StoplistEntry.DirectorsInfo = value;
				this.RaisePropertyChanged(() => this.DirectorsInfo);
			}
		}
		/// <summary>
		/// Учредители
		/// </summary>
		public string FoundersInfo
		{
			get { return this.StoplistEntry.FoundersInfo; }
			set
			{
				this.StoplistEntry.FoundersInfo = value;
				this.RaisePropertyChanged(() => this.FoundersInfo);
			}
		}
		/// <summary>
		/// Комментарии
		/// </summary>
		public string Description
		{
			get { return this.StoplistEntry.Description; }
			set
			{
				this.StoplistEntry.Description = value;
				this.RaisePropertyChanged(() => this.Description);
			}
		}
		#endregion

		#region Общие сведения

		/// <summary>
		/// Список стоп-листов
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<QUARATOR.FinancialMonitoring.IStoplist> Stoplists
		{
			get
			{
				// While the flag is true, every read wraps the shared
				// RStoplistCollection.StoplistCollection in a new ObservableCollection. Adding or
				// removing items in the returned collection therefore does not change the shared
				// list.
				if (this.m_bStoplistsFirstLoad)
				{
					m_Stoplists = new System.Collections.ObjectModel.ObservableCollection<QUARATOR.FinancialMonitoring.IStoplist>(QUARATOR.FinancialMonitoring.RStoplistCollection.StoplistCollection);
				}

				return m_Stoplists;
			}
		}
		/// <summary>
		/// Доступность поля "Стоп-лист"
		/// </summary>
		public bool IsStoplistEnabled
		{
			get { return this.IsEnabled && this.IsNewObject; }
		}
		/// <summary>
		/// Текущий выбранный стоп-лист
		/// </summary>
		public QUARATOR.FinancialMonitoring.IStoplist SelectedStoplist
		{
			get { return this.StoplistEntry.Stoplist; }
			set
			{
				// The order matters. The stoplist is set and validated, m_IdentDocTypes is
				// dropped, and the entry re-reads its identity documents. Only then is
				// IdentDocTypes raised, so the view rebuilds the type list for the new stoplist.
				this.StoplistEntry.Stoplist = value;
				this.CheckProperty();

				this.RaisePropertyChanged(() => this.SelectedStoplist);
				this.RaisePropertyChanged(() => this.IsKfmStoplist);
				m_IdentDocTypes = null;
				StoplistEntry.ReReadIdentDocs();
				this.RaisePropertyChanged(() => this.IdentDocTypes);
			}
		}
		/// <summary>
		/// Признак финмониторинга
		/// </summary>
		public bool IsKfmStoplist
		{
			// False while no stoplist is chosen. Otherwise it compares the stoplist's StoplistType
			// with RStoplist.PERMANENT_KFM.
			get { return this.SelectedStoplist != null && this.SelectedStoplist.StoplistType == RStoplist.PERMANENT_KFM; }
		}
		/// <summary>
		/// Программа санкций
		/// </summary>
		public string SanctionsProgram
		{
			get { return this.StoplistEntry.SanctionsProgramm; }
			set
			{
				this.StoplistEntry.SanctionsProgramm = value;

				this.RaisePropertyChanged(() => this.SanctionsProgram);
			}
		}
		/// <summary>
		/// Резолюция
		/// </summary>
		public string Resolution
		{
			get { return this.StoplistEntry.Resolution; }
			set
			{
				this.StoplistEntry.Resolution = value;

				this.RaisePropertyChanged(() => this.Resolution);
			}
		}
		/// <summary>
		/// Примечание
		/// </summary>
		public string Remark
		{
			get { return this.StoplistEntry.Remark; }
			set
			{
				this.StoplistEntry.Remark = value;

				this.RaisePropertyChanged(() => this.Remark);
			}
		}
		/// <summary>
		/// Дата включения в стоп-лист
		/// </summary>
		public System.Nullable<System.DateTime> InclusionDate
		{
			get { return this.StoplistEntry.InclusionDate; }
			set
			{
				this.StoplistEntry.InclusionDate = value;

				this.RaisePropertyChanged(() => this.InclusionDate);
			}
		}
		/// <summary>
		/// Дата исключения из стоп-листа
		/// </summary>
		public System.Nullable<System.DateTime> ExclusionDate
		{
			get { return this.StoplistEntry.ExclusionDate; }
			set
			{
				this.StoplistEntry.ExclusionDate = value;

				this.RaisePropertyChanged(() => this.ExclusionDate);
			}
		}
		/// <summary>
		/// Признак участия в террористической деятельности
		/// </summary>
		public bool IsTerror
		{
			get { return this.StoplistEntry.IsTerror; }
			set
			{
				this.StoplistEntry.IsTerror = value;

				this.RaisePropertyChanged(() => this.IsTerror);
			}
		}

		/// <summary>
		/// Список состояний записи
		/// </summary>
		public System.Collections.Generic.List<QUARATOR.Business.TypeManager.IState> StoplistSubjectStates
		{
			get
			{
				if (m_StoplistSubjectStates == null)
				{
					// Built once from the application states in the entry's metadata, leaving out
					// the state whose ApplicationStateID is 2.
					m_StoplistSubjectStates = StoplistEntry.MetadataObject.ApplicationStates.Where(state => state.ApplicationStateID != 2).ToList();
				}

				return m_StoplistSubjectStates;
			}
		}
		/// <summary>
		/// Текущий выбранный статус записи
		/// </summary>
		public QUARATOR.Business.TypeManager.IState SelectedStoplistSubjectState
		{
			get { return this.StoplistEntry.State; }
			set
			{
				this.StoplistEntry.State = value;

				this.RaisePropertyChanged(() => this.SelectedStoplistSubjectState);
			}
		}
		#endregion

		#region Альтернативные имена/наименования

		/// <summary>
		/// Название таба альтернативных имен/наименований
		/// </summary>
		public string TabAlternativeNamesHeader
		{
			get
			{
				// This header, NameLabelText and TabDatesHeader all follow IsNaturalSubject, and
				// the SelectedStoplistSubjectType setter re-raises all three whenever the type
				// changes.
				if (this.IsNaturalSubject)
					return "Альт. имена";
				else
					return "Альт. наименования";
			}
		}
		/// <summary>
		/// Название поля имени
		/// </summary>
		public string NameLabelText
		{
			get
			{
				if (this.IsNaturalSubject)
					return "Имя";
				else
					return "Наименование";
			}
		}
		/// <summary>
		/// Текущее выбранное альтернативное имя/наименование
		/// </summary>
		public RStoplistEntryName SelectedAlternativeName
		{
			get { return this.m_SelectedAlternativeName; }
			set
			{
				// Every detail field and flag is re-raised, so the editing panel follows the grid
				// selection, including a move to no selection.
				this.m_SelectedAlternativeName = value;

				this.RaisePropertyChanged(() => this.SelectedAlternativeName);
				this.RaisePropertyChanged(() => this.SelectedAlternativeNameText);
				this.RaisePropertyChanged(() => this.SelectedAlternativeNameType);
				this.RaisePropertyChanged(() => this.SelectedAlternativeNameComment);
				this.RaisePropertyChanged(() => this.IsSelectedAlternativeNameReadOnly);
				this.RaisePropertyChanged(() => this.IsSelectedAlternativeNameCommentReadOnly);
				this.RaisePropertyChanged(() => this.IsSelectedAlternativeNameTypeEnabled);
			}
		}
		/// <summary>
		/// Имя/наименование текущего выбранного альтернативного имени/наименования
		/// </summary>
		public string SelectedAlternativeNameText
		{
			get
			{
				// With no selection, the text and the type read as null and the comment reads as
				// empty. The setters then do nothing and raise nothing.
				if (this.SelectedAlternativeName != null)
				{
					return this.SelectedAlternativeName.Name;
				}

				return null;
			}
			set
			{
				if (this.SelectedAlternativeName != null)
				{
					this.SelectedAlternativeName.Name = value;

					this.RaisePropertyChanged(() => this.SelectedAlternativeNameText);
				}
			}
		}
		/// <summary>
		/// Типы альтернативных имен/наименований (для комбо)
		/// </summary>
		public System.Collections.Generic.IDictionary<QUARATOR.FinancialMonitoring.StoplistEntryAlternativeNameType, string> AlternativeNameTypes
		{
			get
			{
				return QUARATOR.Core.EnumUtility.GetDictionary<QUARATOR.FinancialMonitoring.StoplistEntryAlternativeNameType>();
			}
		}
		/// <summary>
		/// Тип текущего выбранного альтернативного имени/наименования
		/// </summary>
		public System.Nullable<QUARATOR.FinancialMonitoring.StoplistEntryAlternativeNameType> SelectedAlternativeNameType
		{
			get
			{
				if (this.SelectedAlternativeName != null)
				{
					return this.SelectedAlternativeName.AlternativeNameType;
				}

				return null;
			}
			set
			{
				if (this.SelectedAlternativeName != null)
				{
					this.SelectedAlternativeName.AlternativeNameType = value;

					this.RaisePropertyChanged(() => this.SelectedAlternativeNameType);
				}
			}
		}
		/// <summary>
		/// Коментарий текущего выбранного альтернативного имени/наименования
		/// </summary>
		public string SelectedAlternativeNameComment
		{
			get
			{
				if (this.SelectedAlternativeName != null)
				{
					return this.SelectedAlternativeName.Remark;
				}

				return string.Empty;
			}
			set
			{
				if (this.SelectedAlternativeName != null)
				{
					this.SelectedAlternativeName.Remark = value;

					this.RaisePropertyChanged(() => this.SelectedAlternativeNameComment);
				}
			}
		}
		/// <summary>
		/// Текущее выбранное альтернативное имя/наименование - только для чтения?
		/// </summary>
		public bool IsSelectedAlternativeNameReadOnly
		{
			// Text and comment are read-only when nothing is selected or the screen is read-only.
			// The type combo expresses the same condition as an enabled flag in
			// IsSelectedAlternativeNameTypeEnabled.
			get { return this.SelectedAlternativeName == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Текущее комментарий выбранного альтернативного имени/наименования - только для чтения?
		/// </summary>
		public bool IsSelectedAlternativeNameCommentReadOnly
		{
			get { return this.SelectedAlternativeName == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Доступен текущий выбранный тип альт. имени/наименования?
		/// </summary>
		public bool IsSelectedAlternativeNameTypeEnabled
		{
			get { return this.SelectedAlternativeName != null && this.IsEnabled; }
		}

		/// <summary>
		/// Команда добавления альтернативного имени/наименования
		/// </summary>
		public System.Windows.Input.ICommand AddAlternativeNameCommand
		{
			get
			{
				if (this.m_AddAlternativeNameCommand == null)
				{
					// The can-execute delegate reads IsEnabled each time the command is queried,
					// not when the command is created.
					this.m_AddAlternativeNameCommand = new QUARATOR.Core.RDelegateCommand(() => this.AddAlternativeNameCommandExecute(), () => this.AddAlternativeNameCommandCanExecute());
				}
				return this.m_AddAlternativeNameCommand;
			}
		}
		private void AddAlternativeNameCommandExecute()
		{
			// A new row is created with the Alternative name type, added to the entry's Names and
			// selected at once, so the detail fields bind to it immediately.
			RStoplistEntryName alternativeName = new RStoplistEntryName(true, QUARATOR.FinancialMonitoring.StoplistEntryNameType.Alternative);

			this.StoplistEntry.Names.Add(alternativeName);
			this.SelectedAlternativeName = alternativeName;
		}
		private bool AddAlternativeNameCommandCanExecute()
		{
			return this.IsEnabled;
		}

		/// <summary>
		/// Команда удаления альтернативного имени/наименования
		/// </summary>
		public System.Windows.Input.ICommand DeleteAlternativeNameCommand
		{
			get
			{
				if (this.m_DeleteAlternativeNameCommand == null)
				{
					this.m_DeleteAlternativeNameCommand = new QUARATOR.Core.RDelegateCommand(() => this.DeleteAlternativeNameCommandExecute(), () => this.DeleteAlternativeNameCommandCanExecute());
				}
				return this.m_DeleteAlternativeNameCommand;
			}
		}
		private void DeleteAlternativeNameCommandExecute()
		{
			// Rows still marked New exist only in memory and are removed from Names. Rows that
			// have already been saved stay in the list with Deleted set, and the entry's save
			// takes care of them.
			if (this.SelectedAlternativeName.New)
			{
				this.StoplistEntry.Names.Remove(this.SelectedAlternativeName);
			}
			else
			{
				this.SelectedAlternativeName.Deleted = true;
			}
		}
		private bool DeleteAlternativeNameCommandCanExecute()
		{
			// Requires a selection as well as an editable screen, so the execute method can
			// dereference SelectedAlternativeName.
			return this.IsEnabled && this.SelectedAlternativeName != null;
		}

		#endregion

		#region Даты рождения/регистрации

		/// <summary>
		/// Название таба Дат рождения/регистрации
		/// </summary>
		public string TabDatesHeader
		{
			get
			{
				if (this.IsNaturalSubject)
					return "Даты рождения";
				else
					return "Даты регистрации";
			}
		}
		/// <summary>
		/// Текущая выбранная дата рождения/регистрации
		/// </summary>
		public RStoplistEntryBirthdate SelectedBirthdate
		{
			get { return this.m_SelectedBirthdate; }
			set
			{
				// Date, year and both flags are re-raised, so the editors follow the selected row.
				this.m_SelectedBirthdate = value;

				this.RaisePropertyChanged(() => this.SelectedBirthdate);
				this.RaisePropertyChanged(() => this.SelectedBirthdateDate);
				this.RaisePropertyChanged(() => this.SelectedBirthdateYear);
				this.RaisePropertyChanged(() => this.IsSelectedBirthdateEnabled);
				this.RaisePropertyChanged(() => this.IsSelectedBirthYearReadOnly);
			}
		}
		/// <summary>
		/// Дата текущей выбранной даты рождения/регистрации
		/// </summary>
		public System.Nullable<System.DateTime> SelectedBirthdateDate
		{
			get
			{
				if (this.SelectedBirthdate != null)
				{
					return this.SelectedBirthdate.BirthDate;
				}

				return null;
			}
			set
			{
				// A null value is ignored, so an existing date cannot be cleared through this
				// property. After a change the year is re-raised too, because both belong to the
				// same row and OnValidate requires them to agree.
				if (this.SelectedBirthdate != null && value != null)
				{
					this.SelectedBirthdate.BirthDate = value;

					this.RaisePropertyChanged(() => this.SelectedBirthdateDate);
					this.RaisePropertyChanged(() => this.SelectedBirthdateYear);
				}
			}
		}
		/// <summary>
		/// Год рождения/регистрации текущей выбранной даты рождения/регистрации
		/// </summary>
		public string SelectedBirthdateYear
		{
			get
			{
				if (this.SelectedBirthdate != null)
				{
					return this.SelectedBirthdate.BirthYear;
				}

				return null;
			}
			set
			{
				// The year is stored as free text. Its agreement with the date and its presence
				// are checked only when saving.
				if (this.SelectedBirthdate != null)
				{
					this.SelectedBirthdate.BirthYear = value;

					this.RaisePropertyChanged(() => this.SelectedBirthdateYear);
				}
			}
		}
		/// <summary>
		/// Текущая выбранная дата рождения/регистрации доступна?
		/// </summary>
		public bool IsSelectedBirthdateEnabled
		{
			// The date editor uses an enabled flag while the year uses a read-only flag, but both
			// depend on the same two conditions: an editable screen and a selected row.
			get { return this.IsEnabled && this.SelectedBirthdate != null; }
		}
		/// <summary>
		/// Текущий выбранный год рождения/регистрации только для чтения?
		/// </summary>
		public bool IsSelectedBirthYearReadOnly
		{
			get { return this.IsReadOnly || this.SelectedBirthdate == null; }
		}

		/// <summary>
		/// Команда добавления даты рождения/регистрации
		/// </summary>
		public System.Windows.Input.ICommand AddBirthdateCommand
		{
			get
			{
				if (this.m_AddBirthdateCommand == null)
				{
					this.m_AddBirthdateCommand = new QUARATOR.Core.RDelegateCommand(() => this.AddBirthdateCommandExecute(), () => this.AddBirthdateCommandCanExecute());
				}
				return this.m_AddBirthdateCommand;
			}
		}
		private void AddBirthdateCommandExecute()
		{
			// The new row is added to Birthdates and selected. It needs a year or a date before a
			// save can pass OnValidate.
			RStoplistEntryBirthdate birthdate = new RStoplistEntryBirthdate(true);

			this.StoplistEntry.Birthdates.Add(birthdate);
			this.SelectedBirthdate = birthdate;
		}
		private bool AddBirthdateCommandCanExecute()
		{
			return this.IsEnabled;
		}

		/// <summary>
		/// Команда удаления даты рождения/регистрации
		/// </summary>
		public System.Windows.Input.ICommand DeleteBirthdateCommand
		{
			get
			{
				if (this.m_DeleteBirthdateCommand == null)
				{
					this.m_DeleteBirthdateCommand = new QUARATOR.Core.RDelegateCommand(() => this.DeleteBirthdateCommandExecute(), () => this.DeleteBirthdateCommandCanExecute());
				}
				return this.m_DeleteBirthdateCommand;
			}
		}
		private void DeleteBirthdateCommandExecute()
		{
			// Same rule as for names: unsaved rows are removed from Birthdates, and saved rows
			// only get Deleted set.
			if (this.SelectedBirthdate.New)
			{
				this.StoplistEntry.Birthdates.Remove(this.SelectedBirthdate);
			}
			else
			{
				this.SelectedBirthdate.Deleted = true;
			}
		}
		private bool DeleteBirthdateCommandCanExecute()
		{
			return this.IsEnabled && this.SelectedBirthdate != null;
		}
		#endregion

		#region Адреса/страны существования

		/// <summary>
		/// Типы адресов/странных существования
		/// </summary>
		public QUARATOR.Collection.RListCollectionView<QUARATOR.FinancialMonitoring.RStoplistEntryAddressType> AddressTypes
		{
			get
			{
				if (m_AddressTypes == null)
				{
					// Wraps the shared list of all address types. The filter keeps TypeNotSet plus
					// the types whose member type matches the subject: physical-person types for a
					// natural subject and juridical-person types otherwise.
					m_AddressTypes = new QUARATOR.Collection.RListCollectionView<RStoplistEntryAddressType>(QUARATOR.FinancialMonitoring.RStoplistEntryAddressTypeCollection.StoplistEntryAddressTypes);
					m_AddressTypes.GenericFilter = type => type == RStoplistEntryAddressType.TypeNotSet || type.MemberType == (this.IsNaturalSubject ? QUARATOR.FinancialMonitoring.StoplistEntryAddressMemberType.PhysicalPerson : QUARATOR.FinancialMonitoring.StoplistEntryAddressMemberType.JuridicalPerson);
				}
				return m_AddressTypes;
			}
		}
		/// <summary>
		/// Текущий выбранный адрес/страна существования
		/// </summary>
		public QUARATOR.FinancialMonitoring.RStoplistEntryAddress SelectedAddress
		{
			get { return this.m_SelectedAddress; }
			set
			{
				// Type, text, city, country, country code and remark are re-raised together with
				// their flags whenever the selected address changes.
				this.m_SelectedAddress = value;

				this.RaisePropertyChanged(() => this.SelectedAddress);
				this.RaisePropertyChanged(() => this.SelectedAddressType);
				this.RaisePropertyChanged(() => this.IsSelectedAddressTypeEnabled);
				this.RaisePropertyChanged(() => this.SelectedAddressText);
				this.RaisePropertyChanged(() => this.IsSelectedAddressTextReadOnly);
				this.RaisePropertyChanged(() => this.SelectedAddressCity);
				this.RaisePropertyChanged(() => this.IsSelectedAddressCityReadOnly);
				this.RaisePropertyChanged(() => this.SelectedAddressCountry);
				this.RaisePropertyChanged(() => this.IsSelectedAddressCountryReadOnly);
				this.RaisePropertyChanged(() => this.SelectedAddressCountryCode);
				this.RaisePropertyChanged(() => this.IsSelectedAddressCountryCodeReadOnly);
				this.RaisePropertyChanged(() => this.SelectedAddressRemark);
				this.RaisePropertyChanged(() => this.IsSelectedAddressRemarkReadOnly);
			}
		}
		/// <summary>
		/// Текущий выбранный тип адреса/страны существования
		/// </summary>
		public QUARATOR.FinancialMonitoring.IStoplistEntryAddressType SelectedAddressType
		{
			get
			{
				if (this.SelectedAddress != null)
				{
					return this.SelectedAddress.AddressType;
				}

				return null;
			}
			set
			{
				this.SelectedAddress.AddressType = value;
			}
		}
		/// <summary>
		/// Текущий выбранный тип адреса/страны существования доступен?
		/// </summary>
		public bool IsSelectedAddressTypeEnabled
		{
			get { return this.SelectedAddress != null && this.IsEnabled; }
		}
		/// <summary>
		/// Текст текущего выбранного адреса/страны существования
		/// </summary>
		public string SelectedAddressText
		{
			get
			{
				// With no selection the text fields read as empty rather than null, and their
				// setters write nothing. The setters also raise no change notification.
				if (this.SelectedAddress != null)
				{
					return this.SelectedAddress.Address;
				}

				return string.Empty;
			}
			set
			{
				if (this.SelectedAddress != null)
				{
					this.SelectedAddress.Address = value;
				}
			}
		}
		/// <summary>
		/// Текущий выбранный адрес/страна существования - только для чтения?
		/// </summary>
		public bool IsSelectedAddressTextReadOnly
		{
			get { return this.SelectedAddress == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Город/регион текущего выбранного адреса/страны существования
		/// </summary>
		public string SelectedAddressCity
		{
			get
			{
				if (this.SelectedAddress != null)
				{
					return this.SelectedAddress.City;
				}

				return string.Empty;
			}
			set
			{
				if (this.SelectedAddress != null)
				{
					this.SelectedAddress.City = value;
				}
			}
		}
		/// <summary>
		/// Город/регион текущего выбранного адреса/страны существования - только для чтения?
		/// </summary>
		public bool IsSelectedAddressCityReadOnly
		{
			get { return this.SelectedAddress == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Страна текущего выбранного адреса/страны существования
		/// </summary>
		public string SelectedAddressCountry
		{
			get
			{
				if (this.SelectedAddress != null)
				{
					return this.SelectedAddress.Country;
				}

				return string.Empty;
			}
			set
			{
				if (this.SelectedAddress != null)
				{
					this.SelectedAddress.Country = value;
				}
			}
		}
		/// <summary>
		/// Страна текущего выбранного адреса/страны существования - только для чтения?
		/// </summary>
		public bool IsSelectedAddressCountryReadOnly
		{
			get { return this.SelectedAddress == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Код страны текущего выбранного адреса/страны существования
		/// </summary>
		public string SelectedAddressCountryCode
		{
			get
			{
				if (this.SelectedAddress != null)
				{
					return this.SelectedAddress.CountryCode;
				}

				return string.Empty;
			}
			set
			{
				if (this.SelectedAddress != null)
				{
					this.SelectedAddress.CountryCode = value;
				}
			}
		}
		/// <summary>
		/// Код страны текущего выбранного адреса/страны существования - только для чтения?
		/// </summary>
		public bool IsSelectedAddressCountryCodeReadOnly
		{
			get { return this.SelectedAddress == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Комментарий текущего выбранного адреса/страны существования
		/// </summary>
		public string SelectedAddressRemark
		{
			get
			{
				if (this.SelectedAddress != null)
				{
					return this.SelectedAddress.Remark;
				}

				return string.Empty;
			}
			set
			{
				if (this.SelectedAddress != null)
				{
					this.SelectedAddress.Remark = value;
				}
			}
		}
		/// <summary>
		/// Комментарий текущего выбранного адреса/страны существования - только для чтения?
		/// </summary>
		public bool IsSelectedAddressRemarkReadOnly
		{
			get { return this.SelectedAddress == null || this.IsReadOnly; }
		}

		/// <summary>
		/// Команда добавления адреса/страны сушествования
		/// </summary>
		public System.Windows.Input.ICommand AddAddressCommand
		{
			get
			{
				if (this.m_AddAddressCommand == null)
				{
					this.m_AddAddressCommand = new QUARATOR.Core.RDelegateCommand(() => this.AddAddressCommandExecute(), () => this.AddAddressCommandCanExecute());
				}
				return this.m_AddAddressCommand;
			}
		}
		private void AddAddressCommandExecute()
		{
			// The new address gets the member type that matches the current subject, which is the
			// same split AddressTypes filters on.
			RStoplistEntryAddress address = new RStoplistEntryAddress(true, this.IsNaturalSubject ?
				QUARATOR.FinancialMonitoring.StoplistEntryAddressMemberType.PhysicalPerson : QUARATOR.FinancialMonitoring.StoplistEntryAddressMemberType.JuridicalPerson);

			this.StoplistEntry.Addresses.Add(address);
			this.SelectedAddress = address;
		}
		private bool AddAddressCommandCanExecute()
		{
			return this.IsEnabled;
		}

		/// <summary>
		/// Команда удаления адреса/страны сушествования
		/// </summary>
		public System.Windows.Input.ICommand DeleteAddressCommand
		{
			get
			{
				if (this.m_DeleteAddressCommand == null)
				{
					this.m_DeleteAddressCommand = new QUARATOR.Core.RDelegateCommand(() => this.DeleteAddressCommandExecute(), () => this.DeleteAddressCommandCanExecute());
				}
				return this.m_DeleteAddressCommand;
			}
		}
		private void DeleteAddressCommandExecute()
		{
			// Unsaved addresses are removed from the entry's Addresses, and saved ones only get
			// Deleted set.
			if (this.SelectedAddress.New)
			{
				this.StoplistEntry.Addresses.Remove(this.SelectedAddress);
			}
			else
			{
				this.SelectedAddress.Deleted = true;
			}
		}
		private bool DeleteAddressCommandCanExecute()
		{
			return this.IsEnabled && this.SelectedAddress != null;
		}
		#endregion

		#region Удостоверяющие документы личности

		/// <summary>
		/// Типы удостоверяющих личности документов
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<RStoplistEntryIdentDocType> IdentDocTypes
		{
			get
			{
				if (m_IdentDocTypes == null)
				{
					// Built for the current SelectedStoplist, so the offered document types depend
					// on which stoplist is chosen. The SelectedStoplist setter clears this cache.
					m_IdentDocTypes = new System.Collections.ObjectModel.ObservableCollection<RStoplistEntryIdentDocType>(RStoplistEntryIdentDocTypeCollection.GetStoplistEntryIdentDocTypes(SelectedStoplist));
				}
				return m_IdentDocTypes;
			}
		}
		/// <summary>
		/// Текущий выбранный документ
		/// </summary>
		public QUARATOR.FinancialMonitoring.RStoplistEntryIdentDoc SelectedIdentDoc
		{
			get { return this.m_SelectedIdentDoc; }
			set
			{
				// Also re-raises IsSelectedIdentDocINN, which depends on the selected document.
				this.m_SelectedIdentDoc = value;

				this.RaisePropertyChanged(() => this.SelectedIdentDoc);
				this.RaisePropertyChanged(() => this.SelectedIdentDocType);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocTypeEnabled);
				this.RaisePropertyChanged(() => this.SelectedIdentDocSeries);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocSeriesReadOnly);
				this.RaisePropertyChanged(() => this.SelectedIdentDocNumber);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocNumberReadOnly);
				this.RaisePropertyChanged(() => this.SelectedIdentDocPorg);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocPorgReadOnly);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocINN);
			}
		}
		/// <summary>
		/// Текущий выбранный тип документа
		/// </summary>
		public QUARATOR.FinancialMonitoring.IStoplistEntryIdentDocType SelectedIdentDocType
		{
			get
			{
				if (this.SelectedIdentDoc != null)
				{
					return this.SelectedIdentDoc.DocumentType;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDoc != null)
				{
					// A new document type can change whether the document counts as an INN, so
					// that flag is re-raised.
					this.SelectedIdentDoc.DocumentType = value;

					this.RaisePropertyChanged(() => this.IsSelectedIdentDocINN);
				}
			}
		}
		/// <summary>
		/// Указанный ИНН является документом
		/// </summary>
		public bool IsSelectedIdentDocINN
		{
			// False without a selection. Otherwise it takes the selected document's own IsINN
			// value.
			get { return this.SelectedIdentDoc != null && this.SelectedIdentDoc.IsINN; }
		}
		/// <summary>
		/// Текущий выбранный тип документа доступен?
		/// </summary>
		public bool IsSelectedIdentDocTypeEnabled
		{
			get { return this.SelectedIdentDoc != null && this.IsEnabled; }
		}
		/// <summary>
		/// Серия текущего выбранного документа
		/// </summary>
		public string SelectedIdentDocSeries
		{
			get
			{
				if (this.SelectedIdentDoc != null)
				{
					return this.SelectedIdentDoc.Series;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDoc != null)
				{
					this.SelectedIdentDoc.Series = value;
				}
			}
		}
		/// <summary>
		/// Серия текущего выбранного документа - только для чтения?
		/// </summary>
		public bool IsSelectedIdentDocSeriesReadOnly
		{
			get { return this.SelectedIdentDoc == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Номер текущего выбранного документа
		/// </summary>
		public string SelectedIdentDocNumber
		{
			get
			{
				if (this.SelectedIdentDoc != null)
				{
					return this.SelectedIdentDoc.Number;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDoc != null)
				{
					this.SelectedIdentDoc.Number = value;
				}
			}
		}
		/// <summary>
		/// Номер текущего выбранного документа - только для чтения?
		/// </summary>
		public bool IsSelectedIdentDocNumberReadOnly
		{
			get { return this.SelectedIdentDoc == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Кем и когда выдан текущего выбранного документа
		/// </summary>
		public string SelectedIdentDocPorg
		{
			get
			{
				if (this.SelectedIdentDoc != null)
				{
					return this.SelectedIdentDoc.PlaceAndDateOfIssue;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDoc != null)
				{
					this.SelectedIdentDoc.PlaceAndDateOfIssue = value;
				}
			}
		}
		/// <summary>
		/// Кем и когда выдан текущего выбранного документа - только для чтения?
		/// </summary>
		public bool IsSelectedIdentDocPorgReadOnly
		{
			get { return this.SelectedIdentDoc == null || this.IsReadOnly; }
		}

		/// <summary>
		/// Команда добавления документа
		/// </summary>
		public System.Windows.Input.ICommand AddIdentDocCommand
		{
			get
			{
				if (this.m_AddIdentDocCommand == null)
				{
					this.m_AddIdentDocCommand = new QUARATOR.Core.RDelegateCommand(() => this.AddIdentDocCommandExecute(), () => this.AddIdentDocCommandCanExecute());
				}
				return this.m_AddIdentDocCommand;
			}
		}
		private void AddIdentDocCommandExecute()
		{
			// The new document is added and selected. OnValidate later requires at least one of
			// series, number or place-and-date of issue to be filled in.
			RStoplistEntryIdentDoc identDoc = new RStoplistEntryIdentDoc(true);

			this.StoplistEntry.IdentDocs.Add(identDoc);
			this.SelectedIdentDoc = identDoc;
		}
		private bool AddIdentDocCommandCanExecute()
		{
			return this.IsEnabled;
		}

		/// <summary>
		/// Команда удаления документа
		/// </summary>
		public System.Windows.Input.ICommand DeleteIdentDocCommand
		{
			get
			{
				if (this.m_DeleteIdentDocCommand == null)
				{
					this.m_DeleteIdentDocCommand = new QUARATOR.Core.RDelegateCommand(() => this.DeleteIdentDocCommandExecute(), () => this.DeleteIdentDocCommandCanExecute());
				}
				return this.m_DeleteIdentDocCommand;
			}
		}
		private void DeleteIdentDocCommandExecute()
		{
			// Unsaved documents are removed from IdentDocs, and saved ones only get Deleted set.
			if (this.SelectedIdentDoc.New)
			{
				this.StoplistEntry.IdentDocs.Remove(this.SelectedIdentDoc);
			}
			else
			{
				this.SelectedIdentDoc.Deleted = true;
			}
		}
		private bool DeleteIdentDocCommandCanExecute()
		{
			return this.IsEnabled && this.SelectedIdentDoc != null;
		}

		#endregion

		#region Диапазоны удостов. личн.

		/// <summary>
		/// Типы диапазонов
		/// </summary>
		public System.Collections.Generic.IDictionary<QUARATOR.FinancialMonitoring.StoplistEntryIdentDocRangeType, string> IdentDocRangeTypes
		{
			get
			{
				return QUARATOR.Core.EnumUtility.GetDictionary<QUARATOR.FinancialMonitoring.StoplistEntryIdentDocRangeType>();
			}
		}
		/// <summary>
		/// Текущий выбранный тип диапазона
		/// </summary>
		public System.Nullable<QUARATOR.FinancialMonitoring.StoplistEntryIdentDocRangeType> SelectedIdentDocRangeType
		{
			get
			{
				if (this.SelectedIdentDocRange != null)
				{
					// Reads as null when no range is selected, so the type combo shows nothing.
					return this.SelectedIdentDocRange.RangeType;
				}

				return null;
			}
			set
			{
				// The type is written only when a range is selected, but the series and its
				// read-only flag are always re-raised, because NumberRange locks the series.
				if (this.SelectedIdentDocRange != null)
				{
					this.SelectedIdentDocRange.RangeType = value.Value;
				}

				this.RaisePropertyChanged(() => this.SelectedIdentDocRangeSeries);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocRangeSeriesReadOnly);
			}
		}
		/// <summary>
		/// Текущий выбранный тип диапазона доступен?
		/// </summary>
		public bool IsSelectedIdentDocRangeTypeEnabled
		{
			get { return this.SelectedIdentDocRange != null && this.IsEnabled; }
		}
		/// <summary>
		/// Тип документа текущего выбранного диапазона
		/// </summary>
		public QUARATOR.FinancialMonitoring.IStoplistEntryIdentDocType SelectedIdentDocRangeIdentDocType
		{
			get
			{
				if (this.SelectedIdentDocRange != null)
				{
					return this.SelectedIdentDocRange.DocumentType;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDocRange != null)
				{
					this.SelectedIdentDocRange.DocumentType = value;
				}
			}
		}
		/// <summary>
		/// Тип документа текущего выбранного диапазона доступен?
		/// </summary>
		public bool IsSelectedIdentDocRangeIdentDocTypeEnabled
		{
			get { return this.SelectedIdentDocRange != null && this.IsEnabled; }
		}
		/// <summary>
		/// Серия текущего выбранного диапазона
		/// </summary>
		public string SelectedIdentDocRangeSeries
		{
			get
			{
				if (this.SelectedIdentDocRange != null)
				{
					return this.SelectedIdentDocRange.Series;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDocRange != null)
				{
					this.SelectedIdentDocRange.Series = value;
				}
			}
		}
		/// <summary>
		/// Серия текущего выбранного диапазона - только для чтения?
		/// </summary>
		public bool IsSelectedIdentDocRangeSeriesReadOnly
		{
			// The series is editable only for range types other than NumberRange, matching the save
			// check that requires a series for SeriesRange.
			get { return this.SelectedIdentDocRange == null || this.IsReadOnly || this.SelectedIdentDocRange.RangeType == QUARATOR.FinancialMonitoring.StoplistEntryIdentDocRangeType.NumberRange; }
		}
		/// <summary>
		/// Левая граница диапазона текущего выбранного диапазона
		/// </summary>
		public string SelectedIdentDocRangeStart
		{
			get
			{
				if (this.SelectedIdentDocRange != null)
				{
					return this.SelectedIdentDocRange.RangeStart;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDocRange != null)
				{
					this.SelectedIdentDocRange.RangeStart = value;
				}
			}
		}
		/// <summary>
		/// Левая граница диапазона текущего выбранного диапазона - только для чтения?
		/// </summary>
		public bool IsSelectedIdentDocRangeStartReadOnly
		{
			get { return this.SelectedIdentDocRange == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Правая граница диапазона текущего выбранного диапазона
		/// </summary>
		public string SelectedIdentDocRangeEnd
		{
			get
			{
				if (this.SelectedIdentDocRange != null)
				{
					return this.SelectedIdentDocRange.RangeEnd;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDocRange != null)
				{
					this.SelectedIdentDocRange.RangeEnd = value;
				}
			}
		}
		/// <summary>
		/// Правая граница диапазона текущего выбранного диапазона - только для чтения?
		/// </summary>
		public bool IsSelectedIdentDocRangeEndReadOnly
		{
			get { return this.SelectedIdentDocRange == null || this.IsReadOnly; }
		}
		/// <summary>
		/// Кем и когда выдан текущего выбранного диапазона
		/// </summary>
		public string SelectedIdentDocRangePorg
		{
			get
			{
				if (this.SelectedIdentDocRange != null)
				{
					return this.SelectedIdentDocRange.PlaceAndDateOfIssue;
				}

				return null;
			}
			set
			{
				if (this.SelectedIdentDocRange != null)
				{
					this.SelectedIdentDocRange.PlaceAndDateOfIssue = value;
				}
			}
		}
		/// <summary>
		/// Кем и когда выдан текущего выбранного диапазона - только для чтения?
		/// </summary>
		public bool IsSelectedIdentDocRangePorgReadOnly
		{
			get { return this.SelectedIdentDocRange == null || this.IsReadOnly; }
		}

		/// <summary>
		/// Текущий выбранный диапазон
		/// </summary>
		public RStoplistEntryIdentDocRange SelectedIdentDocRange
		{
			get { return this.m_SelectedIdentDocRange; }
			set
			{
				// Every range field and flag is re-raised, so the panel matches the newly selected
				// range.
				this.m_SelectedIdentDocRange = value;

				this.RaisePropertyChanged(() => this.SelectedIdentDocRange);
				this.RaisePropertyChanged(() => this.SelectedIdentDocRangeType);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocRangeTypeEnabled);
				this.RaisePropertyChanged(() => this.SelectedIdentDocRangeIdentDocType);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocRangeIdentDocTypeEnabled);
				this.RaisePropertyChanged(() => this.SelectedIdentDocRangeSeries);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocRangeSeriesReadOnly);
				this.RaisePropertyChanged(() => this.SelectedIdentDocRangeStart);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocRangeStartReadOnly);
				this.RaisePropertyChanged(() => this.SelectedIdentDocRangeEnd);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocRangeEndReadOnly);
				this.RaisePropertyChanged(() => this.SelectedIdentDocRangePorg);
				this.RaisePropertyChanged(() => this.IsSelectedIdentDocRangePorgReadOnly);
			}
		}

		/// <summary>
		/// Команда добавления диапазона
		/// </summary>
		public System.Windows.Input.ICommand AddIdentDocRangeCommand
		{
			get
			{
				if (this.m_AddIdentDocRangeCommand == null)
				{
					this.m_AddIdentDocRangeCommand = new QUARATOR.Core.RDelegateCommand(() => this.AddIdentDocRangeCommandExecute(), () => this.AddIdentDocRangeCommandCanExecute());
				}
				return this.m_AddIdentDocRangeCommand;
			}
		}
		private void AddIdentDocRangeCommandExecute()
		{
			// The new range is added and selected. OnValidate requires both bounds and, for
			// SeriesRange, a series.
			RStoplistEntryIdentDocRange identDocRange = new RStoplistEntryIdentDocRange(true);

			this.StoplistEntry.IdentDocRanges.Add(identDocRange);
			this.SelectedIdentDocRange = identDocRange;
		}
		private bool AddIdentDocRangeCommandCanExecute()
		{
			return this.IsEnabled;
		}

		/// <summary>
		/// Команда удаления диапазона
		/// </summary>
		public System.Windows.Input.ICommand DeleteIdentDocRangeCommand
		{
			get
			{
				if (this.m_DeleteIdentDocRangeCommand == null)
				{
					this.m_DeleteIdentDocRangeCommand = new QUARATOR.Core.RDelegateCommand(() => this.DeleteIdentDocRangeCommandExecute(), () => this.DeleteIdentDocRangeCommandCanExecute());
				}
				return this.m_DeleteIdentDocRangeCommand;
			}
		}
		private void DeleteIdentDocRangeCommandExecute()
		{
			// Unsaved ranges are removed from IdentDocRanges, and saved ones only get Deleted set.
			if (this.SelectedIdentDocRange.New)
			{
				this.StoplistEntry.IdentDocRanges.Remove(this.SelectedIdentDocRange);
			}
			else
			{
				this.SelectedIdentDocRange.Deleted = true;
			}
		}
		private bool DeleteIdentDocRangeCommandCanExecute()
		{
			return this.IsEnabled && this.SelectedIdentDocRange != null;
		}

		#endregion

		#region Роли

		/// <summary>
		/// Текущая выбранная роль
		/// </summary>
		public RStoplistEntryRole SelectedRole
		{
			get { return this.m_SelectedRole; }
			set
			{
				// Type, category, title, comment, their read-only flags and the date flag are
				// re-raised, so the panel follows the selected role.
				this.m_SelectedRole = value;

				this.RaisePropertyChanged(() => this.SelectedRole);
				this.RaisePropertyChanged(() => this.SelectedRoleType);
				this.RaisePropertyChanged(() => this.IsSelectedRoleTypeReadOnly);
				this.RaisePropertyChanged(() => this.SelectedRoleCategory);
				this.RaisePropertyChanged(() => this.IsSelectedRoleCategoryReadOnly);
				this.RaisePropertyChanged(() => this.SelectedRoleTitle);
				this.RaisePropertyChanged(() => this.IsSelectedRoleTitleReadOnly);
				this.RaisePropertyChanged(() => this.SelectedRoleComment);
				this.RaisePropertyChanged(() => this.IsSelectedRoleCommentReadOnly);
				this.RaisePropertyChanged(() => this.IsRoleDateTripletEnabled);
			}
		}
		/// <summary>
		/// Текст текущей выбранной роли
		/// </summary>
		public string SelectedRoleType
		{
			get
			{
				if (this.SelectedRole != null)
				{
					return this.SelectedRole.Type;
				}

				return null;
			}
			set
			{
				if (this.SelectedRole != null)
				{
					this.SelectedRole.Type = value;
				}
			}
		}
		/// <summary>
		/// Текущая выбранная роль - только для чтения?
		/// </summary>
		public bool IsSelectedRoleTypeReadOnly
		{
			// Each role text field is read-only when the screen is read-only or no role is
			// selected. The date editors use the inverse condition through
			// IsRoleDateTripletEnabled.
			get { return this.IsReadOnly || this.SelectedRole == null; }
		}
		/// <summary>
		/// Категория текущей выбранной роли
		/// </summary>
		public string SelectedRoleCategory
		{
			get
			{
				if (this.SelectedRole != null)
				{
					return this.SelectedRole.Category;
				}

				return null;
			}
			set
			{
				if (this.SelectedRole != null)
				{
					this.SelectedRole.Category = value;
				}
			}
		}
		/// <summary>
		/// Категория текущей выбранной роли - только для чтения?
		/// </summary>
		public bool IsSelectedRoleCategoryReadOnly
		{
			get { return this.IsReadOnly || this.SelectedRole == null; }
		}
		/// <summary>
		/// Заголовок текущей выбранной роли
		/// </summary>
		public string SelectedRoleTitle
		{
			get
			{
				if (this.SelectedRole != null)
				{
					return this.SelectedRole.Title;
				}

				return null;
			}
			set
			{
				if (this.SelectedRole != null)
				{
					this.SelectedRole.Title = value;
				}
			}
		}
		/// <summary>
		/// Заголовок текущей выбранной роли - только для чтения?
		/// </summary>
		public bool IsSelectedRoleTitleReadOnly
		{
			get { return this.IsReadOnly || this.SelectedRole == null; }
		}
		/// <summary>
		/// Комментарий текущей выбранной роли
		/// </summary>
		public string SelectedRoleComment
		{
			get
			{
				if (this.SelectedRole != null)
				{
					return this.SelectedRole.Comment;
				}

				return null;
			}
			set
			{
				if (this.SelectedRole != null)
				{
					this.SelectedRole.Comment = value;
				}
			}
		}
		/// <summary>
		/// Комментарий текущей выбранной роли - только для чтения?
		/// </summary>
		public bool IsSelectedRoleCommentReadOnly
		{
			get { return this.IsReadOnly || this.SelectedRole == null; }
		}
		/// <summary>
		/// Доступны ли текущие выбранные даты роли?
		/// </summary>
		public bool IsRoleDateTripletEnabled
		{
			get { return this.IsEnabled && this.SelectedRole != null; }
		}

		/// <summary>
		/// Команда добавления роли
		/// </summary>
		public System.Windows.Input.ICommand AddRoleCommand
		{
			get
			{
				if (this.m_AddRoleCommand == null)
				{
					this.m_AddRoleCommand = new QUARATOR.Core.RDelegateCommand(() => this.AddRoleCommandExecute(), () => this.AddRoleCommandCanExecute());
				}
				return this.m_AddRoleCommand;
			}
		}
		private void AddRoleCommandExecute()
		{
			// The new role is added and selected. It needs a non-blank type before OnValidate lets
			// a save through.
			RStoplistEntryRole role = new RStoplistEntryRole(true);

			this.StoplistEntry.Roles.Add(role);
			this.SelectedRole = role;
		}
		private bool AddRoleCommandCanExecute()
		{
			return this.IsEnabled;
		}

		/// <summary>
		/// Команда удаления роли
		/// </summary>
		public System.Windows.Input.ICommand DeleteRoleCommand
		{
			get
			{
				if (this.m_DeleteRoleCommand == null)
				{
					this.m_DeleteRoleCommand = new QUARATOR.Core.RDelegateCommand(() => this.DeleteRoleCommandExecute(), () => this.DeleteRoleCommandCanExecute());
				}
				return this.m_DeleteRoleCommand;
			}
		}
		private void DeleteRoleCommandExecute()
		{
			// Unsaved roles are removed from Roles, and saved ones only get Deleted set.
			if (this.SelectedRole.New)
			{
				this.StoplistEntry.Roles.Remove(this.SelectedRole);
			}
			else
			{
				this.SelectedRole.Deleted = true;
			}
		}
		private bool DeleteRoleCommandCanExecute()
		{
			return this.IsEnabled && this.SelectedRole != null;
		}

		#endregion

		#region Санкции

		/// <summary>
		/// Текущая выбранная санкция
		/// </summary>
		public RStoplistEntrySanction SelectedSanction
		{
			get { return this.m_SelectedSanction; }
			set
			{
				// Text, comment, their read-only flags and the date flag are re-raised for the
				// newly selected sanction.
				this.m_SelectedSanction = value;

				this.RaisePropertyChanged(() => this.SelectedSanction);
				this.RaisePropertyChanged(() => this.SelectedSanctionText);
				this.RaisePropertyChanged(() => this.IsSelectedSanctionTextReadOnly);
				this.RaisePropertyChanged(() => this.SelectedSanctionComment);
				this.RaisePropertyChanged(() => this.IsSelectedSanctionCommentReadOnly);
				this.RaisePropertyChanged(() => this.IsSanctionDateTripletEnabled);
			}
		}
		/// <summary>
		/// Текст текущей выбранной санкции
		/// </summary>
		public string SelectedSanctionText
		{
			get
			{
				if (this.SelectedSanction != null)
				{
					return this.SelectedSanction.ListReference;
				}

				return null;
			}
			set
			{
				if (this.SelectedSanction != null)
				{
					this.SelectedSanction.ListReference = value;
				}
			}
		}
		/// <summary>
		/// Текущая выбранная санкция - только для чтения?
		/// </summary>
		public bool IsSelectedSanctionTextReadOnly
		{
			// Sanction text and comment follow the same read-only rule as the role fields:
			// read-only screen or no selection.
			get { return this.IsReadOnly || this.SelectedSanction == null; }
		}
		/// <summary>
		/// Комментарий текущей выбранной санкции
		/// </summary>
		public string SelectedSanctionComment
		{
			get
			{
				if (this.SelectedSanction != null)
				{
					return this.SelectedSanction.Comment;
				}

				return null;
			}
			set
			{
				if (this.SelectedSanction != null)
				{
					this.SelectedSanction.Comment = value;
				}
			}
		}
		/// <summary>
		/// Комментарий текущей выбранной санкции - только для чтения?
		/// </summary>
		public bool IsSelectedSanctionCommentReadOnly
		{
			get { return this.IsReadOnly || this.SelectedSanction == null; }
		}
		/// <summary>
		/// Доступны ли текущие выбранные даты санкции?
		/// </summary>
		public bool IsSanctionDateTripletEnabled
		{
			get { return this.IsEnabled && this.SelectedSanction != null; }
		}

		/// <summary>
		/// Команда добавления санкции
		/// </summary>
		public System.Windows.Input.ICommand AddSanctionCommand
		{
			get
			{
				if (this.m_AddSanctionCommand == null)
				{
					this.m_AddSanctionCommand = new QUARATOR.Core.RDelegateCommand(() => this.AddSanctionCommandExecute(), () => this.AddSanctionCommandCanExecute());
				}
				return this.m_AddSanctionCommand;
			}
		}
		private void AddSanctionCommandExecute()
		{
			// The new sanction is added and selected. It needs a non-blank list reference before a
			// save passes OnValidate.
			RStoplistEntrySanction sanction = new RStoplistEntrySanction(true);

			this.StoplistEntry.Sanctions.Add(sanction);
			this.SelectedSanction = sanction;
		}
		private bool AddSanctionCommandCanExecute()
		{
			return this.IsEnabled;
		}

		/// <summary>
		/// Команда удаления санкции
		/// </summary>
		public System.Windows.Input.ICommand DeleteSanctionCommand
		{
			get
			{
				if (this.m_DeleteSanctionCommand == null)
				{
					this.m_DeleteSanctionCommand = new QUARATOR.Core.RDelegateCommand(() => this.DeleteSanctionCommandExecute(), () => this.DeleteSanctionCommandCanExecute());
				}
				return this.m_DeleteSanctionCommand;
			}
		}
		private void DeleteSanctionCommandExecute()
		{
			// Unsaved sanctions are removed from Sanctions, and saved ones only get Deleted set.
			if (this.SelectedSanction.New)
			{
				this.StoplistEntry.Sanctions.Remove(this.SelectedSanction);
			}
			else
			{
				this.SelectedSanction.Deleted = true;
			}
		}
		private bool DeleteSanctionCommandCanExecute()
		{
			// Requires both an editable screen and a selected sanction, so the execute method can
			// dereference SelectedSanction.
			return this.IsEnabled && this.SelectedSanction != null;
		}
		#endregion

	}
}
