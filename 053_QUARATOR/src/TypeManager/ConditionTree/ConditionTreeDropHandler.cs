using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Reflection;

using QUARATOR.Wpf.DragDrop;
using QUARATOR.Wpf.DragDrop.Utilities;

using QUARATOR.Business.Core;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>
    /// Реализация правил перетаскивания для элементов дерева условий
    /// </summary>
    public class ConditionTreeDropHandler : IDropTarget
    {
        /// <summary>
        /// Работа с возможностью перетаскивания
        /// </summary>
        /// <param name="dropInfo">Информация о текущем перетаскивании</param>
        public virtual void DragOver(DropInfo dropInfo)
        {
            // The copy effect is set before the else-node checks, so every accepted drop shows as
            // a copy; the early returns below only skip the insert adorner.
            if (CanAcceptData(dropInfo))
            {
                dropInfo.Effects = DragDropEffects.Copy;

                // An else node being dragged keeps the copy effect but gets no insert adorner.
                RElseNode elseNode = dropInfo.Data as RElseNode;
                if (elseNode != null)
                { return; }

                RElseNode targetElseNode = dropInfo.TargetItem as RElseNode;
                RObjectNode dataObject = dropInfo.Data as RObjectNode;
                RNodeCollection nodeCollection = dropInfo.TargetCollection as RNodeCollection;

                // A drop onto an else node itself gets no insert adorner, whether or not that node
                // can take another child.
                if (TestObjectInElseNode(nodeCollection, targetElseNode, dataObject).HasValue)
                { return; }

                if (TestAddObjectNodeInElseNode(nodeCollection, targetElseNode, dataObject).HasValue)
                { return; }

                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert; //Встаить перед
            }
        }

        /// <summary>
        /// Деиствия по окончании перетаскивния
        /// </summary>
        /// <param name="dropInfo">Информация о перетаскивании</param>
        public virtual void Drop(DropInfo dropInfo)
        {
            RNodeCollection collection = dropInfo.TargetCollection as RNodeCollection;
            RConditionNode targetNode = dropInfo.TargetItem as RConditionNode;
            IBDObjectReference dataObject = dropInfo.Data as IBDObjectReference;
            RObjectNode dataObjectNode = dropInfo.Data as RObjectNode;
            RElseNode targetElseNode = dropInfo.TargetItem as RElseNode;
            
            // The checks run in a fixed order and each returns null when its pattern of target
            // collection, else node and dragged node does not match; true performs the drop, false
            // cancels it, and only null falls through to the next check.
            bool? res = TestObjectInElseNode(collection, targetElseNode, dataObjectNode);
            if (res == true)
            {
                // A plain object dropped onto the else node goes into that node's own children.
                targetElseNode.ChildNodes.AddResult(dataObject);
                return;
            }
            if (res == false)
            { return; }
            
            // A plain object dropped onto an else node while a target collection is also reported
            // is inserted at the drop position in that collection, not under the else node.
            res = TestObjectInsertInElseNode(collection, targetElseNode, dataObjectNode);
            if (res == true)
            {
                collection.InsertResult(dataObject, dropInfo.InsertIndex);
                return;
            }
            if (res == false)
            { return; }

            // This result is overwritten by the next line at once, so it has no effect here; the
            // same check is made again after the insert test.
            res = TestAddObjectNodeInElseNode(collection, targetElseNode, dataObjectNode);
            // An object node dropped into a collection with no else node as target is checked
            // against the parent's first or second child, depending on whether the collection
            // belongs to the else branch.
            res = TestInsertObjectNodeInElseNode(collection, targetElseNode, dataObjectNode, dropInfo);
            if (res == true)
            {
                collection.InsertResult(dataObjectNode.NodeObject, dropInfo.InsertIndex);
                dataObjectNode.Deleted = true;
                return;
            }
            if (res == false)
            { return; }

            res = TestAddObjectNodeInElseNode(collection, targetElseNode, dataObjectNode);
            if (res == true)
            {
                // Moving an object node onto an else node puts the wrapped object first among the
                // else children and marks the original node deleted instead of removing it.
                targetElseNode.ChildNodes.InsertResult(dataObjectNode.NodeObject, 0);
                dataObjectNode.Deleted = true;
                return;
            }
            if (res == false)
            { return; }

            // This last step only adds when no condition node is the target and the object is not
            // a variable description; a null result adds nothing.
            res = CanInsertObj(targetNode, dataObject, collection);
            if (res == false)
            { return; }
            if (res == true)
            {
                collection.AddResult(dataObject);
            }
        }

        /// <summary>
        /// Определить список для добавления и позицию, в которой должен быть вставлен элемент.
        /// </summary>
        /// <param name="dropInfo">Информация о перетаскивании</param>
        /// <param name="destinationList">В какой список будут помещён элемент</param>
        /// <param name="data">Перетаскиваемые данные</param>
        /// <returns>Индекс куда добавить объект</returns>
        private static int removeFrom(DropInfo dropInfo, out IList destinationList, out IEnumerable data)
        {
            // When the source list is the destination list, removing an item that sits before the
            // drop point shifts later items down by one. For example, dragging index 1 to insert
            // index 4 removes it and inserts at 3.
            int insertIndex = dropInfo.InsertIndex;
            destinationList = GetList(dropInfo.TargetCollection);
            data = ExtractData(dropInfo.Data);

            //Если это та же коллекция, удаляем её из источника.
            if (dropInfo.DragInfo.VisualSource == dropInfo.VisualTarget)
            {
                IList sourceList = GetList(dropInfo.DragInfo.SourceCollection);

                foreach (object obj in data)
                {
                    int index = sourceList.IndexOf(obj);
                    if (index != -1)
                    {
                        sourceList.RemoveAt(index);

                        //Корректирная вставки
                        if ((sourceList == destinationList) && (index < insertIndex))
                        { insertIndex--; }
                    }
                }
            }

            return insertIndex;
        }

        /// <summary>
        /// Пправила перетаскивания для дерева условий
        /// </summary>
        /// <param name="dropInfo">Информация о перетаскивании</param>
        internal static bool CanAcceptData(DropInfo dropInfo)
        {
            // A drag within one collection is decided here alone; it is allowed only when that
            // list holds more than one item.
            bool? commonTest = CommonCanAcceptData(dropInfo);
            if (commonTest != null)
            { return (bool)commonTest; }

            // Else nodes can never be dragged.
            RElseNode elseNode = dropInfo.Data as RElseNode;
            if (elseNode != null)
            { return false; }

            RElseNode targetElseNode = dropInfo.TargetItem as RElseNode;
            RConditionNode targetNode = dropInfo.TargetItem as RConditionNode;
            RObjectNode dataObjectNode = dropInfo.Data as RObjectNode;
            IBDObjectReference dataObject = dropInfo.Data as IBDObjectReference;
            RNodeCollection nodeCollection = dropInfo.TargetCollection as RNodeCollection;
            
            commonTest = TestObjectInElseNode(nodeCollection, targetElseNode, dataObjectNode);
            if (commonTest != null)
            { return (bool)commonTest; }

            commonTest = TestObjectInsertInElseNode(nodeCollection, targetElseNode, dataObjectNode);
            if (commonTest != null)
            { return (bool)commonTest; }

            commonTest = TestAddObjectNodeInElseNode(nodeCollection, targetElseNode, dataObjectNode);
            if (commonTest != null)
            { return (bool)commonTest; }

            commonTest = TestInsertObjectNodeInElseNode(nodeCollection, targetElseNode, dataObjectNode,dropInfo);
            if (commonTest != null)
            { return (bool)commonTest; }

            // A plain object dropped onto a condition node inside a collection is refused before
            // the general insert rule is reached.
            if (dataObject != null && nodeCollection != null && targetNode != null)
            { return false ;}
            
            commonTest = CanInsertObj(targetNode, dataObject, nodeCollection);
            // A null result from the last rule counts as a refusal.
            return (commonTest != null) && (bool)commonTest;
        }

        #region Проверки возможности перетаскивания

        /// <summary>
        /// Тест вставки объекта в коллекцию
        /// </summary>
        /// <param name="targetConditionNode">Условный уэел, если проверка проходит на нем</param>
        /// <param name="dataObject">Перетаскивоемый объект</param>
        /// <param name="targetNodeCollection">Коллекция, в которую добавляется объект</param>
        /// <returns></returns>
        private static bool? CanInsertObj(RConditionNode targetConditionNode, IBDObjectReference dataObject,
                                                                            RNodeCollection targetNodeCollection)
        {
            bool? res = null;
            if (dataObject != null && !(dataObject is RVariableDescription)
                                        && targetNodeCollection != null
                                            && targetConditionNode == null)
            { res = true; }
            
            return res;
        }

        /// <summary>
        /// Тест перетаскивания объекта в ветвь ELSE
        /// </summary>
        /// <param name="nodeCollection">Коллекция, в которую добавляется объект</param>
        /// <param name="targetElseNode">Элемент ELSE, в который добавляется объект</param>
        /// <param name="dataObjectNode">Перетаскиваемый объект</param>
        /// <returns></returns>
        private static bool? TestObjectInsertInElseNode(RNodeCollection nodeCollection, 
                                                RElseNode targetElseNode, 
                                                RObjectNode dataObjectNode)
        {
            if (nodeCollection != null && targetElseNode != null && dataObjectNode == null)
            { return targetElseNode.CanAdd; }
            return null;
        }

        /// <summary>
        /// Тест перетаскивания объекта на веду ELSE
        /// </summary>
        /// <param name="nodeCollection">Коллекция, в которую добавляется объект</param>
        /// <param name="elseNode">Элемент ELSE, в который добавляется объект</param>
        /// <param name="dataObjectNode">Перетаскиваемый объект</param>
        /// <returns></returns>
        private static bool? TestObjectInElseNode(RNodeCollection nodeCollection, 
                                                RElseNode elseNode, 
                                                RObjectNode dataObjectNode)
        {
            // The match needs no target collection, so it applies only when the pointer is on the
            // else node itself.
            if (nodeCollection == null && elseNode != null && dataObjectNode == null)
            { return elseNode.CanAdd; }
            return null;
        }

        /// <summary>
        /// Тест перемещения объекта-итема в ветвь ELSE
        /// </summary>
        /// <param name="targetNodeCollection">Коллекция, в которую добавляется объект</param>
        /// <param name="targetElseNode">Элемент ELSE, в который добавляется объект</param>
        /// <param name="objectNode">Перемещаемый объект</param>
        /// <returns></returns>
        private static bool? TestAddObjectNodeInElseNode(RNodeCollection targetNodeCollection, RElseNode targetElseNode, RObjectNode objectNode)
        {
            if (targetNodeCollection == null
                && targetElseNode != null
                && objectNode != null)
            {
                return targetElseNode.CanAdd;
            }

            return null;
        }

        /// <summary>
        /// Тест перемещения объекта-итема в ветвь ELSE
        /// </summary>
        /// <param name="targetNodeCollection">Коллекция, в которую добавляется объект</param>
        /// <param name="targetElseNode">Элемент ELSE, в который добавляется объект</param>
        /// <param name="objectNode">Перемещаемый объект</param>
        /// <returns></returns>
        private static bool? TestInsertObjectNodeInElseNode(RNodeCollection targetNodeCollection, 
                                                            RElseNode targetElseNode, 
                                                            RObjectNode objectNode,
                                                            DropInfo data)
        {
            if (targetNodeCollection != null
                && targetElseNode == null
                && objectNode != null)
            {
                // For an ordinary collection the first child of the parent decides; for an else
                // collection the second child decides. If the parent has one child or fewer, the
                // else case stays null and the check passes on to the next rule.
                if (!targetNodeCollection.IsElseNodeColection)
                {
                    return targetNodeCollection.ParentNode.ChildNodes[0].CanAdd;
                }
                else
                {
                    if (targetNodeCollection.ParentNode.ChildNodes.Count > 1)
                    {
                        return targetNodeCollection.ParentNode.ChildNodes[1].CanAdd;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Тест на перетаскивание в любом случае
        /// </summary>
        /// <param name="dropInfo">Информация о перетаскивании</param>
        /// <returns></returns>
        private static bool? CommonCanAcceptData(DropInfo dropInfo)
        {
            //Внутренние перетаскивания
            if (dropInfo.DragInfo != null && dropInfo.DragInfo.SourceCollection != null &&
               dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection)
            {
                IList list = GetList(dropInfo.TargetCollection);
                // A single-item list gives no place to move to, so an internal drag is refused.
                return (list != null) && (list.Count) > 1;
            }

            //Внешние перетаскивания не из коллекций
            if (dropInfo.DragInfo == null
                || dropInfo.DragInfo.SourceCollection is ItemCollection)
            {
                return false;
            }

            return null;
        }

        #endregion

        #region Утлиты

        /// <summary>
        /// Преобразовать выбранные объекты в IEnumerable
        /// </summary>
        protected static IEnumerable ExtractData(object data)
        {
            // A string is enumerable as characters, so it is wrapped as one item like any other
            // single object.
            if (data is IEnumerable && !(data is string))
            {
                return (IEnumerable)data;
            }
            else
            {
                return Enumerable.Repeat(data, 1);
            }
        }

        /// <summary>
        /// Получить лестинг элемента
        /// </summary>
        /// <param name="enumerable">Элемент</param>
        /// <returns>Листинг</returns>
        protected static IList GetList(IEnumerable enumerable)
        {
            if (enumerable is ICollectionView)
            {
                // For a view, the underlying source list is used so that indices and removals
                // apply to the real data.
                return ((ICollectionView)enumerable).SourceCollection as IList;
            }
            else
            {
                return enumerable as IList;
            }
        }

        /// <summary>
        /// Определить является ли элемент ChildOf для родительского
        /// </summary>
        /// <param name="targetItem">Целевой элемент</param>
        /// <param name="sourceItem">Родительский элемент</param>
        /// <returns></returns>
        protected static bool IsChildOf(UIElement targetItem, UIElement sourceItem)
        {
            //Идём вверх по дереву
            for (ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(targetItem);
                itemsControl != null;
                itemsControl = ItemsControl.ItemsControlFromItemContainer(itemsControl))
            {
                if (itemsControl == sourceItem)
                { return true; }
            }

            return false;
        }

        /// <summary>
        /// Определить возможность перетаскивания
        /// </summary>
        /// <param name="target">Перетаскиваемый объект</param>
        /// <param name="data">Данные в который перетаскиваетя</param>
        /// <returns><c>True</c> - подходящие типы, иначе <c>False</c>.</returns>
        protected static bool TestCompatibleTypes(IEnumerable target, object data)
        {
            Type targetType = target.GetType();

            // Looking for a general collection?
            if (targetType == typeof(RNodeCollection) && data.GetType() == typeof(RElseNode))
            { return false; }

            if (targetType == typeof(RNodeCollection) && data is IObject && !(data is RBaseConditionTreeNode))
            { return true; }

            RElseNode enode = null;
            // Only the last element is kept, so this is true only when the collection ends with an
            // else node.
            foreach(object e in target)
            { enode = e as RElseNode; }
            if (enode != null)
            { return true; }

            // See if this is a list<t>
            TypeFilter filter = (t, o) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>);
            Type[] types = target.GetType().FindInterfaces(filter, null);

            IEnumerable<Type> supportedInterfaces = from i in types select i.GetGenericArguments().Single();

            // Data is accepted when its common base class fits one of the IEnumerable<T> element
            // types the target implements.
            if (supportedInterfaces.Count() > 0)
            {
                Type dataType = TypeUtilities.GetCommonBaseClass(ExtractData(data));
                return supportedInterfaces.Any(t => t.IsAssignableFrom(dataType));
            }

            if (target is IList)
            { return true; }

            return false;
        }

        #endregion
    }
}
