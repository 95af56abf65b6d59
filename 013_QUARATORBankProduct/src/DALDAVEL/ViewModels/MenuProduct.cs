/*
 * Holds a tree of named navigation entries and pairs a product with the list of top-level entries
 * built for it. Each TreeMenuItem keeps a reference to its parent, a name and a sort position, all
 * set only by its constructor. Callers attach children through the Childs list, which is created
 * on first read.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    public class TreeMenuItem
    {
        private TreeMenuItem objOwner;
        
        private String sName;

        private List<TreeMenuItem> objChilds;

        private int nSortIndex;

        public TreeMenuItem(TreeMenuItem p_objOwner, String p_sItemName, int p_nSortIndex)
        {
            this.Owner = p_objOwner;
            this.Name = p_sItemName;
            this.SortIndex = p_nSortIndex;
        }

        public TreeMenuItem Owner
        {
            get
            {
                return objOwner;
            }
            private set
            {
                objOwner = value;
            }
        }

        public String Name
        {
            get
            {
                return sName;
            }
            private set
            {
                sName = value;
            }
        }
        
        /// <summary>
        /// Created on first read, so a leaf item never allocates a list, and reading Childs on any
        /// item never returns null; the list stays open to Add by callers even though the setter is
        /// private.
        /// </summary>
        public List<TreeMenuItem> Childs
        {
            get
            {
                if (objChilds == null)
                {
                    objChilds = new List<TreeMenuItem>();
                }
                
                return objChilds;
            }
            private set 
            {
                objChilds = value;
            }
        }

        public int SortIndex
        {
            get
            {
                return nSortIndex;
            }
            private set
            {
                nSortIndex = value;
            }
        }
    }
    
    /// <summary>
    /// Links one product with the top-level entries built for it; neither reference can be replaced
    /// after construction, but the entry list itself can still be changed.
    /// </summary>
    public class ProductMenu
    {
        private RProductBase objOwner;
        private List<TreeMenuItem> objMenu;

        public ProductMenu(RProductBase p_objOwner, List<TreeMenuItem> p_objMenu)
        {
            this.Owner = p_objOwner;
            this.Menu = p_objMenu;
        }

        public RProductBase Owner
        {
            get { return objOwner; }
            private set { objOwner = value; }
        }

        public List<TreeMenuItem> Menu
        {
            get { return objMenu; }
            private set { objMenu = value; }
        }
    }
}
