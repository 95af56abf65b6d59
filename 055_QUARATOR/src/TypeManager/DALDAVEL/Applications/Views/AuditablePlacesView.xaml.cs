/*
 * Code-behind for another content-control view; its constructor only calls InitializeComponent to
 * build the layout declared in the paired XAML markup.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.SecurityModel;
using QUARATOR.Business.Authentication;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Metadata;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Представление Границы в пересылке
    /// </summary>
    public partial class AuditablePlacesView:QUARATOR.View.Core.RContentControl
    {
        public AuditablePlacesView()
        {
            InitializeComponent();
        }
    }
}
