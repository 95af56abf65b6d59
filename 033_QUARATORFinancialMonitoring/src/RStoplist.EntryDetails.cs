/*
 * Defines the saved detail objects of a stoplist entry and its child collections. These are a
 * decision with its per-subject match rows, an operation's primary documents, operation codes and
 * cancel reasons, and lookup lists of identity document and address types. Saved properties map to
 * columns through RSavedProperty; each getter calls CheckLoad before returning its field, and each
 * setter stores the value and raises a change notification. Name-style properties turn a stored
 * code into a standard collection item via RStandardCollectionPull. The names and documents
 * collections are keyed by the entry ID; their Save runs a deleter, re-flags surviving items as
 * New, stamps keys and then calls base.Save, and RollbackSetNew undoes that flagging.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;

using QUARATOR.Business.Core;
using QUARATOR.Business.Cards;
using QUARATOR.Business.Communication;
using QUARATOR.Business.ExternalSystem;

using QUARATOR.Unity.Core;
using QUARATOR.Unity.DataProvider;
using QUARATOR.Unity.BusinessDirectory;
using QUARATOR.Unity.Exceptions;

using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring
{
  /// <summary>
  /// решение органа включении в перечни
  /// </summary>

  [RSavedClassProperty("H25OBID", "", "ID")]
  public class RStoplistEntryDecision : RObject, IStoplistEntryDecision {

    public RStoplistEntryDecision() { }

    public RStoplistEntryDecision(bool bNew): base(bNew) { }

    /// <summary>
    /// Номер
    /// </summary>
    [RSavedProperty("H25NUMB")]
    public String Number
    {
      get
      {
        CheckLoad();
        return m_Number;
      }
      set
      {
        m_Number = value;
        RaisePropertyChanged(() => Number);
      }
    }

    /// <summary>
    /// Вид решения
    /// </summary>
    [RSavedProperty("H25TYPE")]
    public Int32? DecisionType
    {
      get
      {
        CheckLoad();
        return m_DecisionType;
      }

      set
      {
        m_DecisionType = value;
        RaisePropertyChanged(() => DecisionType);
      }
    }

    /// <summary>
    /// Вид решения
    /// </summary>
    public String TypeName
    {
      get
      {
        // Casts the nullable DecisionType to Int32, so a null type throws
        // InvalidOperationException before any lookup; otherwise it returns Name of the item
        // FindByID gives for that code in the MVKDecisionsTypes collection, looked up again on
        // every read.
        return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MVKDecisionsTypes).FindByID((Int32)DecisionType).Name;
      }
    }

    /// <summary>
    /// Cодержание (признак) решения
    /// </summary>
    [RSavedProperty("H25KIND")]
    public Int32? Kind
    {
      get
      {
        CheckLoad();
        return m_Kind;
      }

      set
      {
        m_Kind = value;
        RaisePropertyChanged(() => Kind);
      }
    }

    /// <summary>
    ///  Cодержание (признак) решения
    /// </summary>
    public String KindName
    {
      get
      {
        // Same lookup pattern as TypeName, over the MVKDecisionsKinds collection; a null Kind
        // throws InvalidOperationException at the cast.
        return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MVKDecisionsKinds).FindByID((Int32)Kind).Name;
      }
    }

    /// <summary>
    /// Вид перечня
    /// </summary>
    [RSavedProperty("H25LSTP")]
    public Int32? ListType
    {
      get
      {
        CheckLoad();
        return m_ListType;
      }

      set
      {
        m_ListType = value;
        RaisePropertyChanged(() => ListType);
      }
    }

    /// <summary>
    /// Вид перечня
    /// </summary>
    public String ListTypeName
    {
      get
      {
        // Same lookup pattern over MVKDesicionsListTypes; a null ListType throws
        // InvalidOperationException at the cast.
        return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MVKDesicionsListTypes).FindByID((Int32)ListType).Name;
      }
    }

    /// <summary>
    /// Дата приведения в исполнение
    /// </summary>
    [RSavedProperty("H25DSDT")]
    public DateTime DecisionDate
    {
      get
      {
        CheckLoad();
        return m_DecisionDate;
      }
      set
      {
        m_DecisionDate = value;
        RaisePropertyChanged(() => DecisionDate);
      }
    }

    /// <summary>
    /// Решение о включении клиента в перечень(или о замораживании) принято
    /// </summary>
    [RSavedProperty("H25ORGN")]
    public String Organization
    {
      get
      {
        CheckLoad();
        return m_Organization;
      }
      set
      {
        m_Organization = value;
        RaisePropertyChanged(() => Organization);
      }
    }

    /// <summary>
    /// Код запайси проверяемой на совпадение по фамилии и имени против перечней
    /// </summary>
    [RSavedProperty("H24TRID")]
    internal Decimal DecisionEntrySubjectID
    {
      // Mapped to H24TRID, the same column name RStoplistEntryDecisionSubject uses for
      // StopListRecordID; StopListRecorDecision matches the two values to pick this decision's
      // subject row.
      get
      {
        CheckLoad();
        return m_DecisionEntrySubjectID;
      }
      set
      {
        m_DecisionEntrySubjectID = value;
        RaisePropertyChanged(() => DecisionEntrySubjectID);
      }
    }

    public IStopListEntryDecisionSubjects DecisionSubjects
    {
      get
      {
        // Built on first read with double-checked locking: the outer null test skips the lock once
        // the set exists, and the inner test stops a second waiting thread from loading again. The
        // set is assigned to the field only after Load returns.
        if (m_DecisionSubjects == null)
          lock (SyncObject)
            if (m_DecisionSubjects == null)
            {
              var subjects = new RStopListEntryDecisionSubjects(this);
              subjects.Load();
              m_DecisionSubjects = subjects;
            }
        return m_DecisionSubjects;
      }
    }

    public IStopListEntryDecisionSubject StopListRecorDecision
    {
      get
      {
        // Reading this loads DecisionSubjects if needed, then returns the first subject whose
        // StopListRecordID equals DecisionEntrySubjectID, or null when none does; e.g. with ID 15
        // and subjects 12, 15, 15 the first 15 is returned.
        return DecisionSubjects.FirstOrDefault(cur => cur.StopListRecordID == DecisionEntrySubjectID);
      }
    }

    #region private members

    /// <summary>
    /// The three Int32? codes stay null until assigned; TypeName, KindName and ListTypeName need
    /// them to hold a value.
    /// </summary>
    private String m_Number;
    private Int32? m_DecisionType;
    private Int32? m_Kind;
    private Int32? m_ListType;
    private DateTime m_DecisionDate;
    private String m_Organization;

    public IStopListEntryDecisionSubjects m_DecisionSubjects;

    private Decimal m_DecisionEntrySubjectID;

    #endregion

  }

  /// <summary>
  /// запись т34 - решение по участникам операции
  /// </summary>
  public class RStoplistEntryDecisionSubject : RBaseObject, IStopListEntryDecisionSubject
  {
    /// <summary>
    /// StopListRecordID and StopListDecisionID are the decimal keys that tie a row to the checked
    /// record and to the matched decision; the decision class filters these rows on
    /// StopListRecordID.
    /// </summary>
    public RStoplistEntryDecisionSubject() { }

    public RStoplistEntryDecisionSubject(bool bNew): base(bNew) { }

    /// <summary>
    /// Номер в реестре распространения терроростики
    /// </summary>
    [RSavedProperty("H24EXNM")]
    public string NumberInReestrOfTerrorSponsorCounterage
    {
      get
      {
        CheckLoad();
        return m_NumberInReestrOfTerrorSponsorCounterage;
      }
      set
      {
        m_NumberInReestrOfTerrorSponsorCounterage = value;
        RaisePropertyChanged(() => NumberInReestrOfTerrorSponsorCounterage);
      }
    }

    /// <summary>
    /// Код совпадения в процессе поиска по решениям органов в т34
    /// </summary>
    [RSavedProperty("H24DSCD")]
    public decimal SubjectResultCode
    {
      get
      {
        CheckLoad();
        return m_SubjectResultCode;
      }
      set
      {
        m_SubjectResultCode = value;
        RaisePropertyChanged(() => SubjectResultCode);
      }
    }
    /// <summary>
    /// Текст совпадения в процессе поиска по решениям органов в т34
    /// </summary>
    [RSavedProperty("H24DSTX")]
    public string Text
    {
      get
      {
        CheckLoad();
        return m_Text;
      }
      set
      {
        m_Text = value;
        RaisePropertyChanged(() => Text);
      }
    }

    /// <summary>
    /// Описание совпадения
    /// </summary>
    [RSavedProperty("H24DESC")]
    public string Description
    {
      get
      {
        CheckLoad();
        return m_Description;
      }
      set
      {
        m_Description = value;
        RaisePropertyChanged(() => Description);
      }
    }

    /// <summary>
    /// Код запайси проверяемой на совпадение по фамилии и имени против перечней
    /// </summary>
    [RSavedProperty("H24TRID")]
    public decimal StopListRecordID
    {
      get
      {
        CheckLoad();
        return m_StopListRecordID;
      }
      set
      {
        m_StopListRecordID = value;
        RaisePropertyChanged(() => StopListRecordID);
      }
    }

    /// <summary>
    /// Код решения органов в при совпадении
    /// </summary>
    [RSavedProperty("H24DSID")]
    public decimal StopListDecisionID
    {
      get
      {
        CheckLoad();
        return m_StopListDecisionID;
      }
      set
      {
        m_StopListDecisionID = value;
        RaisePropertyChanged(() => StopListDecisionID);
      }
    }

    #region private members

    private String m_NumberInReestrOfTerrorSponsorCounterage;
    private decimal m_SubjectResultCode;
    private string m_Text;
    private string m_Description;
    private Decimal m_StopListRecordID;
    private Decimal m_StopListDecisionID;

    #endregion
  }


  public class RStoplistEntryOperationPrimaryDoc : RBaseObject, IStoplistEntryOperationPrimaryDocument
  {
    /// <summary>
    /// DocTypeName is a stored column of its own, not resolved from DocType through a standard
    /// collection, so the two values are set and saved independently.
    /// </summary>
    public RStoplistEntryOperationPrimaryDoc()
    { }

    public RStoplistEntryOperationPrimaryDoc(bool bNew)
      : base(bNew) { }

    [RSavedProperty("H18TYPE")]
    public decimal DocType
    {
      get
      {
        CheckLoad();
        return m_DocType;
      }

      set
      {
        m_DocType = value;
        RaisePropertyChanged(() => DocType);
      }
    }

    [RSavedProperty("H18TPNM")]
    public String DocTypeName
    {
      get
      {
        CheckLoad();
        return m_DocTypeName;
      }

      set
      {
        m_DocTypeName = value;
        RaisePropertyChanged(() => DocTypeName);
      }
    }

    [RSavedProperty("H18DATE")]
    public DateTime CreateDate
    {
      get
      {
        CheckLoad();
        return m_CreateDate;
      }

      set
      {
        m_CreateDate = value;
        RaisePropertyChanged(() => CreateDate);
      }
    }

    [RSavedProperty("H18NUMB")]
    public String Number
    {
      get
      {
        CheckLoad();
        return m_Number;
      }

      set
      {
        m_Number = value;
        RaisePropertyChanged(() => Number);
      }
    }

    private decimal m_DocType;
    private String m_DocTypeName;
    private DateTime m_CreateDate;
    private String m_Number;
  }

  /// <summary>
  /// необычная операция по стоп-листу 
  /// </summary>
  public class RStoplistEntryOperationStrangeCode : RBaseObject, IStoplistEntryOperationStrangeCode {
    public RStoplistEntryOperationStrangeCode() { }

    public RStoplistEntryOperationStrangeCode(bool bNew): base(bNew) { }

    /// <summary>
    /// категория признака
    /// </summary>
    [RSavedProperty("C90TYPE")]
    public Decimal Category {
      get
      {
        CheckLoad();
        return m_Category;
      }

      set
      {
        m_Category = value;
        RaisePropertyChanged(() => Category);
      }
    }

    /// <summary>
    /// категория признака
    /// </summary>
    public String CategoryDesc {
      get {
        // Only a Category of exactly 131 gives the first text; any other value, including the
        // default 0 of a fresh object, gives the second.
        return Category == 131 ? "Подлежит контролю" : "Необычная операция";
      }
    }

    /// <summary>
    /// код признака
    /// </summary>
    [RSavedProperty("C90NUMC")]
    public Decimal Code {
      get
      {
        CheckLoad();
        return m_Code;
      }

      set
      {
        m_Code = value;
        RaisePropertyChanged(() => Code);
      }
    }

    /// <summary>
    /// описание признака
    /// </summary>
    [RSavedProperty("C90DESC")]
    public String Description {
      get
      {
        CheckLoad();
        return m_Description;
      }

      set
      {
        m_Description = value;
        RaisePropertyChanged(() => Description);
      }
    }

    #region Private members

    private decimal m_Category;
    private decimal m_Code;
    private String m_Description;

    #endregion
  }

  /// <summary>
  /// [возможный] признак для отмены операции
  /// </summary>
  public class RStopListEntryOperationCancelReason : RBaseObject, IStopListEntryOperationCancelReason {
    public RStopListEntryOperationCancelReason() { }

    public RStopListEntryOperationCancelReason(bool bNew): base(bNew) { }

    /// <summary>
    /// код признака отмены операции
    /// </summary>
    [RSavedProperty("H27RSID")]
    public Decimal Code {
      get
      {
        CheckLoad();
        return m_Code;
      }

      set
      {
        m_Code = value;
        RaisePropertyChanged(() => Code);
      }
    }

    /// <summary>
    /// признак
    /// </summary>
    public RStandardCollectionItem Reason {
      get {
        // The decimal Code is explicitly converted to Int32, which truncates any fraction and
        // throws OverflowException outside the Int32 range; the item is looked up on every read,
        // not cached.
        return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CancelMessages550CancelReasonsCodes).FindByID((Int32)Code);
      }
    }

    #region Private members

    private decimal m_Code;

    #endregion
  }

  /// <summary>
  /// Коллекция видов документов для записей перечней
  /// </summary>
  public class RStoplistEntryIdentDocTypeCollection
  {
    private static IList<RStoplistEntryIdentDocType> m_StoplistEntryIdentDocTypeCollection;

    private static IExternalClientIdentDocTypesManager ExternalClientIdentDocTypesManager
    {
      get
      {
        // Resolved from ServiceLocator on every read rather than held in a field.
        return ServiceLocator.Instance.Resolve<IExternalClientIdentDocTypesManager>();
      }
    }

    /// <summary>
    /// Возвращает вид документа по его коду
    /// </summary>
    /// <param name="nDocumentTypeID">код вида документа</param>
    /// <param name="nStoplistID">код перечня</param>
    /// <returns></returns>
    public static RStoplistEntryIdentDocType GetDocumentTypeByID(int nDocumentTypeID, Decimal? nStoplistID)
    {
      // A null nStoplistID, or an ID absent from RStoplistCollection.StoplistCollection, leaves
      // stoplist null, which makes the overload below fall back to the standard document types.
      var stoplist = nStoplistID.HasValue ? RStoplistCollection.StoplistCollection.Where(sl => sl.ID == nStoplistID.Value).FirstOrDefault() : null;
      return GetDocumentTypeByID(nDocumentTypeID, stoplist);
    }

    /// <summary>
    /// Возвращает вид документа по его коду
    /// </summary>
    /// <param name="nDocumentTypeID">код вида документа</param>
    /// <param name="stoplist">перечень</param>
    /// <returns></returns>
    public static RStoplistEntryIdentDocType GetDocumentTypeByID(int nDocumentTypeID, IStoplist stoplist)
    {
      // Builds the whole list for the stoplist on each call and takes the first entry whose TypeID
      // matches; since TypeNotSet is first, it wins when its TypeID equals nDocumentTypeID.
      // Returns null when nothing matches.
      return GetStoplistEntryIdentDocTypes(stoplist).Where(documenttype => documenttype.TypeID == nDocumentTypeID).FirstOrDefault();
    }

    /// <summary>
    /// Возвращает список видов документов для записей перечня
    /// </summary>
    public static IList<RStoplistEntryIdentDocType> GetStoplistEntryIdentDocTypes(IStoplist stoplist)
    {
      // A new list is built on every call, so the result follows the current stoplist and standard
      // collection. TypeNotSet is placed at index 0, ahead of whichever source is chosen below.
      var list = new List<RStoplistEntryIdentDocType>();
      list.Add(RStoplistEntryIdentDocType.TypeNotSet as RStoplistEntryIdentDocType);

      IExternalClientIdentDocTypeCollection docTypesCollection = null;
      // The explicit cast to RStoplist is needed to reach StoplistIdentDocTypes; any other
      // IStoplist implementation makes it throw InvalidCastException.
      if (stoplist != null)
        docTypesCollection = ((RStoplist)stoplist).StoplistIdentDocTypes;

      // Document types of the stoplist are used only when there is at least one. An empty set
      // falls back to the standard collection.
      if (docTypesCollection != null && docTypesCollection.Any())
      {
        list.AddRange(docTypesCollection.Select(item => { return new RStoplistEntryIdentDocType(item); }));
      }
      else
      {
        list.AddRange(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StoplistIdentDocTypes).Select(item => { return new RStoplistEntryIdentDocType(item); }));
      }
      // The static field is overwritten with each new list, so it holds the result for the most
      // recently requested stoplist.
      m_StoplistEntryIdentDocTypeCollection = list;
      return m_StoplistEntryIdentDocTypeCollection;
    }
  }

  /// <summary>
  /// Коллекция типов адресов для записей перечня
  /// </summary>
  public class RStoplistEntryAddressTypeCollection
  {
    private static IList<RStoplistEntryAddressType> m_StoplistEntryAddressTypeCollection;

    /// <summary>
    /// Возвращает список типов адресов для записей перечня
    /// </summary>
    public static IList<RStoplistEntryAddressType> StoplistEntryAddressTypes
    {
      get
      {

        // Unlike the document types, this list does not depend on a stoplist: it is built once, on
        // the first read, with TypeNotSet at index 0, and the same instance is returned
        // afterwards.
        if (m_StoplistEntryAddressTypeCollection == null)
        {
          var list = new List<RStoplistEntryAddressType>();

          list.Add(RStoplistEntryAddressType.TypeNotSet as RStoplistEntryAddressType);
          list.AddRange(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StoplistAddressTypes).Select(
            item => { return new RStoplistEntryAddressType(item); }));
          m_StoplistEntryAddressTypeCollection = list;
        }
        return m_StoplistEntryAddressTypeCollection;
      }
    }

    public static RStoplistEntryAddressType GetAddressTypeByID(StoplistEntryAddressMemberType memberType, int nAddressTypeID)
    {
      // An item matches when both its MemberType and TypeID agree, or when nAddressTypeID is
      // TypeNotSet's TypeID. In that case every item matches and FirstOrDefault returns the
      // placeholder at index 0, whatever memberType is. Returns null when nothing matches.
      return StoplistEntryAddressTypes.Where(addresstype => (addresstype.MemberType == memberType && addresstype.TypeID == nAddressTypeID) || nAddressTypeID == RStoplistEntryAddressType.TypeNotSet.TypeID).FirstOrDefault();
    }

  }

  [RReadCollection("TERROR_PCKG.StoplistEntryNames_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.AllInOneRequest)]
  public class RStoplistEntryNames : RBaseObjectCollection<IStoplistEntryName>, IStoplistEntryNames
  {
    public RStoplistEntryNames(IStoplistEntry StoplistEntry)
    {
      // Assigning through the StoplistEntry property also copies the entry's ID into
      // StoplistEntryID, the p_nSLEN service property; a null entry leaves it at 0.
      this.StoplistEntry = StoplistEntry;
    }

    [RServiceProperty("p_nSLEN")]
    private decimal StoplistEntryID { get; set; }

    [RNonServiceProperty]
    private IStoplistEntry StoplistEntry
    {
      get
      {
        return m_StoplistEntry;
      }
      set
      {
        m_StoplistEntry = value;
        if (value != null)
          StoplistEntryID = value.ID;
      }
    }

    /// <summary>
    /// Главное имя записи перечня
    /// </summary>
    [RNonServiceProperty]
    public IStoplistEntryName MainName
    {
      get
      {
        // Load runs only when the set is not yet loaded. The main name is the first item of type
        // Main, or null when there is none.
        if (!IsLoad)
          Load();
        return this.Where(sleName => sleName.NameType == StoplistEntryNameType.Main).FirstOrDefault();
      }
    }

    /// <summary>
    /// Перечень алтернативных имен записи перечня
    /// </summary>
    public IList<IStoplistEntryName> AlternativeNames
    {
      get
      {
        // The alternative names are all items whose NameType is not Main, copied into a separate
        // list by ToList. The cache is rebuilt only right after a Load here or when it is null.
        // Items added or removed later are therefore not reflected, and editing the returned list
        // does not change the collection.
        if (!IsLoad)
        {
          Load();
          m_AlternativeNames = this.Where(sleName => sleName.NameType != StoplistEntryNameType.Main).ToList();
        }
        if (m_AlternativeNames == null)
          m_AlternativeNames = this.Where(sleName => sleName.NameType != StoplistEntryNameType.Main).ToList();
        return m_AlternativeNames;
      }
    }

    protected override bool IsChanged
    {
      get
      {
        return base.IsChanged;
      }
    }

    /// <summary>
    /// When Changed, StoplistEntryNamesDeleter runs for this entry and stoplist before base.Save.
    /// Every existing name that is not Deleted is flagged New and remembered, so base.Save handles
    /// the whole surviving set as new. Deleted names are skipped by both loops.
    /// </summary>
    public override void Save(IRSaveProvider provider)
    {
      if (this.Changed)
      {
        // Cleared at the start so that RollbackSetNew resets only the names re-flagged by this
        // save.
        changedNames.Clear();
        new StoplistEntryNamesDeleter { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }.Execute(provider);

        foreach (RStoplistEntryName name in this.Where(name => !name.New && !name.Deleted))
        {
          name.New = true;
          changedNames.Add(name);
        }
        // Covers both the names re-flagged above and names the user added, stamping entry ID,
        // stoplist ID and entry number on each; e.g. two kept, one deleted and one added name give
        // three stamped names.
        foreach (RStoplistEntryName name in this.Where(name => name.New))
        {
          name.StoplistEntryID = StoplistEntry.ID;
          name.StoplistID = StoplistEntry.Stoplist.ID;
          name.StoplistSubjectNumber = StoplistEntry.Number;
        }
      }
      // Reached whether or not Changed is set, so an unchanged collection still goes through the
      // base save.
      base.Save(provider);
    }

    /// <summary>
    /// Сбросить признак новизны для имен измененного набора перечней 
    /// в случае сбоя транзакции записи по перечням
    /// </summary>
    public void RollbackSetNew()
    {
      // Only names in changedNames are reset; names the user added were never put there and keep
      // their New flag.
      foreach (var item in changedNames)
        item.New = false;
    }

    #region Private members

    private IStoplistEntry m_StoplistEntry;
    private IList<IStoplistEntryName> m_AlternativeNames;

    private List<RStoplistEntryName> changedNames = new List<RStoplistEntryName>();
    #endregion
  }

  /// <summary>
  /// Коллекция документов записей перечня
  /// </summary>
  [RReadCollection("TERROR_PCKG.StoplistEntryIdentDocs_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.AllInOneRequest)]
  public class RStoplistEntryIdentDocs : RBaseObjectCollection<IStoplistEntryIdentDoc>, IStoplistEntryIdentDocs
  {
    public RStoplistEntryIdentDocs(IStoplistEntry StoplistEntry)
    {
      // As in the names collection, setting StoplistEntry fills StoplistEntryID, the p_nSLEN
      // service property, unless the entry is null.
      this.StoplistEntry = StoplistEntry;
    }
    [RServiceProperty("p_nSLEN")]
    private decimal StoplistEntryID { get; set; }

    [RNonServiceProperty]
    private IStoplistEntry StoplistEntry
    {
      get
      {
        return m_StoplistEntry;
      }
      set
      {
        m_StoplistEntry = value;
        if (value != null)
          StoplistEntryID = value.ID;
      }
    }

    #region metods

    public override void Save(IRSaveProvider provider)
    {
      // Same sequence as the names collection: the deleter runs, kept documents are re-flagged New
      // and listed in changedDocs, and every New document is stamped with entry ID, stoplist ID
      // and entry number before base.Save.
      if (this.Changed)
      {
        changedDocs.Clear();
        new StoplistEntryIdenDocsDeleter { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }.Execute(provider);
        foreach (RStoplistEntryIdentDoc doc in this.Where(doc => !doc.New && !doc.Deleted))
        {
          doc.New = true;
          changedDocs.Add(doc);
         
        }
        foreach (RStoplistEntryIdentDoc doc in this.Where(doc => doc.New))
        {
          doc.StoplistEntryID = StoplistEntry.ID;
          doc.StoplistID = StoplistEntry.Stoplist.ID;
          doc.StoplistSubjectNumber =  StoplistEntry.Number;
        }
      }
      // The check after base.Save counts documents not flagged Deleted. An empty collection also
      // has none, so it too triggers StoplistEntry_Q04Fulfill, and this happens even when Changed
      // was false.
      base.Save(provider);
      // если всех документов удалили, то проставить признак незаполненности данных в записи перечня
      if (!this.Any(doc => !doc.Deleted))
        new StoplistEntry_Q04Fulfill { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }.Execute(provider);
    }

    /// <summary>
    /// Сбросить признак новизны для документов измененного набора перечней 
    /// в случае сбоя транзакции записи по перечням
    /// </summary>
    public void RollbackSetNew()
    {
      // Resets only documents re-flagged by the last Save; documents the user added keep their New
      // flag.
      foreach (var item in changedDocs)
        item.New = false;
    }

    #endregion

    #region Private members

    private IStoplistEntry m_StoplistEntry;

    private List<RStoplistEntryIdentDoc> changedDocs = new List<RStoplistEntryIdentDoc>();

    #endregion
  }
}
