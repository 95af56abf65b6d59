/*
 * Models a typical restriction record. VirtLoad copies one data record into private fields,
 * property getters call CheckLoad before returning those fields, and VirtSave writes them back
 * through an insert or update service chosen by New. Five boolean settings share one character
 * string, one position each, and several getters mask stored values by those flags, so what is
 * saved can differ from what was assigned. Members and the liberation restriction list are built
 * lazily on first read and then cached. CheckLiberationLinks compares that list with
 * ObjectLinkCollection, and both NeedToSave and SaveLiberationInLinks act on the result of that
 * comparison.
 */
namespace QUARATOR.Business.Core
{
    using System.ComponentModel;
    using System.Data;
    using QUARATOR.Business;
    using QUARATOR.Business.Core.Internal;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Unity.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.BusinessFactory;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Typical restrict entity.
    /// </summary>
    [RBusinessFactoryCacheable()]
    [RSavedClassProperty("C05NAME", "Name")]
    public class RTypicalRestrict : RObject, ITypicalRestriction
    {
        #region Приватные перменные
        /// <summary>
        /// Значение поля FLAG.
        /// </summary>
        private string m_sFlags;

        /// <summary>
        /// Тэг.
        /// </summary>
        private int m_nTag;

        /// <summary>
        /// Категория.
        /// </summary>
        private TypicalRestricitonCategory m_nLimitCategory;

        /// <summary>
        /// Где используется?
        /// </summary>
        private RRestrictUsedFor m_nUsedFor;

        /// <summary>
        /// Критерии использования.
        /// </summary>
        private string m_sUseCriteria;

        /// <summary>
        /// Условие действия.
        /// </summary>
        private string m_sValidCriteria;

        /// <summary>
        /// Скомпелированное выражение для подсчета.
        /// </summary>
        private string m_sExpression;

        /// <summary>
        /// Единица измерении периода оперирования.
        /// </summary>
        private RPeriodCode m_PeriodCode;

        /// <summary>
        /// Кол-во период оперирования.
        /// </summary>
        private int m_nPeriodCount;

        /// <summary>
        /// Состояние ограничения.
        /// </summary>
        private TypicalRestrictionState m_nState;

        /// <summary>
        /// Field for store value of the Members.
        /// </summary>
        private ObservableCollectionWithViewFactory<ITypicalRestrictMember> m_Members;

        /// <summary>
        /// Типовая ОД, для которой действует лимит.
        /// </summary>
        private ITypicalOperationDocument m_pTypicalOperationDocument;

        /// <summary>
        /// Out variable IDTP for getting typical operation document.
        /// </summary>
        private decimal m_nIDTP;

        /// <summary>
        /// Пометка, является ограничение типовым.
        /// </summary>
        private bool m_bIsStandard;

        /// <summary>
        /// Использование при загрузке.
        /// </summary>
        private RRestrictUsedFor? m_nUsedForOnLoad = null;

        /// <summary>
        /// Освободительные лимиты.
        /// </summary>
        private List<ITypicalRestriction> m_LiberationTypicalRestricts;
        #endregion
        
        #region Конструкторы
        /// <summary>
        /// Конструктор.
        /// </summary>
        public RTypicalRestrict()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RTypicalRestrict class.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="usingMode">Режим использования объекта.</param>
        internal RTypicalRestrict(long id, ObjectUsingMode usingMode)
            : base(id, usingMode)
        {
        }
        #endregion
        
        #region Нициализация
        /// <summary>
        /// Initializes a new instance of the RTypicalRestrict class.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            
            // TypicalRestriction (610) is the same type ID the link filters below match against for restrictions.
            this.SetTypeID(RObjectStandardTypes.TypicalRestriction);
            // One character per flag, read by index: 0 Periodical, 1 OperationCountersEnabled, 2
            // SummaCountersEnabled, 3 InitiatorEnabled, 4 WarningRaising. Starting from "00000"
            // turns them all off, which also makes Expression read empty and PeriodCode and
            // PeriodCount read None and 0.
            this.m_sFlags = "00000";
            this.m_nTag = 0;
            this.m_nLimitCategory = TypicalRestricitonCategory.None;
            this.m_nUsedFor = RRestrictUsedFor.None;
            this.m_sUseCriteria = string.Empty;
            this.m_sValidCriteria = string.Empty;
            this.m_sExpression = string.Empty;
            this.m_PeriodCode = RPeriodCode.None;
            this.m_nPeriodCount = 0;
            // New restrictions start Active. m_bIsStandard is not set here and keeps the default
            // false until VirtLoad derives it from the ID or the setter is used.
            this.m_nState = TypicalRestrictionState.Active;
            // Zero means no typical operation document, so the TypicalOperationDocument getter
            // returns the manager's Empty instead of looking one up.
            this.m_nIDTP = 0;
        }
        #endregion
        
