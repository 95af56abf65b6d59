/*
 * Sets up the read-only presentation of a holder's card: stores the distribution department report
 * settings, marks the model as present and attaches the card, without loading any lists.
 */
using System.Windows;
using QUARATOR.Business.BankProd;
using QUARATOR.Business.Card;
using QUARATOR.Business.ClientDescription;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
  public class RCardPresentViewModel : RCardBaseViewModel
  {

    //Конструктор Представление карты держателя
      public RCardPresentViewModel(ICard card, string DDReportName, string DDReportParameters)
    {
        DistributionDepartmentReportName = DDReportName;
        DistributionDepartmentReportParameters = DDReportParameters;
        
        ViewModel = viewModelType.present;

      this.cardBase = card;
    }
  }
}
