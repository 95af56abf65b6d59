/*
 * Holds the partial payment condition groups of a letter of credit, built from the
 * PartialPaymentConditionGroup list of a structure object with one group per item. CloneTo makes a
 * separate copy of every group that shares the same structure nodes. With saveToStructure, it
 * first gives groups without a node a new list item and then writes each copy back. Validate
 * checks the groups that are not deleted against the letter of credit's document list and amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core;

namespace QUARATOR.Payment.LetterOfCredit
{
    /*
     *структура данных описывающих группы условии частичной оплаты
     * 
     * "PartialPaymentConditionGroup":[
         * {
            "ID":{"T945GRID":DATA_ID},
            "Name":{"T945NAME":DATA_NAME},
            "Percent":{"T945PRCT":DATA_CALCULATION_PERCENT},
            "ConstantAmount":{"T945CNST":DATA_CONSTANT_AMOUNT}
            "GroupDocument":[
                {
                "DocumentName":{"T945NDOC":DATA_DOC_NAME}
                },
                {
                "DocumentName":{"T945NDOC":DATA_DOC_NAME}
                }
                ]
        }
        ]
     * */

    public class RPartialPaymentConditionGroupCollection : ObservableCollectionAdv<RPartialPaymentConditionGroup>
    {
        /// <summary>
        /// The PartialPaymentConditionGroup list node. It is null when the collection is built
        /// without a structure or the structure has no such entry, and then CloneTo with saving
        /// cannot add nodes for new groups.
        /// </summary>
        private IDynamicTypeDescriptor _docs;

        public RPartialPaymentConditionGroupCollection(QUARATOR.Common.RStructureBaseObject structList)
        {
            if (structList != null)
            {
                _docs = structList["PartialPaymentConditionGroup"];
                if (_docs != null)
                {
                    if (_docs.Values.Count == 0)
                    {
                        this.Clear();
                        return;
                    }

                    IDynamicTypeDescriptor item;

                    foreach (INamedValue value in _docs.Values)
                    {
                        item = value as IDynamicTypeDescriptor;
                        this.Add(new RPartialPaymentConditionGroup(item));

                    }
                }
            }
        }
        public RPartialPaymentConditionGroupCollection()
        {

        }

        public void CloneTo(RPartialPaymentConditionGroupCollection destination, bool saveToStructure)
        {
            destination.Clear();
            destination._docs = this._docs;

            foreach (RPartialPaymentConditionGroup item in this)
            {
                // Each copy starts as a new group in percent mode and then takes every field from
                // the source, including its New and Deleted flags, so deleted groups are copied
                // too and saved as deleted nodes.
                RPartialPaymentConditionGroup itemNew = new RPartialPaymentConditionGroup(true);
                if (saveToStructure)
                {
                    // The node must be attached to the source item before cloning, because CloneTo
                    // hands the source's node to the copy, so a new group ends up with its list
                    // item in both the source and the copy.
                    item.SetStructureIfNew(this._docs);
                }
                item.CloneTo(itemNew, saveToStructure);
                destination.Add(itemNew);

            }
        }
     
        public void ClearStructure()
        {
            foreach (RPartialPaymentConditionGroup item in this)
            {
                item.ClearStructure();
            }
        }

        public IErrorCollection Validate(RLetterCredit LC)
        {
            IErrorCollection lstErrors = new RErrorCollection();
            // Deleted groups are skipped. Every document name in a remaining group must match, by
            // exact name, a non-deleted document in the letter of credit's list.
            foreach (RPartialPaymentConditionGroup item in this.Where(p => !p.Deleted))
            {
                lstErrors.AddRange(item.Validate());
                foreach (string docName in item.DocumentNameList)
                {
                    if (LC.DocList.Where(p => !p.IsDeleted && p.Name == docName).FirstOrDefault() == null)
                    {
                        lstErrors.Add(new RError("TEXT", "Группа №" + item.ID.ToString() + ": Документ с именем " + docName + " отсутсвует в общем списке документов"));
                    }

                }

                if (!item.IsPercentMethod)
                {
                    // ConstantAmount is compared with AmountInMinimalUnit, so both are held in the
                    // same unit. The message shows the amount multiplied by the currency's CRCF
                    // next to Summ.Amount.
                    if (item.ConstantAmount > LC.Summ.AmountInMinimalUnit)
                    {
                        lstErrors.Add(new RError("TEXT", "Группа №" + item.ID.ToString() + ": Значение суммы по частичной оплате (" + string.Format("{0:N}", item.ConstantAmount * LC.Summ.Currency.CRCF) + ") больше суммы аккредитива (" + string.Format("{0:N}", LC.Summ.Amount) + ")"));
                    }
                }

            }

            // A non-deleted document may belong to at most one non-deleted group. A document named
            // in two or more groups yields one error, not one per group.
            foreach (RRequiredDoc doc in LC.DocList.Where(p => !p.IsDeleted))
            {
                IEnumerable<RPartialPaymentConditionGroup> lstGroups = this.Where(p => p.DocumentNameList.Contains(doc.Name) && !p.Deleted);
                if (lstGroups.Count() > 1)
                {
                    lstErrors.Add(new RError("TEXT", "Документ с именем " + doc.Name + " присутствует более чем в одной группе условии частичной оплаты"));
                }
            }

            // At least one non-deleted group is required, so an empty collection always fails.
            if (this.Where(p => !p.Deleted).Count() == 0)
            {
                lstErrors.Add(new RError("TEXT", "Не задана ни одна группа условий для частичной оплаты"));
            }

            return lstErrors;
        }
    }
}
