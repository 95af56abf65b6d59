/*
 * Merges financial accounting schemas from a typical operation document saved as XML into the
 * document the script was started on. The constructor loads that base document. After the user
 * picks a file, the lazy getters chain: LoadedXmlNode reads the file,
 * LoadedTypicalOperationDocument parses the RTypicalOperationDocument element, and
 * RejectDescription checks compatibility through CanSaveShema. OK is enabled only when there is no
 * reject reason and at least one schema kind is chosen. It then merges the chosen schemas into the
 * base document and saves it in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Utility;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls.Xaml;
using QUARATOR.Controls.Xaml;
using QUARATOR.BusinessFactory;
using System.Xml;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;
using RTypicalOperationDocument = QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp.RTypicalOperationDocument;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Core;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    /// <summary>
    /// Модель представления загрузки финансовой схемы из типового оп.дока
    /// </summary>
    public class LoadFinansialShemaModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// This is the object type the script's operation document must have, and the type passed
        /// to the business object factory when loading the base document.
        /// </summary>
        private const long TypicalOperationDocumentTypeCode = 952;

        #region Команды
        private ICommand _loadFromXmlCommand;
        /// <summary>
        /// Команда - загрузить данные от ком файл из XML документа
        /// </summary>
        public ICommand LoadCommand
        {
            get
            {
                if (_loadFromXmlCommand == null)
                {
                    this._loadFromXmlCommand = new RDelegateCommand(() => LoadFromXml(), () => CanLoadFromXml());
                }
                return this._loadFromXmlCommand;
            }
        }

        public void LoadFromXml()
        {
            // The dialog replaces FileName only when the user confirms. The cached node and
            // document are cleared in either case, so the getters reparse from whatever FileName
            // now holds. Setting the document to null also clears the load error through its
            // setter.
            ShowOpenFileDialog();
            LoadedXmlNode = null;
            LoadedTypicalOperationDocument = null;
        }

        private bool CanLoadFromXml()
        {
            return true;
        }
        #endregion



        private string _fileName = null;
        /// <summary>
        /// Имя файла
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }

        }
        internal void ShowOpenFileDialog()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "Типового операционного документ|*.TypicalOperationDocumentXML";
            Nullable<bool> dialogResult = dialog.ShowDialog();
            // This is true only when ShowDialog returned true. A false or null result leaves
            // FileName and the error unchanged.
            if (!(!dialogResult.GetValueOrDefault()) && dialogResult.HasValue)
            {
                FileName = dialog.FileName;
                // Clearing the error lets the lazy document getter try again for the new file.
                LoadTypicalOperationDocumentError = null;
                RaisePropertyChanged(() => FileName);
            }
        }


        private long? _baseParentDocumentId;
        /// <summary>
        /// Код документа-родителя основного документ
        /// </summary>
        public long? BaseParentDocumentId
        {
            get
            {
                return _baseParentDocumentId;
            }
            set
            {
                _baseParentDocumentId = value;
                RaisePropertyChanged(() => BaseParentDocumentId);
            }
        }

        private RTypicalOperationDocument _baseTypicalOperationDocument;

        /// <summary>
        /// Основной документ
        /// </summary>
        public ITypicalOperationDocument BaseTypicalOperationDocument
        {
            get
            {
                return _baseTypicalOperationDocument;
            }
            set
            {
                // The explicit cast accepts only RTypicalOperationDocument, and any other
                // ITypicalOperationDocument implementation throws InvalidCastException. The parent
                // id is cleared here, not recomputed from the new document.
                _baseTypicalOperationDocument = (RTypicalOperationDocument)value;

                this.BaseParentDocumentId = null;
            }
        }
        /// <summary>
        /// Загружает основной  типовой операционный документ
        /// </summary>
        /// <param name="id"></param>
        private void LoadMainTypicalOperationDocument(decimal id)
        {

            // Any exception while reading the parent is rethrown wrapped, with the id in the
            // message. The parent's decimal ID is narrowed to long for BaseParentDocumentId.
            _baseTypicalOperationDocument = RBusinessObjectFactory.Current.CreateObject(id, (RObjectStandardTypes)TypicalOperationDocumentTypeCode) as RTypicalOperationDocument;
            try
            {

                if (_baseTypicalOperationDocument.ParentTypicalOperationDocument != null)
                {
                    this.BaseParentDocumentId = (long)_baseTypicalOperationDocument.ParentTypicalOperationDocument.ID;
                }

            }
            catch (Exception exc)
            {
                throw new Exception("Ошибка загрузки Типового операционного документа id=" + id, exc);
            }

        }



        private long? _loadedParentDocumentId;
        /// <summary>
        /// Код документа-родителя загружаемого документ
        /// </summary>
        public long? LoadedParentDocumentId
        {
            get
            {
                return _loadedParentDocumentId;
            }
            set
            {
                _loadedParentDocumentId = value;
                RaisePropertyChanged(() => LoadedParentDocumentId);
            }
        }

        private string _loadTypicalOperationDocumentError = null;
        /// <summary>
        /// Ошибка загрузки типового операционного документ
        /// </summary>
        public string LoadTypicalOperationDocumentError
        {
            get
            {
                return _loadTypicalOperationDocumentError;
            }
            set
            {
                _loadTypicalOperationDocumentError = value;
                RaisePropertyChanged(() => LoadTypicalOperationDocumentError);
            }
        }

        private RTypicalOperationDocument _loadedTypicalOperationDocument = null;
        /// <summary>
        /// Загружаемый документ
        /// </summary>
        public ITypicalOperationDocument LoadedTypicalOperationDocument
        {
            get
            {
                // Parsing runs only when nothing is cached, no earlier error is recorded and an
                // XML node is available. After a failure the getter keeps returning null until the
                // error is cleared, either by picking a file or by the setter.
                if (_loadedTypicalOperationDocument == null && LoadTypicalOperationDocumentError == null && LoadedXmlNode != null)
                {
                    // The parent id is reset before parsing, so a value from a previously loaded
                    // file does not remain if the new document has no parent.
                    LoadedParentDocumentId = null;
                    this._loadedTypicalOperationDocument = new RTypicalOperationDocument();
                    try
                    {
                        // The XPath //RTypicalOperationDocument selects the first such element
                        // anywhere in the loaded XML.
                        var node = LoadedXmlNode.SelectSingleNode("//RTypicalOperationDocument");
                        _loadedTypicalOperationDocument.LoadFromXML(node);
                        if (_loadedTypicalOperationDocument.ParentTypicalOperationDocument != null)
                        {
                            LoadedParentDocumentId = (long)_loadedTypicalOperationDocument.ParentTypicalOperationDocument.ID;
                        }
                        RaisePropertyChanged(() => LoadedTypicalOperationDocument);
                        // Resetting the cached reject reason makes RejectDescription recheck
                        // compatibility for the newly parsed document.
                        _rejectDescription = null;
                        RaisePropertyChanged(() => RejectDescription);
                    }
                    catch (Exception exc)
                    {
                        // On failure the partly built object is dropped, and a fixed heading plus
                        // the exception text becomes the error.
                        _loadedTypicalOperationDocument = null;

                        LoadTypicalOperationDocumentError = "Ошибка загрузки Типового операционного документа из XML" + Environment.NewLine + exc;
                    }
                }
                return _loadedTypicalOperationDocument;
            }
            set
            {
                _loadedTypicalOperationDocument = (RTypicalOperationDocument)value;
                LoadTypicalOperationDocumentError = null;

                RaisePropertyChanged(() => LoadedTypicalOperationDocument);
            }
        }
        /// <summary>
        /// Узел XMl документа
        /// </summary>
        private XmlNode _loadedXmlNode;
        /// <summary>
        /// Узел XMl документа
        /// </summary>
        public XmlNode LoadedXmlNode
        {
            get
            {
                // The file is read once and cached until the node is cleared. XmlResolver is set
                // to null, so external resources referenced by the file are not resolved.
                if (_loadedXmlNode == null && !String.IsNullOrWhiteSpace(FileName))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(FileName);
                    _loadedXmlNode = doc.DocumentElement;
                }
                return _loadedXmlNode;
            }
            set
            {
                _loadedXmlNode = value;
            }
        }


        private bool _loadShema = false;
        /// <summary>
        /// Создавать бух. учет
        /// </summary>
        public bool LoadShema
        {
            get
            {
                return _loadShema;
            }
            set
            {
                _loadShema = value;
                RaisePropertyChanged(() => LoadShema);
            }
        }
        private bool _loadNotBalanceShema = false;
        /// <summary>
        /// Создавать внебаланс
        /// </summary>
        public bool LoadNotBalanceShema
        {
            get
            {
                return _loadNotBalanceShema;
            }
            set
            {
                _loadNotBalanceShema = value;
                RaisePropertyChanged(() => LoadNotBalanceShema);
            }
        }



        private string _rejectDescription;
        /// <summary>
        /// Описание причины запрета выполнения операции
        /// </summary>
        public string RejectDescription
        {
            get
            {
                // A null value means not yet computed, String.Empty means compatible, and a
                // message means incompatible. This reads the field rather than the property, so it
                // never starts parsing by itself.
                if (_rejectDescription == null && _loadedTypicalOperationDocument != null)
                {
                    _rejectDescription = String.Empty;
                    if (!CanSaveShema())
                    {
                        _rejectDescription = "Загрузка невозможна из за несовместимости документов!";
                    }
                }
                return _rejectDescription;
            }
            private set
            {
                _rejectDescription = value;
                RaisePropertyChanged(() => RejectDescription);
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity"></param>
        public LoadFinansialShemaModel(IActivity activity)
            : base(activity)
        {
            // The script must carry exactly one operation document of the typical document type.
            // Otherwise the constructor throws with the actual count or type; for example, two
            // documents give "(передано 2)".
            var scriptState = (Activity as QUARATOR.Activity.OperationEngine.IPhaseActivity).ScriptState;
            if (scriptState.OperationDocuments.Count != 1)
            {
                throw new Exception("Загрузку схемы можно осуществлять только в один Типовой операционный  документ(передано " + scriptState.OperationDocuments.Count + ")");
            }
            else
            {
                long typeId = scriptState.OperationDocuments[0].PrimaryObjectTypeID;
                decimal id = scriptState.OperationDocuments[0].PrimaryObjectID;
                if (typeId != TypicalOperationDocumentTypeCode)
                {
                    throw new Exception("Загрузку схемы можно осуществлять только в Типовой операционный  документ (передан объект с типом " + typeId + ")");
                }
                this.LoadMainTypicalOperationDocument(id);
            }
        }
        /// <summary>
        /// Проверяет можно ли сохранять схему
        /// </summary>
        /// <returns></returns>
        public bool CanSaveShema()
        {
            bool result = false;
            // This uses the property, so calling the method can trigger reading and parsing the
            // file.
            if (LoadedTypicalOperationDocument != null)
            {
                // parentId is the base document's parent, or the base document itself when it has
                // no parent. A base of 10 with parent 5 accepts loaded 5 or any child of 5, but
                // rejects loaded 10 with no parent. A base of 10 without a parent accepts loaded
                // 10 or any child of 10.
                decimal parentId = BaseTypicalOperationDocument.ID;
                if (BaseTypicalOperationDocument.ParentTypicalOperationDocument != null)
                {
                    parentId = BaseTypicalOperationDocument.ParentTypicalOperationDocument.ID;
                }
                if (LoadedTypicalOperationDocument.ID == parentId)
                {
                    // то этот тип документа в его собственный родитель
                    result = true;
                }
                else
                {
                    if (LoadedTypicalOperationDocument.ParentTypicalOperationDocument != null && LoadedTypicalOperationDocument.ParentTypicalOperationDocument.ID == parentId)
                    {
                        // то этот тип документа имеет такого же родителя
                        result = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Сохраняет филансовые схемы за документах
        /// </summary>
        /// <param name="provider"></param>
        public void SaveShema(IRSaveProvider provider)
        {
            // Each schema kind is merged from the loaded document into the base only when its flag
            // is set. Only the base document is then saved, through the caller's provider.
            if (LoadNotBalanceShema)
            {
                _baseTypicalOperationDocument.OutOfBalanceFinancialAccountingSxema.Merge(_loadedTypicalOperationDocument.OutOfBalanceFinancialAccountingSxema, MergeMode.HundredPercent);
            }
            if (LoadShema)
            {
                _baseTypicalOperationDocument.FinancialAccountingSxema.Merge(_loadedTypicalOperationDocument.FinancialAccountingSxema, MergeMode.HundredPercent);
            }
            this._baseTypicalOperationDocument.Save(provider);
        }

        protected override bool OnCanOkCommand()
        {
            // IsNullOrWhiteSpace accepts both the empty compatible result and null.
            return String.IsNullOrWhiteSpace(RejectDescription) && (LoadShema || LoadNotBalanceShema);
        }

        protected override void OnOkCommand()
        {
            // The transaction begins before SaveShema, so merging and saving are committed or
            // rolled back together.
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                provider.BeginTransaction(ScriptState);
                SaveShema(provider);
                provider.Commit();
                CloseCommand.Execute(null);
            }
            catch (RGeneralException ex)
            {
                // The collected errors are shown. If ShowErrors returns true, the save is still
                // committed and the window closes; otherwise the transaction is rolled back and
                // the window stays open.
                if (ShowErrors(ex.ErrorCollection))
                {
                    provider.Commit();
                    CloseCommand.Execute(null);
                }
                else
                {
                    provider.Rollback();
                }
            }
            catch (Exception ex)
            {
                // Any other exception rolls back first and is then shown, and the window stays
                // open.
                provider.Rollback();
                ShowErrors(ex);

            }
        }
    }
}
