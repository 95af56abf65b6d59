/*
 * Code side of the RentBankCellAgreeView XAML view; it inherits RContentControl and at
 * construction only builds the elements declared in that markup.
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

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree
{
    /// <summary>
    /// Interaction logic for RentBankCellAgreeView.xaml
    /// </summary>
    public partial class RentBankCellAgreeView : RContentControl
    {
        #region Конструкторы

        /// <summary>
        /// Takes no arguments, so XAML can create this view by its type name.
        /// </summary>
        public RentBankCellAgreeView()
        {
            InitializeComponent();
        }


        #endregion


    }
}
