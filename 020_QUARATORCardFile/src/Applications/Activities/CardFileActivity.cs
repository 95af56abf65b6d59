/*
 * Holds the account, the operational date and a flag for the card file phase, and chooses one of
 * two views from the flag. The getters create empty wrappers on first read, so the view model can
 * read all three wrappers without checking for null. The view model is the same CardFileViewModel
 * whatever the flag holds.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Framework.Presentation.MetaData;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Workflow.Core;
using QUARATOR.CardFile.Applications.ViewModels;
using QUARATOR.Core.ExternalCallArguments;
using QUARATOR.CardFile.Presentation;

namespace QUARATOR.CardFile.Applications.Activities
{
    public class CardFileActivity : RBasePhaseActivity
    {
        public CardFileActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Реквизиты
        private NumberWrapper objAccountID;

        private StringWrapper objFlag;

        private DateWrapper objOperDate;

        /// <summary>
        /// Флаг (1-Просмотр, 2-Расходный кассовый ордер)
        /// </summary>
        public StringWrapper Flag
        {
            // On first read this creates an empty StringWrapper, so OnGetView can read Flag.Value
            // without a null check.
            get
            {
                if (objFlag == null)
                {
                    objFlag = new StringWrapper();
                }
                return objFlag;
            }
            set { objFlag = value; }
        }

        /// <summary>
        /// Счет
        /// </summary>
        public NumberWrapper AccountID
        {
            // Starts from 0 when no wrapper has been assigned, so a missing account reads as 0
            // rather than as null.
            get
            {
                if (objAccountID == null)
                {
                    objAccountID = new NumberWrapper(0);
                }
                return objAccountID;
            }
            set { objAccountID = value; }
        }

        /// <summary>
        /// Дата операционного дня по счету
        /// </summary>
        public DateWrapper OperDate
        {
            get
            {
                if (objOperDate == null)
                {
                    objOperDate = new DateWrapper();
                }
                return objOperDate;
            }
            set { objOperDate = value; }
        }

        #endregion

        #region - Перегрузки -

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // Only the exact string "2" selects CardFileView. Any other value, including "1", an
            // empty value or null, falls through to CardFileAcceptView.
            if (Flag.Value == "2") 
            {
                return new QUARATOR.CardFile.Presentation.CardFileView();
            }
            return new QUARATOR.CardFile.Presentation.CardFileAcceptView();
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // Built the same way for both views, so any difference between the two modes must come
            // from the view or from the view model reading Flag.
            return new QUARATOR.CardFile.Applications.ViewModels.CardFileViewModel(this);
        }

        #endregion
    }
}
