/*
 * Carries the inputs CardNumberView works from. The card range drives number splitting, Luhn
 * generation and the prepared-card rules. The agreement, operation document ID and script state
 * are passed to card number generation, and an optional preset number replaces generation. All
 * values come in through the constructor; every setter except the internal one for
 * PresetCardNumber is private, and each raises a property-changed notification. CardNumberView
 * reads these values when the context object itself is assigned to it.
 */
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Dictionaries.CurrencyManager;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Card;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Card.DALDAVEL.Presentation
{
    public class RCardNumberViewContext : RBaseObject
    {
        /// <summary>
        /// presetCardNumber may be null or empty; the view then generates a number or leaves it
        /// blank, depending on the range.
        /// </summary>
        public RCardNumberViewContext(ICardRange cardRange, IBaseAgree agree, decimal cardOperationDocumentID, string presetCardNumber, IScriptState scriptState)
        {
            CardRange = cardRange;
            CardOperationDocumentID = cardOperationDocumentID;
            Agree = agree;
            PresetCardNumber = presetCardNumber;
            ScriptState = scriptState;
        }

        private ICardRange cardRange;
        public ICardRange CardRange
        {
            get { return cardRange; }
            private set
            {
                cardRange = value;
                RaisePropertyChanged(() => CardRange);
            }
        }

        private IBaseAgree agree;
        public IBaseAgree Agree
        {
            get { return agree; }
            private set
            {
                agree = value;
                RaisePropertyChanged(() => Agree);
            }
        }

        private string presetCardNumber;
        public string PresetCardNumber
        {
            get { return presetCardNumber; }
            internal set
            {
                presetCardNumber = value;
                RaisePropertyChanged(() => PresetCardNumber);
            }
        }


        private decimal cardOperationDocumentID;
        public decimal CardOperationDocumentID
        {
            get { return cardOperationDocumentID; }
            private set
            {
                cardOperationDocumentID = value;
                RaisePropertyChanged(() => CardOperationDocumentID);
            }
        }


        private IScriptState scriptState;
        public IScriptState ScriptState
        {
            get { return scriptState; }
            private set
            {
                scriptState = value;
                RaisePropertyChanged(() => ScriptState);
            }
        }
    }
}
