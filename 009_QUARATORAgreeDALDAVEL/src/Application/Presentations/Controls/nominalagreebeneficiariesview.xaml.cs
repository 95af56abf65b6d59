/*
 * Provides a WPF control for editing the nominal-account documents of an agreement. A Documents
 * dependency property supplies the collection, and DocumentsToView shows it without deleted
 * entries. Selecting a document loads its document type, the allowed beneficiary types and the
 * beneficiary person or legal entity. Changing the type of an unsaved document replaces it with a
 * fresh document at the same position, and choosing a beneficiary writes it into the selected
 * document. Almost every setter ends in CheckError, which revalidates the documents and reports
 * the selected one's errors under this view's property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;

using QUARATOR.Business.Document;
using QUARATOR.Business.Document.Linq;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Billing;
using QUARATOR.Business.Card;

using QUARATOR.ClientUI.Server;

using QUARATOR.BankProductLocalView;
using QUARATOR.BankProduct.Product;

using QUARATOR.BusinessFactory;

using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager;

using QUARATOR.View.Core;
using QUARATOR.Controls;
using QUARATOR.SpecialControls;

using QUARATOR.BankProduct;
using QUARATOR.Core;

using QUARATOR.ClientUI.SpecialControls.ClientSelectionControl;
using QUARATOR.ClientUI.SpecialControls.LegalSelectionControl;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    /// <summary>
    /// Interaction logic for NominalAgreeBeneficiariesView.xaml
    /// </summary>
    public partial class NominalAgreeBeneficiariesView : RObservableContentControl
    {
        /// <summary>
        /// Only loads the XAML content; all data arrives later through the Documents property.
        /// </summary>
        public NominalAgreeBeneficiariesView()
        {
            InitializeComponent();
        }

        #region Models

        /// <summary>
        /// Backed by DocumentsProperty, so every assignment, including one from a binding, runs
        /// DocumentsUpdated.
        /// </summary>
        public INominalAccountDocumentCollection Documents
        {
            get
            {
                return (INominalAccountDocumentCollection)this.GetValue(DocumentsProperty);
            }

            set
            {
                this.SetValue(DocumentsProperty, value);
            }
        }

        /// <summary>
        /// Список документов для просмотра
        /// </summary>
        private ICollectionView documentsToView;
        /// <summary>
        /// Each read fetches the default collection view of Documents and reattaches the
        /// FilterDeleted filter; while Documents is null there is no view and null is returned.
        /// </summary>
        public ICollectionView DocumentsToView
        {
            get
            {
                documentsToView = CollectionViewSource.GetDefaultView(Documents);
                
                if (documentsToView != null)
                {
                    documentsToView.Filter = new Predicate<object>(FilterDeleted);                    
                }
                return documentsToView;
            }
        }

        /// <summary>
        /// Keeps an item only if it is a nominal-account document flagged neither Deleted nor in
        /// the DELETED application state; any other object, or null, is hidden.
        /// </summary>
        bool FilterDeleted(object currentDoc)
        {
            INominalAccountDocument doc = currentDoc as INominalAccountDocument;
            return doc != null && !doc.Deleted && doc.ApplicationState != NominalAccountDocumentState.DELETED;
        }

        /// <summary>
        /// Выбранный документ
        /// </summary>
        private INominalAccountDocument selectedDocument;
        /// <summary>
        /// The setter rebuilds all per-document state in order: document type, beneficiary type
        /// list, beneficiary type, then the person or entity object. It assigns the private fields
        /// directly, because the SelectedDocumentType and SelectedBeneficiaryType setters would
        /// replace the document or its beneficiary.
        /// </summary>
        public INominalAccountDocument SelectedDocument
        {
            get { return selectedDocument; }

            set
            {
                selectedDocument = value;
                RaisePropertyChanged(() => SelectedDocument);

                // Null when there is no document or the document has no metadata object.
                selectedDocumentType = selectedDocument != null && (selectedDocument).MetadataObject != null ? RTypePull.GetTypeDeclaration((selectedDocument).MetadataObject.ID) : null;
                RaisePropertyChanged(() => SelectedDocumentType);

                // Reset so the next BeneficiaryTypes read recomputes the list for the newly loaded
                // document type.
                beneficiaryTypes = null;
                RaisePropertyChanged(() => BeneficiaryTypes);

                selectedBeneficiaryType = selectedDocument != null && selectedDocument.Beneficiary != null ? RTypePull.GetTypeDeclaration((selectedDocument.Beneficiary).MetadataObject.ID) : null;
                RaisePropertyChanged(() => SelectedBeneficiaryType);
                RaisePropertyChanged(() => SetBeneficiaryTypicalOperation);
                RaisePropertyChanged(() => SetBeneficiaryTypicalOperationParameterList);

                RaisePropertyChanged(() => SelectedStartDate);
                RaisePropertyChanged(() => SelectedFinishDate);

                // Both are cleared first so a beneficiary loaded for the previous document doesn't
                // remain.
                legal = null;
                natural = null;

                // An ID of 0 marks an empty placeholder as built by GetEmptyBeneficiary, so there
                // is nothing to load; a non-null type here also guarantees the document and its
                // beneficiary are non-null.
                if (selectedBeneficiaryType != null && selectedDocument.Beneficiary.ID != 0)
                {
                    // Type ID 8 loads the beneficiary as INatural and 99 as ILegal; any other
                    // type, or a factory result of another interface, leaves both null.
                    switch ((long)selectedBeneficiaryType.ID)
                    {
                        case 8:
                            natural = RBusinessObjectFactory.Current.GetObject(
                                selectedDocument.Beneficiary.ID,
                                typeof(INatural)) as INatural;
                            break;
                        case 99:
                            legal = RBusinessObjectFactory.Current.GetObject(
                                selectedDocument.Beneficiary.ID,
                                typeof(ILegal)) as ILegal;
                            break;
                    }
                }

                RaisePropertyChanged(() => BeneficiaryNatural);
                RaisePropertyChanged(() => BeneficiaryLegal);

                CheckError();
            }
        }

        /// <summary>
        /// Proxies the selected document's StartDate: without a selection the getter returns null,
        /// while the setter requires a selected document.
        /// </summary>
        public DateTime? SelectedStartDate
        {
            get
            {
                if (SelectedDocument == null)
                {
                    return null;
                }

                return SelectedDocument.StartDate;
            }
            set
            {
                SelectedDocument.StartDate = value;
                RaisePropertyChanged(() => SelectedStartDate);
                CheckError();
            }
        }

        /// <summary>
        /// Same pattern as SelectedStartDate, applied to FinishDate.
        /// </summary>
        public DateTime? SelectedFinishDate
        {
            get
            {
                if (SelectedDocument == null)
                {
                    return null;
                }

                return SelectedDocument.FinishDate;
            }
            set
            {
                SelectedDocument.FinishDate = value;
                RaisePropertyChanged(() => SelectedFinishDate);
                CheckError();
            }
        }

        #endregion

        #region Others

        /// <summary>
        /// The agreement's bank product; null when Documents is null or the product is not an
        /// RProductBase.
        /// </summary>
        public RProductBase Product
        {
            get
            {
                if (Documents == null)
                {
                    return null;
                }

                return Documents.Agree.BankProduct as RProductBase;
            }
        }

        #endregion

        #region Documents

        private List<IMetadataType> docTypes;

        /// <summary>
        /// Rebuilt on every read from the product's nominal-account document type entries, in their
        /// order; empty when the product has no such collection, null when there is no product.
        /// </summary>
        public List<IMetadataType> DocumentTypes
        {
            get
            {
                docTypes = Product != null
                                                && Product.ProductNominalAccountDocumentTypeCollection != null
                                                    ? Product.ProductNominalAccountDocumentTypeCollection.Select(entry => entry.DocumentType)
                                                        .ToList()
                                                    : new List<IMetadataType>();


                if (Product == null)
                {
                    return null;
                }

                return docTypes;
            }
        }

        private IMetadataType selectedDocumentType;

        public IMetadataType SelectedDocumentType
        {
            get
            {
                return selectedDocumentType;
            }

            // For an unsaved document, a type change removes it and inserts a new document of the
            // chosen type at the same index, so its position is kept. For example, a new document
            // at index 2 is replaced by one created at index 2, which is then selected. A saved
            // document only has the stored type changed. Setting null on a new document removes it
            // without adding a replacement.
            set
            {
                int index = -1;
                if (selectedDocument != null && selectedDocument.New)
                {
                    // The index is read before removal; -1 is left otherwise and makes
                    // AddDocumentWithType append.
                    index = Documents.IndexOf(selectedDocument);
                    Documents.Remove(selectedDocument);
                }

                selectedDocumentType = value;
                RaisePropertyChanged(() => SelectedDocumentType);

                if (selectedDocumentType != null && (selectedDocument == null || selectedDocument.New))
                {
                    AddDocumentWithType(selectedDocumentType, index);
                }

                CheckError();
            }
        }

        #endregion

        #region BeneficiaryTypes

        private List<IMetadataType> beneficiaryTypes;

        /// <summary>
        /// Cached until reset by SelectedDocument or AddDocumentWithType and computed from the
        /// product entry matching SelectedDocumentType; it stays null while no document type is
        /// selected, so callers must handle null.
        /// </summary>
        public List<IMetadataType> BeneficiaryTypes
        {
            get
            {
                if (beneficiaryTypes == null
                    && Product != null && Product.ProductNominalAccountDocumentTypeCollection != null)
                {
                    if (SelectedDocumentType != null)
                    {
                        RProductNominalAccountDocumentType rProductNominalAccountDocumentType =
                            Product.ProductNominalAccountDocumentTypeCollection.FindByDocumentType(SelectedDocumentType);
                        if (rProductNominalAccountDocumentType != null)
                        {
                            beneficiaryTypes = rProductNominalAccountDocumentType.BeneficiaryTypes;
                        }
                        else
                        {
                            beneficiaryTypes = new List<IMetadataType>();
                        }
                    }
                }

                return beneficiaryTypes;
            }
        }

        private IMetadataType selectedBeneficiaryType;

        public IMetadataType SelectedBeneficiaryType
        {
            get
            {
                return selectedBeneficiaryType;
            }

            // A non-null type replaces the document's beneficiary with an empty placeholder of
            // that type, discarding any chosen person, and needs a selected document; null leaves
            // the beneficiary unchanged.
            set
            {
                selectedBeneficiaryType = value;
                RaisePropertyChanged(() => SelectedBeneficiaryType);
                RaisePropertyChanged(() => SetBeneficiaryTypicalOperation);
                RaisePropertyChanged(() => SetBeneficiaryTypicalOperationParameterList);

                if (selectedBeneficiaryType != null)
                {
                    selectedDocument.Beneficiary = GetEmptyBeneficiary(selectedBeneficiaryType);
                }

                RaisePropertyChanged(() => BeneficiaryNatural);
                RaisePropertyChanged(() => BeneficiaryLegal);

                CheckError();
            }
        }

        #endregion

        #region Beneficiary

        /// <summary>
        /// UIModel. Выбранный клиент
        /// </summary>
        private INatural natural;

        public INatural BeneficiaryNatural
        {
            get
            {
                return natural;
            }

            // Writes the chosen person into the document; clearing it writes an empty placeholder
            // of the current beneficiary type instead, so the expected kind of beneficiary is
            // still recorded.
            set
            {
                natural = value;
                RaisePropertyChanged(() => BeneficiaryNatural);

                selectedDocument.Beneficiary = (IObject)natural ?? GetEmptyBeneficiary(selectedBeneficiaryType);

                CheckError();
            }
        }

        /// <summary>
        /// UIModel. Выбранное юридическое лицо
        /// </summary>
        private ILegal legal;

        public ILegal BeneficiaryLegal
        {
            get
            {
                return legal;
            }

            // Same as BeneficiaryNatural, for a legal entity.
            set
            {
                legal = value;
                RaisePropertyChanged(() => BeneficiaryLegal);

                selectedDocument.Beneficiary = (IObject)legal ?? GetEmptyBeneficiary(selectedBeneficiaryType);

                CheckError();
            }
        }

        #endregion

        #region Set Beneficiary

        private ITypicalOperation setBeneficiaryTypicalOperation;

        /// <summary>
        /// The cached operation is dropped whenever the beneficiary type differs by reference from
        /// prevSelectedBeneficiaryType. Type 8 gets the natural-person selection operation and 99
        /// the legal-entity one; other types leave it null. With no beneficiary type the result is
        /// null and the remembered type is kept.
        /// </summary>
        public ITypicalOperation SetBeneficiaryTypicalOperation
        {
            get
            {
                if (prevSelectedBeneficiaryType != SelectedBeneficiaryType)
                {
                    setBeneficiaryTypicalOperation = null;
                }

                if (setBeneficiaryTypicalOperation == null && SelectedBeneficiaryType != null)
                {
                    switch ((long)SelectedBeneficiaryType.ID)
                    {
                        case (long)8: //Client
                            setBeneficiaryTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.ShowAgreeSetNatural);
                            break;

                        case (long)99: //Legal
                            setBeneficiaryTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.AgreeSelectLegal);
                            break;
                    }

                    prevSelectedBeneficiaryType = SelectedBeneficiaryType;
                }

                return setBeneficiaryTypicalOperation;
            }
        }

        /// <summary>
        /// Beneficiary type the cached operation was built for.
        /// </summary>
        IMetadataType prevSelectedBeneficiaryType = null;

        private RNamedNullableValueListBase setBeneficiaryTypicalOperationParameterList = new RNamedNullableValueList();
        /// <summary>
        /// One list instance that is emptied on every read, so each consumer receives it with no
        /// parameters.
        /// </summary>
        public RNamedNullableValueListBase SetBeneficiaryTypicalOperationParameterList
        {
            get
            {
                setBeneficiaryTypicalOperationParameterList.Clear();

                return setBeneficiaryTypicalOperationParameterList;
            }
        }

        private List<INominalAccountDocument> changedDocuments;

        /// <summary>
        /// Created on first read; CheckError raises its change notification each time it validates
        /// the selected document.
        /// </summary>
        public List<INominalAccountDocument> ChangedDocuments
        {
            get
            {
                if (changedDocuments == null)
                {
                    changedDocuments = new List<INominalAccountDocument>();
                }
                return changedDocuments;
            }
        }

        #endregion

        #region Documents

        /// <summary>
        /// Placeholder with ID 0 and the given type's ID, flagged New; the zero ID is what
        /// SelectedDocument checks to skip loading a person. The type must not be null, since its
        /// ID is read.
        /// </summary>
        private RObject GetEmptyBeneficiary(IMetadataType type)
        {
            RObject newObj = new RObject(0, (long)type.ID);
            newObj.New = true;
            return newObj;
        }

        /// <summary>
        /// When a non-null collection is assigned, refreshes the bindings derived from it and
        /// selects the first document, which loads its types and beneficiary and validates. A null
        /// or empty collection leaves the current selection in place.
        /// </summary>
        private static void DocumentsUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NominalAgreeBeneficiariesView control = d as NominalAgreeBeneficiariesView;
            if (control.Documents != null)
            {
                control.RaisePropertyChanged(() => control.DocumentsToView);
                control.RaisePropertyChanged(() => control.Product);
                control.RaisePropertyChanged(() => control.DocumentTypes);

                if (control.Documents.Count > 0)
                {
                    // First() reads the raw collection, so the first entry may be a deleted
                    // document that the view filter hides.
                    control.SelectedDocument = control.Documents.First();
                }
            }

        }

        public static readonly DependencyProperty DocumentsProperty =
            DependencyProperty.Register(
            "Documents",
            typeof(INominalAccountDocumentCollection),
            typeof(NominalAgreeBeneficiariesView),
            new PropertyMetadata(DocumentsUpdated));

        /// <summary>
        /// Registered without metadata, so the value defaults to false; this class only stores it
        /// for bindings.
        /// </summary>
        public static readonly DependencyProperty DocumentsIsReadOnlyProperty =
                DependencyProperty.Register(
                     "DocumentsIsReadOnly",
                     typeof(bool),
                     typeof(NominalAgreeBeneficiariesView));

        public bool DocumentsIsReadOnly
        {
            get { return (bool)this.GetValue(DocumentsIsReadOnlyProperty); }
            set { this.SetValue(DocumentsIsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Preselects a type only when the product allows exactly one document type; otherwise the
        /// document starts untyped, and a later type choice replaces it in place. The field is set
        /// directly so the SelectedDocumentType setter doesn't remove the current new document.
        /// </summary>
        private void AddDocument()
        {
            IMetadataType type = null;
            if (DocumentTypes.Count == 1)
            {
                type = DocumentTypes[0];
            }

            selectedDocumentType = type;
            AddDocumentWithType(type);

            CheckError();
        }

        /// <summary>
        /// Requires a product. When the first document type entry is flagged OnlyOneDocument,
        /// adding is allowed only while no non-deleted document exists, an empty collection
        /// included. For example, one live document gives a count of 1 and returns false. Only the
        /// first entry's flag is consulted.
        /// </summary>
        private bool CanAddDocument()
        {
            if (Product != null)
            {
                if (Product.ProductNominalAccountDocumentTypeCollection != null
                    && Product.ProductNominalAccountDocumentTypeCollection.Count() > 0)
                {
                    if (Product.ProductNominalAccountDocumentTypeCollection[0].OnlyOneDocument)
                    {
                        return Documents.Where(p => !p.Deleted).Count() <= 0;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a document for the agreement and inserts it at index, or appends it when index
        /// is -1, then resets the beneficiary type cache. BeneficiaryTypes is computed from the
        /// selectedDocumentType field, which both callers set beforehand, not from docType.
        /// </summary>
        private void AddDocumentWithType(IMetadataType docType, int index = -1)
        {
            INominalAccountDocument doc =
                Documents.CreateDocument(Documents.Agree, docType);

            List<IMetadataType> beneficiaryTypes;
            if (Product.ProductNominalAccountDocumentTypeCollection != null
                && docType != null)
            {
                RProductNominalAccountDocumentType rProductNominalAccountDocumentType =
                    Product.ProductNominalAccountDocumentTypeCollection.FindByDocumentType(docType);
                if (rProductNominalAccountDocumentType != null)
                {
                    beneficiaryTypes = rProductNominalAccountDocumentType.BeneficiaryTypes;
                }
                else
                {
                    beneficiaryTypes = new List<IMetadataType>();
                }
            }
            else
            {
                beneficiaryTypes = new List<IMetadataType>();
            }

            if (index != -1)
            {
                Documents.Insert(index, doc);
            }
            else
            {
                Documents.Add(doc);
            }

            this.beneficiaryTypes = null;
            RaisePropertyChanged(() => BeneficiaryTypes);

            // Exactly one allowed type gives the document an ID-0 placeholder of that type;
            // selecting afterwards lets SelectedDocument pick up that beneficiary type without
            // loading a person.
            if (BeneficiaryTypes != null && BeneficiaryTypes.Count == 1)
            {
                doc.Beneficiary = GetEmptyBeneficiary(BeneficiaryTypes[0]);
            }

            // Selection comes last so the new document's type, beneficiary and errors are loaded
            // from its final state.
            SelectedDocument = doc;
        }

        /// <summary>
        /// Unsaved documents are removed outright. Saved ones are only flagged Deleted, so they
        /// stay in Documents for saving and drop out of the view once Refresh reruns FilterDeleted.
        /// The selection itself is not changed here.
        /// </summary>
        private void DeleteDocument()
        {
            if (SelectedDocument.New)
            {
                Documents.Remove(SelectedDocument);
            }
            else
            {
                SelectedDocument.Deleted = true;
                DocumentsToView.Refresh();
            }
        }

        private bool CanDeleteDocument()
        {
            return !(SelectedDocument == null);
        }

        #endregion

        /// <summary>
        /// Maps a validation error's property name to the view property its editor binds to, so the
        /// error appears on that control. Beneficiary maps by beneficiary type (8 to
        /// BeneficiaryNatural, 99 to BeneficiaryLegal). Any other name, FinishDate included, passes
        /// through unchanged.
        /// </summary>
        string getCheckPropertyName(string className)
        {
            string checkPropertyName = className;

            switch (className)
            {
                case "DocumentType":
                    checkPropertyName = "SelectedDocumentType";
                    break;

                case "BeneficiaryType":
                    checkPropertyName = "SelectedBeneficiaryType";
                    break;

                case "Beneficiary":
                    if (SelectedBeneficiaryType != null)
                    {
                        switch ((long)SelectedBeneficiaryType.ID)
                        {
                            case (long)8: //Client
                                checkPropertyName = "BeneficiaryNatural";
                                break;

                            case (long)99: //Legal
                                checkPropertyName = "BeneficiaryLegal";
                                break;
                        }
                    }
                    break;

                case "StartDate":
                    checkPropertyName = "SelectedStartDate";
                    break;

            }

            return checkPropertyName;
        }

        /// <summary>
        /// Clears earlier errors, then validates every non-deleted document but publishes errors
        /// only for the selected one. Each validation error becomes one entry under the mapped
        /// property name, with the Parameters of its inner errors joined by line breaks; two inner
        /// errors give two lines. Documents must be non-null.
        /// </summary>
        private void CheckError()
        {
            ClearErrors();

            foreach (var nae in Documents.Where(p => !p.Deleted))
            {
                (nae).Validate();

                if (selectedDocument == nae)
                {
                    RaisePropertyChanged<List<INominalAccountDocument>>(() => ChangedDocuments);
                    foreach (ICardValidationError error in nae.ValidationErrors)
                    {
                        StringBuilder paramsString = new StringBuilder();
                        bool isFirst = true;
                        foreach (IError err in error.Errors)
                        {
                            if (!isFirst)
                            {
                                paramsString.AppendLine();
                            }
                            paramsString.Append(err.Parameters);
                            isFirst = false;
                        }

                        AddError(getCheckPropertyName(error.PropertyName), paramsString.ToString());
                    }
                }
            }
        }

        #region Commands

        /// <summary>
        /// A new command object on each read, wrapping AddDocument and CanAddDocument.
        /// </summary>
        public ICommand AddDocumentCommand
        {
            get
            {
                return new RDelegateCommand(() => this.AddDocument(), () => this.CanAddDocument());
            }
        }

        /// <summary>
        /// A new command object on each read, wrapping DeleteDocument and CanDeleteDocument.
        /// </summary>
        public ICommand DeleteDocumentCommand
        {
            get
            {
                return new RDelegateCommand(() => this.DeleteDocument(), () => this.CanDeleteDocument());
            }
        }
        #endregion

    }


    /// <summary>
    /// Convertor: показывает ошибки документа, если среди них есть не только предупреждения
    /// </summary>
    public class NominalAccountDocumentErrorToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Validates the first bound value on each conversion and makes the marker visible only if
        /// the result has errors that are not all warnings. Missing values, a non-document value or
        /// warnings only keep it collapsed.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
           
            INominalAccountDocument item = null; 
            if (values.Length > 0)
            {
                item = values[0] as INominalAccountDocument;
            }

            if (item != null)
            {
                IErrorCollection errors = item.Validate() ;
                visibility = errors.Count == 0 || errors.ContainsOnlyWarnings
                                                    ? Visibility.Collapsed
                                                    : Visibility.Visible;
            }

            return visibility;
        }

        /// <summary>
        /// One-way only: converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
