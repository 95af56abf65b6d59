namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of the files received through the sluices: each sluice's receiver and dialog variables
    /// </summary>
    public partial class InputFileSluiceDialogVariableView : RContentControl
    {
        public InputFileSluiceDialogVariableView()
        {
            InitializeComponent();
        }
    }
}
