/*
 * Handles drops into text-condition collections: an RVariableDescription dropped onto an item that
 * owns a LexomCollection is appended to it as a new simple text condition, and other drops fall
 * back to the default handler; CanAcceptData chooses when DragOver shows the Copy effect and
 * insert adorner.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Wpf.DragDrop;

namespace QUARATOR.TypeManager.TextCondition {
  public class TextConditionDropHandler : DefaultDropHandler {
    public override void DragOver(DropInfo dropInfo) {
      if(CanAcceptData(dropInfo)) {
        dropInfo.Effects = DragDropEffects.Copy;
        dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
      }
    }

    public override void Drop(DropInfo dropInfo) {
      if(TestRVariableDescription(dropInfo)) {
        ILexomCollectionParent targetItem = (dropInfo.TargetItem as ILexomCollectionParent);
        RVariableDescription vDescription = (dropInfo.Data as RVariableDescription);

        // The condition text is the variable name followed by " = 0", so a variable named x yields
        // "x = 0".
        var textCondition = new RSimpleTextCondition(
          vDescription.Name + " = 0",
          targetItem);
        targetItem.LexomCollection.Add(textCondition);
      }
      else {
        base.Drop(dropInfo);
      }
    }

    protected static bool CanAcceptData(DropInfo dropInfo) {
      if(dropInfo.DragInfo != null && dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection) {
        return GetList(dropInfo.TargetCollection) != null;
      }
      // This test comes before the variable check, so a variable drop is accepted only when
      // DragInfo is present and its source is not an ItemCollection.
      if(dropInfo.DragInfo == null || dropInfo.DragInfo.SourceCollection is ItemCollection) {
        return false;
      }
      if(TestRVariableDescription(dropInfo)) {
        return true;
      }
      return (TestCompatibleTypes(dropInfo.TargetCollection, dropInfo.Data) && !IsChildOf(dropInfo.VisualTargetItem, dropInfo.DragInfo.VisualSourceItem));
    }

    private static bool TestRVariableDescription(DropInfo dropInfo) {
      if(dropInfo.TargetItem is ILexomCollectionParent) {
        Type type = dropInfo.TargetCollection.GetType();
        // The comparisons use exact types, so a derived collection type or a subclass of
        // RVariableDescription does not match.
        if(type == typeof(ObservableCollection<RBaseTextCondition>) &&
           dropInfo.Data.GetType() == typeof(RVariableDescription)) {
          return true;
        }
      }
      return false;
    }
  }
}
