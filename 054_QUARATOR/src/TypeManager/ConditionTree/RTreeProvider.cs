/*
 * Keeps the settings for one condition tree (available variables, objects and functions, return
 * domain, return counts, the empty flag and the tree id) and builds the RConditionTree from them
 * lazily, the first time ConditionTree is read. Once a tree exists, most setters pass their new
 * value straight into it, while setTreeProperty copies every setting at once and subscribes to the
 * tree's PropertyChanged. Init should therefore run before ConditionTree is first read, because
 * building the tree reads TreeId, the variables and the counts. Saving stores the tree and copies
 * its ID back into TreeId, and the tree's Error changes become errors on this provider.
 */
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.TypeManager.Common;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Collections;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>
    /// 条件树Provider Provider中维护条件树的相关属性：可选变量、可选对象列表、可选函数列表、EmptyEnabled标识、返回值类型以及该节点相关条件树的TreeId;
    /// Provider中维护条件树引用，而不维护相应的FormulaNode对象
    /// </summary>
    public class RTreeProvider : RBaseViewObject, IConditionBuilderDataProvider, ITreeProvider
    {
        /// <summary>
        /// 条件树的返回值类型
        /// </summary>
        private IDomain _returnType;
        /// <summary>
        /// 条件树Id
        /// </summary>
        private decimal _treeId;

        /// <summary>
        /// 条件树Id,如果TreeId为0，则指代的是节点没有可比较对象
        /// </summary>
        protected decimal TreeId
        {
            get { return _treeId; }
            set { _treeId = value; }
        }

        /// <summary>
        /// 条件树实体，Provider维护的条件树对象
        /// </summary>
        protected RConditionTree _conditionTree;
        /// <summary>
        /// 条件树（条件树组成部分）
        /// </summary>
        /// <remarks>
        /// <para>
        /// 存在两种情况需要设置属性：
        /// 1，返回值数量最大值为1。那么表达式返回值可以为1个或0个
        /// 2，不考虑返回值的数量
        /// </para>
        /// <para>此条件树不需要具体的定义。创建后为可编辑状态。不应该添加参数。</para>
        /// </remarks>
        public virtual IConditionTree ConditionTree
        {
            get
            {
                if (_conditionTree == null)
                {
                    // The third argument is true only when TreeId is 0. The tree is always built
                    // with the Comparison and Logical function tags.
                    _conditionTree = new RConditionTree
                        (
                            null,
                            TreeId,
                            TreeId == 0 ? true : false,
                            AvailableVariables,
                            MaxObjectCount,
                            MinObjectCount,
                            FunctionTags.Comparison | FunctionTags.Logical
                        );
                    _conditionTree.ForEdit = true;
                    // Only the variables and counts go into the constructor, so this call also
                    // applies the functions, objects, EnableEmpty and return domain, and adds the
                    // Error handler.
                    setTreeProperty();
                }

                return _conditionTree;
            }
            set
            {
                if (_conditionTree != null)
                {
                    // Detach from the old tree so its Error changes no longer reach this provider.
                    // Because of this, assigning the same tree again still leaves exactly one
                    // handler after setTreeProperty.
                    _conditionTree.PropertyChanged -= _conditionTree_PropertyChanged;
                }
                // A value that is not an RConditionTree becomes null here, and the next read of
                // the getter builds a new tree from the current settings.
                _conditionTree = value as RConditionTree;
                if (_conditionTree != null)
                {
                    setTreeProperty();
                }
            }
        }
        /// <summary>
        /// Each call adds one more PropertyChanged handler, so callers must call it only on a tree
        /// that is not yet subscribed. The getter does this once after creating a tree, and the
        /// setter does it after detaching the previous tree.
        /// </summary>
        private void setTreeProperty()
        {
            _conditionTree.MaxReturnCount = MaxObjectCount;
            _conditionTree.MinReturnCount = MinObjectCount;
            _conditionTree.AvailableFunctions = AvailableFunctions;
            _conditionTree.AvailableVariables = AvailableVariables;
            _conditionTree.AvailableObjects = AvailableObjects;
            _conditionTree.EnableEmpty = EnableEmpty;
            _conditionTree.ReturnDomain = _returnType;
            
            _conditionTree.PropertyChanged += _conditionTree_PropertyChanged;
        }

        /// <summary>
        /// 可选方法列表（条件树组成部分）
        /// </summary>
        public ICollection<IFunctionDescription> AvailableFunctions
        {
            get
            {
                if (_availableFunctions == null)
                {
                    // When the list is null, the full function list is used, including after Init
                    // passes null. setTreeProperty reads through this getter and so gets the full
                    // list, while the setter below passes the raw value to an existing tree.
                    _availableFunctions = RBaseFunction.AllFunctionList;
                }
                return _availableFunctions;
            }
            set
            {
                _availableFunctions = value;
                if (_conditionTree != null)
                {
                    _conditionTree.AvailableFunctions = _availableFunctions;
                }
            }
        }

        private ICollection<IFunctionDescription> _availableFunctions;
        

        /// <summary>
        /// 可选对象(列表)
        /// </summary>
        public ICollection<IBDObjectReference> AvailableObjects
        {
            get
            {
                return _availableObjects;
            }
            set
            {
                _availableObjects = value;
                if (_conditionTree != null)
                {
                    _conditionTree.AvailableObjects = _availableObjects;
                }
            }
        }

        private ICollection<IBDObjectReference> _availableObjects;

        /// <summary>
        /// 可选变量列表
        /// </summary>
        public ICollection<IVariableDescription> AvailableVariables
        {
            get
            {
                return _availableVariables;
            }
            set
            {
                _availableVariables = value;
                if (_conditionTree != null)
                {
                    _conditionTree.AvailableVariables = _availableVariables;
                }
            }
        }
        /// <summary>
        /// 如果包含变量，那么变量集合只允许有一个
        /// </summary>
        protected ICollection<IVariableDescription> _availableVariables;

        /// <summary>
        /// 最大返回值数量
        /// </summary>
        /// <remarks>
        /// 如果存在，那么只能存在一个
        /// </remarks>
        public virtual int? MaxObjectCount
        {
            get
            {
                return _maxObjectCount;
            }
            set
            {
                // Unlike EnableEmpty, changes to the counts reach an already built tree at once.
                _maxObjectCount = value;
                if (_conditionTree != null)
                {
                    _conditionTree.MaxReturnCount = _maxObjectCount;
                }
            }
        }
        /// <summary>
        /// 最大返回值数量
        /// </summary>
        private int? _maxObjectCount;

        /// <summary>
        /// 最小返回值数量
        /// </summary>
        private int _minObjectCount = 1;
        /// <summary>
        /// 最小返回值数量
        /// </summary>
        /// <remarks>
        /// 最小返回值数量，不考虑最大返回值数量的值
        /// </remarks>
        public virtual int MinObjectCount
        {
            get
            {
                return _minObjectCount;
            }
            set
            {
                // Defaults to 1. Init also resets it to 1 when no minReturnCount is given.
                _minObjectCount = value;
                if (_conditionTree != null)
                {
                    _conditionTree.MinReturnCount = _minObjectCount;
                }
            }
        }

        /// <summary>
        /// 是否许允许返回值列表中只有一个元素DBNull.Value
        /// </summary>
        private bool _enableEmpty = true;
        /// <summary>
        /// 是否许允许返回值列表中只有一个元素DBNull.Value
        /// </summary>
        public bool EnableEmpty
        {
            get { return _enableEmpty; }
            // This setter does not touch an existing tree. The value reaches a tree only through
            // setTreeProperty, that is, when a tree is created or assigned.
            set { _enableEmpty = value; }
        }

        /// <summary>
        /// 该节点的条件树是否合法，主要是验证参数。
        /// </summary>
        private bool _isValid;
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }

        /// <summary>
        /// 是否保存，如果TreeId为0，则表示数据没有别修改，
        /// null表示空树，不是null可以是结果为null的条件树
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // With no tree built and TreeId 0 there is nothing to store. In every other case
                // ConditionTree is read, so for example TreeId 42 with no tree yet builds the tree
                // with id 42 and asks it.
                if (_conditionTree == null
                    && TreeId == 0)
                {
                    return false;
                }
                return ConditionTree.NeedToSave;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public RTreeProvider()
        {
        }

        public RTreeProvider(
                                string name,
                                decimal treeId,
                                System.Collections.Generic.ICollection<QUARATOR.Business.TypeManager.IVariableDescription> availableVariables,
                                System.Collections.Generic.ICollection<QUARATOR.Business.Core.IBDObjectReference> availableObjects,
                                System.Collections.Generic.ICollection<QUARATOR.Business.TypeManager.IFunctionDescription> availableFunctions,
                                QUARATOR.Business.TypeManager.IDomain returnType,
                                bool enableEmpty
                            )
        {
            // minReturnCount and maxReturnCount are not passed, so they take Init's defaults of 1
            // and null.
            Init(name, treeId, availableVariables, availableObjects, availableFunctions, returnType, enableEmpty);
        }

        public void Init(string name, decimal treeId,
            ICollection<IVariableDescription> availableVariables,
            ICollection<IBDObjectReference> availableObjects,
            ICollection<IFunctionDescription> availableFunctions,
            IDomain returnType,
            bool enableEmpty,
            int minReturnCount = 1,
            int? maxReturnCount = null
            )
        {
            // TreeId is set first because it is only read when the tree is built. If a tree
            // already exists, changing it has no effect on that tree.
            TreeId = treeId;
            Name = name;
            AvailableVariables = availableVariables;
            AvailableObjects = availableObjects;
            AvailableFunctions = availableFunctions;
            // The return domain has no setter that reaches an existing tree, so it only applies to
            // a tree created or assigned later.
            _returnType = returnType;
            EnableEmpty = enableEmpty;

            MinObjectCount = minReturnCount;
            MaxObjectCount = maxReturnCount;
        }

        

        public void Delete(IRSaveProvider pConnection)
        {
            // Only a tree that has already been built is deleted. A provider that only knows a
            // TreeId does not build a tree to delete it.
            if (_conditionTree != null)
                _conditionTree.Delete(pConnection);
        }
        /// <summary>
        /// 是否需要被删除
        /// </summary>
        internal bool NeedDelete
        {
            get
            {
                // Reading ConditionTree here builds the tree if it does not exist yet, so this
                // check never sees a null tree.
                return (this.ConditionTree as RConditionTree).IsEmpty;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The tree is saved first so that it has an ID. Copying that ID back lets NeedToSave
            // and any later rebuild of the tree use the stored id.
            ConditionTree.Save(pConnection);
            TreeId = ConditionTree.ID;
        }

        public void _conditionTree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only "Error" is handled. A non-empty message adds an error under
            // "TreeID"/"FormConditionTree", and an empty one removes that error. Changed is raised
            // in both cases so that listeners read the state again.
            if (e.PropertyName == "Error")
            {
                string error = (ConditionTree as RConditionTree).Error;
                if (!string.IsNullOrEmpty(error))
                {
                    AddError("TreeID", "FormConditionTree", true, error);
                }
                else
                {
                    RemoveError("TreeID", "FormConditionTree");
                }
                NotifyPropertyChanged(() => Changed);
            }
        }
    }



}
