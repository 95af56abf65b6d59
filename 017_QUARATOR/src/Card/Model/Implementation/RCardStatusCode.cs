/*
 * A card status code record mapped to stored columns and loaded by the procedure named in the
 * class attribute, with ExceptionIndicator as the input key. Getters call CheckLoad first. The two
 * string getters turn null into an empty string and store it, so Equals, GetHashCode and the
 * collection lookups never see null. The raw flag is a private nullable decimal column, exposed
 * only as the CardStatusFlags enum through StatusFlag, which reads a missing value as
 * IssuerStatus. Identity rests on the indicator alone.
 */
using System;
using System.Data;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using System.Linq.Expressions;

namespace QUARATOR.Card.Model.Implementation
{
    [RLoadProcedureAttribute("RCARD_NET.CardStatusCode_Get", AutoAddErrorParam = false)]
    [RSavedProcedureAttribute("DUMMY", CallLoad = false)]
    [RDeleteProcedureAttribute("DUMMY")]
    public class RCardStatusCode : RBaseObject, ICardStatusCode 
    {
        #region  Constructor      
        public RCardStatusCode() {
        }
        public RCardStatusCode(bool isNew) : base(isNew) {
        }
        /// <summary>
        /// Assigns through the property, so a notification fires; unlike RCardProgramm's string
        /// constructor, this one does not set New.
        /// </summary>
        public RCardStatusCode(string Id)
        {
            ExceptionIndicator = Id;
        }
        #endregion

        private string exceptionIndicator;
        /// <summary>
        /// The first mapping binds the indicator as an input parameter of the load; the second ties
        /// it to its column.
        /// </summary>
        [RSavedProperty("p_sEXIN", "", LoadDirection = ParameterDirection.Input)]
        [RSavedProperty("B77EXIN")]
        public string ExceptionIndicator
        {
            get
            {
                CheckLoad();
                // Null becomes an empty string and is stored, so later reads skip this check and
                // callers can invoke methods on the result.
                if (exceptionIndicator == null)
                {
                    exceptionIndicator = string.Empty;
                }
                return exceptionIndicator;
            }
            set
            {
                exceptionIndicator = value;
                NotifyPropertyChanged(() => ExceptionIndicator);
            }
        }

        private string description;
        [RSavedProperty("B77DEXI")]
        public string Description
        {
            get
            {
                CheckLoad();
                if (description == null)
                {
                    description = string.Empty;
                }
                return description;
            }
            set
            {
                description = value;
                NotifyPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Kept private, so outside code reads and writes the flag only through StatusFlag.
        /// </summary>
        private decimal? exceptionFlag;
        [RSavedProperty("B77EXFL")]
        private decimal? ExceptionFlag
        {
            get
            {
                CheckLoad();
                return exceptionFlag;
            }
            set
            {
                exceptionFlag = value;
                NotifyPropertyChanged(() => ExceptionFlag);
            }
        }

        public CardStatusFlags StatusFlag
        {
            get
            {
                // When no flag has been loaded or set, the code counts as IssuerStatus and so
                // appears in both issuer lists of RCardStatusCodeCollectionPull.
                if (ExceptionFlag == null)
                {
                    return CardStatusFlags.IssuerStatus;
                }
                // An explicit decimal-to-enum conversion: a value with no named member still
                // converts, and then matches neither issuer filter.
                return (CardStatusFlags)ExceptionFlag.Value;
            }
            set
            {
                // Stores the enum's numeric value, raising notifications for both ExceptionFlag
                // and StatusFlag.
                ExceptionFlag = (decimal)value;
                NotifyPropertyChanged(() => StatusFlag);
            }
        }

        private decimal exceptionOld;
        [RSavedProperty("B77EOLD")]
        public decimal ExceptionOld
        {
            get
            {
                CheckLoad();
                return exceptionOld;
            }
            set
            {
                exceptionOld = value;
                NotifyPropertyChanged(() => ExceptionOld);
            }
        }

        public override bool Equals(object obj)
        {
            RCardStatusCode model = obj as RCardStatusCode;
            if (model == null)
            {
                return false;
            }
            // Ordinal comparison of indicators, so two codes with indicator "A" are equal even
            // when their descriptions differ; null or an object of another type is never equal.
            return this.ExceptionIndicator.Equals(model.ExceptionIndicator);
        }

        public override int GetHashCode()
        {
            // Hashes the indicator only, matching Equals; an item's indicator must not change
            // while it sits in a hash-based set.
            return ExceptionIndicator.GetHashCode();
        }
    }
}
