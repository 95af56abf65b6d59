/*
 * Code-behind for a WPF view that derives from RContentControl and adds nothing beyond loading its
 * XAML markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Async;
using QUARATOR.Core.Extentions;
using QUARATOR.Core.UnityExtention;
using QUARATOR.Utility;
using QUARATOR.Core.IoC;
using QUARATOR.Client;
using QUARATOR.Core.Exceptions;
using QUARATOR.Controls;
using QUARATOR.Interfaces;
using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// Interaction logic for RBankGuaranteesView.xaml
    /// </summary>
    public partial class RBankGuaranteesView : RContentControl
    {
        #region Конструкторы

        public RBankGuaranteesView()
        {
            // Loads the paired XAML markup; fields for elements named in that markup stay null
            // until this call returns.
            InitializeComponent();
        }

        #endregion

    }
}
