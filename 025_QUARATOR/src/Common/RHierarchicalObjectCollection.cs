/*
 * Keeps a collection of hierarchical objects in tree shape through loading and saving. The
 * property names come from a class attribute and are resolved by reflection against the first
 * item's runtime type. After a fill, OnCollectionFilled moves each item with a positive parent ID
 * into its parent's child collection, removes nested items from the top level, then sorts each
 * level by ordinal number. Save numbers and saves the top level, then numbers each child
 * collection, points it at its parent's ID and saves it, which recurses level by level. DoNew,
 * ListIDInitialize and ParentIDChildsInitialize walk the items to reset IDs, stamp a menu ID, or
 * stamp parent links.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using QUARATOR.Business.Core;

namespace QUARATOR.Common
{
    /// <summary>
    /// Описывает свойства для иерархической коллекции
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class, AllowMultiple = false)]
    public class RHierarchicalCollectionPropertiesAttribute : Attribute
    {
        /// <summary>
        /// Имя свойства содержащее вложенные объекты
        /// </summary>
        private string _ChildrenCollection;
        /// <summary>
        /// Имя свойства OrdinalNumber
        /// </summary>
        private string _OrdinalNumber;
        /// <summary>
        /// Имя свойства ParentID
        /// </summary>
        private string _ParentID;

        /// <summary>
        /// Конструктор простейшей структуры
        /// </summary>
        /// <param name="childrenCollection">Свойство для вложенных объектов</param>
        /// <param name="ordinalNumber">Свойство для порядкового номера</param>
        /// <param name="parentID">Свойство идентификатора родительского объекта</param>
        public RHierarchicalCollectionPropertiesAttribute(string childrenCollection, 
            string ordinalNumber, 
            string parentID)
            : base()
        {
            _ChildrenCollection = childrenCollection;
            _OrdinalNumber = ordinalNumber;
            _ParentID = parentID;
        }

        /// <summary>
        /// The two-argument form leaves OrdinalNumber null. OnCollectionFilled still enters its
        /// sort, because null differs from string.Empty, but ParentOrdinalNumberInfo stays null, so
        /// the sort leaves the order as it is.
        /// </summary>
        public RHierarchicalCollectionPropertiesAttribute(string childrenCollection,
            string parentID)
            : base()
        {
            _ChildrenCollection = childrenCollection;
            _ParentID = parentID;
        }

        /// <summary>
        /// Имя свойства содержащее вложенные объекты
        /// </summary>
        public string ChildrenCollection
        {
            get { return _ChildrenCollection; }
            set { _ChildrenCollection = value; }
        }
        
        /// <summary>
        /// Имя свойства OrdinalNumber
        /// </summary>
        public string OrdinalNumber
        {
            get { return _OrdinalNumber; }
            set { _OrdinalNumber = value; }
        }
        
        /// <summary>
        /// Имя свойства ParentID
        /// </summary>
        public string ParentID
        {
            get { return _ParentID; }
            set { _ParentID = value; }
        }
    }
    
    /// <summary>
    /// Иерархическая коллекция.
    /// </summary>
    /// <typeparam name="T">Тип коллекции</typeparam>
    public abstract class RHierarchicalObjectCollection<T> : RObjectCollection<T>
        where T : IObject
    {
        /// <summary>
        /// True - коллекция является иерархической
        /// </summary>
        private bool m_isHierarchicalCollection;

        /// <summary>
        /// Аттрибут иерархической коллекции
        /// </summary>
        private RHierarchicalCollectionPropertiesAttribute m_HierarchicalProp;
        
        /// <summary>
        /// Коллекция дочерних объектов
        /// </summary>        
        private PropertyInfo m_parentChildrenInfo;

        /// <summary>
        /// Свойство порядкого номера
        /// </summary>
        private PropertyInfo m_parentOrdinalNumberInfo;

        /// <summary>
        /// Ссылка на родительский объект
        /// </summary>
        private PropertyInfo m_parentIdInfo;
        
        /// <summary>
        /// Тип коллекции
        /// </summary>
        public Type ItemType
        {
            get
            {
                // Taken from the first element, so it only works while the collection has at least
                // one item. Each PropertyInfo below is resolved against this type and then used on
                // every item, so all items are assumed to share it.
                return this[0].GetType();
            }
        }

        /// <summary>
        /// Коллекция дочерних объектов
        /// </summary>
        public PropertyInfo ParentChildrenInfo
        {
            get
            {
                // Resolved once and cached; unlike RHierarchicalObject, an empty
                // ChildrenCollection name throws RGeneralException instead of yielding null.
                if (m_parentChildrenInfo == null)
                {
                    if (m_HierarchicalProp.ChildrenCollection != string.Empty)
                    {
                        m_parentChildrenInfo = ItemType.GetProperty(m_HierarchicalProp.ChildrenCollection);
                    }
                    else
                    {
                        throw new RGeneralException("Свойство коллекции дочерних элементов - ChildrenCollection - не установлено.");
                    }
                }

                return m_parentChildrenInfo;    
            }
            set
            {
                m_parentChildrenInfo = value;
            }
        }

        /// <summary>
        /// Свойство порядкового номера
        /// </summary>
        public PropertyInfo ParentOrdinalNumberInfo
        {
            get
            {
                // The ordinal property is optional: without a name it stays null, Save skips
                // numbering, and sorting leaves the order unchanged.
                if (m_parentOrdinalNumberInfo == null
                    && !string.IsNullOrEmpty(m_HierarchicalProp.OrdinalNumber))
                {
                    m_parentOrdinalNumberInfo = ItemType.GetProperty(m_HierarchicalProp.OrdinalNumber);
                }

                return m_parentOrdinalNumberInfo;
            }
            set
            {
                m_parentOrdinalNumberInfo = value;
            }
        }

        /// <summary>
        /// Ссылка на родительский объект
        /// </summary>
        public PropertyInfo ParentIdInfo
        {
            get
            {
                // The parent-ID name is required: an empty name throws RGeneralException, so
                // OnCollectionFilled fails on any non-empty hierarchical fill without it.
                if (m_parentIdInfo == null)
                {
                    if (m_HierarchicalProp.ParentID != string.Empty)
                    {
                        m_parentIdInfo = ItemType.GetProperty(m_HierarchicalProp.ParentID);
                    }
                    else
                    {
                        throw new RGeneralException("Свойство идентификатор родителя - ParentID - не установлено.");
                    }
                }

                return m_parentIdInfo;
            }
            set
            {
                m_parentIdInfo = value;
            }
        }

        /// <summary>
        /// True - возможность иерархического представления
        /// </summary>
        public bool IsHierarchicalCollection
        {
            // Set to true by the constructor; when false, OnCollectionFilled skips regrouping but
            // still runs its ordinal check and the base call.
            get { return m_isHierarchicalCollection; }
            set { m_isHierarchicalCollection = value; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RHierarchicalObjectCollection()
            : base()
        {
            // Reads the attribute from the concrete subclass only, because inherit is false;
            // without one, m_HierarchicalProp stays null.
            object[] attribs = GetType().GetCustomAttributes(typeof(RHierarchicalCollectionPropertiesAttribute), false);
            if (attribs.Length > 0)
            {
                m_HierarchicalProp = (RHierarchicalCollectionPropertiesAttribute)attribs[0];
            }

            m_isHierarchicalCollection = true;
        }

        /// <summary>
        /// Событие вызываемое после заполнения коллекции
        /// </summary>
        /// <param name="ex">Аргумент события</param>
        protected override void OnCollectionFilled(ExceptionEventArgs ex)
        {
            // Regrouping runs only for a hierarchical, non-empty collection; the ordinal check and
            // base.OnCollectionFilled below run in every case.
            if (m_isHierarchicalCollection && this.Count > 0)
            {
                bool itemsMoved = false;
                bool hasItemsWithChildrens = false;

                // Определяем наличие деревьев
                foreach (T item in this)
                {
			            // First pass: checks whether any item already has a non-empty child
			            // collection, meaning the data arrived as trees rather than as a flat
			            // list.
			            RObjectCollection<T> children = (RObjectCollection<T>)ParentChildrenInfo.GetValue(item, null);
			            if(children != null && children.Count > 0)
			            {
			                hasItemsWithChildrens = true;
			                break;
			            }
                }
                
                // Если в коллекции нaходятся один или несколько иерархических объектов,
                // то переносим подчиненные объекты в соответствующие коллекции родительских объектов.
                foreach (T item in this)
                {
                    // An item whose parent ID reads as null is treated as top level, with -1.
                    object ParentID = ParentIdInfo == null ? null : ParentIdInfo.GetValue(item, null);
                    decimal _parentID = (ParentID == null ? -1 : (decimal)ParentID);
                    if (ParentOrdinalNumberInfo != null)
                    {
                        object OrdinalNumber = ParentOrdinalNumberInfo.GetValue(item, null);
                    }

                    //Если ParentID > 0 и в коллекции нету элементов с деревом
                    if(_parentID > 0)
                    {
                        // Flat data: the item is appended to the child collection of the first
                        // item whose ID equals its parent ID, found by a linear search. Example: A
                        // (ID 1, parent 0), B (ID 2, parent 1) and C (ID 3, parent 2) give
                        // A.children = [B] and B.children = [C]. Each child collection is the same
                        // object wherever its owner sits, so the chain A, B, C forms in one pass
                        // in any input order.
                        if(!hasItemsWithChildrens)
                        {
                          foreach (T parentItem in this)
                          {
                             RObjectCollection<T> children = (RObjectCollection<T>)ParentChildrenInfo.GetValue(parentItem, null);
                             if (parentItem.ID == _parentID)
                             {
                                 children.Add(item);
                                 itemsMoved = true;
                                 break;
                             }
                          }
                       }
                    }
                    else if (hasItemsWithChildrens)
                    {
                        itemsMoved = true;
                        break;
                    }
                }
                
                // Если нужно перенести элементы с вложенностью, то удаляем элементы
                // верхнего уровня.
                if (itemsMoved)
                {
                    // Removal pass: i starts at 1 and reads this[i - 1]. After a removal, i is
                    // decremented so the element that slid into that slot is checked next.
                    // Example: [A, B, C] with B and C nested; i=1 keeps A, i=2 removes B, leaving
                    // [A, C]; i drops back to 1, then rises to 2, and C is removed.
                    for (int i = 1; i <= this.Count; i++)
                    {
                        T item = this[i - 1];

                        // Если объект подчиненый 
                        decimal _parentID = (decimal)(ParentIdInfo.GetValue(item, null) ?? -1m);
                        if (_parentID > 0)
                        {
                            this.Remove(item);
                            i--;
                        }
                    }
                }
                
            }

			// Если задано свойство порядкового номера, то 
			// сортируем иерархическую коллекцию в соответствии с ним
			if (m_HierarchicalProp.OrdinalNumber != string.Empty)
			{
			    // Sorting runs after regrouping, so the child collections filled above are sorted
			    // too.
			    SortHierarhicalCollection(this);
			}
			
			base.OnCollectionFilled (ex);
        }

        /// <summary>
        /// Сортировка иерархической коллекции
        /// </summary>
        /// <param name="coll">Иерархическая коллекция</param>
        private void SortHierarhicalCollection(RObjectCollection<T> coll)
        {
            // Sorts this level in place, then recurses into each item's child collection, so every
            // depth is ordered; a null child collection ends that branch.
            SortOrderedCollection(coll); 

            foreach (T item in coll)
            {
                RObjectCollection<T> children = (RObjectCollection<T>)ParentChildrenInfo.GetValue(item, null);
                if (children != null)
                {
                    SortHierarhicalCollection(children);
                }
            }

        }

        /// <summary>
        /// Сортировка линейной коллекции
        /// </summary>
        /// <param name="coll">Линейная коллекция</param>
        /// <returns>Отсортированную по порядковому номеру коллекцию</returns>
        private RObjectCollection<T> SortOrderedCollection(RObjectCollection<T> coll)
        {
            if (coll != null && coll.Count > 1)
            {
                // Adjacent-swap sort: when the left ordinal is larger, Move(i, i + 1) moves that
                // item one place right and the scan steps back one place; otherwise the scan
                // advances. Equal ordinals never move, so ties keep their order. Example: [3, 1,
                // 2] becomes [1, 3, 2] at i=0. At i=1 it becomes [1, 2, 3] and the scan steps back
                // to 0, then runs on until i reaches Count - 1.
                for (int i = 0; i < coll.Count - 1; )
                {
                    try
                    {
                        T firstItem = (T)coll[i];
                        T nextItem = (T)coll[i + 1];

                        decimal first = (decimal)(ParentOrdinalNumberInfo == null ? null : ParentOrdinalNumberInfo.GetValue(firstItem, null));
                        decimal next  = (decimal)(ParentOrdinalNumberInfo == null ? null : ParentOrdinalNumberInfo.GetValue(nextItem, null));

                        if (first > next)
                        {
                            coll.Move(i, i + 1);
                            if (i > 0)
                            {
                                i--;
                            }
                        }
                        else
                        {
                            i++;
                        }
                    }
                    catch
                    {
                        // A pair whose ordinal cannot be read or unboxed as decimal throws inside
                        // the try and is stepped over, so those items keep their relative
                        // position.
                        i++;
                    }
                }
            }
            return coll;
        }

        /// <summary>
        /// Top-level items are numbered 1, 2, 3 in their current order before base.Save writes
        /// them. The parameter must keep the name provider, because RHierarchicalObject finds Save
        /// by reflection using that name.
        /// </summary>
        public override void Save(IRSaveProvider provider)
        {
            
            int ordinalNumber = 1;
            // Заполняем порядковые номера только для 1-его уровня вложенности
            foreach (IObject iItem in this)
            {
                if (ParentOrdinalNumberInfo != null)
                {
                    // Заполняем порядковый номер
                    ParentOrdinalNumberInfo.SetValue(iItem, (decimal)(ordinalNumber++), null);
                }
            }

            // The top level is saved before the children are touched, so each iItem.ID used below
            // as a child's parent ID is the value after saving.
            base.Save(provider);

            foreach (IObject iItem in this)
            {
                if (ItemType != null)
                {
                    // For each item with children, the children are numbered 1 to m, their
                    // parent-ID property is pointed at the item's ID, and they are saved. Save is
                    // virtual, so a child collection of this class runs this method again for its
                    // own children, saving the tree level by level.
                    RObjectCollection<T> children = (RObjectCollection<T>)ParentChildrenInfo.GetValue(iItem, null);
                    if(children != null && children.Count > 0)
                    {
                        int i = 1;
				        foreach(T item in children)
				        {
					        if(ParentOrdinalNumberInfo != null)
					        {
						        ParentOrdinalNumberInfo.SetValue(item, (decimal)(i++), null);
					        }
					        ParentIdInfo.SetValue(item, iItem.ID, null);
				        }

				        children.Save(provider);
				    }
                }
            }
        }

        /// <summary>
        /// Новый объект
        /// </summary>   
        public virtual void DoNew()
        {
            // Marks every item in the subtree as new with ID -1, depth first; IsSaveCopyMode is
            // true only while the item's own children are being reset. Items must derive from
            // RHierarchicalObject for the cast to succeed.
            foreach (T item in this)
            {
                RHierarchicalObject newItem = item as RHierarchicalObject;
                newItem.IsSaveCopyMode = true;
                newItem.New = true;
                newItem.ID = -1;

                RHierarchicalObjectCollection<T> children = (RHierarchicalObjectCollection<T>)newItem.ParentChildrenInfo.GetValue(newItem, null);
                if (children != null)
                {
                    children.DoNew();
                }
                newItem.IsSaveCopyMode = false;
            }
        }

        /// <summary>
        /// RHierarchicalObject.VirtSave calls this by name through reflection, so its name and
        /// single decimal parameter must not change. It writes the given value into each item's
        /// menu-ID property, where one is named, and recurses through every child collection.
        /// </summary>
        public void ListIDInitialize(decimal IdNamedListOfChoice)
        {
            foreach (T item in this)
            {
                RHierarchicalObject newItem = item as RHierarchicalObject;
                if (newItem.MenuIdInfo != null)
                {
                    newItem.MenuIdInfo.SetValue(item, IdNamedListOfChoice, null);
                }
                RHierarchicalObjectCollection<T> children = (RHierarchicalObjectCollection<T>)newItem.ParentChildrenInfo.GetValue(item, null);
                children.ListIDInitialize(IdNamedListOfChoice);
            }
        }

        /// <summary>
        /// RHierarchicalObject.VirtSave also calls this by name, passing the parent's ID after the
        /// parent was saved. It works on this level only: items are numbered 1 to n in their
        /// current order, and each gets ParentID as its parent reference.
        /// </summary>
        public void ParentIDChildsInitialize(decimal ParentID)
        {            
            int ordinalNumber = 1;
            // Заполняем порядковые номера только для 1-его уровня вложенности
            foreach (IObject iItem in this)
            {
                if (ItemType != null)
                {
                    if (ParentOrdinalNumberInfo != null)
                    {
                        // Заполняем порядковый номер
                        ParentOrdinalNumberInfo.SetValue(iItem, (decimal)(ordinalNumber++), null);
                    }

                    // Заполняем ссылку на родительский объект
                    ParentIdInfo.SetValue(iItem, ParentID, null);
                }
            }

        }
    }
}
