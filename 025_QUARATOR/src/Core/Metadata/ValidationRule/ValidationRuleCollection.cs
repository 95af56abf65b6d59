/*
 * Holds validation rules in an observable collection that can build its own view. It offers
 * lookups by exact ID and by case-insensitive name, each returning the first match or null. Two
 * helper properties report whether any rule not marked deleted needs checking before or after
 * saving. The view it builds wraps this collection and sorts ascending by ID.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.RBase;
using QUARATOR.Core.ORM;
using QUARATOR.Core.Cache.DBClassInfo;
using QUARATOR.Utility.Service;
using QUARATOR.Utility;
using QUARATOR.Core.Metadata.Internal.Service;

namespace QUARATOR.Core.Metadata.ValidationRule
{
    /// <summary>
    /// 校验规则集合
    /// </summary>
    internal class ValidationRuleCollection : QUARATOR.Collection.ObservableCollectionWithViewFactory<QUARATOR.Core.Metadata.IValidationRule>, IValidationRuleCollection
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="coll">其他公共集合</param>
        public ValidationRuleCollection(IEnumerable<QUARATOR.Core.Metadata.IValidationRule> coll)
        {
            // Each rule is added through Add in enumeration order; a null coll throws when the
            // loop starts.
            foreach (QUARATOR.Core.Metadata.IValidationRule i in coll)
            {
                this.Add(i);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ValidationRuleCollection()
        {
        }

        /// <summary>
        /// 根据主键查找
        /// </summary>
        /// <param name="id">主键</param>
        /// <returns>找到的数据</returns>
        public IValidationRule FindByID(decimal id)
        {
            QUARATOR.Core.Metadata.IValidationRule item = null;
            foreach (QUARATOR.Core.Metadata.IValidationRule tmp in this)
            {
                // Exact decimal equality. The first match wins, so a later rule with a duplicate
                // ID is never returned. If nothing matches, the result is null.
                if (tmp.ID == id)
                {
                    item = tmp;
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// 根据名称查找
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>找到的数据</returns>
        public IValidationRule FindByName(string name)
        {
            QUARATOR.Core.Metadata.IValidationRule item = null;
            foreach (QUARATOR.Core.Metadata.IValidationRule tmp in this)
            {
                // Case-insensitive, so "Required" matches "required". Two null names also compare
                // equal, so FindByName(null) returns a rule whose Name is null.
                if (string.Compare(tmp.Name, name, true) == 0)
                {
                    item = tmp;
                    break;
                }
            }
            return item;
        }

        #region 辅助属性（无对应后台数据）
        /// <summary>
        /// 是否包含保存前需校验的规则
        /// </summary>
        public bool IsHasBeforeSavingRules
        {
            get
            {
                bool result = false;
                foreach (QUARATOR.Core.Metadata.IValidationRule rule in this)
                {
                    // A rule marked deleted is skipped even if it asks for a pre-save check.
                    if (!rule.Deleted)
                    {
                        if (rule.IsCheckBeforeSavingDynamic)
                        {
                            // Stops at the first qualifying rule. An empty collection, or one with
                            // only deleted rules, gives false.
                            result = true;
                            break;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// 是否包含保存后需校验的规则
        /// </summary>
        public bool IsHasAfterSavingRules
        {
            get
            {
                bool result = false;
                foreach (QUARATOR.Core.Metadata.IValidationRule rule in this)
                {
                    if (!rule.Deleted)
                    {
                        // Same rule as the pre-save check: deleted rules are ignored, and the loop
                        // stops at the first match.
                        if (rule.IsCheckAfterSavingDynamic)
                        {
                            result = true;
                            break;
                        }
                    }
                }

                return result;
            }
        }
        #endregion

        /// <summary>
        /// 虚拟方法创建CollectionView
        /// </summary>
        /// <returns></returns>
        protected override ICollectionView VirtCreateView()
        {
            RBaseObjectNonDeletedCollectionView view = new RBaseObjectNonDeletedCollectionView(this);
            // Sorting on ID makes the view's order independent of insertion order.
            view.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Ascending));
            return view;
        }
    }
}
