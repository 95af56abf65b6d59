/*
 * Backs one entry of the metric control's context menu. It holds the menu item and the objects it
 * applies to, and exposes a command that runs the item's transition, looked up by the item's name,
 * on those objects through OperationEngineHelper. Failures are shown to the user rather than
 * propagated to the menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.SpecialControls.MetricControl
{
    internal class _RContextMenuItemViewModel : RBaseViewModel
    {
        #region Private fields

        private RMenuItem u_menuItem;

        private IList<IBDObjectReference> lst_selectedObjects;

        private ICommand com_performMenuOpeartionCommand;

        #endregion

        #region Constructors

        #region Public constructors

        /// <summary>
        /// Only the activity is taken from the parent menu model; the selected-object list is
        /// stored as passed.
        /// </summary>
        public _RContextMenuItemViewModel(_RContextMenuViewModel contextMenuViewModel, RMenuItem menuItem,
            IList<IBDObjectReference> selectedObjects) : base(contextMenuViewModel.Activity)
        {
            u_menuItem = menuItem;
            lst_selectedObjects = selectedObjects;
        }

        #endregion

        #endregion

        #region Public properties

        public ICommand PerformMenuOpeartionCommand
        {
            get
            {
                // The command is created on first access and reused afterwards, and it ignores its
                // parameter.
                if (com_performMenuOpeartionCommand == null)
                {
                    com_performMenuOpeartionCommand = new RDelegateCommand((p) =>
                    {
                        pr_performMenuOperation();
                    });
                }

                return com_performMenuOpeartionCommand;
            }
        }


        #endregion

        #region Helper methods

        private void pr_performMenuOperation()
        {
            try
            {
                OperationEngineHelper.ExecuteTransition(u_menuItem.Name, lst_selectedObjects);
            }
            catch (RGeneralException e)
            {
                ShowErrors(e);
            }
            catch (Exception e)
            {
                ShowErrors(e);
            }
        }
        #endregion
    }
}
