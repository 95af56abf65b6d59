/*
 * WPF code-behind for RentBankCellLegalAgreeView: the class extends RContentControl, and its one
 * constructor turns the paired XAML into the control's content.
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
using QUARATOR.Presenter;
using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// Interaction logic for RentBankCellLegalAgreeView.xaml
    /// </summary>
    public partial class RentBankCellLegalAgreeView : RContentControl
    {
        #region Конструкторы

        public RentBankCellLegalAgreeView()
        {
            // Must run before any code reads elements named in the XAML, since their fields are
            // assigned here.
            InitializeComponent();
        }

        #endregion

    }
}
