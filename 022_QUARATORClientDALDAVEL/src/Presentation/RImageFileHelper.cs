/*
 * Keeps the working state of a document's attached image files and turns each file's state into
 * what a save needs. AddFile, ReplaceFile and DeleteFile set a file's ApplicationState.
 * PrepareToSave then maps New, Updated and Deleted to Added, Replaced or a deleted flag. In Edit
 * mode it does this only when no acceptance is required; in Controller mode it follows the
 * decision kept for each file in ControllerActionList. Validate adds errors to the caller's
 * collection for oversized new files in Edit mode and for undecided changes in Controller mode.
 * Three lazily created dictionaries keyed by file hold the shown image, the controller decision
 * and a changed mark, and CheckChanges uses the first and third to write edited new images back
 * into the file body as JPEG bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.XamlControls.Controls.Imaging;
using System.Linq;
using System.Data;
using System.Windows;
using QUARATOR.Business.BankOperation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;


namespace QUARATOR.Client.DALDAVEL.Presentation
{
    public class RImageFileHelper : RBaseObject
    {
        /// <summary>
        /// Every value is assigned through its property, so building the helper also raises a
        /// change notification for each setting.
        /// </summary>
        public RImageFileHelper(ImageFilesWorkModes workMode, Boolean isReadOnly, IExternalSystem externalSystem, Boolean needAcceptToNewFiles, DirectoryInfo loadDirectory, 
             Decimal? fileMaxSize, string availableFileExtensions, Boolean showOnlyActualFiles)
        {
            WorkMode = workMode;
            IsReadOnly = isReadOnly;
            ExternalSystem = externalSystem;
            NeedAcceptToNewFiles = needAcceptToNewFiles;
            LoadDirectory = loadDirectory;
            FileMaxSize = fileMaxSize;
            AvailableFileExtensions = availableFileExtensions;
            ShowOnlyActualFiles = showOnlyActualFiles;
        }

        private IExternalSystem externalSystem;
        private Boolean showOnlyActualFiles;
        private ImageFilesWorkModes workMode;
        private Boolean needAcceptToNewFiles;
        /// <summary>
        /// Not given by the constructor, so it starts false; nothing in this class writes it.
        /// </summary>
        private Boolean isFilesChanged;
        private DirectoryInfo loadDirectory;
        /// <summary>
        /// Compared with a file body's length in bytes by Validate; null, zero or a negative value
        /// turns the size check off.
        /// </summary>
        private Decimal? fileMaxSize;
        private string availableFileExtensions;
        private Boolean isReadOnly;

        Dictionary<RFileObject, OriginalBitmapImage> imageList;
        Dictionary<RFileObject, ControllerDocAttachedFilesAction> controllerActionList;
        Dictionary<RFileObject, Boolean> changedImageList;

        public Boolean IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly=value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }
        public IExternalSystem ExternalSystem
        {
            get { return externalSystem; }
            set
            {
                externalSystem = value;
                RaisePropertyChanged(() => ExternalSystem);
            }
        }
        /// <summary>
        /// When true, PrepareToSave leaves the Edit and Approve state changes undone. The Cancel
        /// rollback in Controller mode does not check it.
        /// </summary>
        public Boolean HasExternalSystem
        {
            get { return ExternalSystem != null; }
        }
        public Boolean ShowOnlyActualFiles
        {
            get { return showOnlyActualFiles; }
            set
            {
                showOnlyActualFiles=value;
                RaisePropertyChanged(() => ShowOnlyActualFiles);
            }
        }
        public ImageFilesWorkModes WorkMode
        {
            get { return workMode; }
            set
            {
                workMode=value;
                RaisePropertyChanged(() => WorkMode);
            }
        }
        public Boolean IsFilesChanged
        {
            get { return isFilesChanged; }
            set
            {
                isFilesChanged=value;
                RaisePropertyChanged(() => IsFilesChanged);
            }
        }
        public Boolean NeedAcceptToNewFiles
        {
            get { return needAcceptToNewFiles; }
            set
            {
                needAcceptToNewFiles=value;
                RaisePropertyChanged(() => NeedAcceptToNewFiles);
            }
        }
        public DirectoryInfo LoadDirectory
        {
            get { return loadDirectory; }
            set
            {
                loadDirectory=value;
                RaisePropertyChanged(() => LoadDirectory);
            }
        }
        public Decimal? FileMaxSize
        {
            get { return fileMaxSize; }
            set
            {
                fileMaxSize=value;
                RaisePropertyChanged(() => FileMaxSize);
            }
        }
        public string AvailableFileExtensions
        {
            get { return availableFileExtensions; }
            set
            {
                availableFileExtensions=value;
                RaisePropertyChanged(() => AvailableFileExtensions);
            }
        }
        /// <summary>
        /// Created on first read, so callers always get a dictionary and fill it directly; with no
        /// setter, the instance is never swapped.
        /// </summary>
        public Dictionary<RFileObject, OriginalBitmapImage> ImageList
        {
            get
            {
                if (imageList==null)
                {
                    imageList=new Dictionary<RFileObject, OriginalBitmapImage>();
                }
                return imageList;
            }
        }
		public Dictionary<RFileObject, ControllerDocAttachedFilesAction> ControllerActionList
		{
            get
            {
                if (controllerActionList==null)
                {
                    controllerActionList=new Dictionary<RFileObject, ControllerDocAttachedFilesAction>();
                }
                return controllerActionList;
            }
		}
		public Dictionary<RFileObject, Boolean> ChangedImageList
		{
            get
            {
                if (changedImageList==null)
                {
                    changedImageList=new Dictionary<RFileObject, Boolean>();
                }
                return changedImageList;
            }
		}

        /// <summary>
        /// A mode other than Edit or Controller changes nothing. Example: an Updated file with no
        /// external system gets its link made NotActive, with the end date set to the database
        /// date, and the file itself becomes Replaced.
        /// </summary>
        public void PrepareToSave(ROwnerFileObjectCollection attachedFiles)
        {
            if (WorkMode==Presentation.ImageFilesWorkModes.Edit)
            {
                // When new files need acceptance, Edit mode leaves every state as it is, so New
                // files stay New.
                if (!NeedAcceptToNewFiles)
                {
                    foreach (RFileObject fo in attachedFiles)
                    {
                        if (fo.ApplicationState==RFileObjectStates.New)
                        {
                            //фиктивные id надо заменить рабочими иначе сервер не даст сохранить
                            if (!HasExternalSystem)
                            {
                                fo.ApplicationState=RFileObjectStates.Added;
                            }
                        }
                        else if (fo.ApplicationState==RFileObjectStates.Deleted)
                        {
                            //пометка на удаление
                            if (!HasExternalSystem)  //если не было связи - все удаляем
                            {
                                fo.Deleted=true;    
                            }
                        }
                        else if (fo.ApplicationState==RFileObjectStates.Updated)
                        {
                            if (!HasExternalSystem)
                            {
                                //для этого контрагента/документа/... и для такого-то файла уже есть обязательная связь с таким-то типом
                                //Значит меняем файл в ЭТОЙ связи таким-то типом и делаем его новым. Чтоб при следующем сохранении сделалась новая связь
                                RObjectLink rlol=(RObjectLink)fo.Link;
                                rlol.ApplicationState=RTypicalLinkMemberState.NotActive;
                                // The end date comes from the database system date held in the
                                // preferences, not the local clock.
                                rlol.EndDate=QUARATOR.Common.REnvironment.Current.SystemPreferences.DBSysdate;
                                fo.ApplicationState=RFileObjectStates.Replaced;
                            }
                        }
                    }
                }
            }
            else if (WorkMode==Presentation.ImageFilesWorkModes.Controller)
            {
                // A file whose decision is None matches neither branch and keeps its state, which
                // Validate reports beforehand.
                foreach (RFileObject fo in attachedFiles)
                {
                    ControllerDocAttachedFilesAction ca=GetControllerAction(fo);
                    if (ca==ControllerDocAttachedFilesAction.Approve)
                    {
                        if (fo.ApplicationState==RFileObjectStates.New)
                        {
                            //фиктивные id надо заменить рабочими иначе сервер не даст сохранить
                            if (!HasExternalSystem)
                            {
                                fo.ApplicationState=RFileObjectStates.Added;
                            }
                        }
                        else if (fo.ApplicationState==RFileObjectStates.Updated)
                        {
                            if (!HasExternalSystem)
                            {
                                //для этого контрагента/документа/... и для такого-то файла уже есть обязательная связь с таким-то типом
                                //Значит меняем файл в ЭТОЙ связи таким-то типом и делаем его новым. Чтоб при следующем сохранении сделалась новая связь
                                RObjectLink rlol=(RObjectLink)fo.Link;
                                rlol.ApplicationState=RTypicalLinkMemberState.NotActive;
                                rlol.EndDate=QUARATOR.Common.REnvironment.Current.SystemPreferences.DBSysdate;
                                fo.ApplicationState=RFileObjectStates.Replaced;
                            }
                        }
                        else if (fo.ApplicationState==RFileObjectStates.Deleted)
                        {
                            //пометка на удаление
                            if (!HasExternalSystem)  //если не было связи - все удаляем
                            {
                                fo.Deleted=true;
                            }
                        }
                    }
                    else if (ca==ControllerDocAttachedFilesAction.Cancel)
                    {
                        //откатываем на предыдущее состояние (в принципе они и не поменялись или не поменялись на сервере)
                        if (fo.ApplicationState==RFileObjectStates.New)
                        {
                            // A cancelled new file stays in the collection but is flagged deleted
                            // rather than being removed.
                            fo.Deleted=true;
                        }
                        else if (fo.ApplicationState==RFileObjectStates.Updated)
                        {
                            // Updated and Deleted files return to Added, undoing the pending
                            // change without touching the link.
                            fo.ApplicationState=RFileObjectStates.Added;
                        }
                        else if (fo.ApplicationState==RFileObjectStates.Deleted)
                        {
                            fo.ApplicationState=RFileObjectStates.Added;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs only in Edit mode and prompts once per matching file. The Boolean value of each
        /// ChangedImageList entry is not read, so having a key is enough to be checked.
        /// </summary>
        public void CheckChanges()
        {
            if (WorkMode==Presentation.ImageFilesWorkModes.Edit)
            {
                //проверка на изменения изначальной картинки. В этом режиме вне вью редакторить же не будут
                foreach (KeyValuePair<RFileObject, Boolean> kvp in ChangedImageList)
                {
                    if (kvp.Key.New&&!kvp.Key.Deleted)   //для старых проверять не будем т.к. тогда будет криво поставляться конвертер с другим типом 
                    {   //можно установить маркер, но не будем т.к. это происходит при сохранении, проверяем только новые
                        // Only files flagged New, not deleted, and still in state Added or New are
                        // offered; a stored file being replaced is skipped.
                        if (kvp.Key.ApplicationState==RFileObjectStates.Added||kvp.Key.ApplicationState==RFileObjectStates.New)
                        {
                            if (MessageBox.Show("Изображение "+kvp.Key.Name+" было изменено. Применить изменения?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question)==MessageBoxResult.Yes)
                            {
                                // Null when no image is kept for the file, and then the body stays
                                // as loaded.
                                BitmapImage im=GetCurrentImage(kvp.Key);
                                if (im!=null)
                                {
                                    SetBodyFromImage(kvp.Key, im);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Problems are added to err, not thrown, so one call can report several files.
        /// </summary>
        public void Validate(ROwnerFileObjectCollection attachedFiles, RErrorCollection err)
        {
            if (WorkMode==Presentation.ImageFilesWorkModes.Edit)
            {
                foreach (RFileObject fo in attachedFiles)
                {
                    if (fo.NeedToSave)
                    {
                        // Example: with FileMaxSize 1048576, a new file of 2000000 bytes that
                        // needs saving gets an error, and a 500000 byte file passes.
                        if (FileMaxSize!=null&&FileMaxSize>0)
                        {
                            if (!fo.Deleted)
                            {
                                if (fo.ApplicationState==RFileObjectStates.New||fo.ApplicationState==RFileObjectStates.Added)
                                {
                                    if (fo.BytesBody.Length>FileMaxSize)
                                    {
                                        // The limit is shown cast to uint, so any fraction is
                                        // dropped from the text: 1000.5 appears as 1000.
                                        err.Add(new RError("размер изображения "+fo.Name+" ("+fo.BytesBody.Length.ToString()+") больше допустимого ("+((uint)FileMaxSize.Value).ToString()+")"));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (WorkMode==Presentation.ImageFilesWorkModes.Controller)
            {
                // Each New, Deleted or Updated file needs a decision; Added files and files in
                // other states need none.
                foreach (RFileObject fo in attachedFiles)
                {
                    //нужно проконтролировать действия над файлами
                    if ((fo.ApplicationState==RFileObjectStates.New) || (fo.ApplicationState==RFileObjectStates.Deleted) || (fo.ApplicationState==RFileObjectStates.Updated))
                    {
                        if (GetControllerAction(fo)==ControllerDocAttachedFilesAction.None)
                        {
                            err.Add(new RError("не проведен контроль для действия с изображением "+fo.Name));
                        }
                    }
                }
            }
        }
		
		/// <summary>
		/// A null file or a file with no entry gives None. Validate treats None as an undecided
		/// change and PrepareToSave leaves such a file alone.
		/// </summary>
		public ControllerDocAttachedFilesAction GetControllerAction(RFileObject file)
		{
            ControllerDocAttachedFilesAction result=ControllerDocAttachedFilesAction.None;
            if (file!=null)
            {
                if (!ControllerActionList.TryGetValue(file, out result))
                {
                    // On a miss, TryGetValue leaves the enum's default value, which need not be
                    // None, so None is set explicitly.
                    result=ControllerDocAttachedFilesAction.None;
                }
            }
            return result;
		}
		
        /// <summary>
        /// Records the controller's decision on a file; the view's decision column reads the list
        /// again.
        /// </summary>
        public void SetControllerAction(RFileObject file, ControllerDocAttachedFilesAction action)
        {
            // The indexer overwrites any earlier decision for the same file, and a null file
            // throws because Dictionary rejects null keys.
            ControllerActionList[file] = action;
            // The notification names the whole dictionary, since entries change in place and the
            // property itself keeps the same instance.
            RaisePropertyChanged(() => ControllerActionList);
        }

        /// <summary>
        /// Adds the file read from disk to a document's files as a new one, which PrepareToSave
        /// makes Added.
        /// </summary>
        public RFileObject AddFile(ROwnerFileObjectCollection attachedFiles, string fileName)
        {
            // Both the New flag and the New state are set. CheckChanges tests the flag together
            // with the state, and Validate and PrepareToSave test only the state.
            RFileObject file = new RFileObject { New = true };
            file.LoadFile(fileName);
            file.ApplicationState = RFileObjectStates.New;
            attachedFiles.Add(file);
            return file;
        }

        /// <summary>
        /// Adds the file read from disk in place of a document's file: a new file is dropped, a
        /// stored one becomes Updated, whose link PrepareToSave closes.
        /// </summary>
        public RFileObject ReplaceFile(ROwnerFileObjectCollection attachedFiles, RFileObject file, string fileName)
        {
            // The replacement is added before the old file is handled, so the collection briefly
            // holds both, and a stored old file stays in it as Updated.
            RFileObject replacement = AddFile(attachedFiles, fileName);
            if (file.ApplicationState == RFileObjectStates.New)
                attachedFiles.Remove(file);
            else
                file.ApplicationState = RFileObjectStates.Updated;
            return replacement;
        }

        /// <summary>
        /// A new file is dropped; a stored one becomes Deleted, which PrepareToSave marks deleted.
        /// </summary>
        public void DeleteFile(ROwnerFileObjectCollection attachedFiles, RFileObject file)
        {
            // A New file is removed outright, so PrepareToSave never sees it; any other state is
            // left for PrepareToSave to turn into a deleted flag.
            if (file.ApplicationState == RFileObjectStates.New)
                attachedFiles.Remove(file);
            else
                file.ApplicationState = RFileObjectStates.Deleted;
        }

        /// <summary>
        /// Returns null both when the file has no entry and when its entry holds null.
        /// </summary>
        public BitmapImage GetCurrentImage(RFileObject fo)
        {
            OriginalBitmapImage oldImage=null;
            if (!ImageList.TryGetValue(fo, out oldImage))
            {
                oldImage=null;
            }
            if (oldImage==null)
            {
                return null;
            }
            else
            {
                return oldImage.Image;
            }
        }
        /// <summary>
        /// Whatever format the file had, its body becomes JPEG data, since GetImageBytes always
        /// encodes JPEG.
        /// </summary>
        public void SetBodyFromImage(RFileObject fo, BitmapImage image)
        {
            byte[] res=GetImageBytes(image);
            fo.SetPlaintBody(Encoding.Default.GetString(res));
        }
        public byte[] GetImageBytes(BitmapImage image)
        {
            byte[] result=null;

            // A single frame is encoded with the encoder's default settings.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));

            using (System.IO.MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                // ToArray copies the encoded bytes out before the stream is disposed at the end of
                // the using block.
                result=stream.ToArray();
            }
            return result;

        }
    }
}
