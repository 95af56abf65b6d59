/*
 * Takes a Mifare card UID, copies it into the activity's CardID value and enables OK once a UID is
 * present. There is no lookup here; the UID is stored and handed on to the activity.
 */
using System.Windows;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.Priority;
using QUARATOR.ViewModel.Core;
using QUARATOR.Card.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.NumberOperations;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Card.DALDAVEL.Application.Activities;
using QUARATOR.Core;
using QUARATOR.Core.Rule;
using QUARATOR.Core.Logging;
using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    class RReadingCardMifareViewModel : RBaseEditablePhaseViewModel
    {
        #region Переменные
        private string NameParamStage;
        private decimal? StageID;
        IActivity activity;
        #endregion

        #region Конструкторы

        /// <summary>
        /// The activity is kept so the UID setter can pass values to it.
        /// </summary>
        public RReadingCardMifareViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            this.activity = activity;
        }

        #endregion

        #region Свойства доступа к данным


        private string sUID;
        /// <summary>
        /// Уникальный идентификатор карты
        /// </summary>
        public string UID
        {
            get { return sUID; }
            set
            {
                sUID = value;
                RaisePropertyChanged(() => UID);
                // Also writes the value into CardID.Value; this requires the activity to be an
                // RReadingCardMifareActivity, otherwise the as-cast gives null and this line
                // throws.
                RaisePropertyChanged(() => IsOkEnabled);
                (activity as RReadingCardMifareActivity).CardID.Value =
                    sUID;
            }
        }

        /// <summary>
        /// Активность функции 'OK'
        /// </summary>
        private bool bIsOkEnabled;
        public bool IsOkEnabled
        {
            get
            {
                // Only null disables OK; an empty string still enables it.
                if (sUID == null)
                {
                    bIsOkEnabled = false;
                    return false;
                }
                bIsOkEnabled = true;
                return true;
            }
            private set
            {
                bIsOkEnabled = value;
                RaisePropertyChanged(() => IsOkEnabled);
            }
        }

        #endregion
    }
}
