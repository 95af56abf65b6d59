/*
 * Shows the details of one card, either started as a phase that finds the card itself or built
 * around a card passed in. In phase mode the card comes from the activity's CardID or, when that
 * is null, from the single operation document of the script state; failures are shown, copied to
 * the script state and end the activity. Display properties derive the visible card numbers, the
 * embossing company name and, for a supplementary card, the main card, which ShowMainCard opens in
 * a new visual activity.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Card;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Представление подробной информации по карте
    /// </summary>
    public class CardDetailViewModel : RBaseEditablePhaseViewModel
    {
        protected CardDetailActivity activity;

        /// <summary>
        /// Decides whether DoOnOnInitialize loads the card; the constructor taking a card sets it
        /// false so the given card is kept.
        /// </summary>
        private bool IsPhaseActivity;

        public CardDetailViewModel(IActivity activity) : base(activity) 
        {
            IsPhaseActivity = true;
            this.activity = activity as CardDetailActivity;
        }

        public CardDetailViewModel(IActivity activity, RCardBase card)
            : base(activity)
        {
            IsPhaseActivity = false;
            this.activity = activity as CardDetailActivity;

            this.Card = card;
        }


        private RCardBase card;
        public RCardBase Card
        {
            get
            {
                return card;
            }
            set
            {
                card = value;
                // Setting Card refreshes every derived display property that reads it.
                this.RaisePropertyChanged(() => this.Card);
                this.RaisePropertyChanged(() => this.VisibleCardNumber);
                this.RaisePropertyChanged(() => this.CompanyEmbossingName);
                this.RaisePropertyChanged(() => this.MainCard);
                this.RaisePropertyChanged(() => this.VisibleMainCardNumber);
            }
        }

        public string VisibleCardNumber
        {
            get
            {
                // Card must be set before this is read.
                return this.CardManager.VisibleCardNumber(Card.PAN);
            }
        }

        RCardManger cardManager;
        private RCardManger CardManager
        {
            get
            {
                if (cardManager == null)
                {
                    cardManager = new RCardManger();
                }
                return cardManager;
            }
        }

        public string CompanyEmbossingName
        {
            get
            {
                // The card's own embossing name is used first; the agreement's legal unit name is
                // the fallback when that is empty and an agreement exists.
                string value = Card.CompanyEmbossName;
                if (string.IsNullOrEmpty(value) && Card.Agree != null)
                {
                    value = Card.Agree.LegalUnit.CompanyEmbossName;
                }
                return value;
            }
        }

        public RCardBase MainCard
        {
            get
            {
                // Only a supplementary card has a main card, taken from its agreement.
                if (!Card.IsSupplement)
                {
                    return null;
                }
                else
                {
                    return ((RBaseAgree)(object)Card.Agree).MainCard as RCardBase;
                }
            }
        }

        public string VisibleMainCardNumber
        {
            get
            {
                // A card that is not supplementary gives empty text.
                if (MainCard == null)
                {
                    return string.Empty;
                }
                return this.CardManager.VisibleCardNumber(MainCard.PAN);
            }
        }

        CardDetailVisualActivity cardVisualActivity;
        private CardDetailVisualActivity CardVisualActivity
        {
            // Created on first use.
            get { return cardVisualActivity ?? (cardVisualActivity = new CardDetailVisualActivity()); }
            set { cardVisualActivity = value; }
        }

        protected virtual void DoOnOnInitialize()
        {
            if (IsPhaseActivity)
            {
                try
                {
                    // Without a CardID the script state must hold exactly one operation document:
                    // none gives VBS04 and more than one OPERDOC004, both with the OPID.
                    if (activity.CardID.IsNull)
                    {
                        if (ScriptState.OperationDocuments.Count == 0)
                            throw new RGeneralException("VBS04", ScriptState.OPID.ToString());

                        if (ScriptState.OperationDocuments.Count > 1)
                            throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                        Card = RBusinessObjectFactory.Current.GetObject(((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID, ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as RCardBase;
                        Card.Load();
                    }
                    else
                    {
                        // A given CardID is loaded as the RCardBase type.
                        Card = RBusinessObjectFactory.Current.GetObject((decimal)activity.CardID.Value, typeof(RCardBase)) as RCardBase;
                    }
                    Card.Load();
                }
                catch (RGeneralException ex)
                {
                    this.ShowErrors(ex.ErrorCollection);
                    this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                    this.Activity.Terminate();
                }
            }

            // The title is set only when a card is present, and it reads VisibleCardNumber.
            if (Card != null)
                Title = "Подробная информация по карте " + this.VisibleCardNumber;
        }


        protected override void OnInitialize()
        {
            // The card is loaded before the base initialization runs.
            DoOnOnInitialize();

            base.OnInitialize();
        }

        /// <summary>
        /// Перейти на карточку основной карты
        /// </summary>
        protected void ShowMainCard()
        {
            // Clearing the field makes the property create a fresh activity on every call.
            cardVisualActivity = null;
            CardVisualActivity.Card = MainCard;
            CardVisualActivity.Start();
        }


        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            base.OnChildModalActivityTerminate(activity);

        }

        #region --------------Commands--------------
        public ICommand ShowMainCardCommand
        {
            get
            {
                // A new command object is returned on every read.
                return new RDelegateCommand(ShowMainCard);
            }
        }
        #endregion
    }
}