        #region Свойства
        /// <summary>
        /// Gets or sets a value indicating whether IsStandard.
        /// </summary>
        [RSavedProperty("IsStandard")]
        public bool IsStandard
        {
            get
            {
                // Getters call CheckLoad before reading their field, while setters write the field
                // without it. VirtLoad replaces this value from the ID rather than from a column.
                this.CheckLoad();
                return this.m_bIsStandard;
            }

            set
            {
                this.m_bIsStandard = value;
                this.RaisePropertyChanged(() => this.IsStandard);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Periodical.
        /// </summary>
        public bool Periodical
        {
            get
            {
                this.CheckLoad();
                // "1 - 1" turns the one-based position 1 into index 0. ByteGet receives "0" as its
                // second argument, and only an exact "1" counts as true.
                return this.m_sFlags.ByteGet(1 - 1, "0") == "1";
            }

            set
            {
                // ByteSet returns the string that is stored back into m_sFlags. Only this position
                // is written; the other four keep their characters.
                this.m_sFlags = this.m_sFlags.ByteSet(1 - 1, value ? "1" : "0");

                this.RaisePropertyChanged(() => this.Periodical);
                // The PeriodCode and PeriodCount getters return None and 0 while Periodical is
                // false, so their visible values change with this flag and listeners are told as
                // well.
                this.RaisePropertyChanged(() => this.PeriodCode);
                this.RaisePropertyChanged(() => this.PeriodCount);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether OperationCountersEnabled.
        /// </summary>
        public bool OperationCountersEnabled
        {
            get
            {
                this.CheckLoad();
                return this.m_sFlags.ByteGet(2 - 1, "0") == "1";
            }

            set
            {
                this.m_sFlags = this.m_sFlags.ByteSet(2 - 1, value ? "1" : "0");
                this.RaisePropertyChanged(() => this.OperationCountersEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether SummaCountersEnabled.
        /// </summary>
        public bool SummaCountersEnabled
        {
            get
            {
                this.CheckLoad();
                return this.m_sFlags.ByteGet(3 - 1, "0") == "1";
            }

            set
            {
                this.m_sFlags = this.m_sFlags.ByteSet(3 - 1, value ? "1" : "0");

                this.RaisePropertyChanged(() => this.SummaCountersEnabled);
                // The Expression getter returns an empty string while this flag is off, so
                // toggling it changes Expression's visible value without touching m_sExpression.
                this.RaisePropertyChanged(() => this.Expression);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether InitiatorEnabled.
        /// </summary>
        public bool InitiatorEnabled
        {
            get
            {
                this.CheckLoad();
                // True only when UsedFor is FirstPart or SecondPart and index 3 holds "1". For
                // example, flags "00010" with UsedFor None read false, while the same flags with
                // FirstPart read true. The UsedFor setter raises a change for this property for
                // that reason.
                bool result = UsedFor == RRestrictUsedFor.FirstPart
                    || UsedFor == RRestrictUsedFor.SecondPart;

                if (result)
                {
                    result = this.m_sFlags.ByteGet(4 - 1, "0") == "1";
                }

                return result;
            }

            set
            {
                // The bit is stored even when UsedFor makes the getter ignore it, so it takes
                // effect again once UsedFor becomes FirstPart or SecondPart.
                this.m_sFlags = this.m_sFlags.ByteSet(4 - 1, value ? "1" : "0");
                this.RaisePropertyChanged(() => this.InitiatorEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether WarningRaising.
        /// </summary>
        public bool WarningRaising
        {
            get
            {
                this.CheckLoad();
                return this.m_sFlags.ByteGet(5 - 1, "0") == "1" ? true : false;
            }

            set
            {
                this.m_sFlags = this.m_sFlags.ByteSet(5 - 1, value ? "1" : "0");
                this.RaisePropertyChanged(() => this.WarningRaising);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating LimitCategory.
        /// </summary>
        [RSavedProperty("C05LCAT")]
        public TypicalRestricitonCategory LimitCategory
        {
            get
            {
                this.CheckLoad();
                return this.m_nLimitCategory;
            }

            set
            {
                this.m_nLimitCategory = value;
                this.RaisePropertyChanged(() => this.LimitCategory);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating TypicalOperationDocument.
        /// </summary>
        public ITypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                // Double-checked locking on SyncObject. The unlocked test skips the lock once a
                // document is cached, and the second test inside the lock keeps two threads from
                // both resolving it.
                if (this.m_pTypicalOperationDocument == null)
                {
                    lock (this.SyncObject)
                    {
                        if (this.m_pTypicalOperationDocument == null)
                        {
                            var m = ServiceLocator.Instance.Resolve<ITypicalOperationDocumentManager>();
                            // With the cache still null, IDTP returns m_nIDTP, which VirtLoad
                            // fills from C05IDTP or the IDTP setter assigns. A nonzero value is
                            // looked up through the manager; zero yields the manager's Empty.
                            if (this.IDTP != 0)
                            {
                                this.m_pTypicalOperationDocument = m.GetTypicalOperationDocument(this.IDTP);
                            }
                            else
                            {
                                this.m_pTypicalOperationDocument = m.Empty;
                            }
                        }
                    }
                }

                return this.m_pTypicalOperationDocument;
            }

            set
            {
                // Assigning null makes the next read resolve the document again from m_nIDTP.
                this.m_pTypicalOperationDocument = value;
                this.RaisePropertyChanged(() => this.TypicalOperationDocument);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating UsedFor.
        /// </summary>
        [RSavedProperty("C05_USE")]
        public RRestrictUsedFor UsedFor
        {
            get
            {
                this.CheckLoad();
                return this.m_nUsedFor;
            }

            set
            {
                this.m_nUsedFor = value;
                this.RaisePropertyChanged(() => this.UsedFor);
                this.RaisePropertyChanged(() => this.InitiatorEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating IDTP.
        /// </summary>
        [RSavedProperty("C05IDTP")]
        internal decimal IDTP
        {
            get
            {
                this.CheckLoad();
                // A cached document takes precedence over m_nIDTP. If m_nIDTP is 5 but a document
                // with ID 7 was assigned, IDTP returns 7, and VirtSave writes 7. Any assigned
                // document must implement IBDObjectReference, or this cast throws
                // InvalidCastException.
                if (this.m_pTypicalOperationDocument != null)
                {
                    return ((IBDObjectReference)this.m_pTypicalOperationDocument).ID;
                }

                return this.m_nIDTP;
            }

            set
            {
                // Clearing the cache makes the TypicalOperationDocument getter resolve the new ID
                // on its next read. No change event is raised here.
                this.m_nIDTP = value;
                this.m_pTypicalOperationDocument = null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating State.
        /// </summary>
        [RSavedProperty("C05SCDE")]
        public TypicalRestrictionState State
        {
            get
            {
                this.CheckLoad();
                return this.m_nState;
            }

            set
            {
                this.m_nState = value;
                this.RaisePropertyChanged(() => this.State);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating UseCriteria.
        /// </summary>
        [RSavedProperty("C05CRIT")]
        public string UseCriteria
        {
            get
            {
                this.CheckLoad();
                return this.m_sUseCriteria;
            }

            set
            {
                this.m_sUseCriteria = value;
                this.RaisePropertyChanged(() => this.UseCriteria);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating ValidCriteria.
        /// </summary>
        [RSavedProperty("C05VALD")]
        public string ValidCriteria
        {
            get
            {
                this.CheckLoad();
                return this.m_sValidCriteria;
            }

            set
            {
                this.m_sValidCriteria = value;
                this.RaisePropertyChanged(() => this.ValidCriteria);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating Expression.
        /// </summary>
        [RSavedProperty("C05EXPR")]
        public string Expression
        {
            get
            {
                this.CheckLoad();
                var result = string.Empty;
                // Stored text is hidden while SummaCountersEnabled is false. Because VirtSave
                // writes this.Expression, an expression set with the flag off is saved as an empty
                // string, although m_sExpression still holds it in memory.
                if (this.SummaCountersEnabled)
                {
                    result = this.m_sExpression;
                }

                return result;
            }

            set
            {
                this.m_sExpression = value;
                this.RaisePropertyChanged(() => this.Expression);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating PeriodCode.
        /// </summary>
        [RSavedProperty("C05DUTM")]
        public RPeriodCode PeriodCode
        {
            get
            {
                this.CheckLoad();
                // Like Expression, the stored value is masked. With Periodical false, VirtSave
                // writes RPeriodCode.None through Number2Symbol, whatever code was assigned.
                if (this.Periodical == false)
                {
                    return RPeriodCode.None;
                }

                return this.m_PeriodCode;
            }

            set
            {
                this.m_PeriodCode = value;
                this.RaisePropertyChanged(() => this.PeriodCode);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating PeriodCount.
        /// </summary>
        [RSavedProperty("C05NUTM")]
        public int PeriodCount
        {
            get
            {
                this.CheckLoad();
                // Returns 0 when Periodical is off. For example, a stored count of 3 is saved as 0
                // until Periodical is set again.
                if (this.Periodical == false)
                {
                    return 0;
                }

                return this.m_nPeriodCount;
            }

            set
            {
                this.m_nPeriodCount = value;
                this.RaisePropertyChanged(() => this.PeriodCount);
            }
        }  
     
        /// <summary>
        /// Возможный минимальный приоритет.
        /// </summary>
        public int MinPriority
        {
            get
            {
                int result = 0;
                // Each category maps to the bottom of a priority band. Stop and StopAndHold share
                // 40, and any category not listed, such as None, falls back to 0 like Mustnot. The
                // LimitCategory getter performs the CheckLoad.
                switch (this.LimitCategory)
                {
                    case TypicalRestricitonCategory.Mustnot:
                        result = 0;
                        break;
                    case TypicalRestricitonCategory.Locked:
                        result = 10;
                        break;
                    case TypicalRestricitonCategory.Monitoring:
                        result = 20;
                        break;
                    case TypicalRestricitonCategory.Warning:
                        result = 30;
                        break;
                    case TypicalRestricitonCategory.Stop:
                    case TypicalRestricitonCategory.StopAndHold:
                        result = 40;
                        break;
                    case TypicalRestricitonCategory.StopAndSign:
                        result = 50;
                        break;
                    case TypicalRestricitonCategory.SpecialApproval:
                        result = 100;
                        break;
                }

                return result;
            }
        }
        
        /// <summary>
        /// Возможный максимальный приоритет.
        /// </summary>
        public int MaxPriority
        {
            get
            {
                int result = 0;
                // Every band is ten wide, from MinPriority to MinPriority plus 9. Warning gives 30
                // to 39, SpecialApproval gives 100 to 109, and an unlisted category gives 0 to 9.
                result = this.MinPriority + 9;
                return result;
            }
        }
        #endregion
       
        #region Методы

        /// <summary>
        /// Создает член типового ограничения из XML.
        /// </summary>
        /// <param name="node">Узел XML-файла, описывающий данные члена типового ограничения.</param>
        /// <returns>Соответствующий объект члена типового ограничения.</returns>
        private ITypicalRestrictMember CreateRTypicalRestrictMemberFromXml(XmlNode node)
        {
            // The XML node is not read; every call returns a fresh member owned by this
            // restriction in the current edit mode. Nothing in this class calls the method
            // directly. Its name appears as a string in the LoadedCollection attribute on Members,
            // so renaming it means changing that string too.
            return new RTypicalRestrictMember(this, this.IsEditMode);
        }

        #endregion

        #region Члены
        /// <summary>
        /// Gets a value indicating Members.
        /// </summary>
        [LoadedCollection(ItemType = typeof(RTypicalRestrictMember), ItemConstructorMetodName = "CreateRTypicalRestrictMemberFromXml")]
        public IList<ITypicalRestrictMember> Members
        {
            get
            {
                // CheckLoad runs before LoadMembers. After the first call the same collection
                // instance is returned every time, so changes made to it are what VirtSave later
                // deletes or saves.
                this.CheckLoad();
                this.LoadMembers();
                return this.m_Members;
            }
        }
        #endregion

        #region Тэг
        /// <summary>
        /// Gets or sets a value indicating Tag.
        /// </summary>
        [RSavedProperty("C05TAGO")]
        public int Tag
        {
            get
            {
                this.CheckLoad();
                return this.m_nTag;
            }

            set
            {
                this.m_nTag = value;
                this.RaisePropertyChanged(() => this.Tag);
            }
        }
        #endregion

        #region Флаги
        /// <summary>
        /// Gets or sets a value indicating Flag.
        /// </summary>
        [RSavedProperty("C05FLAG")]
        public string Flag
        {
            get
            {
                // Raw access without CheckLoad or change events. Assigning a new string here
                // changes all five flag properties at once without notifying for any of them, and
                // VirtSave persists this string as it stands.
                return this.m_sFlags;
            }

            set
            {
                this.m_sFlags = value;
            }
        }
        #endregion
        
        #region Удаление/Сохранение
        /// <summary>
        /// Удаляет объект.
        /// </summary>
        /// <param name="provider">Провайдер сохранения.</param>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The row is deleted by ID through the delete service before the delete event is
            // recorded and the base class finishes. All three steps use the same provider.
            var deleteService = new RTypicalRestrictDeleteService();
            deleteService.TypicalRestrictID = this.ID;
            deleteService.Execute(provider);
            this.SetEvent_DeleteObject(provider);
            base.VirtDelete(provider);
        }

        /// <summary>
        /// Сохраняет объект.
        /// </summary>
        /// <param name="provider">Провайдер сохранения.</param>
        protected override void VirtSave(IRSaveProvider provider)
        {
            // The update service is held in a variable of the insert service type, so
            // RTypicalRestrictUpdateService must derive from RTypicalRestrictInsertService and
            // take the same properties.
            RTypicalRestrictInsertService insertUpdateService = null;
            if (this.New)
            {
                insertUpdateService = new RTypicalRestrictInsertService();
            }
            else
            {
                insertUpdateService = new RTypicalRestrictUpdateService();
            }

            insertUpdateService.TypicalRestrictID = this.ID;
            // Convert.ToInt16 turns true into 1 and false into 0.
            insertUpdateService.IsStandard = System.Convert.ToInt16(this.IsStandard);
            insertUpdateService.Flags = this.Flag;
            insertUpdateService.State = (int)this.State;
            insertUpdateService.Name = this.Name;
            // These getters apply their masks, so Expression, PeriodCode and PeriodCount are
            // written as currently read, not as last assigned. IDTP prefers the cached document's
            // ID over m_nIDTP.
            insertUpdateService.Expression = this.Expression;
            insertUpdateService.UseCriteria = this.UseCriteria;
            insertUpdateService.UsedFor = (int)this.UsedFor;
            insertUpdateService.ValidCriteria = this.ValidCriteria;
            insertUpdateService.TypicalOperationDocumentID = this.IDTP;
            insertUpdateService.PeriodCode = this.PeriodCode.Number2Symbol();
            insertUpdateService.PeriodCount = this.PeriodCount;
            insertUpdateService.Tag = this.Tag;
            insertUpdateService.Category = (int)this.LimitCategory;

            // For a new object, the identifier produced by the insert is read back from the
            // service and applied with SetID before members and links are handled.
            insertUpdateService.Execute(provider);
            if (this.New)
            {
                this.SetID(insertUpdateService.TypicalRestrictID);
            }

            // An existing object records a modify event only when NeedToSave holds. That property
            // also reports pending liberation link changes.
            if (this.New)
            {
                this.SetEvent_AddObject(provider);
            }
            else if (this.NeedToSave)
            {
                this.SetEvent_ModifyObject(provider);
            }

            // Members are processed only if they were loaded through Members; otherwise m_Members
            // is null and no member row is touched. Deleted members are handled in a first pass
            // and the rest are saved in a second, so all deletions reach the provider before any
            // save.
            if (this.m_Members != null)
            {
                foreach (RTypicalRestrictMember restrictMember in this.m_Members)
                {
                    if (restrictMember.Deleted)
                    {
                        restrictMember.Delete(provider);
                    }
                }

                foreach (RTypicalRestrictMember restrictMember in this.m_Members)
                {
                    if (restrictMember.Deleted == false)
                    {
                        restrictMember.Save(provider);
                    }
                }
            }

            // Runs after the restriction row and its members are written and before base.VirtSave.
            this.SaveLiberationInLinks(provider);

            base.VirtSave(provider);
        }
        #endregion
        
        /// <summary>
        /// Gets a value indicating whether NeedToSave.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool result = false;

                // The liberation check runs first, and || skips base.NeedToSave whenever it
                // reports pending link changes. Evaluating it can build
                // LiberationTypicalRestricts, which triggers CheckLoad.
                result = this.LiberationLinksNeedToSave() || base.NeedToSave;

                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsObjectNeedToSave.
        /// </summary>
        [XmlIgnore]
        public override bool IsObjectNeedToSave
        {
            get
            {
                // Falls back to members only when the base reports nothing and members have been
                // loaded. The loop stops at the first member that needs a save.
                var result = base.IsObjectNeedToSave;
                if (result == false && this.m_Members != null)
                {
                    foreach (RTypicalRestrictMember member in this.m_Members)
                    {
                        result = member.IsObjectNeedToSave;
                        if (result)
                        {
                            break;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Загружает объект.
        /// </summary>
        /// <param name="provider">Провайдер сохранения.</param>
        protected override void VirtLoad(IRSaveProvider provider)
        {
            // The using block disposes the reader. Only the first row is read, and an empty result
            // throws RTypicalRestrictNotFoundException carrying the ID.
            var service = new RLoadTypicalRestrictionService(this.ID);
            using (IDataReader reader = service.GetDataReader(provider))
            {
                if (reader.Read())
                {
                    this.Load(reader);
                }
                else
                {
                    throw new RTypicalRestrictNotFoundException((long)this.ID);
                }
            }
        }

        /// <summary>
        /// Загружает члены типового ограничения.
        /// </summary>
        private void LoadMembers()
        {
            // Double-checked locking on SyncObject, as for TypicalOperationDocument. The
            // collection is filled in a local and assigned to m_Members only at the end, so other
            // threads never see a partial list. If the query throws, m_Members stays null and the
            // next read tries again. A new object gets an empty collection without any query.
            if (this.m_Members == null)
            {
                lock (this.SyncObject)
                {
                    if (this.m_Members == null)
                    {
                        var members = new ObservableCollectionWithViewFactory<ITypicalRestrictMember>();
                        if (!this.New)
                        {
                            // Uses its own pooled provider, disposed here, independent of any
                            // provider passed to VirtLoad or VirtSave.
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                var service = new RLoadTypicalRestrictionMembersService(this.ID);
                                using (IDataReader reader = service.GetDataReader(provider))
                                {
                                    while (reader.Read())
                                    {
                                        // Each row becomes a member owned by this restriction in
                                        // the current edit mode, the same construction
                                        // CreateRTypicalRestrictMemberFromXml uses.
                                        var member = new RTypicalRestrictMember(this, this.IsEditMode);
                                        member.Load(reader);
                                        members.Add(member);
                                    }
                                }
                            }
                        }

                        this.m_Members = members;
                    }
                }
            }
        }

        /// <summary>
        /// Загружает объект.
        /// </summary>
        /// <param name="reader">IDataRecord.</param>
        protected override void VirtLoad(IDataRecord reader)
        {
            // The ID comes from C05LTYP, and IsStandard is derived from it further down.
            var typeId = System.Convert.ToInt64(reader["C05LTYP"]);
            this.SetID(typeId);

            // Columns wrapped in nvl may be null in the record. Columns such as C05LCAT, C05NUTM,
            // C05SCDE and C05_USE are converted directly, and Convert.ToInt32 throws on a DBNull
            // there.
            this.m_nTag = System.Convert.ToInt32(reader["C05TAGO"].nvl(typeof(int)));
            this.Name = System.Convert.ToString(reader["C05NAME"]);
            this.m_nLimitCategory = (TypicalRestricitonCategory)System.Convert.ToInt32(reader["C05LCAT"]);
            this.m_sUseCriteria = System.Convert.ToString(reader["C05CRIT"].nvl(typeof(string)));
            this.m_sValidCriteria = System.Convert.ToString(reader["C05VALD"].nvl(typeof(string)));

            // The column holds a period symbol, which Symbol2Number turns into RPeriodCode.
            // VirtSave applies Number2Symbol for the reverse.
            this.m_PeriodCode = System.Convert.ToString(reader["C05DUTM"].nvl(typeof(string))).Symbol2Number();
            this.m_nPeriodCount = System.Convert.ToInt32(reader["C05NUTM"]);

            // The flag string is stored as read, with no length check. The flag getters read
            // single positions of it through ByteGet.
            this.m_sFlags = System.Convert.ToString(reader["C05FLAG"]);
            this.m_nState = (TypicalRestrictionState)System.Convert.ToInt32(reader["C05SCDE"]);
            this.m_nUsedFor = (RRestrictUsedFor)System.Convert.ToInt32(reader["C05_USE"]);
            this.m_sExpression = System.Convert.ToString(reader["C05EXPR"].nvl(typeof(string)));
            this.m_nIDTP = System.Convert.ToDecimal(reader["C05IDTP"].nvl(typeof(decimal)));

            // Standard status is not read from a column: IDs below 10000 count as standard, so ID
            // 512 gives true and ID 10000 gives false. Setting it through the setter also raises a
            // change event for IsStandard.
            this.IsStandard = typeId < 10000 ? true : false;

            // In edit mode, SetDinProp is called only after every field above is filled, so it
            // receives the loaded values.
            if (this.IsEditMode)
            {
                this.SavedPropColl.SetDinProp(this);
            }

            // Snapshot of the usage at load time. CheckLiberationLinks compares it with the
            // current UsedFor to detect a change away from Liberation. An object that was never
            // loaded keeps null here, so that case never applies to it.
            this.m_nUsedForOnLoad = (RRestrictUsedFor)System.Convert.ToInt32(reader["C05_USE"]);
        }
        
        #region LiberationTypicalRestricts

        /// <summary>
        /// Built once on first read and cached. If UsedFor is not Liberation at that moment, the
        /// list stays empty even if UsedFor changes later. The list itself is returned, so changes
        /// callers make to it are what CheckLiberationLinks compares against the links.
        /// </summary>
        public List<ITypicalRestriction> LiberationTypicalRestricts
        {
            get
            {
                CheckLoad();
                if (this.m_LiberationTypicalRestricts == null)
                {
                    this.m_LiberationTypicalRestricts = new List<ITypicalRestriction>();

                    if (this.UsedFor == RRestrictUsedFor.Liberation)
                    {
                        var pLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.TypicalLink_RestrictionForOperations2);

                        if (pLink != null)
                        {
                            // Only active links of the liberation link type in which one side is
                            // of type 610 in role 339 contribute entries.
                            foreach (RObjectLink objectLink in this.ObjectLinkCollection.Where(entry =>
                                (entry.TypicalLinkMember.TypicalLink.ID == pLink.ID)
                                && ((entry.Member.TypeID == 610) && (entry.MemberTypicalRole.ID == 339)
                                || (entry.Owner.TypeID == 610) && (entry.OwnerTypicalRole.ID == 339))
                                && ((IStateableObject<RTypicalLinkMemberState>)entry).ApplicationState == RTypicalLinkMemberState.Active))
                            {
                                // The restriction ID is taken from the side opposite the one with
                                // role 339. For a link whose Member has role 339 and whose Owner
                                // has ID 10500, ID 10500 is looked up in AllTypicalRestrictions;
                                // IDs with no match are skipped.
                                decimal postingTypicalOberationId = 0;
                                if (objectLink.MemberTypicalRole.ID == 339)
                                {
                                    postingTypicalOberationId = objectLink.Owner.ID;
                                }
                                else if (objectLink.OwnerTypicalRole.ID == 339)
                                {
                                    postingTypicalOberationId = objectLink.Member.ID;
                                }

                                ITypicalRestriction pRestrict = RTypicalRestrictCollection.AllTypicalRestrictions.Where(o => o.ID == postingTypicalOberationId).FirstOrDefault();
                                if (pRestrict != null)
                                {
                                    this.m_LiberationTypicalRestricts.Add(pRestrict as RTypicalRestrict);
                                }
                            }
                        }
                    }
                }

                return this.m_LiberationTypicalRestricts;
            }
        }

        /// <summary>
        /// Linear search of LiberationTypicalRestricts by ID, returning null when absent.
        /// CheckLiberationLinks reads that null as the link no longer being wanted.
        /// </summary>
        private ITypicalRestriction FindInLiberation(decimal typicalRistrictID)
        {
            ITypicalRestriction pRistrict = null;
            foreach(ITypicalRestriction pRistrictForSearch in this.LiberationTypicalRestricts)
            {
                if(pRistrictForSearch.ID == typicalRistrictID)
                {
                    pRistrict = pRistrictForSearch;
                    break;
                }
            }
            return pRistrict;
        }

        /// <summary>
        /// Returns the first link of the given type whose type-610 side in role 338 carries tr's
        /// ID. Links are not filtered by state or Deleted, so a link already marked deleted is
        /// found and can be restored.
        /// </summary>
        private RObjectLink FindLiberationInLinks(ITypicalRestriction tr, ITypicalLink liberationTypicalLink)
        {
            RObjectLink result = null;
            foreach (RObjectLink objectLink in this.ObjectLinkCollection.Where(ei =>
                                ei.TypicalLinkMember.TypicalLink.ID == liberationTypicalLink.ID
                                && (ei.Member.TypeID == 610 && ei.MemberTypicalRole.ID == 338 && ei.Member.ID == tr.ID
                                    || ei.Owner.TypeID == 610 && ei.OwnerTypicalRole.ID == 338 && ei.Owner.ID == tr.ID)))
            {
                result = objectLink;
                break;
            }
            return result;
        }

        /// <summary>
        /// Проверяет изменения освободительных ограничений
        /// </summary>
        /// <returns>true - требуется сохранение</returns>
        private bool CheckLiberationLinks(
            ITypicalLink liberationTypicalLink,
            out List<RObjectLink> deletedLinks,
            out List<ITypicalRestriction> addedTypicalRestrictions, 
            out List<RObjectLink> undeletedLinks)
        {
            // The three out lists are always created, so callers get empty lists rather than null
            // when the link type is missing or nothing changed. The result is true only for
            // changes that must reach storage: removing an already persisted link or linking a
            // restriction that has no link yet. Restoring a deleted link does not set it.
            var result = false;
            deletedLinks = new List<RObjectLink>();
            addedTypicalRestrictions = new List<ITypicalRestriction>();
            undeletedLinks = new List<RObjectLink>();

            if (liberationTypicalLink != null)  // TypicalLink_RestrictionForOperations2 == 216
            {
                // The scan runs when the restriction is used for Liberation now, or was at load
                // and no longer is. Together the two alternatives amount to either UsedFor or
                // m_nUsedForOnLoad being Liberation.
                if (this.UsedFor == RRestrictUsedFor.Liberation
                    || (this.m_nUsedForOnLoad == RRestrictUsedFor.Liberation
                        && this.UsedFor != RRestrictUsedFor.Liberation))
                {
                    foreach (RObjectLink objectLink in this.ObjectLinkCollection.Where(entry =>
                                entry.TypicalLinkMember.TypicalLink.ID == liberationTypicalLink.ID
                                && ((entry.Member.TypeID == 610 && entry.MemberTypicalRole.ID == 339)
                                || (entry.Owner.TypeID == 610 && entry.OwnerTypicalRole.ID == 339)))) // 610 - restrict, 339 - operation (participator type)
                    {
                        // Same opposite-side rule as in LiberationTypicalRestricts, but inactive
                        // links are scanned here too. Link state matters only in the deletion
                        // condition below.
                        decimal postingTypicalOberationId = 0;
                        if (objectLink.MemberTypicalRole.ID == 339)
                        {
                            postingTypicalOberationId = objectLink.Owner.ID;
                        }
                        else if (objectLink.OwnerTypicalRole.ID == 339)
                        {
                            postingTypicalOberationId = objectLink.Member.ID;
                        }

                        // A link is scheduled for deletion when it is active and its restriction is
                        // no longer in LiberationTypicalRestricts, or when the usage changed from
                        // Liberation to something else. In the second case, every matching link is removed.
                        if ((this.FindInLiberation(postingTypicalOberationId) == null
                                && ((IStateableObject<RTypicalLinkMemberState>)objectLink).ApplicationState == RTypicalLinkMemberState.Active)
                            || (this.m_nUsedForOnLoad == RRestrictUsedFor.Liberation
                                && this.UsedFor != RRestrictUsedFor.Liberation))
                        {
                            deletedLinks.Add(objectLink);
                            // A link that was never saved is still scheduled for deletion, but by
                            // itself it does not make a save necessary.
                            if (!objectLink.New)
                                result = true;
                        }
                    }
                }

                // Additions happen only while the usage is Liberation. Each wanted restriction
                // with no link is returned for creation, and one whose link is marked deleted is
                // returned for restoring.
                if (this.UsedFor == RRestrictUsedFor.Liberation)
                {
                    foreach (ITypicalRestriction tr in this.LiberationTypicalRestricts)
                    {
                        RObjectLink objectLink = this.FindLiberationInLinks(tr, liberationTypicalLink);
                        if (objectLink == null)
                        {
                            addedTypicalRestrictions.Add(tr);
                            result = true;
                        }
                        else if (objectLink.Deleted)
                        {
                            undeletedLinks.Add(objectLink);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only the boolean is used; CheckLiberationLinks replaces the three lists created below,
        /// and they are then discarded.
        /// </summary>
        private bool LiberationLinksNeedToSave()
        {
            // The link type is looked up the same way as in SaveLiberationInLinks, so NeedToSave
            // and VirtSave judge the same comparison.
            var pLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.TypicalLink_RestrictionForOperations2);

            List<RObjectLink> deleteLinks = new List<RObjectLink>();
            List<ITypicalRestriction> addTR = new List<ITypicalRestriction>();
            List<RObjectLink> undeleteLinks = new List<RObjectLink>();

            return this.CheckLiberationLinks(pLink, out deleteLinks, out addTR, out undeleteLinks);
        }

        /// <summary>
        /// Сохраняет связи освобод. ограничений
        /// </summary>
        private void SaveLiberationInLinks(IRSaveProvider provider)
        {
            // объект типа связи (освобод. типового ограничения).
            ITypicalLink pLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.TypicalLink_RestrictionForOperations2);

            // "внутренняя" сторона. Типовая операция (материнский компонент)
            RTypicalLinkMember typicalLinkMember = RBusinessObjectFactory.Current.GetObject(471, typeof(RTypicalLinkMember)) as RTypicalLinkMember;
            
            // The role with ID 339 is the internal one that this restriction takes in new links,
            // and the other role goes to the restriction from the liberation list.
            ITypicalLinkRole internalRole = null;
            ITypicalLinkRole externalRole = null;

            // определяем роли сторон
            if (typicalLinkMember.PrimaryMemberRole.ID == 339)
            {
                internalRole = typicalLinkMember.PrimaryMemberRole;
                externalRole = typicalLinkMember.SecondaryMemberRole;
            }
            else
            {
                externalRole = typicalLinkMember.PrimaryMemberRole;
                internalRole = typicalLinkMember.SecondaryMemberRole;
            }

            List<RObjectLink> deletedLinks = new List<RObjectLink>();
            List<ITypicalRestriction> addedLinks = new List<ITypicalRestriction>();
            List<RObjectLink> undeletedLinks = new List<RObjectLink>();

            // The comparison runs again at save time rather than reusing the result from
            // NeedToSave, so it reflects the links and the list as they are now.
            this.CheckLiberationLinks(pLink, out deletedLinks, out addedLinks, out undeletedLinks);

            // With a null link type the lists are already empty, so this test only skips loops
            // that would do nothing.
            if(pLink != null)
            {
                foreach(RObjectLink pLinkForDelete in deletedLinks)
                {
                    // Links are only marked deleted here; this method does not remove them from
                    // ObjectLinkCollection.
                    pLinkForDelete.Deleted = true;
                }

                foreach (ITypicalRestriction pTR in addedLinks)
                {
                    var objectLink = new RObjectLink();

                    // Each new link joins this restriction in the internal role to the wanted
                    // restriction in the external role. It carries the provider's ScriptState.User
                    // and is created in the Active state.
                    objectLink.Create(typicalLinkMember, this, internalRole, pTR, externalRole, null, null, provider.ScriptState.User, string.Empty, RTypicalLinkMemberState.Active);
                    // Adding the link to ObjectLinkCollection makes later scans of that collection
                    // include it.
                    this.ObjectLinkCollection.Add(objectLink);
                }

                foreach(RObjectLink pLinkForDelete in undeletedLinks)
                {
                    // Links whose restrictions are wanted again lose their Deleted mark. This pass
                    // runs after the deletion pass.
                    pLinkForDelete.Deleted = false;
                }
            }
        }
        #endregion
    }
}
