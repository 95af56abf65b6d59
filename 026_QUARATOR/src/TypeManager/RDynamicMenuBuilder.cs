/*
 * Builds and refreshes a WPF context menu from menu rows returned by database table functions, and
 * runs the chosen operation when an item is clicked. Init binds the builder to a context menu's
 * live item collection. Each menu build first removes only the items the builder added earlier,
 * tracked in m_AddedMenuItems, so items put into the menu by other code stay. Loaded rows become
 * nested MenuItem and Separator controls whose Tag carries the data for one of three click
 * handlers. Each handler runs a service inside a transaction on a pooled provider, commits or
 * rolls back, then passes each started operation ID to IOperationEngineHelper or shows the error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Unity.Core;
using QUARATOR.View.Converter;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Строитель динамического контекстного меню на основе конкретных объектов или их типов.
    /// </summary>
    public class RDynamicMenuBuilder : IDynamicMenuBuilder
    {
        /// <summary>
        /// Имя таблицы с объектами.
        /// </summary>
        private string m_sTableName;

        /// <summary>
        /// Базовый тип объектов.
        /// </summary>
        private decimal m_nBaseTypeID;

        /// <summary>
        /// Коллекция пунктов контекстного меню.
        /// </summary>
        private ItemCollection m_ContextMenuItems;

        /// <summary>
        /// Список добавленных пунктов меню, которые необходимо очищать перед построением меню.
        /// </summary>
        private List<object> m_AddedMenuItems;

        /// <summary>
        /// Создает экземпляр динамического конструктора меню.
        /// </summary>
        /// <param name="tableFormName">Имя таблицы с объектами.</param>
        /// <param name="baseTypeID">Базовый тип объектов.</param>
        /// <param name="contextMenu">Контекстное меню.</param>
        public RDynamicMenuBuilder(string tableFormName, decimal baseTypeID, ContextMenu contextMenu)
        {
            // Delegates to Init, so an instance made this way is ready for BuildMenu at once.
            Init(tableFormName, baseTypeID, contextMenu);
        }

        /// <summary>
        /// Leaves every field unset; Init must be called before BuildMenu, because Clear and
        /// AddToInternalCollection use m_AddedMenuItems and m_ContextMenuItems.
        /// </summary>
        public RDynamicMenuBuilder()
        {
        }
        /// <summary>
        /// Инициализирует динамический конструктор меню.
        /// </summary>
        /// <param name="tableFormName">Имя таблицы с объектами.</param>
        /// <param name="baseTypeID">Базовый тип объектов.</param>
        /// <param name="contextMenu">Контекстное меню.</param>
        public void Init(string tableFormName, decimal baseTypeID, ContextMenu contextMenu)
        {
            m_sTableName = tableFormName;
            m_nBaseTypeID = baseTypeID;
            // Keeps the menu's live Items collection rather than a copy, so every later Add or
            // Remove shows in the menu directly.
            m_ContextMenuItems = contextMenu.Items;
            // A fresh list on each Init means items tracked before a repeated Init are no longer
            // known to Clear and stay in the menu.
            m_AddedMenuItems = new List<object>();
        }

        /// <summary>
        /// Очищает коллекцию меню.
        /// </summary>
        private void Clear()
        {
            // Removes only what AddToInternalCollection recorded; items the menu already held from
            // elsewhere keep their places.
            foreach (var addedMenuItem in m_AddedMenuItems)
            {
                m_ContextMenuItems.Remove(addedMenuItem);
            }

            // Emptying the list after removal makes a second Clear in a row a no-op.
            m_AddedMenuItems.Clear();
        }

        /// <summary>
        /// Добавление пункта меню во внутреннюю коллекцию.
        /// </summary>
        /// <param name="menuItem">Добавляемый пункт меню.</param>
        private void AddToInternalCollection(object menuItem)
        {
            // Both collections must be updated together: an item added to the menu but not tracked
            // would never be removed and would pile up on each rebuild.
            m_ContextMenuItems.Add(menuItem);
            m_AddedMenuItems.Add(menuItem);
        }

        #region IDynamicMenuBuilder Members

        /// <summary>
        /// Построить меню.
        /// </summary>
        /// <param name="objectID">Идентификатор объекта.</param>
        /// <param name="objectTypeID">Тип объекта.</param>
        public void BuildMenu(decimal objectID, long objectTypeID)
        {
            // Type IDs 101 and 109 take a separate path that loads the menu by the object's own ID
            // and puts the rows into the menu through AgreeMenuItem_Click; every other type goes
            // through the list-based overload.
            if (objectTypeID == 101 || objectTypeID == 109)
            {
                BuildAgreeMenu(objectID, objectTypeID);
                return;
            }

            // A single object is wrapped in a one-element list so it follows the same route as a
            // multiple selection.
            List<IBDObjectReference> selectedObjects = new List<IBDObjectReference>();
            var o = new RLightWeightObjectRefernce(objectID, objectTypeID);
            selectedObjects.Add(o);

            BuildMenu(selectedObjects);
        }

        /// <summary>
        /// Построить меню.
        /// </summary>
        /// <param name="selectedObjects">Выбранные объекты.</param>
        public void BuildMenu(IList<IBDObjectReference> selectedObjects)
        {
            // Starts empty, so when m_nBaseTypeID is zero or negative no query runs and the
            // general-operations section is skipped.
            var menuItems = new RMenuItems();
            // Both database loads happen before Clear, so if either throws, the menu keeps the
            // items from the previous build.
            var transitionMenuItems = GetTransitionMenu(selectedObjects);
            string query;

            if (m_nBaseTypeID > 0) 
            {
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    query = $@"select N13ITID,
                                      N13ORDN,
                                      N13HKEY,
                                      N13PRID,
                                      N13OPTP,
                                      N13NAME,
                                      N13MNTP,
                                      N13PICT,
                                      N13TIPS,
                                      N13PARM,
                                      N13FLAG,
                                      N13MNMD,
                                      N13LEVL,
                                      N13NIMG,
                                      N13ENAB,
                                      N13PRFL from table (STATE_MACHINE.GetConstructorMenu(:baseType))";

                    RBaseCommand command = new RBaseCommand(query);
                    // Binds the builder's base type to the :baseType placeholder of the table
                    // function.
                    command.Parameters.Add("baseType", m_nBaseTypeID);

                	using (IDataReader reader = saveProvider.ExecuteReader(command.SQL, command.Parameters)) 
                    {
                        // Load replaces the empty default with the rows read from the reader.
                        menuItems = RMenuItems.Load(reader);
                    }
                }
            }

            // Clear runs before the new sections are added.
            Clear();

            // After Clear the count covers only items the builder does not own, so the separator
            // appears only when such items exist. For example, a menu with two fixed items ends up
            // as fixed, fixed, separator, then the sections. The separator is added even when both
            // sections turn out empty.
            if (m_ContextMenuItems.Count > 0) 
            {
                AddToInternalCollection(new Separator());
            }

            // General operations go under their own submenu; their leaves use
            // ConstructorMenuItem_Click, which parses the Tag string into a type ID and a
            // transition name.
            if (menuItems.Count > 0)
            {
                var mi = new MenuItem();
                mi.Header = "Общие операции";
                AddToInternalCollection(mi);

                // Children are added to mi.Items rather than to the context menu, so they are not
                // tracked one by one and leave the menu together with mi.
                BuildMenu(mi.Items, menuItems, ConstructorMenuItem_Click);
            }

            // Transition operations form a second submenu; their leaves use
            // TransitionMenuItem_Click, which treats the Tag as a transition name.
            if (transitionMenuItems.Count > 0)
            {
                var mi = new MenuItem();
                mi.Header = "Операции c выбранными объектами";
                AddToInternalCollection(mi);

                BuildMenu(mi.Items, transitionMenuItems, TransitionMenuItem_Click);
            }
        }

        /// <summary>
        /// Построить меню.
        /// </summary>
        /// <param name="selectedObjects">Выбранные объекты.</param>
        public RMenuItems GetTransitionMenu(IList<IBDObjectReference> selectedObjects) 
        {
            var selectedItemIDs = new decimal[selectedObjects.Count];
            var selectedItemTypeIDs = new decimal[selectedObjects.Count];
            var transitionMenuItems = new RMenuItems();
            string query;
            int i;

            for (i = 0; i < selectedObjects.Count; i++)
            {
                selectedItemIDs[i] = selectedObjects[i].ID;
                selectedItemTypeIDs[i] = selectedObjects[i].TypeID;
            }

            // A provider is taken from the pool even for an empty selection and disposed at the
            // end of the block.
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider()) 
            {
                // With no selected objects no query runs and an empty collection is returned.
                if (selectedObjects.Count > 0) 
                {
                    // The query that follows takes no parameters, so it relies on what this
                    // service has set up on the same provider; the two calls must stay in this
                    // order and on one provider.
                    var oprService = new RFillSelectedService(selectedObjects);
                    oprService.Execute(saveProvider);

                    query = $@"select N13ITID,
                                      N13ORDN,
                                      N13HKEY,
                                      N13PRID,
                                      N13OPTP,
                                      N13NAME,
                                      N13MNTP,
                                      N13PICT,
                                      N13TIPS,
                                      N13PARM,
                                      N13FLAG,
                                      N13MNMD,
                                      N13LEVL,
                                      N13NIMG,
                                      N13ENAB,
                                      N13PRFL from table (STATE_MACHINE.ConvertTransitionListToMenu(STATE_MACHINE.GetTransitionList))";

                    RBaseCommand command = new RBaseCommand(query);

                    // The command has no parameters here, so an empty parameter collection is
                    // passed.
                    using (var reader = saveProvider.ExecuteReader(command.SQL, command.Parameters)) 
                    {
                        transitionMenuItems = RMenuItems.Load(reader);
                    }
                }
            }

            return transitionMenuItems;
        }

        /// <summary>
        /// Построение контекстного меню для договора.
        /// </summary>
        /// <param name="agreeID">Идентификатор договора.</param>
        /// <param name="agreeTypeID">Тип договора.</param>
        private void BuildAgreeMenu(decimal agreeID, long agreeTypeID) 
        {
            string query;
            var definitionMenuItems = new RMenuItems();
            var transitionMenuItems = new RMenuItems();

            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider()) 
            {
                // For an ID of zero or less both collections stay empty, so the method only clears
                // the old items and may add a separator.
                if (agreeID > 0)
                {
                    var selectedObjects = new List<IBDObjectReference>();
                    var o = new RLightWeightObjectRefernce(agreeID, agreeTypeID);
                    selectedObjects.Add(o);

                    // The same fill step as in GetTransitionMenu runs on this provider before the
                    // menu query.
                    var oprService = new RFillSelectedService(selectedObjects);
                    oprService.Execute(saveProvider);

                    query = $@"select N13ITID,
                                      N13ORDN,
                                      N13HKEY,
                                      N13PRID,
                                      N13OPTP,
                                      N13NAME,
                                      N13MNTP,
                                      N13PICT,
                                      N13TIPS,
                                      N13PARM,
                                      N13FLAG,
                                      N13MNMD,
                                      N13LEVL,
                                      N13NIMG,
                                      N13ENAB,
                                      N13PRFL from table (MENU_MANAGER.GetAgreeMenu(:nAGID))";

                    RBaseCommand command = new RBaseCommand(query);
                    // The agreement ID is bound to the :nAGID placeholder.
                    command.Parameters.Add("nAGID", agreeID);

                	using (IDataReader reader = saveProvider.ExecuteReader(command.SQL, command.Parameters)) 
                    {
                        transitionMenuItems = RMenuItems.Load(reader);
                    }
                }
            }

            Clear();

            if (m_ContextMenuItems.Count > 0) 
            {
                AddToInternalCollection(new Separator());
            }

            if (definitionMenuItems.Count > 0)
            {
                var mi = new MenuItem();
                mi.Header = "Общие операции";
                AddToInternalCollection(mi);

                BuildMenu(mi.Items, definitionMenuItems, ConstructorMenuItem_Click);
            }

            if (transitionMenuItems.Count > 0)
            {
                // When the menu still holds other items, the rows are wrapped in a submenu.
                // Otherwise they go straight into the top level of the context menu.
                if (m_ContextMenuItems.Count > 0)
                {
                    var mi = new MenuItem();
                    mi.Header = "Операции c выбранными объектами";
                    AddToInternalCollection(mi);

                    BuildMenu(mi.Items, transitionMenuItems, AgreeMenuItem_Click);
                }
                else
                {
                    // Passing the context menu's own collection makes the item-building method add
                    // each top-level entry through AddToInternalCollection, so Clear can remove
                    // them later. For example, an empty menu with three loaded rows gets three
                    // tracked top-level items and no separator.
                    BuildMenu(m_ContextMenuItems, transitionMenuItems, AgreeMenuItem_Click);
                }
            }
        }

        /// <summary>
        /// Построить пункты меню.
        /// </summary>
        /// <param name="parentItemCollection">Коллекция для которой строится меню.</param>
        /// <param name="menuItems">Пункты меню.</param>
        /// <param name="handler">Обработчик события через события мыши.</param>
        private void BuildMenu(ItemCollection parentItemCollection, RMenuItems menuItems, RoutedEventHandler handler)
        {
            object addedObject;

            foreach (var menuItem in menuItems)
            {
                // The cast requires every element of the collection to be an RMenuItem.
                RMenuItem rmi = (RMenuItem)menuItem;

                // Separator rows get neither a handler nor a Tag.
                if (rmi.Separator)
                {
                    addedObject = new Separator();
                }
                else
                {
                    MenuItem mi = new MenuItem();
                    mi.Header = rmi.Name;
                    addedObject = mi;

                    // Only leaves get the click handler and a Tag; a branch item has no Click and
                    // instead gets its children built recursively with the same handler, so the
                    // whole subtree shares one handler.
                    if (rmi.IsLeaf)
                    {
                        mi.Click += handler;
                        mi.Tag = rmi.TagObject;
                    }
                    else
                    {
                        BuildMenu(mi.Items, rmi.ChildrenItems as RMenuItems, handler);
                    }
                }

                // Reference comparison: only items placed directly into the context menu are
                // tracked, while nested items leave the menu together with their parent.
                if (parentItemCollection == m_ContextMenuItems)
                {
                    AddToInternalCollection(addedObject);
                }
                else
                {
                    parentItemCollection.Add(addedObject);
                }
            }
        }

        private void ConstructorMenuItem_Click(object sender, RoutedEventArgs args)
        {
            MenuItem mi = sender as MenuItem;
            // The Tag must be a string; the converter turns it into the type ID and transition
            // name used below.
            string s = (string)mi.Tag;

            ConstructorTransitionCommandParameterConverterMulti converter = new ConstructorTransitionCommandParameterConverterMulti();
            var csCmdParamters = converter.Convert(new object[] { s }, typeof(ConstructorTransitionCommandParameter), null, System.Globalization.CultureInfo.CurrentCulture) as ConstructorTransitionCommandParameter;

            long l = csCmdParamters.TypeID;
            string strT = csCmdParamters.TransitionName;

            string error = string.Empty;
            string errorParams = string.Empty;

            bool goodResult = true;
            List<long> startedBankOperationList = new List<long>();
            string query = null;

            // The provider is disposed at the end of this using block.
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Locking the provider instance keeps other code that locks the same instance from
                // working on it while this transaction is open.
                lock (saveProvider)
                {
                    saveProvider.BeginTransaction();
                    try
                    {
                        // The service receives the parsed type and transition name together with
                        // the current user, workstation, department and operation date, with the
                        // IDs cast to long.
                        var transService = new RExecuteConstructorTransitionService() 
                        {
                            TypeID = l,
                            TransitionName = strT,
                            UserID = (long)REnvironment.Current.User.ID,
                            WorkplaceID = (long)REnvironment.Current.Workstation.ID,
                            DepartmentID = (long)REnvironment.Current.Department.ID,
                            OperDate = REnvironment.Current.OperDate
                        };

                        // Failure here is detected only through an exception, which sends control
                        // to the catch block and sets goodResult to false.
                        transService.Execute(saveProvider);

                        if (goodResult) 
                        {
                            // Reads the IDs of operations started by the transition inside the
                            // same transaction, before it is committed.
                            query = "select ID from table (STATE_MACHINE.GetStartedOperationList)";

                            RBaseCommand command = new RBaseCommand(query);
                            using (IDataReader reader = saveProvider.ExecuteReader(command.SQL, command.Parameters)) 
                            {
                                while (reader.Read())
                                {
                                    startedBankOperationList.Add(Convert.ToInt64(reader[0]));
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception is reported under the SYS_ERROR code, with its message as
                        // the error parameter.
                        goodResult = false;
                        error = "SYS_ERROR";
                        errorParams = ex.Message;
                    }
                    finally 
                    {
                        // Commit or rollback is chosen by the flag in the finally block, so the
                        // transaction is closed on both paths.
                        if (goodResult)
                        {
                            saveProvider.Commit();
                        }
                        else
                        {
                            saveProvider.Rollback();
                        }
                    }
                }
            }

            // Started operations run only after the transaction has been committed and the
            // provider has been disposed.
            if (goodResult) 
            {
                foreach (long id in startedBankOperationList)
                {
                    IOperationEngineHelper helper = ServiceLocator.Instance.Resolve<IOperationEngineHelper>();
                    helper.ExecuteBankOperation(id);
                }
            }
            else 
            {
                // On failure nothing runs, and the collected code and parameter are shown through
                // the validation form.
                RErrorCollection validateResults = new RErrorCollection(error, errorParams);
                REnvironment.Current.ValidateResultForm.ShowErrors(validateResults);
            }
        }

        /// <summary>
        /// Обработчик выбора пункта контекстного меню операций.
        /// </summary>
        /// <param name="sender">Пункт меню.</param>
        /// <param name="args">Аргументы.</param>
        private void TransitionMenuItem_Click(object sender, RoutedEventArgs args)
        {
            MenuItem mi = sender as MenuItem;
            // The cast with as gives null for a non-string Tag, and that null is passed on as the
            // transition name.
            string s = mi.Tag as string;

            ExecuteTransition(s);
        }

        /// <summary>
        /// Выполнить переход по указанному имени перехода.
        /// </summary>
        /// <param name="transitionName">Имя перехода.</param>
        public void ExecuteTransition(string transitionName)
        {
            string strT = transitionName;

            string error = string.Empty;
            string errorParams = string.Empty;

            bool goodResult = true;
            List<decimal> startedBankOperationList = new List<decimal>();
            string query = null;

            // The provider is taken outside try and handed back through ReleaseProvider in
            // finally, so it returns to the pool on success and on failure alike.
            IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                lock (saveProvider)
                {
                    saveProvider.BeginTransaction();

                    RExecuteTransitionService transService = new RExecuteTransitionService(strT, REnvironment.Current.User,
                        REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate);

                    transService.Execute(saveProvider);

                    // Success is decided by the service's Error text: null or empty means success.
                    // For example, a non-empty Error sets goodResult to false, so the transaction
                    // is rolled back, no operation runs and the error is shown.
                    error = transService.Error;
                    errorParams = transService.ErrorParams;
                    goodResult = string.IsNullOrEmpty(error);

                    if (goodResult)
                    {
                        // Reads the started operation IDs in the same transaction, before the
                        // commit.
                        query = "select ID from table (STATE_MACHINE.GetStartedOperationList)";

                        RBaseCommand command = new RBaseCommand(query);
                        using (var reader = saveProvider.ExecuteReader(command.SQL, command.Parameters))
                        {
                            while (reader.Read())
                            {
                                startedBankOperationList.Add(Convert.ToDecimal(reader[0]));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception overrides any Error reported by the service with the SYS_ERROR code
                // and the exception message.
                goodResult = false;
                error = "SYS_ERROR";
                errorParams = ex.Message;
            }
            finally
            {
                // The provider is released only after commit or rollback, so it goes back to the
                // pool with no transaction open.
                if (goodResult)
                {
                    saveProvider.Commit();
                }
                else
                {
                    saveProvider.Rollback();
                }

                REnvironment.Current.SaveProviderPool.ReleaseProvider(saveProvider);
            }

            // Each started operation ID is passed to the helper only after the commit has
            // succeeded.
            if (goodResult)
            {
                foreach (decimal id in startedBankOperationList)
                {
                    IOperationEngineHelper helper = ServiceLocator.Instance.Resolve<IOperationEngineHelper>();
                    helper.ExecuteBankOperation(id);
                }
            }
            else
            {
                RErrorCollection validateResults = new RErrorCollection(error, errorParams);
                REnvironment.Current.ValidateResultForm.ShowErrors(validateResults);
            }
        }

        /// <summary>
        /// Обработчик выбора пункта контекстного меню операций по договорам.
        /// </summary>
        /// <param name="sender">Пункт меню.</param>
        /// <param name="args">Аргументы.</param>
        private void AgreeMenuItem_Click(object sender, RoutedEventArgs args)
        {
            MenuItem mi = sender as MenuItem;
            // The Tag is converted before any provider is taken, so a Tag that cannot be converted
            // throws out of the handler without opening a transaction.
            decimal optp = Convert.ToDecimal(mi.Tag);

            string error = string.Empty;
            string errorParams = string.Empty;

            bool goodResult = true;
            List<decimal> startedBankOperationList = new List<decimal>();
            string query = "BEGIN STATE_MACHINE.ExecuteOperation(:nOPTP,:nEMID,:nOFID,:nOWID,:dtODDT,:sError,:sErrorParams); END;";

            IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                lock (saveProvider)
                {
                    saveProvider.BeginTransaction();

                    // The service gets the operation value from the Tag together with the current
                    // user, workstation, department and operation date.
                    Internal.Service.RExecuteOperationService transService = new Internal.Service.RExecuteOperationService(optp, REnvironment.Current.User,
                            REnvironment.Current.Workstation, REnvironment.Current.Department, REnvironment.Current.OperDate);

                    transService.Execute(saveProvider);

                    error = transService.Error;
                    errorParams = transService.ErrorParams;
                    // As in ExecuteTransition, a null or empty Error from the service counts as
                    // success.
                    goodResult = string.IsNullOrEmpty(error);

                    if (goodResult)
                    {
                        // Reads the operations started by the executed operation before the
                        // transaction is committed.
                        query = "select ID from table (STATE_MACHINE.GetStartedOperationList)";

                        RBaseCommand command = new RBaseCommand(query);

                        using (var reader = saveProvider.ExecuteReader(command.SQL, command.Parameters))
                        {
                            while (reader.Read())
                            {
                                startedBankOperationList.Add(Convert.ToDecimal(reader[0]));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception replaces any service error with the SYS_ERROR code and the
                // exception message.
                goodResult = false;
                error = "SYS_ERROR";
                errorParams = ex.Message;
            }
            finally
            {
                // Commit or rollback follows the flag, and the provider is released afterwards on
                // both paths.
                if (goodResult)
                {
                    saveProvider.Commit();
                }
                else
                {
                    saveProvider.Rollback();
                }

                REnvironment.Current.SaveProviderPool.ReleaseProvider(saveProvider);
            }

            // Started operations are executed one by one, in the order the query returned their
            // IDs.
            if (goodResult)
            {
                foreach (decimal id in startedBankOperationList)
                {
                    IOperationEngineHelper helper = ServiceLocator.Instance.Resolve<IOperationEngineHelper>();
                    helper.ExecuteBankOperation(id);
                }
            }
            else
            {
                // On failure the error code and parameters are shown, and no started operation is
                // executed.
                RErrorCollection validateResults = new RErrorCollection(error, errorParams);
                REnvironment.Current.ValidateResultForm.ShowErrors(validateResults);
            }
        }
        #endregion
    }
}
