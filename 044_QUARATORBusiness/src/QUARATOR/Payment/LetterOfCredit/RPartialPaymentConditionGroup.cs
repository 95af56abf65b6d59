/*
 * Represents one group of partial payment conditions of a letter of credit and keeps it in step
 * with a dynamic structure node laid out as the comments in ParseStructure show. A group built
 * from a node reads ID, Name, Percent, ConstantAmount and the document names out of it. A group
 * built with isNew has no node until SetStructureIfNew attaches a new list item. CloneTo copies
 * one group into another and, when asked, writes the copy back into the node through
 * SaveToStructure, so edits reach the structure only on that step. Percent and ConstantAmount are
 * alternatives chosen by IsPercentMethod, and VirtCheckValue reports the one the chosen method
 * needs when it is missing or zero.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core;

namespace QUARATOR.Payment.LetterOfCredit
{
    public class RPartialPaymentConditionGroup: RObject
    {
        #region Internal fields

        private decimal? _percent;
        private decimal? _constantAmount;
        private ObservableCollection<string> _documentNameList;
        private bool _isPercentMethod;
        /// <summary>
        /// The structure node this group reads from and writes to. It is null for a group built
        /// with isNew until SetStructureIfNew or CloneTo gives it one, and while it is null
        /// SaveToStructure and ClearStructure do nothing.
        /// </summary>
        private IDynamicTypeDescriptor _structDoc;

        #endregion
        #region Constructor

        public RPartialPaymentConditionGroup(IDynamicTypeDescriptor structDoc) : base()
        {
            _structDoc = structDoc;
            ParseStructure(structDoc);
        }
        /// <summary>
        /// Starts in percent mode with no node, and Percent and ConstantAmount stay null.
        /// </summary>
        public RPartialPaymentConditionGroup(bool isNew) : base(isNew)
        { 
            IsPercentMethod= true;
            _structDoc = null;
        }

        #endregion
        #region Public properties

        [RValidateProperty]
        public decimal? Percent
        {
            get { return _percent; }
            set
            {
                _percent = value; RaisePropertyChanged<decimal?>(() => Percent);
            }
        }

        [RValidateProperty]
        public decimal? ConstantAmount
        {
            get { return _constantAmount; }
            set { _constantAmount = value; RaisePropertyChanged<decimal?>(() => ConstantAmount); }
        }

        [RValidateProperty]
        public ObservableCollection<string> DocumentNameList
        {
            get
            {
                // The list is created on first read and its CollectionChanged is hooked here, so
                // adding or removing names from any caller raises a DocumentNameList change.
                if (_documentNameList == null)
                {
                    _documentNameList = new ObservableCollection<string>();
                    _documentNameList.CollectionChanged += new NotifyCollectionChangedEventHandler(_documentNameList_CollectionChanged);
                }
                return _documentNameList;
            }
            
        }

        void _documentNameList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged<ObservableCollection<string>>(() => DocumentNameList);
        }

        [RValidateProperty]
        public bool IsPercentMethod
        {
            get { return _isPercentMethod; }
            // Switching the method also raises changes for ConstantAmount and Percent, because
            // VirtCheckValue decides from this flag which of them is required.
            set { _isPercentMethod = value;RaisePropertyChanged<bool>(() => IsPercentMethod);
            RaisePropertyChanged<decimal?>(() => ConstantAmount);
            RaisePropertyChanged<decimal?>(() => Percent);
            }
        }

        #endregion
        #region Internal methods

        private void ParseStructure(IDynamicTypeDescriptor structDoc)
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
            IAttributeValue attr;


            // Each attribute is optional: a missing attribute or a null value leaves ID and Name
            // as they were.
            attr = structDoc["ID"];

            if (attr != null)
            {
                if (attr.Value != null)
                {
                    ID = Convert.ToDecimal(attr.Value);
                }
            }

            attr = structDoc["Name"];
            if (attr != null)
            {
                if (attr.Value != null)
                {
                    Name = attr.Value.ToString();
                }
            }

            // Percent and ConstantAmount are reset first, so a missing or null attribute leaves
            // them null rather than keeping an earlier value.
            Percent = null;
            attr = structDoc["Percent"];
            if (attr != null)
            {
                if (attr.Value != null)
                {
                    Percent = Convert.ToDecimal(attr.Value);
                }
            }

            ConstantAmount = null;
            attr = structDoc["ConstantAmount"];
            if (attr != null)
            {
                if (attr.Value != null)
                {
                    ConstantAmount= Convert.ToDecimal(attr.Value);
                }
            }

            // The list is rebuilt from scratch. Each GroupDocument item adds its DocumentName,
            // when present and non-null, in structure order, and duplicates are kept.
            DocumentNameList.Clear();

            attr = structDoc["GroupDocument"];
            if (attr != null)
            {
                IDynamicTypeDescriptor docList = attr as IDynamicTypeDescriptor;

                if (docList != null)
                {
                    if (docList.Values.Count > 0)
                    {
                        IDynamicTypeDescriptor item;
                        foreach (INamedValue value in docList.Values)
                        {
                            item = value as IDynamicTypeDescriptor;
                            attr = item["DocumentName"];
                            if (attr != null)
                            {
                                if (attr.Value != null)
                                {
                                    DocumentNameList.Add(attr.Value.ToString());
                                }
                            }
                        }
                    }
                }
            }

            // A group read from a node counts as existing. The method is inferred from
            // ConstantAmount: with no ConstantAmount the group is in percent mode, so a node
            // holding both Percent 30 and ConstantAmount 500 is read as a fixed amount.
            New = false;
            IsPercentMethod=!this.ConstantAmount.HasValue;
        }

        /// <summary>
        /// Copies every field, then clears the value the chosen method does not use, so only one of
        /// Percent and ConstantAmount survives. Saving writes the destination's cleaned state.
        /// </summary>
        public void CloneTo(RPartialPaymentConditionGroup destination, bool saveToStructure)
        {
            destination.ID = this.ID;
            destination.Name = this.Name;
            destination.Percent= this.Percent;
            destination.ConstantAmount = this.ConstantAmount;
            destination.DocumentNameList.Clear();
            destination.DocumentNameList.AddRange(this.DocumentNameList);
            destination.New = this.New;
            destination.IsPercentMethod = this.IsPercentMethod;
            // The destination shares this group's node, so saving the copy writes into the same
            // structure item.
            destination._structDoc = _structDoc;
            destination.Deleted = this.Deleted;

            // Example: with IsPercentMethod true, Percent 30 and ConstantAmount 500, the
            // destination gets Percent 30 and ConstantAmount null, and the source keeps both
            // values.
            if (destination.IsPercentMethod)
            {
                destination.ConstantAmount = null;
            }
            else
            {
                destination.Percent = null;
            }



            if (saveToStructure)
            {
                destination.SaveToStructure();
            }

        }

        /// <summary>
        /// Acts only when the group has no node yet and the given descriptor is an
        /// IAttributeListValue. It then appends a new item to that list and adopts it as the node.
        /// A group that already has a node keeps it.
        /// </summary>
        public void SetStructureIfNew(IDynamicTypeDescriptor structDoc)
        {
            if (_structDoc == null) 
            {
                if (structDoc is IAttributeListValue)
                {
                    IAttributeValue item = (structDoc as IAttributeListValue).AddNewItem();
                    _structDoc = item as IDynamicTypeDescriptor;
                    
                }
                
            }
        }

        /// <summary>
        /// Writes the group's state into its node. A deleted group marks the node deleted but still
        /// has its values written. ID, Name, Percent and ConstantAmount are written as they stand,
        /// nulls included, for each attribute the node has.
        /// </summary>
        private void SaveToStructure()
        {


            if (_structDoc != null)
            {
                if (this.Deleted)
                {
                    IBaseObject baseObj = _structDoc as IBaseObject;
                    baseObj.Deleted = true;
                }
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
                IAttributeValue attr;


                attr = _structDoc["ID"];

                if (attr != null)
                {
                    attr.Value = this.ID;
                }

                attr = _structDoc["Name"];
                if (attr != null)
                {
                    attr.Value = this.Name;
                    
                }

                
                attr = _structDoc["Percent"];
                if (attr != null)
                {

                    attr.Value = this.Percent;
                    
                }

                
                attr = _structDoc["ConstantAmount"];
                if (attr != null)
                {

                    attr.Value = this.ConstantAmount;
                    
                }

                

                attr = _structDoc["GroupDocument"];
                if (attr != null)
                {
                    IDynamicTypeDescriptor docList = attr as IDynamicTypeDescriptor;

                    if (docList != null)
                    {
                        IDynamicTypeDescriptor item;
                        IBaseObject baseObj;
                        // Document names are replaced rather than merged: every existing
                        // GroupDocument item is marked deleted, then one new item is added for
                        // each name in DocumentNameList.
                        foreach (INamedValue value in docList.Values)
                        {
                            item = value as IDynamicTypeDescriptor;
                            baseObj = item as IBaseObject;
                            baseObj.Deleted = true;
                            
                            
                            
                        }
                        // New items can only be added when the list node is an
                        // IAttributeListValue. Otherwise the old items stay marked deleted and no
                        // names are written.
                        if (docList is IAttributeListValue)
                        {
                        
                            IAttributeListValue lstRef = docList as IAttributeListValue;

                            foreach (string docName in this.DocumentNameList)
                            {
                                IAttributeValue docNameValue = lstRef.AddNewItem();
                                IDynamicTypeDescriptor docNameDescriptor = docNameValue as IDynamicTypeDescriptor;
                                attr = docNameDescriptor["DocumentName"];
                                if (attr != null)
                                {
                                    
                                    attr.Value=docName;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the node deleted without touching the group's own Deleted flag or its values.
        /// </summary>
        public void ClearStructure()
        {
            if (_structDoc != null)
            {
                IBaseObject baseObj = _structDoc as IBaseObject;
                baseObj.Deleted = true;
            }
        }

        #endregion
        #region Override methods

        /// <summary>
        /// Only the check for the named property runs. The prefix names the group by its ID, so ID
        /// 5 gives "Группа №5: ".
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection lstErrors = base.VirtCheckValue(propName, propValue);
            string prefix = "Группа №" + this.ID.ToString()+": ";

            switch (propName)
            {
                case "Name":
                    {
                        
                        if (String.IsNullOrEmpty(this.Name))
                        {
                            lstErrors.Add(new RError("TEXT", prefix+"Не задано описание условия."));
                        }
                        break;
                    }

                case "ConstantAmount":
                    // Zero counts the same as null. The amount is required only in fixed-amount
                    // mode, so a null ConstantAmount passes while IsPercentMethod is true.
                    if (ConstantAmount == null || ConstantAmount == 0)
                    {
                        if (IsPercentMethod == false)
                        {
                            lstErrors.Add(new RError("TEXT", prefix+"Не задана сумма"));
                        }
                        
                    }
                    break;

                case "Percent":
                    if (Percent == null || Percent == 0)
                    {
                        if (IsPercentMethod == true)
                        {
                            lstErrors.Add(new RError("TEXT", prefix+"Не задана доля в %"));
                        }
                    }
                    break;

                case "IsPercentMethod":
                    // Checking the flag re-checks whichever value the current method needs. In
                    // percent mode, a Percent of null or 0 reports the missing share. In
                    // fixed-amount mode, a ConstantAmount of null or 0 reports the missing amount.
                    if ((Percent == null || Percent == 0) && IsPercentMethod == true)
                    {
                        lstErrors.Add(new RError("TEXT", prefix+"Не задана доля в %"));
                    }
                    else
                    {
                        if (ConstantAmount == null || ConstantAmount == 0)
                        {
                            if (IsPercentMethod == false)
                            {
                                lstErrors.Add(new RError("TEXT", prefix+"Не задана сумма"));
                                
                            }
                        }
                    }
                    break;

                case "DocumentNameList":
                    // A group must list at least one required document.
                    if (DocumentNameList.Count == 0)
                    {
                        lstErrors.Add(new RError("TEXT", prefix+"Не задан ни один требуемый документ в группе"));
                    }
                    break;
            }

            return lstErrors;
        }

        /// <summary>
        /// Loading from a save provider does nothing; a group's state comes from its structure node
        /// or from CloneTo instead.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
        }

        #endregion
    }
}
