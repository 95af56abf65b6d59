/*
 * A WPF control for viewing and editing a natural person's identity documents, driven by the
 * Client dependency property. Documents exposes either all of the client's documents or only the
 * active ones, depending on ShowAllTypesDocument. NotUsedDocumentTypeCollection filters the shared
 * document-type list down to the types offered in the new-document popup. Confirming the popup
 * adds a document through Client.AddNewIdentDoc, and deleting only flags the document as Deleted.
 * After each change the code nulls the cached list and raises property-change notices, because
 * Documents, CanDeleteDocument and the type list are computed and bindings only re-read them when
 * notified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.Excel;
using QUARATOR.Interfaces;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for ClientIdentDocView.xaml
    /// </summary>
    public partial class ClientIdentDocView : RObservableContentControl
    {
        #region Private fields

        /// <summary>
        /// Holds the last list returned by Documents. ClientUpdated, confirm and delete set it to
        /// null. When Client is null the getter returns this field, which is still null at that
        /// point because ClientUpdated cleared it when Client changed.
        /// </summary>
        private ICollection<INaturalIdentDoc> documents;

        /// <summary>
        /// Tri-state cache filled by CanDeleteDocumentRight: null means the right has not been
        /// looked up yet. Once it is set, it is never cleared for the life of the control.
        /// </summary>
        private bool? canDeleteDocumentRight;

        /// <summary>
        /// Backing field for IsNewNonActualDocument. newDocument_Click resets it to false when the
        /// popup is being opened from a closed state.
        /// </summary>
        private bool isNewNonActualDocument = false;

        #endregion


        #region Static Dependency Properties

        /// <summary>
        /// Changing Client runs ClientUpdated, which drops the cached document list and
        /// re-announces the computed properties that depend on the client.
        /// </summary>
        public static readonly DependencyProperty ClientProperty = DependencyProperty.Register("Client", typeof(QUARATOR.Business.Client.INatural),
            typeof(ClientIdentDocView), new PropertyMetadata(ClientUpdated));

        /// <summary>
        /// Changing SelectedDocument runs SelectedDocumentUpdated, so that the computed
        /// CanDeleteDocument is re-announced to bindings.
        /// </summary>
        public static readonly DependencyProperty SelectedDocumentProperty = DependencyProperty.Register("SelectedDocument", typeof(INaturalIdentDoc),
             typeof(ClientIdentDocView), new PropertyMetadata(SelectedDocumentUpdated));

        /// <summary>
        /// Plain flag with no change callback; it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsEnabledEditProperty = DependencyProperty.Register("IsEnabledEdit", typeof(bool), typeof(ClientIdentDocView));

        public static readonly DependencyProperty HideDocumentTypeProperty = DependencyProperty.Register("HideDocumentTypeProperty", typeof(bool), typeof(ClientIdentDocView));

        public static readonly DependencyProperty HideExpiryDateProperty = DependencyProperty.Register("HideExpiryDate", typeof(bool), typeof(ClientIdentDocView));

        public static readonly DependencyProperty DisableDocumentTypeSelectionProperty = DependencyProperty.Register("DisableDocumentTypeSelection", typeof(bool), typeof(ClientIdentDocView));

        public static readonly DependencyProperty DisableDocumentTypeAddingAndDeletingProperty = DependencyProperty.Register("DisableDocumentTypeAddingAndDeleting", typeof(bool), typeof(ClientIdentDocView));

        /// <summary>
        /// Registered with the same ClientUpdated callback as Client, so toggling between all and
        /// active documents rebuilds Documents and the new-type list.
        /// </summary>
        public static readonly DependencyProperty ShowAllTypesDocumentProperty = DependencyProperty.Register("ShowAllTypesDocument", typeof(bool),
            typeof(ClientIdentDocView), new PropertyMetadata(ClientUpdated));

        public static readonly DependencyProperty EnableAnnulmentDocumentProperty = DependencyProperty.Register("EnableAnnulmentDocument", typeof(bool), typeof(ClientIdentDocView));

        public static readonly DependencyProperty IgnoryEditableDocumentTypeRuleProperty = DependencyProperty.Register("IgnoryEditableDocumentTypeRule", typeof(bool), typeof(ClientIdentDocView));

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientIdentDocView"/> class.
        /// </summary>
        public ClientIdentDocView()
        {
            InitializeComponent();
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the INatural.
        /// </summary>
        public INatural Client
        {
            get { return (INatural)GetValue(ClientProperty); }
            set { SetValue(ClientProperty, value); }
        }


        /// <summary>
        /// Gets or sets the selected document.
        /// </summary>
        public INaturalIdentDoc SelectedDocument
        {
            get { return (INaturalIdentDoc)GetValue(SelectedDocumentProperty); }
            set { SetValue(SelectedDocumentProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is enabled edit.
        /// </summary>
        public bool IsEnabledEdit
        {
            get { return (bool)GetValue(IsEnabledEditProperty); }
            set { SetValue(IsEnabledEditProperty, value); }
        }

        /// <summary>
        /// Gets or sets a HideDocumentType.
        /// </summary>
        public bool HideDocumentType
        {
            get { return (bool)GetValue(HideDocumentTypeProperty); }
            set { SetValue(HideDocumentTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a HideExpiryDate.
        /// </summary>
        public bool HideExpiryDate
        {
            get { return (bool)GetValue(HideExpiryDateProperty); }
            set { SetValue(HideExpiryDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a DisableDocumentTypeSelection.
        /// </summary>
        public bool DisableDocumentTypeSelection
        {
            get { return (bool)GetValue(DisableDocumentTypeSelectionProperty); }
            set { SetValue(DisableDocumentTypeSelectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets a DisableDocumentTypeAddingAndDeleting.
        /// </summary>
        public bool DisableDocumentTypeAddingAndDeleting
        {
            get { return (bool)GetValue(DisableDocumentTypeAddingAndDeletingProperty); }
            set { SetValue(DisableDocumentTypeAddingAndDeletingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a флаг, указывающий, показывать все документы (учитывать ли конфигурационный параметр ShowAllTypesDocument)
        /// </summary>
        public bool ShowAllTypesDocument
        {
            get { return (bool)GetValue(ShowAllTypesDocumentProperty); }
            set { SetValue(ShowAllTypesDocumentProperty, value); }
        }

        /// <summary>
        /// Gets or sets a флаг, указывающий, выводить ли кнопку аннулирования документа
        /// </summary>
        public bool EnableAnnulmentDocument
        {
            get { return (bool)GetValue(EnableAnnulmentDocumentProperty); }
            set { SetValue(EnableAnnulmentDocumentProperty, value); }
        }

        /// <summary>
        /// Gets or sets a IgnoryEditableDocumentTypeRule.
        /// </summary>
        public bool IgnoryEditableDocumentTypeRule
        {
            get { return (bool)GetValue(IgnoryEditableDocumentTypeRuleProperty); }
            set { SetValue(IgnoryEditableDocumentTypeRuleProperty, value); }
        }

        /// <summary>
        /// Gets the documents.
        /// </summary>
        public ICollection<INaturalIdentDoc> Documents
        {
            // Re-reads the list from Client on every access rather than reusing the field.
            // Bindings therefore pick up a new list whenever a "Documents" notice is raised.
            get
            {
                if (Client != null)
                {
                    if (ShowAllTypesDocument)
                    {
                        this.documents = Client.IdentDocs;
                    }
                    else
                    {
                        this.documents = Client.ActiveIdentDocs;
                    }
                }

                return documents;
            }
        }

        /// <summary>
        /// Получение информации о том, является ли клиент лицом без гражданства
        /// </summary>
        public bool ClientIsStateLess
        {
            // Counts a client as stateless only when both Client and Citizenship are present and
            // the citizenship ID is 0. A null client or null citizenship gives false.
            get { return Client != null && Client.Citizenship != null && Client.Citizenship.ID == 0; }
        }

        /// <summary>
        /// Gets the not used document type collection.
        /// </summary>
        public RClientIdentDocTypeCollection NotUsedDocumentTypeCollection
        {
            // Builds the list of types the user may pick for a new document. Without a client or
            // its active documents, it returns the shared DocumentTypeCollection instance itself,
            // unfiltered.
            get
            {
                RClientIdentDocTypeCollection rClientIdentDocTypeCollection = null;
                if (Client == null || Client.ActiveIdentDocs == null)
                {
                    rClientIdentDocTypeCollection = DocumentTypeCollection;
                }
                else
                {
                    // First pass keeps a type only if all of these hold: it is not an internal
                    // service document; it is not already held (no active document of that type,
                    // or that document is Deleted) unless IsNewNonActualDocument is set; it is not
                    // IsNoActual; and either it is a non-slave type matching the client's
                    // residency, or the client is stateless and the type is for stateless clients.
                    // Example: a resident client (Resident 1, citizenship ID not 0) holding a live
                    // document of type X loses X, loses types flagged only for non-residents, and
                    // keeps an unheld type with none of the three category flags.
                    rClientIdentDocTypeCollection = new RClientIdentDocTypeCollection(DocumentTypeCollection.Where(
                        entry => 
                            !entry.IsInternalServiceDocument &&  //бек-офис #39002
                            (IsNewNonActualDocument || FindByDocumentType(entry.ID) == null || FindByDocumentType(entry.ID).Deleted) &&  
                            (!entry.IsNoActual)
                            && (!entry.IsSlave 
                            && ((Client == null) ||
                                ((Client.Resident == 0 && !ClientIsStateLess && entry.IsForClientNonResident) || (Client.Resident == 1 && !ClientIsStateLess && entry.IsForClientResident) ||
                                    (!entry.IsForClientNonResident && !entry.IsForClientResident && !entry.IsForStateLessClient)))
                            || (ClientIsStateLess && entry.IsForStateLessClient))));

                    // Second pass adds slave types the first pass skipped. A slave type is added
                    // when it is not held (or the flag is set) and at least one of its base types
                    // is held as a non-deleted active document whose base type is not IsNoActual.
                    // When IsNewNonActualDocument is set, the first base in BaseDocumentsForSlave
                    // is enough, so a slave type with no bases is never added. This pass does not
                    // check residency or the slave type's own IsNoActual.
                    foreach (RClientIdentDocType entry in DocumentTypeCollection)
                    {
                        if (!entry.IsInternalServiceDocument) //бек-офис #39002
                        {
                            if (entry.IsSlave)
                            {
                                if (IsNewNonActualDocument || this.FindByDocumentType(entry.ID) == null || this.FindByDocumentType(entry.ID).Deleted)
                                {
                                    // Skips types the first pass already added, so the result
                                    // holds no duplicates.
                                    if (rClientIdentDocTypeCollection.FirstOrDefault(p => p.ID == entry.ID) == null)
                                    {
                                        foreach (RClientIdentDocType baseRClientIdentDocType in entry.BaseDocumentsForSlave)
                                        {
                                            INaturalIdentDoc doc = this.FindByDocumentType(baseRClientIdentDocType.ID);
                                            if (IsNewNonActualDocument || (doc != null && !doc.Deleted && !baseRClientIdentDocType.IsNoActual))
                                            {
                                                rClientIdentDocTypeCollection.Add(entry);
                                                // One qualifying base is enough, and the break stops
                                                // the same slave type from being added twice.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }


                }

                return rClientIdentDocTypeCollection;
            }
        }

        /// <summary>
        /// Gets the document type collection.
        /// </summary>
        public RClientIdentDocTypeCollection DocumentTypeCollection
        {
            get
            {
                // Returns the static shared collection, so every instance of this control sees the
                // same type objects.
                return RClientIdentDocTypeCollection.ClientIdentDocTypeCollection;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [can delete document].
        /// </summary>
        public bool CanDeleteDocument
        {
            // A new, unsaved document can always be deleted. Because the New check short-circuits,
            // the rights lookup runs only for existing documents.
            get { return SelectedDocument != null && (SelectedDocument.New || CanDeleteDocumentRight); }
        }


        private bool CanDeleteDocumentRight
        {
            get
            {
                if (!canDeleteDocumentRight.HasValue)
                {
                    try
                    {
                        // Set to true before the lookup. If the typical operation is not found, or
                        // an RGeneralException is thrown, deletion therefore stays allowed, and
                        // that result is cached.
                        canDeleteDocumentRight = true;

                        ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.WorkWithIdentDocument);
                        if (typicalOperation != null)
                        {
                            canDeleteDocumentRight = typicalOperation.HasRight;
                        }

                    }
                    catch (RGeneralException)
                    {

                    }
                }

                return canDeleteDocumentRight.Value;
            }
        }

        /// <summary>
        /// Если был добавлен ДУЛ который ссылается на тип не действующего документа,
        /// то тогда мы должны его сделать действующим
        /// </summary>
        public bool IsNewNonActualDocument
        {
            get { return this.isNewNonActualDocument; }
            // Raises notices for the flag and for the type list on every set, even if the value is
            // unchanged. The flag loosens the "not already held" filter in both passes of
            // NotUsedDocumentTypeCollection, and confirmNewDocument_Click uses its negation as the
            // new document's IsActive.
            set
            {
                this.isNewNonActualDocument = value;

                RaisePropertyChanged(() => IsNewNonActualDocument);
                RaisePropertyChanged(() => NotUsedDocumentTypeCollection);
            }
        }
        #endregion

        #region  Methods



        /// <summary>
        /// User chosen INatural.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ClientUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Shared by Client and ShowAllTypesDocument. It clears the cached list and
            // re-announces the dependent properties. SelectedDocument is announced but not reset,
            // so it keeps its current value.
            ClientIdentDocView control = d as ClientIdentDocView;
            control.documents = null;
            control.RaisePropertyChanged("Documents");
            control.RaisePropertyChanged("SelectedDocument");
            control.RaisePropertyChanged("NotUsedDocumentTypeCollection");
        }

        /// <summary>
        /// User chosen selected document.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event arguments.</param>
        private static void SelectedDocumentUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ClientIdentDocView control = d as ClientIdentDocView;

            // CanDeleteDocument depends on both the selection and its New flag, so it is
            // re-announced whenever the selection changes.
            if (control != null)
                control.RaisePropertyChanged("CanDeleteDocument");
        }

        /// <summary>
        /// Finds the document by document type.
        /// </summary>
        /// <param name="iD">The i d.</param>
        /// <returns></returns>
        private INaturalIdentDoc FindByDocumentType(decimal iD)
        {
            // Returns the first active document with the given type ID, or null if there is none.
            // It expects Client and ActiveIdentDocs to be non-null, which the else branch of
            // NotUsedDocumentTypeCollection ensures before calling it.
            return Client.ActiveIdentDocs.FirstOrDefault(p => p.Type.ID == iD);
        }

        /// <summary>
        /// Handles the Click event of the newDocument control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void newDocument_Click(object sender, RoutedEventArgs e)
        {
            // The flag is reset only when the popup is closed, so clicking again while it is open
            // keeps the current choice.
            if (!newDocumentPopup.IsOpen)
            {
                IsNewNonActualDocument = false;

                RaisePropertyChanged(() => IsNewNonActualDocument);
            }

            // Re-announces the type list before opening the popup, so it reflects the client's
            // current documents.
            RaisePropertyChanged("NotUsedDocumentTypeCollection");
            newDocumentPopup.IsOpen = true;
        }

        /// <summary>
        /// Handles the Click event of the cancelNewDocument control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void cancelNewDocument_Click(object sender, RoutedEventArgs e)
        {
            newDocumentPopup.IsOpen = false;
            // Marks the routed click as handled so ancestor elements do not process it as well.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Click event of the confirmNewDocument control.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void confirmNewDocument_Click(object sender, RoutedEventArgs e)
        {
            newDocumentPopup.IsOpen = false;
            // Creates the document from the type chosen in the popup's combo box, passing true as
            // the second argument.
            INaturalIdentDoc newIdentDoc = Client.AddNewIdentDoc((RClientIdentDocType)newDocumentType.SelectedItem, true);

            // флаг указывает, добавлен ли новый документ, который не является действующим по конфигурации
            //если IsNewNonActualDocument=true, то ставим закладку с этим документом активным
            newIdentDoc.IsActive = !this.IsNewNonActualDocument;

            // Drops the cache and re-announces Documents and the type list before selecting, so
            // the bound list already holds the new document, and its type leaves the choices
            // unless the flag is set.
            documents = null;
            RaisePropertyChanged("Documents");
            RaisePropertyChanged("NotUsedDocumentTypeCollection");
            SelectedDocument = newIdentDoc;
            // Clears the combo box so the next popup opens with no type chosen.
            newDocumentType.SelectedValue = null;

            e.Handled = true;
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку удаления документа
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void deleteDocument_Click(object sender, RoutedEventArgs e)
        {
            // Acts only on a Yes answer. It flags the document Deleted instead of removing it. A
            // Deleted document passes the "not held" check, so its type can be offered again in
            // the new-type list. Setting SelectedDocument to null then re-announces
            // CanDeleteDocument through its callback.
            if (MessageBox.Show("Удалить выбранный документ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                INaturalIdentDoc naturalIdentDoc = SelectedDocument;
                naturalIdentDoc.Deleted = true;
                documents = null;
                RaisePropertyChanged("Documents");
                RaisePropertyChanged("NotUsedDocumentTypeCollection");
                SelectedDocument = null;
            }
        }

        /// <summary>
        /// предотвращает скрытие выпадающего списка при клике на экран за границами списка
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Параметры события.</param>
        private void PopupStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Looks only at the sender panel's direct children for the first Popup. If that popup
            // is open, the mouse-down is marked handled. If the sender is not a StackPanel, or it
            // has no Popup child, nothing happens.
            StackPanel panel =sender as StackPanel;
            Popup popup = null;

            if (panel != null)
            {
                foreach (var child in panel.Children)
                {
                    popup = child as Popup;
                    if (popup != null)
                    {
                        break;
                    }
                }
            }
            if ((popup != null) && (popup.IsOpen))
            {
                e.Handled = true;
            }
        }

        /// <summary>  
        /// Метод - аннулирование документа
        /// </summary>  
        private void AnnulmentDocument()
        {
            // Does nothing when no document is selected. On a Yes answer it only clears IsActive
            // on the selected document; it neither refreshes Documents nor raises any notice.
            if (SelectedDocument != null && MessageBox.Show(string.Format("Сделать документ {0} недействующим?", SelectedDocument.FullDocumentInfo), "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                SelectedDocument.IsActive = false;
            }
        }

        /// <summary>
        /// Команда аннулирования документа
        /// </summary>
        public ICommand AnnulmentDocumentCommand
        {
            get
            {
                // Builds a new command object on each read, wrapping AnnulmentDocument.
                return new RDelegateCommand(() => AnnulmentDocument());
            }
        }
        #endregion

    }
}
