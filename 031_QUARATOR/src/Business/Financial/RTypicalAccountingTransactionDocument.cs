/*
 * Models a typical accounting transaction document type whose header comes from T61, its groups
 * from T62 and its templates from t64. The connection-level VirtLoad reads the T61 row and then
 * fills Groups from T62, and the row-level VirtLoad maps T61 columns onto the number templates,
 * cash fields, storno template ID, form code and document code. The assignment-template and
 * economic-content-template collections are read from t64 by type on first access and cached per
 * instance under SyncObject. VirtSave writes the header through the save adapter, then saves each
 * assignment template stamped with this ID. For an object read from XML or merged, VirtSave also
 * stores the storno template when it cannot be loaded by its ID. XML export and import carry the
 * group IDs and the storno template alongside the base fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces.Financial;
using QUARATOR.TypeManager.Report;
using QUARATOR.ViewModel.Core;
using System.Linq;

namespace QUARATOR.Business.Financial
{
    [RSavedClassProperty("T61FTPN", "Name")]
    [RBusinessFactoryCacheable(KeepForever = true)]
    public class RTypicalAccountingTransactionDocument : RBaseTypicalOperationDocument , ITypicalAccountingTransactionDocument
    {
        #region Свойства

        #region Шаблоны документов и отчетов

        #region Шаблон суммового номера
        private string m_SummNumberTemplate;
        [RSavedProperty("SummNumberTemplate")]
        public string SummNumberTemplate
        {
            get
            {
                CheckLoad();
                // Null and empty both come back as string.Empty, so callers and the save adapter
                // never receive null from this getter.
                return !string.IsNullOrEmpty(m_SummNumberTemplate) ? m_SummNumberTemplate : string.Empty;
            }
            set
            {
                m_SummNumberTemplate = value;
                NotifyPropertyChanged(() => this.DocCode);
            }
        }
        #endregion

        #region Шаблон финансового номера обратного документа
        private string m_FinStornoNumberTemplate;
        [RSavedProperty("FinStornoNumberTemplate")]
        public string FinStornoNumberTemplate
        {
            get
            {
                CheckLoad();
                return !string.IsNullOrEmpty(m_FinStornoNumberTemplate) ? m_FinStornoNumberTemplate : string.Empty;
            }
            set
            {
                m_FinStornoNumberTemplate = value;
                NotifyPropertyChanged(() => this.FinStornoNumberTemplate);
            }
        }
        #endregion

        #region Шаблон финансового номера исполнительного документа

        private string m_FinNumberTemplate;
        [RSavedProperty("FinNumberTemplate")]
        public string FinNumberTemplate
        {
            get
            {
                CheckLoad();
                return !string.IsNullOrEmpty(m_FinNumberTemplate) ? m_FinNumberTemplate : string.Empty;
            }
            set
            {
                m_FinNumberTemplate = value;
                NotifyPropertyChanged(() => this.FinNumberTemplate);
            }
        }
        #endregion

        #region StornoAssignmentTemplate - Шаблон проводки обратного документа
        /// <summary>
        /// Stays null unless the T61SATT column holds a non-zero value, and it is the key the lazy
        /// StornoAssignmentTemplate getter loads by.
        /// </summary>
        private decimal? m_StornoAssignmentTemplateID;
        [RSavedProperty("StornoAssignmentTemplateID")]
        public decimal? StornoAssignmentTemplateID
        {
            get
            {
                CheckLoad();
                return m_StornoAssignmentTemplateID;
            }
            set
            {
                m_StornoAssignmentTemplateID = value;
                NotifyPropertyChanged(() => StornoAssignmentTemplateID);
            }
        }

        /// <summary>
        /// Cached template object, filled lazily from the ID, from XML import or through the
        /// setter.
        /// </summary>
        private RStornoAssignmentTemplate m_StornoAssignmentTemplate;
        public RStornoAssignmentTemplate StornoAssignmentTemplate
        {
            get
            {
                CheckLoad();
                // A load is tried only while nothing is cached and the ID is positive; a null,
                // zero or negative ID returns null and records no error.
                if (m_StornoAssignmentTemplate == null && m_StornoAssignmentTemplateID.GetValueOrDefault() > 0)
                {
                  try
                  {
                    m_StornoAssignmentTemplate = new RStornoAssignmentTemplate(m_StornoAssignmentTemplateID.Value);
                    m_StornoAssignmentTemplate.Load();
                    this.RemoveError("StornoAssignmentTemplate");
                  }
                  catch (Exception) 
                  {
                    // On failure the cache stays null and an error is registered under
                    // "StornoAssignmentTemplate", so the next get tries again and removes the
                    // error once a load succeeds.
                    m_StornoAssignmentTemplate = null;
                    this.AddError("StornoAssignmentTemplate", "", true, "Не удалось загрузить StornoAssignmentTemplate");
                  }
                }
                return m_StornoAssignmentTemplate;
            }
            set
            {
                // Setting the object leaves StornoAssignmentTemplateID untouched; the save adapter
                // reads the ID from this object, not from the field.
                m_StornoAssignmentTemplate = value;
                NotifyPropertyChanged(() => this.StornoAssignmentTemplate);
            }
        }
        #endregion

        #region Шаблоны

        #region AssignmentTemplateCollection - Коллекция шаблонов проводок
        private RAssignmentCollection m_AssignmentTemplateCollection;
        /// <summary>
        /// A new document gets an empty collection without a query; otherwise the t64 rows of type
        /// 1 for this ID are read in t64prio, then t64fdtt order.
        /// </summary>
        private RAssignmentCollection GetAssignmentTemplateCollection()
        {
          RAssignmentCollection _AssignmentTemplateCollection = new RAssignmentCollection();
          if (!this.New)
          {
            string strCommandSql = "SELECT * FROM t64 where t64type=1 and t64fhtp=:nIDTP  order  by t64prio,t64fdtt";
            RBaseCommand command = new RBaseCommand(strCommandSql);
            command.Parameters.Add("nIDTP", ID);

            // The pooled provider and its reader are both disposed when the loop ends, so the
            // connection is held only while the rows are read.
            using(IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
            using (IRDataReader reader = pConnection.ExecuteReader(command.SQL, command.Parameters))
            {
              while (reader.Read())
              {
                // Each template is owned by this document and opened in Save mode when IsEditMode
                // is set, otherwise in View mode.
                RAssignmentTemplate newAT = new RAssignmentTemplate(this, IsEditMode ? ObjectUsingMode.Save : ObjectUsingMode.View);
                newAT.Load(reader);

                _AssignmentTemplateCollection.Add(newAT);
              }
            }
          }
          return _AssignmentTemplateCollection;
        }
        
        /// <summary>
        /// The attribute names AssignmentTemplateConstructor as the item factory by string, so
        /// renaming that method must be matched here.
        /// </summary>
        [LoadedCollection(new Object[] { "$this" }, ItemType = typeof(RAssignmentTemplate), ItemConstructorMetodName = "AssignmentTemplateConstructor")]
        public IAssignmentCollection AssignmentTemplateCollection
        {
            get
            {
                // Double-checked locking on SyncObject: the unlocked read serves the cached
                // collection, and the second read inside the lock stops two threads that both saw
                // null from each running the query.
                RAssignmentCollection tmpValue = m_AssignmentTemplateCollection;
                if (tmpValue == null) 
                {
                  lock (SyncObject)
                  {
                    tmpValue = m_AssignmentTemplateCollection;
                    if (tmpValue == null)
                    {
                      tmpValue = GetAssignmentTemplateCollection();
                      m_AssignmentTemplateCollection = tmpValue;
                    }
                  }
                }
                return tmpValue;
            }
        }

        /// <summary>
        /// Builds an empty template owned by this document, with the same Save/View mode choice as
        /// the database path.
        /// </summary>
        internal RAssignmentTemplate AssignmentTemplateConstructor(XmlNode node)
        {
          return new RAssignmentTemplate(this, IsEditMode? ObjectUsingMode.Save : ObjectUsingMode.View);
        }
        #endregion

        #region EconomicContentTemplateCollection - Коллекция шаблонов экономического содержания
        private RAssignmentCollection m_EconomicContentTemplateCollection;
        /// <summary>
        /// Same query as the assignment templates but for t64 type 2, and it runs even for a new
        /// document.
        /// </summary>
        private RAssignmentCollection GetEconomicContentTemplateCollection()
        {
            RAssignmentCollection _EconomicContentTemplateCollection = new RAssignmentCollection();
            {
                  string strCommandSql = "SELECT * FROM t64 where t64type=2 and t64fhtp=:nIDTP  order  by t64prio,t64fdtt";
                  RBaseCommand command = new RBaseCommand(strCommandSql);
                  command.Parameters.Add("nIDTP", ID);

                  using(IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                  using (IRDataReader reader = pConnection.ExecuteReader(command.SQL, command.Parameters))
                  {
                    while (reader.Read())
                    {
                      RAssignmentTemplate newAT = new RAssignmentTemplate(this, IsEditMode ? ObjectUsingMode.Save : ObjectUsingMode.View);
                      newAT.Load(reader);

                      _EconomicContentTemplateCollection.Add(newAT);
                    }
                  }
            }
            return _EconomicContentTemplateCollection;
        }
        public IAssignmentCollection EconomicContentTemplateCollection
        {
            get
            {
                RAssignmentCollection tmpValue = m_EconomicContentTemplateCollection;
                if (tmpValue == null)
                {
                  lock (SyncObject)
                  {
                    tmpValue = m_EconomicContentTemplateCollection;
                    if (tmpValue == null)
                    {
                      tmpValue = GetEconomicContentTemplateCollection();
                      m_EconomicContentTemplateCollection = tmpValue;
                    }
                  }
                }
                return tmpValue;
            }
        }
        #endregion


      /// <summary>
      /// Filled from T61FHCD and sent to the save service as FinDocCode.
      /// </summary>
      private string m_DocCode;
      [RSavedProperty("DocCode")]
      public string DocCode 
      {
        get
        {
          CheckLoad();
          return !string.IsNullOrEmpty(m_DocCode)? m_DocCode : string.Empty;
        }
        
        set
        {
          m_DocCode = value;
          NotifyPropertyChanged(() => this.DocCode);
        }
      
      }

        #region Шаблон печатной формы
        /// <summary>
        /// Holds the report short name; DocumentForm resolves it and its setter keeps it in step.
        /// </summary>
        private string m_DocumentFormCode;
        [RSavedProperty("DocumentFormCode")]
        public string DocumentFormCode
        {
            get
            {
                CheckLoad();
                return !string.IsNullOrEmpty(m_DocumentFormCode) ? m_DocumentFormCode : string.Empty;
            }
            set
            {
                m_DocumentFormCode = value;
                NotifyPropertyChanged(() => this.DocumentFormCode);
            }
        }
        
        private cutReport m_DocumentForm;
        public cutReport DocumentForm
        {
            get
            {
                CheckLoad();
                // The report is looked up only while none is cached and the code is non-empty, so
                // a lookup that returns null is repeated on the next get.
                if (m_DocumentForm == null && !string.IsNullOrEmpty(DocumentFormCode))
                    m_DocumentForm = RReportsList.GetByShortName(DocumentFormCode);
                return m_DocumentForm;
            }
            set
            {
                m_DocumentForm = value;
                // Assigning null clears the code to an empty string, so the saved form code always
                // matches the assigned report.
                DocumentFormCode = m_DocumentForm != null ? m_DocumentForm.ShortName : string.Empty;
                NotifyPropertyChanged(() => this.DocumentForm);
            }
        }
        #endregion

        #endregion
        
        #region Groups - Общая для платежа информация по группе
        /// <summary>
        /// Created on first read, so the getter never returns null; VirtLoad and VirtLoadFromXML
        /// append to it and the save adapter joins its IDs into GroupFlag.
        /// </summary>
        private IStandardCollection m_Groups;
        public IStandardCollection Groups
        {
            get
            {
                if (m_Groups == null) m_Groups = new RStandardCollection();
                return m_Groups;
            }
            set
            {
                m_Groups = value;
                NotifyPropertyChanged(() => Groups);
            }
        }
        #endregion
        #endregion
        #endregion

        #region Конструкторы
        /// <summary>
        /// The only constructor that does not set TypeID itself.
        /// </summary>
        public RTypicalAccountingTransactionDocument(decimal id)
            : base(id)
        {
        }

        public RTypicalAccountingTransactionDocument(decimal id, string name)
            : base(id, name)
        {
            base.TypeID = (long)RObjectStandardTypes.TypicalAccountingTransactionDocument;
        }

        public RTypicalAccountingTransactionDocument()
            : base()
        {
            base.TypeID = (long)RObjectStandardTypes.TypicalAccountingTransactionDocument;
        }

        public RTypicalAccountingTransactionDocument(bool isLoad)
            : base()
        {
            base.TypeID = (long)RObjectStandardTypes.TypicalAccountingTransactionDocument;
            // Sets the same _IsLoad flag that Empty sets on its shared instance.
            this._IsLoad = isLoad;
        }
        #endregion

        #region Empty
        private static RTypicalAccountingTransactionDocument m_Empty = null;
        /// <summary>
        /// Пустой тип документа (0)
        /// </summary>
        public static RTypicalAccountingTransactionDocument Empty
        {
            get
            {
                // Built on first access and kept in a static field, so later callers get the same
                // instance.
                RTypicalAccountingTransactionDocument tmpVal = m_Empty;
                if (tmpVal == null)
                {
                    tmpVal = new RTypicalAccountingTransactionDocument(0, "<Разложение не требуется>");
                    tmpVal._IsLoad = true;
                    m_Empty = tmpVal;
                }

                return tmpVal;
            }
        }
        #endregion

        public static RTypicalAccountingTransactionDocument GetTypicalOperationDocument(decimal nIDTP)
        {
            RTypicalAccountingTransactionDocument result = null;
            // The as-cast gives null when the factory returns an object of another type.
            result = RBusinessObjectFactory.Current.GetObject(nIDTP, typeof(RTypicalAccountingTransactionDocument)) as RTypicalAccountingTransactionDocument;
            return result;
        }

        #region RObject implementation

        #region Delete
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // The Deleted flag is set before the delete service runs on the caller's connection.
            base.Deleted = true;
            DeleteRTypicalAccountingTransactionDocumentAdapter adapter = new DeleteRTypicalAccountingTransactionDocumentAdapter(this);
            adapter.Execute(pConnection);
        }
        #endregion

        #region Load
        private static string Documents_Select = "select * from T61 where T61FHTP = ";
        private static string Groups_Select = "select * from T62 where T62FHTP = ";
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // The decimal ID is converted to long for both queries; a fractional ID is rounded by
            // Convert.ToInt64.
            long nIDTP = Convert.ToInt64(ID);

            string strCommandSql = Documents_Select + ":nIDTP";
            RBaseCommand command = new RBaseCommand(strCommandSql);
            command.Parameters.Add("nIDTP", nIDTP);
            using (IRDataReader reader = pConnection.ExecuteReader(command.SQL, command.Parameters))
            {
                // The whole result is buffered into a DataTable and read back through a
                // DataTableReader.
                DataTable dt = reader.FetchInDataTable(int.MaxValue);
                using (DataTableReader dtReader = new DataTableReader(dt))
                {
                    // Only the first T61 row is used; no row at all raises the not-found exception
                    // carrying the ID.
                    if (dtReader.Read())
                    {
                        base.Load(dtReader);
                    }
                    else
                    {
                        throw new RTypicalOperationDocumentNotFoundException(nIDTP);
                    }
                }
            }

            strCommandSql = Groups_Select + ":nIDTP";

            command = new RBaseCommand(strCommandSql);
            command.Parameters.Add("nIDTP", nIDTP);
            using (IRDataReader reader = pConnection.ExecuteReader(command.SQL, command.Parameters))
            {
              DataTable dt = reader.FetchInDataTable(int.MaxValue);
              using (DataTableReader dtReader = new DataTableReader(dt))
              {
                  // Each T62 row with a non-null T62FHTG is converted to Int16, looked up in the
                  // standard groups collection and appended to Groups, which is not cleared first.
                  while (dtReader.Read())
                  {
                      IStandardCollection _groups = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypicalAccountingTransactionDocumentGroups);
                      object gr = dtReader["T62FHTG"];
                      if (gr != DBNull.Value)
                      {
                          Groups.Add(_groups.FindByID(Convert.ToInt16(gr)));
                      }
                  }
              }
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            base.VirtLoad(reader);
            // Enum.TryParse always assigns its out parameter, so a value that does not parse sets
            // _cashFlags to the enum's zero value.
            object loaded = reader["t61cash"];
            if (loaded != DBNull.Value)
                Enum.TryParse(loaded.ToString(), out _cashFlags);

            loaded = reader["t61kssv"];
            if (loaded != DBNull.Value)
                DefaultCashSymbol = Convert.ToString(loaded);

            loaded = reader["T61SNTT"];
            if (loaded != DBNull.Value)
                SummNumberTemplate = Convert.ToString(loaded);

            loaded = reader["T61TNTT"];
            if (loaded != DBNull.Value)
                FinStornoNumberTemplate = Convert.ToString(loaded);

            loaded = reader["T61FNTT"];
            if (loaded != DBNull.Value)
                FinNumberTemplate = Convert.ToString(loaded);

            loaded = reader["T61PCOP"];
            if (loaded != DBNull.Value)
                PrintCopy = Convert.ToInt16(loaded);

            // A zero in T61SATT counts as no template: for 0 the ID keeps its previous value,
            // while 15 sets it to 15.
            loaded = reader["T61SATT"];
            if (loaded != DBNull.Value)
            {
                var t61satt = Convert.ToDecimal(loaded);
                if (t61satt != 0)
                    StornoAssignmentTemplateID = Convert.ToDecimal(loaded);
            }

            loaded = reader["T61DCFC"];
            if (loaded != DBNull.Value)
                DocumentFormCode = Convert.ToString(loaded);

            // No DBNull check is needed here because Convert.ToString turns DBNull into an empty
            // string.
            DocCode = Convert.ToString(reader["T61FHCD"]);

            if (ForEdit)
            {
              SavedPropColl.SetDinProp(this);
            }
        }
        #endregion

        #region Merge
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            // These members are skipped by SimpleMerge: the identity fields stay this object's
            // own, and the template collection is merged item by item below.
            List<string> ignoreNames = new List<string>()
            {
                "ID",
                "Guid",
                "New",
                "AssignmentTemplateCollection"
            };

            this.SimpleMerge(source, ignoreNames, mode);


            RTypicalAccountingTransactionDocument compareATD = source as RTypicalAccountingTransactionDocument;

            // Reading both collections forces their lazy load before the lists are merged
            // according to mode.
            var thisList = this.AssignmentTemplateCollection.ToList();
            thisList.MergeCollection(compareATD.AssignmentTemplateCollection.ToList(), mode);

            // Clearing and re-adding keeps the cached collection instance and puts the merged
            // items in it.
            this.AssignmentTemplateCollection.Clear();
            foreach (var assEl in thisList)
                this.AssignmentTemplateCollection.Add(assEl);

            // Only the cached template object is replaced; StornoAssignmentTemplateID is left as
            // it was.
            this.StornoAssignmentTemplate = compareATD.StornoAssignmentTemplate;
        }
        #endregion

        #region Save
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Reading the collection before the ID changes forces its lazy load, so the templates
            // cached now are the ones stamped and saved below.
            IAssignmentCollection asgnmColl = AssignmentTemplateCollection;

            // A new document still at ID 0 takes the next ID before the adapter copies the ID.
            if (this.New && this.ID == 0)
              this.ID = CutOperDoctList.GetNextId();


            SaveRTypicalAccountingTransactionDocumentAdapter adapter = new SaveRTypicalAccountingTransactionDocumentAdapter(this);
          adapter.Execute(pConnection);

            foreach (RAssignmentTemplate asgn in asgnmColl)
            {
                // Each template gets this ID as FinDocType, so templates of a freshly numbered
                // document point at the new ID.
                asgn.FinDocType = ID;
                asgn.Save(pConnection);
            }

            // With no storno template, or for an object neither read from XML nor merged, nothing
            // more is written.
            if (this.StornoAssignmentTemplate == null)
                return;

            if (!IsLoadedFromXml && !IsMerged)
                return;

            // The template is saved only when loading it by ID fails. A null ID also ends here,
            // because .Value throws InvalidOperationException into the same catch, so an
            // XML-imported template without an ID is saved as new.
            try
            {
                RStornoAssignmentTemplate savedStorno = new RStornoAssignmentTemplate(m_StornoAssignmentTemplateID.Value);
                savedStorno.Load();
            }
            catch (Exception)
            {
                this.StornoAssignmentTemplate.New = true;
                // When a t64 row with T64prio 0 and T64Type 3 already exists, the template's
                // IsDefault flag is cleared before it is saved.
                if (StornoAssignmentTemplate.IsDefault)
                {
                    bool isAnyDefaultWrite =
                           SqlHelper.ExecuteSelectSimple("Select 1 from t64 where T64prio = 0 and T64Type = 3", pConnection) != null;
                    if (isAnyDefaultWrite)
                        StornoAssignmentTemplate.IsDefault = false;
                }
                StornoAssignmentTemplate.Save(pConnection);
            }
        }
        #endregion

        public override string ToString()
        {
            // For ID 5 and Name "Cash" this gives "AccountingDocument 5 Cash"; with an empty name
            // a trailing space remains.
            string strRes = "AccountingDocument " + ID.ToString() + " ";
            if (!string.IsNullOrEmpty(Name)) strRes += Name;
            return strRes;
        }

        #region RXMLSerialization implementation
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
          // Adds a Groups element with one Group child per group ID as text, and a
          // StornoAssignmentTemplate element only when a template is present.
          XmlNode sourceNode = base.VirtAppendToXML(parent);

          var groupsNode = XMLHelper.CreateXmlNode(sourceNode, "Groups");
          foreach (IStandardCollectionItem group in this.Groups)
          {
            var groupNode = XMLHelper.CreateXmlNode(groupsNode, "Group");
            groupNode.InnerText = group.ID.ToString();
          }

          if (this.StornoAssignmentTemplate != null)
          {
            var stornoNode = XMLHelper.CreateXmlNode(sourceNode, "StornoAssignmentTemplate");
            this.StornoAssignmentTemplate.AppendToXML(stornoNode);
          }

          return sourceNode;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
          base.VirtLoadFromXML(node);

          // Each child's text is parsed as Int16 and looked up in the standard groups collection,
          // then appended to Groups.
          var groupsNode = node.SelectSingleNode("Groups");
          if (groupsNode != null)
          {
            IStandardCollection _Groups = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypicalAccountingTransactionDocumentGroups);

            foreach (XmlNode itemNode in groupsNode.ChildNodes)
              (this.Groups as IStandardCollection).Add(_Groups.FindByID(Convert.ToInt16(itemNode.InnerText)));
          }


          var stornoNode = node.SelectSingleNode("StornoAssignmentTemplate");
          if (stornoNode != null)
          {
            // Writes the field directly with New set and leaves the ID alone; VirtSave later
            // decides whether this template is stored.
            m_StornoAssignmentTemplate = new RStornoAssignmentTemplate() { New = true };
            // Reads the first child because export places the template's own XML inside the
            // StornoAssignmentTemplate element.
            m_StornoAssignmentTemplate.LoadFromXML(stornoNode.FirstChild);
          }
        }
        #endregion

        protected override QUARATOR.Business.Core.ICompareResult VirtCompare(IComparableObject otherObj, IList<string> ignoreNames)
        {
          // The name is added to the caller's list itself, so the caller sees it after the call.
          ignoreNames.Add("ParentTypicalOperationDocumentID");
          return base.VirtCompare(otherObj, ignoreNames);
        }
        #endregion
    }
}
