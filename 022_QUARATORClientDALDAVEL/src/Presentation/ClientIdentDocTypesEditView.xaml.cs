/*
 * Code-behind for a WPF content control derived from RContentControl. The constructor only calls
 * InitializeComponent, which builds the element tree declared in markup for this partial class. No
 * other logic is defined here.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Client;
using QUARATOR.Controls.Excel.Xaml;
using QUARATOR.Controls.Reference;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.Excel;
using QUARATOR.Core.Excel.Xaml;
using QUARATOR.Core.ReferenceBook.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for ClientIdentDocTypesEditView.xaml
    /// </summary>
    public partial class ClientIdentDocTypesEditView : RContentControl
    {
        #region Constructors

        public ClientIdentDocTypesEditView()
        {
            InitializeComponent();
        }


        #endregion


    }
}
