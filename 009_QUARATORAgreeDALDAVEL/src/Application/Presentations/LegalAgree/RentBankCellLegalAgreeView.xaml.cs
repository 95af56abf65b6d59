using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Async;
using QUARATOR.Core.Extentions;
using QUARATOR.Core.UnityExtention;
using QUARATOR.Utility;
using QUARATOR.Core.IoC;
using QUARATOR.Client;
using QUARATOR.Client.DALDAVEL.Application.Presentations;
using QUARATOR.Core.Exceptions;
using QUARATOR.Controls;
using QUARATOR.Interfaces;
using QUARATOR.Agree.DALDAVEL.Application.BusinessLogic;
using QUARATOR.Agree.DALDAVEL.Application.Presenters;
using QUARATOR.Agree.DALDAVEL.Application.Presenters.LegalAgree;
using QUARATOR.Agree.DALDAVEL.Application.Presenters.PhysicAgree;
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

        /// <summary>
        /// The company box rental view differs from the private-person one only by an extra
        /// MainItem tab placed ahead of TblSubscr.
        /// </summary>
        public RentBankCellLegalAgreeView()
        {
            // MainItem and TblSubscr are null until this call, so code using them must follow.
            InitializeComponent();
        }

        #endregion

    }
}
