/*
 * Code-behind for a content-control view with no logic of its own: the constructor calls
 * InitializeComponent, which builds the controls declared in the paired XAML file.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.SecurityModel;
using QUARATOR.Business.Authentication;
using QUARATOR.Common;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Metadata;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Представление пространство контроля за объектами 
    /// </summary>
    public partial class AuditableObjectsView: QUARATOR.View.Core.RContentControl
    {
        public AuditableObjectsView()
        {
            InitializeComponent();
        }
    }
}
