/*
 * Pairs a WPF window with a data context so a caller can show the window modally and later close
 * it. The constructor binds the context to the window at once. Start blocks until the dialog is
 * closed, and Terminate closes the window.
 */
using QUARATOR.Common;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Business.Card;
using QUARATOR.Core.DecimalWrapper;
using QUARATOR.Core.ControlProvider;

namespace QUARATOR.CardNET.DALDAVEL.Activities
{
    public class RActivity
    {
        private Window _view;
        private object _dataContext;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="view"></param>
        /// <param name="dataContext"></param>
        public RActivity(Window view, object dataContext)
        {
            _view = view;
            _dataContext = dataContext;
            view.DataContext = dataContext;
        }

        public void Start()
        {
            if (_view != null)
            {
                // ShowDialog returns only after the window closes, so Start holds the calling
                // thread until then.
                _view.ShowDialog(); // open new window
            }
        }

        public void Terminate()
        {
            if (_view != null)
            {
                _view.Close();
            }
        }
    }
}
