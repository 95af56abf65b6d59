using System.Windows;

namespace QUARATOR.Agree.DALDAVEL.Agree.AgreeEditView
{
    /// <summary>
    /// Modal window of an agreement account's tariffs; its data context is the tariff schema view model.
    /// </summary>
    public partial class AccountsAndTarrifsView : Window
    {
        public AccountsAndTarrifsView()
        {
            InitializeComponent();
        }
    }
}
