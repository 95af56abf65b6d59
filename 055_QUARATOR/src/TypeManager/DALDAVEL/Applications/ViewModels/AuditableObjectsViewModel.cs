/*
 * Backs a window for choosing which objects of an auditable business type are audited. It holds
 * the selected type, audit profile and state, plus name, ID and audit-flag filters, and rebuilds
 * the object list whenever one of them changes. Setting CurrentTypeID creates the type, which
 * loads its audit profiles, makes the first one current and resets the name and state filters, and
 * each of these setters reloads or rebuilds the list. Without a saved profile the list is loaded
 * by type with server-side filters, kept as a reference copy, then narrowed in memory. With a
 * profile that has a report, loading goes through that report and the externally supplied
 * FilterReportCommand. Saving writes flagged rows in one transaction, while the turn-on and
 * turn-off commands switch objects in bulk in the database and then rebuild the list.
 */
using QUARATOR.TypeManager.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using System;
using System.Windows.Input;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using System.Collections.Generic;
using QUARATOR.TypeManager.Business.Impl;
using QUARATOR.BusinessFactory;
using System.Collections.ObjectModel;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager.Applications.UCViewModels;
using System.Linq;
using QUARATOR.TypeManager.DALDAVEL.Applications.VisualElements;
using System.Xml;
using QUARATOR.Collection.Builder;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;
using QUARATOR.Core.Help;
using QUARATOR.Business.TypeManager.Report;
using System.Text.RegularExpressions;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Activity, Title, ScriptState, ErrorCollection, ShowErrors and RaisePropertyChanged used
    /// below are inherited through ContextMenuViewModel.
    /// </summary>
    public class AuditableObjectsViewModel : ContextMenuViewModel
    {
        private RAuditableObjectsWithFlagCollection m_ObjectsCollection = null;
        private decimal m_CurrentTypeID = 0;
        private RAuditableObjectWithFlag m_CurrentAuditableObject = null;
        private ICollection<IMetadataType> m_TypesCollection = null;
        private string m_ObjectName = null;
        private RAuditableObjectsWithFlagCollection m_FinalObjectsCollection = null;
        /// <summary>
        /// Starts at None, so no audit-flag filtering applies until the user picks a flag.
        /// </summary>
        private decimal m_AuditableFilterFlag = (decimal)AuditableChooseFlags.None;
        /// <summary>
        /// Value that chooseAll writes into every visible row next. It flips after each call, so
        /// repeated ChooseAll toggles all rows on and off, and reformObjectCollection resets it to
        /// true.
        /// </summary>
        private bool m_EthalonAuditFlag = true;
        private IType m_CurrentType = null;
        private IState m_CurrentState = null;
        private bool m_IsSaveEnabled = false;
        private RAuditProfilesByTypeCollection m_CurrentAuditProfilesCollection;
        private RAuditProfile m_CurrentAuditProfile;
        private CydaLixReport m_CurrentReport;
        /// <summary>
        /// Incremented on every rebuild with a type selected; IsMaxCountChangeAuditTypeGot is true
        /// only while this is below 1, i.e. before the first such rebuild.
        /// </summary>
        private decimal m_MaxCountChangeAuditType = 0;
        private decimal m_MaxCountChangeAuditProfile = 0;
        /// <summary>
        /// List last loaded from the database in type mode; in-memory filtering always starts from
        /// this copy, so loosening a filter brings rows back without a reload.
        /// </summary>
        private RAuditableObjectsWithFlagCollection m_EthalonObjectCollection;
        private bool m_IsPurelyMetadataFilterEnabled = true;
        /// <summary>
        /// Equals CurrentAuditProfile after each profile assignment; reformObjectCollection only
        /// runs FilterReportCommand when the two match.
        /// </summary>
        private RAuditProfile m_OldAuditProfile;
        private string m_ObjectID;
        private bool m_IsReportFilterShowed = false;
        private ICommand m_FilterReportCommand;

        /// <summary>
        /// The window title comes from the script state's typical operation, and errors are cleared
        /// so the window opens without leftover errors.
        /// </summary>
        public AuditableObjectsViewModel(IActivity activity)
            : base(activity)
        {
            AuditableObjectsActivity constructActivity = Activity as AuditableObjectsActivity;
            Title = ScriptState.BankOperation.TypicalOperation.Name;
            ErrorCollection.Clear();
        }

        /// <summary>
        /// Lazily builds the list: with a type ID above 0 it creates and loads the type's objects,
        /// otherwise it returns an empty collection.
        /// </summary>
        public RAuditableObjectsWithFlagCollection ObjectsCollection
        {
            get
            {
                if (m_ObjectsCollection == null)
                {
                    if (CurrentTypeID > 0)
                    {
                        try
                        {
                            m_ObjectsCollection = new RAuditableObjectsWithFlagCollection(CurrentTypeID);
                            m_ObjectsCollection.Load();
                        }
                        catch (System.Exception exc)
                        {
                            // m_ObjectsCollection was assigned before Load, so after a failed load
                            // the getter still returns that collection rather than null.
                            ShowErrors(new RGeneralException("Невозможно загрузить все объекты. Нехватка памяти"));
                        }
                    }
                    else
                    {
                        m_ObjectsCollection = new RAuditableObjectsWithFlagCollection();
                    }
                }
                return m_ObjectsCollection;
            }
            set
            {
                // Assigning the same instance still raises the notification, which
                // reformObjectCollection relies on to refresh bindings after Load fills the
                // existing collection.
                m_ObjectsCollection = value;
                RaisePropertyChanged(() => ObjectsCollection);
            }
        }



        /// <summary>
        /// On first read this captures whatever ObjectsCollection is at that moment and keeps that
        /// instance; later replacements of ObjectsCollection show up here only through the setter.
        /// </summary>
        public RAuditableObjectsWithFlagCollection FinalObjectsCollection
        {
            get
            {
                if (m_FinalObjectsCollection == null)
                {
                    m_FinalObjectsCollection = ObjectsCollection;
                }
                return m_FinalObjectsCollection;
            }
            set
            {
                m_FinalObjectsCollection = value;
                RaisePropertyChanged(() => FinalObjectsCollection);
            }
        }

        /// <summary>
        /// m_CurrentTypeID must be stored before CurrentType is set, because that setter's chain
        /// (profile reload, name and state reset) reads m_CurrentTypeID and skips rebuilding while
        /// it is 0.
        /// </summary>
        public decimal CurrentTypeID
        {
            get
            {
                return m_CurrentTypeID;
            }
            set
            {
                m_CurrentTypeID = value;
                CurrentType = new RType(m_CurrentTypeID, false);
                RaisePropertyChanged(() => CurrentTypeID);
            }
        }

        public RAuditableObjectWithFlag CurrentAuditableObject
        {
            get
            {
                return m_CurrentAuditableObject;
            }
            set
            {
                m_CurrentAuditableObject = value;
                RaisePropertyChanged(() => CurrentAuditableObject);
            }
        }

        public ICollection<IMetadataType> TypesCollection
        {
            get
            {
                if (m_TypesCollection == null)
                {
                    m_TypesCollection = new Collection<IMetadataType>();
                    foreach (IMetadataType d in (IEnumerable<IMetadataType>)from cur in ((IMetadataType)RTypePull.BusinessTypeRoot).AllChildrenTypes
                                                                            where !cur.IsAutoGenerated && cur.IsAuditable
                                                                            orderby cur.Name
                                                                            select cur)
                    {
                        m_TypesCollection.Add(d);
                    }
                }
                return m_TypesCollection;
            }
        }

        public IType CurrentType
        {
            get
            {
                // Lazy fallback for reads before any type is set; with CurrentTypeID 0 this yields
                // a type whose ID is 0, so IsTypeSelected is false.
                if (m_CurrentType == null)
                {
                    m_CurrentType = new RType(CurrentTypeID, false);
                }
                return m_CurrentType;
            }
            set
            {
                m_CurrentType = value;
                // Profiles are loaded for the new type's ID; assigning a profile below triggers
                // its report lookup and a list reload.
                CurrentAuditProfilesCollection = new RAuditProfilesByTypeCollection(m_CurrentType.ID);
                CurrentAuditProfilesCollection.Load();
                if (CurrentAuditProfilesCollection.Count > 0)
                {
                    CurrentAuditProfile = (RAuditProfile)CurrentAuditProfilesCollection[0];
                    // Clearing OldAuditProfile means the ObjectName and CurrentState resets below
                    // do not run FilterReportCommand, because old and current profile no longer
                    // match; the match is restored after the resets.
                    OldAuditProfile = null;
                }
                else
                {
                    CurrentAuditProfile = null;
                }
                // The placeholder is inserted after the choice, so the first real profile stays
                // current while the placeholder becomes the first entry of the list.
                CurrentAuditProfilesCollection.Insert(0, new RAuditProfile() { New = true, Name = "<Не выбран>" });

                ObjectName = string.Empty;
                // The first entry of CurrentStates is the empty placeholder state, so this resets
                // the state filter and rebuilds the list.
                CurrentState = CurrentStates[0] as RState;
                if (CurrentAuditProfile != null && CurrentAuditProfile.ID > 0)
                {
                    IsReportFilterShowed = true;
                }
                OldAuditProfile = CurrentAuditProfile;

                RaisePropertyChanged(() => CurrentType);
                RaisePropertyChanged(() => CurrentStates);
                RaisePropertyChanged(() => IsTypeSelected);


            }
        }

        public string ObjectName
        {
            get
            {
                return m_ObjectName;
            }
            // The value is stored before the rebuild because reformObjectCollection and its
            // helpers read ObjectName.
            set
            {
                m_ObjectName = value;
                reformObjectCollection();
                RaisePropertyChanged(() => ObjectName);
            }
        }

        public string ObjectID
        {
            get
            {
                return m_ObjectID;
            }
            // An ID mask is applied only by the in-memory filter; it is never sent to the database
            // load.
            set
            {
                m_ObjectID = value;
                reformObjectCollection();
                RaisePropertyChanged(() => ObjectID);
            }
        }

        public decimal AuditableFilterFlag
        {
            get
            {
                return m_AuditableFilterFlag;
            }
            set
            {
                m_AuditableFilterFlag = value;
                reformObjectCollection();
                RaisePropertyChanged(() => AuditableFilterFlag);
            }
        }

        /// <summary>
        /// Enum view of the decimal filter flag, converted through int in both directions. Setting
        /// it goes through AuditableFilterFlag, so the list is rebuilt once and both properties
        /// notify.
        /// </summary>
        public AuditableChooseFlags AudFFlag
        {
            get
            {
                return (AuditableChooseFlags)((int)AuditableFilterFlag);
            }
            set
            {
                AuditableFilterFlag = (decimal)((int)value);
                RaisePropertyChanged(() => AudFFlag);
            }
        }

        /// <summary>
        /// Rebuilt on every read, so each read returns a new collection: states other than the
        /// start and end states, sorted by name, behind an empty placeholder state at index 0.
        /// </summary>
        public ObservableCollection<IObject> CurrentStates
        {
            get
            {
                IEnumerable<IObject> lisPagesData = from cur in CurrentType.States
                                                    where cur.Name != "Начальное" && cur.Name != "Конечное"
                                                    orderby cur.Name
                                                    select cur;

                ObservableCollection<IObject> props = new ObservableCollection<IObject>();
                foreach (IObject data in lisPagesData)
                {
                    props.Add(data);
                }

                IState st = RState.Empty;
                st.New = true;
                props.Insert(0, st);
                return props;
            }
        }

        public IState CurrentState
        {
            get
            {
                return m_CurrentState;
            }
            set
            {
                m_CurrentState = value;
                reformObjectCollection();
                RaisePropertyChanged(() => CurrentState);
            }
        }

        public bool IsSaveEnabled
        {
            get
            {
                return m_IsSaveEnabled;
            }
            set
            {
                m_IsSaveEnabled = value;
                RaisePropertyChanged(() => IsSaveEnabled);
            }
        }

        public RAuditProfilesByTypeCollection CurrentAuditProfilesCollection
        {
            get
            {
                return m_CurrentAuditProfilesCollection;
            }
            set
            {
                m_CurrentAuditProfilesCollection = value;
                RaisePropertyChanged(() => CurrentAuditProfilesCollection);
            }
        }

        /// <summary>
        /// A null profile or one with ID 0 puts the window in type (metadata) mode with no report.
        /// Otherwise the report named by the profile's ReportID is fetched. For example, selecting
        /// null gives IsPurelyMetadataFilterEnabled true and CurrentReport null, and the list is
        /// then rebuilt unloaded by type.
        /// </summary>
        public RAuditProfile CurrentAuditProfile
        {
            get
            {
                return m_CurrentAuditProfile;
            }
            set
            {
                m_CurrentAuditProfile = value;
                IsPurelyMetadataFilterEnabled = (value == null || value.ID == 0);
                CurrentReport = IsPurelyMetadataFilterEnabled ? null : RBusinessObjectFactory.Current.GetObject(CurrentAuditProfile.ReportID, RObjectStandardTypes.Report) as CydaLixReport;
                reloadObjecCollection();

                if (m_CurrentAuditProfile != null && m_CurrentAuditProfile.ID != 0)
                {
                    IsReportFilterShowed = true;
                }
                RaisePropertyChanged(() => CurrentAuditProfile);
                OldAuditProfile = CurrentAuditProfile;
            }
        }

        public RAuditProfile OldAuditProfile
        {
            get
            {
                return m_OldAuditProfile;
            }
            set
            {
                m_OldAuditProfile = value;
                RaisePropertyChanged(() => OldAuditProfile);
            }
        }

        public CydaLixReport CurrentReport
        {
            get
            {
                return m_CurrentReport;

            }
            set
            {
                m_CurrentReport = value;
                RaisePropertyChanged(() => CurrentReport);
            }
        }

        /// <summary>
        /// Report mode needs a saved profile and a nonzero ReportID; a profile with ReportID 0
        /// falls back to loading by type in reloadObjecCollection.
        /// </summary>
        public bool IsFilterEnabled
        {
            get
            {
                return CurrentAuditProfile != null && CurrentAuditProfile.ID != 0 && CurrentAuditProfile.ReportID != 0;
            }
        }

        /// <summary>
        /// The setter ignores its value and only raises a notification; the result is always
        /// derived from the counter.
        /// </summary>
        public bool IsMaxCountChangeAuditTypeGot
        {
            get
            {
                return m_MaxCountChangeAuditType < 1;
            }
            set
            {
                RaisePropertyChanged(() => IsMaxCountChangeAuditTypeGot);
            }
        }

        public bool IsMaxCountChangeAuditProfileGot
        {
            get
            {
                return m_MaxCountChangeAuditProfile < 1;
            }
            set
            {
                RaisePropertyChanged(() => IsMaxCountChangeAuditProfileGot);
            }
        }

        public bool IsPurelyMetadataFilterEnabled
        {
            get
            {
                return m_IsPurelyMetadataFilterEnabled;
            }
            set
            {
                m_IsPurelyMetadataFilterEnabled = value;
                RaisePropertyChanged(() => IsPurelyMetadataFilterEnabled);
            }
        }

        public bool IsTypeSelected
        {
            get
            {
                return CurrentType != null && CurrentType.ID > 0;
            }
        }

        public bool IsReportFilterShowed
        {
            get
            {
                return m_IsReportFilterShowed;
            }
            set
            {
                m_IsReportFilterShowed = value;
                RaisePropertyChanged(() => IsReportFilterShowed);
            }
        }

        /// <summary>
        /// Replaces ObjectsCollection with a fresh collection but does not load it; callers load it
        /// or leave that to the report command.
        /// </summary>
        private void reloadObjecCollection()
        {
            if (IsFilterEnabled)
            {
                // The report is fetched again here, so the collection is built from the report
                // currently named by the profile.
                CurrentReport = RBusinessObjectFactory.Current.GetObject(CurrentAuditProfile.ReportID, RObjectStandardTypes.Report) as CydaLixReport;
                ObjectsCollection = new RAuditableObjectsWithFlagCollection(m_CurrentTypeID, CurrentReport);
            }
            else
            {
                ObjectsCollection = new RAuditableObjectsWithFlagCollection(m_CurrentTypeID);
                // Without a usable state the collection gets -1; a state whose ApplicationStateID
                // is -202 is sent as -1 as well.
                ObjectsCollection.ObjectStateID = CurrentState != null && CurrentState.ApplicationStateID != -202 ? CurrentState.ApplicationStateID : -1;
                // Names containing '*' are not sent to the load; they are matched later as masks
                // in memory. For example, "abc" filters on the server, while "ab*" keeps the
                // collection's default and is applied by filterObjectCollectionWithoutReload.
                ObjectsCollection.ObjectName = ObjectName != null && !ObjectName.Contains("*") ? ObjectName : ObjectsCollection.ObjectName;
                // With flag None the collection keeps its own default audit flag.
                ObjectsCollection.AuditFlag = AudFFlag != AuditableChooseFlags.None ? (decimal)((int)AudFFlag) : ObjectsCollection.AuditFlag;
            }
        }

        /// <summary>
        /// Rebuilds the list only when a type is selected. In report mode it only runs
        /// FilterReportCommand, and only when the profile has not just changed. In type mode it
        /// reloads, loads, stores the reference copy, then filters in memory.
        /// </summary>
        private void reformObjectCollection()
        {
            if (m_CurrentTypeID > 0)
            {
                if (CurrentAuditProfile != null && CurrentAuditProfile.ID > 0)
                {
                    if (OldAuditProfile == CurrentAuditProfile && FilterReportCommand != null)
                    {
                        FilterReportCommand.Execute(null);
                    }
                }
                else
                {
                    reloadObjecCollection();
                    try
                    {
                        ObjectsCollection.Load();
                        m_EthalonObjectCollection = ObjectsCollection;


                    }
                    catch (RGeneralException ex)
                    {
                        // A load error returns before the list is refreshed or filtered, while an
                        // out-of-memory failure only reports and then carries on with whatever was
                        // loaded.
                        ShowErrors(ex.ErrorCollection);
                        return;
                    }
                    catch (OutOfMemoryException exc)
                    {
                        ShowErrors(new RGeneralException("Невозможно загрузить все объекты. Нехватка памяти"));
                    }
                }
                // Self-assignment raises PropertyChanged so bindings see rows that Load added to
                // the same instance.
                ObjectsCollection = ObjectsCollection;
                // In-memory filtering applies only in type mode, and only after a successful load
                // has produced a reference copy.
                if (!IsFilterEnabled && m_EthalonObjectCollection != null)
                {
                    filterObjectCollectionWithoutReload();
                }

                if (ObjectsCollection.Count != 0)
                {
                    CurrentAuditableObject = ObjectsCollection[0];
                }

                // Resets the ChooseAll toggle so its next use switches rows on. The counters make
                // both IsMaxCount properties false from the first rebuild onward.
                m_EthalonAuditFlag = true;
                m_MaxCountChangeAuditType++;
                m_MaxCountChangeAuditProfile++;

                if (ObjectsCollection != null && ObjectsCollection.Count > 0)
                {
                    CurrentAuditableObject = ObjectsCollection[0];
                }

                RaisePropertyChanged(() => IsMaxCountChangeAuditTypeGot);
                RaisePropertyChanged(() => IsMaxCountChangeAuditProfileGot);
            }
        }

        /// <summary>
        /// Turns a user mask into a case-insensitive regex. '*' splits the mask into fragments, and
        /// word or whitespace characters are allowed between them. For example, "ab*cd" becomes
        /// roughly "((ab)(\w|\s)*(cd))". The match is not anchored, so "xab cd" also matches.
        /// </summary>
        private bool checkTextOnContainsWithRegexp(string text, string regexp)
        {

            // Consecutive or edge asterisks give empty fragments. For example, "*ab" splits into
            // "" and "ab", and the empty group matches anywhere, so it behaves like "ab".
            var listRe = regexp.ToLower().Split(new char[] { '*' });

            for (int i = 0; i < listRe.Count(); i++)
            {

                // A literal '+' in the mask is turned into a character class, so it matches the
                // plus sign itself instead of acting as a quantifier. Other regex metacharacters
                // are escaped, so they match literally.
                listRe[i] = Regex.Escape(listRe[i]).Replace(@"\+", "([" + "+" + "])" + "+");
                // Each fragment is grouped so the joining "(\w|\s)*" applies between whole
                // fragments, not to a fragment's last character.
                listRe[i] = "(" + listRe[i] + ")";
            }
            string pattern = "(" + string.Join("(" + @"\w" + "|" + @"\s" + ")*", listRe) + ")";
            // The text is lowercased to match the lowercased mask, which makes the comparison
            // case-insensitive.
            return Regex.IsMatch(text.ToLower(), pattern);
           
        }

        /// <summary>
        /// Narrows the reference copy step by step by audit flag, ID mask, name mask and state,
        /// then puts the survivors into a new collection as ObjectsCollection. The reference copy
        /// itself is never changed, so each call starts again from the full loaded list.
        /// </summary>
        private void filterObjectCollectionWithoutReload()
        {
            RAuditableObjectsWithFlagCollection finalCollection = null;

            IEnumerable<RAuditableObjectWithFlag> etObjectID = from cur in ObjectsCollection where cur.ID == cur.ID select cur;
            finalCollection = null;

            // With None every record passes. With Yes only audited records pass. Any other flag
            // value passes only records that are not audited.
            IEnumerable<RAuditableObjectWithFlag> etAuditFlag = from cur in m_EthalonObjectCollection where AudFFlag == AuditableChooseFlags.None || cur.IsAuditable == (AudFFlag == AuditableChooseFlags.Yes ? true : false) select cur;

            // Each later step runs only while rows remain; once a step leaves none, the empty
            // result carries through.
            if (etAuditFlag != null && etAuditFlag.Count() > 0)
            {
                // The ID is matched as its decimal string. For example, with mask "12*5" the
                // pattern "((12)(\w|\s)*(5))" matches ID 12345, because "34" fills the gap.
                etAuditFlag = from cur in etAuditFlag where string.IsNullOrEmpty(ObjectID) || checkTextOnContainsWithRegexp(cur.ID.ToString(), ObjectID) select cur;
            }

            if (etAuditFlag != null && etAuditFlag.Count() > 0)
            {
                etAuditFlag = from cur in etAuditFlag where string.IsNullOrEmpty(ObjectName) || checkTextOnContainsWithRegexp(cur.Name, ObjectName) select cur;
            }

            if (etAuditFlag != null && etAuditFlag.Count() > 0)
            {
                // No state, a state with an empty name, or one named "<Нет>" lets every row
                // through; otherwise the row's StateName must equal the state name exactly.
                etAuditFlag = from cur in etAuditFlag where CurrentState == null || string.IsNullOrEmpty(CurrentState.Name) || CurrentState.Name == "<Нет>" || CurrentState.Name == cur.StateName select cur;
            }

            // The result is built for the type without a report, matching the type mode this
            // filter runs in.
            finalCollection = new RAuditableObjectsWithFlagCollection(m_CurrentTypeID);
            foreach (RAuditableObjectWithFlag data in etAuditFlag)
            {
                finalCollection.Add(data);
            }
            ObjectsCollection = finalCollection;
            m_EthalonAuditFlag = (AudFFlag == AuditableChooseFlags.Yes ? false : true);

        }

        private bool canChooseAll(object obj)
        {
            return ObjectsCollection != null && ObjectsCollection.Count > 0;
        }

        /// <summary>
        /// Writes the toggle value into every visible row, moves the rows into a new collection of
        /// the same kind (report-based when a report is set), then flips the toggle. For example,
        /// the first call after a rebuild marks all rows audited, and the second unmarks them.
        /// </summary>
        private void chooseAll()
        {
            RAuditableObjectsWithFlagCollection newCollection = CurrentReport != null ? new RAuditableObjectsWithFlagCollection(CurrentTypeID, CurrentReport) : new RAuditableObjectsWithFlagCollection(CurrentTypeID);

            foreach (RAuditableObjectWithFlag data in ObjectsCollection)
            {
                data.IsAuditable = m_EthalonAuditFlag;
                newCollection.Add(data);
            }

            // Rows are copied into the new collection before the old one is cleared, so clearing
            // does not lose them.
            ObjectsCollection.Clear();
            ObjectsCollection = newCollection;
            m_EthalonAuditFlag = !m_EthalonAuditFlag;

        }



        /// <summary>
        /// Supplied from outside through this setter; reformObjectCollection runs it with a null
        /// parameter in report mode.
        /// </summary>
        public ICommand FilterReportCommand
        {
            get
            {
                return m_FilterReportCommand;
            }
            set
            {
                m_FilterReportCommand = value;
                RaisePropertyChanged(() => FilterReportCommand);
            }
        }

        /// <summary>
        /// Besides answering can-execute, this updates IsSaveEnabled: any row with Changed set
        /// enables saving.
        /// </summary>
        private bool canSaveObjectCollection(object obj)
        {
            bool needSave = false;
            foreach (RAuditableObjectWithFlag data in ObjectsCollection)
            {
                if (data.Changed)
                {
                    needSave = true;
                    break;
                }
            }

            IsSaveEnabled = needSave;

            return IsSaveEnabled;
        }

        /// <summary>
        /// Takes a provider from the pool and locks it, so other code locking the same provider
        /// waits while this transaction runs. On failure the transaction is rolled back, the error
        /// is shown and IsSaveEnabled keeps its value.
        /// </summary>
        private void saveObjectCollection()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(ScriptState);

                    try
                    {
                        IEnumerable<RAuditableObjectWithFlag> needToSaveList = from cur in ObjectsCollection where cur.NeedToSave == true select cur;

                        // Fewer than 50 rows needing save are written by the collection itself; at
                        // 50 or more they go as one XML batch. For example, 49 flagged rows use
                        // Save, while 50 use the adapter.
                        if (needToSaveList.Count() < 50)
                        {
                            ObjectsCollection.Save(provider);
                        }
                        else
                        {
                            RSaveAuditObjectsCollectionAdapter saveAdapter = new RSaveAuditObjectsCollectionAdapter();
                            saveAdapter.ObjectsString = createAuditObjectXML();
                            saveAdapter.Execute(provider);
                        }



                        provider.Commit();

                        IsSaveEnabled = false;


                    }
                    catch (System.Exception ex)
                    {
                        provider.Rollback();
                        ShowErrors(new RGeneralException("Ошибка сохранения объектов аудита", ex).ErrorCollection);
                    }

                }


            }
        }

        /// <summary>
        /// Builds a document with an AuditObjects root and one AuditObject child for each row with
        /// NeedToSave set. InnerXml is returned without an XML declaration, since none is added.
        /// </summary>
        private string createAuditObjectXML()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement collectionTag = doc.CreateElement("AuditObjects");
            doc.AppendChild(collectionTag);
            foreach (RAuditableObjectWithFlag data in ObjectsCollection)
            {
                if (data.NeedToSave)
                {
                    XmlElement objectTag = doc.CreateElement("AuditObject");
                    createOneAuditObjectTag(data, doc, objectTag);
                    collectionTag.AppendChild(objectTag);
                }
            }
            return doc.InnerXml;
        }

        /// <summary>
        /// Adds the children ID, TypeID, State and Name, with State written as "1" for audited and
        /// "0" otherwise; ID and TypeID are written with decimal ToString.
        /// </summary>
        private void createOneAuditObjectTag(RAuditableObjectWithFlag auditObject, XmlDocument doc, XmlElement objectTag)
        {
            XmlElement idTag = doc.CreateElement("ID");
            idTag.InnerText = auditObject.ID.ToString();
            objectTag.AppendChild(idTag);

            XmlElement typeIDTag = doc.CreateElement("TypeID");
            typeIDTag.InnerText = auditObject.TypeID.ToString();
            objectTag.AppendChild(typeIDTag);

            XmlElement stateTag = doc.CreateElement("State");
            stateTag.InnerText = auditObject.IsAuditable ? "1" : "0";
            objectTag.AppendChild(stateTag);

            XmlElement nameTag = doc.CreateElement("Name");
            nameTag.InnerText = auditObject.Name;
            objectTag.AppendChild(nameTag);
        }

        private bool canTurnOnAll(object obj)
        {
            return canTurnOnOf(obj);
        }

        /// <summary>
        /// Turning off uses the same check as turning on: the collection's parameters must be
        /// valid.
        /// </summary>
        private bool canTurnOffAll(object obj)
        {
            return canTurnOnOf(obj);
        }

        private bool canTurnOnOf(object obj)
        {
            return ObjectsCollection.IsAllParametersValid;
        }

        /// <summary>
        /// Switches objects in the database in one call rather than row by row. In type mode the
        /// load expression is built from the type ID and fixed arguments, independent of the
        /// window's name, state and flag filters. In report mode the report's short name and the
        /// collection's current parameters are passed.
        /// </summary>
        private void turnOffOnAll(bool onOffFlag)
        {
            try
            {
                RExecServiceAdapter execAdp = null;
                if (IsPurelyMetadataFilterEnabled)
                {
                    string loadExpr;
                    loadExpr = RAuditableObjectsWithFlagCollection.GetTypeLoadExpression(m_CurrentTypeID, 0, -1,
                      string.Empty, -1);
                    execAdp = new RSaveAllAuditObjectsBySQLAdapter(loadExpr, onOffFlag);
                }
                else
                {
                    execAdp = new RSaveAllAuditObjectsByReportAdapter(this.CurrentReport.ShortName,
                        ParameterExt.GetParametersString(this.ObjectsCollection.Parameters, false, false),
                        onOffFlag);
                }
                execAdp.Execute();
                // The list is rebuilt afterwards only if it showed rows; an empty list stays as it
                // is.
                if (this.ObjectsCollection.Count > 0)
                    this.reformObjectCollection();
            }
            catch (RGeneralException ex)
            {
                // The caught exception's message is rewrapped so its error collection can be
                // shown.
                ShowErrors(new RGeneralException(ex.Message, ex).ErrorCollection);
            }
            catch (System.Exception exc)
            {
                ShowErrors(new RGeneralException("Ошибка общего сохранения всех обхектов аудита для типа", exc).ErrorCollection);
            }
        }

        private void turnOnAll()
        {
            turnOffOnAll(true);
        }

        private void turnOffAll()
        {
            turnOffOnAll(false);
        }

        /// <summary>
        /// Each read creates a new command. Its can-execute check also refreshes IsSaveEnabled.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new RDelegateCommand(obj => saveObjectCollection(), obj => canSaveObjectCollection(obj));
            }
        }

        public ICommand ChooseAllCommand
        {
            get
            {
                return new RDelegateCommand(cur => chooseAll(), cur => canChooseAll(cur));
            }
        }

        public ICommand ReformObjectsCollectionCommand
        {
            get
            {
                return new RDelegateCommand(cur => reformObjectCollection(), cur => canReformObjectCollection(cur));
            }
        }

        private bool canReformObjectCollection(object cur)
        {
            return ObjectsCollection.IsAllParametersValid;
        }

        public ICommand CancelCommand
        {
            get
            {
                // Closes first and then records USER_CANCEL in ErrorCollection, so the error
                // collection marks the window as cancelled.
                return new RDelegateCommand(() => closeForm());
            }
        }

        protected void closeForm()
        {
            this.OnCloseCommand();
            ErrorCollection.Add(RError.USER_CANCEL);
        }

        public ICommand TurnOnAllCommand
        {
            get
            {
                return new RDelegateCommand(cur => turnOnAll(), cur => canTurnOnAll(cur));
            }
        }

        public ICommand TurnOffAllCommand
        {
            get
            {
                return new RDelegateCommand(cur => turnOffAll(), cur => canTurnOffAll(cur));
            }
        }

    }
}
