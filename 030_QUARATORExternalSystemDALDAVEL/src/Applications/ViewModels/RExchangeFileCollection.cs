/*
 * Holds the view-model rows for exchange files and the helpers that turn a set of rows into report
 * parameters. RReceivingExchangeFile pairs a file-type setting or a sluice member with a sender
 * and a receiver, plus the file or files found for them. RReceivingExchangeFileCollection adds a
 * numbered marking order and lookup by format, file type and sender, and it builds the MBID, EFTP
 * and FNAM parameter strings. RSendingFileInfoCollection and RSendingFileInfo describe a read of
 * files prepared for sending, parameterised by a file-type setting and an operation id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using QUARATOR.Common;
using QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI;
using System.IO;
using QUARATOR.Core;
using QUARATOR.Activity.Concrete.Windows;
using QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI.RExchangeFileService;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ExternalSystem.DALDAVEL.Directories;
using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class RReceivingExchangeFile : RBaseObject
    {
        /// <summary>
        /// receiveFile holds the single file given to some constructors. receiveFiles collects
        /// several files, as ProcessScanFile and AddUniqueFiles fill it, and is created lazily by
        /// its property.
        /// </summary>
        private FileInfo receiveFile;
        private List<FileInfo> receiveFiles;
        private RExchangeFileTypeSetting fileTypeSetting;
        private RObject sender;
        private bool isMark;
        /// <summary>
        /// The row's position in the marking order kept by RReceivingExchangeFileCollection; null
        /// while the row is unmarked.
        /// </summary>
        private int? markNumber = null;
        private RExchangeFileStates state;
        private RFileSluiceMember sluiceMember;
		private RObject receiver;

        public RReceivingExchangeFile(FileInfo file, RExchangeFileTypeSetting fileType, decimal senderID, string senderName)
            : this(fileType, senderID, senderName)
        {
            ReceiveFile = file;
        }

        /// <summary>
        /// Every other constructor chains to this one, so each row starts with a new Sender and a
        /// new Receiver. Sender.TypeID is 0 here until a chained constructor sets it from the
        /// file-type or sluice setting.
        /// </summary>
        public RReceivingExchangeFile(decimal senderID, string senderName)
        {
            ReceiveFile = null;
            // Reading ReceiveFiles creates its empty list here.
            ReceiveFiles.Clear();
            Sender = new RObject(true);
            Sender.ID = senderID;
            Sender.TypeID = 0;
            Sender.Name = senderName;
            SluiceMember = null;
            FileTypeSetting = null;
			Receiver = new RObject(true);
        }
		
        /// <summary>
        /// This form sets the receiver's id and name and leaves the sender name empty.
        /// Receiver.TypeID comes from the file-type setting through the chained constructor.
        /// </summary>
        public RReceivingExchangeFile(RExchangeFileTypeSetting fileType, decimal senderID, decimal receiverID, string receiverName)
            : this(fileType, senderID, String.Empty)
        {
		   Receiver.ID = receiverID;
		   Receiver.Name = receiverName;
		}

        /// <summary>
        /// fileType must not be null, because its ContragentTypeID is read and cast to long. The
        /// receiver gets the same type as the sender.
        /// </summary>
        public RReceivingExchangeFile(RExchangeFileTypeSetting fileType, decimal senderID, string senderName)
            : this(senderID, senderName)
        {
            FileTypeSetting = fileType;
            Sender.TypeID = (long)FileTypeSetting.ContragentTypeID;
			Receiver.TypeID = Sender.TypeID;
        }

        /// <summary>
        /// The sender type comes from the sluice's standard file setting. In this form
        /// FileTypeSetting stays null and Receiver.TypeID is not set.
        /// </summary>
        public RReceivingExchangeFile(FileInfo file, RFileSluiceMember sluiceMember, decimal senderID, string senderName)
            : this(senderID, senderName)
        {
            ReceiveFile = file;
            SluiceMember = sluiceMember;
            Sender.TypeID = (long)SluiceMember.Sluice.StandardFile.ContragentTypeID;
        }

        public FileInfo ReceiveFile
        {
            get
            {
                return receiveFile;
            }
            set
            {
                receiveFile = value;
                RaisePropertyChanged(() => ReceiveFile);
            }
        }

        public List<FileInfo> ReceiveFiles
        {
            get
            {
                if (receiveFiles == null)
                {
                    receiveFiles = new List<FileInfo>();
                }
                return receiveFiles;
            }
            set
            {
                receiveFiles = value;
                RaisePropertyChanged(() => ReceiveFiles);                
            }
        }

        public RExchangeFileTypeSetting FileTypeSetting
        {
            get
            {
                return fileTypeSetting;
            }
            set
            {
                fileTypeSetting = value;
                RaisePropertyChanged(() => FileTypeSetting);         
            }
        }

        public RObject Sender
        {
            get
            {
                return sender;
            }
            set
            {
                sender = value;
                RaisePropertyChanged(() => Sender);
            }
        }

        public bool IsMark
        {
            get
            {
                return isMark;
            }
            set
            {
                isMark = value;
                RaisePropertyChanged(() => IsMark);
            }
        }

        public int? MarkNumber
        {
            get
            {
                return markNumber;
            }
            set
            {
                markNumber = value;
                RaisePropertyChanged(() => MarkNumber);
            }
        }

        public RExchangeFileStates State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                RaisePropertyChanged(() => State);
            }
        }

        public RFileSluiceMember SluiceMember
        {
            get
            {
                return sluiceMember;
            }
            set
            {
                sluiceMember = value;
                RaisePropertyChanged(() => SluiceMember);
            }
        }

        public RObject Receiver
        {
            get
            {
                return receiver;
            }
            set
            {
                receiver = value;
                RaisePropertyChanged(() => Receiver);
            }
        }
			

        /// <summary>
        /// Joins the names in ReceiveFiles with commas; for example, a.txt and b.txt give
        /// "a.txt,b.txt". It is empty when the list is empty, and ReceiveFile is not included.
        /// </summary>
        public string ReceiveFilesToString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (FileInfo f in ReceiveFiles)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(f.Name);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Appends the files whose Name is not already in ReceiveFiles. Example: if a.txt is held,
        /// adding a.txt and c.txt appends only c.txt. Only names are compared, so same-named files
        /// from different directories count as duplicates.
        /// </summary>
        public void AddUniqueFiles(List<FileInfo> files)
        {
            var list = files.Where(file => ReceiveFiles.All(receivedFile => file.Name != receivedFile.Name));
            ReceiveFiles.AddRange(list);
        }
    }

    public class RReceivingExchangeFileCollection : RBaseObjectCollection<RReceivingExchangeFile>
    {
        /// <summary>
        /// The highest mark number handed out so far. SetAsMarked and SetAsNonMarked keep the
        /// marked rows numbered 1 to lastMarkNumber in marking order.
        /// </summary>
        private int lastMarkNumber;

        public RReceivingExchangeFileCollection() { }

        /// <summary>
        /// Resets the mark counter together with the rows, so numbering starts again at 1. This
        /// method hides the base Clear, so a call made through a base-class reference does not
        /// reset the counter.
        /// </summary>
        public void Clear()
        {
            lastMarkNumber = 0;
            base.Clear();
        }

        /// <summary>
        /// Puts the row at the end of the marking order by giving it the next number.
        /// </summary>
        public void SetAsMarked(RReceivingExchangeFile row)
        {
            row.IsMark = true;
            lastMarkNumber++;
            row.MarkNumber = lastMarkNumber;
        }

        /// <summary>
        /// Takes the row out of the marking order and closes the gap. Example: with marks 1, 2, 3
        /// and 4, unmarking the row numbered 2 turns 3 and 4 into 2 and 3, and lastMarkNumber drops
        /// to 3. The row must be marked, since a null MarkNumber makes the int cast throw.
        /// </summary>
        public void SetAsNonMarked(RReceivingExchangeFile row)
        {
            // Numbers are shifted in ascending order, so each lookup of i still finds the row
            // first numbered i. The row being unmarked keeps its lower number until after the loop
            // and is never matched.
            for (int i = (int)row.MarkNumber+1; i <= lastMarkNumber; i++)
            {
                RReceivingExchangeFile value = getByMarkNumber(i);
                if (value != null)
                {
                    value.MarkNumber = value.MarkNumber - 1;
                }
            }
            lastMarkNumber--;
            row.MarkNumber = null;
            row.IsMark = false;
        }

        /// <summary>
        /// Returns the first row with the given mark number, or null if there is none.
        /// </summary>
        private RReceivingExchangeFile getByMarkNumber(int markNumber)
        {
            var v = from t in this
                    where (t.MarkNumber == markNumber) & (t.MarkNumber != null)
                    select t;
            return v.FirstOrDefault();
        }

        /// <summary>
        /// Matches format id, file type and sender id, and returns the first match or null. Every
        /// row in the collection needs a FileTypeSetting, because it is read for each row compared.
        /// </summary>
        public RReceivingExchangeFile Find(RExchangeFileTypeSetting fileType, decimal senderID)
        {
            var v = from p in this
                    where p.FileTypeSetting.FileFormatID == fileType.FileFormatID &&
                          p.FileTypeSetting.FileType == fileType.FileType &&
                          p.Sender.ID == senderID
                   select p;
            return v.FirstOrDefault();
        }

        /// <summary>
        /// Same as the overload above, with the receiver id also required to match.
        /// </summary>
        public RReceivingExchangeFile Find(RExchangeFileTypeSetting fileType, decimal senderID, decimal receiverID)
        {
            var v = from p in this
                    where p.FileTypeSetting.FileFormatID == fileType.FileFormatID &&
                          p.FileTypeSetting.FileType == fileType.FileType &&
                          p.Sender.ID == senderID &&
						  p.Receiver.ID == receiverID
                    select p;
            return v.FirstOrDefault();
        }

        /// <summary>
        /// Writes value to sb unless usedValues already holds it; usedValues acts as the set of
        /// values written so far. The comma test uses usedValues.Count, not sb.Length, so a prefix
        /// such as "MBID=" is not followed by a comma. Example: after "MBID=", the values 5, 7 and
        /// 5 give "MBID=5,7".
        /// </summary>
        public static void AddParamValue(StringBuilder sb, Dictionary<string, string> usedValues, string value)
        {
            string usedValue;
            if (!usedValues.TryGetValue(value, out usedValue))
            {
                if (usedValues.Count > 0)
                {
                    sb.Append(",");
                }
                sb.Append(value);
                usedValues.Add(value, value);
            }
        }

        /// <summary>
        /// Puts the separator before text unless sb is empty. Example: with '¤', appending "a" then
        /// "b" gives "a¤b".
        /// </summary>
        public static void AppendSeparator(StringBuilder sb, string text, char separator)
        {
            if (sb.Length > 0)
            {
                sb.Append(separator);
            }
            sb.Append(text);
        }

        /// <summary>
        /// Builds three strings of the form NAME=v1,v2, each value listed once in the order first
        /// seen. For an empty list all three outputs are empty strings with no prefix. Sender and
        /// format ids are cast to int before formatting.
        /// </summary>
        public static void GetReportParameters(List<RReceivingExchangeFile> list, out string mbidString, out string eftpString, out string fnamString)
        {
            StringBuilder mbid = new StringBuilder();
            StringBuilder eftp = new StringBuilder();
            StringBuilder fnam = new StringBuilder();
            if (list.Count > 0)
            {
                mbid.Append("MBID=");
                eftp.Append("EFTP=");
                fnam.Append("FNAM=");
                Dictionary<string, string> mbids = new Dictionary<string, string>();
                Dictionary<string, string> eftps = new Dictionary<string, string>();
                Dictionary<string, string> fnams = new Dictionary<string, string>();
                foreach (RReceivingExchangeFile row in list)
                {
                    AddParamValue(mbid, mbids, ((int)row.Sender.ID).ToString());
                    bool addedConvertedType = false;
                    // && binds tighter than ||. The bank lookup therefore runs for every
                    // CorporateBank setting, and for FileSystem settings only when their config
                    // directory is DirMAIL_SOURCE.
                    if ((row.FileTypeSetting.ContragentType == RExchangeFileTypeContragentType.CorporateBank) ||
                        (row.FileTypeSetting.ContragentType == RExchangeFileTypeContragentType.FileSystem) && (row.FileTypeSetting.ConfigDirectoryName == "DirMAIL_SOURCE")
                        )
                    {
                        //выпонить проверку, одинаковы ли на текущих настройках AuthorizationExchangeFormat и ClearingExchangeFormat,
                        //если не равны, добавить оба кода в параметр EFTP
                        try
                        {
                            // Loads the external system for the sender. If both its authorization
                            // and clearing formats are set and their ids differ, both ids go into
                            // EFTP instead of the row's own format id. If the load throws, the
                            // error is dropped and the row's FileFormatID is used.
                            RExternalSystem authClearBanks = new RExternalSystem();
                            authClearBanks.ID = row.Sender.ID;
                            authClearBanks.Load();
                            if (authClearBanks.AuthorizationExchangeFormat != null && authClearBanks.ClearingExchangeFormat!=null &&
                                authClearBanks.AuthorizationExchangeFormat.ID != authClearBanks.ClearingExchangeFormat.ID)
                            {
                                AddParamValue(eftp, eftps, authClearBanks.AuthorizationExchangeFormat.ID.ToString());
                                AddParamValue(eftp, eftps, authClearBanks.ClearingExchangeFormat.ID.ToString());
                                addedConvertedType = true;
                            }
                        }
                        catch
                        {
                        }
                    } 
                    if (!addedConvertedType)
                    {
                        AddParamValue(eftp, eftps, ((int)row.FileTypeSetting.FileFormatID).ToString());
                    }
                    // FNAM takes every name in ReceiveFiles and falls back to the single
                    // ReceiveFile when the list is empty. A row with neither adds no name.
                    if (row.ReceiveFiles.Count > 0)
                    {
                        foreach (FileInfo f in row.ReceiveFiles)
                        {
                            AddParamValue(fnam, fnams, f.Name);
                        }
                    }
                    else
                    {
                        if (row.ReceiveFile != null)
                        {
                            AddParamValue(fnam, fnams, row.ReceiveFile.Name);
                        }
                    }
                }
            }
            mbidString = mbid.ToString();
            eftpString = eftp.ToString();
            fnamString = fnam.ToString();
        }
    }


    /// <summary>
    /// The private properties below supply the values named in their RServiceProperty attributes.
    /// They derive them from FileSetting and ScriptState, so FileSetting must be set before they
    /// are read.
    /// </summary>
    [RReadCollection("FILE_SEND.GetPreparedToSendFiles_CRS")]
    class RSendingFileInfoCollection : RBaseObjectCollection<RSendingFileInfo>
    {
        public RSendingFileInfoCollection(RExchangeFileTypeSetting fileSetting, IScriptState scriptState)
        {
            FileSetting = fileSetting;
            ScriptState = scriptState;
        }

        [RNonServiceProperty]
        public RExchangeFileTypeSetting FileSetting { get; set; }

        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        [RServiceProperty("p_nEFTP")]
        private decimal? Eftp
        {
            get
            {
                return FileSetting.FileFormatID;
            }
        }

        [RServiceProperty("p_sFLTP")]
        private string Fltp
        {
            get
            {
                return FileSetting.FileType;
            }
        }

        [RServiceProperty("p_nOPIDForFiles")]
        private decimal? Opid
        {
            get
            {
                // Without a script state the operation id is null, and no exception is raised.
                if (ScriptState == null)
                {
                    return null;
                }
                return ScriptState.OPID;
            }
        }

        //Получить список форматов файлов, связанных с операцией
        public static List<decimal> GetFileIDsByOperation(IScriptState ScriptState)
        {
            // Returns the S04FSID values joined to the operation through N02, skipping NULLs.
            // ScriptState must not be null, because its OPID is read directly. The data reader is
            // disposed by the using block.
            RBaseCommand command = new RBaseCommand("SELECT S04FSID FROM N02, S04 WHERE N02OPID = :OPID AND S04FSID = N02SEID");
            command.Parameters.Add("OPID", ScriptState.OPID);
            List<decimal> list = new List<decimal>();
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    object value = reader["S04FSID"];
                    if (value != DBNull.Value)
                    {
                        list.Add(Convert.ToDecimal(value));
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Each property is tagged with a column name; note that mbid is stored in Receiver and mmbn in
    /// ReceiverName.
    /// </summary>
    class RSendingFileInfo : RBaseObject
    {

        public RSendingFileInfo() { }
		
		#region Properties

        [RSavedProperty("eftp")]
        public decimal? Eftp { get; set; }

        [RSavedProperty("fltp")]
        private string Fltp { get; set; }

        [RSavedProperty("mbid")]
        public decimal? Receiver { get; set; }

        [RSavedProperty("sender")]
        public decimal? Sender { get; set; }

        [RSavedProperty("mmbn")]
        public string ReceiverName{ get; set; }
		#endregion

    }

}
