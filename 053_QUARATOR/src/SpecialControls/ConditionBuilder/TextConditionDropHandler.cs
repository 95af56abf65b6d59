/*
 * Lets variables and variable descriptions be dropped into an RFunction's argument list. DragOver
 * asks CanAcceptData and shows a copy cursor when it agrees. Drop checks again with TestFunct,
 * then inserts or appends the dropped item at the drop's InsertIndex using the function's own
 * CanInsertArg, InsertArg and AddArg. A dragged CollectionViewGroup is first unwrapped to the
 * object in its non-public SeedItem member. Drops from other collections go through TestFunct, so
 * its rules decide what may land there.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Common;
using QUARATOR.TypeManager.Common;
using QUARATOR.Wpf.DragDrop;

using DragDropEffects = System.Windows.DragDropEffects;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
    public class TextConditionDropHandler : DefaultDropHandler
    {
        /// <summary>
        /// Окончательное присоединение перетаскиваемого компонента в функцию
        /// </summary>
        /// <param name="dropInfo">Информация  перетаскивании</param>
        public override void Drop(DropInfo dropInfo)
        {
            // The test is run again at drop time, so nothing is inserted unless TestFunct accepts
            // the current target, data and index.
            if (TestFunct(dropInfo))
            {
                RFunction rFunction = dropInfo.TargetItem as RFunction;
                var o = dropInfo.Data;
                if (o is CollectionViewGroup)
                {
                    o = ObjectHelper.GetObjectSubItem(o, "SeedItem", BindingFlags.Instance | BindingFlags.NonPublic);
                    // If the group yields no seed item, the drop is ignored.
                    if (o == null) { return; }
                }
                // RVariable is tested first, so an object that is an RVariable never reaches the
                // description branch.
                RVariable var = o as RVariable;
                if (rFunction != null)
                {
                    if (var != null)
                    {
                        if (rFunction.CanInsertArg(var, dropInfo.InsertIndex))
                        {
                            rFunction.InsertArg(var, dropInfo.InsertIndex, false);
                        }
                    }
                    else
                    {
                        RVariableDescription rVarD = o as RVariableDescription;
                        if (rVarD != null)
                        {
                            // An index at or past the end appends with AddArg; TestFunct has
                            // already checked CanAddArg for this case. Example: with 2 arguments
                            // and InsertIndex 2, the description becomes the third argument.
                            if (rFunction.Arguments.Count <= dropInfo.InsertIndex)
                            {
                                rFunction.AddArg(rVarD);
                            }
                            else
                            {
                                if (rFunction.CanInsertArg(rVarD, dropInfo.InsertIndex))
                                {
                                    rFunction.InsertArg(rVarD, dropInfo.InsertIndex, false);
                                }
                            }
                        }
                    }
                }
            }
        }

        #region Static Methods
        /// <summary>
        /// Check if we can accept data or not  
        /// </summary>
        /// <param name="dropInfo">Drop info to check</param>
        /// <returns>Can we accept data or not</returns>
        protected static bool CanAcceptData(DropInfo dropInfo)
        {
            // For a drag within the same collection, acceptance depends only on GetList finding a
            // list behind the target collection; TestFunct is not consulted.
            if (dropInfo.DragInfo != null && dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection)
            {
                var list = GetList(dropInfo.TargetCollection);
                return list != null;
            }
            else
            {
                // A drop from outside needs drag info, and a source that is a control's
                // ItemCollection is refused; everything else is judged by TestFunct.
                if (dropInfo.DragInfo == null || dropInfo.DragInfo.SourceCollection is System.Windows.Controls.ItemCollection)
                    return false;
                else
                {
                   return TestFunct(dropInfo);
                }
            }
        }
        /// <summary>
        /// Returns true only when the target item is an RFunction and the unwrapped data is an
        /// RVariable or RVariableDescription that the function's Can methods accept at InsertIndex.
        /// Any other data, including null, returns false.
        /// </summary>
        private static bool TestFunct(DropInfo dropInfo)
        {
            RFunction rFunction = dropInfo.TargetItem as RFunction;
            var o = dropInfo.Data;
            if (o is CollectionViewGroup)
            {
                o = ObjectHelper.GetObjectSubItem(o, "SeedItem", BindingFlags.Instance | BindingFlags.NonPublic);
                if (o == null) { return false; }
            }
            RVariable var = o as RVariable;
            if (rFunction != null)
            {
                if (var != null)
                {
                    if (rFunction.CanInsertArg(var, dropInfo.InsertIndex))
                    {
                        return true;
                    }
                }
                else
                {
                    RVariableDescription rVarD = o as RVariableDescription;
                    if (rVarD != null)
                    {
                        // For a description, an index at or past the argument count is judged by
                        // CanAddArg. For example, with 2 arguments, indexes 2 and 3 go this
                        // way.
                        if (rFunction.Arguments.Count <= dropInfo.InsertIndex)
                        {
                            return rFunction.CanAddArg(rVarD);
                        }
                        else
                        {
                            // Inside the argument list, a description is accepted if it can be
                            // inserted at InsertIndex or, failing that, if it can replace the
                            // argument at that index.
                            if (rFunction.CanInsertArg(rVarD, dropInfo.InsertIndex))
                            {
                                return true;
                            }
                            else
                            {
                                if (rFunction.CanReplaceArg(rVarD, dropInfo.InsertIndex))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Событие при перетаскивании перетаскивании
        /// </summary>
        /// <param name="dropInfo">Информация  перетаскивании</param>
        public override void DragOver(DropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                // Effects is set only when the data is accepted; otherwise it keeps whatever value
                // DropInfo already held.
                dropInfo.Effects = DragDropEffects.Copy;
            }
        }
    }
}
