/*
 * Represents one stop-list record that is loaded, saved and deleted through the stored procedures
 * named in the class attributes, together with its search masks, version history and
 * identity-document types. One stored integer, Flags, is spread into several typed views:
 * FlagsEnum, three error-level properties and three Booleans. The FlagsEnum and error-level
 * setters write their bits back into that integer, so the stored value and the views stay in step.
 * Version history lives inside an XML string column. It is deserialized on first access and
 * serialized back whenever NeedToSave is read. Saving and deleting pass on to the search masks and
 * raise add, modify or delete events for the stop-list type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Base;
using QUARATOR.Business.Core.Factory;
using QUARATOR.Business.Core.Resources;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.FinancialMonitoring.BusinessObjects;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.Security;
using QUARATOR.FinancialMonitoring.Services;
using QUARATOR.Unity.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Объект "Cтоп-лист".
    /// Процедура на удаление: TERROR_PCKG.H01_DELETE
    /// </summary>
    [RLoadProcedure("TERROR_PCKG.Stoplist_Get")]
    [RSavedProcedure("TERROR_PCKG.Stoplist_Save", AutoAddErrorParam = false)]
    [RSavedClassProperty("", "p_nNew", "New")]
    [RSavedClassProperty("p_nSLID", "p_nSLID", "ID", LoadOraType = DbParameterType.ORA_TYPE_NUMBER,
        LoadDirection = System.Data.ParameterDirection.Input,
        SavedOraType = DbParameterType.ORA_TYPE_NUMBER,
        SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("h01name", "p_sNAME", "Name")]
    [RDeleteProcedure("TERROR_PCKG.H01_DELETE", AutoAddErrorParam = false)]
    [RBusinessFactoryCacheable]
    public class RStoplist : RObject, IStoplist
    {
        private DateTime m_dtLastModificationDate;
        private string m_sStoplistType;
        private string m_sReportHeader;
        /// <summary>
        /// Same bits as m_nFlags, held as an enum. B0–B2 back m_FlagsEnum, B3–B4 and B5–B6 back the
        /// two operation-phase levels, and B7 backs the check-client level.
        /// </summary>
        private RStoplistServiceFlags m_ServiceFlagsEnum;
        /// <summary>
        /// ServiceFlagsEnum fills this from bits B0–B2. The FlagsEnum setter can store any value
        /// here, but writes back only those three bits.
        /// </summary>
        private RStoplistFlags m_FlagsEnum;
        /// <summary>
        /// Raw value of the h01flag column. FlagsEnum and the three error-level setters rewrite it
        /// from m_ServiceFlagsEnum.
        /// </summary>
        private Int32 m_nFlags;
        /// <summary>
        /// Raw XML of the H01XINF column. SerializeCustomlAttributes rebuilds it from
        /// VersionHistory.
        /// </summary>
        private string m_sXmlAttributesString;
        /// <summary>
        /// Parsed copy of m_sXmlAttributesString, built on first read of XmlAttributes.
        /// </summary>
        private XmlDocument m_XmlAttributes;
        private RStoplistVersionCollection m_VersionHistory;
        private IExternalClientIdentDocTypeCollection m_StoplistIdentDocTypes;
        private RStoplistOperPhaseRecipientFlags m_OperPhaseClientRecipientErrorLevel;
        private RStoplistOperPhaseRecipientFlags m_OperPhaseAgreeClientRecipientErrorLevel;
        private RStoplistCheckClientFlags m_CheckClientAfterChangedErrorLevel;
        private RStoplistMaskCollection m_StoplistSearchMasks;
        /// <summary>
        /// True until VersionHistory is first read. OnRefresh does not reset it, so the collection
        /// deserialized then is kept across refreshes.
        /// </summary>
        private Boolean m_bFirstVersionHistoryLoad = true;
        /// <summary>
        /// True until the identity-document types are first looked up. It stays false after a
        /// lookup that found nothing, so a null result is kept as well.
        /// </summary>
        private Boolean m_bIdentDocTypesFirstLaod = true;


        /// <summary>
        /// Создает экземпляр объекта "Стоп-лист" с ID = 0.
        /// </summary>
        public RStoplist()
        {
        }
        /// <summary>
        /// Создает экземпляр объекта "Стоп-лист" с указанным ID и Name.
        /// Загрузка данных не производится.
        /// </summary>
        /// <param name="nID">Идентификатор объекта</param>
        /// <param name="sName">Наименование объекта</param>
        public RStoplist(Decimal nID, String sName)
            : base(nID, sName)
        {
        }

        /// <summary>
        /// StoplistType value that marks the KFM stop-list. Both IsKfm and
        /// RStoplistCollection.KfmStoplist depend on it.
        /// </summary>
        public static string PERMANENT_KFM
        {
            get { return "PERMANENT_KFM"; }
        }

        private IExternalClientIdentDocTypesManager ExternalClientIdentDocTypesManager
        {
            get
            {
                // Resolved from the service locator on every access instead of being kept in a
                // field.
                return ServiceLocator.Instance.Resolve<IExternalClientIdentDocTypesManager>();
            }
        }

        /// <summary>
        /// "Дата последнего изменения"
        /// </summary>
        [RSavedProperty("h01ldat", "")]
        public DateTime LastModificationDate
        {
            get { CheckLoad(); return m_dtLastModificationDate; }
            set
            {
                m_dtLastModificationDate = value;
                NotifyPropertyChanged<DateTime>(() => LastModificationDate);
            }
        }

        /// <summary>
        /// "Тип стоп-листа"
        /// </summary>
        [RSavedProperty("h01type", "p_sTYPE")]
        public string StoplistType
        {
            // Never returns null. A null field becomes an empty string, which also keeps IsKfm
            // false for an unset type.
            get { CheckLoad(); if (m_sStoplistType == null) m_sStoplistType = String.Empty; return m_sStoplistType; }
            set { m_sStoplistType = value; RaisePropertyChanged<string>(() => StoplistType); }
        }

        /// <summary>
        /// "Заголовок отчета"
        /// </summary>
        [RSavedProperty("h01rpth", "p_sRPTH")]
        [Obsolete]
        public string ReportHeader
        {
            get { CheckLoad(); if (m_sReportHeader == null) m_sReportHeader = String.Empty; return m_sReportHeader; }
            set { m_sReportHeader = value; RaisePropertyChanged<string>(() => ReportHeader); }
        }

        /// <summary>
        /// "Набор целочисленных флагов стоп-листа"
        /// </summary>
        [RSavedProperty("h01flag", "p_nFLAG")]
        private Int32 Flags
        {
            // Returns the raw field, which FlagsEnum and the error-level setters keep equal to
            // m_ServiceFlagsEnum.
            get { CheckLoad(); return m_nFlags; }
            set
            {
                // The raw value is stored first because the ServiceFlagsEnum setter does not write
                // m_nFlags. That setter only spreads the bits out to the typed views.
                m_nFlags = value;
                ServiceFlagsEnum = (RStoplistServiceFlags) value;
            }
        }

        /// <summary>
        /// Строка с дополнительными атрибутами
        /// </summary>
        [RSavedProperty("H01XINF", "p_sXINF")]
        protected string XmlAttributesString
        {
            get
            {
                CheckLoad();
                // Null becomes empty, so this getter never returns null.
                if (String.IsNullOrEmpty(m_sXmlAttributesString)) m_sXmlAttributesString = String.Empty;
                return m_sXmlAttributesString;
            }
            set
            {
                m_sXmlAttributesString = value;
                // The change is announced under XmlAttributes rather than this property's own
                // name. The cached document in m_XmlAttributes is left as it is.
                RaisePropertyChanged<XmlDocument>(() => XmlAttributes);
            }
        }

        /// <summary>
        /// Дополнительные атрибуты
        /// </summary>
        protected XmlDocument XmlAttributes
        {
            get
            {
                if (m_XmlAttributes == null)
                {
                    m_XmlAttributes = new XmlDocument();
                    // A null resolver keeps LoadXml from fetching any external DTD or entity that
                    // the stored string refers to.
                    m_XmlAttributes.XmlResolver = null;
                    // An empty string leaves a document with no root, so XPath queries on it find
                    // nothing.
                    if (!String.IsNullOrEmpty(XmlAttributesString))
                    {
                        m_XmlAttributes.LoadXml(XmlAttributesString);
                    }
                }
                return m_XmlAttributes;
            }
            set
            {
                m_XmlAttributes = value;
                // Writing OuterXml back keeps the saved column in step with the document. An empty
                // document gives an empty string.
                XmlAttributesString = XmlAttributes.OuterXml;
            }
        }

        /// <summary>
        /// История изменений
        /// </summary>
        public RStoplistVersionCollection VersionHistory
        {
            get
            {
                if (m_bFirstVersionHistoryLoad)
                {
                    // XmlNodeList's indexer returns null when there is no VersionHistory element,
                    // so DeserializeFromElement can receive null, for example for a stop-list
                    // whose XML string is empty.
                    var xmlVersionElement = XmlAttributes.SelectNodes("/CustomAttributes/VersionHistory")[0] as XmlElement;
                    m_VersionHistory = RStoplistVersionCollection.DeserializeFromElement(xmlVersionElement);
                    m_bFirstVersionHistoryLoad = false;
                }
                return m_VersionHistory;
            }
            // Assigning here does not clear the first-load flag. If this runs before any read, the
            // first read replaces the assigned collection with the deserialized one.
            set { m_VersionHistory = value; }
        }

        /// <summary>
        /// Exposes the same lazily deserialized collection through the interface.
        /// </summary>
        IStoplistVersionCollection IStoplist.VersionHistory
        {
            get { return VersionHistory; }
        }

        public IExternalClientIdentDocTypeCollection StoplistIdentDocTypes
        {
            get
            {
                if (m_bIdentDocTypesFirstLaod)
                {
                    // Looks up this stop-list in the manager's reference list. When nothing
                    // matches, the property stays null.
                    var identDocReference = ExternalClientIdentDocTypesManager.ExternalIdentDocTypeReferenceList.Find(this);
                    if (identDocReference != null)
                    {
                        m_StoplistIdentDocTypes = identDocReference.ExternalClientIdentDocTypeCollection;
                    }
                    m_bIdentDocTypesFirstLaod = false;
                }
                return m_StoplistIdentDocTypes;
            }
        }

        /// <summary>
        /// Spreads the service bits into the typed views. B0–B2 go to m_FlagsEnum, B3–B4 and B5–B6
        /// go to the two operation-phase levels, and B7 goes to the check-client level.
        /// </summary>
        private RStoplistServiceFlags ServiceFlagsEnum
        {
            get { CheckLoad(); return m_ServiceFlagsEnum; }
            set
            {
                m_ServiceFlagsEnum = value;

                // B0–B2 map one to one onto the three named RStoplistFlags. Other bits of
                // m_FlagsEnum are left unchanged.
                if (BitUtility.BitGet(m_ServiceFlagsEnum, RStoplistServiceFlags.B0))
                {
                    m_FlagsEnum = BitUtility.BitSet(m_FlagsEnum, RStoplistFlags.CanUseDocumentSeriesAndNumberRange);
                }
                else
                {
                    m_FlagsEnum = BitUtility.BitClear(m_FlagsEnum, RStoplistFlags.CanUseDocumentSeriesAndNumberRange);
                }

                if (BitUtility.BitGet(m_ServiceFlagsEnum, RStoplistServiceFlags.B1))
                {
                    m_FlagsEnum = BitUtility.BitSet(m_FlagsEnum, RStoplistFlags.IsStoplistSubjectNameNonMandatory);
                }
                else
                {
                    m_FlagsEnum = BitUtility.BitClear(m_FlagsEnum, RStoplistFlags.IsStoplistSubjectNameNonMandatory);
                }

                if (BitUtility.BitGet(m_ServiceFlagsEnum, RStoplistServiceFlags.B2))
                {
                    m_FlagsEnum = BitUtility.BitSet(m_FlagsEnum, RStoplistFlags.SaveEntryHistory);
                }
                else
                {
                    m_FlagsEnum = BitUtility.BitClear(m_FlagsEnum, RStoplistFlags.SaveEntryHistory);
                }

                // These notices are raised together because the three Boolean properties are
                // computed from m_FlagsEnum.
                RaisePropertyChanged<RStoplistFlags>(() => FlagsEnum);
                RaisePropertyChanged<Boolean>(() => CanUseDocumentSeriesAndNumberRange);
                RaisePropertyChanged<Boolean>(() => IsStoplistSubjectNameNonMandatory);
                RaisePropertyChanged<Boolean>(() => IsSaveEntryHistory);

                #region установка флагов проверки физ.лиц при приеме операций

                // Each region starts from zero, so the target level is replaced outright rather
                // than merged. For example, B3 set and B4 clear gives a level with only bit B0,
                // and both clear gives zero.
                Int32 nFlags = 0;
                RStoplistServiceFlags CurrentFlags = (RStoplistServiceFlags)nFlags;

                if (BitUtility.BitGet(m_ServiceFlagsEnum, RStoplistServiceFlags.B3))
                {
                    CurrentFlags = BitUtility.BitSet(CurrentFlags, RStoplistServiceFlags.B0);
                }
                
                if (BitUtility.BitGet(m_ServiceFlagsEnum, RStoplistServiceFlags.B4))
                {
                    CurrentFlags = BitUtility.BitSet(CurrentFlags, RStoplistServiceFlags.B1);
                }

                nFlags = (Int32)CurrentFlags;
                // The built value is cast through Int32, so the level enum receives bits B0 and B1
                // of RStoplistServiceFlags by their numeric value.
                m_OperPhaseClientRecipientErrorLevel = (RStoplistOperPhaseRecipientFlags)nFlags;
                RaisePropertyChanged<RStoplistOperPhaseRecipientFlags>(() => OperPhaseClientRecipientErrorLevel);

                #endregion

                #region установка флагов проверки юр.лиц при приеме операций

                // Same scheme as above: B5 and B6 become bits B0 and B1 of the agree-phase level.
                nFlags = 0;
                CurrentFlags = (RStoplistServiceFlags)nFlags;

                if (BitUtility.BitGet(m_ServiceFlagsEnum, RStoplistServiceFlags.B5))
                {
                    CurrentFlags = BitUtility.BitSet(CurrentFlags, RStoplistServiceFlags.B0);
                }
                
                if (BitUtility.BitGet(m_ServiceFlagsEnum, RStoplistServiceFlags.B6))
                {
                    CurrentFlags = BitUtility.BitSet(CurrentFlags, RStoplistServiceFlags.B1);
                }

                nFlags = (Int32)CurrentFlags;
                m_OperPhaseAgreeClientRecipientErrorLevel = (RStoplistOperPhaseRecipientFlags)nFlags;
                RaisePropertyChanged<RStoplistOperPhaseRecipientFlags>(() => OperPhaseAgreeClientRecipientErrorLevel);

                #endregion

                #region установка флагов проверки уже ранее проверенных клиентов

                // Only B7 maps here, becoming bit B0 of the check-client level.
                nFlags = 0;
                CurrentFlags = (RStoplistServiceFlags)nFlags;

                if (BitUtility.BitGet(m_ServiceFlagsEnum, RStoplistServiceFlags.B7))
                {
                    CurrentFlags = BitUtility.BitSet(CurrentFlags, RStoplistServiceFlags.B0);
                }

                nFlags = (Int32)CurrentFlags;
                m_CheckClientAfterChangedErrorLevel = (RStoplistCheckClientFlags)nFlags;
                RaisePropertyChanged<RStoplistCheckClientFlags>(() => CheckClientAfterChangedErrorLevel);

                #endregion
            }
        }

        /// <summary>
        /// The FlagsEnum view of bits B0–B2. Its setter copies those three bits back into the
        /// service flags and the stored integer.
        /// </summary>
        public RStoplistFlags FlagsEnum
        {
            get { CheckLoad(); return m_FlagsEnum; }
            set
            {
                // The three Booleans read m_FlagsEnum directly, so their notices are correct as
                // soon as this field is set.
                m_FlagsEnum = value;
                RaisePropertyChanged<RStoplistFlags>(() => FlagsEnum);
                RaisePropertyChanged<Boolean>(() => CanUseDocumentSeriesAndNumberRange);
                RaisePropertyChanged<Boolean>(() => IsStoplistSubjectNameNonMandatory);
                RaisePropertyChanged<Boolean>(() => IsSaveEntryHistory);

                // Writes to the field rather than the ServiceFlagsEnum property, so the spreading
                // to the error levels does not run again and bits B3–B7 are kept.
                if (BitUtility.BitGet(m_FlagsEnum, RStoplistFlags.CanUseDocumentSeriesAndNumberRange))
                {
                    m_ServiceFlagsEnum = BitUtility.BitSet(m_ServiceFlagsEnum, RStoplistServiceFlags.B0);
                }
                else
                {
                    m_ServiceFlagsEnum = BitUtility.BitClear(m_ServiceFlagsEnum, RStoplistServiceFlags.B0);
                }

                if (BitUtility.BitGet(m_FlagsEnum, RStoplistFlags.IsStoplistSubjectNameNonMandatory))
                {
                    m_ServiceFlagsEnum = BitUtility.BitSet(m_ServiceFlagsEnum, RStoplistServiceFlags.B1);
                }
                else
                {
                    m_ServiceFlagsEnum = BitUtility.BitClear(m_ServiceFlagsEnum, RStoplistServiceFlags.B1);
                }

                if (BitUtility.BitGet(m_FlagsEnum, RStoplistFlags.SaveEntryHistory))
                {
                    m_ServiceFlagsEnum = BitUtility.BitSet(m_ServiceFlagsEnum, RStoplistServiceFlags.B2);
                }
                else
                {
                    m_ServiceFlagsEnum = BitUtility.BitClear(m_ServiceFlagsEnum, RStoplistServiceFlags.B2);
                }

                // Keeps the stored integer equal to the service flags, so the saved Flags property
                // returns the change.
                m_nFlags = (Int32)m_ServiceFlagsEnum;
            }
        }

        /// <summary>
        /// The level's bit B0 is stored in B3 and its bit B1 in B4. Any higher bits of the value
        /// stay in this field but are not carried into the stored flags.
        /// </summary>
        public RStoplistOperPhaseRecipientFlags OperPhaseClientRecipientErrorLevel
        {
            get { CheckLoad(); return m_OperPhaseClientRecipientErrorLevel; }
            set
            {
                m_OperPhaseClientRecipientErrorLevel = value;
                RaisePropertyChanged<RStoplistOperPhaseRecipientFlags>(() => OperPhaseClientRecipientErrorLevel);

                // Cast to the service-flags enum only so that bits B0 and B1 can be tested by
                // numeric value.
                RStoplistServiceFlags CurrentFlags = (RStoplistServiceFlags)m_OperPhaseClientRecipientErrorLevel;

                if (BitUtility.BitGet(CurrentFlags, RStoplistServiceFlags.B0))
                {
                    m_ServiceFlagsEnum = BitUtility.BitSet(m_ServiceFlagsEnum, RStoplistServiceFlags.B3);
                }
                else
                {
                    m_ServiceFlagsEnum = BitUtility.BitClear(m_ServiceFlagsEnum, RStoplistServiceFlags.B3);
                }
                
                if (BitUtility.BitGet(CurrentFlags, RStoplistServiceFlags.B1))
                {
                    m_ServiceFlagsEnum = BitUtility.BitSet(m_ServiceFlagsEnum, RStoplistServiceFlags.B4);
                }
                else
                {
                    m_ServiceFlagsEnum = BitUtility.BitClear(m_ServiceFlagsEnum, RStoplistServiceFlags.B4);
                }

                m_nFlags = (Int32)m_ServiceFlagsEnum;
            }
        }

        /// <summary>
        /// Works like OperPhaseClientRecipientErrorLevel, but its two bits are stored in B5 and B6.
        /// </summary>
        public RStoplistOperPhaseRecipientFlags OperPhaseAgreeClientRecipientErrorLevel
        {
            get { CheckLoad(); return m_OperPhaseAgreeClientRecipientErrorLevel; }
            set
            {
                m_OperPhaseAgreeClientRecipientErrorLevel = value;
                RaisePropertyChanged<RStoplistOperPhaseRecipientFlags>(() => OperPhaseAgreeClientRecipientErrorLevel);

                RStoplistServiceFlags CurrentFlags = (RStoplistServiceFlags)m_OperPhaseAgreeClientRecipientErrorLevel;

                if (BitUtility.BitGet(CurrentFlags, RStoplistServiceFlags.B0))
                {
                    m_ServiceFlagsEnum = BitUtility.BitSet(m_ServiceFlagsEnum, RStoplistServiceFlags.B5);
                }
                else
                {
                    m_ServiceFlagsEnum = BitUtility.BitClear(m_ServiceFlagsEnum, RStoplistServiceFlags.B5);
                }
                
                if (BitUtility.BitGet(CurrentFlags, RStoplistServiceFlags.B1))
                {
                    m_ServiceFlagsEnum = BitUtility.BitSet(m_ServiceFlagsEnum, RStoplistServiceFlags.B6);
                }
                else
                {
                    m_ServiceFlagsEnum = BitUtility.BitClear(m_ServiceFlagsEnum, RStoplistServiceFlags.B6);
                }

                m_nFlags = (Int32)m_ServiceFlagsEnum;
            }
        }

        /// <summary>
        /// Only bit B0 of the value is stored, in B7. Other bits are not saved.
        /// </summary>
        public RStoplistCheckClientFlags CheckClientAfterChangedErrorLevel
        {
            get { CheckLoad(); return m_CheckClientAfterChangedErrorLevel; }
            set
            {
                m_CheckClientAfterChangedErrorLevel = value;
                RaisePropertyChanged<RStoplistCheckClientFlags>(() => CheckClientAfterChangedErrorLevel);

                RStoplistServiceFlags CurrentFlags = (RStoplistServiceFlags)m_CheckClientAfterChangedErrorLevel;

                if (BitUtility.BitGet(CurrentFlags, RStoplistServiceFlags.B0))
                {
                    m_ServiceFlagsEnum = BitUtility.BitSet(m_ServiceFlagsEnum, RStoplistServiceFlags.B7);
                }
                else
                {
                    m_ServiceFlagsEnum = BitUtility.BitClear(m_ServiceFlagsEnum, RStoplistServiceFlags.B7);
                }

                m_nFlags = (Int32)m_ServiceFlagsEnum;
            }
        }

        /// <summary>
        /// Computed from m_FlagsEnum, which ServiceFlagsEnum fills from service bit B0.
        /// </summary>
        public Boolean CanUseDocumentSeriesAndNumberRange
        {
            get { return BitUtility.BitGet(m_FlagsEnum, RStoplistFlags.CanUseDocumentSeriesAndNumberRange); }
        }

        /// <summary>
        /// Computed from m_FlagsEnum, filled from service bit B1.
        /// </summary>
        public Boolean IsStoplistSubjectNameNonMandatory
        {
            get { return BitUtility.BitGet(m_FlagsEnum, RStoplistFlags.IsStoplistSubjectNameNonMandatory); }
        }

        /// <summary>
        /// Computed from m_FlagsEnum, filled from service bit B2.
        /// </summary>
        public Boolean IsSaveEntryHistory
        {
            get { return BitUtility.BitGet(m_FlagsEnum, RStoplistFlags.SaveEntryHistory); }
        }

        /// <summary>
        /// Коллекция масок поиска
        /// </summary>
        public RStoplistMaskCollection StoplistSearchMasks
        {
            get
            {
                // The collection is created and loaded on first access, and again after OnRefresh
                // clears the field.
                if (m_StoplistSearchMasks == null)
                {
                    var collection = new RStoplistMaskCollection(this);
                    collection.Load();
                    m_StoplistSearchMasks = collection;
                    // Subscribed after Load, so only later additions and replacements get their
                    // Stoplist set by masks_CollectionChanged.
                    collection.CollectionChanged += masks_CollectionChanged;
                }

                return m_StoplistSearchMasks;
            }
        }

        /// <summary>
        /// Маски поиска (физ. лица)
        /// </summary>
        public IList<IStoplistSearchMaskForRegisteredClient> StoplistSearchMasksForRegisteredClient
        {
            get
            {
                // Builds a new list on each call, so adding to it does not change
                // StoplistSearchMasks. A mask that implements both interfaces appears here and in
                // the legal-client list.
                return StoplistSearchMasks.Where(mask => mask is IStoplistSearchMaskForRegisteredClient).Select(mask => (IStoplistSearchMaskForRegisteredClient)mask).ToList();
            }
        }

        /// <summary>
        /// Маски поиска (юр. лица)
        /// </summary>
        public IList<IStoplistSearchMaskForLegalClient> StoplistSearchMasksForLegalClient
        {
            get
            {
                return StoplistSearchMasks.Where(mask => mask is IStoplistSearchMaskForLegalClient).Select(mask => (IStoplistSearchMaskForLegalClient)mask).ToList();
            }
        }


        /// <summary>
        /// Признак необходимости записать объект в БД
        /// </summary>
        public override Boolean NeedToSave
        {
            get
            {
                // Runs first, so XmlAttributesString is rebuilt from VersionHistory before the
                // base check. Reading this property therefore rewrites the XML fields every time.
                SerializeCustomlAttributes();
                if (base.NeedToSave)
                    return true;
                // Falls back to the masks' own change state, which loads the masks if they are not
                // loaded yet.
                return StoplistSearchMasks.Changed;
            }
        }

        /// <summary>
        /// Признак доступа к объекту пользователем
        /// </summary>
        public Boolean HasRight
        {
            get { return RightsHelper.HasRight(this); }
        }

        /// <summary>
        /// Является ли данный стоп-лист стоп-листом "КФМ"
        /// </summary>
        public Boolean IsKfm
        {
            // Exact, case-sensitive comparison with PERMANENT_KFM. RStoplistCollection.KfmStoplist
            // picks the first stop-list for which this is true.
            get { return StoplistType == PERMANENT_KFM; }
        }

        #region Overrides of RBaseObject

        /// <summary>
        /// Инициализировать новый экземпляр.
        /// </summary>
        /// <remarks>
        /// Этот метод вызывается конструктором объекта.
        /// После вызова конструктора объекта сразу вызывается метод Initialize,
        /// поэтому для переопределения логики проиницилизации объекта необходимо
        /// переопределить этот метод.
        /// </remarks>
        protected override void Initialize()
        {
            base.Initialize();
            // RStoplistCollection drops its cached list on events whose ObjectType is this same
            // standard type.
            SetTypeID(RObjectStandardTypes.Stoplist);
        }

        /// <summary>
        /// Очистить закэшированные данные.
        /// </summary>
        protected override void OnRefresh()
        {
            // Clears the lazily built data so the next read rebuilds it. The version-history and
            // identity-document flags are not reset.
            m_StoplistSearchMasks = null;
            m_sXmlAttributesString = null;
            m_XmlAttributes = null;
        }

        /// <summary>
        /// Сохранить объект
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The stop-list row is saved before its masks, and all of them use the same provider.
            base.VirtSave(pConnection);

            // A mask that matches both interfaces is saved once for each list it appears in.
            foreach (var stoplistSearchMaskForRegisteredClient in StoplistSearchMasksForRegisteredClient)
            {
                ((IBaseObject)stoplistSearchMaskForRegisteredClient).Save(pConnection);
            }

            foreach (var stoplistSearchMaskForRegisteredClient in StoplistSearchMasksForLegalClient)
            {
                ((IBaseObject)stoplistSearchMaskForRegisteredClient).Save(pConnection);
            }

            // Если объект ещё не попал в список для записи в историю, то добавляем его туда
            if (!pConnection.HistoryObjects.Contains(this))
                pConnection.HistoryObjects.Add(this);

            // Записываем уведомление об изменении, добавлении или удалении стоп-листа
            if (New)
            {
                // New decides between an add event and a modify event, both carrying this
                // stop-list's ID and type.
                SetEvent_AddObject(pConnection, ID, TypeID);
            }
            else
            {
                SetEvent_ModifyObject(pConnection, ID, TypeID);
            }
        }

        /// <summary>
        /// Удалить объект
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Masks are deleted before the stop-list, through the same provider. Each item is cast
            // to RStoplistSearchMask, so an item of any other type throws InvalidCastException.
            foreach (RStoplistSearchMask stoplistSearchMask in StoplistSearchMasks)
            {
                stoplistSearchMask.Delete(provider);
            }

            base.VirtDelete(provider);

            // The delete event is recorded only after the base deletion has run.
            SetEvent_DeleteObject(provider, ID, TypeID);
        }

        /// <summary>
        /// Collects reasons that block deletion as errors instead of throwing.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeDeleting(IRSaveProvider pConnection)
        {
            IErrorCollection result = base.VirtValidateBeforeDeleting(pConnection);

            var stoplistSearchResultsGetter = new StoplistSearchResultsGetter { StoplistID = ID, StoplistMatchState = StoplistMatchStatus.Approved };
            stoplistSearchResultsGetter.Execute();
            // Only a Result of exactly 1 adds the approved-matches error.
            if (stoplistSearchResultsGetter.Result == 1) result.Add(new RError("TEXT", "Cтоп-лист не может быть удален, т.к. имеются утвержденные совпадения клиентов банка с его записями"));

            // ExternalSystemSubscribeCollection comes from the base type, and any entry in it
            // blocks deletion.
            if (ExternalSystemSubscribeCollection.Any())
            {
                result.Add(new RError("TEXT", "Cтоп-лист не может быть удален, т.к. за ним зарегистрирован справочник типов удостоверений личности"));
            }

            return result;
        }

        #endregion

        #region Private methods

        private void masks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Remove and Reset are ignored. Added or replacing items are linked back to this
            // stop-list, and each one is cast to RStoplistSearchMask.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
                foreach (RStoplistSearchMask item in e.NewItems)
                    item.Stoplist = this;
        }

        /// <summary>
        /// Rebuilds the XML from scratch. With versions, the document holds a CustomAttributes root
        /// into which VersionHistory serializes itself. With none, the document is empty and
        /// XmlAttributesString becomes empty. VersionHistory is read first so that, on the first
        /// call, it deserializes from the current XmlAttributes before they are replaced.
        /// </summary>
        private void SerializeCustomlAttributes()
        {
            var xmlDataStorage = new XmlDocument();

            if (VersionHistory.Any())
            {
                var bodyNode = xmlDataStorage.CreateElement("CustomAttributes");

                xmlDataStorage.AppendChild(bodyNode);
                if (VersionHistory.Any())
                {
                    VersionHistory.SerializeToDocument(xmlDataStorage, bodyNode);
                }
            }

            // The XmlAttributes setter also writes the new OuterXml into XmlAttributesString.
            XmlAttributes = xmlDataStorage;
        }

        #endregion

        /// <summary>
        /// Every version needs a non-blank Version, a Date and a StartDate. Each missing value adds
        /// its own error, so one version can add up to three errors and an empty history adds none.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var errorCollection = base.VirtValidateBeforeSaving(provider);

            foreach (var stoplistVersion in VersionHistory)
            {
                if (String.IsNullOrWhiteSpace(stoplistVersion.Version))
                {
                    errorCollection.Add(new RError("TEXT", "Не задана версия стоп-листа"));                    
                }
                if (!stoplistVersion.Date.HasValue)
                {
                    errorCollection.Add(new RError("TEXT", "Не задана дата версии стоп-листа")); 
                }
                if (!stoplistVersion.StartDate.HasValue)
                {
                    errorCollection.Add(new RError("TEXT", "Не задана дата начала действия версии стоп-листа"));                    
                }
            }

            return errorCollection;
        }
    }
}
