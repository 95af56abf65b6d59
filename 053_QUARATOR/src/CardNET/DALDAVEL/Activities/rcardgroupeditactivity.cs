/*
 * Edits a card group, taking the group's id from the first operation document of the script state.
 * The group and its edit view model are created lazily and cached. The view built by OnGetView and
 * the view model built by OnGetViewModel therefore share one group object and one edit view model
 * instance. A primary object id of zero, or no documents at all, gives a new group that is not
 * loaded.
 */
using System;
using QUARATOR.Activity.Core;
using System.Windows;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardNET.DALDAVEL.Application.Converters;
using QUARATOR.CardNET.DALDAVEL.Application.Presentation.CardControl;
using QUARATOR.CardNET.DALDAVEL.Application.Presentation.GroupsPresentation;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel.GroupViewModel;
using QUARATOR.CardNET.DALDAVEL.Context;

namespace QUARATOR.CardNET.DALDAVEL.Activities
{
    /// <summary>
    /// Активити для создания информации о группе карт
    /// </summary>
    public class RCardGroupEditActivity : RBasePhaseActivity
    {
        #region property and field
        private ICardGroup _cardGroup;
        private RCardGroupEditViewModel groupEditViewModel;

        protected ICardGroup CardGroup
        {
            get
            {
                // The first read resolves the group through getCardGroup; every later read returns
                // the cached object.
                if (_cardGroup == null)
                {
                    _cardGroup = getCardGroup();
                }
                return _cardGroup;
            }
        }

        protected RCardGroupEditViewModel GroupEditViewModel
        {
            get
            {
                if (groupEditViewModel == null)
                {
                     // Built from CardGroup, so the first access here also creates and loads the
                     // group if that has not happened yet.
                     groupEditViewModel = new RCardGroupEditViewModel(CardGroup, ScriptState);
                }
                return groupEditViewModel;
            }
        }
        #endregion //property and field

        public RCardGroupEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            try
            {
                return new CardGroupBaseView(GroupEditViewModel);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }


        protected override IViewModel OnGetViewModel()
        {
            try
            {
                return  new AppGroupViewModel(this, CardGroup, GroupEditViewModel);
            }
            catch (RGeneralException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }



        /// <summary>
        /// Both branches create the group from the factory with the same id; only a nonzero id also
        /// calls Load. For example, id 0 returns a fresh, unloaded group.
        /// </summary>
        private ICardGroup getCardGroup()
        {
            ICardGroup cardGroup = null;
            decimal cardID =  getCardID(this);

            if (cardID != 0)
            {
                cardGroup = REnvironment.Current.BusinessObjectFactory.CreateObject<ICardGroup>(cardID);
                cardGroup.Load();
            }
            else
            {
                cardGroup = REnvironment.Current.BusinessObjectFactory.CreateObject<ICardGroup>(cardID);
            }
            return cardGroup;
        }
       
        /// <summary>
        /// Returns 0 if the activity is not an RBasePhaseActivity or if the script has no operation
        /// documents; otherwise returns the first document's PrimaryObjectID.
        /// </summary>
        private decimal getCardID(IActivity activity)
        {
            decimal cardID = 0;
            RBasePhaseActivity baseActivity = activity as RBasePhaseActivity;
            if (baseActivity != null)
            {
                ReadOnlyCollection<IOperationDocument> cp = baseActivity.ScriptState.OperationDocuments;
                if (cp.Count > 0)
                {
                    // The hard cast throws InvalidCastException if the first document does not
                    // implement IDraftOperationDocument.
                    cardID = ((IDraftOperationDocument)cp[0]).PrimaryObjectID;
                }
            }
            return cardID;
        }
    }
}
