/*
 * Code-behind built on RContentControl with no fields or handlers. The constructor only loads the
 * markup, so changes to what the screen does belong in the markup or its data context.
 */
using System.Windows.Controls;
using QUARATOR.TypeManager.DALDAVEL.V1_8_14.Methodical.Reference;
using QUARATOR.TypeManager.DALDAVEL.V1_8_14.Methodical.ReferenceServices;
using QUARATOR.TypeManager.DALDAVEL.V1_8_14.Methodical.ServiceProvider;
using QUARATOR.Utils.General;
using QUARATOR.View.Core;
using System.Windows;
using QUARATOR.Utils.General.Exceptions;
using QUARATOR.Utils.General.ServiceProvider;
using QUARATOR.View.Core.DataBinding;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Presentation.Element;
using QUARATOR.Payment.DALDAVEL.V1_8_14.ReferenceServices;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для MigomRemittanceServiceView.xaml
    /// </summary>
    public partial class MigomRemittanceServiceView : RContentControl
    {
        public MigomRemittanceServiceView()
        {
            // Creates the elements declared in the markup; code that touches them must run after
            // this.
            InitializeComponent();
        }

      

    }
}
