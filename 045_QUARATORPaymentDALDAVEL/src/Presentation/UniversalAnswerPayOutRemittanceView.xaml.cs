/*
 * Code-behind for a WPF view that declares no members of its own and takes all its content from
 * the XAML file.
 */
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.DataLoader;
using QUARATOR.Core.RViewManager;
using QUARATOR.Core.DALDAVEL.ProviderServices;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для UniversalAnswerPayOutRemittanceView.xaml
    /// </summary>
    public partial class UniversalAnswerPayOutRemittanceView : RContentControl
    {
        public UniversalAnswerPayOutRemittanceView()
        {
            // Loads the XAML so its declared elements and bindings are set up.
            InitializeComponent();
        }
    }
}
