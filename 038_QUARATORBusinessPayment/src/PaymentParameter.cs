/*
 * Provides the collections behind legal payment kinds and their parameter templates. A static
 * helper caches the typical payment-kind list. It also groups loaded templates by TemplateID into
 * one head template per group. The collection classes read through the stored procedures named in
 * their RReadCollection attributes, and private RServiceProperty members supply the procedure
 * arguments from an owner or template that must be set beforehand. Before saving, the collections
 * stamp their owner or template onto every item, and the kind-of-payment collection reports
 * duplicate payment kinds as validation errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QUARATOR.Interfaces;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core.Attributes;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.Basic.ClientServer;
using QUARATOR.Business.Payment.DocumentParams;
using QUARATOR.Business.Basic;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core.AdditionalInfo.Model;
using QUARATOR.Core.Resources;
using QUARATOR.Business.Core.Reflection;
using System.Linq.Expressions;
using QUARATOR.Core.Constants;
using QUARATOR.Common.Config;

namespace QUARATOR.Business.Payment
{
    public class RLegalPaymentCollectionPull
    {
        #region TypicalKindOfPaymentList
        /// <summary>
        /// Cache for the typical payment-kind list. It is filled on the first call to
        /// GetTypicalKindOfPaymentList and never reset here, so every later caller, including
        /// RKindOfLegalPayment.TypicalKindOfPayment, shares the same loaded instance.
        /// </summary>
        static RStandardCollection objTypicalKindOfPaymentList;
        /// <summary>
        /// Типовые виды платежей
        /// </summary>
        public static RStandardCollection GetTypicalKindOfPaymentList()
        {
            // Only the first call runs the load service; later calls return the cached collection
            // even if the stored list has changed since.
            if (objTypicalKindOfPaymentList == null)
            {
                RGetKindOfPaymentListService service = new RGetKindOfPaymentListService();

                objTypicalKindOfPaymentList = new RStandardCollection();
                objTypicalKindOfPaymentList.Load(service);
            }
            
            return objTypicalKindOfPaymentList;
        }

        #endregion

        /// <summary>
        /// GetAvailableTemplatesForOwner
        /// </summary>
        public static RTypicalLegalPaymentTemplateCollection GetAvailableTemplatesForOwner(IObject owner)
        {
            // Receives one head template per TemplateID group; sorting by Name happens only when
            // the result is returned.
            var result = new RTypicalLegalPaymentTemplateCollection();

            var objTemplates = new RTypicalLegalPaymentTemplateCollection();
            objTemplates.Adapter = new RGetAvailableLegalPaymentTemplateCollectionService(owner);
            
            objTemplates.Load();

            var subTemplates = new RTypicalLegalPaymentTemplateCollection();

            Decimal? CurrentParentID = null;
            RTypicalLegalPaymentTemplate objFirstTemplate = null;


            // Rows are grouped by runs of equal TemplateID, so rows sharing a TemplateID must
            // arrive next to each other. For example, TemplateIDs 5, 5, 7 give two heads: the
            // first 5-row holding both 5-rows, and the 7-row holding itself.
            foreach (RTypicalLegalPaymentTemplate objTemplate in objTemplates)
            {
                // A new group starts on the first row, while CurrentParentID is still null, or
                // whenever TemplateID changes. The previous head, if there is one, then receives
                // the rows gathered so far and is added to result.
                if (objTemplate.TemplateID != CurrentParentID || !CurrentParentID.HasValue)
                {
                    if (objFirstTemplate != null)
                    {
                        objFirstTemplate.SetAllTemplates(subTemplates);
                        result.Add(objFirstTemplate);
                    }
                    subTemplates.Clear();

                    objFirstTemplate = objTemplate;
                    CurrentParentID = objTemplate.TemplateID;
                }
                // Every row, including the head itself, joins its group's list.
                subTemplates.Add(objTemplate);
            }
            // The loop hands over a group only when the next one begins, so the last group is
            // handed over here; with no rows loaded, result stays empty.
            if (objFirstTemplate != null)
            {
                objFirstTemplate.SetAllTemplates(subTemplates);
                result.Add(objFirstTemplate);
            }

            return new RTypicalLegalPaymentTemplateCollection(result.OrderBy(p => p.Name));
        }
    }

    #region RTypicalLegalPaymentParameterCollection
    [RReadCollection("LEGAL_PAYMENT.TemplateParams_GetListCRS", AutoAddErrorParam = false
				, ColID = "t29obid"
				)]
    public class RTypicalLegalPaymentParameterCollection : RObjectCollection<ITypicalLegalPaymentParameter>, ITypicalLegalPaymentParameterCollection
    {
        /// <summary>
        /// Binds the adapter to a service for the given template and loads at once, instead of
        /// using the read procedure named on the class.
        /// </summary>
        public static RTypicalLegalPaymentParameterCollection GetPaymentTemplateIndividualParams(RTypicalLegalPaymentTemplate paymentTemplate)
        {
            RTypicalLegalPaymentParameterCollection result = new RTypicalLegalPaymentParameterCollection();
            result.Adapter = new RGetIndividualTypicalLegalPaymentTemplateParametersService(paymentTemplate);
            result.Load();

            return result;
        }


    }
    #endregion

    #region RTypicalLegalPaymentTemplateParameterCollection
    [RReadCollection("Legal_Payment.Templates_GetParametersCRS", AutoAddErrorParam = false
            )]
    public class RTypicalLegalPaymentTemplateParameterCollection : RBaseObjectCollection<ITypicalLegalPaymentTemplateParameter>
    {
        /// <summary>
        /// Owning template. The TemplateId service argument reads its ID, so it must be set,
        /// through the template constructor or the property, before the collection loads.
        /// </summary>
        RTypicalLegalPaymentTemplate objTypicalLegalPaymentTemplate;

        /// <summary>
        /// Конструктор
        /// </summary>
        public RTypicalLegalPaymentTemplateParameterCollection(RTypicalLegalPaymentTemplate p_objTypicalLegalPaymentTemplate)
        {
            TypicalLegalPaymentTemplate = p_objTypicalLegalPaymentTemplate;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RTypicalLegalPaymentTemplateParameterCollection(IEnumerable<RTypicalLegalPaymentTemplateParameter> coll)
			: base(coll)
		{
		}
        /// <summary>
        /// Конструктор
        /// </summary>
		private RTypicalLegalPaymentTemplateParameterCollection()
			: base()
		{
		}

        /// <summary>
        /// Шаблон параметров в типовом ВП
        /// </summary>
        [RNonServiceProperty]
        public RTypicalLegalPaymentTemplate TypicalLegalPaymentTemplate
        {
            get { return objTypicalLegalPaymentTemplate; }
            set { objTypicalLegalPaymentTemplate = value; }
        }

        /// <summary>
        /// Идентификатор шаблона ВП
        /// </summary>
        [RServiceProperty("p_nTEMP")]
        decimal TemplateId
        {
            // Supplies p_nTEMP to the read procedure; if no template is assigned, reading it
            // throws a NullReferenceException.
            get { return TypicalLegalPaymentTemplate.ID; }
        }


        /// <summary>
        /// Найти параметр по коду
        /// </summary>
        /// <param name="p_sCode"></param>
        /// <returns></returns>
        public RTypicalLegalPaymentParameter FindByCode(string p_sCode)
        {
            RTypicalLegalPaymentTemplateParameter TemplateParameter;
            try
            {
                // First throws when no parameter has the code, and the catch turns that into null.
                // A parameter whose TypicalLegalPaymentParameter is null also throws inside the
                // lambda and ends as null.
                TemplateParameter = this.First(p => p.TypicalLegalPaymentParameter.Code == p_sCode) as RTypicalLegalPaymentTemplateParameter;
            }
            catch
            {
                return null;
            }
            return TemplateParameter.TypicalLegalPaymentParameter;
        }

        /// <summary>
        /// Найти параметр шаблона по коду
        /// </summary>
        public RTypicalLegalPaymentTemplateParameter FindTemplateParameterByCode(string p_sCode)
        {
            RTypicalLegalPaymentTemplateParameter TemplateParameter;
            try
            {
                // Same lookup as FindByCode, but it returns the template parameter itself rather
                // than its inner parameter; no match gives null.
                TemplateParameter = this.First(p => p.TypicalLegalPaymentParameter.Code == p_sCode) as RTypicalLegalPaymentTemplateParameter;
            }
            catch
            {
                return null;
            }
            return TemplateParameter;
        }

        public override void Save(IRSaveProvider provider)
        {
            // Each parameter is pointed at this collection's template before the base save, so
            // every row written belongs to that template.
            foreach (RTypicalLegalPaymentTemplateParameter TempleteParam in Items)
            {
                TempleteParam.TypicalLegalPaymentTemplate = TypicalLegalPaymentTemplate;
            }
            base.Save(provider);
        }


    }
    #endregion

	#region RKindOfLegalPaymentCollection
	/// <summary>
	/// The read arguments p_nMBID and p_nMBST come from Owner's ID and TypeID, so Owner must be set
	/// before Load.
	/// </summary>
	[RReadCollection("LEGAL_PAYMENT.KindOfPayment_GetListCRS", AutoAddErrorParam = false
				, ColID = "n62obid"
				)]
	public class RKindOfLegalPaymentCollection : RObjectCollection<IKindOfLegalPayment>, IKindOfLegalPaymentCollection
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RKindOfLegalPaymentCollection(RObject p_objOwner)
            : base()
        {
            this.Owner = p_objOwner;
        }

        /// <summary>
        /// Built from an existing sequence, the collection has a null Owner. Collections made by
        /// GetByTemplateID and CreateNewCollection therefore keep no owner until one is assigned,
        /// and the owner-based read arguments would fail on them.
        /// </summary>
        public RKindOfLegalPaymentCollection(IEnumerable<IKindOfLegalPayment> coll)
            : base(coll)
        {

        }

        RObject objOwner;
        /// <summary>
        /// Объект актуальности шаблонов
        /// </summary>
        [RNonServiceProperty]
        public RObject Owner
        {
            get { return objOwner; }
            set { objOwner = value; }
        }

        /// <summary>
        /// Код объекта актуальности шаблонов
        /// </summary>
        [RServiceProperty("p_nMBID")]
        decimal OwnerID
        {
            get { return Owner.ID; }
        }

        /// <summary>
        /// Тип объекта актуальности шаблонов
        /// </summary>
        [RServiceProperty("p_nMBST")]
        decimal OwnerType
        {
            get { return Owner.TypeID; }
        }

        /// <summary>
        /// Найти элемент по "Вид платежа" в коллекции
        /// </summary>
        public RKindOfLegalPayment FindByTypicalKindOfPaymentID(IStandardCollectionItem p_objTypicalKindOfPaymentID)
        {
            RKindOfLegalPayment result;
            try
            {
                // Matches on the standard item's ID. No match, or an item whose
                // TypicalKindOfPayment is null, ends in the catch and returns null.
                result = this.First(p => p.TypicalKindOfPayment.ID == p_objTypicalKindOfPaymentID.ID) as RKindOfLegalPayment;
            }
            catch { result = null; }
            return result;
        }
        #region GetByTemplateID

        /// <summary>
        /// GetByTemplateID
        /// </summary>
        public RKindOfLegalPaymentCollection GetByTemplateID(RTypicalLegalPaymentTemplate template)
        {
            // Keeps the items whose TemplateID equals the given template's TemplateID, in a new
            // collection that has no owner.
            return new RKindOfLegalPaymentCollection(this.Where(p => p.TemplateID == template.TemplateID));
        }
        #endregion


        /// <summary>
        /// Объект актуальности шаблона
        /// </summary>
        IObject IKindOfLegalPaymentCollection.Owner
        {
            get { return this.Owner; }
        }

        /// <summary>
        /// Создает новую коллекцию типовых ВП
        /// </summary>
        /// <param name="cols">Типовые ВП</param>
        /// <returns>Коллекция типовых ВП</returns>
        public IKindOfLegalPaymentCollection CreateNewCollection(IEnumerable<IKindOfLegalPayment> cols)
        {
            return new RKindOfLegalPaymentCollection(cols);
        }

        /// <summary>
        /// Создает новый параметр
        /// </summary>
        /// <returns>Типовой ВП</returns>
        public IKindOfLegalPayment CreateNewElement()
        {
            // The element is constructed as new and added straight to Items, so it is part of the
            // next save and of duplicate validation.
            var newKindOfPayment = new RKindOfLegalPayment(true);
            this.Items.Add(newKindOfPayment);
            return newKindOfPayment;
        }

        /// <summary>
        /// Compares every pair i&lt;j once. A pair is flagged only when neither item is deleted,
        /// both have a kind, and the shared ID is positive, so kinds with ID 0 or -1 may repeat.
        /// Three live items with the same kind give three errors, one per pair, each naming the
        /// later item's kind.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
        {
            var result = base.VirtValidateBeforeSaving(pConnection);
            //Дополнительная проверка. Не выбраны два одинаковых вида платежа
            for (int i = 0; i < Count; i++)
                for (int j = i + 1; j < Count; j++)
            {                
                if ((!this.Items[i].Deleted && !this.Items[j].Deleted) &&
                    (this.Items[i].TypicalKindOfPayment != null && this.Items[j].TypicalKindOfPayment != null) &&
                    this.Items[i].TypicalKindOfPayment.ID > 0 && this.Items[i].TypicalKindOfPayment.ID == this.Items[j].TypicalKindOfPayment.ID)
                {
                    result.Add(new RError("TEXT", "Задан неуникальный вид платежа: ".ConcatSpace(this.Items[j].TypicalKindOfPayment.Name)));
                }
            }
            return result;
        }


		public override void Save(IRSaveProvider provider)
		{
			// Each item receives the collection's Owner before the base save; the item's Owner
			// property maps TypeID and ID to save parameters, so every row is written against this
			// owner.
			foreach (RKindOfLegalPayment TypicalLegalPaymentTemplate in this)
			{
				TypicalLegalPaymentTemplate.Owner = Owner;
			}
			base.Save(provider);
		}

        /// <summary>
        /// Deletion is one service call keyed by Owner rather than a delete per item, and
        /// base.Delete is not invoked.
        /// </summary>
        public override void Delete(IRSaveProvider provider)
        {
            var service = new RDeleteKindOfLegalPaymentCollection(Owner);
            service.Execute(provider);
        }
    }
    #endregion

    /// <summary>
    /// Pairs an optional owner ID with a string of values whose getter never returns null.
    /// </summary>
    public class RListValueParameterContext
    {
        public RListValueParameterContext(decimal? ownerID, String  stringValues)
        {
            OwnerID = ownerID;
            StringValues = stringValues;
        }

        /// <summary>
        /// Starts with StringValues set to the empty string.
        /// </summary>
        public RListValueParameterContext(decimal? ownerID)
            : this(ownerID, string.Empty)
        {

        }

        private String stringValues;
        public String StringValues
        {
            get
            {
                // Null or empty is replaced by string.Empty and stored, so readers never see null
                // even after null is assigned.
                if (string.IsNullOrEmpty(stringValues))
                    stringValues = string.Empty;
                return stringValues;
            }
            set { stringValues = value; }
        }

        public decimal? OwnerID { get; set; }
    }
}
