/*
 * Hosts the provision agreement view; the constructor only loads the XAML-defined layout, and this
 * class adds no logic.
 */
using QUARATOR.View.Core;
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree
{
    /// <summary>
    /// Логика взаимодействия для ProvisionAgreeView.xaml
    /// </summary>
    public partial class ProvisionAgreeView : RContentControl
    {
        public ProvisionAgreeView()
        {
            InitializeComponent();
        }
    }
}
