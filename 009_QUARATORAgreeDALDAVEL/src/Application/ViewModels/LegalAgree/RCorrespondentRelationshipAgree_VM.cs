/*
 * View model for a correspondent-relationship agreement. It starts a bank operation for client
 * search and offers a cached currency list. It maps a single "external system" choice onto two
 * boolean flags of the agreement. Validation rejects an unset channel, and the payments section is
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Core;
using QUARATOR.Business.Money;
using QUARATOR.WPF.Misc;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    public class RCorrespondentRelationshipAgree_VM:LegalAgree_VM
    {
        /// <summary>
        /// Filled on the first read from RCurrencyCollection.CurrencyServicingCollection unless the
        /// setter already assigned a value.
        /// </summary>
        private RCurrencyCollection currencyCollection;


        public RCorrespondentRelationshipAgree_VM(IActivity activity, RLegalAgreeBase agree)
            : base(activity, agree)
        {

        }

        /// <summary>
        /// Builds a named parameter list and starts bank operation 1498, which reports back through
        /// opActiviti_Terminated. Any exception is shown to the user and the method returns.
        /// </summary>
        protected override void FindClient(object param)
        {
            try
            {
                RNamedNullableValueList pla_par = new RNamedNullableValueList();
                pla_par.Add(new RNamedNullableValue("autosearch", new StringWrapper("N")));
                pla_par.Add(new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true)));
                pla_par.Add(new RNamedNullableValue("t84jpawlist", new StringWrapper("16")));

                // The RGeneralException catch must stay before the Exception catch, because C#
                // rejects a specific catch that follows a general one covering it.
                base.OperationEngineHelper.StartBankOperation(1498, pla_par, opActiviti_Terminated);
            }
            catch (QUARATOR.Common.RGeneralException E)
            {
                ShowErrors(E);
                return;
            }
            catch (Exception E)
            {
                ShowErrors(E);
                return;
            }

        }



        /// <summary>
        /// Null when AgreeVM is not an RCorrespondentRelationshipAgree.
        /// </summary>
        public RCorrespondentRelationshipAgree _CorLegalAgree
        {
            get
            {
                return this.AgreeVM as RCorrespondentRelationshipAgree;
            }
        }

        public RCurrencyCollection CurrencyCollection
        {
            get
            {
                if (currencyCollection == null)
                {
                    currencyCollection = RCurrencyCollection.CurrencyServicingCollection;
                }
                return currencyCollection;
            }
            set
            {

                currencyCollection = value;

                RaisePropertyChanged(() => CurrencyCollection);
            }
        }

        /// <summary>
        /// Способ передачи закрытых платежных поручений и выписок
        /// </summary>
        public IDictionary<RCorrespondentRelationshipAgree.RCorLegalExtSetting, String> CorExternalSystemsCollection
        {
            get
            {
                // Rebuilt on each read from the enum's dictionary, keeping only UsedSWIFT and
                // UsedUFABS as choices.
                return EnumUtility.GetDictionary<RCorrespondentRelationshipAgree.RCorLegalExtSetting>()
                    .Where(i => i.Key == RCorrespondentRelationshipAgree.RCorLegalExtSetting.UsedSWIFT || i.Key == RCorrespondentRelationshipAgree.RCorLegalExtSetting.UsedUFABS)
                    .ToDictionary(v => v.Key, v => v.Value);
            }
        }


        /// <summary>
        /// Способ передачи закрытых платежных поручений и выписок
        /// </summary>
         [RValidateProperty]
        public RCorrespondentRelationshipAgree.RCorLegalExtSetting CorExternalSystem
        {
            get
            {
                // UFABS is checked first, so if both flags are set the value read is UsedUFABS.
                if (_CorLegalAgree.IsExternalSystemUFABS)
                    return RCorrespondentRelationshipAgree.RCorLegalExtSetting.UsedUFABS;
                if (_CorLegalAgree.IsExternalSystemSWIFT)
                    return RCorrespondentRelationshipAgree.RCorLegalExtSetting.UsedSWIFT;
                // NoBits is reported when neither flag is set, and validation treats that as an
                // error.
                return RCorrespondentRelationshipAgree.RCorLegalExtSetting.NoBits;
            }
            set
            {
                // Only the chosen flag is set to true. Any other value, such as NoBits, changes no
                // flag but still raises the notification.
                if (value == RCorrespondentRelationshipAgree.RCorLegalExtSetting.UsedUFABS)
                    _CorLegalAgree.IsExternalSystemUFABS=true;
                else if(value == RCorrespondentRelationshipAgree.RCorLegalExtSetting.UsedSWIFT)
                     _CorLegalAgree.IsExternalSystemSWIFT=true;
                NotifyPropertyChanged(() => CorExternalSystem);
            }
        }
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Errors from the base check are kept, and this check only adds to them.
            var result = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "CorExternalSystem":
                    // Both null and NoBits produce an error, so a channel must be chosen.
                    if (propValue == null || (RCorrespondentRelationshipAgree.RCorLegalExtSetting)propValue == RCorrespondentRelationshipAgree.RCorLegalExtSetting.NoBits)
                        result.Add(new QUARATOR.Common.RError("TEXT", "Не задан канал для экспорта/импорта финансовых документов"));
                    break;
            }
            return result;
        }

        public override bool IsPaymentsVisible
        {
            get
            {
                return false;
            }
        }






    }
}
