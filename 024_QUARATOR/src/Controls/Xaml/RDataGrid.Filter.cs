using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// The report a grid shows, the activity that opened it and the filter that refills it.
    /// </summary>
    public partial class RDataGrid
    {
        public IActivity ParentActivity { get; set; }

        public CydaLixReport Report { get; set; }

        public ParameterViewModelBase FilterViewModel { get; set; }

        public FilterActivity FilterFormAcivity { get; set; }
    }
}
