/*
 * Adds to the base correspondent account a display string for the account number, built from Name
 * on first read. It also declares a collection type and a service adapter whose data source and
 * service name come only from their attributes.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.BankTopology;
using QUARATOR.Financial;
using QUARATOR.Core.Metadata;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.TypeManager;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    public class CorrespondentAccount : QUARATOR.Business.Financial.RCorrespondentAccount
    {
        private string m_CorrAcount;
        public CorrespondentAccount( decimal id ) : base(id) 
        {
        }

        public CorrespondentAccount()
            : base()
        {
        }

        public String CorrAcount
        {
            get
            {
                if (String.IsNullOrEmpty(m_CorrAcount))
                {
                    try
                    {
                        // The format has 20 digit placeholders split 5-3-1-4-7, so Name
                        // 40702810900000001234 gives 40702-810-9-0000-0001234. A shorter number is
                        // padded with leading zeros.
                        m_CorrAcount = String.Format(@"{0:00000-000-0-0000-0000000}", Convert.ToDecimal(Name));
                    }
                    catch 
                    { 
                        // A non-numeric Name makes the conversion throw. The placeholder is then
                        // cached like any other result, because only a null or empty field is
                        // rebuilt.
                        m_CorrAcount = "<Нет>"; 
                    }
                }
                return m_CorrAcount;
            }
            set
            {
                // Assigning null or an empty string makes the next read rebuild the value from
                // Name.
                m_CorrAcount = value;
                NotifyPropertyChanged("CorrAcount");
            }
        }
    }

    /// <summary>
    /// Кореспондентские счета
    /// </summary>
    [QUARATOR.Common.RReadCollectionAttribute("ACC_CLEARING.KorrAccounts_Get", AutoAddErrorParam = false, Method = QUARATOR.Common.RReadMethod.Postfix, ColID = "n67acnc")]
    public class CorrespondentAccountCollection : QUARATOR.Common.RObjectCollection<CorrespondentAccount>
    {
    }

    [QUARATOR.Common.RServiceName("ACC_CLEARING.CALC_RATING", AutoAddErrorParam = false)]
    public class CalcRating : QUARATOR.Common.RExecServiceAdapter // класс, выполняющий код ACC_CLEARING.CALC_RATING
    {
    }


}
