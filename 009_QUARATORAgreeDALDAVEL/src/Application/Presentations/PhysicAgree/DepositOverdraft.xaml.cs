/*
 * Code-behind for a XAML control derived from RContentControl, whose constructor just builds the
 * content declared in its markup.
 */
using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree
{
    /// <summary>
    /// Логика взаимодействия для DepositOverdraft.xaml
    /// </summary>
    public partial class DepositOverdraft : RContentControl
    {
        public DepositOverdraft()
        {
            InitializeComponent();
        }
    }
}
