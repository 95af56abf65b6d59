/*
 * Holds one sent-file record, loaded by ID through FILE_SEND.GetSendFileRecord. The class declares
 * no save procedure, and the only write shown is SaveFileName, which passes the ID and Name to
 * FILE_SEND.SetSendFileName through RSetSendFileNameService. Stored getters call CheckLoad first,
 * so the first read triggers VirtLoad. VirtLoad turns a missing row into
 * RPostSendFileNotFountException.
 */
using QUARATOR.Common;
using QUARATOR.ExternalSystem;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Record of a file sent through the post exchange, as FILE_SEND.CreateSendFileRecord creates
    /// it: the file's name, its exchange file type and the receiver.
    /// </summary>
    [RLoadProcedure("FILE_SEND.GetSendFileRecord", AutoAddErrorParam = false)]
    [RSavedClassProperty("FSID", "p_nFSID", "ID")]
    public class RPostSendFile : RBusinessObject
    {
        private string name;
        private decimal? receiverID;
        private decimal? fileFormatID;
        private string fileTypeCode;

        public RPostSendFile(decimal id)
            : base(id)
        {
        }

        /// <summary>
        /// Имя файла (полное, либо имя в каталоге получателя)
        /// </summary>
        [RSavedProperty("FNAM", "p_sFNAM")]
        public string Name
        {
            get { CheckLoad(); return name; }
            set { name = value; NotifyPropertyChanged(() => Name); }
        }

        /// <summary>
        /// Получатель файла
        /// </summary>
        [RSavedProperty("MBID", "p_nMBID")]
        public decimal? ReceiverID
        {
            // Like FileFormatID and FileTypeCode, the setter neither loads the record nor raises a
            // change notification; only Name notifies.
            get { CheckLoad(); return receiverID; }
            set { receiverID = value; }
        }

        [RSavedProperty("EFTP", "p_nEFTP")]
        public decimal? FileFormatID
        {
            get { CheckLoad(); return fileFormatID; }
            set { fileFormatID = value; }
        }

        [RSavedProperty("FLTP", "p_sFLTP")]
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
                // Null when there is no format ID; otherwise the setting is resolved from the
                // format ID and FileTypeCode in the same way as for received files.
                return FileFormatID == null ? null : RExchangeFileTypeSettingCollectionPull.GetExchangeFileType(FileFormatID.Value, FileTypeCode);
            }
        }

        /// <summary>
        /// Записывает в базу имя файла
        /// </summary>
        public void SaveFileName(IRSaveProvider provider)
        {
            // Reading Name calls CheckLoad, so an unloaded record is loaded before the name is
            // written. Only the ID and the name reach the database here; other changed properties
            // are not sent.
            new RSetSendFileNameService(ID, Name).Execute(provider);
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            try
            {
                base.VirtLoad(pConnection);
            }
            catch (RDBNotFoundException)
            {
                // Only the not-found case is translated, with the record ID in the message; other
                // load errors pass through.
                throw new RPostSendFileNotFountException("Не найдена запись об отправляемом файле ИД=" + ID);
            }
        }
    }

    public class RPostSendFileNotFountException : RGeneralException
    {
        public RPostSendFileNotFountException(string text)
            : base(text)
        {
        }
    }

    /// <summary>
    /// Сервис записи имени отправляемого файла
    /// </summary>
    [RServiceName("FILE_SEND.SetSendFileName", AutoAddErrorParam = true)]
    internal class RSetSendFileNameService : RExecServiceAdapter
    {
        /// <summary>
        /// Both values are captured at construction, so a later change to the record's Name is not
        /// seen by this instance.
        /// </summary>
        public RSetSendFileNameService(decimal id, string name)
        {
            FSID = id;
            FNAM = name;
        }

        [RServiceProperty("p_nFSID")]
        public decimal FSID { get; private set; }

        [RServiceProperty("p_sFNAM")]
        public string FNAM { get; private set; }
    }
}
