/*
 * WPF control that shows three checkable lists of reference codes (suspect codes, unusual codes
 * and bank criteria) for one operation document. Setting OperationDocument rebuilds all three
 * lists from the shared codes manager. A code starts checked when its Code string is in the
 * matching list attribute of the document. The control then listens to each item, and every later
 * IsChecked change is written straight back into that document's attribute list, so the document
 * and the check boxes stay in step.
 */
using System.Collections.Generic;
using QUARATOR.Collection;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ComponentModel;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.ViewModel.FinancialMonitoring;
using System.Windows.Data;

namespace QUARATOR.Controls.Xaml
{
    public class ROperdocSuspectCodeList : Control
    {
        #region Fields

        /// <summary>
        /// Of the four properties, only this one has a change callback, and that callback drives
        /// all list rebuilding.
        /// </summary>
        public static readonly DependencyProperty OperationDocumentProperty;

        public static readonly DependencyProperty SuspectOperationCodesProperty;

        public static readonly DependencyProperty UnusualOperationCodesProperty;

        public static readonly DependencyProperty SuspectOperationBankCriteriasProperty;

        /// <summary>
        /// Static, so every instance shares one manager, resolved the first time it is needed.
        /// </summary>
        static ISuspectOperationCodesManager m_SuspectOperationCodesManager;

        #endregion

        static ROperdocSuspectCodeList()
        {
            OperationDocumentProperty = DependencyProperty.Register("OperationDocument",
                typeof(IObject), typeof(ROperdocSuspectCodeList),
                new PropertyMetadata((d, args) =>
                {
                    OnOperationDocumentChanged(d, args);
                }));
            
            // Registered with a null default so that instances never share a mutable collection;
            // the constructor supplies a fresh collection per instance.
            SuspectOperationCodesProperty = DependencyProperty.Register("SuspectOperationCodes",
                typeof(RSuspectCodeBaseViewCollection), typeof(ROperdocSuspectCodeList),
                new PropertyMetadata(null));
            
            UnusualOperationCodesProperty = DependencyProperty.Register("UnusualOperationCodes",
                typeof(RSuspectCodeBaseViewCollection), typeof(ROperdocSuspectCodeList),
                new PropertyMetadata(null));

            SuspectOperationBankCriteriasProperty = DependencyProperty.Register("SuspectOperationBankCriterias",
               typeof(RSuspectCodeBaseViewCollection), typeof(ROperdocSuspectCodeList),
               new PropertyMetadata(null));

            // Makes the control's template come from the theme style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ROperdocSuspectCodeList),
                new FrameworkPropertyMetadata(typeof(ROperdocSuspectCodeList)));
        }

        public ROperdocSuspectCodeList()
        {
            SuspectOperationCodes = new RSuspectCodeBaseViewCollection();
            UnusualOperationCodes = new RSuspectCodeBaseViewCollection();
            SuspectOperationBankCriterias = new RSuspectCodeBaseViewCollection();
        }

        #region Methods

        /// <summary>
        /// Detaches the item handler from all three collections, so old items stop writing into the
        /// document.
        /// </summary>
        private void UnSubscribe()
        {
            UnSubscribeCodesCollection(SuspectOperationCodes);
            UnSubscribeCodesCollection(UnusualOperationCodes);
            UnSubscribeCodesCollection(SuspectOperationBankCriterias);
        }

        /// <summary>
        /// A null collection is skipped. Subscribing items after they are built means the IsChecked
        /// value set in their constructor does not write back.
        /// </summary>
        private void SubscribeCodesCollection(IEnumerable<SuspectCodeBaseViewModel> collection)
        {
            if (collection != null)
            {
                foreach (SuspectCodeBaseViewModel item in collection)
                {
                    item.PropertyChanged += ROperdocSuspectCodeList_PropertyChanged;
                }
            }
        }

