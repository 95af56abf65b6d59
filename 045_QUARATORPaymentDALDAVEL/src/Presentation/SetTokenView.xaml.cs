using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для SetTokenView.xaml
    /// </summary>
    public partial class SetTokenView : RContentControl
    {
        /// <summary>
        /// Code-behind only loads the markup; there is no logic here.
        /// </summary>
        public SetTokenView()
        {
            InitializeComponent();
        }
    }
}
