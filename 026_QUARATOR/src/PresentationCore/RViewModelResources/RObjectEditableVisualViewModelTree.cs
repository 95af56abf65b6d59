using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.PresentationCore.RViewModelResources
{
    /// <summary>
    ///  Базовый класс представления дерева меню на VM, абстракция контрола с возможностью 
    ///  редактирования элементов и содержимого меню.
    /// </summary>
    public class RObjectEditableVisualViewModelTree<T1,T3,A1> : RBaseObjectEditableVisualViewModelTree<T1,A1>
        where T1 : RHierarchicalObject, new()
        where T3 : RHierarchicalObject, new()
        where A1 : RBaseVisualViewModelTreeItemWithObject, new()
    {
        /// <summary>
        /// Тип меню.
        /// </summary>
        protected decimal m_MenuType;

        /// <summary>
        /// Получить или задать тип меню .
        /// </summary>
        public decimal MenuType
        {
            get
            {
                return m_MenuType;
            }
            set
            {
                m_MenuType = value;
            }
        }
        /// <summary>
        /// Построенное меню.
        /// </summary>
        public override ObservableCollection<IViewModelMenuItem> ObservableMenu
        {
            get
            {
                if (m_menuActioned == null)
                {
                    m_menuActioned = new ObservableCollection<IViewModelMenuItem>();
                    // Menu IDs 0 and above and -2 and below load the tree, while -1 gives an empty
                    // tree. SaveMenuObjectAsCopy uses -1 to mark an unsaved copy.
                    if (m_MenuID >= 0 || m_MenuID <= -2)
                    {
                        RObjectCollection<T1> typCmnt = (RObjectCollection<T1>)(Menu.ParentChildrenInfo.GetValue(Menu, null));
                        // Saving goes through m_childrenCollection, so it has to point at the same
                        // collection the view items are built from.
                        m_childrenCollection =(typCmnt) as RHierarchicalObjectCollection<T1>;
                        foreach (T1 miCol in typCmnt)
                        {
                            bind(miCol, null, m_menuActioned);
                        }
                    }
                }
                return m_menuActioned;
            }
            set
            {
                m_menuActioned = value;
                this.RaisePropertyChanged("ObservableMenu");
            }
        }
        /// <summary>
        /// Объект меню.
        /// </summary>
        public virtual T3 Menu
        {
            get
            {
                if (m_Menu == null)
                {
                    //Типизированное меню в его виджетизированной форме
                    m_Menu =(T3) new T3();
                    m_Menu.ID = m_MenuID;
                    // IDs of zero or below mark a menu not yet stored, so saving inserts it rather
                    // than updating it.
                    if (m_MenuID <= 0)
                    {
                        m_Menu.New = true;
                    }
                    RObjectCollection<T1> coll = (RObjectCollection<T1>)(m_Menu.ParentChildrenInfo.GetValue(m_Menu, null));
                    if(coll !=null)
                    {  coll.Load(); }
                    // The loaded collection is written back into the same property it was read
                    // from.
                    m_Menu.ParentChildrenInfo.SetValue(m_Menu, coll, null);
                }
                return m_Menu;
            }
            set
            {
                m_Menu = value;
            }
        }
        #region Fields
        /// <summary>
        /// Объект представляющий виджетизированную версию меню.
        /// </summary>
        protected T3 m_Menu = null;
        #endregion Fields
        #region Constructors

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RObjectEditableVisualViewModelTree()
            : base()
        {
        }
        /// <summary>
        /// Конструктор контрола с заранее определенным идентификатором меню.
        /// </summary>
        public RObjectEditableVisualViewModelTree(decimal MenuID): this()
        {
            m_MenuID = MenuID;
        }
        /// <summary>
        /// Конструктор контрола с определенной командой
        /// </summary>
        public RObjectEditableVisualViewModelTree(ICommand command)
            : this()
        {
            this.ActionCommand = command;
        }
        /// <summary>
        /// Конструктор контрола с определенной командой и заранее определенным идентификатором меню.
        /// </summary>
        public RObjectEditableVisualViewModelTree(decimal MenuID, ICommand command)
            : this(command)
        {
            m_MenuID = MenuID;
        }
        #endregion Constructors
        #region Methods
        /// <summary>
        /// Удалить типизированную версию меню и созданного в контроле.
        /// </summary>
        public virtual void DeleteMenu()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            DeleteMenuObject(provider);
        }
        /// <summary>
        /// Удалить из БД типизированную версию меню и созданного в контроле.
        /// </summary>
        public virtual void DeleteMenu(IScriptState scriptState)
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            DeleteMenuObject(provider, scriptState);
        }

        /// <summary>
        /// Сохранить типизированную версию контрола.
        /// </summary>
        public virtual void SaveMenu()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            SaveMenuObject(provider);
        }
        /// <summary>
        /// Сохранить типизированную версию контрола как копию.
        /// </summary>
        public virtual void SaveMenuAsCopy()
        {
            // The copy is prepared first, making every object new with an ID of -1, so the save
            // that follows inserts new records rather than changing the source.
            SaveMenuObjectAsCopy();
            SaveMenu();
        }
        /// <summary>
        /// Сохранить типизированную версию контрола через скрипт операцию.
        /// </summary>
        public virtual void SaveMenu(IScriptState scriptState)
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            SaveMenuObject(provider, scriptState);
        }
        /// <summary>
        /// Сохранить типизированную версию контрола как копию через скрипт операцию.
        /// </summary>
        public virtual void SaveMenuAsCopy(IScriptState scriptState)
        {
            SaveMenuObjectAsCopy();
            SaveMenu(scriptState);
        }
        /// <summary>
        /// Удалить типизированную версию меню и созданного в контроле через указаний провайдер.
        /// </summary>
        public virtual void DeleteMenuObject(IRSaveProvider provider)
        {
            try
            {
                provider.BeginTransaction(null);
                Menu.Delete(provider);
                provider.Commit();
            }
            catch (Exception ex)
            {
                // Any failure in begin, delete or commit rolls the transaction back before the
                // error is rethrown.
                provider.Rollback();
                throw new RGeneralException("Ошибка удаления", ex);
            }
        }
        /// <summary>
        /// Удалить типизированную версию меню и созданного в контроле через указаний провайдер в конкретном скрипт состоянии.
        /// </summary>
        public virtual void DeleteMenuObject(IRSaveProvider provider, IScriptState scriptState)
        {
            try
            {
                provider.BeginTransaction(scriptState);
                Menu.Delete(provider);
                provider.Commit();
            }
            catch (Exception ex)
            {
                provider.Rollback();
                throw new RGeneralException("Ошибка удаления", ex);
            }
        }
        /// <summary>
        /// Подготовить типизированную версию контрола к сохранению как копии.
        /// </summary>
        public virtual void SaveMenuObjectAsCopy()
        {
            Menu.IsSaveCopyMode = true;
            Menu.New = true;
            Menu.ID = -1;
            RHierarchicalObjectCollection<T1> menuitems = (RHierarchicalObjectCollection<T1>)(Menu.ParentChildrenInfo.GetValue(Menu, null));
            // DoNew on the items is needed as well, so each child is also inserted as new with the
            // copy.
            if(menuitems != null) { menuitems.DoNew(); }
        }
        #endregion Methods
    }
}
