/*
 * Technical overdraft view model that passes its activity and agreement to the credit agreement
 * view model without added behavior.
 */
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.Core;


namespace QUARATOR.Agree.DALDAVEL
{
    public class RTechnicalOverdraftAgreeViewModel : RCreditAgreeViewModel
    {
        public RTechnicalOverdraftAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, RTechnicalOverdraft agree)
            : base(activity, agree)
        {
           
        }


    }
}
