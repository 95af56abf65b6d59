/*
 * Exposes a card's limit activities and their currency to a view, and offers a command that closes
 * the hosting activity. The activity is not passed to the constructor: setRactivity must be called
 * before ActivityLimitsClose_ executes, since the command terminates whatever activity was set.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Navigation;
using QUARATOR.Business.BankProd;
using QUARATOR.Business.Card;
using QUARATOR.Business.ClientDescription;
using QUARATOR.Business.Money;
using QUARATOR.CardNET.DALDAVEL.Activities;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
  public class RCardLimitActivityViewModel : BaseViewModel
  {

    internal NavigationService navi;
    private IList<ICardLimitActivityBase> cardLimitActivities;
    RActivity act;
    ICurrency currency;
    RCardBaseViewModel viewModel;
    public RCardLimitActivityViewModel(IList<ICardLimitActivityBase> limitActivityCollection, ICurrency currency, RCardBaseViewModel viewModel_)
    {
      cardLimitActivities = limitActivityCollection;
      Currency = currency;
      viewModel = viewModel_;
    }

    public IList<ICardLimitActivityBase> LimitActivities
    {
      get { return cardLimitActivities; }
    }

    /// <summary>
    /// Raises a change notification on every set, including the one made by the constructor.
    /// </summary>
    public ICurrency Currency
    {
      get { return currency; }
      set
      {
        currency = value;
        RaisePropertyChanged(() => Currency);
      }
    }

    /// <summary>
    /// A new command object is created on each read; each one terminates the activity stored by
    /// setRactivity.
    /// </summary>
    public ICommand ActivityLimitsClose_
    {
      get
      {
        return new RDelegateCommand(() =>
        {
          act.Terminate();
        }
        );
      }
    }

    public void setRactivity(RActivity rActivity)
    {
      act = rActivity;
    }
  }
}
