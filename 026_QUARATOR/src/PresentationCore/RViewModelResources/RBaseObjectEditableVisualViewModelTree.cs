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
    ///  Базовый класс представления дерева меню на VM, абстракция контрола с возможностью редактирования элементов и содержимого меню.
    /// </summary>
    public class RBaseObjectEditableVisualViewModelTree<T1,A1>: RBaseEditableVisualViewModelTree 
        where T1 : RHierarchicalObject, new()
        where A1 : RBaseVisualViewModelTreeItemWithObject, new()
    {
        #region Properties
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
                    if (m_childrenCollection != null)
                    {
                        m_childrenCollection.Load();
                        // The collection is loaded only on the first read; after that the cached
                        // m_menuActioned is returned until it is replaced through the setter.
                        foreach (T1 mi in m_childrenCollection)
                        {
                            bind(mi, null, m_menuActioned);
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

        #endregion Properties
        #region Fields
        /// <summary>
        /// Типизированный корневой объект модели, который по иерархии содержит дочерние объекты.
        /// </summary>
        protected RObjectCollection<T1> m_childrenCollection = null;
        #endregion Fields
        #region Constructors
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RBaseObjectEditableVisualViewModelTree():base()
        {
        }
        /// <summary>
        /// Конструктор с id меню.
        /// </summary>
        /// <param name="MenuID">Id меню.</param>
        public RBaseObjectEditableVisualViewModelTree(decimal MenuID)
            : this()
        {
            this.m_MenuID = MenuID;
        }
        /// <summary>
        /// Конструктор с командой действия над выбранным элементом меню.
        /// </summary>
        /// <param name="command">Команда выбранного элемента.</param>
        public RBaseObjectEditableVisualViewModelTree(ICommand command)
            : this()
        {
            this.ActionCommand = command;
        }
        /// <summary>
        /// Конструктор с id меню и с командой действия над выбранным элементом меню.
        /// </summary>
        /// <param name="MenuID">Id меню.</param>
        /// <param name="command">Команда выбранного элемента.</param>
        public RBaseObjectEditableVisualViewModelTree(decimal MenuID, ICommand command)
            : this(command)
        {
            this.m_MenuID = MenuID;
        }
        /// <summary>
        /// Конструктор с иерархической коллекцией объектов и с командой действия над выбранным элементом меню.
        /// </summary>
        /// <param name="hierColl">Иерархическая коллекция объектов.</param>
        /// <param name="command">Команда выбранного элемента.</param>
        public RBaseObjectEditableVisualViewModelTree(RHierarchicalObjectCollection<T1> hierColl, ICommand command)
            : this(command)
        {
            this.m_childrenCollection = hierColl;
        }
        #endregion Constructors
        #region Methods
        /// <summary>
        /// Метод для построения элемента меню с объектом.
        /// </summary>
        protected virtual void bind(T1 mi, RBaseVisualViewModelTreeItemWithObject parentActionMi, ObservableCollection<IViewModelMenuItem> list)
        {
            try
            {
                A1 actMi = new A1();
                actMi.Item = mi;
                actMi.Parent = parentActionMi;
                actMi.ItemCommand = this.ActionCommand;
                list.Add(actMi);
                // Children are read by reflection from the property given in ParentChildrenInfo,
                // so that property must hold an RObjectCollection<T1>.
                RObjectCollection<T1>  colObj = (RObjectCollection<T1>)mi.ParentChildrenInfo.GetValue(mi, null);
                if(colObj != null && colObj.Count >0)
                {
                // Leaves keep ChildrenItems null, which is why the other tree operations check for
                // null before they use it.
                actMi.ChildrenItems = new ObservableCollection<IViewModelMenuItem>();
                    foreach (T1 menuitem in colObj)
                    {
                        bind(menuitem, actMi, actMi.ChildrenItems);
                    }
                }
               
            }
            catch (Exception e)
            {
                // Any failure, including one deeper in the recursion, is wrapped again with the ID
                // of this level, so the message nests one ID for each level.
                throw new RGeneralException("Ошибка метода bind класса RBaseObjectEditableVisualViewModelTree , id=" + mi.ID + " : " + e.Message.ToString());
            }
        }
        /// <summary>
        /// Удалить элемент.
        /// </summary>
        /// <param name="curItem">выделенный элемент.</param>
        public override void DeleteElementObject(RBaseVisualViewModelTreeItem curItem)
        {
            try
            {
                RBaseVisualViewModelTreeItemWithObject mi = curItem as RBaseVisualViewModelTreeItemWithObject;
                // Deletion only marks the object; it is removed from storage by the next
                // SaveMenuObject. New is cleared because the object is marked deleted.
                mi.Item.Deleted = true;
                mi.Item.New = false;
            }
            catch (Exception e)
            {
                // A non-object item makes the cast null, so building this message throws
                // NullReferenceException instead of the wrapped error.
                throw new RGeneralException("Ошибка метода DeleteElementObject класса RBaseObjectEditableVisualViewModelTree , id=" + (curItem as RBaseVisualViewModelTreeItemWithObject).ID + " : " + e.Message.ToString());
            }
        }
        /// <summary>
        /// Сохранить в БД типизированную версию контрола.
        /// </summary>
        public virtual void SaveMenu()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            SaveMenuObject(provider);
        }
        /// <summary>
        /// Сохранить в БД типизированную версию контрола через указанный провайдер.
        /// </summary>
        public virtual void SaveMenuObject(IRSaveProvider provider)
        {
            try
            {
                // As in DeleteMenuObject, a failure here calls Rollback and then wraps
                // the exception.
                provider.BeginTransaction(provider.ScriptState);
                // Marked-deleted, new and changed objects in the hierarchy are all written within
                // this one transaction.
                m_childrenCollection.Save(provider);
                provider.Commit();
            }
            catch(Exception ex)
            {
                provider.Rollback();
                throw new RGeneralException("Ошибка сохранения списка объектов.", "", ex);
            }
        }
        /// <summary>
        /// Сохранить в БД типизированную версию контрола через указанный провайдер в конкретном скрипт состоянии.
        /// </summary>
        public virtual void SaveMenuObject(IRSaveProvider provider, IScriptState scriptState)
        {
            try
            {
                provider.BeginTransaction(scriptState);
                m_childrenCollection.Save(provider);
                provider.Commit();
            }
            catch(Exception ex)
            {
                provider.Rollback();
                throw new RGeneralException("Ошибка сохранения списка объектов.", "", ex);
            }
        }
        #endregion Methods
    }
}
