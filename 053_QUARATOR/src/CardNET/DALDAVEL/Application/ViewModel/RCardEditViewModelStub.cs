/*
 * Loads a card for an editing activity and saves it on confirmation. The constructor takes the
 * card ID and work mode from the activity, builds the card through the business object factory and
 * marks it for edit or present. If loading fails, the error is shown and the activity is
 * terminated. OnOkCommand later saves that card in one transaction and hands control to the base
 * command only after commit.
 */
using System;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using QUARATOR.Business.ClientDescription;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.CardNET.DALDAVEL.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.Interfaces;
using QUARATOR.Business.BankOperation;
using QUARATOR.Orm;


namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    public class RCardEditViewModelStub : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Values match the numeric work mode carried by the activity; only View (1) is compared
        /// explicitly.
        /// </summary>
        public enum WorkMode : int
		{
            View = 1,
            Edit = 2
		}

        public RCardEditViewModelStub(IActivity activity)
            : base(activity)
        {
            decimal cardId = getCardID(activity);
            RBasePhaseActivity ownerActivity = activity as RBasePhaseActivity;
            WorkMode workMode = getWorkMode(activity);

            // The card is loaded only when the activity is a phase activity and an ID was found;
            // otherwise Card stays null.
            if (ownerActivity != null && cardId != 0)
            {
                try
                {
                    Card = REnvironment.Current.BusinessObjectFactory.CreateObject<ICard>(cardId);
                    if (workMode == WorkMode.Edit)
                        Card.ActType = cardActionType.Edit;
                    else
                        Card.ActType = cardActionType.Present;
                    RaisePropertyChanged(() => Card);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    activity.Terminate();
                }
            }
        }
        /// <summary>
        /// Объект карты, обрабатываемый в активности
        /// </summary>
        public ICard Card { get; set; }

        /// <summary>
        /// Prefers the activity's explicit CardID; when it or its value is missing, the primary
        /// object ID of the first operation document in the script state is used instead. Any
        /// activity that is not RCardEditActivity yields 0.
        /// </summary>
        private decimal getCardID(IActivity activity)
        {
            decimal cardId = 0;
            RCardEditActivity ownerActivity = activity as RCardEditActivity;

            if (ownerActivity != null )
            {
                if (ownerActivity.CardID != null && ownerActivity.CardID.Value != null)
                    cardId = ownerActivity.CardID.Value.Value;
                else
                {
                    var scriptState = ownerActivity.ScriptState;
                    cardId = Convert.ToDecimal(scriptState.OperationDocuments[0].PrimaryObjectID);
                }

            }  
              
            return cardId;
        }

        /// <summary>
        /// Defaults to View; any set value other than 1 selects Edit, so for example 2 or 3 both
        /// give Edit, while a missing value keeps View.
        /// </summary>
        private WorkMode getWorkMode(IActivity activity)
        {
            WorkMode workMode = WorkMode.View;
            RCardEditActivity ownerActivity = activity as RCardEditActivity;

            if (ownerActivity != null && ownerActivity.WorkMode != null)
                if (ownerActivity.WorkMode.Value != null)
                {
                    if (ownerActivity.WorkMode.Value.Value == (decimal)WorkMode.View)
                    {
                        workMode = WorkMode.View;
                    }
                    else
                    {
                        workMode = WorkMode.Edit;
                    }
                }

            return workMode;
        }
        /// <summary>
        /// Обработчик нажатия кнопки "Применить"
        /// </summary>
        protected override void OnOkCommand()
        {

            // The provider is disposed on leaving the block, whether the save succeeds or not.
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saveProvider.BeginTransaction(ScriptState);

                     //Редактирование карты держателя в договоре
                        Card.Save(saveProvider);

                    saveProvider.Commit();

                    // Runs only after a successful commit, so the base confirmation never follows
                    // a rolled-back save.
                    base.OnOkCommand();
                }
                catch (RDBSavedException ex)
                {
                    saveProvider.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                }
                catch (RGeneralException ex)
                {
                    saveProvider.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    saveProvider.Rollback();
                    REnvironment.Current.ShowExceptionMessage(ex.Message, null);
                }
            }

        }


    }
}
