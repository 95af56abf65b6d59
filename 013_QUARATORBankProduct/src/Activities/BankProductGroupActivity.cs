/*
 * Opens several bank products together in a group view model and view, or one new or copied
 * product. The mode comes from the "РежимРаботы" number, mapped the same way as for the
 * single-product activity. OnStarting requires a type parameter for Create. Otherwise it accepts
 * one to six operation documents, exactly one for CreateNew, all sharing one primary object type.
 * ProductList is built lazily when the view model is created. In Edit and View it additionally
 * requires every product to have the same typical agreement category.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities;
using QUARATOR.BankProduct.Product;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BankProduct.DALDAVEL.Views;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;
using QUARATOR.BankProduct.Product.Validations;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;

namespace QUARATOR.BankProduct.Activities
{
    /// <summary>
    /// Действие для работы с продуктом
    /// </summary>
    internal class BankProductGroupActivity : RBasePhaseActivity
    {
        #region - Variables -

        /// <summary>
        /// Cache for ProductList. After the first read it is not rebuilt, even if the documents or
        /// the mode change.
        /// </summary>
        List<RProductBase> objProductList;

        NumberWrapper objTypeID;

        NumberWrapper objMode;
        #endregion

        #region - Constructor -

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"> Состояние действия </param>
        public BankProductGroupActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion
        
        #region - Override -

        protected override IViewModel OnGetViewModel()
        {
            return new RBankProductGroupViewModel(this, WorkMode, ProductList);
        }

        protected override View.Core.IView OnGetView()
        {
            return new RBankProductGroupView();
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // This local shadows the objTypeID field. It holds the first document's primary object
            // type so the other documents can be compared against it.
            long? objTypeID;
            objTypeID = null;
            if (WorkMode == ViewModelEditMode.Create)
            {
                if (!TypeID.Value.HasValue)
                {
                    this.ScriptState.AddError("ERROR_PARAMS", "ТипНовогоПродукта");
                    this.Terminate();
                }
            }
            else
            {
                if (ScriptState.OperationDocuments.Count == 0)
                {
                    this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
                else if (ScriptState.OperationDocuments.Count > 6)
                {
                    this.ScriptState.AddError("OPERDOC009", "6");
                    this.Terminate();
                }
                else if (ScriptState.OperationDocuments.Count != 1 && WorkMode == ViewModelEditMode.CreateNew)
                {
                    this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
                // The loop still runs after the count errors above, because those branches do not
                // skip it, and it does nothing when there are no documents. For types 5, 5 and 7,
                // the first sets the reference to 5 and the third adds OPERDOC010.
                foreach (IOperationDocument objDoc in ScriptState.OperationDocuments)
                {
                    if (!objTypeID.HasValue)
                    {
                        objTypeID = objDoc.PrimaryObjectTypeID;
                    }
                    if (objTypeID.Value != objDoc.PrimaryObjectTypeID)
                    {
                        // Ошибка
                        this.ScriptState.AddError("OPERDOC010", string.Empty);
                        this.Terminate();
                    }
                }
            }
            base.OnStarting(activityParameters);
        }
        #endregion

        #region - Private Property -

        /// <summary>
        /// Edit and View produce one product per document, in document order. Create and CreateNew
        /// produce a one-element list. Any other mode value maps to View, so no mode leaves the
        /// list empty unless there are no documents.
        /// </summary>
        List<RProductBase> ProductList
        {
            get
            {
                if (objProductList == null)
                {
                    RProductBase objProd;
                    decimal? objAGRC;
                    objAGRC = null;
                    objProductList = new List<RProductBase>();

                    if (WorkMode == ViewModelEditMode.Edit || WorkMode == ViewModelEditMode.View)
                    {
                        foreach (IOperationDocument objDoc in ScriptState.OperationDocuments)
                        {
                            objProd = new RProductBase(((IDraftOperationDocument)objDoc).PrimaryObjectID, objDoc.PrimaryObjectTypeID);
                            // The first product's category becomes the reference. For categories
                            // 10, 10 and 12, the third product adds PROD001 and calls Terminate,
                            // and the Add below still puts it in the list.
                            if (objAGRC == null)
                            {
                                objAGRC = objProd.TypicalAgreeCategoryID;                                
                            }
                            if (objAGRC != objProd.TypicalAgreeCategoryID)
                            {
                                // Ошибка
                                this.ScriptState.AddError("PROD001", string.Empty);
                                this.Terminate();
                            }
                            objProductList.Add(objProd);
                        }                
                    }
                    else if (WorkMode == ViewModelEditMode.Create)
                    {
                        // Uses TypeID directly, which relies on OnStarting having rejected an
                        // empty value in Create mode.
                        objProductList.Add(RProductBase.MakeNewProduct((long)TypeID.Value.Value)); 
                    }
                    else if (WorkMode == ViewModelEditMode.CreateNew)
                    {
                        // Loads the single document's primary object and marks it as a copy before
                        // adding it.
                        objProd = new RProductBase(((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID, ScriptState.OperationDocuments[0].PrimaryObjectTypeID);
                        objProd.CreateNewAsCopy();
                        objProductList.Add(objProd); 
                    }

                }
                return objProductList;
            }
        }


        /// <summary>
        /// Same mapping as the single-product activity: 1 gives Create, 2 gives Edit, 3 gives
        /// CreateNew, and anything else, including empty, gives View.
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
        /// Lazy wrapper for the "ТипНовогоПродукта" parameter. An unset parameter reads as empty,
        /// never as null.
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
        /// Lazy wrapper for the "РежимРаботы" parameter. A missing value makes WorkMode return
        /// View.
        /// </summary>
        [ActivityParameter(AlternativeName="РежимРаботы")]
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
        #endregion
    }
}
