/*
 * Minimal code-behind whose constructor loads the RCreditTranshLineAgreeView XAML into an
 * RContentControl.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree
{
    /// <summary>
    /// Interaction logic for RCreditTranshLineAgreeView.xaml
    /// </summary>
    public partial class RCreditTranshLineAgreeView : RContentControl
    {
        #region Конструкторы

        public RCreditTranshLineAgreeView()
        {
            // Creates the elements declared in the markup and sets their named fields.
            InitializeComponent();
        }
        #endregion

    }
}
