/*
 * Keeps one persistent record that links an external system, an event type and a member type to a
 * handler procedure name and a set of behaviour flags. The three IDs serve as the parameters for
 * load and delete, and the public properties turn them into an RExternalSystem object or standard
 * collection items. IsEnabled works on New, Deleted and the loaded IsExist marker, so turning it
 * on or off decides whether a save inserts the record, deletes it or does nothing. The flags are
 * stored both as a decimal for persistence and as an enum that the boolean properties read and
 * change. Saving runs only for new or changed records.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Класс, позволяющий осуществить подписку на метод, осуществляющий перехвата события, в результате
    /// вызова которого возникла существующая подписка.
    /// </summary>
    [RLoadProcedureAttribute("EXTERNAL_SYSTEM.EventSubscribeHandler_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedureAttribute("EXTERNAL_SYSTEM.EventSubscribeHandler_Save")]
    [RDeleteProcedureAttribute("EXTERNAL_SYSTEM.EventSubscribeHandler_Delete", AutoAddErrorParam = false)]
    [RSavedClassPropertyAttribute("", "p_bNew", "New", SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.Input)]
    public class REventSubscriptionHandler : RBaseObject
    {
        #region Constructors

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public REventSubscriptionHandler()
            : base(false)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public REventSubscriptionHandler(RExternalSystem p_objExternalSystem, RStandardCollectionItem p_objEvent,
            RStandardCollectionItem p_objMemberType)
            : base(false)
        {
            Initialization();

            // The values go through the public setters, so the system ID, event ID and member type
            // ID are all taken from the objects passed in.
            this.ExternalSystem = p_objExternalSystem;
            this.Event = p_objEvent;
            this.MemberType = p_objMemberType;
        }
        #endregion

        public static RStandardCollection TypicalHandlersList
        {
            get
            {
                // No copy is cached here; every read asks the standard collection pull for the
                // TypicalEventHandlers collection.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypicalEventHandlers);
            }
        }

        #region private helpers

        private void Initialization()
        {
        }
        #endregion

        #region public properties

        /// <summary>
        /// Выключение метода.
        /// В случае если он не существует - по факту вставка новой интерфейсной записи,
        /// если существует - пометка на удаление.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // The handler counts as enabled when it exists in the database or is pending
                // insertion, and has not been marked for deletion. For example, IsExist 0 with New
                // false reads as disabled.
                if (IsExist == 1 || New)
                {
                    if (!this.Deleted) { return true; }
                }
                return false;
            }
            set
            {
                // Setting the value it already has does nothing, so the state is left alone and no
                // notification is raised.
                if (value != IsEnabled)
                {
                    if (value)
                    {
                        this.Deleted = false;
                        // Enabling a record that does not exist marks it New, so the next save
                        // inserts it; an existing record only has its deletion mark cleared.
                        if (IsExist == 0) { this.New = true; }
                    }
                    else
                    {
                        if (IsExist == 1)
                        {
                            // Disabling an existing record marks it for deletion on save;
                            // disabling one that does not exist just clears New, so nothing is
                            // inserted. For example, IsExist 0: true sets New, and false
                            // afterwards clears it again.
                            this.Deleted = true;
                        }
                        else
                        {
                            this.New = false;
                        }
                    }
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

        #region Real Properties

        decimal nSystemID;
        /// <summary>
        /// One mapping passes the system ID as an input parameter when loading, and the other maps
        /// the i32syid column and the save and delete parameters; the event and member type IDs
        /// follow the same pattern, and together the three identify the record.
        /// </summary>
        [RSavedPropertyAttribute("p_nSYID", "", LoadOraType = DbParameterType.Integer, LoadDirection = System.Data.ParameterDirection.Input)]
        [RSavedPropertyAttribute("i32syid", "p_nSYID", DeleteName = "p_nSYID")]
        private decimal SystemID
        {
            get
            {
                CheckLoad();
                return nSystemID;
            }
            set
            {
                this.nSystemID = value;
                // Changing the raw ID drops the cached system object, so the next read of
                // ExternalSystem looks it up again.
                objExternalSystem = null;
                NotifyPropertyChanged("ExternalSystem");
            }
        }

        RExternalSystem objExternalSystem;
        public RExternalSystem ExternalSystem
        {
            get
            {
                // The system object is loaded lazily through the factory, and only when the ID is
                // positive.
                if (objExternalSystem == null)
                {
                    if (SystemID > 0)
                    {
                        objExternalSystem = RBusinessObjectFactory.Current.GetObject(SystemID, typeof(RExternalSystem)) as RExternalSystem;
                    }
                }
                return objExternalSystem;
            }
            set
            {
                if (objExternalSystem != value)
                {
                    objExternalSystem = value;
                    if (objExternalSystem != null)
                    {
                        // The ID field is written directly, so the cached object survives; going
                        // through the SystemID setter would clear it.
                        this.nSystemID = objExternalSystem.ID;
                    }
                    NotifyPropertyChanged("ExternalSystem");
                }
            }
        }

        decimal nEventID;
        [RSavedPropertyAttribute("i32evnt", "p_nEVNT", DeleteName = "p_nEVNT")]
        [RSavedPropertyAttribute("p_nEVNT", "", LoadOraType = DbParameterType.Integer, LoadDirection = System.Data.ParameterDirection.Input)]
        private decimal EventID
        {
            get
            {
                CheckLoad();
                return nEventID;
            }
            set
            {
                this.nEventID = value;
                NotifyPropertyChanged("Event");
            }
        }

        public RStandardCollectionItem Event
        {
            get
            {
                if (EventID > 0)
                {
                    // Event IDs are held as decimal but looked up as int in the EventTypes
                    // collection; an ID of 0 or less gives null without a lookup.
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.EventTypes).FindByID(Convert.ToInt32(EventID));
                }
                else
                    return null;
            }
            set
            {
                if (value != null)
                {
                    // This goes through the EventID setter, which raises its own Event
                    // notification before the one below.
                    EventID = value.ID;
                }
                NotifyPropertyChanged("Event");
            }
        }

        decimal nMemberTypeID;
        [RSavedPropertyAttribute("i32mbst", "p_nMBST", DeleteName = "p_nMBST")]
        [RSavedPropertyAttribute("p_nMBST", "", LoadOraType = DbParameterType.Integer, LoadDirection = System.Data.ParameterDirection.Input)]
        private decimal MemberTypeID
        {
            get
            {
                CheckLoad();
                return nMemberTypeID;
            }
            set
            {
                this.nMemberTypeID = value;
                NotifyPropertyChanged("MemberType");
            }
        }

        public RStandardCollectionItem MemberType
        {
            get
            {
                if (MemberTypeID > 0)
                {
                    // Member types are looked up the same way as events, in the MemberTypes
                    // collection, after converting the ID to int.
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MemberTypes).FindByID(Convert.ToInt32(MemberTypeID));
                }
                else
                    return null;
            }
            set
            {
                if (value != null)
                {
                    MemberTypeID = value.ID;
                }
                NotifyPropertyChanged("MemberType");
            }
        }

        decimal nFlags;
        [RSavedPropertyAttribute("i32flag", "p_nFLAG")]
        private decimal Flags
        {
            get
            {
                CheckLoad();
                return nFlags;
            }
            set
            {
                this.nFlags = value;
                // The enum copy is refreshed whenever the raw flags are set, and all four boolean
                // properties are notified, because any bit may have changed.
                enumEventHandlerPropertiesFlags = (REventSubscriptionHandlerFlags)nFlags;
                NotifyPropertyChanged(() => IsNotNeedSubscribeTargetObject);
                NotifyPropertyChanged(() => IsStoreOnlyLastEvent);
                NotifyPropertyChanged(() => IsRollbackForbid);
                NotifyPropertyChanged(() => IsDeleteAfterHandling);
            }
        }

        REventSubscriptionHandlerFlags enumEventHandlerPropertiesFlags;
        public bool IsNotNeedSubscribeTargetObject
        {
            get
            {
                // CheckLoad runs first, so that any pending load has happened before the enum copy
                // is read.
                CheckLoad();
                return BitUtility.BitGet(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.NotNeedSubscribeTargetObject);
            }
            set
            {
                if (value)
                {
                    enumEventHandlerPropertiesFlags = BitUtility.BitSet(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.NotNeedSubscribeTargetObject);
                }
                else
                {
                    enumEventHandlerPropertiesFlags = BitUtility.BitClear(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.NotNeedSubscribeTargetObject);
                }
                // The bit is changed on the enum copy and then written back to the decimal field,
                // so the Flags value that gets saved holds the new combination; the other bits are
                // kept.
                nFlags = (int)enumEventHandlerPropertiesFlags;
                NotifyPropertyChanged(() => IsNotNeedSubscribeTargetObject);

            }
        }

        public bool IsStoreOnlyLastEvent
        {
            get
            {
                CheckLoad();
                return BitUtility.BitGet(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.StoreOnlyLastEvent);
            }
            set
            {
                if (value)
                {
                    enumEventHandlerPropertiesFlags = BitUtility.BitSet(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.StoreOnlyLastEvent);
                }
                else
                {
                    enumEventHandlerPropertiesFlags = BitUtility.BitClear(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.StoreOnlyLastEvent);
                }
                nFlags = (int)enumEventHandlerPropertiesFlags;
                NotifyPropertyChanged(() => IsStoreOnlyLastEvent);
            }
        }

        public bool IsRollbackForbid
        {
            get
            {
                CheckLoad();
                // This property reads and writes the CanRollbackEvent bit.
                return BitUtility.BitGet(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.CanRollbackEvent);
            }
            set
            {
                if (value)
                {
                    enumEventHandlerPropertiesFlags = BitUtility.BitSet(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.CanRollbackEvent);
                }
                else
                {
                    enumEventHandlerPropertiesFlags = BitUtility.BitClear(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.CanRollbackEvent);
                }
                nFlags = (int)enumEventHandlerPropertiesFlags;
                NotifyPropertyChanged(() => IsRollbackForbid);
            }
        }

        public bool IsDeleteAfterHandling
        {
            get
            {
                CheckLoad();
                return BitUtility.BitGet(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.DeleteAfterHandling);
            }
            set
            {
                if (value)
                {
                    enumEventHandlerPropertiesFlags = BitUtility.BitSet(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.DeleteAfterHandling);
                }
                else
                {
                    enumEventHandlerPropertiesFlags = BitUtility.BitClear(enumEventHandlerPropertiesFlags, REventSubscriptionHandlerFlags.DeleteAfterHandling);
                }
                nFlags = (int)enumEventHandlerPropertiesFlags;
                NotifyPropertyChanged(() => IsDeleteAfterHandling);
            }
        }

        private string sHandler;

        [RSavedPropertyAttribute("i32proc", "p_sPROC")]
        public string Handler
        {
            get
            {
                CheckLoad();
                // A null procedure name reads as an empty string.
                if (sHandler == null) { sHandler = string.Empty; }
                return sHandler;
            }
            set
            {
                this.sHandler = value;
                NotifyPropertyChanged("Handler");
            }
        }

        decimal nExist;
        /// <summary>
        /// Maps to the bExist column and has no save parameter, so it is only ever loaded and is
        /// never sent back; it marks whether the record already exists in the database.
        /// </summary>
        [RSavedPropertyAttribute("bExist", "")]
        private decimal IsExist
        {
            get
            {
                CheckLoad();
                return nExist;
            }
            set { nExist = value; }
        }
        #endregion

        #endregion

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection Errors = new RErrorCollection();

            // An unchanged, already-saved record skips the database call entirely.
            if (this.New || this.Changed)
            {
                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException exc)
                {
                    // A failure made up only of warnings is collected and raised again below as a
                    // new exception with the same errors; any other failure is passed straight on.
                    if (exc.ErrorCollection.ContainsOnlyWarnings)
                    {
                        Errors.AddRange(exc.ErrorCollection);
                    }
                    else
                        throw exc;
                }
            }
            if (Errors.Count > 0)
            {
                throw new RGeneralException(Errors);
            }
        }
    }
}
