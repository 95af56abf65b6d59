/*
 * Opens one bank product in a view model and view, either as a new product, a copy of an existing
 * one, or an existing product to edit or view. The number in the "РежимРаботы" parameter picks the
 * mode through WorkMode. Product is built lazily the first time the view model is requested, from
 * the "ТипНовогоПродукта" parameter or from the operation's document. OnStarting checks the inputs
 * before the base start runs. On a failed check it records an error code and calls Terminate, then
 * calls base.OnStarting in every branch.
 */
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities;
using QUARATOR.Common;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankProduct.DALDAVEL.Views;
using QUARATOR.Core;
using QUARATOR.Financial.Agreement;
using QUARATOR.Core.Config;
using QUARATOR.Core.SingleTone;

namespace QUARATOR.BankProduct.Activities
{
    /// <summary>
    /// Дейсвие для работы с продуктом
    /// </summary>
    internal class BankProductActivity : RBasePhaseActivity
    {
        #region - Variables -

        /// <summary>
        /// Backing field for Mode. It stays null until the parameter is assigned or the Mode getter
        /// first creates an empty wrapper.
        /// </summary>
        NumberWrapper objMode;

        NumberWrapper objTypeID;

        /// <summary>
        /// Holds the product built by the Product getter. Once set, it is reused for every later
        /// read, so a mode change after the first read has no effect on it.
        /// </summary>
        RProductBase objProduct;
        #endregion

        #region - Constructor -

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"> Состояние действия </param>
        public BankProductActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion

        #region - Public Property -

        public NumberWrapper AGRC { get; set; }

        public NumberWrapper AGRCCreate { get; set; }

        public NumberWrapper MBST { get; set; }

        public NumberWrapper BACP { get; set; }

        /// <summary>
        /// Because the getter creates an empty NumberWrapper on first read, WorkMode normally sees
        /// an empty value rather than null when the parameter was never supplied.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        NumberWrapper Mode
        {
            get
            {
                if (objMode == null)
                {                    
                    objMode = new NumberWrapper();                    
                }
                return objMode;
            }
            set 
            {
                objMode = value;            
            }
        }

        /// <summary>
        /// Recomputed on every read from Mode: 1 gives Create, 2 gives Edit and 3 gives CreateNew.
        /// An empty value or any other number, such as 0 or 7, falls back to View.
        /// </summary>
        ViewModelEditMode WorkMode
        {
            get
            {
                ViewModelEditMode objMode = ViewModelEditMode.View;
                if (Mode != null)
                {
                    if (Mode.Value.HasValue)
                    {
                        if (Mode.Value == 1 && Mode.Value.HasValue)
                        {
                            objMode = ViewModelEditMode.Create;
                        }
                        else if (Mode.Value == 2 && Mode.Value.HasValue)
                        {
                            objMode = ViewModelEditMode.Edit;
                        }
                        else if (Mode.Value == 3 && Mode.Value.HasValue)
                        {
                            objMode = ViewModelEditMode.CreateNew;
                        }
                    }    
                }
                return objMode;
            }
        }

        /// <summary>
        /// Same lazy pattern as Mode. Its value is used only in Create mode, where OnStarting
        /// reports ERROR_PARAMS if it is empty.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипНовогоПродукта")]
        NumberWrapper TypeID
        {
            get
            {
                if (objTypeID == null)
                {
                    objTypeID = new NumberWrapper();
                }
                return objTypeID;
            }
            set 
            {
                objTypeID = value;
            }
        }

        /// <summary>
        /// Built on first read by branching on WorkMode. Create makes a new product of the type in
        /// TypeID. CreateNew loads the first document's primary object and turns it into a copy.
        /// Edit and View load the product from the document.
        /// </summary>
        RProductBase Product
        {
            get
            {
                if (objProduct == null)
                {
                    if (WorkMode == ViewModelEditMode.Create)
                    {
                        // Reads the nullable value directly, so it depends on OnStarting having
                        // confirmed that TypeID has a value.
                        objProduct = RProductBase.MakeNewProduct((long)TypeID.Value.Value);                        
                    }
                    else if (WorkMode == ViewModelEditMode.CreateNew)
                    {
                        objProduct = new RProductBase(((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID, ScriptState.OperationDocuments[0].PrimaryObjectTypeID);
                        // Turns the loaded product into a new copy, so saving creates a product
                        // instead of changing the source object.
                        objProduct.CreateNewAsCopy();
                    }
                    else
                    {
                        // Each pass replaces objProduct, so the last document wins. OnStarting
                        // rejects zero or several documents in these modes, which leaves a single
                        // one in the expected case.
                        foreach (IOperationDocument objDoc in ScriptState.OperationDocuments)
                        {
                            objProduct = new RProductBase(((IDraftOperationDocument)objDoc).PrimaryObjectID, objDoc.PrimaryObjectTypeID);
                        }
                    }
                }                
                return objProduct;
            }
        }

        public BoolWrapper BASE { get; set; }
        #endregion

        #region - Override -
             
        protected override IViewModel OnGetViewModel()
        {
            // Reading Product here is what triggers the lazy product construction.
            return new RBankProductViewModel(this, WorkMode, Product);
        }

        protected override View.Core.IView OnGetView()
        {
            return new RBankProductView();
        }

        /// <summary>
        /// Create mode needs only the type parameter and does not check the document count. Every
        /// other mode needs exactly one operation document: none gives VBS04 and two or more give
        /// OPERDOC004, each with the operation ID as argument.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (WorkMode == ViewModelEditMode.Create)
            {
                if (!TypeID.Value.HasValue)
                {
                    this.ScriptState.AddError("ERROR_PARAMS", "ТипНовогоПродукта");
                    this.Terminate();
                }
            }
            else if (ScriptState.OperationDocuments.Count == 0)
            {
                this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            else if (ScriptState.OperationDocuments.Count > 1)
            {
                this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            
            base.OnStarting(activityParameters);
        }

        #endregion
    }
}
