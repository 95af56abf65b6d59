/*
 * Backs the edit card for a freeze inspection results message. The constructor takes the working
 * mode from the activity and creates a new message in Create mode; otherwise the Oes property
 * loads the message on first read, from the script state's single operation document or from the
 * ID stored on the activity. Bound properties read and write fields of the message's
 * FreezeInspectionResultsInfo, call the CheckProperty hook and raise change notifications, and
 * KOL10 and KOL30 are computed as sums. FillOesParamsCommand fills counts from a params getter
 * keyed by EndDate, and OnOkCommand asks for confirmation and saves in a transaction, retrying
 * once after errors the user accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Unity.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OES;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankOperation;
using QUARATOR.Collections;
using QUARATOR.AA.Organization;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.Oes.Services;
using QUARATOR.FinancialMonitoring.Workflow;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// ViewModel для работы с карточкой редактирования сообщения о результатах инспектирования замораживания
	/// </summary>
	public class OesFreezeInspectionResultsEditViewModel : RBaseEditablePhaseViewModel
	{
		/// <summary>
		/// Создаёт объект ViewModel для работы с карточкой редактирования сообщения о результатах инспектирования замораживания
		/// </summary>	
		public OesFreezeInspectionResultsEditViewModel(IActivity activity) : base(activity)
		{
            // EditMode is set before anything reads Oes, because the lazy loader picks load or
            // view by EditMode. This cast sits outside the try, so an activity of another type
            // throws from the constructor.
            this.EditMode = ((OesFreezeInspectionResultsEditActivity)activity).WorkingMode;
			try
			{
				// Only Create mode builds a fresh message here; in every other mode m_Oes stays
				// null until the first read of Oes loads it.
				if (PhaseActivity.WorkingMode == ViewModelEditMode.Create)
				{
					// Создание нового ОЭС					 
					Oes = new ROesFreezeInspectionResults(true);
				}
			}
			catch (Exception ex)
			{
				// A failure while creating leaves it as the only error in the script state and
				// terminates the activity; CheckProperty below still runs afterwards.
				ScriptState.ErrorCollection.Clear();
				ScriptState.ErrorCollection.Add(ex);
				this.Activity.Terminate();
			}
			CheckProperty();
        }
        #region Protected Properties

		/// <summary>
		/// Сервис сообщений
		/// </summary>
		protected IMessageBoxService MessageBox
		{
			get
			{
				// The service is resolved from the service locator on first use and cached for
				// later calls.
				if (m_MessageBox == null)
				{
					m_MessageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
				}
				return m_MessageBox;
			}
		}

		private IMessageBoxService m_MessageBox = null;

		/// <summary>
		/// Возвращает доступность элементов карточки редактирования сообщения о результатах инспектирования замораживания
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				// IsEnabled and IsReadOnly are exact opposites taken from IsCanEditObject, so each
				// control can bind to whichever form it needs.
				return IsCanEditObject;
			}
		}

		/// <summary>
		/// Возвращает доступность элементов карточки редактирования сообщения о результатах инспектирования замораживания только на чтение
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return !IsCanEditObject;
			}
		}


		/// <summary>
		/// Действие редактирования сообщения о результатах инспектирования замораживания
		/// </summary>
		protected OesFreezeInspectionResultsEditActivity PhaseActivity
		{
			get
			{
				// The as cast yields null rather than throwing when the activity is of another
				// type.
				return Activity as OesFreezeInspectionResultsEditActivity;
			}
		}
		#endregion
		#region Public Properties

		/// <summary>
		/// Возвращает или задает сообщение о результатах инспектирования замораживания
		/// </summary>
		public ROesFreezeInspectionResults Oes
		{
			get
			{
				// The message is loaded only once; later reads return the cached object until the
				// setter replaces it.
				if (m_Oes == null)
				{
					// With exactly one operation document, its primary object supplies the ID and
					// type; with none or several, the ID stored on the activity by an earlier load
					// is used instead.
					if (ScriptState.OperationDocuments.Count == 1)
					{
						decimal oesId = ScriptState.OperationDocuments[0].PrimaryObjectID;
						long oesTypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
						// Only type ID 904 is accepted; any other primary object type throws
						// before an object is created.
						if (oesTypeID != 904L)
						{
							throw new RGeneralException("Неверный тип объекта в основном элементе (" + oesTypeID.ToString() + ")");
						}
						// Edit and Copy create an empty object and load it by ID to get an
						// editable instance, while View fetches it through GetObject; in any other
						// mode m_Oes stays null.
						if (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.Copy)
						{
							m_Oes = RBusinessObjectFactory.Current.CreateObject(oesTypeID) as ROesFreezeInspectionResults;
							this.m_Oes.ID = oesId; //обязательно задаем до заполнения объекта
							this.m_Oes.Load();

						}
						else if (EditMode == ViewModelEditMode.View)
						{
							m_Oes = RBusinessObjectFactory.Current.GetObject(oesId, oesTypeID) as ROesFreezeInspectionResults;
						}
						// Stores the ID on the activity so the branch below can still find the
						// message when the script state no longer holds exactly one operation
						// document.
						PhaseActivity.OesId = oesId;
					}
					else
					{
						if (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.Copy)
						{
							m_Oes = RBusinessObjectFactory.Current.CreateObject(904L) as ROesFreezeInspectionResults;
							// OesId.Value throws InvalidOperationException when the activity has
							// no stored ID.
							this.m_Oes.ID = PhaseActivity.OesId.Value; //обязательно задаем до заполнения объекта
							this.m_Oes.Load();
						}
						else if (EditMode == ViewModelEditMode.View)
						{
							m_Oes = RBusinessObjectFactory.Current.GetObject(PhaseActivity.OesId.Value, 904L) as ROesFreezeInspectionResults;
						}
					}
				}
				return m_Oes;
			}
			set
			{
				m_Oes = value;
			}
		}
		private ROesFreezeInspectionResults m_Oes = null;

		/// <summary>
		/// Возвращает или задает ID выбранного объекта
		/// </summary>
		protected decimal SelectedObjectID { get; set; }

		#endregion
		#region Public & Protected Methods

		/// <summary>
		/// Проверка заполнения свойств
		/// </summary>
		protected virtual void CheckProperty()
		{		 
		}


		/// <summary>
		/// Обновление всех свойств
		/// </summary>
		protected void RefreshAllProperties()
		{
			// Null as the property name is the INotifyPropertyChanged convention for all
			// properties changed, so every binding rereads.
			RaisePropertyChanged(null);
		}

		/// <summary>
		/// Проверка сообщения о результатах замораживания
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();

			IErrorCollection scriptStateErrors = new RErrorCollection();			
			this.ErrorCollection.AddRange(scriptStateErrors);
		}

		/// <summary>
		/// Сохранение сообщения о результатах замораживания
		/// </summary>
		/// <param name="provider">провайдер сохранения</param>
		protected virtual void SaveOES(IRSaveProvider provider)
		{			 
			// Saving through the supplied provider makes the write part of the transaction
			// OnOkCommand opened, and derived classes can override this to save more within that
			// same transaction.
			Oes.Save(provider);
		}
		
		/// <summary>
		/// Обработка команды "Ок"
		/// </summary>
		protected override void OnOkCommand()
		{
			string sureMessage = "Сохранить?";			 
			// Nothing is saved unless the user answers Ok.
			MessageBoxServiceResult result = MessageBox.Show(sureMessage, "Подтверждение операции",
					MessageBoxServiceButton.OkCancel, MessageBoxServiceImage.Question);

			if (result == MessageBoxServiceResult.Ok)
			{
				// The provider comes from the environment's pool and is disposed when the using
				// block ends; the lock keeps other threads that hold the same instance out while
				// the transaction runs.
				using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					lock (provider)
					{
						try
						{
							// base.OnOkCommand is reached only after Commit succeeds.
							provider.BeginTransaction(ScriptState);

							SaveOES(provider);

							provider.Commit();

							base.OnOkCommand();
						}
						catch (RGeneralException ex)
						{
							// On a business error the transaction is rolled back first and the
							// errors are shown; when ShowErrors returns true, the whole save is
							// tried once more in a new transaction.
							if (provider.IsTransactionActive)
							{
								provider.Rollback();
							}

							if (ShowErrors(ex.ErrorCollection))
							{
								try
								{
									provider.BeginTransaction(ScriptState);

									SaveOES(provider);								 

									provider.Commit();

									base.OnOkCommand();
								}
								catch (RGeneralException ex_intrerv_inspect_playerssignal)
								{

									// GetOnlyErrorsCollection counts entries that are errors
									// rather than warnings. A positive count rolls back and
									// reports; zero commits the still-active transaction and
									// continues with base.OnOkCommand.
									if (ex_intrerv_inspect_playerssignal.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
									{
										//обработка не только предупреждения пользователь должен обязательно обработать

										if (provider.IsTransactionActive)
										{
											provider.Rollback();
										}
										ScriptState.ErrorCollection.Add(ex_intrerv_inspect_playerssignal);
										ShowErrors(ex_intrerv_inspect_playerssignal.ErrorCollection);
									}
									else
									{
										//для случая когда только предупреждение пользователя и он согласился на исправление ошибки
										if (provider.IsTransactionActive)
										{
											provider.Commit();
											base.OnOkCommand();
										}
									}
								}
								catch (Exception ex_intrerv_inspect_playerssignal)
								{
									// Any other exception on the retry is rolled back, recorded
									// and shown, with no further attempt.
									if (provider.IsTransactionActive)
									{
										provider.Rollback();
									}
									ScriptState.ErrorCollection.Add(ex_intrerv_inspect_playerssignal);
									ShowErrors(ex_intrerv_inspect_playerssignal);
								}
							}
						}
						catch (Exception ex)
						{
							// A non-business exception on the first attempt skips the retry. It is
							// rolled back if the transaction is still active, then recorded in the
							// script state and shown.
							if (provider.IsTransactionActive)
							{
								provider.Rollback();
							}
							ScriptState.ErrorCollection.Add(ex);
							ShowErrors(ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Обработка доступности команды "Ок"
		/// </summary>
		/// <param name="param"></param>
		protected override bool OnCanOkCommand(object param)
		{
			// Ok stays unavailable while GetTemporaryErrors holds any entry, on top of the base
			// conditions.
			return base.OnCanOkCommand(param)
						&& (GetTemporaryErrors.Count() == 0);
		}

		/// <summary>
		/// Обработка команды "Отмена"
		/// </summary>
		protected override void OnCloseCommand()
		{		 
			// Replacing all errors with USER_CANCEL marks the script state as cancelled by the
			// user before the base close logic runs.
			ScriptState.ErrorCollection.Clear();
			ScriptState.ErrorCollection.Add(RError.USER_CANCEL);

			base.OnCloseCommand();
		}
		#endregion

		#region OES Properties	

        public DateTime? PreviousInspectionEndDate
        {
            get
            {
                // The value is held in a view-model field and is not written into the message, so
                // SaveOES does not store it.
                return m_PreviousInspectionEndDate;
            }
            set
            {
                m_PreviousInspectionEndDate = value;
                RaisePropertyChanged(() => PreviousInspectionEndDate);
            }
        }
        private DateTime? m_PreviousInspectionEndDate;

		/// <summary>
		/// возвращает или задает дату окончания период инспектирования
		/// </summary>
		public DateTime EndDate
		{
			get
			{
				// EndDate works on the message's info directly, so reading it triggers the lazy
				// load of Oes.
				return Oes.FreezeInspectionResultsInfo.EndDate;
			}
			set
			{
				Oes.FreezeInspectionResultsInfo.EndDate = value;
				CheckProperty();
				RaisePropertyChanged(() => EndDate);
            }
        }

        public int KOL12
        {
            get
            {
                return Oes.FreezeInspectionResultsInfo.KOL12;
            }
            set
            {
                // KOL12 feeds KOL10, so the setter also raises KOL10's notification to refresh the
                // derived total.
                Oes.FreezeInspectionResultsInfo.KOL12 = value;
                CheckProperty();
                RaisePropertyChanged(() => KOL12);
                RaisePropertyChanged(() => KOL10);
            }
        }

        public int KOL11
        {
            get
            {
                return Oes.FreezeInspectionResultsInfo.KOL11;
            }
            set
            {
                Oes.FreezeInspectionResultsInfo.KOL11 = value;
                CheckProperty();
                RaisePropertyChanged(() => KOL11);
                RaisePropertyChanged(() => KOL10);
            }
        }

        public int KOL10
        {
            get
            {
                // KOL10 has no setter and is the sum of KOL11 and KOL12; for example, 3 and 4 give
                // 7. Only the KOL11 and KOL12 setters announce its change.
                return Oes.FreezeInspectionResultsInfo.KOL11 + Oes.FreezeInspectionResultsInfo.KOL12;
            }
        }

        public int KOL20
        {
            get
            {
                return Oes.FreezeInspectionResultsInfo.KOL20;
            }
            set
            {
                Oes.FreezeInspectionResultsInfo.KOL20 = value;
                CheckProperty();
                RaisePropertyChanged(() => KOL20);
            }
        }

        public int KOL32
        {
            get
            {
                return Oes.FreezeInspectionResultsInfo.KOL32;
            }
            set
            {
                Oes.FreezeInspectionResultsInfo.KOL32 = value;
                CheckProperty();
                RaisePropertyChanged(() => KOL32);
                RaisePropertyChanged(() => KOL30);
            }
        }

        public int KOL31
        {
            get
            {
                return Oes.FreezeInspectionResultsInfo.KOL31;
            }
            set
            {
                Oes.FreezeInspectionResultsInfo.KOL31 = value;
                CheckProperty();
                RaisePropertyChanged(() => KOL31);
                RaisePropertyChanged(() => KOL30);
            }
        }

        public int KOL30
        {
            get
            {
                // KOL30 is derived the same way from KOL31 and KOL32; for example, 2 and 5 give 7.
                // It is refreshed by their setters.
                return Oes.FreezeInspectionResultsInfo.KOL31 + Oes.FreezeInspectionResultsInfo.KOL32;
            }
        }

        public int KOL50
        {
            get
            {
                return Oes.FreezeInspectionResultsInfo.KOL50;
            }
            set
            {
                Oes.FreezeInspectionResultsInfo.KOL50 = value;
                CheckProperty();
                RaisePropertyChanged(() => KOL50);
            }
        }

        public string AdditionalInformation
        {
            get
            {
                return Oes.FreezeInspectionResultsInfo.AdditionalInformation;
            }
            set
            {
                // Unlike the count setters, this one does not call CheckProperty.
                Oes.FreezeInspectionResultsInfo.AdditionalInformation = value;
                RaisePropertyChanged(() => AdditionalInformation);
            }
        }

		/// <summary>
		/// Возвращает или задает команду "Заполнить параметры ОЭС согласно документам и информации, содержащейся в учетной системе"
		/// </summary>
		public System.Windows.Input.ICommand FillOesParamsCommand
		{
			get
			{
				if (m_FillOesParamsCommand == null)
				{
					// The command is created once and its CanExecute follows IsEnabled, so it is
					// offered only while the object can be edited.
					m_FillOesParamsCommand = new RDelegateCommand(() => { FillOesParamsCommandExecute(); },
																  () => { return FillOesParamsCommandCanExecute(); });
				}
				return m_FillOesParamsCommand;
			}
		}
		private System.Windows.Input.ICommand m_FillOesParamsCommand = null;
		/// <summary>
		/// Запускает команду "Заполнить параметры ОЭС согласно документам и информации, содержащейся в учетной системе"
		/// </summary>
		private void FillOesParamsCommandExecute()
		{
			// The getter is built from the current EndDate, so the filled values follow the period
			// end already entered.
			FreeseInspectionParamsGetter paramsGetter = new FreeseInspectionParamsGetter(EndDate);
        
            paramsGetter.Execute();

			// Assigning through the properties rather than the info fields runs CheckProperty and
			// raises notifications for each value. KOL20 becomes the sum of the two fetched
			// counts, for example 5 and 2 give 7, overwriting what the user entered.
			PreviousInspectionEndDate = paramsGetter.PreviousInspectionDate;
            KOL11 = paramsGetter.KOL11;
            KOL12 = paramsGetter.KOL12;
            KOL20 = paramsGetter.KOL11 + paramsGetter.KOL12;
		}

		/// <summary>
		/// Определяет возможность запуска команды команды "Заполнить параметры ОЭС согласно документам и информации, содержащейся в учетной системе"
		/// </summary>
		private bool FillOesParamsCommandCanExecute()
		{
			return this.IsEnabled;
		}

		public string ResponsibleEmployeePhone
		{
			get
			{
				// The phone is kept on the message itself, not in FreezeInspectionResultsInfo like
				// the counts.
				return Oes.ResponsibleEmployeePhone;
			}
			set
			{
				Oes.ResponsibleEmployeePhone = value;
				RaisePropertyChanged(() => ResponsibleEmployeePhone);
			}
		}
		#endregion
	}
}
