/*
 * Describes one kind of client identity document: its name, short name, code, input masks and
 * validation patterns for series and number, start date, priority and a set of bit flags, loaded
 * and saved through the stored procedures named in the class attributes. Getters of stored values
 * call CheckLoad first, so the object fills itself on first read. The flags are saved from the
 * decimal nFlags and mirrored in enumFlags, from which each boolean flag property reads and writes
 * one bit. Linked base and slave document types come from this object's typical links, and
 * SortOrder turns slave status, priority and ID into one sortable string.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Xml;
using QUARATOR.Business.Client.Services;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Business.Client {
  /// <summary>
  /// Тип удостоверяющего документа
  /// </summary>
  [RSavedProcedure("IDENTDOC.DocumentType_Save", CallLoad = false, ThisOnly = true)]
  [RSavedClassProperty("p_nDCTP", "ID",
    LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input,
    SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
  [RLoadProcedure("IDENTDOC.GetDocumentTypeCRS")]
  [RSavedClassProperty("", "p_bNew", "New",
    SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
  [RSavedClassProperty("t27name", "p_sNAME", "Name")]
  [RDeleteProcedure("IDENTDOC.DocumentType_Delete", ThisOnly = true)]
  [QUARATOR.BusinessFactory.RBusinessFactoryCacheable]
  public class RClientIdentDocType : ROverloadedOnServerObject, INaturalIdentDocType {
    /// <summary>
    /// Сокращённое наименование
    /// </summary>
    private string sShortName;

    /// <summary>
    /// Код
    /// </summary>
    private string sDCCO;

    /// <summary>
    /// Серия
    /// </summary>
    private string sSerialInputMask;

    /// <summary>
    /// Номер
    /// </summary>
    private string sNumberInputMask;

    /// <summary>
    /// Регулярное выражение серии для проверки
    /// </summary>
    private string sSerialValidationRegex;

    /// <summary>
    /// Регулярное выражение номера для проверки
    /// </summary>
    private string sNumberValidationRegex;

    /// <summary>
    /// Серия регулярного выражения для проверки
    /// </summary>
    private Regex objSerialValidationRegexExpression;

    /// <summary>
    /// Номер регулярного выражения для проверки
    /// </summary>
    private Regex objNumberValidationRegexExpression;

    /// <summary>
    /// Флаги
    /// </summary>
    private decimal nFlags;

    /// <summary>
    /// Флаги (битовые)
    /// </summary>
    private RTypicalClientIdentDocumentFlags enumFlags;

    /// <summary>
    /// Дата начала
    /// </summary>
    private Nullable<DateTime> dBeginDate;

    /// <summary>
    /// Приоритет
    /// </summary>
    private Decimal? nPriority;

    /// <summary>
    /// Ведущие документы для подчиненного
    /// </summary>
    private RClientIdentDocTypeCollection baseDocumentsForSlave;

    /// <summary>
    /// Подчиненные документы для ведущего
    /// </summary>
    private RClientIdentDocTypeCollection slaveDocumentsForBase;

    /// <summary>
    /// Конструктор
    /// </summary>
    public RClientIdentDocType() {
      // Each constructor runs Initialization, directly or, for the WellKnownClientIdentDocTypes
      // overload, through the decimal one, so every instance gets the ClientIdentDocType type ID
      // at construction.
      Initialization();
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="bNew">Новый?</param> 
    public RClientIdentDocType(bool bNew) : base(bNew) {
      // Для совместимости с Helper-ом
      Initialization();
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="p_nID">Идентификатор</param> 
    public RClientIdentDocType(decimal p_nID) : base(p_nID, string.Empty) {
      Initialization();
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="p_nID">Идентификатор</param> 
    public RClientIdentDocType(WellKnownClientIdentDocTypes p_nID)
      : this((decimal)p_nID) {
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="p_nID">Идентификатор</param>
    /// <param name="p_nTypeID">Тип</param> 
    public RClientIdentDocType(decimal p_nID, long p_nTypeID) : base(p_nID, p_nTypeID, string.Empty) {
      // Initialization runs after the base constructor has received p_nTypeID, and then sets the
      // type ID to ClientIdentDocType.
      Initialization();
    }

    /// <summary>
    /// Инициализация
    /// </summary>
    private void Initialization() {
      //Идентификатор типа
      SetTypeID(RObjectStandardTypes.ClientIdentDocType);
    }

    /// <summary>
    /// Сокращённое наименование
    /// </summary>
    [RSavedProperty("t27dcsn", "p_sDCSN")]
    public string ShortName {
      get {
        // CheckLoad comes before the field is read, so a lazily loaded object fills sShortName
        // first. The other stored-value getters in this class follow the same order.
        CheckLoad();
        // A null from loading or from the setter is replaced by an empty string and stored, so
        // this getter never returns null. Code, both masks and both regex strings follow the same
        // rule.
        if (sShortName == null) sShortName = string.Empty;
        return sShortName;
      }
      set {
        sShortName = value;
        // The notification uses the property name as a string literal, so renaming the property
        // means updating this text as well.
        NotifyPropertyChanged("ShortName");
      }
    }

    /// <summary>
    /// Код
    /// </summary>
    [RSavedProperty("t27dcco", "p_sDCCO")]
    public string Code {
      get {
        CheckLoad();
        if (sDCCO == null) sDCCO = string.Empty;
        return sDCCO;
      }
      set {
        sDCCO = value;
        NotifyPropertyChanged("Code");
      }
    }

    /// <summary>
    /// Серия
    /// </summary>
    [RSavedProperty("t27serm", "p_sSERM")]
    public string SerialInputMask {
      get {
        CheckLoad();
        if (sSerialInputMask == null) sSerialInputMask = string.Empty;
        return sSerialInputMask;
      }
      set {
        sSerialInputMask = value;
        NotifyPropertyChanged("SerialInputMask");
      }
    }

    /// <summary>
    /// Номер
    /// </summary>
    [RSavedProperty("t27nums", "p_sNUMS")]
    public string NumberInputMask {
      get {
        CheckLoad();
        if (sNumberInputMask == null) sNumberInputMask = string.Empty;
        return sNumberInputMask;
      }
      set {
        sNumberInputMask = value;
        NotifyPropertyChanged("NumberInputMask");
      }
    }

    /// <summary>
    /// Регулярное выражение серии для проверки
    /// </summary>
    [RSavedProperty("t27serv", "p_sSERV")]
    public string SerialValidationRegex {
      get {
        CheckLoad();
        if (sSerialValidationRegex == null) sSerialValidationRegex = string.Empty;
        return sSerialValidationRegex;
      }
      set {
        // The compiled Regex in objSerialValidationRegexExpression is cleared here, so after a
        // change it is rebuilt from the new pattern on next use.
        sSerialValidationRegex = value;
        objSerialValidationRegexExpression = null;
        // Here the notification takes its name from the lambda, so a rename keeps it correct,
        // unlike the string-literal calls elsewhere in this class.
        RaisePropertyChanged(()=>SerialValidationRegex);
      }
    }

    /// <summary>
    /// Серия регулярного выражения для проверки
    /// </summary>
    public Regex SerialValidationRegexExpression {
      get {
        // The Regex is compiled at most once per pattern, case-insensitively. The pattern getter
        // turns null into empty, so this test amounts to an empty check. An invalid pattern makes
        // the Regex constructor throw ArgumentException; the field then stays null, so every later
        // read tries again and throws again.
        if (objSerialValidationRegexExpression == null && !string.IsNullOrEmpty(SerialValidationRegex))
          objSerialValidationRegexExpression = new Regex(SerialValidationRegex, RegexOptions.IgnoreCase);
        // Returns null when no pattern is set, which callers must treat as having no series check.
        return objSerialValidationRegexExpression;
      }
    }

    /// <summary>
    /// Регулярное выражение номера для проверки
    /// </summary>
    [RSavedProperty("t27numv", "p_sNUMV")]
    public string NumberValidationRegex {
      get {
        CheckLoad();
        if (sNumberValidationRegex == null) sNumberValidationRegex = string.Empty;
        return sNumberValidationRegex;
      }
      set {
        // The cached objNumberValidationRegexExpression is rebuilt when this value changes.
        sNumberValidationRegex = value;
        objNumberValidationRegexExpression = null;
        RaisePropertyChanged(() => NumberValidationRegex);
      }
    }

    /// <summary>
    /// Номер регулярного выражения для проверки
    /// </summary>
    public Regex NumberValidationRegexExpression {
      get {
        // The number pattern follows the same lazy, case-insensitive compile as the series pattern
        // and returns null when the pattern is empty.
        if (objNumberValidationRegexExpression == null && !string.IsNullOrEmpty(NumberValidationRegex))
          objNumberValidationRegexExpression = new Regex(NumberValidationRegex, RegexOptions.IgnoreCase);   
        return objNumberValidationRegexExpression;
      }
    }

    /// <summary>
    /// Флаги
    /// </summary>
    [RSavedProperty("t27dcpr", "p_nDCPR")]
    private decimal Flags {
      // Not read anywhere else in this class. The RSavedProperty attribute maps it to
      // t27dcpr/p_nDCPR, and the getter returns nFlags, which every flag setter here keeps
      // current.
      get {
        CheckLoad();
        return nFlags;
      }
      set {
        nFlags = value;
        // The explicit decimal-to-enum conversion drops any fractional part. It throws
        // OverflowException for a value outside the enum's underlying integer range.
        enumFlags = (RTypicalClientIdentDocumentFlags)nFlags;
        // Replacing the whole flag value changes the derived boolean properties at once, so
        // notifications are raised for them here.
        NotifyPropertyChanged("IsInternalServiceDocument");
        NotifyPropertyChanged("IsEditable");
        NotifyPropertyChanged("IsSlave");
        NotifyPropertyChanged("IsNoActual");
        NotifyPropertyChanged("IsForClientResident");
        NotifyPropertyChanged("IsForClientNonResident");
        NotifyPropertyChanged("IsForStateLessClient");
        NotifyPropertyChanged("IsSerialNotUsed");
        NotifyPropertyChanged("IsNumberNotUsed");
      }
    }

    /// <summary>
    /// Служебный документ для внутренних нужд банка
    /// </summary>
    public bool IsInternalServiceDocument {
      get {
        CheckLoad();
        // Reads enumFlags rather than nFlags. Both hold the same bits, because each setter updates
        // one from the other.
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.InternalServiceDocument);
      }
      set {
        // True sets the bit and false clears it; the other bits in enumFlags are left as they
        // were.
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.InternalServiceDocument);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.InternalServiceDocument);
        }
        // Writing the enum back into nFlags is what makes the change reach the saved Flags value.
        // The Flags setter is not used, so only this property's own notification is raised.
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsInternalServiceDocument");
      }
    }

    /// <summary>
    /// Возможность редактирования на форме клиента
    /// </summary>
    public bool IsEditable {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.Editable);
      }
      set {
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.Editable);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.Editable);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsEditable");
      }
    }

    /// <summary>
    /// Вспомогательный документ
    /// </summary>
    public bool IsSlave {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.SlaveType);
      }
      set {
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.SlaveType);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.SlaveType);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsSlave");
        // Dropping the cached base list makes BaseDocumentsForSlave query the links again, because
        // that getter only loads while IsSlave is true.
        baseDocumentsForSlave = null;
        NotifyPropertyChanged("RClientIdentDocTypeCollection"); // уведомляем список ведущих документов при условии если изменился этот флаг
        // SortOrder starts with "1" for slave types and "0" for others, so it changes with this
        // flag.
        NotifyPropertyChanged("SortOrder");
      }
    }

    /// <summary>
    /// Не действует
    /// </summary>
    public bool IsNoActual {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.NoActual);
      }
      set {
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.NoActual);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.NoActual);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsNoActual");
      }
    }

    /// <summary>
    /// Для резидентов
    /// </summary>
    public bool IsForClientResident {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.ForClientResident);
      }
      set {
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.ForClientResident);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.ForClientResident);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsForClientResident");
      }
    }

    /// <summary>
    /// Для не резидентов
    /// </summary>
    public bool IsForClientNonResident {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.ForClientNonResident);
      }
      set {
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.ForClientNonResident);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.ForClientNonResident);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsForClientNonResident");
      }
    }

    /// <summary>
    /// Для лиц без гражданства
    /// </summary>
    public bool IsForStateLessClient {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.ForStateLessClient);
      }
      set {
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.ForStateLessClient);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.ForStateLessClient);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsForStateLessClient");
      }
    }

    /// <summary>
    /// Серия не используется
    /// </summary>
    public bool IsSerialNotUsed {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.SerialNotUsed);
      }
      set {
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.SerialNotUsed);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.SerialNotUsed);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsSerialNotUsed");
      }
    }

    /// <summary>
    /// Номер не используется
    /// </summary>
    public bool IsNumberNotUsed {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.NumberNotUsed);
      }
      set {
        if (value != false) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.NumberNotUsed);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.NumberNotUsed);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("IsNumberNotUsed");
      }
    }

    /// <summary>
    /// Идентификация по данному документу
    /// </summary>
    public bool ForClientIdent {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags, RTypicalClientIdentDocumentFlags.ForClientIdent);
      }
      set {
        // Uses the same set-or-clear and write-back to nFlags as the flag properties above.
        if (value) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.ForClientIdent);
        }
        else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.ForClientIdent);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("ForClientIdent");
      }
    }

    /// <summary>
    /// Разрешить вводить неуникальную пару серия\номер
    /// </summary>
    public bool AllowNonUnique {
      get {
        CheckLoad();
        return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
          RTypicalClientIdentDocumentFlags.AllowNonUnique);
      }
      set {
        if (value) {
          enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.AllowNonUnique);
        } else {
          enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
            RTypicalClientIdentDocumentFlags.AllowNonUnique);
        }
        nFlags = (decimal)enumFlags;
        NotifyPropertyChanged("AllowNonUnique");
      }
    }

    /// <summary>
    /// Для согласований в соседних бранчах
    /// </summary>
    public bool ForMakeAgree {
        get {
            CheckLoad();
            return BitUtility.BitGet<RTypicalClientIdentDocumentFlags>(enumFlags,
              RTypicalClientIdentDocumentFlags.ForMakeAgree);
        }
        set {
            if (value) {
                enumFlags = BitUtility.BitSet<RTypicalClientIdentDocumentFlags>(enumFlags,
                    RTypicalClientIdentDocumentFlags.ForMakeAgree);
            } else {
                enumFlags = BitUtility.BitClear<RTypicalClientIdentDocumentFlags>(enumFlags,
                    RTypicalClientIdentDocumentFlags.ForMakeAgree);
            }
            nFlags = (decimal)enumFlags;
            NotifyPropertyChanged("ForMakeAgree");
        }
    }

    /// <summary>
    /// Дата начала действия
    /// </summary>
    [RSavedProperty("t27begd", "p_dtBEGD")]
    public DateTime? BeginDate {
      get {
        CheckLoad();
        return dBeginDate;
      }
      set {
        dBeginDate = value;
        NotifyPropertyChanged("BeginDate");
      }
    }

    /// <summary>
    /// Приоритет
    /// </summary>
    [RSavedProperty("t27prio", "p_nPRIO")]
    public Decimal? Priority {
      get {
        CheckLoad();
        return nPriority;
      }
      set {
        nPriority = value;
        NotifyPropertyChanged("Priority");
        // Priority forms the middle segment of SortOrder, so that property is notified too.
        NotifyPropertyChanged("SortOrder");
      }
    }

    /// <summary>
    /// Ведущие документы для подчиненного
    /// </summary>
    public RClientIdentDocTypeCollection BaseDocumentsForSlave {
      get {
        CheckLoad();
        // Loaded only while IsSlave is true, through the links in which this type's member role is
        // SlaveDocument. Otherwise the field is returned as it stands, which is null if no list
        // was ever loaded or the IsSlave setter cleared it.
        if (IsSlave && baseDocumentsForSlave == null)
          baseDocumentsForSlave = GetLinkTypeDocuments((long)RStandardTypicalLinkMemberRoles.SlaveDocument);
        return baseDocumentsForSlave;
      }
    }

    /// <summary>
    /// Подчиненные документы для ведущего
    /// </summary>
    public RClientIdentDocTypeCollection SlaveDocumentsForBase {
      get {
        CheckLoad();
        // Loaded only while IsSlave is false, through the links whose member role is BaseDocument.
        // Once loaded, nothing in this class clears the list.
        if (!IsSlave && slaveDocumentsForBase == null)
          slaveDocumentsForBase = GetLinkTypeDocuments((long)RStandardTypicalLinkMemberRoles.BaseDocument);
        return slaveDocumentsForBase;
      }
    }

    /// <summary>
    /// Порядок для сортировки в комбо
    /// </summary>
    public string SortOrder {
      get {
        // Example: a base type with Priority 3 and ID 42 gives "0_00003_00042", and a slave with
        // no priority and ID 7 gives "1_AAAAA_00007". Base types sort before slaves, and a missing
        // priority sorts after numeric ones, since digits come before letters. PadLeft never
        // truncates, so a priority longer than five characters keeps its full length and is
        // compared character by character.
        return (IsSlave ? "1" : "0") + "_" +
          (Priority == null ? "AAAAA" : Priority.ToString()).PadLeft(5, '0') +
          "_" + ID.ToString().PadLeft(5, '0');
      }
    }

    #region Операция Domino

    /// <summary>
    /// Получение документов по типу связи для документа
    /// </summary>
    /// <param name="roleID">роль типизированной связи документа в данной связи</param>
    /// <returns>коллекция документов домино</returns>
    private RClientIdentDocTypeCollection GetLinkTypeDocuments(decimal roleID) {
      // The result starts empty and is returned even when the standard link is missing, so callers
      // never get null from here.
      RClientIdentDocTypeCollection ret = new RClientIdentDocTypeCollection();
      // Both linked-document properties use this one standard link type and differ only in the
      // role ID they pass.
      ITypicalLink baseDocumentsTypicalLink =
        RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.BaseDocumentsForSlaveLinks);
      // если есть документы есть для которых нужно установить связь
      if (baseDocumentsTypicalLink != null) {
        // урезаем связи по типу, состоянию связи, роли
        IEnumerable<IObjectLink> query =
          from entry in ObjectLinkCollection
          where ((IBDObjectReference)(entry.TypicalLinkMember.TypicalLink)).ID == ((IBDObjectReference)baseDocumentsTypicalLink).ID
            && entry.ApplicationState == RTypicalLinkMemberState.Active
            && ((IBDObjectReference)entry.MemberTypicalRole).ID == roleID
          select entry;
        // формируем коллекцию домино документов
        IObjectLinkCollection linkCollection = new RObjectLinkCollection(query);
        // The query filters on the typical link's ID, not on reference identity, and keeps only
        // Active entries with the requested member role. The foreach casts each entry to
        // RObjectLink and throws InvalidCastException for any other link type.
        foreach (RObjectLink linkEntry in linkCollection) {
          RClientIdentDocType connectedDocument = linkEntry.Member as RClientIdentDocType;
          // Debug.Assert runs only in debug builds; in release builds a member that is not an
          // RClientIdentDocType is skipped silently by the check below.
          Debug.Assert(connectedDocument != null,
            "Connection is lost witht linked RClientIdentDocType. Id = " + linkEntry.MemberID);
          if (null != connectedDocument)
            ret.Add(connectedDocument);
        }
      }
      return ret;
    }

    #endregion

    /// <summary>
    /// Преобразует объект в строку
    /// </summary>
    /// <returns>Строка</returns>
    public override string ToString() {
      // Example: ID 5 gives "5 - " followed by the name.
      return string.Format("{0} - {1}", ID, Name);
    }

    #region Методы, унаследованные от ROverloadedOnServerObject

    /// <summary>
    /// Процедура получения значений в формате XML
    /// </summary>
    /// <returns>XML</returns> 
    protected override string GetXML() {
      // для загрузки переопределенныч свойств объекта из XML используем RClientIdentDocTypeXML
      RClientIdentDocTypeXML xmlEntry = new RClientIdentDocTypeXML(this);
      // Each call builds a new helper bound to this object, so no XML state is kept between calls.
      return xmlEntry.GetXMLClobContent();
    }

    /// <summary>
    /// Процедура сохранения переопределенных свойств объекта в формате XML через XMLDocument
    /// </summary>
    /// <param name="pConnection">IRConnection для подключения к БД</param> 
    /// <param name="loadedFromXMLDocument">XmlNode, сохраняемый элемент загруженного XML-документа</param> 
    /// <returns>Идентификатор сохраненной записи</returns>
    protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument) {
      // для сохранения переопределенныч свойств объекта из XML используем RClientIdentDocTypeXML
      RClientIdentDocTypeXML xmlEntry = new RClientIdentDocTypeXML(this);
      // The helper returns the identifier of the saved record, and this override passes it on
      // unchanged.
      return xmlEntry.SaveFromXML(loadedFromXMLDocument, pConnection);
    }

    #endregion
  } 
}
