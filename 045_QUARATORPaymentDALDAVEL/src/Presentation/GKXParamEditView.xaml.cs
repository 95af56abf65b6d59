using System.Windows;

using QUARATOR.XamlControls;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.View.Controls;
using QUARATOR.View.SupportClasses;

using QUARATOR.Business.Payment;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Форма редактирования параметров ГКХ платежа
    /// </summary>
    public partial class GKXParamEditView : RContentControl
    {
        /// <summary>
        /// Конструктор формы редактирования параметров ГКХ платежа
        /// </summary>
        public GKXParamEditView()
        {
            // Loads the layout from the XAML markup; the view has no logic beyond this.
            InitializeComponent();
        }
    }
}
