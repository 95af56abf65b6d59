/*
 * A view model for editing a condition tree. It holds an RConditionTree, tracks the selected node
 * and its presenter, and routes string-keyed commands that add, delete, move and test nodes.
 * Selecting a node clears the cached base node and text model, then builds an RTextConditionModel
 * for function nodes. Changes to that model's ResultText are written back into the selected node's
 * Condition. NodeList is built lazily from the tree and set to null when the tree reports node
 * changes or a move runs, so the next read rebuilds it. SaveCommand validates the tree, then saves
 * it in one transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Business.Const;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.OldObjects;
using QUARATOR.OldObjects.Controls;
using QUARATOR.SpecialControls.ConditionBuilder;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.TypeManager.ConditionTree
{
  public class RConditionTreeViewModel: ObservableObject
  {
    private RNodePresenter _selectedNodePresenter;
    public bool TreeMode { get; set; }
    public RNodePresenter SelectedNodePresenter
    { 
      get
      {
        return _selectedNodePresenter;
      }
      set
      {
        // Setting the presenter also sets SelectedNode, so both selections stay in step; a null
        // presenter clears the node selection too.
        _selectedNodePresenter = value;
        if (_selectedNodePresenter != null)
          SelectedNode = _selectedNodePresenter.Node;
        else
          SelectedNode = null;
        RaisePropertyChanged(() => SelectedNodePresenter);
      }
    }
    List<RNodePresenter> _nodeList;
    public List<RNodePresenter> NodeList
    {
      get
      {
        // Null means the list is stale. The NodeChanded handler and the Up/Down commands assign
        // null through the setter, which raises the change so bindings read this getter again and
        // rebuild the list.
        if(_nodeList == null)
          _nodeList= ConditionTreeNodeExtention.GetNodeList(ConditionTree);
        return _nodeList;
      }
      set
      {
        _nodeList = value;
        RaisePropertyChanged(() => NodeList);
      }
    }
    #region AvaiableFunctionDescription
    private List<IFunctionDescription> _avaiableFunctionDescription;

    public List<IFunctionDescription> AvaiableFunctionDescription
    {
      get
      {
        // The list obtained from RBaseFunction.AllFunctionList on first read is kept for the life
        // of this view model.
        if (_avaiableFunctionDescription == null)
          _avaiableFunctionDescription = RBaseFunction.AllFunctionList;
        return _avaiableFunctionDescription;
      }
    }

    #endregion

    public object SingleResult
    {
      get
      {
        // Without a tree there is no result to show, so bindings get null.
        if (ConditionTree != null)
        {
          return ConditionTree.SingleResult;
        }
        return null;
      }
    }

    #region ConditionTreeDropHandler
    private ConditionTreeDropHandler _conditionTreeDropHandler;
    public ConditionTreeDropHandler ConditionTreeDropHandler
    {
      get
      {
        // Created on first read unless a handler was assigned before.
        if (_conditionTreeDropHandler == null)
          _conditionTreeDropHandler = new ConditionTreeDropHandler();
        return _conditionTreeDropHandler;
      }
      set { _conditionTreeDropHandler = value; }
    }
    #endregion

    #region ConditionTree
    private RConditionTree _conditionTree;
    public RConditionTree ConditionTree
    {
      get
      {
        return _conditionTree;
      }
      set
      {
        // The old tree is detached first, so its events stop reaching this view model once it is
        // replaced.
        if (_conditionTree != null)
        {
          _conditionTree.PropertyChanged -= _conditionTree_PropertyChanged;
          _conditionTree.NodeChanded -= _conditionTree_NodesChanged;
        }
        _conditionTree = value;
        if (_conditionTree != null)
        {
          // Every tree assigned here is put into edit mode before its events are wired.
          _conditionTree.ForEdit = true;
          _conditionTree.PropertyChanged += _conditionTree_PropertyChanged;
          _conditionTree.NodeChanded += _conditionTree_NodesChanged;
        }
      }
    }

    private void _conditionTree_NodesChanged(object sender, EventArgs e)
    {
      // Assigning null through the setter raises NodeList, and the next read rebuilds the list
      // from the changed tree.
      NodeList = null;
    }

    private void _conditionTree_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only SingleResult is forwarded; other property changes of the tree are ignored here.
      if (e.PropertyName == "SingleResult"){
        RaisePropertyChanged(() => SingleResult);
      }
    }
    #endregion
    #region SelectedObject
    private IBDObjectReference _selectedObject;
    public IBDObjectReference SelectedObject
    {
      get { return _selectedObject; }
      set
      {
        _selectedObject = value;
        RaisePropertyChanged(() => SelectedObject);
      }
    }
    #endregion
    #region SelectedNode
    private RBaseConditionTreeNode _selectedNode;
    public RBaseConditionTreeNode SelectedNode
    {
      get { return _selectedNode; }
      set
      {
        // Selecting the node that is already selected returns at once, so its text model is not
        // rebuilt. A null-to-null assignment still goes on and raises the change events.
        if (_selectedNode != null && _selectedNode.Equals(value))
          return;

        if (_selectedNode != null){
          _selectedNode.IsSelected = false;
          // The cached base node belongs to the old selection, so it is cleared and
          // SelectedBaseNode recomputes it for the new node.
          _baseConditionNode = null;
        }
        // Clearing the text model here means only function nodes get one below; any other node
        // leaves it null.
        TextConditionModel = null;
        _selectedNode = value;
        RaisePropertyChanged("SelectedNode");
        RaisePropertyChanged("SelectedBaseNode");
        if (_selectedNode != null){
          _selectedNode.IsSelected = true;
          // Checks run in order: an object node sets SelectedObject; an else node on its if branch
          // gets a text model for its base function node's RootFunction; a plain function node
          // gets one for its own RootFunction. SelectedObject keeps its old value for non-object
          // nodes.
          var objectNode = _selectedNode as RObjectNode;
          if(objectNode != null)
          {
            SelectedObject = objectNode.NodeObject;
          } else if (_selectedNode is RElseNode && ((RElseNode)_selectedNode).IsIf)
          {
            TextConditionModel = new RTextConditionModel(((RFunctionNode)((RElseNode)_selectedNode).BaseNode).RootFunction, ConditionTree.AvailableVariables);
          }
          else if (_selectedNode is RFunctionNode)
          {
            TextConditionModel = new RTextConditionModel(((RFunctionNode)_selectedNode).RootFunction, ConditionTree.AvailableVariables);
          }
          _selectedNode.IsSelected = true;
        }
      }
    }

    #endregion

    #region TextConditionModel
    private RTextConditionModel _textConditionModel;
    public RTextConditionModel TextConditionModel
    {
      get { return _textConditionModel; }
      internal set
      {
        // The previous model is detached, so its ResultText changes no longer reach the node.
        if (_textConditionModel != null){
          _textConditionModel.PropertyChanged -= _textConditionModel_PropertyChanged;
        }
        _textConditionModel = value;
        if (_textConditionModel != null){
          _textConditionModel.PropertyChanged += _textConditionModel_PropertyChanged;
          // On assignment, the model's current ResultText is written at once into the base node's
          // Condition when the selection has a base node, that is, when an else node is selected.
          if (_textConditionModel != null && SelectedBaseNode != null)
            ((RFunctionNode) SelectedBaseNode).Condition = _textConditionModel.ResultText;
        }
       
        RaisePropertyChanged("TextConditionModel");
      }
    }

    private void _textConditionModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // After the text reaches the node, the presenter's Condition is copied from its condition
      // node, so the presenter shows the new text.
      if (e.PropertyName == "ResultText" && _textConditionModel != null){
        SetResultText(_textConditionModel.ResultText);
        if (SelectedNodePresenter != null && SelectedNodePresenter.ConditionNode != null)
        {
          SelectedNodePresenter.Condition=((RFunctionNode)SelectedNodePresenter.ConditionNode).Condition;
        } 
      }
    }

    private void SetResultText(string text)
    {
      // The base node of a selected else node takes priority; otherwise a selected function node
      // gets the text. For any other selection the text is dropped.
      if (SelectedBaseNode != null)
        ((RFunctionNode)SelectedBaseNode).Condition = text;
      else if(SelectedNode is RFunctionNode)
        (SelectedNode as RFunctionNode).Condition = text;
    }
    #endregion
    #region SelectedBaseNode
    private RConditionNode _baseConditionNode;
    internal RConditionNode SelectedBaseNode
    {
      get
      {
        // Only an RElseNode has a base node. For other selections the cache stays null and is
        // checked again on each read.
        if (_baseConditionNode == null && _selectedNode != null)
        {
          if (SelectedNode is RElseNode)
          {
            _baseConditionNode = ((RElseNode)SelectedNode).BaseNode;
          }
        }
        return _baseConditionNode;
      }
    }
    #endregion

    #region SelectedTest
    private RTestValues _selectedTest;
    public RTestValues SelectedTest
    {
      get { return _selectedTest; }
      set
      {
        _selectedTest = value;
        RaisePropertyChanged(() => SelectedTest);
      }
    }
    #endregion
    public RConditionTreeViewModel(decimal id, bool isNew)
    {
      // The tree is created for this id with the Filter tag. A load failure is shown as a message,
      // and construction still finishes with the tree as it stands.
      ConditionTree = new RConditionTree(this, id,isNew,null, null,0,FunctionTags.Filter);
      try
      {
        ConditionTree.Load();
      }
      catch (Exception ex)
      {
        REnvironment.Current.ShowExceptionMessage("Ошибка загрузки", ex);
      }
    }

    public RConditionTreeViewModel(IConditionBuilderDataProvider dataProvider)
    {
      // The as cast gives null when the provider's tree is not an RConditionTree; the tree is then
      // left uninitialized.
      ConditionTree = dataProvider.ConditionTree as RConditionTree;
      if(ConditionTree != null)
      {
        ConditionTree.ForEdit = true;
        ConditionTree.Init(dataProvider.AvailableVariables, dataProvider.AvailableFunctions,
                           dataProvider.AvailableObjects,null,1,null);
        // MaxReturnCount is overwritten only when the provider supplies a value, while
        // MinReturnCount is always copied.
        if (dataProvider.MaxObjectCount.HasValue)
          ConditionTree.MaxReturnCount = dataProvider.MaxObjectCount;
        ConditionTree.MinReturnCount = dataProvider.MinObjectCount;
      }
    }
    
    /// <summary>
    /// Used as a collection filter predicate: objects flagged Deleted are hidden.
    /// </summary>
    public bool FilterShowNotDeleted(object obj)
    {
      var nObj = obj as IObject;
      if (nObj.Deleted) return false;
      return true;
    }

    #region SaveCommand
    ICommand saveCommand;
    public ICommand SaveCommand
    {
      get
      {
        if (saveCommand == null)
          saveCommand = new RDelegateCommand(() => innerSave(), () => CanSave());
        return saveCommand;
      }
    }

    private void innerSave()
    {
      // An invalid tree asks the user: No aborts the save, Yes saves anyway.
      bool validResult = ConditionTree.OldValidate();
      if (!validResult)
        if (MessageBox.Show("Дерево не валидно", "Продолжить", MessageBoxButton.YesNo) == MessageBoxResult.No)
        {
          return;
        }
      // The provider is disposed by the using block. Any failure during save or commit is shown,
      // then the transaction is rolled back.
      using (var p = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        try
        {
          p.BeginTransaction(null);
          ConditionTree.Save(p);
          p.Commit();
        }
        catch (Exception ex)
        {
          REnvironment.Current.ShowExceptionMessage("Ошибка сохранения дерева", ex);
          p.Rollback();
        }
      }
    }

    private bool CanSave()
    {
      return ConditionTree.Changed;
    }
    #endregion

    #region ConditionNodeCommand
    ICommand _conditionNodeCommand;
    public ICommand ConditionNodeCommand
    {
      get
      {
        if (_conditionNodeCommand == null)
          _conditionNodeCommand = new RDelegateCommand((p) => OnNodeCommand(p), (p) => CanConditionNode(p));
        return _conditionNodeCommand;
      }
    }

    /// <summary>
    /// Maps the command parameter's string to availability; a null parameter or an unknown key
    /// gives false. For "AddCondition", a selected, non-deleted else node decides through CanAdd;
    /// any other selection, or none, allows it.
    /// </summary>
    private bool CanConditionNode(object p)
    {
      var curElseNode = SelectedNode as RElseNode;
      if (p == null)
        return false;
      switch (p.ToString())
      {
        case "AddCondition":
          if (curElseNode != null && !curElseNode.Deleted)
            return curElseNode.CanAdd;
          return true;
        case "Delete":
          if (SelectedNode != null && !SelectedNode.Deleted)
            return true;          
          break;
        case "AddFun":
          // A function can be added only when the tree returns a string, number or date. In
          // addition, a live else node must be selected, or the root must have no non-deleted if
          // nodes.
          if (ConditionTree != null && (ConditionTree.ReturnDomain == RDomainPull.StringDomain || ConditionTree.ReturnDomain == RDomainPull.NumberDomain || ConditionTree.ReturnDomain == RDomainPull.DateDomain) && ((curElseNode != null && !curElseNode.Deleted)|| ConditionTree.RootNode.IfNodes.NotDeletedCount ==0))
            return true;
          break;
        case "AddElse":
          if (curElseNode != null && !curElseNode.Deleted && curElseNode.IsIf && curElseNode.BaseNode.CanAddElseNode())
            return true;
          break;
        case "Test":
          if (SelectedTest != null && ConditionTree != null && ConditionTree.RootNode.IfNodes.Count > 0)
            return true;
          break;
        case "Validate":
          // The tree's Validate runs each time this availability is queried, and the key is always
          // enabled.
          if (ConditionTree != null)
            ConditionTree.Validate();
          return true;
        case "Cleer":
          if (SelectedNode != null && !SelectedNode.Deleted)
            return true;
          break;
        case "Up":
          // Up moves the base node when the selection has one, otherwise the selected node itself;
          // Down, Left and Right consider only the base node.
          if ((SelectedBaseNode != null && SelectedBaseNode.CanMoveUp()) || (SelectedBaseNode == null && SelectedNode != null && SelectedNode.CanMoveUp()))
            return true;
          break;
        case "Down":
          if (SelectedBaseNode != null && SelectedBaseNode.CanMoveDown())
            return true;
          break;
        case "Left":
          if (SelectedBaseNode != null && SelectedBaseNode.CanMoveLeft())
            return true;
          break;
        case "Right":
          if (SelectedBaseNode != null)
            return SelectedBaseNode.CanMoveRight();
          else
            return false;
        case "NodeAdd":
          return SelectedNodePresenter != null;
        case "NodeUp":
          if (SelectedNodePresenter != null)
            return SelectedNodePresenter.Node.CanMoveNodeUp();
          else
            return false;
        case "NodeDown":
          if (SelectedNodePresenter != null)
            return SelectedNodePresenter.Node.CanMoveNodeDown();
          else
            return false;
        case "NodeDelete":
          if (SelectedNodePresenter != null)
            return SelectedNodePresenter.Node is RConditionNode;
          else
            return false;
      }
      return false;
    }

    /// <summary>
    /// Each case pairs with a key in CanConditionNode. Left and Right use SelectedBaseNode without
    /// a null check, and CanConditionNode enables them only when it is set.
    /// </summary>
    private void OnNodeCommand(object p)
    {
      switch (p.ToString())
      {
        case "AddCondition":
          AddCondition();
          break;
        case "Delete":
          DeleteNode();
          break;
        case "AddElse":
          Else();
          break;
        case "AddFun":
          Funct();
          break;
        case "Test":
          Test();
          break;
        case "Cleer":
          // Clearing the selection also clears the text model through the SelectedNode setter.
          SelectedNode = null;
          break;
        case "Up":
          if (SelectedBaseNode != null)
            SelectedBaseNode.MoveUp();
          else
            SelectedNode.MoveUp();
          // Reordering changes the tree's order, so the cached list is reset and rebuilt on the
          // next read.
          NodeList = null;
          break;
        case "Down":
          if (SelectedBaseNode != null)
            SelectedBaseNode.MoveDown();
          else
            SelectedNode.MoveDown();
          NodeList = null;
          RaisePropertyChanged(() => NodeList);
          break;
        case "Left":
          SelectedBaseNode.MoveLeft();
          break;
        case "Right":
          SelectedBaseNode.MoveRight();
          break;
        case "NodeAdd":
          SelectedNodePresenter.Node.AddNode(SelectedNode);
          break;
        case "NodeUp":
          SelectedNodePresenter.Node.MoveNodeUp();
          break;
        case "NodeDown":
          SelectedNodePresenter.Node.MoveNodeDown();
          break;
        case "NodeDelete":
          SelectedNodePresenter.Node.Delete();
          break;
      }
    }

    internal void Test()
    {
      ConditionTree.Test(SelectedTest);
    }

    /// <summary>
    /// Deletion only flags nodes and sets Order to -1. For an else node on its if branch, its base
    /// condition node is flagged as well. The selection is then cleared.
    /// </summary>
    private void DeleteNode()
    {
      var elseNode = SelectedNode as RElseNode;
      if (elseNode != null)
        if (elseNode.IsIf)
        {
          SelectedBaseNode.Deleted = true;
          SelectedBaseNode.Order = -1;
        }
      if (SelectedNode != null)
      {
        SelectedNode.Deleted = true;
        SelectedNode.Order = -1;
      }
      SelectedNode = null;
    }


    /// <summary>
    /// With no selection, or a selection without a base node, a new top-level condition is added to
    /// the root's IfNodes. SelectedBaseNode is set only for else nodes, so in the other branch
    /// elseNode is the selection and receives the new child. The new node becomes selected.
    /// </summary>
    private void AddCondition()
    {
      RConditionNode rNode = null;
      if (SelectedNode != null)
      {
        if (SelectedBaseNode == null)
          rNode = CreateRootNode();
        else
        {
          var elseNode = SelectedNode as RElseNode;
          rNode = new RConditionNode(ConditionTree, elseNode, true);
          elseNode.ChildNodes.Add(rNode);
        }
      }
      else
        rNode = CreateRootNode();
      SelectedNode = rNode;
    }

    private RConditionNode CreateRootNode()
    {
      // The node is flagged New and appended to the root's if list.
      var result = new RConditionNode(ConditionTree)
      {
        New = true
      };
      ConditionTree.RootNode.IfNodes.Add(result);
      return result;
    }

    /// <summary>
    /// Adds an else branch to the selected else node's base; any other selection does nothing.
    /// </summary>
    private void Else()
    {
      var elseNode = SelectedNode as RElseNode;
      if (elseNode != null)
      {
        elseNode.BaseNode.AddElseNode();
      }
    }

    /// <summary>
    /// Adds a function holding an empty variable of the tree's return domain. It goes to the base
    /// node's if or else list according to IsIf of the selected else node, or to the root's IfNodes
    /// when no else node is selected.
    /// </summary>
    private void Funct()
    {
      var variable = RVariable.Empty(ConditionTree.ReturnDomain);
      var elseNode = SelectedNode as RElseNode;
      if (elseNode != null)
      {
        if (elseNode.IsIf)
          elseNode.BaseNode.IfNodes.AddFunction(variable);
        else
          elseNode.BaseNode.ElseNodes.AddFunction(variable);
      }
      else
        ConditionTree.RootNode.IfNodes.AddFunction(variable);
    }
    #endregion
  }
}
