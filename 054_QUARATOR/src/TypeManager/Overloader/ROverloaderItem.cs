/*
 * Wraps one business object taking part in an overload set, held either as a database id plus type
 * id or as serialized XML, together with its own conflict-resolution settings, flag bits and save
 * log. ItemObject builds the object lazily and caches it. FindConflictsAndAutoResolve fills
 * ConflictList from the object's GetConflicts, marks the conflicts as searched, and applies the
 * configured guid, identifier, name and system-name resolutions in that order. Resolved,
 * ObjectNeedToSave and the Exists*Conflict properties read that shared list and flag, so they give
 * real answers only after a search. SaveObject or ReSaveObject then writes the object inside a
 * transaction, and the item's own record goes through SaveOverloadObjectItemAdapter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Overloader
{
    /// <summary>
    /// Item for Overload Object
    /// </summary>
    [DebuggerDisplay( "ROverloaderItem {ItemObject.Name} => {LoadedObjectTypeId}" )]
    [RSavedClassPropertyAttribute( "ID", "ID", "ID" )]
    public partial class ROverloaderItem : RBaseViewObject
    {
        private bool _equals;
        /// <summary>
        /// Обекты идентичные. Требуется для правильного определения изменилось ли что

        /// </summary>
        public bool Equals
        {
            get { return _equals; }
            set
            {
                _equals = value;
                RaisePropertyChanged( () => Equals );
            }
        }

        private bool _hand;

        /// <summary>
        /// Флаг указывающий на ручное разрешение конфликтов.
        /// </summary>
        public bool Hand
        {
            get { return _hand; }
            set
            {
                _hand = value;
                RaisePropertyChanged( () => Hand );
            }
        }

        private string _objectError;
        public string ObjectError
        {
            get { return _objectError; }
            set
            {
                _objectError = value;
                RaisePropertyChanged( () => ObjectError );
            }
        }

        private string _saveProtocol;
        public string SaveProtocol
        {
            get
            {
                return _saveProtocol;
            }
            set
            {
                _saveProtocol = value;
                RaisePropertyChanged( () => SaveProtocol );
            }
        }
        private string _resolveProtocol;
        public string ResolveProtocol
        {
            get
            {
                return _resolveProtocol;
            }
            set
            {
                _resolveProtocol = value;
                RaisePropertyChanged( () => ResolveProtocol );
            }
        }

        /// <summary>
        /// Null means the need has not been worked out yet. The getter asks the owning overloader
        /// to recompute it before answering.
        /// </summary>
        private bool? _iNeed;
        public bool INeed
        {
            get
            {
                // ResetNeed on the overloader is called whenever the field is still null. If the
                // field is still null after that call, the coalesce below treats the item as
                // needed.
                if ( _iNeed == null )
                    Overloader.ResetNeed();
                return ( _iNeed ?? true ) == true;
            }
            internal set
            {
                _iNeed = value;
                NotifyPropertyChanged( () => INeed );
            }
        }
        private bool _saved;
        public bool ObjectSaved
        {
            get { return _saved; }
            internal set
            {
                _saved = value;
                NotifyPropertyChanged( () => ObjectSaved );
            }
        }
        /// <summary>
        /// Has three states. It is null until the conflict list exists, the item is needed and a
        /// search has run. After that it is true when no conflicts are left or the loaded object
        /// equals its identifier match. For example, with one remaining guid conflict and
        /// ObjectEquals false, it is false.
        /// </summary>
        public bool? Resolved
        {
            get
            {
                bool? result = null;
                if ( _conflictList != null && INeed && _conflictsWosSearched )
                    result = _conflictList.Count == 0 ||
                            ObjectEquals;
                return result;
            }
        }
        /// <summary>
        /// Each gate returns false as soon as it fails, in this order: disabled, unresolved, not
        /// needed, identifier policy Ignore, an object error. Only then does the object's own
        /// NeedToSave decide. Reading ItemObject in the last step can trigger the lazy load.
        /// </summary>
        public bool ObjectNeedToSave
        {
            get
            {
                if ( Disabled ) return false;
                if ( Resolved != true ) return false;
                if ( !INeed ) return false;
                if ( IdentifierConflictResolve == IdentifierConflictResolveMethods.Ignore )
                    return false;
                if ( !String.IsNullOrWhiteSpace( ObjectError ) ) return false;
                return ItemObject != null && ItemObject.NeedToSave;
            }
        }

        #region  ItemObject

        /// <summary>
        /// Name  объекта загруженого из файла
        /// </summary>
        public string InitialObjectName { get; private set; }
        public IBDObjectReference InitialObjectReference { get; private set; }

        /// <summary>
        /// Коллекция в которую входит этот объект. Для возможности вызова OnDeleted
        /// </summary>
        internal ROverloader Overloader { get; set; }

        /// <summary>
        /// Идентификатор в Overload
        /// </summary>
        [RSavedProperty( "", "OverLoadId" )]
        [XmlIgnore]
        public decimal OverLoadId
        { get { return Overloader.ID; } }

        /// <summary>
        /// Takes the smallest Deep among all tree nodes under the overloader's root that hold this
        /// item. If the item sits at depths 2 and 4 the result is 2. If no node holds it,
        /// Int32.MaxValue comes back unchanged.
        /// </summary>
        public int MinimalDeep
        {
            get
            {
                int result = Int32.MaxValue;
                var nodeList = ROverloader.FindNodeContainsItem( this,
                                                                 Overloader.RootTreeNode.ChildCollection );
                foreach ( ROverloaderTreeNode treeNode in nodeList )
                {
                    result = Math.Min( result, treeNode.Deep );
                }
                return result;
            }
        }

        #region ItemObjectName

        /// <summary>
        /// Reads and writes pass through to the loaded object. With no object the getter gives
        /// null, and the setter drops the value but still revalidates and raises the change.
        /// </summary>
        public string ItemObjectName
        {
            get
            {
                if ( ItemObject != null )
                    return ItemObject.Name;
                return null;
            }
            set
            {
                if ( ItemObject != null )
                {
                    ItemObject.SetName( value );
                }
                TestObjectName();
                RaisePropertyChanged( () => ItemObjectName );
            }
        }

        /// <summary>
        /// Checks run only in Load mode and not while the overloader is loading. The old error is
        /// removed first, so a name that has become valid leaves no stale error.
        /// </summary>
        private void TestObjectName()
        {
            if ( Overloader.Loading || Overloader.Mode != OverloaderMode.Load ) return;
            RemoveError( "ItemObjectName" );
            // The object's own validation message for Name wins over a name conflict, so only one
            // error is ever added here. Because ExistsNameConflict is true until a search has run,
            // a needed item shows the conflict error before the first search.
            if ( INeed &&
                 ItemObject is IDataErrorInfo )
            {
                string errorText = ( ( IDataErrorInfo )ItemObject )["Name"];
                if ( !String.IsNullOrWhiteSpace( errorText ) )
                {
                    AddError( "ItemObjectName", "", true, errorText );
                }
                else
                    if ( ExistsNameConflict )
                    {
                        AddError( "ItemObjectName", "", true, "Конфликт по имени" );
                    }

                RaisePropertyChanged( () => ItemObjectName );
            }
        }

        #endregion

        #region  ItemObjectShortName

        public string ItemObjectShortName
        {
            get
            {
                if ( ItemObject == null ) return null;
                CydaLixReport report = ItemObject as CydaLixReport;
                if ( report != null )
                {
                    return report.ShortName;
                }
                // For an object that is not an CydaLixReport, the id is shown as a whole number. The
                // setter accepts only text that parses as a long and ignores anything else.
                return Convert.ToInt64( ItemObject.ID ).ToString();
            }
            set
            {
                CydaLixReport report = ItemObject as CydaLixReport;
                if ( report != null )
                {
                    report.ShortName = value;
                    TestObjectShortName();
                }
                else
                {
                    long id;
                    if ( Int64.TryParse( value, out id ) )
                    {
                        ItemObject.ID = id;
                    }
                }
                RaisePropertyChanged( () => ItemObjectShortName );
            }
        }
        /// <summary>
        /// Only CydaLixReport objects get a short-name check, and only here is an earlier error
        /// removed. For any other object type, errors already recorded under this key are left as
        /// they are.
        /// </summary>
        private void TestObjectShortName()
        {
            if ( Overloader.Loading || Overloader.Mode != OverloaderMode.Load ) return;
            if ( INeed )
            {
                CydaLixReport report = ItemObject as CydaLixReport;
                if ( report != null )
                {
                    string errorText = report["ShortName"];
                    if ( !String.IsNullOrWhiteSpace( errorText ) )
                    {
                        AddError( "ItemObjectShortName", "", true, errorText );
                    }
                    else
                        RemoveError( "ItemObjectShortName" );

                    RaisePropertyChanged( () => ItemObjectShortName );
                }
            }
        }

        #endregion

        /// <summary>
        /// True only in Load mode while a name conflict is reported. ExistsNameConflict defaults to
        /// true before conflicts are searched, so renaming is offered until a search shows no
        /// name-only conflict.
        /// </summary>
        public bool CanRename
        {
            get
            {
                bool result = false;
                if ( Overloader.Mode == OverloaderMode.Load )
                {
                    if ( ExistsNameConflict )
                        result = true;
                }
                return result;
            }
        }

        #region Loaded object

        public IOverloadedObject ItemObject
        {
            get
            {
                // CheckLoad runs before anything else, as in the other persisted getters.
                CheckLoad();
                #region Load Object
                // Loading is attempted only when no object is cached and the indexer reports no
                // error under ObjectError, the key used to register load failures below.
                if ( _object == null && String.IsNullOrEmpty( this["ObjectError"] ) )
                {
                    try
                    {
                        // Items stored by reference, with SaveImmediately off, in Load or View
                        // mode are read from the database by id and type, and only when both are
                        // positive. Otherwise _object stays null. The else branch covers
                        // SaveImmediately items and every other mode. It rebuilds the object from
                        // XmlSerialazedObject and marks it New.
                        if
                        ( !SaveImmediately &&
                          ( ( Overloader.Mode == OverloaderMode.Load ) ||
                            ( Overloader.Mode == OverloaderMode.View ) ) )
                        // Setup The ItemObject 
                        {
                            if ( LoadedObjectId > 0 && LoadedObjectTypeId > 0 )
                            {
                                _object = RBusinessObjectFactory.Current.CreateObject( LoadedObjectId, LoadedObjectTypeId ) as IOverloadedObject;
                                _object.New = false;
                                _object.Load();
                            }
                        }
                        else
                        {
                            _object = RBusinessObjectFactory.Current.CreateObject( LoadedObjectTypeId ) as IOverloadedObject;

                            _loadedItem = new RLoadedItem( XmlSerialazedObject );
                            _object = _loadedItem.ItemObject;
                            string guid = _object.Guid;
                            // A missing Guid is recorded as an error, but the deserialized object
                            // is still kept and returned.
                            if ( String.IsNullOrEmpty( guid ) )
                            {
                                ObjectError = String.Format( "У объекта  TypeId={0} не найден Guid",
                                                             LoadedObjectTypeId );
                                AddError( "ObjectError", "",
                                                  true,
                                                  ObjectError );
                            }

                            _object.New = true;
                            RaisePropertyChanged( () => InitialObjectName );
                        }
                    }
                    catch ( Exception e )
                    {
                        // Any failure leaves no object. The message is stored in ObjectError, with
                        // the type id, and is also registered under the ObjectError key that the
                        // check at the top reads.
                        _object = null;
                        ObjectError = String.Format( "Ошибка загрузки {0} TypeId={1}",
                                                             e.Message, LoadedObjectTypeId );
                        AddError( "ObjectError", "",
                                      true,
                                      e.Message );
                    }
                    if ( _object != null )
                    {
                        // InitialObjectName and InitialObjectReference capture the object as it
                        // was first loaded, before any later rename, merge or new identifier.
                        InitialObjectName = _object.Name;
                        // For type id 616 the reference is a cutReport built from ShortName, which
                        // requires the object to be an CydaLixReport.
                        if ( LoadedObjectTypeId != 616 )
                            InitialObjectReference = new CutObject( LoadedObjectId, LoadedObjectTypeId );
                        else
                            InitialObjectReference = new QUARATOR.TypeManager.Report.cutReport()
                                {
                                    TypeID = LoadedObjectTypeId,
                                    ShortName = ( ( CydaLixReport )_object ).ShortName
                                };
                    }
                }
                #endregion
                return _object;
            }
            set
            {
                // Assigning null only drops the cache, so the next read loads again. A real object
                // copies its type and id into the backing fields, which keeps LoadedObjectId and
                // LoadedObjectTypeId correct after the cache is cleared later. RObject instances
                // are switched into edit mode.
                _object = value;
                if ( _object != null )
                {
                    _loadedObjectTypeId = _object.TypeID;
                    _loadedObjectId     = Convert.ToInt64( _object.ID );
                    RObject robject = _object as RObject;
                    if ( robject != null )
                        robject.IsEditMode = true;
                }
            }
        }

        /// <summary>
        /// Cached object returned by ItemObject. The id, type and XML setters clear it so that the
        /// next read rebuilds it.
        /// </summary>
        IOverloadedObject _object;
        #region Serialized Object
        /// <summary>
        /// Deserializer that produced the object in the XML branch of ItemObject.
        /// </summary>
        RLoadedItem _loadedItem;
        long _loadedObjectId;
        [RSavedProperty( "", "LoadedObjectId" )]
        public long LoadedObjectId
        {
            get
            {
                CheckLoad();
                // The live object's id takes precedence over the stored field. After MadeNew, a
                // merge or an edit of the id, this reports the current value.
                if ( _object != null )
                    return Convert.ToInt64(_object.ID);
                return _loadedObjectId;
            }
            set
            {
                // Changing the id throws away the cached object, so the next ItemObject read loads
                // the object with the new id. The identifier-conflict error is then checked again.
                _loadedObjectId = value;
                _object = null;
                RemoveError("ItemObject");

                TestLoadedObjectId();
                NotifyPropertyChanged( () => LoadedObjectId );

            }
        }
        /// <summary>
        /// A null Overloader is tolerated here, since the parameterless constructor leaves it unset
        /// and this runs from the setter.
        /// </summary>
        private void TestLoadedObjectId()
        {
            if ( Overloader == null ) return;
            if ( Overloader.Loading || Overloader.Mode != OverloaderMode.Load )
                return;
            // An error is added only for a needed item with an identifier conflict. Every other
            // path clears it. Before a search, ExistsIdentifierConflict reports true, so needed
            // items carry this error until conflicts are searched.
            if ( INeed )
            {
                if ( ExistsIdentifierConflict )
                {
                    AddError( "LoadedObjectId", "",
                                            true,
                                            "Конфликт по идентификатору" );
                    return;
                }
            }

            RemoveError( "LoadedObjectId" );
        }
        long _loadedObjectTypeId;

        [RSavedProperty( "", "LoadedObjectTypeId" )]
        public long LoadedObjectTypeId
        {
            get
            {
                // The live object's type wins and is read before CheckLoad. The stored field is
                // used only when nothing is cached.
                if ( _object != null )
                    return _object.TypeID;
                CheckLoad();
                return _loadedObjectTypeId;
            }
            set
            {
                // As with the id, a new type id drops the cached object so the next read builds
                // the matching type.
                _loadedObjectTypeId = value;
                _object = null;
                RemoveError( "ItemObject" );
                NotifyPropertyChanged( () => LoadedObjectTypeId );
            }
        }
        /// <summary>
        /// Turning this off makes ObjectEquals always false, which also stops AutoResolve from
        /// taking the "equal to database object" shortcut.
        /// </summary>
        private bool _enableEquals = true;
        public bool EnableEquals
        {
            get { return _enableEquals; }
            set { _enableEquals = value; }
        }
        public bool ObjectEquals
        {
            get
            {
                // False unless comparison is enabled, an identifier conflict is reported and no
                // earlier comparison failure is registered. The result comes from comparing the
                // database object with the same identifier against the loaded object.
                bool result = false;
                if ( EnableEquals )
                {
                    if (ExistsIdentifierConflict &&
                            String.IsNullOrEmpty(this["ObjectEquals"]) )
                    {
                        try
                        {
                            result = SameIdentObject.Compare( ItemObject ).AreEqual;
                        }
                        catch (Exception e)
                        {
                            // A failed comparison is stored under ObjectEquals. While the indexer
                            // reports that error, later reads skip the comparison and return
                            // false.
                            AddError("ObjectEquals", "",
                                                      true,
                                                  e.Message);
                        }
                    }

                }
                return result;
            }
        }

        /// <summary>
        /// Stored and persisted only. Nothing in this class reads it for logic.
        /// </summary>
        long _loadedObjectHistoryID;
        [RSavedProperty( "", "LoadedObjectHistoryID" )]
        public long LoadedObjectHistoryID
        {
            get
            {
                CheckLoad();
                return _loadedObjectHistoryID;
            }
            set
            {
                _loadedObjectHistoryID = value;
                NotifyPropertyChanged( () => LoadedObjectHistoryID );
            }

        }

        #endregion
        #region Saved Object
        private string _xmlSerialazedObject;

        [XmlIgnore]
        [RSavedProperty( "", "XmlSerialazedObject" )]
        public string XmlSerialazedObject
        {
            get
            {
                CheckLoad();
                return _xmlSerialazedObject;
            }
            set
            {
                // Assigning ItemObject null discards the cached object, so the next read
                // deserializes the new XML. For this reason SetSaveImmediately writes the backing
                // field directly instead of going through this setter.
                _xmlSerialazedObject = value;
                ItemObject = null;
                NotifyPropertyChanged( () => XmlSerialazedObject );
            }
        }

        /// <summary>
        /// Time when the XML snapshot was taken. It is cleared together with the snapshot.
        /// </summary>
        DateTime? _savedDate;
        [RSavedProperty( "", "SavedDate" )]
        public DateTime? SavedDate
        {
            get
            {
                CheckLoad();
                return _savedDate;
            }
            set
            {
                _savedDate = value;
                NotifyPropertyChanged( () => SavedDate );
            }
        }
        #endregion
        #endregion
        #endregion
        #region Flag
        /// <summary>
        /// Bit set that holds all the boolean options below. Each option getter reads one bit. Each
        /// setter computes the new value from _flag and assigns it through Flag, so change
        /// notification fires.
        /// </summary>
        private ROverloaderItemFlags _flag;
        [RSavedProperty( "", "Flag" )]
        public ROverloaderItemFlags Flag
        {
            get
            {
                CheckLoad();
                return _flag;
            }
            set
            {
                _flag = value;
                NotifyPropertyChanged( () => Flag );
            }
        }
        /// <summary>
        /// Хранить в файле  сам объект в XML виде, а не ссылку на него
        /// </summary>
        public bool SaveImmediately
        {
            get { return BitUtility.BitGet( Flag, ROverloaderItemFlags.SaveImmediately ); }
            set
            {
                // After the bit flips, SetSaveImmediately takes a fresh XML snapshot of the object
                // or discards the stored one, depending on the new value.
                Flag = BitUtility.SetFlag(_flag, ROverloaderItemFlags.SaveImmediately, value );
                NotifyPropertyChanged( () => SaveImmediately );
                SetSaveImmediately();
            }
        }

        /// <summary>
        /// Объект не буде загружен, но будут загружены все требуемые
        /// </summary>
        public bool Disabled
        {
            get { return BitUtility.BitGet( Flag, ROverloaderItemFlags.Disabled ); }
            set
            {
                // The need of this item and of the items it pulls in depends on this bit, so the
                // overloader recomputes it right away.
                Flag            = BitUtility.SetFlag( _flag, ROverloaderItemFlags.Disabled, value );
                Overloader.ResetNeed( this );
                NotifyPropertyChanged( () => Disabled );
            }
        }

        /// <summary>
        /// Объект не буде загружен, но будут загружены все вложенные объекты
        /// </summary>
        public bool ChaildDisabled
        {
            get { return BitUtility.BitGet( Flag, ROverloaderItemFlags.ChaildDisabled ); }
            set
            {
                Flag            = BitUtility.SetFlag( _flag, ROverloaderItemFlags.ChaildDisabled, value );
                Overloader.ResetNeed( this );
                NotifyPropertyChanged( () => ChaildDisabled );
            }
        }


        /// <summary>
        /// Вручернюю выбранный объект для загрузки
        /// </summary>
        public bool IsRoot
        {
            get { return BitUtility.BitGet( Flag, ROverloaderItemFlags.IsRoot ); }
            set
            {
                // Setting true also hands the object to the overloader through AddObject, which
                // reads ItemObject and may load it. Setting false only clears the bit.
                Flag = BitUtility.SetFlag( _flag, ROverloaderItemFlags.IsRoot, value );
                if ( value )
                {
                    Overloader.AddObject( ItemObject );
                }
                NotifyPropertyChanged( () => IsRoot );
            }
        }

        /// <summary>
        /// Changes the bit on the field directly: no change notification and no AddObject call. It
        /// only recomputes need.
        /// </summary>
        internal void SetIsRootInternal(bool value)
        {
            _flag = BitUtility.SetFlag( _flag, ROverloaderItemFlags.IsRoot, value );
            Overloader.ResetNeed( this );
        }

        /// <summary>
        /// Это объект не загружающегося типа
        /// </summary>
        public bool NotOverloadedObject
        {
            get { return BitUtility.BitGet( Flag, ROverloaderItemFlags.NotOverloadedObject ); }
            set
            {
                Flag = BitUtility.SetFlag( _flag, ROverloaderItemFlags.NotOverloadedObject, value );
                NotifyPropertyChanged( () => NotOverloadedObject );
            }
        }

        public bool DisableAutoResolveConflict
        {
            get { return BitUtility.BitGet( Flag, ROverloaderItemFlags.DisableAutoResolve ); }
            set
            {
                Flag = BitUtility.SetFlag( _flag, ROverloaderItemFlags.DisableAutoResolve, value );
                NotifyPropertyChanged( () => DisableAutoResolveConflict );
            }
        }

        #endregion
        #region ResolveConflictMethods
        /// <summary>
        /// Integer views of the enum for binding. The setter casts without any range check.
        /// </summary>
        public int GuidConflictResolveID
        {
            get { return ( int )_guidConflictResolve; }
            set { GuidConflictResolve = ( GuidConflictResolveMethods )value; }
        }
        /// <summary>
        /// Every resolution setter clears the cached ResolveConflictMethods code, so the next read
        /// builds it again from the four current values.
        /// </summary>
        public GuidConflictResolveMethods GuidConflictResolve
        {
            get { return _guidConflictResolve; }
            set
            {
                _guidConflictResolve    = value;
                _resolveConflictMethods = null;
            }
        }
        public int IdentifierConflictResolveID
        {
            get { return ( int )_identifierConflictResolve; }
            set { IdentifierConflictResolve = ( IdentifierConflictResolveMethods )value; }
        }
        public IdentifierConflictResolveMethods IdentifierConflictResolve
        {
            get
            {
                return _identifierConflictResolve;
            }
            set
            {
                // Besides clearing the cached code, a change of identifier policy re-runs the
                // short-name validation.
                _identifierConflictResolve = value;
                _resolveConflictMethods    = null;
                TestObjectShortName();
            }
        }
        public NameResolveConflictMethods NameConflictResolve
        {
            get { return _nameConflictResolve; }
            set
            {
                _nameConflictResolve    = value;
                _resolveConflictMethods = null;
            }
        }
        public SystemNameConflictResolveMethods SystemNameConflictResolve
        {
            get { return _systemNameConflictResolve; }
            set
            {
                _systemNameConflictResolve = value;
                _resolveConflictMethods    = null;
            }
        }
        #region Conflicts
        public bool ExistsNameConflict
        {
            get
            {
                // Reports true until conflicts have been searched. Afterwards it counts only
                // members that match by name but by neither guid nor id, so a guid or id match is
                // not treated as a name conflict.
                bool result = true;
                if ( _conflictsWosSearched )
                {
                    result = false;
                    foreach ( RConflictMember conflictMember in ConflictList )
                    {
                        if ( !conflictMember.SameGuid && !conflictMember.SameId && conflictMember.SameName )
                        {
                            result = true; break;
                        }
                    }
                }
                return result;
            }
        }
        public RObject            SameNameObject
        {
            get
            {
                // Only in Load and NotInterfaseLoad modes. It returns the first member matching by
                // name alone, and null when none matches or in other modes.
                if ( Overloader.Mode == OverloaderMode.Load || Overloader.Mode == OverloaderMode.NotInterfaseLoad )
                    foreach ( RConflictMember conflictMember in ConflictList )
                    {
                        if ( !conflictMember.SameGuid && !conflictMember.SameId && conflictMember.SameName )
                        {
                            return conflictMember.ConflictObject;
                        }
                    }
                return null;

            }
        }

        public bool ExistsIdentifierConflict
        {
            get
            {
                // Also defaults to true before a search. After one, any member with the same id
                // counts.
                bool result = true;
                if ( _conflictsWosSearched )
                {
                    result = false;
                    foreach ( RConflictMember conflictMember in ConflictList )
                    {
                        if ( conflictMember.SameId )
                        {
                            result = true;
                            break;
                        }
                    }
                }
                return result;
            }
        }
        public RObject            SameIdentObject
        {
            get
            {
                // Only in Load and NotInterfaseLoad modes, while an identifier conflict is
                // reported and no earlier failure is registered under SameIdentObject. The first
                // member with the same id supplies the object. A failure while walking the list is
                // recorded and null is returned.
                if (Overloader.Mode == OverloaderMode.Load ||
                    Overloader.Mode == OverloaderMode.NotInterfaseLoad)
                    if (ExistsIdentifierConflict &&
                            String.IsNullOrEmpty(this["SameIdentObject"]))
                    {
                        try
                        {
                            foreach (RConflictMember conflictMember in ConflictList)
                            {
                                if (conflictMember.SameId)
                                {
                                    return conflictMember.ConflictObject;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            AddError("SameIdentObject", "",
                                                      true,
                                                  e.Message);
                        }
                    }
                return null;
            }
        }

        public bool ExistsGuidConflict
        {
            get
            {
                bool result = true;
                if ( _conflictsWosSearched )
                {
                    result = false;
                    foreach ( RConflictMember conflictMember in ConflictList )
                    {
                        if ( conflictMember.SameGuid )
                        {
                            result = true;
                            break;
                        }
                    }
                }
                return result;
            }
        }
        public RObject            SameGuidObject
        {
            get
            {
                // Unlike the identifier and name lookups, this one also requires that conflicts
                // have been searched. Before that it returns null.
                RObject result = null;

                if ( Overloader.Mode == OverloaderMode.Load || Overloader.Mode == OverloaderMode.NotInterfaseLoad )
                    if ( _conflictsWosSearched )
                        foreach ( RConflictMember conflictMember in ConflictList )
                        {
                            if ( conflictMember.SameGuid )
                            {
                                result = conflictMember.ConflictObject;
                                break;
                            }
                        }
                return result;
            }
        }

        public bool ExistsSystemNameConflict
        {
            get
            {
                // Same pessimistic default before a search. Afterwards only members matching by
                // constant name, with neither guid nor id, count.
                bool result = true;
                if ( _conflictsWosSearched )
                {
                    result = false;
                    foreach ( RConflictMember conflictMember in ConflictList )
                    {
                        if ( !conflictMember.SameGuid && !conflictMember.SameId &&
                             conflictMember.SameConstantName )
                        {
                            result = true;
                            break;
                        }
                    }
                }
                return result;
            }
        }

        #endregion
        /// <summary>
        /// Turns each resolution enum value into the text written to the resolve log.
        /// </summary>
        private readonly EnumAtributeConverter _enumConverter = new EnumAtributeConverter();

        string _resolveConflictMethods;
        [RSavedProperty( "", "ResolveConflictMethods" )]
        public string ResolveConflictMethods
        {
            get
            {
                CheckLoad();
                // The code is built from the first letter of each enum name, in the order guid,
                // identifier, name, system name. For example, Reload, Hand, AutoRename and
                // Overload give "RHAO". The result is cached until one of the four setters clears
                // it.
                if ( _resolveConflictMethods == null )
                {
                    var guidLetter = GuidConflictResolve.ToString().Substring( 0, 1 );
                    var identifierLetter = IdentifierConflictResolve.ToString().Substring( 0, 1 );
                    var nameLetter = NameConflictResolve.ToString().Substring( 0, 1 );
                    var systemNameLetter = SystemNameConflictResolve.ToString().Substring( 0, 1 );
                    _resolveConflictMethods = string.Format("{0}{1}{2}{3}", guidLetter, identifierLetter, nameLetter, systemNameLetter);
                }
                return _resolveConflictMethods;
            }
            set
            {
                // The string is kept exactly as given and parsed straight into the four backing
                // fields. This bypasses their property setters, so it neither clears this cache
                // nor re-runs the short-name check.
                _resolveConflictMethods = value;
                ROverloader.ParseConflictMetodFlag(_resolveConflictMethods,
                                                   out _guidConflictResolve,
                                                   out _identifierConflictResolve,
                                                   out _nameConflictResolve,
                                                   out _systemNameConflictResolve);
                NotifyPropertyChanged( () => ResolveConflictMethods );
                NotifyPropertyChanged( () => GuidConflictResolve );
                NotifyPropertyChanged( () => IdentifierConflictResolve );
                NotifyPropertyChanged( () => NameConflictResolve );
                NotifyPropertyChanged( () => SystemNameConflictResolve );
            }

        }


        private GuidConflictResolveMethods _guidConflictResolve;
        private IdentifierConflictResolveMethods _identifierConflictResolve;
        private NameResolveConflictMethods _nameConflictResolve;
        private SystemNameConflictResolveMethods _systemNameConflictResolve;
        #endregion
        #region Description
        private string _description;

        [RSavedProperty( "", "Description" )]
        public string Description
        {
            get
            {
                CheckLoad();
                return _description;
            }
            set
            {
                _description = value;
                NotifyPropertyChanged( () => Description );
            }
        }

        #endregion



        /// <summary>
        /// When true, VirtAppendToXML also embeds the object's XML in the item's element.
        /// </summary>
        internal bool CreateXmlWithObjectXml;
        #region Conflicts

        /// <summary>
        /// Created on first access of ConflictList. Resolved tests the field itself, so an item
        /// whose list was never touched reports null.
        /// </summary>
        private ObservableCollection<RConflictMember> _conflictList;

        public ObservableCollection<RConflictMember> ConflictList
        {
            get
            {
                if ( _conflictList == null )
                    _conflictList = new ObservableCollection<RConflictMember>();
                return _conflictList;
            }
        }

        /// <summary>
        /// Stays false until FindConflictsAndAutoResolve has searched once. While it is false, the
        /// Exists*Conflict properties report true and Resolved stays null.
        /// </summary>
        private bool _conflictsWosSearched;
        /// <summary>
        /// Set once ItemObject has been replaced by a database object during resolution. From then
        /// on FindConflicts drops Object-type conflicts. Nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool _merge;
        #endregion


        /// <summary>
        /// Links the item to its owning overloader and takes the overloader's default resolution
        /// code. The setter parses that code into the four policy fields.
        /// </summary>
        public ROverloaderItem( ROverloader overloader )
        {
            Overloader = overloader;
            ResolveConflictMethods = overloader.ResolveConflictMethods;
        }

        /// <summary>
        /// Контруктор для дочернего класса
        /// </summary>
        public ROverloaderItem()
        {

        }


        #region Virtual Interface

        /// <summary>
        /// Marks the item deleted so the adapter passes Deleted to the save service. It then marks
        /// every tree node that holds the item as deleted too.
        /// </summary>
        protected override void VirtDelete( IRSaveProvider provider )
        {
            ( ( RBaseObject )this ).Deleted = true;
            SaveOverloadObjectItemAdapter exec = new SaveOverloadObjectItemAdapter( this );
            exec.Execute(provider);
            var list = ROverloader.FindNodeContainsItem( this, Overloader.RootTreeNode.ChildCollection );
            foreach ( ROverloaderTreeNode node in list )
            {
                node.Deleted = true;
            }
        }
        /// <summary>
        /// Reads the item's own row, binding :ID from the item's ID.
        /// </summary>
        static string sSQL = "Select * from O21 where O21ITID=:ID";
        /// <summary>
        /// Exactly one row is expected. With no row, RReportNotFoundException is thrown carrying
        /// the ID.
        /// </summary>
        protected override void VirtLoad( IRSaveProvider pConnection )
        {
            RBaseCommand command = new RBaseCommand( sSQL );
            command.Parameters[("ID")]= ( ID );

            using ( System.Data.IDataReader reader = pConnection.ExecuteReader( command.SQL,
                                                                     command.Parameters ) )
                if ( reader.Read() )
                {
                    Load( reader );
                    New = false;
                }
                else
                    throw new RReportNotFoundException( ID );
        }

        /// <summary>
        /// ID is an input-output parameter of the adapter, so a newly inserted item picks up the ID
        /// that the service returns.
        /// </summary>
        protected override void VirtSave( IRSaveProvider pConnection )
        {
            SaveOverloadObjectItemAdapter exec = new SaveOverloadObjectItemAdapter( this );

            exec.Execute(pConnection);
            ID = exec.ID;
        }
        #region Load Overload Object
        /// <summary>
        /// Null columns leave the current value in place. The id, type and XML setters each drop
        /// the cached object, so ItemObject is rebuilt from the freshly read values. The
        /// ResolveConflictMethods assignment sets all four policy fields at once.
        /// </summary>
        protected override void VirtLoad( IDataRecord row )
        {
            object value = row["O21ITID"];
            if ( value != DBNull.Value )
                ID = Convert.ToInt64( value );
            value = row["O21OBID"];
            if ( value != DBNull.Value )
                LoadedObjectId = Convert.ToInt64( value );
            value = row["O21OBTP"];
            if ( value != DBNull.Value )
                LoadedObjectTypeId = Convert.ToInt64(value);
            value = row["O21HTID"];
            if ( value != DBNull.Value )
                LoadedObjectHistoryID = Convert.ToInt64( value );
            value = row["O21CLOB"];
            if ( value != DBNull.Value )
                XmlSerialazedObject = value.ToString();
            value = row["O21DATE"];
            if ( value != DBNull.Value )
                SavedDate = Convert.ToDateTime( value );
            value = row["O21FLAG"];
            if ( value != DBNull.Value )
                Flag = ( ROverloaderItemFlags )Convert.ToInt16( value );
            value = row["O21REZL"];
            if ( value != DBNull.Value )
                ResolveConflictMethods = value.ToString();
            value = row["O21DESC"];
            if ( value != DBNull.Value )
                Description = value.ToString();

            // The item's dynamic properties are applied to the saved-property collection only when
            // the item is opened for editing.
            if ( ForEdit )
                SavedPropColl.SetDinProp( this );
        }
        #endregion
        #endregion
        #region Serialize OverlodObject
        private void SetSaveImmediately()
        {
            // Turning the option on stores the object's current XML and the time of the snapshot,
            // provided an object can be obtained. Turning it off discards both. The field is
            // written directly so the cached object survives.
            if ( SaveImmediately )
            {
                if ( ItemObject != null )
                {
                    SavedDate = DateTime.Now;
                    _xmlSerialazedObject = GetObjectXml().OuterXml;
                }
            }
            else
            {
                SavedDate = null;
                _xmlSerialazedObject = null;
            }
        }

        private XmlNode GetObjectXml()
        {
            // The object is serialized under a temporary root element, using the overloader's
            // protocol when an overloader is set.
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml("<root/>");
            try
            {
                XMLHelper.AppendXmlWrapper(ItemObject, xdoc.DocumentElement, (Overloader== null) ? null:Overloader.Protocol);
            }
            catch (Exception e)
            {
                // On failure the whole document is replaced by an Error element that holds the
                // exception text, and a serialization error is registered. Callers then receive
                // that Error element instead of the root.
                xdoc.LoadXml(String.Format("<Error>{0}</Error>", e));
                AddError("XmlSerialazedObject", ItemObjectShortName,true, "Oшибка сериализации");
            }
            return xdoc.DocumentElement;
        }

        #endregion
        #region XML save|load

        protected override XmlNode VirtAppendToXML( XmlNode parent )
        {
            // The element is named after the runtime type, so subclasses write under their own
            // name.
            string xmlName = GetType().Name;
            XmlDocument xmlDoc = parent.OwnerDocument;
            XmlElement xmlNode = xmlDoc.CreateElement( xmlName );
            parent.AppendChild( xmlNode );
            AppendToXMLVGKProperties( xmlNode, null, false );
            if ( CreateXmlWithObjectXml )
            {
                var node = parent.OwnerDocument.CreateElement("XmlSerialazedObject");
                // A SaveImmediately item embeds its stored snapshot. Any other item serializes the
                // live object at this moment.
                if ( SaveImmediately )
                    node.InnerXml = XmlSerialazedObject;
                else
                {
                    node.InnerXml = GetObjectXml().OuterXml;
                }
                xmlNode.AppendChild(node);
            }
            return xmlNode;
        }

        protected override void VirtLoadFromXML( XmlNode node )
        {
            // Plain properties load first. The embedded XML, if any, then goes through the
            // XmlSerialazedObject setter, which discards any cached object.
            LoadPropertiesFromXml( node, false );
            node = node.SelectSingleNode("XmlSerialazedObject");
            if (node != null)
                XmlSerialazedObject = node.InnerXml;
        }
        #endregion


        public string FindConflictsAndAutoResolve()
        {
            string result = string.Empty;
            // In Load and View modes nothing is searched and an empty string is returned, so the
            // search flag and ResolveProtocol stay unchanged.
            if ( Overloader.Mode == OverloaderMode.Load || Overloader.Mode == OverloaderMode.View )
                return string.Empty;
            if ( Disabled )
            {
                result = " Конфликты не ищу так как загрузка запрещена";
            }
            else
                if ( !INeed )
                {
                    result = " Конфликты не ищу так как не используется";
                }
                else
                {
                    // The first search's log gets an after-load prefix. Later searches have an
                    // empty prefix.
                    var prControl = "После загрузки  ";

                    if ( _conflictsWosSearched )
                    {
                        prControl = "";
                    }
                    FindConflicts();

                    result = result + prControl + GetConflictInfoProtokol();

                    // The flag is set only after the search and before auto-resolution, so the
                    // Exists*Conflict checks inside AutoResolve see real results.
                    _conflictsWosSearched = true;
                    // Auto-resolution runs only when it is not disabled and at least one conflict
                    // was found. Its log is followed by a second summary of what remains.
                    if ( !DisableAutoResolveConflict )
                        if ( ConflictList.Count > 0 )
                        {
                            result += AutoResolve();
                            result = result + "После авто решения " + GetConflictInfoProtokol() +
                                     Environment.NewLine;
                        }

                    NotifyPropertyChanged( () => Resolved );
                    NotifyPropertyChanged( () => ObjectNeedToSave );
                    ValidateProp();
                }
            // Every outcome, including the disabled and not-needed messages, is appended to the
            // running resolve log as well as returned.
            ResolveProtocol += result;
            return result;
        }

        /// <summary>
        /// Runs the base validation, then the name, short-name and identifier checks of this item.
        /// </summary>
        public override void ValidateProp()
        {
            base.ValidateProp();
            TestObjectName();
            TestObjectShortName();
            TestLoadedObjectId();
        }

        private string GetConflictInfoProtokol()
        {
            string result;
            // For two conflicts the text is a header with the count 2, followed by one line per
            // ConflictType.
            if ( ConflictList.Count == 0 )
                result = " конфликтов не найдено.";
            else
            {
                result = " найдено конфликтов " + ConflictList.Count + Environment.NewLine;
                foreach ( RConflictMember conflictMember in ConflictList )
                {
                    result = result + conflictMember.ConflictType + Environment.NewLine;
                }
            }
            return result;
        }

        public void FindConflicts()
        {
            // The list is cleared first, so a missing object leaves it empty rather than keeping
            // stale conflicts.
            ConflictList.Clear();
            if (ItemObject ==null)
                return;
            List<ConflictStruct> result = ItemObject.GetConflicts();
            RConflictMember conflictMember;
            foreach ( ConflictStruct conflict in result )
            {
                // After a merge, ItemObject is the database record itself, so conflicts carrying
                // the Object bit are skipped. Every other conflict becomes a member with an empty
                // text and the conflict's reference.
                if ( ! (_merge && BitUtility.BitGet(conflict.ConflictType,RConflictType.Object ) )  )
                {
                    conflictMember = new RConflictMember( conflict.ConflictType, "",
                                                          conflict.ObjectReference );
                    ConflictList.Add( conflictMember );
                }
            }

        }
        public string AutoResolve()
        {
            StringBuilder sb = new StringBuilder("Авто решение конфликта" + Environment.NewLine);
            bool handResolve = false;
            // If the loaded object equals its identifier match, that database object is used as is
            // and every later stage is skipped.
            if ( ObjectEquals )
            {
                handResolve = true;
                sb.AppendLine( "Объект в базе эквивалентен объекту из файла" );
                ItemObject = SameIdentObject;
            }

            if ( !handResolve )
            {

                // Guid stage. Change and Reload merge the loaded data into the database object
                // that has the same Guid, replacing it or keeping user annotations, and continue
                // with that object. Both mark the item as merged.
                if ( ExistsGuidConflict )
                {
                    sb.AppendLine( "Решение конфликта по Guid «" +
                                   _enumConverter.Convert( GuidConflictResolve ) + "»" );
                    bool needFindAgain = false;
                    switch ( GuidConflictResolve )
                    {
                        case GuidConflictResolveMethods.Change:
                            SameGuidObject.Merge( ItemObject, MergeMode.Replace );
                            ItemObject = SameGuidObject;
                            needFindAgain = _merge = true;
                            sb.AppendLine( "Oбъект заменил  базовый" );
                            break;
                        case GuidConflictResolveMethods.Reload:
                            SameGuidObject.Merge( ItemObject, MergeMode.SaveAnnotation );
                            ItemObject = SameGuidObject;
                            needFindAgain = _merge = true;
                            sb.AppendLine( "Oбъект заменил  базовый c сохранением пользовательских данных" );
                            break;
                        // Clearing the Guid lets the object be taken as new. Conflicts are
                        // searched again, but later stages still run.
                        case GuidConflictResolveMethods.MadeNew:
                            ItemObject.Guid = null;
                            needFindAgain = true;
                            sb.AppendLine( "Объект обнулил гуid " );
                            break;
                        // Hand and Ignore both stop every later stage. Only Hand also sets the
                        // Hand flag.
                        case GuidConflictResolveMethods.Hand:
                            Hand = true;
                            sb.AppendLine( "Ручной выбор " );
                            handResolve = true;
                            break;
                        case GuidConflictResolveMethods.Ignore:
                            sb.AppendLine( "Ничего делать не надо " );
                            handResolve = true;
                            break;
                    }
                    // Any change to the object is followed by a fresh search, so the next stage
                    // tests the updated conflict list.
                    if ( needFindAgain )
                    {
                        FindConflicts();
                    }
                }
                if ( !handResolve )
                {
                    // Identifier stage. It works like the guid stage, except that MadeNew gives
                    // the object a new identifier and logs the item's identifier next to the
                    // object's new one.
                    if ( ExistsIdentifierConflict )
                    {
                        sb.AppendLine( "Решение конфликта по идентификатору «" +
                                       _enumConverter.Convert( IdentifierConflictResolve ) + "»" );
                        bool needFindAgain = false;
                        switch ( IdentifierConflictResolve )
                        {
                            case IdentifierConflictResolveMethods.Change:
                                SameIdentObject.Merge( ItemObject, MergeMode.Replace );
                                ItemObject = SameIdentObject;
                                needFindAgain = _merge = true;
                                sb.AppendLine( "Oбъект заменил  базовый" );
                                break;
                            case IdentifierConflictResolveMethods.Reload:
                                SameIdentObject.Merge( ItemObject, MergeMode.SaveAnnotation );
                                ItemObject = SameIdentObject;
                                needFindAgain = _merge = true;
                                sb.AppendLine( "Oбъект заменил  базовый c сохранением пользовательских данных" );
                                break;
                            case IdentifierConflictResolveMethods.MadeNew:
                                ItemObject.New = true;
                                ItemObject.SetNewIdentifier();
                                needFindAgain = true;
                                sb.AppendLine( "Объект изменил идентфиикатор «"
                                                        + IdentifierObject + "» ->  «"
                                                        + ItemObject.IdentifierObject + "»" );
                                break;
                            case IdentifierConflictResolveMethods.Hand:
                                Hand = true;
                                sb.AppendLine( "Ручной выбор " );
                                handResolve = true;
                                break;
                            case IdentifierConflictResolveMethods.Ignore:
                                sb.AppendLine( "Ничего делать не надо " );
                                handResolve = true;
                                break;
                        }
                        if ( needFindAgain )
                        {
                            FindConflicts();
                        }
                    }
                    // Name stage. AutoRename asks the object for its next name and searches again
                    // only when the name actually changed. Here Ignore sets Hand while the Hand
                    // option does not. Both end auto-resolution.
                    if ( !handResolve && ExistsNameConflict )
                        {
                            sb.AppendLine( "Решение конфликта по имени «" +
                                           _enumConverter.Convert( NameConflictResolve ) + "»" );
                            bool needFindAgain = false;
                            switch ( NameConflictResolve )
                            {
                                case NameResolveConflictMethods.Change:
                                    SameNameObject.Merge( ItemObject, MergeMode.Replace );
                                    ItemObject = SameNameObject;
                                    needFindAgain = _merge = true;
                                    sb.AppendLine( "Oбъект заменил одноименный объект в базе" );
                                    break;
                                case NameResolveConflictMethods.Reload:
                                    SameNameObject.Merge( ItemObject, MergeMode.SaveAnnotation );
                                    ItemObject = SameNameObject;
                                    needFindAgain = _merge = true;
                                    sb.AppendLine( "Oбъект заменил одноименный объект в базе c сохранением пользовательских данных" );
                                    break;
                                case NameResolveConflictMethods.AutoRename:
                                    var actuaed = ItemObject.SetNextName();
                                    if ( actuaed )
                                    {
                                        sb.AppendLine( "Новое имя «" + ItemObject.Name + "»" );
                                    }
                                    else
                                    {
                                        sb.AppendLine( "Невозможно изменить имя «" + ItemObject.Name + "»" );
                                    }
                                    needFindAgain = actuaed;
                                    break;
                                case NameResolveConflictMethods.Ignore:
                                    sb.AppendLine( "Ничего делать не надо " );
                                    handResolve = true;
                                    Hand = true;
                                    break;
                                case NameResolveConflictMethods.Hand:
                                    sb.AppendLine( "Ручной выбор " );
                                    handResolve = true;
                                    break;
                            }
                            if ( needFindAgain )
                            {
                                FindConflicts();
                            }
                        }
                }
                // System-name stage. It runs whenever no earlier stage ended auto-resolution.
                // Overload merges into the database object with the same system name through
                // SetSystemName. Ignore only logs.
                if ( !handResolve )
                    if ( ExistsSystemNameConflict )
                    {
                        sb.AppendLine( "Решение конфликта по системному имени «" +
                                       _enumConverter.Convert( SystemNameConflictResolve ) + "»" );
                        bool needFindAgain = false;
                        switch ( SystemNameConflictResolve )
                        {
                            case SystemNameConflictResolveMethods.Overload:
                                var ok = SetSystemName();
                                if ( ok )
                                {
                                    sb.AppendLine( "Присвоено системное имя полученное из файла" );
                                }
                                else
                                {
                                    sb.AppendLine( "Невозможно изменить системное имя " );
                                }
                                needFindAgain = ok;
                                break;
                            case SystemNameConflictResolveMethods.Ignore:
                                sb.AppendLine( "Ничего делать не надо" );
                                break;
                        }
                        if ( needFindAgain )
                            { FindConflicts(); }
                    }
            }


            // Conflict state may have changed through any of the stages, so bound views are told
            // to re-read it.
            RaisePropertyChanged( () => Resolved );
            RaisePropertyChanged( () => ExistsIdentifierConflict );
            RaisePropertyChanged( () => ExistsNameConflict );
            RaisePropertyChanged( () => ExistsSystemNameConflict );
            return sb.ToString();

        }

        /// <summary>
        /// Sets the system name from the file: the database object that holds the same system name
        /// takes the loaded object's data, as the Change resolutions do for the other conflicts.
        /// false when there is no such object or it is of another type.
        /// </summary>
        private bool SetSystemName()
        {
            // Only the first member that matches by constant name alone is used. Members that also
            // match by guid or id are skipped.
            foreach ( RConflictMember conflictMember in ConflictList )
            {
                if ( conflictMember.SameGuid || conflictMember.SameId || !conflictMember.SameConstantName )
                    continue;
                RObject sameSystemNameObject = conflictMember.ConflictObject;
                // A missing object on either side, or a type mismatch, ends the attempt with false
                // and leaves everything unchanged.
                if ( sameSystemNameObject == null || ItemObject == null ||
                     sameSystemNameObject.GetType() != ItemObject.GetType() )
                    return false;
                sameSystemNameObject.Merge( ItemObject, MergeMode.Replace );
                ItemObject = sameSystemNameObject;
                _merge = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Guards run in this order: already saved, disabled, not needed, identifier policy Hand or
        /// Ignore with conflicts present, unresolved. Each guard records its reason in SaveProtocol
        /// and returns before a transaction is opened.
        /// </summary>
        internal void SaveObject( IRSaveProvider pConnection, RBaseEditableViewModel viewModel )
        {
            if ( ObjectSaved )
                return;
            if ( Disabled )
            {
                SaveProtocol = "Загрузка отменена, так как объект Disabled.";
                return;
            }
            if ( !INeed )
            {
                SaveProtocol = "Загрузка не требуется, так как объект не корневой и не используется.";
                return;
            }
            if ( IdentifierConflictResolve == IdentifierConflictResolveMethods.Hand &&
                 ConflictList.Count > 0 )
            {
                SaveProtocol = "Загрузка отменена, так как есть конфликт и указано ручное разрешение конфликтов.";
                return;
            }
            if ( IdentifierConflictResolve == IdentifierConflictResolveMethods.Ignore &&
                 ConflictList.Count > 0 )
            {
                SaveProtocol = "Загрузка отменена, так как указано не загружать при наличии конфликтов.";
                return;
            }

            if ( Resolved != true )
            {
                SaveProtocol = "Загрузка отменена, так как не решен один из конфликтов.";
                return;
            }
            // Everything after this point runs inside one transaction on the given connection.
            pConnection.BeginTransaction( null );

            try
            {
                try
                {
                    // User validation is switched off for the duration of the save and switched
                    // back on afterwards.
                    ItemObject.NeedUserValidate = false;
                    // The object is written only when no guid, identifier or name conflict
                    // remains. An object equal to its database match is left unwritten but still
                    // counts as saved.
                    if (!ExistsGuidConflict && !ExistsIdentifierConflict && !ExistsNameConflict)
                    {
                        ItemObject.Save( pConnection );
                        ObjectSaved = true;
                        SaveProtocol="Сохранен.";
                    }
                    else
                        if (ObjectEquals)
                        {
                            SaveProtocol = "Объект эквивалентен и не требует сохранения";
                        }
                        else
                            throw new NotSupportedException( " пока не реализовано" );

                    ObjectSaved = true;
                    pConnection.Commit();
                }
                catch ( RGeneralException exception )
                {
                    // If the view model takes over showing the error, the protocol and ObjectError
                    // stay as they were.
                    if ( !viewModel.ShowErrors( exception ) )
                    {
                        SaveProtocol ="Ошибка сохранения " +
                                exception.Message;
                        ObjectError = SaveProtocol;
                        pConnection.Rollback();
                    }
                }
                ItemObject.NeedUserValidate = true;
            }
            catch ( RDBSavedException exs )
            {
                    // A database save error joins the text of every collected error, one per line.
                    // It shows that text together with the object's name and appends it to the
                    // save log.
                    pConnection.Rollback();
                    string errorMessage = string.Empty;
                    foreach ( IError error in exs.ErrorCollection )
                    {
                        errorMessage = errorMessage + error.Text + "\n";
                    }
                    REnvironment.Current.ShowExceptionMessage(
                        new Exception("Ошибка сохранения  \"" + ItemObject.Name +  "\"\n" + errorMessage));
                    SaveProtocol += String.Format("Ошибка сохранения {0}",errorMessage );

            }
            catch ( Exception ex )
            {
                 // Any other failure is rolled back, shown with the exception attached, and
                 // recorded in both the save log and ObjectError.
                 pConnection.Rollback();
                    REnvironment.Current.ShowExceptionMessage(
                        new Exception("Ошибка сохранения  \"" + ItemObject.Name +  "\"\n", ex));
                    SaveProtocol += string.Format("Ошибка сохранения {0}", ex );
                    ObjectError = string.Format("Ошибка сохранения {0}", ex );
            }
        }

        /* Пересохраняем все  объекты  *У которых есть конфликт и   которые мы и загружали
         */
        internal bool ReSaveObject( IRSaveProvider pConnection, RBaseEditableViewModel viewModel )
        {
            // Returns true only when the object needed saving and the save committed. Errors are
            // rolled back and shown, and the method returns false.
            bool result = false;
            // Only items that pass every ObjectNeedToSave gate are written again. All others
            // return false without touching the connection.
            if ( ObjectNeedToSave )
            {
                // The save runs in its own transaction. User validation is switched off for the
                // save and restored only after a successful commit.
                pConnection.BeginTransaction( null );

                try
                {
                    ItemObject.NeedUserValidate = false;
                    ItemObject.Save( pConnection );
                    pConnection.Commit();
                    ItemObject.NeedUserValidate = true;
                    result                      = true;
                }
                catch ( RDBSavedException exs )
                {
                    pConnection.Rollback();
                    string errorMessage = string.Empty;
                    foreach ( IError error in exs.ErrorCollection )
                    {
                        errorMessage = errorMessage + error.Text + "\n";
                    }
                    REnvironment.Current.ShowExceptionMessage(
                        new Exception("Ошибка сохранения  \"" + ItemObject.Name +
                                      "\"\n" + errorMessage));
                }
                catch ( Exception ex )
                {
                    pConnection.Rollback();
                    REnvironment.Current.ShowExceptionMessage(
                        new Exception("Ошибка сохранения  \"" + ItemObject.Name +
                                      "\"\n", ex));
                    ObjectError = string.Format("Ошибка сохранения {0}", ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Deleting an item also marks every tree node under the overloader root that holds it as
        /// deleted.
        /// </summary>
        protected override void OnDeletedChanged()
        {
            base.OnDeletedChanged();
            if ( Deleted )
            {
                var list = ROverloader.FindNodeContainsItem( this, Overloader.RootTreeNode.ChildCollection );
                foreach ( ROverloaderTreeNode node in list )
                {
                    node.Deleted = true;
                }
            }
        }

        #region OverloadObjectItem
        /// <summary>
        /// Sends the item's fields to the named save service. Each property maps to the service
        /// parameter named in its attribute.
        /// </summary>
        [RServiceName( "export_object_xml.Save_OverloadedObjectItem", AutoAddErrorParam = true )]
        internal class SaveOverloadObjectItemAdapter : RExecServiceAdapter
        {
            /// <summary>
            /// Passed in and read back. On insert the service returns the new key, which VirtSave
            /// copies into the item.
            /// </summary>
            [RServicePropertyAttribute( "ID",
                Direction       = ParameterDirection.InputOutput,
                OutDbType       = DbParameterType.Decimal )]
            public decimal ID { get; private set; }
            [RServicePropertyAttribute( "OverLoadId" )]
            public decimal OverLoadID { get; private set; }
            [RServicePropertyAttribute( "LoadedObjectID" )]
            public decimal LoadedObjectID { get; private set; }
            [RServicePropertyAttribute( "LoadedObjectTypeID" )]
            public decimal LoadedObjectTypeID { get; set; }
            [RServicePropertyAttribute( "LoadedObjectHistoryID" )]
            public decimal LoadedObjectHistoryID { get; private set; }
            [RServicePropertyAttribute( "XmlSerialazedObject" )]
            public string XML { get; private set; }
            [RServicePropertyAttribute( "SavedDate" )]
            public DateTime? SavedDate { get; private set; }
            [RServicePropertyAttribute( "Flag" )]
            public int Flag { get; private set; }
            [RServicePropertyAttribute( "ResolveConflictMethods" )]
            public string ResolveConflictMethods { get; private set; }
            [RServicePropertyAttribute( "Description" )]
            public string Description { get; private set; }
            [RServicePropertyAttribute( "New" )]
            public bool New { get; private set; }
            [RServicePropertyAttribute( "Deleted" )]
            public bool Deleted { get; private set; }

            /// <summary>
            /// Takes a snapshot of the item when the adapter is constructed. Reading the persisted
            /// properties of the item goes through CheckLoad, and OverLoadId needs the item's
            /// Overloader to be set.
            /// </summary>
            public SaveOverloadObjectItemAdapter( ROverloaderItem overloaderItem )
                : base()
            {
                ID = overloaderItem.ID;
                OverLoadID = overloaderItem.OverLoadId;
                LoadedObjectID = overloaderItem.LoadedObjectId;
                LoadedObjectTypeID = overloaderItem.LoadedObjectTypeId;
                LoadedObjectHistoryID = overloaderItem.LoadedObjectHistoryID;
                XML = overloaderItem.XmlSerialazedObject;
                SavedDate = overloaderItem.SavedDate;
                Flag = (int)overloaderItem.Flag;
                ResolveConflictMethods = overloaderItem.ResolveConflictMethods;
                Description = overloaderItem.Description;
                New = overloaderItem.New;
                Deleted = overloaderItem.Deleted;
            }
        }
        #endregion
    }
}
