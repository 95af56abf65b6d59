/*
 * Builds the card edit screen state: the constructor stores the distribution department report
 * settings, marks the model as edit, attaches the card and collapses IsVisible. It then loads the
 * design list and the departments, in that order.
 */
using System.Windows;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    public class RCardEdiTViewModel : RCardBaseViewModel
    {
        //Конструктор Редактирование проперсоенного Т
        public RCardEdiTViewModel(ICard card, string DDReportName, string DDReportParameters)
      {
          DistributionDepartmentReportName = DDReportName;
          DistributionDepartmentReportParameters = DDReportParameters;
          
          ViewModel = viewModelType.edit;
          
          cardBase = card;

          IsVisible = Visibility.Collapsed;
          getCardDisingList_();
          getCardDepartments();
        }

        /// <summary>
        /// Reads the card's current design before the list, announces CardDisings, and only then
        /// assigns SelectedDising, so the selection is set after the list is refreshed.
        /// </summary>
        protected void getCardDisingList_()
        {
            ICardDising pp = cardBase.getCardDising();
            disings = cardBase.getCardDisings();

            RaisePropertyChanged(() => CardDisings);
            
            SelectedDising = pp;
            
        }
        
        protected void getCardDepartment_()
        {
        }
    }
}
