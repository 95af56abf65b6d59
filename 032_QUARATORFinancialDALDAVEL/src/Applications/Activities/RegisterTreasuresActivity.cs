/*
 * Passes script parameters to the view model when the phase starts: a member object ID and type,
 * and comma-separated lists of selected record IDs and states. Each wrapper is created empty on
 * first access, so the checks in OnStarting never dereference null. OnStarting casts ViewModel to
 * RegisterTreasuresViewModel and sets only the values that are present, and it does not call the
 * base start.
 */
using System;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    internal class RegisterTreasuresActivity : RBasePhaseActivity
    {
        public RegisterTreasuresActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Идентификатор объекта над которым будут выполняться действия
        /// </summary>
        [ActivityParameter(AlternativeName = "MBID")]
        public NumberWrapper ObjectID
        {
            // Created empty when unbound, so a missing parameter reads as a null Value rather than
            // a null wrapper.
            get { return objMBID ?? (objMBID = new NumberWrapper()); }
            set { objMBID = value; }
        }
        private NumberWrapper objMBID;

        /// <summary>
        /// Тип объекта над которым будут выполняться действия
        /// </summary>
        [ActivityParameter(AlternativeName = "MBST")]
        public NumberWrapper ObjectTypeID
        {
            get { return objMBST ?? (objMBST = new NumberWrapper()); }
            set { objMBST = value; }
        }
        private NumberWrapper objMBST;

        /// <summary>
        /// Идентификатор выбранных записей
        /// </summary>
        [ActivityParameter(AlternativeName = "TRIDList")]
        public StringWrapper TRIDList
        {
            get { return objTRIDList ?? (objTRIDList = new StringWrapper()); }
            set { objTRIDList = value; }
        }
        private StringWrapper objTRIDList;

        /// <summary>
        /// Состояния выбранных записей
        /// </summary>
        [ActivityParameter(AlternativeName = "TRSTList")]
        public StringWrapper TRSTList
        {
            get { return objTRSTList ?? (objTRSTList = new StringWrapper()); }
            set { objTRSTList = value; }
        }
        private StringWrapper objTRSTList;

        /// <summary>
        /// Операция "Зачислить"
        /// </summary>
        public bool IsDebit { get; set; }


        protected override IView OnGetView()
        {
            return new RegisterTreasuresView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RegisterTreasuresViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // The member ID is set only when both ID and type are present, rounded to a whole
            // number: 15.6 becomes 16, and Math.Round on decimal rounds a tie such as 2.5 to the
            // even 2.
            if (ObjectID.Value != null && ObjectTypeID.Value != null)
            {
                (ViewModel as RegisterTreasuresViewModel).MemberId = Math.Round(ObjectID.Value.Value, 0);
            }

            // The type code is set whenever it is present, even if the ID is missing.
            if (ObjectTypeID.Value != null)
            {
                (ViewModel as RegisterTreasuresViewModel).MemberStatusCode = Math.Round(ObjectTypeID.Value.Value, 0);
            }

            // Splits on commas with no trimming, so "1, 2" becomes "1" and " 2"; a null or empty
            // list leaves the view model's list untouched.
            if (!string.IsNullOrEmpty(TRIDList.Value))
            {
                (ViewModel as RegisterTreasuresViewModel).TRIDList = TRIDList.Value.Split(',').ToList();
            }

            if (!string.IsNullOrEmpty(TRSTList.Value))
            {
                (ViewModel as RegisterTreasuresViewModel).TRSTList = TRSTList.Value.Split(',').ToList();
            }
        }
    }
}
