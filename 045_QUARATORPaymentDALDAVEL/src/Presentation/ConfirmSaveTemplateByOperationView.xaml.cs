using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для ConfirmSaveTemplateByOperationView.xaml
    /// </summary>
    public partial class ConfirmSaveTemplateByOperationView : RContentControl
    {
        public ConfirmSaveTemplateByOperationView()
        {
            // Loads the choice between the client and the agreement; this view has no named elements.
            InitializeComponent();
        }
    }
}
