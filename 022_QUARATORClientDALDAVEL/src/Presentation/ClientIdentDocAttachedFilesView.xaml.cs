/*
 * Code-behind for a WPF content control. Its only code is the constructor, which calls
 * InitializeComponent to load and wire the element tree declared in markup for this partial class.
 * Everything else it does comes from that markup and from RContentControl.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using QUARATOR.Business.Client;
using QUARATOR.Client;
using QUARATOR.Controls.Attachment;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core.Excel;
using QUARATOR.Reporting;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for ClientIdentDocAttachedFilesView.xaml
    /// </summary>
    public partial class ClientIdentDocAttachedFilesView : RContentControl
    {
        #region Constructors

        public ClientIdentDocAttachedFilesView()
        {
            InitializeComponent();
        }

        #endregion


    }
}
