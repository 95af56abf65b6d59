/*
 * Completes a reject for one card transaction. The constructor takes the message id from the
 * activity, or shows an error and terminates the activity. CardTransaction loads the business
 * object by that id, and CodeErrs reads and writes its ERRS field. OnOkCommand sends the id, the
 * create-new flag, the error code and ScriptState.EMID to AdapterCompleteReject inside one
 * save-provider transaction, and the routine's return code decides whether to commit and close or
 * to roll back and show the error.
 */
using System;
using QUARATOR.Business;
using QUARATOR.Business.Card;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection.Sequence;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
	public class RCreateRejectViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
	{
		private decimal _idCardTransaction;
		private ICardTransaction _cardTransaction;
		private bool _createNewMessage;

		public RCreateRejectViewModel(QUARATOR.Activity.Core.IActivity activity)
			: base(activity)
		{
			var activ = (Activities.RCreateRejectActivity)Activity;
			Title = "Настройки для создания Отказов";

			// Both the wrapper and its value must be present. Otherwise _idCardTransaction stays
			// 0, so CardTransaction never loads an object.
			if (activ.S01MessageId != null && activ.S01MessageId.Value != null)
			{
				_idCardTransaction = (decimal) activ.S01MessageId.Value;
				return;
			}

			System.Windows.MessageBox.Show(
						"Отсутствует идентификатор сообщения!",
						"Ошибка!",
						System.Windows.MessageBoxButton.OK,
						System.Windows.MessageBoxImage.Hand, 
						System.Windows.MessageBoxResult.OK);
			Activity.Terminate();
		}

		public ICardTransaction CardTransaction
		{
			get
			{
				// Loads only on first read and only for a positive id. An object assigned through
				// the setter is kept and not reloaded.
				if (_cardTransaction == null &&
						_idCardTransaction > 0)
				{
					_cardTransaction =
						RBusinessObjectFactory.Current.GetObject<ICardTransaction>(
								_idCardTransaction);
				}
				return _cardTransaction;
			}
			set
			{
				_cardTransaction = value;
				NotifyPropertyChanged(() => CardTransaction);
			}
		}

		public string CodeErrs
		{
			get { return CardTransaction.ERRS; }
			set
			{
				CardTransaction.ERRS = value;
				NotifyPropertyChanged(() => CodeErrs);
				// IsEnabledOkButton is derived from CodeErrs, so its change is raised too and the
				// OK button binding re-evaluates.
				NotifyPropertyChanged(() => IsEnabledOkButton);

			}
		}

		public bool CreateNewMessage
		{
			get
			{
				return _createNewMessage;
			}
			set
			{
				_createNewMessage = value;
				NotifyPropertyChanged(() => CreateNewMessage);
			}
		}

		public bool IsEnabledOkButton
		{
			get
			{
				return !string.IsNullOrEmpty(CodeErrs);
			}
		}

		protected override void OnOkCommand()
		{
			if (!string.IsNullOrEmpty(CodeErrs))
			{
				using(IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					sp.BeginTransaction(ScriptState);

					try
					{
						// The adapter turns CreateNewMessage into 1 or 0 for the routine.
						AdapterCompleteReject adp = new AdapterCompleteReject(CardTransaction.ID,
																																	CreateNewMessage,
																																	CodeErrs,
																																	ScriptState.EMID);
						adp.Execute(sp);

						// Codes 0, 2 and 3 throw, and the catch below rolls back and shows the
						// text. Only 1 commits and closes through base.OnOkCommand.
						switch (adp.Return)
						{
							case 0: throw new Exception("Пакет или финансовое сообщение не найдено в базе!");
							case 1: 
								sp.Commit();
								base.OnOkCommand();
								break;
							case 2: throw new Exception("Не удалось создать отказ!");
							case 3: throw new Exception("Необходимо предварительно снять операцию с процессинга!");
						}
					}
					catch (RGeneralException e)
					{
						// The transaction may already be committed when the exception comes from
						// base.OnOkCommand, so rollback runs only while it is still active.
						if (sp.IsTransactionActive)
						{
							sp.Rollback();
						}
						ShowErrors(e);
					}
					catch (Exception e)
					{
						if (sp.IsTransactionActive)
						{
							sp.Rollback();
						}
						ShowErrors(e);
					}
				}
			}
		}
	}
}
