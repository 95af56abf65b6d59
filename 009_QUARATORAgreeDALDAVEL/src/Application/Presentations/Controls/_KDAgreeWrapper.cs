/*
 * Presents one credit agreement for editing and checks what is typed. StartDate, EndDate and
 * CreditSum read and write the agreement's overdraft dates and sum directly. Each setter re-checks
 * its value against the agreement's activation window or the product's min and max sums. It then
 * sets the matching Th indicator (0 ok, 1 out of range) and one of two correctness flags. Every
 * change to those flags recomputes _hWnd.ErrorsExist. PercentRate is fetched again on every read,
 * and the destination list is loaded once and cached.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Collection;
using QUARATOR.Data.Registers;
using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Accounts;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Financial;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Validator;
using QUARATOR.BankProduct.Product;
using QUARATOR.TypeManager;
using QUARATOR.Agree;



namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{  
    public class _KDAgreeWrapper : RBaseObject
    {
        private _KDattributes _hWnd;
        private int _startDateTh;
        private int _endDateTh;
        private int _creditSumTh;
        private List<CutObject> _destinationCreditList;
        /// <summary>
        /// Agree and _hWnd must be assigned before anything else runs, because the flag setters
        /// write _hWnd.ErrorsExist and every other member reads Agree.
        /// </summary>
        public _KDAgreeWrapper(RCreditAgreeBase agree, _KDattributes hWnd)
        {
            New = true;
            Agree = agree;
            _hWnd = hWnd;
            // Both flags start true so ErrorsExist begins false; the setters below can only turn
            // them false through validation.
            _creditRangesIsCorrect = true;
            _creditSummIsCorrect = true;

            // Only mode 1 seeds defaults. Assigning through the properties runs their validation
            // and change notifications, rather than just copying values.
            if(hWnd.ModeOfWork == 1)
            {
                // StartDate is validated against the EndDate value that is still in place before
                // the next line assigns it.
                StartDate = Agree.AgreeActivateDate;
                EndDate = Agree.AgreeDeActivateDate;
                // The sum starts at 0 and becomes the product minimum when one exists. With a
                // minimum of 10000 the sum ends at 10000, which passes the min check.
                CreditSum = 0;
                if(CreditProduct.CreditMinSum.HasValue)
                {
                    CreditSum = CreditProduct.CreditMinSum;
                }

                // The first cached destination is the default, and it is taken only when the list
                // is non-empty, so index 0 cannot be out of range.
                if(DestinationCreditListIsEnabled)
                {
                    Agree.DestinationCredit = DestinationCreditList[0].ID;
                }
            }
        }
        private IScriptState ScriptState
        {
            get
            {
                return ((RBasePhaseActivity)_hWnd.ParentActivity).ScriptState;
            }
        }
        public RCreditAgreeBase Agree
        {
            get; 
            private set;
        }
        public RCreditProductPart CreditProduct
        {
            get
            {
                return Agree.BankProduct.CreditProductPart;
            }
        }
        public DateTime? StartDate
        {
            get
            {
                return Agree.OverdraftDateEffective;
            }
            set
            {
                StartDateTh = 0;
                _creditRangesIsCorrect = true;
                Agree.OverdraftDateEffective = value;
                RaisePropertyChanged(() => StartDate);
                // Because && binds tighter than ||, this is three alternatives: before activation,
                // after deactivation, or after EndDate. Lifted comparisons with a null side are
                // false, so a missing date never flags an error.
                if(value != null 
                    && Agree.AgreeActivateDate != null
                    && value < Agree.AgreeActivateDate
                    || Agree.AgreeDeActivateDate != null
                    && value > Agree.AgreeDeActivateDate
                    || StartDate > EndDate)
                {
                    StartDateTh = 1;
                    _creditRangesIsCorrect = false;
                }
                // EndDate is only re-notified so bound views refresh it; its own EndDateTh is not
                // recomputed here.
                RaisePropertyChanged(() => EndDate);
            }
        }
        public int StartDateTh
        {
            get
            {
                return _startDateTh;
            }
            set
            {
                _startDateTh = value;
                RaisePropertyChanged(() => StartDateTh);
            }
        }
        public DateTime? EndDate
        {
            get
            {
                return Agree.OverdraftDateExpiration;
            }
            set
            {
                EndDateTh = 0;
                // This keeps an existing start-date error instead of clearing the shared range
                // flag outright.
                _creditRangesIsCorrect = StartDateTh == 0;
                Agree.OverdraftDateExpiration = value;
                RaisePropertyChanged(() => EndDate);
                // This mirrors the StartDate check, except the third alternative compares against
                // StartDate. Example: an end one day before the start sets EndDateTh to 1.
                if(value != null
                    && Agree.AgreeActivateDate != null
                    && value < Agree.AgreeActivateDate
                    || Agree.AgreeDeActivateDate != null
                    && value > Agree.AgreeDeActivateDate
                    || StartDate != null
                    && value < StartDate)
                {
                    EndDateTh = 1;
                    _creditRangesIsCorrect = false;
                }
                RaisePropertyChanged(() => StartDate);
            }
        }
        public int EndDateTh
        {
            get
            {
                return _endDateTh;
            }
            set
            {
                _endDateTh = value;
                RaisePropertyChanged(() => EndDateTh);
            }
        }
        public decimal? CreditSum
        {
            get
            {
                return Agree.Summ.Amount;
            }
            set
            {
                CreditSumTh = 0;
                _creditSummIsCorrect = true;
                Agree.Summ.Amount = value;
                // This flags a sum below the product minimum or above the maximum; a null bound
                // skips its side. With min 10000 and max 500000, entering 5000 gives CreditSumTh 1
                // and the sum flag false.
                if(value != null 
                    && CreditProduct.CreditMinSum != null
                    && Agree.Summ.Amount < CreditProduct.CreditMinSum
                    && Agree.Summ.Amount != null
                    && CreditProduct.CreditMinSum != null
                    || CreditProduct.CreditMaxSum != null
                    && Agree.Summ.Amount > CreditProduct.CreditMaxSum
                    && Agree.Summ.Amount != null
                    && CreditProduct.CreditMaxSum != null)
                {
                    CreditSumTh = 1;
                    _creditSummIsCorrect = false;
                }
                // The rate depends on the sum, so views are told to re-read PercentRate, which
                // runs the adapter again.
                RaisePropertyChanged(() => PercentRate);
            }
        }
        public int CreditSumTh
        {
            get
            {
                return _creditSumTh;
            }
            set
            {
                _creditSumTh = value;
                RaisePropertyChanged(() => CreditSumTh);
            }
        }
        public string PercentRate
        {
            get
            {
                string percentRate = "";
                // The type id passed to the adapter is 1, except for owners whose TypeID is 99,
                // which use 21.
                decimal percentRatelTypeID = 1;
                if(Agree.Owner.TypeID == 99L){
                percentRatelTypeID = 21;
                }

                // The activation date is passed twice, and a null sum is sent as 0.
                RGetPercentRateAdapter rspr = new RGetPercentRateAdapter( Agree.BankProduct.ID
                                                                        , percentRatelTypeID
                                                                        , Agree.AgreeCurrency.ID
                                                                        , Agree.AgreeActivateDate
                                                                        , Agree.AgreeDeActivateDate
                                                                        , Agree.AgreeActivateDate
                                                                        , CreditSum ?? 0
                                                                        , null
                                                                        , 0.0M
                                                                        , 1.0M
                                                                        , null);
                // A provider is taken from the pool for each read and disposed by using, so every
                // read of PercentRate costs one adapter execution.
                using(IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    rspr.Execute(provider);
                    // An empty or null adapter result leaves the empty string, so callers never
                    // get null.
                    if(!string.IsNullOrEmpty(rspr.PersentRate))
                    {
                        percentRate = rspr.PersentRate;
                    }
                }
                
                return percentRate;
            }
        }
        public List<CutObject> DestinationCreditList
        {
            get
            {
                // This is built once from the user collection and later reads return the same
                // instance; each item's ID is cast to decimal.
                if(_destinationCreditList == null)
                {
                    _destinationCreditList = new List<CutObject>();

                    foreach(IStandardCollectionItem item in RUserCollectionPull.GetUserCollection(RUserCollectionTypes.DestinationCredit))
                    {
                        _destinationCreditList.Add(new CutObject()
                                                {
                                                    ID = (decimal)item.ID,
                                                    Name = item.Name 
                                                });
                    }
                }
                
                return _destinationCreditList;
            }
        }
        public bool DestinationCreditListIsEnabled
        {
            get
            {
                return DestinationCreditList != null && DestinationCreditList.Count > 0;
            }
        }
        /// <summary>
        /// True when both the date range and the sum are correct, despite the name; its negation is
        /// what ErrorsExist receives.
        /// </summary>
        public bool _ErrorFlag
        {
            get
            {
                return _creditRangesIsCorrect && _creditSummIsCorrect;
            }
        }

        /// <summary>
        /// The backing fields start true, so the property setters are the only place ErrorsExist
        /// gets updated.
        /// </summary>
        private bool b_creditRangeIsCorrect = true;
        protected bool _creditRangesIsCorrect
        {
            get
            {
                return b_creditRangeIsCorrect;
            }
            set
            {
                b_creditRangeIsCorrect = value;
                // Each flag change recomputes ErrorsExist from both flags, so one flag cannot
                // clear an error the other still reports.
                _hWnd.ErrorsExist = !_ErrorFlag;
            }
        }

        private bool b_creditSumIsCorrect = true;
        protected bool _creditSummIsCorrect
        {
            get
            {
                return b_creditSumIsCorrect;
            }
            set
            {
                b_creditSumIsCorrect = value;
                _hWnd.ErrorsExist = !_ErrorFlag;
            }
        }
    }
}
