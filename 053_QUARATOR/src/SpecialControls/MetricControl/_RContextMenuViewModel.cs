/*
 * Builds the metric control's context menu for one selected object and wires each menu entry to a
 * command. SetSelectedObjects loads the transition menu from the database. It first passes the
 * object to STATE_MACHINE.FillSelectedObjects and then, on the same provider, reads rows from
 * STATE_MACHINE.GetTransitionMenu for the current user, workstation, department, operation date,
 * external system and, when available, the script state's OPTP and PHTP. CreateMenuItemCommand is
 * then called for each view menu item and uses the object stored by the last SetSelectedObjects
 * call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using Decimal = System.Decimal;

namespace QUARATOR.SpecialControls.MetricControl
{
    internal class _RContextMenuViewModel : RBaseViewModel
    {
        #region Private fields

        /// <summary>
        /// Stays null until a load returns at least one item, and is reset to null when the
        /// selection is cleared.
        /// </summary>
        private ObservableCollection<IMenuItem> u_menuItems;

        private IBDObjectReference u_curentSelectedObject;

        #endregion

        #region Constructors

        #region Public constructors

        public _RContextMenuViewModel(IActivity activity)
            : base(activity)
        {
        }

        #endregion

        #endregion

        #region Public properties

        /// <summary>
        /// Returns null when nothing is selected or no items came back; the list is replaced rather
        /// than changed in place, and no change notification is raised here.
        /// </summary>
        public ObservableCollection<IMenuItem> MenuItems
        {
            get { return u_menuItems; }
        }

        #endregion

        public void SetSelectedObjects(IBDObjectReference selectedObject)
        {
            u_curentSelectedObject = selectedObject;

            // A null selection drops the menu, so the next non-null selection loads a fresh one.
            if (u_curentSelectedObject == null)
            {
                u_menuItems = null;
                return;
            }


            // Items are loaded only while no menu is held, which is the case at first and after a
            // null selection; otherwise the earlier items are kept.
            if (u_menuItems == null)
            {
                List<IBDObjectReference> objects = new List<IBDObjectReference>();
                objects.Add(u_curentSelectedObject);

                RMenuItems items = GetTransitionMenu(objects);
                // A null or empty result leaves u_menuItems null, so MenuItems reports no menu.
                if (items != null && items.Count > 0)
                {

                    u_menuItems = new ObservableCollection<IMenuItem>(items);
                }
            }
        }

        /// <summary>
        /// Call this after SetSelectedObjects: the item view model gets a one-element list holding
        /// the stored object, which is null if the selection was cleared.
        /// </summary>
        public void CreateMenuItemCommand(RMenuItem item, System.Windows.Controls.MenuItem menuItem)
        {
            IList<IBDObjectReference> objects = new List<IBDObjectReference>();
            objects.Add(u_curentSelectedObject);


            _RContextMenuItemViewModel submenuItem = new _RContextMenuItemViewModel(this, item, objects);

            menuItem.Command = submenuItem.PerformMenuOpeartionCommand;
        }

        #region Helper methods

        /// <summary>
        /// Получает список пунктов контекстного меню для выбранных 
        /// объектов от метода STATE_MACHINE.GetTransitionMenu
        /// </summary>
        /// <param name="selectedObjects"> Список выбранных объектов, для котрых нужно получить меню</param>
        /// <returns>Пункты контекстного меню</returns>
        private RMenuItems GetTransitionMenu(IList<IBDObjectReference> selectedObjects)
        {
            RMenuItems result = null;

            // For an empty list no provider is opened and null is returned.
            if (selectedObjects.Count > 0)
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // Executed on the same provider before the menu query, so the query runs after
                    // the selected objects have been passed to STATE_MACHINE.FillSelectedObjects.
                    RFillSelectedService fillSelected =
                        new RFillSelectedService(selectedObjects);
                    fillSelected.Execute(provider);

                    const string Sql =
                        "select N13ITID,N13ORDN,N13HKEY,N13PRID,N13OPTP,N13NAME,N13MNTP,N13PICT,N13TIPS,N13PARM,N13FLAG,N13MNMD,N13LEVL,N13NIMG,N13ENAB from table (STATE_MACHINE.GetTransitionMenu(:nEMID,:nExternalSystemID,:nOFID,:nOWID,:dtODDT,:nOPTP,:nPHTP))";
                    RBaseCommand command = new RBaseCommand(Sql);
                    command.Parameters.Add("nEMID", REnvironment.Current.User.ID);
                    command.Parameters.Add("nOFID", REnvironment.Current.Workstation.ID);
                    command.Parameters.Add("nOWID", REnvironment.Current.Department.ID);
                    command.Parameters.Add("dtODDT", REnvironment.Current.OperDate);

                    // nExternalSystemID is sent as null when no external system is set.
                    Decimal? externalSystemID = null;
                    if (REnvironment.Current.ExternalSystem != null)
                    {
                        externalSystemID = REnvironment.Current.ExternalSystem.ID;
                    }
                    command.Parameters.Add("nExternalSystemID", externalSystemID);

                    // OPTP and PHTP are taken from the script state only when the activity is an
                    // IPhaseActivity with a non-null script state; otherwise both are sent as
                    // null.
                    IScriptState scriptState = null;
                    IPhaseActivity phaseActivity = Activity as IPhaseActivity;
                    if (phaseActivity != null)
                    {
                        scriptState = phaseActivity.ScriptState;
                    }
                    if (scriptState != null)
                    {
                        command.Parameters.Add("nOPTP", scriptState.OPTP);
                        command.Parameters.Add("nPHTP", scriptState.PHTP);
                    }
                    else
                    {
                        command.Parameters.Add("nOPTP", null);
                        command.Parameters.Add("nPHTP", null);
                    }


                    // RMenuItems.Load builds the items from the reader's rows, and the reader is
                    // disposed before the provider.
                    using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                    {
                        result = RMenuItems.Load(reader);
                    }
                }
            }

            return result;
        }
        #endregion

        #region Nested classes

        /// <summary>
        /// Sends the selected objects as two parallel arrays, where the ID at index i belongs with
        /// the type ID at index i, together with their count.
        /// </summary>
        [RServiceName("STATE_MACHINE.FillSelectedObjects", AutoAddErrorParam = false)]
        internal class RFillSelectedService : RExecServiceAdapter
        {
            #region Private fields

            private Decimal[] m_narrID;
            private Decimal[] m_narrTypeID;

            #endregion

            #region Constructors

            #region Public constructors

            public RFillSelectedService(IList<IBDObjectReference> selectedObjects)
            {
                m_narrID = new Decimal[selectedObjects.Count];
                m_narrTypeID = new Decimal[selectedObjects.Count];

                for (int i = 0; i < selectedObjects.Count; i++)
                {
                    m_narrID[i] = selectedObjects[i].ID;
                    m_narrTypeID[i] = (Decimal) selectedObjects[i].TypeID;
                }
            }

			#endregion

			#endregion

			#region Public properties

			[RServicePropertyAttribute("p_nDeletePrev", Direction = ParameterDirection.Input,
                OutDbType = DbParameterType.Number)]
            private Int32 DeletePreviousObjects
            {
                // Always sent as 1; the property is private but is still marked as a service
                // parameter.
                get { return 1; }
            }

            [RServicePropertyAttribute("p_nCount", Direction = ParameterDirection.Input,
                OutDbType = DbParameterType.Number)]
            public Int32 ObjectsCount
            {
                // Equals the length of both arrays, for example 1 for the single object that the
                // menu model sends.
                get { return m_narrID.Length; }
            }

            [RServicePropertyAttribute("p_Objects", Direction = ParameterDirection.Input,
                OutDbType = DbParameterType.Integer)]
            public Decimal[] ObjectsID
            {
                get { return m_narrID; }
            }

            [RServicePropertyAttribute("p_Types", Direction = ParameterDirection.Input,
                OutDbType = DbParameterType.Integer)]
            public Decimal[] ObjectsTypeID
            {
                get { return m_narrTypeID; }
            }

            #endregion
        }

        #endregion
    }
}
