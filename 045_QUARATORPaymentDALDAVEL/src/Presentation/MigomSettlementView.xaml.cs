using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Payment.Migom;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Methodical.ServiceProvider;
using QUARATOR.Payment.DALDAVEL.V1_8_14.ReferenceServices;
using QUARATOR.Utils.General;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для MigomSettlementView.xaml
    /// </summary>
    public partial class MigomSettlementView : RContentControl
    {
        public MigomSettlementView()
        {
            // Until this runs, agentsGrid is null, so the grid can only be bound or configured
            // after the call returns.
            InitializeComponent();
        }
    }
}
