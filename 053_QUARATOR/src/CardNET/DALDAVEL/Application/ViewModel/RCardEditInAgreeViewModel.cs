/*
 * Prepares the card edit screen used within an agreement: the constructor takes the agreement from
 * the card and loads groups, online parameters, designs and departments. Only after that does it
 * copy the card's group, design and department into the selections.
 */
using QUARATOR.Business.ClientDescription;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Interfaces;
using System.Windows;
using QUARATOR.Business.BankProd;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
  public class RCardEditInAgreeViewModel : RCardBaseViewModel
  {
    //Конструктор Редактирование в представители
   public RCardEditInAgreeViewModel(ICard card, string DDReportName, string DDReportParameters)
    {
        DistributionDepartmentReportName = DDReportName;
        DistributionDepartmentReportParameters = DDReportParameters;

        ViewModel = viewModelType.edit;
      this.cardBase = card;
      this.agree = card.Agree;

      getCardGroups();
      getOnlineParameters();

      getCardDisingList();
      getCardDepartments();

      this.selectedGroup = card.CardGroup;
      // A design code of 0 leaves SelectedDising untouched, so a card without a design selects
      // nothing.
      if (cardBase.DesignCode != 0)
      SelectedDising = cardBase.CardDising;
      SelectedDepartment = this.cardBase.DistrDepartment;
    }

   /// <summary>
   /// Re-announces IsEditOrCreateMode so bound views read it again after the mode has changed
   /// elsewhere.
   /// </summary>
   public void refreshModeOfWork()
   {
     RaisePropertyChanged(() => IsEditOrCreateMode);
   }
  }
}
