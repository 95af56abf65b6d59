/*
 * Represents a stored file whose content is kept as text in a large-string body. That text is
 * plain, Base64 or hex according to DataCoding, and it is mirrored as bytes in FileBodyBytes for
 * persistence. Loading reads the row by ID, then CheckFileBody and ToBody bring the byte copy and
 * the body text into agreement. Every later body change (Body setter, LoadFile, recoding,
 * SetPlaintBody) ends in CheckFileBody, so the bytes keep tracking the coded text. Callers read
 * decoded content through GetPlaintBody, BytesBody, SaveFile or OpenFileToBrowse. Saving
 * normalizes Name and FileType from the path, deletes a body record already stored, and reports
 * warning-only failures after the save completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using System.Data;
using System.IO;
using QUARATOR.Common.Internal.Service;
using System.Runtime.Serialization;
using QUARATOR.Core;

namespace QUARATOR.Business.Core
{
	/// <summary>
	/// ID is bound to p_STRF as an input parameter when loading and as an input-output parameter
	/// when saving.
	/// </summary>
	[RSavedClassPropertyAttribute("i26stat", "p_STAT", "ApplicationStateID")]
    [DataContract]
	[RLoadProcedureAttribute("FILE_IN_CLOB.Get_CRS", AutoAddErrorParam=false)]
	[RSavedClassPropertyAttribute("", "p_bNew", "New", SavedOraType = DbParameterType.String, SavedDirection = ParameterDirection.Input)]
	[RDeleteProcedure("FILE_IN_CLOB.DeleteFile")]
	[RSavedProcedure("FILE_IN_CLOB.SaveFile")]
	[RSavedClassProperty("p_STRF", "p_STRF", "ID", LoadOraType = DbParameterType.String, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.String, SavedDirection = ParameterDirection.InputOutput)]
	[RSavedClassProperty("i26dnam", "p_DNAM", "Name")]
	public class RFileObject : RBusinessObject<RFileObjectStates>, ICloneable
	{
		#region Declarations
		/// <summary>
		/// These values are persisted as the strings PLANE, BASE64 and HEX through
		/// DataCodingString.
		/// </summary>
		public enum RFileDataCoding {Plaine = 1, Base64 = 2, Hex = 3};

		private string fileType;
		private RLargeStringObject body;
		private RFileDataCoding dataCoding;
		private string archiverType;
		private string comment;
        /// <summary>
        /// Set to Encoding.Default in Initialize and used for every text-to-byte conversion here,
        /// so loading, decoding and saving all depend on the same encoding.
        /// </summary>
        private Encoding defaultEncoding;
		private RObject fileOwner;
		private string groupFlag;
		private RFileObject groupFile;
		private decimal? createOperationID;
		private decimal? createPhaseID;
		/// <summary>
		/// Holds the defaultEncoding bytes of the coded body text, so with Base64 coding it
		/// contains Base64 characters rather than the raw file.
		/// </summary>
		private byte[] fileBodyBytes;

		private IObjectLink link;
		#endregion

		#region Constructors
		/// <summary>
		/// Both constructors run Initialize, which sets the coding, encoding and state defaults
		/// that the conversions rely on.
		/// </summary>
		public RFileObject()
		{
			Initialize();
		}

		public RFileObject(decimal id) : base(id)
		{
			Initialize();
		}

		#endregion

		#region Properties
        [RSavedProperty("i26dtyp", "p_DTYP")]
        [DataMember]
        public string FileType
        {
            get
            {
                CheckLoad();
                if (fileType == null)
                    fileType = string.Empty;
                return fileType;
            }
            // Clearing the cached presentation makes the next FilePresentation read rebuild it
            // through the delegate with the new type.
            set
            {
                fileType = value;
                NotifyPropertyChanged("FileType");
                //---очистка кэшированного представления файла
                filePresentation = null;
                NotifyPropertyChanged("FilePresentation");
            }
        }

		[DataMember]
		[RSavedProperty("i26cptr", "p_CPTR", "ID")]
		public RLargeStringObject Body
		{
			get
			{
				CheckLoad();
				if (body == null)
				{
					body = new RLargeStringObject();
					body.New = true;
				}
				return body;
			}
			// CheckFileBody copies a non-blank new body into FileBodyBytes and flags that body
			// Deleted before listeners are notified.
			set
			{
				body = value;
                CheckFileBody();
				NotifyPropertyChanged("Body");
                this.NotifyPropertyChanged(() => BytesBody);
                this.NotifyPropertyChanged(() => BodyIsEmpty);
			}
		}

        [IgnoreDataMember]
        public byte[] BytesBody
        {
            // Decodes the body per the current DataCoding, then re-encodes the plain string with
            // defaultEncoding; a Base64 body "QUJD" yields the bytes of "ABC".
            get
            {
                string bodyString = GetPlaintBody();
                return defaultEncoding.GetBytes(bodyString);
            }
        }

        [IgnoreDataMember]
        public bool BodyIsEmpty
        {
            get
            {
                // The Body getter creates an empty body on first access, so this check also leaves
                // a body object in place.
                return this.Body == null || string.IsNullOrEmpty(this.Body.Value);
            }
        }

		public RFileDataCoding DataCoding
		{ 
			get 
			{ 
				CheckLoad(); 
				return dataCoding; 
			} 
			set 
			{
                // Recoding happens only once the object is loaded or is new. While a stored object
                // is still loading, the incoming coding is only recorded, because the loaded text
                // is already in that coding.
                if (isLoadComplete || New)
                {
                    MakeRecoding(dataCoding, value);
                }
				dataCoding = value;

                this.NotifyPropertyChanged(() => DataCoding);
                this.NotifyPropertyChanged(() => BytesBody);
			}
		}

        [DataMember]
        [RSavedProperty("i26fcod", "p_FCOD")]
        private string DataCodingString
        {
            // Any enum value outside the three known ones is written as PLANE.
            get
            {
                CheckLoad();
                string value;
                switch (dataCoding)
                {
                    case RFileDataCoding.Plaine:
                        value = "PLANE";
                        break;
                    case RFileDataCoding.Base64:
                        value = "BASE64";
                        break;
                    case RFileDataCoding.Hex:
                        value = "HEX";
                        break;
                    default:
                        value = "PLANE";
                        break;
                }
                return value;
            }
            set
            {
                // Any unrecognized string, null included, falls back to Plaine. Assignment goes
                // through DataCoding, so it recodes the body when the object is loaded or new.
                if (value == "PLANE")
                    DataCoding = RFileDataCoding.Plaine;
                else if (value == "BASE64")
                    DataCoding = RFileDataCoding.Base64;
                else if (value == "HEX")
                    DataCoding = RFileDataCoding.Hex;
                else
                    DataCoding = RFileDataCoding.Plaine;
            }
        }

        [RSavedProperty("i26arht", "p_ARHT")]
        [DataMember]
        public string ArchiverType
        {
            get
            {
                CheckLoad();
                if (archiverType == null)
                    archiverType = string.Empty;
                return archiverType;
            }
            set
            {
                archiverType = value;
                this.NotifyPropertyChanged(() => ArchiverType);
            }
        }


        [RSavedProperty("i26blob", "p_BLOB", SavedOraType = DbParameterType.Blob)]
        [IgnoreDataMember]
        public byte[] FileBodyBytes
        {
            get
            {
                CheckLoad();
                return fileBodyBytes;
            }
            set
            {
                fileBodyBytes = value;
                this.NotifyPropertyChanged(() => FileBodyBytes);
            }
        }

        [RSavedProperty("i26comm", "p_COMM")]
        [DataMember]
        public string Comment
        {
            get
            {
                CheckLoad();
                if (comment == null)
                    comment = string.Empty;
                return comment;
            }
            set
            {
                comment = value;
                this.NotifyPropertyChanged(() => Comment);
            }
        }

        /// <summary>
        /// Это поле используется для определения механизма представления файла
        /// определённого типа (например как изображение)
        /// </summary>
        public DefineFilePresentationByExtensionDelegate DefinePresentationDelegate
        {
            set
            {
                definePresentationDelegate = value;
                //---очистка кэшированного представления. При следующем обращении создастся новое
                filePresentation = null;
                this.NotifyPropertyChanged(() => FilePresentation);
            }
        }

        /// <summary>
        /// Возвращает представление файла в виде объекта, созданного делегатом,
        /// заданным извне.
        /// </summary>
        public object FilePresentation
        {
            get
            {
                // Built lazily from Name and then cached; it stays null while no delegate is set.
                if (filePresentation == null && definePresentationDelegate != null)
                {
                    filePresentation = definePresentationDelegate(Name);
                }
                return filePresentation;
            }
        }

        /// <summary>
        /// Внутренний владелец файла - объект, к которому он относится
        /// </summary>
        [IgnoreDataMember]
        private RObject FileOwner
        {
            get
            {
                CheckLoad();
                // Never returns null: a blank RObject is created on first access, which
                // FileOwnerID and FileOwnerTypeID rely on when reading and writing its IDs.
                if (fileOwner == null)
                    fileOwner = new RObject();
                return fileOwner;
            }
            set
            {
                fileOwner = value;
                this.NotifyPropertyChanged(() => FileOwner);
            }
        }

        private RObject currentOwner;
        /// <summary>
        /// Объект, к которому принадлежит этот файл
        /// </summary>
        [IgnoreDataMember]
        public RObject CurrentOwner 
        {
            get { return currentOwner; }
            set
            {
                currentOwner = value;
                this.NotifyPropertyChanged(() => CurrentOwner);
            }        
        }

        /// <summary>
        /// Вспомогательное свойство, идентификатор объекта владельца .
        /// Используется только в коде сохранения каждого объекта
        /// </summary>
        [RSavedProperty("", DeleteName = "p_OwnerID")]
        private decimal? CurrentOwnerID
        {
            get
            {
                // Null whenever no CurrentOwner has been assigned.
                decimal? newValue = null;
                if (CurrentOwner != null)
                    newValue = CurrentOwner.ID;
                return newValue;
            }
        }

        /// <summary>
        /// Вспомогательное свойство, идентификатор типа объекта-владельца.
        /// Используется только в коде сохранения каждого объекта
        /// </summary>
        [RSavedProperty("", DeleteName = "p_OwnerTypeID")]
        private decimal? CurrentOwnerTypeID
        {
            get
            {
                decimal? newValue = null;
                if (CurrentOwner != null)
                    newValue = CurrentOwner.TypeID;
                return newValue;
            }
        }

		[RSavedProperty("i26obid", "p_OBID")]
		[DataMember]
		private decimal? FileOwnerID
		{
			get
			{
				// An owner ID of 0 means no owner and is stored as null; a null value loaded back
				// is turned into 0.
				if (FileOwner.ID != 0)
					return FileOwner.ID;
				return null;
			}
			set
			{
				if (value == null)
					FileOwner.ID = 0;
				else
					FileOwner.ID = value.Value;
			}
		}

		[RSavedProperty("i26obtp", "p_OBTP")]
		[DataMember]
		private long? FileOwnerTypeID
		{
			get
			{
				// Same 0-to-null mapping as FileOwnerID, applied to the owner's type.
				if (FileOwner.TypeID != 0)
					return FileOwner.TypeID;
				return null;
			}
			set
			{
				if (value == null)
					FileOwner.TypeID = 0;
				else
					FileOwner.TypeID = value.Value;
			}
		}

		[RSavedProperty("i26dgin", "p_DGIN")]
		[DataMember]
		private string GroupFlag
		{
			get
			{
				if (this.groupFlag == null)
					groupFlag = string.Empty;
				return groupFlag;
			}
			set
			{
				groupFlag = value;
			}
		}

		[RSavedProperty("i26istr", "p_ISTR", "ID")]
		private RFileObject GroupFile
		{
			get
			{
				CheckLoad();
				return groupFile;
			}
			set
			{
				groupFile = value;
				NotifyPropertyChanged("GroupFile");
			}
		}

		/// <summary>
		/// Serialized under the name GroupFile, since the GroupFile object property itself carries
		/// no DataMember.
		/// </summary>
		[DataMember(Name = "GroupFile")]
		private decimal ISTR { get; set; }


		[RSavedProperty("i26opid", "p_OPID")]
		[DataMember]
		public decimal? CreateOperationID
		{ 
			get 
			{ 
				CheckLoad();
				return createOperationID; 
			}
			set
			{
				createOperationID = value;
				NotifyPropertyChanged("CreateOperationID");
			}
		}

		[RSavedProperty("i26phid", "p_PHID")]
		[DataMember]
		public decimal? CreatePhaseID
		{
			get
			{
				CheckLoad();
				return createPhaseID;
			}
			set
			{
				createPhaseID = value;
				NotifyPropertyChanged("CreatePhaseID");
			}
		}

        [IgnoreDataMember]
        public IObjectLink Link
        {
            get { return link; }
            set 
            { 
                link = value;
                this.RaisePropertyChanged(()=>Link);
            }
        }

		#endregion Properties
		#region Methods

		protected override void VirtLoad(IRSaveProvider pConnection)
		{
		    // An existing body is marked as already stored before re-reading, so later saves treat
		    // it as a persisted record.
		    if (body!=null)
                body.New = false; 

			string sqlString = @"select I26OBID, I26OBTP, I26DTYP, I26DNAM, I26CPTR, I26DGIN, I26OPID,I26PHID," +
                " I26STRF, I26ISTR, I26ARHT,I26FCOD, I26COMM, I26_ARH, I26STAT, I26BLOB from I26 where i26strf = :nSTRF";
			RBaseCommand sqlCmd = new RBaseCommand(sqlString);
			sqlCmd.Parameters.Add("nSTRF", ID);

			// Each returned row is passed to the base loader; with no rows, the fields keep their
			// current values.
			using (IDataReader reader = pConnection.ExecuteReader(sqlCmd.SQL, sqlCmd.Parameters))
			{
				while (reader.Read())
				{
					base.VirtLoad(reader);
                }
            }
            // Set only after reading finishes, so coding values assigned while reading don't
            // trigger recoding. CheckFileBody then moves any loaded body text into FileBodyBytes
            // and flags it Deleted, and ToBody refills the body text from those bytes.
            isLoadComplete = true;
            CheckFileBody();
            ToBody();
		}

        private void CheckFileBody()
        {
            // Blank or whitespace-only text leaves the bytes untouched; otherwise the bytes are
            // replaced and the body is flagged Deleted.
            if (body != null && !body.Value.Trim().Equals(""))
            {
                FileBodyBytes = defaultEncoding.GetBytes(body.Value);
                body.Deleted = true;
            }
        }

        private void ToBody()
        {
            // Null or empty bytes leave the body as it is; otherwise a missing body is created as
            // new and its text is decoded from the bytes.
            if (fileBodyBytes!=null && fileBodyBytes.Length > 0)
            {
                if (body == null)
                { 
                    body = new RLargeStringObject();
                    body.New = true;
                }
                body.Value = defaultEncoding.GetString(fileBodyBytes);
            }
        }

        private bool isLoadComplete = false;

		/// <summary>
		/// Produces an unsaved copy with ID 0 and New set, plus a fresh body with ID 0, so saving
		/// it inserts new records instead of touching the source's.
		/// </summary>
		public override object Clone()
		{
			RFileObject newObj = new RFileObject();

			newObj.New = true;
			newObj.FileType = FileType;
			newObj.Body = new RLargeStringObject();
			newObj.Body.Value = Body.Value;
			newObj.Body.ID = 0;
			newObj.Body.New = true;
			// Copied into the field directly because the DataCoding setter on a new object would
			// recode the already coded body.
			newObj.dataCoding = DataCoding;
			newObj.ArchiverType = ArchiverType;
			newObj.Comment = Comment;
			newObj.definePresentationDelegate = definePresentationDelegate;
			// Copied after FileType, whose setter clears the presentation cache.
			newObj.filePresentation = filePresentation;
			newObj.Name = Name;
            newObj.FileBodyBytes = FileBodyBytes;
			newObj.ID = 0;
			newObj.ApplicationState = ApplicationState;
			return newObj;
		}

		protected override void Initialize()
		{
			base.Initialize();
			this.TypeID = 128;
			this.defaultEncoding = Encoding.Default;
			// Base64 is the default, so content set through LoadFile or SetPlaintBody is stored
			// Base64-encoded unless DataCoding is changed.
			dataCoding = RFileDataCoding.Base64;
            definePresentationDelegate = null;
			this.ApplicationState = RFileObjectStates.Active;
		}

		public string GetPlaintBody()
		{
			return GetPlaintBody(this.dataCoding);
		}

        /// <summary>
        /// Stores the raw content as plain text, then recodes it to the current DataCoding; with
        /// the default Base64, the bytes of "ABC" end up as body text "QUJD".
        /// </summary>
        public void LoadFile(byte[] bytes)
        {
            if (body == null)
            {
                body = new RLargeStringObject();
                body.New = true;
            }
            Body.Value = defaultEncoding.GetString(bytes);
            // Needed for Plaine coding, where MakeRecoding returns without resyncing the bytes.
            CheckFileBody();
            MakeRecoding(RFileDataCoding.Plaine, dataCoding);
            NotifyPropertyChanged("Body");
        }

		/// <summary>
		/// Загружает указанный файл в поле Body
		/// Параметры FileType и Name также устанавливаются
		/// </summary>
		/// <param name="fileName"></param>
		public void LoadFile(string fileName)
		{
            // Content is read before Name and FileType are set, so a read failure leaves them
            // unchanged. For docs/report.pdf this gives Name report.pdf and FileType .pdf. Any
            // failure is wrapped in RGeneralException naming the path.
            try
            {
                LoadFile(File.ReadAllBytes(fileName));
                FileInfo fileInfo = new FileInfo(fileName);
                Name = fileInfo.Name;
                FileType = fileInfo.Extension;
            }
            catch (Exception ex)
            {
                throw new RGeneralException("Ошибка загрузки файла " + fileName, ex);
            }
		}

        /// <summary>
        /// Сохраняет раскодированное содержимое поля Body в указанный файл
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveFile(string fileName)
        {
            try
            {
                // Writes the decoded content, re-encoded with defaultEncoding, replacing any
                // existing file at that path.
                byte[] tmpFile = defaultEncoding.GetBytes(GetPlaintBody());
                File.WriteAllBytes(fileName, tmpFile);
            }
            catch (Exception ex)
            {
                throw new RGeneralException("Ошибка сохранения файла " + fileName, ex);
            }
        }

        public void OpenFileToBrowse()
        {
            string fileName;
            try
            {
                // Only the file-name part of Name is used, so the copy goes straight into the temp
                // folder and overwrites an earlier copy with the same name before the path is
                // started as a process.
                fileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(Name));
                SaveFile(fileName);
                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception ex)
            {
                throw new RGeneralException(ex.Message, ex);
            }

        }

		/// <summary>
		/// Decodes according to the given coding rather than the current one, which MakeRecoding
		/// needs; any other value yields an empty string.
		/// </summary>
		private string GetPlaintBody(RFileDataCoding dataCoding)
		{
			CheckLoad();
			string strValue = string.Empty;
			if (dataCoding == RFileDataCoding.Plaine)
				strValue = Body.Value;
			else if (dataCoding == RFileDataCoding.Base64)
				strValue = ConvertFromBase64(Body.Value, defaultEncoding);
			else if (dataCoding == RFileDataCoding.Hex)
				strValue = ConvertFromHex(Body.Value, defaultEncoding);
			return strValue;
		}

		private byte[] GetByteBody(RFileDataCoding dataCoding, Encoding encoding)
		{
			byte[] value = null;
			value = encoding.GetBytes(body.Value);
			return value;
		}

		private void MakeRecoding(RFileDataCoding previousCoding, RFileDataCoding actualCoding)
		{
			// Decodes from previousCoding to plain text and re-encodes into actualCoding, e.g.
			// Base64 "QUJD" becomes "ABC" and then hex "414243". It never changes dataCoding, so
			// callers must keep that field in step themselves.
			if (previousCoding != actualCoding)
			{
				string bodyValue = GetPlaintBody(previousCoding);
                if (actualCoding == RFileDataCoding.Plaine)
                    body.Value = bodyValue;
                else if (actualCoding == RFileDataCoding.Base64)
                    body.Value = ConvertToBase64(bodyValue, defaultEncoding);
                else if (actualCoding == RFileDataCoding.Hex)
                    body.Value = ConvertToHex(bodyValue, defaultEncoding);
                CheckFileBody();
			}
		}

		public void SetPlaintBody(string plaintBody)
		{
			// dataCoding is switched to Plaine temporarily so the text lands unencoded;
			// MakeRecoding then encodes it and the original coding is restored. The coded text is
			// finally placed in a brand-new body object, whose assignment through Body resyncs the
			// bytes.
			RFileDataCoding currentCoding = dataCoding;
			dataCoding = RFileDataCoding.Plaine;
			Body.Value = plaintBody;
			MakeRecoding(RFileDataCoding.Plaine, currentCoding);
			dataCoding = currentCoding;
			RLargeStringObject newStringObject = new QUARATOR.Common.RLargeStringObject();
			newStringObject.New = true;
			newStringObject.Value = Body.Value;
			Body = newStringObject;
		}

		#region Coding methods

		public static string ConvertFromBase64(string base64string, Encoding encoding)
		{
			// Throws FormatException for text that isn't valid Base64.
			byte[] tempBytes = Convert.FromBase64String(base64string);
			return encoding.GetString(tempBytes);
		}

		public static string ConvertToBase64(string plantstring, Encoding encoding)
		{
			byte[] tempBytes = encoding.GetBytes(plantstring);
			return Convert.ToBase64String(tempBytes);
		}
        
		public static string ConvertFromHex(string base64string, Encoding encoding)
		{
			// Reads two hex digits per byte, e.g. "414243" gives bytes 0x41 0x42 0x43. An
			// odd-length string fails on the last Substring, and non-hex characters throw from
			// Convert.ToByte.
			int numValues  = base64string.Length;
			byte[] tempBytes = new byte[numValues / 2];
			for (int i = 0; i < numValues; i += 2)
				tempBytes[(i / 2)] = Convert.ToByte(base64string.Substring(i, 2), 16);
			return encoding.GetString(tempBytes);
		}


		public static string ConvertToHex(string plantstring, Encoding encoding)
		{
			byte[] tempBytes = encoding.GetBytes(plantstring);
			System.Text.StringBuilder builder = new System.Text.StringBuilder(tempBytes.Length * 2);
			foreach (byte b in tempBytes)
			{
				// Two uppercase hex digits per byte, so the result is twice the byte count.
				builder.AppendFormat("{0:X2}", b);
			}
			return builder.ToString();
		}
		#endregion

		public override bool NeedToSave
		{
			get {
				return base.NeedToSave;
			}
		}

		protected override void OnNewChanged()
		{
			base.OnNewChanged();
			// Marking the file new also marks its body new so both are inserted; turning New off
			// leaves the body's flag alone.
			if (body != null && New)
				body.New = true;
		}

		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			SavedPropColl.Delete(this, pConnection);
		}
        
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			RErrorCollection errorCollection = new RErrorCollection();
            FileInfo fileInfo = new FileInfo(Name);

            fileType = fileInfo.Extension;
            Name = fileInfo.Name;

            // A body already stored in its own record is deleted and dropped, since the content is
            // saved through FileBodyBytes. Warning-only failures are collected, and any other
            // failure is rethrown.
            if (body != null && !body.New && body.ID != 0)
			{
				try
				{
					body.Delete(pConnection);
					body = null;
				}
				catch (QUARATOR.Common.RGeneralException ex)
				{
					if (ex.ErrorCollection.ContainsOnlyWarnings)
					{
						errorCollection.AddRange(ex.ErrorCollection);
					}
					else
					{
						throw ex;
					}
				}
			}
			try
			{
				base.VirtSave(pConnection);
			}
			catch (QUARATOR.Common.RGeneralException ex)
			{
				if (ex.ErrorCollection.ContainsOnlyWarnings)
				{
					errorCollection.AddRange(ex.ErrorCollection);
				}
				else
				{
					throw ex;
				}
			}
			// Collected warnings are raised only after the base save has run, so the record is
			// saved even when warnings are reported.
			if (errorCollection.Count > 0)
			{
				throw new RGeneralException(errorCollection);
			}
		}
		#endregion Methods

        /// <summary>
        /// Инструмент определения какая информация должна быть к файлу определённого 
        /// типа в свойство "FilePresentation" 
        /// </summary>
        /// <param name="filename">имя файла</param>
        /// <returns>представление файла</returns>
        public delegate object DefineFilePresentationByExtensionDelegate(string filename);

        /// <summary>
        /// Set through DefinePresentationDelegate and carried over by Clone.
        /// </summary>
        private DefineFilePresentationByExtensionDelegate definePresentationDelegate;
        /// <summary>
        /// Внутреннее представления объекта для быстрого доступа
        /// </summary>
        private object filePresentation;
    }
}
