/*
 * Models one legal payment kind bound to an owner object: a typical payment kind from the shared
 * list, a template group identified by TemplateID, and external codes. Loading, saving and
 * deleting run through the stored procedures in the class attributes, with each saved property
 * mapped to a column and a save parameter. TemplateID, Templates and LastTemplate are kept
 * consistent, so setting one rewrites or clears the cached others. Static members build a budget
 * kind with ID -1 once and reuse it.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Data;
using System.Xml.Schema;
using QUARATOR.Core.Enums;
using QUARATOR.Interfaces;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core.Attributes;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.Basic;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core.AdditionalInfo.Model;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Core.Resources;
using System.Linq.Expressions;
using QUARATOR.Core.Constants;
using QUARATOR.Common.Config;

namespace QUARATOR.Business.Payment
{
	#region RKindOfLegalPayment
    /// <summary>
    /// p_nOBID is sent InputOutput on save, so the ID assigned by the procedure returns into ID;
    /// CallLoad = false means the object is not reread after saving.
    /// </summary>
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nOBID")]
    [RSavedClassProperty("n62ptna", "p_sPTNA", "Name")]
    [RLoadProcedure("LEGAL_PAYMENT.GetKindOfPayment", AutoAddErrorParam = false)]
    [RDeleteProcedure("LEGAL_PAYMENT.DELETE_n62", AutoAddErrorParam = false)]
    [RSavedProcedure("LEGAL_PAYMENT.Templates_SaveN62", CallLoad = false)]
    public class RKindOfLegalPayment : RObject, IKindOfLegalPayment
    {
        #region Constructors
        /// <summary>
        /// Passes false to the base, while the bool constructor lets a caller mark the object new,
        /// as CreateNewElement does with true.
        /// </summary>
        public RKindOfLegalPayment() : base(false)
        {
            Initialization();
        }

        public RKindOfLegalPayment(bool bNew) : base(bNew)
        {
            Initialization();
        }

        public RKindOfLegalPayment(decimal id, string name) : base(id, name)
        {
            Initialization();
        }

        public RKindOfLegalPayment(decimal id, long type) : base(id, type)
        {
            Initialization();
        }

        public RKindOfLegalPayment(decimal id) : base(id)
        {
            Initialization();
        }

        private void Initialization()
        {
        }

        Decimal? nSortOrder;
        [RSavedProperty("n62expr", "p_nEXPR")]
        public Decimal? SortOrder
        {
            // Like the other instance getters here, runs CheckLoad before returning its field.
            get { CheckLoad(); return nSortOrder; }
            set { nSortOrder = value; NotifyPropertyChanged("SortOrder"); }
        }

        Decimal? nExternalAgreeID;
        /// <summary>
        /// Идентификатор договора на связь
        /// </summary>
        [RSavedProperty("n62mrbr", "p_nMRBR")]
        public Decimal? ExternalAgreeID
        {
            get
            {
                CheckLoad();
                return nExternalAgreeID;
            }

            set
            {
                nExternalAgreeID = value;
            }
        }

        Decimal? nTemplateID;
        /// <summary>
        /// Идентификатор шаблона параметров в типовом ВП
        /// </summary>
        [RSavedProperty("n62temp", "p_nTEMP")]
        public Decimal? TemplateID
        {
            get
            {
                CheckLoad();
                return nTemplateID;
            }

            set
            {
                nTemplateID = value;
                RaisePropertyChanged(() => TemplateID);

                // Dropping the cached collection makes the next Templates read rebuild it for the
                // new TemplateID.
                objTemplates = null;
                RaisePropertyChanged(() => Templates);
            }
        }

        RTypicalLegalPaymentTemplateCollection objTemplates;
        /// <summary>
        /// Шаблоны параметров в типовом ВП
        /// </summary>
        public RTypicalLegalPaymentTemplateCollection Templates
        {
            get
            {
                CheckLoad();
                if (objTemplates == null)
                {
                    // With a TemplateID the group is loaded from the store. Without one, an empty
                    // collection is cached and kept until TemplateID or Templates is set.
                    if (TemplateID.HasValue)
                    {
                        objTemplates = new RTypicalLegalPaymentTemplateCollection(TemplateID.Value);
                        objTemplates.Load();
                    }
                    else
                        objTemplates = new RTypicalLegalPaymentTemplateCollection();
                }
                return objTemplates;
            }
            set
            {
                objTemplates = value;
                RaisePropertyChanged(() => Templates);
                // The field is written instead of the TemplateID property because that setter
                // would null the collection just assigned. A null or empty collection gives a null
                // TemplateID; otherwise the first element's TemplateID is taken.
                this.nTemplateID = (objTemplates == null || objTemplates.Count <= 0) ? default(decimal?) : objTemplates[0].TemplateID;
                RaisePropertyChanged(() => TemplateID);

                // Cleared so LastTemplate is recomputed from the new collection on its next read.
                objLastTemplate = null;
                RaisePropertyChanged(() => LastTemplate);
            }
        }

        RTypicalLegalPaymentTemplate objLastTemplate;
        /// <summary>
        /// Последний шаблон в типовом ВП
        /// </summary>
        [RValidateProperty]
        public RTypicalLegalPaymentTemplate LastTemplate
        {
            get
            {
                CheckLoad();
                if (objLastTemplate == null && Templates != null)
                    objLastTemplate = Templates.Where(p => !p.EndDate.HasValue).FirstOrDefault() as RTypicalLegalPaymentTemplate;
                return objLastTemplate;
            }
            set
            {
                objLastTemplate = value;
                // Setting the current template adopts its whole group: Templates becomes its
                // AllTemplates and TemplateID its TemplateID, so a template with TemplateID 12
                // makes TemplateID 12. Null clears both, and fields are written directly for the
                // same reason as in the Templates setter.
                objTemplates = (objLastTemplate != null) ? objLastTemplate.AllTemplates : null;
                RaisePropertyChanged(() => Templates);
                this.nTemplateID = (objLastTemplate != null) ? objLastTemplate.TemplateID : default(decimal?);
                RaisePropertyChanged(() => TemplateID);
                RaisePropertyChanged(() => LastTemplate);
            }
        }

        /// <summary>
        /// Объект актуальности шаблона
        /// </summary>
        IObject IKindOfLegalPayment.Owner
        {
            get { return this.Owner; }
        }

        /// <summary>
        /// Коллекция шаблонов типового ВП
        /// </summary>
        ITypicalLegalPaymentTemplateCollection IKindOfLegalPayment.Templates
        {
            get { return this.Templates; }
        }

        /// <summary>
        /// Последний шаблон в типовом ВП
        /// </summary>
        ITypicalLegalPaymentTemplate IKindOfLegalPayment.LastTemplate
        {
            get { return this.LastTemplate; }
            // The as cast turns any implementation other than RTypicalLegalPaymentTemplate into
            // null, which clears the template group.
            set { LastTemplate = value as RTypicalLegalPaymentTemplate; }
        }

        RObject objOwner;
        /// <summary>
        /// Объект актуальности шаблона
        /// </summary>
        [RSavedProperty("n62mbst", "p_nMBST", "TypeID")]
        [RSavedProperty("n62agid", "p_nAGID", "ID")]
        public RObject Owner
        {
            // Saved as two parameters, TypeID as p_nMBST and ID as p_nAGID. When no owner is
            // cached, the getter obtains it through StdGet.
            get
            {
                CheckLoad();
                if (objOwner == null)
                    objOwner = (RObject)this.StdGet(this.objOwner, "Owner");
                return objOwner;
            }
            set
            {
                objOwner = value;
                NotifyPropertyChanged("Owner");
            }
        }
        #endregion

        #region Propertys

        private string sExternalCode;
        [RSavedProperty("n62extc", "p_sEXTC")]
        public string ExternalCode
        {
            get
            {
                CheckLoad();
                // Null is replaced by an empty string and stored, so ExternalCode never returns
                // null.
                if (sExternalCode == null)
                    sExternalCode = string.Empty;
                return sExternalCode;
            }
            set
            {
                sExternalCode = value;
                NotifyPropertyChanged("ExternalCode");
            }
        }

        /// <summary>
        /// Backing ID of the typical payment kind. Only this number is saved, as p_nPTID, and
        /// TypicalKindOfPayment resolves it against the shared list on every read.
        /// </summary>
        Decimal nTypicalKindOfPaymentID;
        [RSavedProperty("n62ptid", "p_nPTID")]
        Decimal TypicalKindOfPaymentID
        {
            get
            {
                this.CheckLoad();
                return this.nTypicalKindOfPaymentID;
            }

            set
            {
                this.nTypicalKindOfPaymentID = value;
                NotifyPropertyChanged("TypicalKindOfPaymentID");
            }

        }
        
        String sDestinationTemplate;
        [RSavedProperty("n62dest", "p_sDEST")]
        public String DestinationTemplate
        {
            get
            {
                this.CheckLoad();
                // Null or empty becomes string.Empty, so the getter never returns null.
                if (string.IsNullOrEmpty(this.sDestinationTemplate))
                    this.sDestinationTemplate = string.Empty;
                return this.sDestinationTemplate;
            }

            set
            {
                this.sDestinationTemplate = value;
                RaisePropertyChanged(() => DestinationTemplate);
            }

        }

        String sPTYP;
        [RSavedProperty("n62ptyp", "p_sPTYP")]
        public String PTYP
        {
            get
            {
                this.CheckLoad();
                return this.sPTYP;
            }

            set
            {
            	this.sPTYP = value;
                NotifyPropertyChanged(() => PTYP);
            }
        }
        #endregion

        #region TypicalKindOfPayment
        /// <summary>
        /// TypicalKindOfPayment
        /// </summary>
        [RValidateProperty]
        public IStandardCollectionItem TypicalKindOfPayment
        {
            get
            {
                this.CheckLoad();

                RStandardCollection objTypicalKindOfPaymentList = RLegalPaymentCollectionPull.GetTypicalKindOfPaymentList();
                // Nothing is cached here: each read converts the stored ID to int and looks it up
                // in the shared list.
                return objTypicalKindOfPaymentList.FindByID(Convert.ToInt32(this.nTypicalKindOfPaymentID));
            }

            set
            {
                // A null kind stores ID 0 and an empty PTYP; otherwise the item's numeric ID and
                // StringID are stored. Both fields are set directly, so only the
                // TypicalKindOfPayment change is announced.
                nTypicalKindOfPaymentID = (value != null) ? Convert.ToDecimal(value.ID) : 0;
                this.sPTYP = (value != null) ? value.StringID : string.Empty;
                this.NotifyPropertyChanged("TypicalKindOfPayment");
            }

        }

        static RStandardCollectionItem budgetTypicalKindOfPayment;
        /// <summary>
        /// BudgetPaymentType - Типовой вид платежа для бюджетных параметров
        /// </summary>
        public static RStandardCollectionItem BudgetTypicalKindOfPayment
        {
            get
            {
                // The budget kind is the list item with ID -1. It is cached once found, while a
                // null result leaves the field null and the lookup repeats on the next read.
                if (budgetTypicalKindOfPayment == null)
                    budgetTypicalKindOfPayment = RLegalPaymentCollectionPull.GetTypicalKindOfPaymentList().FindByID(Convert.ToInt32(-1));
                return budgetTypicalKindOfPayment;
            }
        }
        static RKindOfLegalPayment budgetKindOfLegalPayment;
        /// <summary>
        /// BudgetKindOfLegalPayment - Шаблон параметров для бюджетных операций.
        /// </summary>
        public static RKindOfLegalPayment BudgetKindOfLegalPayment
        {
            get
            {
                // Built on first access and then shared. It is a new object with ID -1 whose
                // Templates come from RTypicalLegalPaymentTemplate.BudgetTemplates, which also
                // sets TemplateID from the first template. Its kind is the budget kind and its
                // Owner a fresh new RObject.
                if (budgetKindOfLegalPayment == null)
                {
                    budgetKindOfLegalPayment = new RKindOfLegalPayment(true);
                    budgetKindOfLegalPayment.ID = -1;
                    budgetKindOfLegalPayment.Templates = RTypicalLegalPaymentTemplate.BudgetTemplates;
                    budgetKindOfLegalPayment.TypicalKindOfPayment = BudgetTypicalKindOfPayment;
                    budgetKindOfLegalPayment.Owner = new RObject(true); ;
                }
                return budgetKindOfLegalPayment;
            }
        }
        #endregion

        /// <summary>
        /// Checks the object's current property values rather than propValue. Only
        /// TypicalKindOfPayment and LastTemplate are examined, and each adds one error when it
        /// resolves to null.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection retValue = base.VirtCheckValue(propName, propValue);

            //Check TypicalKindOfPayment
            if (propName == "TypicalKindOfPayment")
            {
                if (TypicalKindOfPayment == null)
                {
                    IError error = new RError("Не задан вид платежа");
                    retValue.Add(error);
                }
            }

            //Check LastTemplate
            if (propName == "LastTemplate")
            {
                // Reading LastTemplate may first build Templates, and a group whose templates all
                // carry an EndDate also fails this check.
                if (LastTemplate == null)
                {
                    IError error = new RError("Не задан шаблон параметров");
                    retValue.Add(error);
                }
            }

            return retValue;
        }
    }
    #endregion
}
