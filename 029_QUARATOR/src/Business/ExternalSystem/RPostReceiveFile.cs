/*
 * Holds one received-file record, loaded by ID through FILE_RECEIVE.GetReceiveFileRecord and saved
 * through FILE_RECEIVE.SaveReceiveFileRecord, with the attributes mapping each property to its
 * column and procedure parameter. The stored getters call CheckLoad before returning their field,
 * so the first read of any of them goes through VirtLoad. FileType and ShortFileName are computed
 * from the loaded values and are never stored. A missing row reaches callers as
 * RPostReceiveFileNotFountException rather than RDBNotFoundException.
 */
using System.IO;
using QUARATOR.Common;
using QUARATOR.ExternalSystem;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Record of a file received through the post exchange, as FILE_RECEIVE.CreateReceiveFileRecord
    /// creates it: the file's full name, its exchange file type and the sender.
    /// </summary>
    [RLoadProcedure("FILE_RECEIVE.GetReceiveFileRecord", AutoAddErrorParam = false)]
    [RSavedProcedure("FILE_RECEIVE.SaveReceiveFileRecord", CallLoad = false)]
    [RSavedClassProperty("FRID", "p_nFRID", "ID")]
    [RSavedClassProperty("STAT", "p_nSTAT", "ApplicationStateID")]
    public class RPostReceiveFile : RBusinessObject
    {
        /// <summary>
        /// Состояния записи о файле
        /// </summary>
        public enum RApplicationStateID
        {
            NotSended = 0,
            ReadyToSend = 1,
            Error = 2,
            Declined = 3
        }

        private string name;
        private decimal? senderID;
        private decimal? fileFormatID;
        private string fileTypeCode;

        public RPostReceiveFile(decimal id)
            : base(id)
        {
        }

        /// <summary>
        /// Полное имя файла
        /// </summary>
        [RSavedProperty("FNAM", "p_sFNAM")]
        public string Name
        {
            // Reads go through CheckLoad and writes do not; among the stored properties only Name
            // raises a change notification.
            get { CheckLoad(); return name; }
            set { name = value; NotifyPropertyChanged(() => Name); }
        }

        /// <summary>
        /// Имя файла без каталога
        /// </summary>
        public string ShortFileName
        {
            // A null or empty name is returned as it is; otherwise only the last path part is
            // kept, so a Name of C:\in\a.xml gives a.xml.
            get { return string.IsNullOrEmpty(Name) ? Name : Path.GetFileName(Name); }
        }

        /// <summary>
        /// Отправитель файла
        /// </summary>
        [RSavedProperty("P033", "p_nP033", SavedDirection = System.Data.ParameterDirection.Input)]
        public decimal? SenderID
        {
            // The parameter is Input only, so the save procedure receives the sender but nothing
            // is read back into it; FileFormatID and FileTypeCode are mapped the same way.
            get { CheckLoad(); return senderID; }
            set { senderID = value; }
        }

        [RSavedProperty("EFTP", "p_nEFTP", SavedDirection = System.Data.ParameterDirection.Input)]
        public decimal? FileFormatID
        {
            get { CheckLoad(); return fileFormatID; }
            set { fileFormatID = value; }
        }

        [RSavedProperty("FLTP", "p_sFLTP", SavedDirection = System.Data.ParameterDirection.Input)]
        public string FileTypeCode
        {
            get { CheckLoad(); return fileTypeCode; }
            set { fileTypeCode = value; }
        }

        /// <summary>
        /// Вид обмена файла
        /// </summary>
        public RExchangeFileTypeSetting FileType
        {
            get
            {
                // Without a format ID there is no file type. With one, the setting is looked up by
                // the format ID together with FileTypeCode, which may itself be null.
                return FileFormatID == null ? null : RExchangeFileTypeSettingCollectionPull.GetExchangeFileType(FileFormatID.Value, FileTypeCode);
            }
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            try
            {
                base.VirtLoad(pConnection);
            }
            catch (RDBNotFoundException)
            {
                // The record's ID goes into the message; any other load exception passes through
                // unchanged.
                throw new RPostReceiveFileNotFountException("Не найдена запись о принятом файле ИД=" + ID);
            }
        }
    }

    public class RPostReceiveFileNotFountException : RGeneralException
    {
        public RPostReceiveFileNotFountException(string text)
            : base(text)
        {
        }
    }
}
