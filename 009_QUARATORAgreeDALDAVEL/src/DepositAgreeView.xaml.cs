using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Логика взаимодействия для DepositAgreeView.xaml
    /// </summary>
    public partial class DepositAgreeView : RContentControl
    {
        /// <summary>
        /// Builds the tab layout declared in the XAML; the tabs appear in the order they are listed
        /// there.
        /// </summary>
        public DepositAgreeView()
        {
            InitializeComponent();
        }
    }
}
