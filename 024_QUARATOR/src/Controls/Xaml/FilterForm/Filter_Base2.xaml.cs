using System.Windows.Markup;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml.FilterForm
{
    /// <summary>
    /// Host for a report table that has no filter area or selection button of its own: the table
    /// goes into FilterContent, and the NextEvent button runs the grid's OkCommand.
    /// </summary>
    public partial class Filter_Base2 : RContentControl, IComponentConnector
    {
        public Filter_Base2()
        {
            InitializeComponent();
        }
    }
}
