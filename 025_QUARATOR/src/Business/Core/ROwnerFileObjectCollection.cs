/*
 * A collection of file objects attached to one owner object. It is filled either from the owner's
 * already loaded links of the attached-files typical link, or through the read procedure named in
 * the attribute, whose parameters come from the properties marked with service names. Save stamps
 * new files with the script state's operation and phase, saves them through the base collection,
 * and then adds or removes owner-to-file links through a link service. MakeLinksOnSaveOwner
 * instead puts link objects into the owner's own link collection, so they are saved with the
 * owner. A presentation delegate set on the collection is passed to every file, both when it is
 * assigned and again after Load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.Core.Schemas;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Core
{
    [RReadCollection("FILE_IN_CLOB.GetObjectFilesByLinks_CRS", AutoAddErrorParam = false, Method = RReadMethod.Procedure, ColID = "i26strf")]
    public class ROwnerFileObjectCollection : RObjectCollection<RFileObject>
    {
       #region fields
        /// <summary>
        /// Owner used for the link services in Save and for the ID parameters. When it is null,
        /// Save skips the linking step.
        /// </summary>
        private RObject owner;
        private IScriptState scriptState;
        private RFileObject.DefineFilePresentationByExtensionDelegate definePresentationDelegate;
        /// <summary>
        /// Null until CanOwnerTypeHaveFiles is first read. After that the result is cached for the
        /// life of the collection.
        /// </summary>
        private bool? canOwnerTypeHaveFiles;
        /// <summary>
        /// New files that MakeLinksOnSaveOwner has already linked, so that repeated calls do not
        /// create a second link for the same new file.
        /// </summary>
        private List<RFileObject> addedNewFiles = new List<RFileObject>();
        #endregion

        #region ctor
        public ROwnerFileObjectCollection() { }

        public ROwnerFileObjectCollection(RObject owner) : this(owner, true) { }

        /// <summary>
        /// Owner must be non-null because its link collection is read at once. If the
        /// attached-files typical link is not loaded, the collection stays empty. With onlyActual
        /// true, only links in the ACTUAL state are taken; with false, links in every state are
        /// taken.
        /// </summary>
        public ROwnerFileObjectCollection(RObject owner, bool onlyActual)
        {
            Owner = owner;
            QUARATOR.Business.TypeManager.ITypicalLink objAttachedFilesTypicalLink = QUARATOR.Business.TypeManager.RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(QUARATOR.Business.TypeManager.StandardTypicalLink.AttachedFiles);

            //типовая связь не загружена
            if (objAttachedFilesTypicalLink == null)
                return;

            //сделано через запрос т.к. связи списка не загружены
            RObjectLinkCollection objLinkCollection = new RObjectLinkCollection(Owner.ObjectLinkCollection.Where(entry => entry.TypicalLinkMember.TypicalLink.ID == objAttachedFilesTypicalLink.ID && (onlyActual && entry.ApplicationState == QUARATOR.Business.TypeManager.RTypicalLinkMemberState.ACTUAL || !onlyActual)));

            // Link members that are not file objects are skipped. Each file that is kept gets the
            // owner and its own link assigned before it is added.
            foreach (RObjectLink objLink in objLinkCollection)
            {
                RFileObject objRFile = objLink.Member as RFileObject;
                if (objRFile != null)
                {
                    objRFile.CurrentOwner = Owner ;
                    objRFile.Link = objLink;
                    Add(objRFile);
                }
            }
        }

        public ROwnerFileObjectCollection(IEnumerable<RFileObject> coll) : base(coll) { }
        #endregion

        #region properties
        /// <summary>
        /// Владелец коллекции
        /// </summary>
        public RObject Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// ID владельца
        /// </summary>
        [RServiceProperty("p_ObjectID")]
        private decimal OwnerID
        {
            get
            {
                // The cast reads owner.ID directly, so this throws if no owner has been set.
                return (decimal)owner.ID;
            }
        }

        public IScriptState ScriptState
        {
            get { return scriptState; }
            set { scriptState = value; }
        }

        /// <summary>
        /// ID типа владельца
        /// </summary>
        [RServiceProperty("p_ObjectTypeID")]
        private decimal OwnerTypeID
        {
            get
            {
                return (decimal)owner.TypeID;
            }
        }
        
        /// <summary>
        /// Write-only. The value is applied to the files present now and remembered, so Load can
        /// apply it to files read later.
        /// </summary>
        public RFileObject.DefineFilePresentationByExtensionDelegate DefinePresentationDelegate
        {
            set
            {
                definePresentationDelegate = value;
                foreach (RFileObject file in Items)
                {
                    file.DefinePresentationDelegate = definePresentationDelegate;
                }
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// New, not-deleted files get the operation and phase IDs before base.Save, so those values
        /// are saved with them. This happens only when a script state is set.
        /// </summary>
        public override void Save(QUARATOR.Common.IRSaveProvider provider)
        {
            if (scriptState != null)
            {
                foreach (IBaseObject obj in this)
                {
                    var file = obj as RFileObject;
                    if (file.New && !file.Deleted)
                    {
                        file.CreateOperationID = scriptState.OPID;
                        file.CreatePhaseID = (decimal)scriptState.PHID;
                    }
                }
            }
         
            base.Save(provider);

            // Linking runs after the files themselves are saved, on the same provider. A new file
            // gets a link and an existing deleted file loses its link. A file that is both new and
            // deleted gets neither.
            if (owner != null)
            {
                foreach (IBaseObject obj in this)
                {
                    RFileObject file = obj as RFileObject;
                    if (file.New && !file.Deleted)
                        AddLink(file, provider);
                    if (!file.New && file.Deleted)
                        DeleteLink(file, provider);
                }
            }

        }

        private void DeleteLink(RFileObject file, IRSaveProvider provider)
        {
            // The delete action removes the owner-to-file link, not the file record.
            QUARATOR.Common.Internal.Service.RLinkFileToObjectService serivice = new QUARATOR.Common.Internal.Service.RLinkFileToObjectService(owner, file, QUARATOR.Common.Internal.Service.RLinkFileToObjectService.RLinkFileActions.DeleteLinkAction);
            serivice.Execute(provider);
        }


        private void AddLink(RFileObject file, IRSaveProvider provider)
        {
            QUARATOR.Common.Internal.Service.RLinkFileToObjectService serivice = new QUARATOR.Common.Internal.Service.RLinkFileToObjectService(owner, file, QUARATOR.Common.Internal.Service.RLinkFileToObjectService.RLinkFileActions.AddLinkAction);
            serivice.Execute(provider);
        }

        /// <summary>
        /// The delegate is applied only when one was set before Load. Otherwise the files keep
        /// whatever the base load gave them.
        /// </summary>
        public override void Load()
        {
            base.Load();
            if (definePresentationDelegate != null)
            {
                foreach (IBaseObject obj in this)
                {
                    RFileObject file = obj as RFileObject;
                    file.DefinePresentationDelegate = definePresentationDelegate;
                }

            }
        }

        public RFileObject Find(IObjectReference p_objFile)
        {
            RFileObject objFile;

            try
            {
                // A match needs both ID and TypeID to be equal. First throws when nothing matches,
                // and the catch turns that, or any other exception, into a null result.
                objFile = this.First(p => p.ID == p_objFile.ID && p.TypeID == p_objFile.TypeID);
            }
            catch
            {
                return null;
            }
            return objFile;
        }

        /// <summary>
        /// Создать связи для добавленных файлов при сохранении владельца         
        /// </summary>
        /// <param name="nLinkID"></param>
        /// <param name="user"></param>
        public void MakeLinksOnSaveOwner(int nLinkID, QUARATOR.Business.BankTopology.IUser user)
        {
            // The typical link member is looked up once by nLinkID and reused for every link
            // created below.
            QUARATOR.Business.TypeManager.RTypicalLinkMember mbrTypicalLinkMember = RBusinessObjectFactory.Current.GetObject((decimal)nLinkID, typeof(QUARATOR.Business.TypeManager.RTypicalLinkMember)) as QUARATOR.Business.TypeManager.RTypicalLinkMember;
            if (Count > 0)
            {
                foreach (RFileObject file in this)
                {
                    // Because && binds tighter than ||, a link is created when either the file is
                    // new and not yet recorded, or the owner has no nLinkID link to it. For
                    // example, an existing file that already has that link is skipped, while an
                    // existing file without it gets a new ACTUAL link.
                    if (file.New && addedNewFiles.Where(p => p == file).FirstOrDefault() == null || Owner.ObjectLinkCollection.FindLink((decimal)nLinkID, file) == null)
                    {
                        RObjectLink link = new RObjectLink();
                        link.Create(mbrTypicalLinkMember, Owner, new QUARATOR.Business.TypeManager.RTypicalLinkRole(), file, new QUARATOR.Business.TypeManager.RTypicalLinkRole(), null, null, user, "", QUARATOR.Business.TypeManager.RTypicalLinkMemberState.ACTUAL);

                        Owner.ObjectLinkCollection.Add(link);
                        if (file.New)
                        {
                            addedNewFiles.Add(file);
                        }
                    }
                }
                // Owner links with typical link ID 157 whose member is not in this collection are
                // marked deleted. Because this sits inside the Count check, emptying the
                // collection marks nothing.
                foreach (RObjectLink link in Owner.ObjectLinkCollection.Where(link => link.TypicalLink.ID == 157))
                {
                    if (Find(link.Member) == null)
                    {
                        link.Deleted = true;
                    }
                }
            }
        }

        /// <summary>
        /// это свойство нужно для отрисовки списка файлов в форме списка файлов
        /// от него зависит видимость контрола управления
        /// </summary>
        public bool CanOwnerTypeHaveFiles
        {
            get
            {
                if (!canOwnerTypeHaveFiles.HasValue)
                {
                    // The result is true when the attached-files typical link has at least one
                    // member for the owner's type with the given argument. Owner must be set
                    // before the first read.
                    canOwnerTypeHaveFiles = QUARATOR.Business.TypeManager.RTypicalLinkCollectionPull.GetTypicalLinkMembers(QUARATOR.Business.TypeManager.StandardTypicalLink.AttachedFiles, Owner.TypeID, 128).Count > 0;
                }
                return canOwnerTypeHaveFiles.Value;
            }
        }
        #endregion
    }
}