        private void UnSubscribeCodesCollection(IEnumerable<SuspectCodeBaseViewModel> collection)
        {
            if (collection != null)
            {
                foreach (SuspectCodeBaseViewModel item in collection)
                {
                    item.PropertyChanged -= ROperdocSuspectCodeList_PropertyChanged;
                }
            }
        }
        #endregion

        #region Properties

        public IObject OperationDocument
        { 
            get { return (IObject)GetValue(OperationDocumentProperty); }
            set { SetValue(OperationDocumentProperty, value); }
        }

        /// <summary>
        /// Runs on every change of OperationDocument. A non-null document empties the three lists
        /// and refills them from the manager's reference lists; a null document only detaches the
        /// item handlers.
        /// </summary>
        private static void OnOperationDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            ROperdocSuspectCodeList control = d as ROperdocSuspectCodeList;
            if (control != null)
            {
                if (control.OperationDocument != null)
                {
                    IList<ISuspectOperationRefCode> suspectCodes = SuspectOperationCodesManager.SuspectOperationCodes;
                    IList<IUnusualOperationRefCode> unusualCodes = SuspectOperationCodesManager.UnusualOperationCodes;
                    IList<ISuspectOperationRefBankCriteria> bankCriterias = SuspectOperationCodesManager.SuspectOperationBankCriterias;
                    // Each attribute's Value is used as a List<string> of selected codes; the same
                    // list object is later edited in place by the item handler.
                    IAttributeSingleValue suspectCodesAttribute = control.OperationDocument[AttributeSystemName.SUSPECT_OPERATION_CODES] as IAttributeSingleValue;
                    IAttributeSingleValue unusualCodesAttribute = control.OperationDocument[AttributeSystemName.UNUSUAL_OPERATION_CODES] as IAttributeSingleValue;
                    IAttributeSingleValue bankCriteriasAttribute = control.OperationDocument[AttributeSystemName.SUSPECT_OPERATION_CRITERIA] as IAttributeSingleValue;
                    control.SuspectOperationCodes.Clear();
                    control.UnusualOperationCodes.Clear();
                    control.SuspectOperationBankCriterias.Clear();
                    // Example: if the document's list is ["1001"] and the manager offers codes
                    // 1001 and 1002, item 1001 starts checked and item 1002 unchecked.
                    List<SuspectCodeBaseViewModel> items = suspectCodes.Select(code => new SuspectCodeBaseViewModel(code,
                        (suspectCodesAttribute.Value as List<string>).Any(v => v == code.Code))).ToList();
                    control.SubscribeCodesCollection(items);
                    control.SuspectOperationCodes.AddRange(items);
                    items = unusualCodes.Select(code => new SuspectCodeBaseViewModel(code,
                         (unusualCodesAttribute.Value as List<string>).Any(v => v == code.Code))).ToList();
                    control.SubscribeCodesCollection(items);
                    control.UnusualOperationCodes.AddRange(items);
                    items = bankCriterias.Select(code => new SuspectCodeBaseViewModel(code,
                        (bankCriteriasAttribute.Value as List<string>).Any(v => v == code.Code))).ToList();
                    control.SubscribeCodesCollection(items);
                    control.SuspectOperationBankCriterias.AddRange(items);
                    // Sorting goes through each collection's default view, so the lists are shown
                    // ordered by Code ascending while the collections keep insertion order.
                    control.GetSuspectCodeListCollectionView().SortDescriptions.Add(new SortDescription("Code", ListSortDirection.Ascending));
                    control.GetUnusualCodeListCollectionView().SortDescriptions.Add(new SortDescription("Code", ListSortDirection.Ascending));
                    control.GetSuspectBankCriteriasCollectionView().SortDescriptions.Add(new SortDescription("Code", ListSortDirection.Ascending));
                }
                else
                {
                    // The lists are not cleared here; their items stay shown but no longer update
                    // any document.
                    control.UnSubscribe();
                }
            }
        }

        public RSuspectCodeBaseViewCollection SuspectOperationCodes
        {
            get { return (RSuspectCodeBaseViewCollection)GetValue(SuspectOperationCodesProperty); }
            set { SetValue(SuspectOperationCodesProperty, value); }
        }

        public RSuspectCodeBaseViewCollection UnusualOperationCodes
        {
            get { return (RSuspectCodeBaseViewCollection)GetValue(UnusualOperationCodesProperty); }
            set { SetValue(UnusualOperationCodesProperty, value); }
        }

        public RSuspectCodeBaseViewCollection SuspectOperationBankCriterias
        {
            get { return (RSuspectCodeBaseViewCollection)GetValue(SuspectOperationBankCriteriasProperty); }
            set { SetValue(SuspectOperationBankCriteriasProperty, value); }
        }

        /// <summary>
        /// Lazily resolves the manager from ServiceLocator on first access and caches it in the
        /// static field.
        /// </summary>
        private static ISuspectOperationCodesManager SuspectOperationCodesManager
        {
            get
            {
                if (m_SuspectOperationCodesManager == null)
                {
                    m_SuspectOperationCodesManager = ServiceLocator.Instance.Resolve<ISuspectOperationCodesManager>();
                }
                return m_SuspectOperationCodesManager;
            }
        }

        /// <summary>
        /// The cast expects the default view to be an RListCollectionView, the type
        /// RSuspectCodeBaseViewCollection.VirtCreateView builds.
        /// </summary>
        private RListCollectionView<SuspectCodeBaseViewModel> GetSuspectCodeListCollectionView()
        {
            return (RListCollectionView<SuspectCodeBaseViewModel>)CollectionViewSource.GetDefaultView(SuspectOperationCodes);
        }

        private RListCollectionView<SuspectCodeBaseViewModel> GetUnusualCodeListCollectionView()
        {
            return (RListCollectionView<SuspectCodeBaseViewModel>)CollectionViewSource.GetDefaultView(UnusualOperationCodes);
        }

        private RListCollectionView<SuspectCodeBaseViewModel> GetSuspectBankCriteriasCollectionView()
        {
            return (RListCollectionView<SuspectCodeBaseViewModel>)CollectionViewSource.GetDefaultView(SuspectOperationBankCriterias);
        }
        #endregion


        /// <summary>
        /// Reacts only to IsChecked changes. It picks the target attribute from the item's CodeType
        /// and edits the current document's list.
        /// </summary>
        private void ROperdocSuspectCodeList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                SuspectCodeBaseViewModel model = sender as SuspectCodeBaseViewModel;
                if (model != null)
                {
                    AttributeSystemName attributeName;
                    // SuspectCode maps to the suspect codes attribute and UnusualCode to the
                    // unusual codes attribute; every other type falls through to the bank criteria
                    // attribute.
                    if (model.CodeType == SuspectOperationCodeType.SuspectCode)
                    {
                        attributeName = AttributeSystemName.SUSPECT_OPERATION_CODES;
                    }
                    else if(model.CodeType == SuspectOperationCodeType.UnusualCode)
                    {
                        attributeName = AttributeSystemName.UNUSUAL_OPERATION_CODES;
                    }
                    else
                    {
                        attributeName = AttributeSystemName.SUSPECT_OPERATION_CRITERIA;
                    }

                    IAttributeSingleValue codesAttribute = OperationDocument[attributeName] as IAttributeSingleValue;
                    List<string> value = codesAttribute.Value as List<string>;
                    // Checking adds the code only when Exist does not report it already present.
                    // Unchecking removes one occurrence, and does nothing if the code is absent.
                    // For example, checking 1002 makes the list ["1001","1002"], and unchecking
                    // 1001 then leaves ["1002"].
                    if (model.IsChecked && !value.Exist(model.Code))
                    {
                        value.Add(model.Code);
                    }
                    if (!model.IsChecked)
                    {
                        value.Remove(model.Code);
                    }
                }
            }
        }
    }
}
