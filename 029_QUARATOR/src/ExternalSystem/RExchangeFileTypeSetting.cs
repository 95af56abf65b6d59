/*
 * Describes one file type of an exchange system, keyed by a format number (eftp) and a file type
 * code (fltp), and maps it to stored columns through its attributes. Most public properties decode
 * a few raw columns: MCON yields the field mode and separator, USFT the send and receive flags,
 * FPRP a string of one-character flags addressed by position, and FNAM a ';'-separated list of
 * name templates compiled to regular expressions. Most getters call CheckLoad first, and several
 * decoded values are cached until a setter clears them. Before saving, NeedToSaveBase rejoins the
 * templates into fnam and VirtSaveBase checks the joined length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ExternalSystem.Services;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Настройка типа файла, используемого в обменной системе
    /// </summary>
    [RLoadProcedure("FILE_RECEIVE.GetT91_SRC", AutoAddErrorParam = false)]
    [RSavedProcedure("FILE_RECEIVE.SaveT91")]
    [RDeleteProcedure("DUMMY", AutoAddErrorParam = false)]
    [RSavedClassProperty("ID", "", "ID")]
	[RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.ftInt32, SavedDirection = System.Data.ParameterDirection.Input)]
	[RSavedClassProperty("t91ftit", "p_sFTIT", "Name")]
    public class RExchangeFileTypeSetting : ROverloadedOnServerObject
    {
        /// <summary>
        /// Конструктор настройки типа файла, автоматически получаемая ID
        /// </summary>
        public RExchangeFileTypeSetting()
        {
            // The composite key stays at its defaults (0 and null) here; FileType later reports
            // the null code as an empty string, and VirtLoad resolves the key only when an ID is
            // present.
            Initialization();
        }

        /// <summary>
        /// Конструктор настройки типа файла
        /// </summary>
        /// <param name="eftp">Составной ID: тип форматов</param>
        /// <param name="fltp">Составной ID: тип файла</param>
        public RExchangeFileTypeSetting(decimal eftp, string fltp)
        {
            // The key parts are stored before Initialization so the object already carries its
            // composite identity when the type ID is set.
            this.eftp = eftp;
            this.fltp = fltp;
            Initialization();
        }

        /// <summary>
        /// Конструктор настройки типа файла
        /// </summary>
        /// <param name="virtualID">Виртуальный ID</param>
        public RExchangeFileTypeSetting(decimal virtualID)
            : base(virtualID)
        {
            // The virtual ID alone does not carry the composite key, so a service call resolves it
            // while the object is being constructed; constructing this way costs one round trip.
            RLoadExchangeFileTypeSettingByIDService service = new RLoadExchangeFileTypeSettingByIDService(virtualID);
            service.Execute();
            this.eftp = service.EFTP;
            this.fltp = service.FLTP;
            Initialization();
        }

        /// <summary>
        /// Shared by all three constructors, so each instance is tagged with the same standard
        /// object type whichever key it was created from.
        /// </summary>
        private void Initialization()
        {
            SetTypeID(RObjectStandardTypes.ExchangeFileTypeSetting);
        }

        #region T91EFTP

        /// <summary>
        /// T91EFTP: Формат файла
        /// </summary>
        private RExchangeFileFormat fileFormat;
	    /// <summary>
	    /// Формат файла: составной ID: тип форматов
	    /// </summary>
	    [RSavedProperty("p_nEFTP", "", LoadDirection=System.Data.ParameterDirection.Input)]
	    [RSavedProperty("t91eftp", "p_nEFTP")]
	    public decimal FileFormatID
	    {
		    get
		    {
			    // CheckLoad runs before the field is returned so a lazily loaded object fills eftp
			    // before it is read.
			    CheckLoad();
                return eftp;
		    }
            private set
            {
                // The setter raises FileFormat as well, because that property is built from this
                // number.
                eftp = value;
                RaisePropertyChanged(() => this.FileFormat);
                RaisePropertyChanged(() => this.FileFormatID);
            }
	    }
        /// <summary>
        /// T91EFTP: Формат файла
        /// </summary>
        private decimal eftp;

        /// <summary>
        /// Формат файла
        /// </summary>
        public RExchangeFileFormat FileFormat
        {
            get
            {
                CheckLoad();
                // The format object is created from FileFormatID on the first read and then kept
                // in the field; later reads return the same instance.
                if (fileFormat == null)
                {
                    fileFormat = new RExchangeFileFormat(FileFormatID);
                }
                return fileFormat;
            }
        }

        #endregion

        #region T91FLTP

        /// <summary>
        /// Формат файла: составной ID: тип файла
        /// </summary>
        [RSavedProperty("t91fltp", "p_sFLTP")]
        [RSavedProperty("p_sFLTP", "", LoadDirection = System.Data.ParameterDirection.Input)]
        public string FileType
        {
            get
            {
                CheckLoad();
                // A null code is stored back as an empty string, so callers never receive null and
                // later reads skip the check.
                if (string.IsNullOrEmpty(fltp)) fltp = string.Empty;
                return fltp;
            }
            private set
            {
                fltp = value;
                RaisePropertyChanged(() => this.FileType);
            }
        }
        /// <summary>
        /// T91FLTP: Формат файла: составной ID: тип файла
        /// </summary>
        private string fltp;

        #endregion

        #region T91MMNB

        /// <summary>
        /// Максимальное число сообщений в пачке  
        /// </summary>
        [RSavedProperty("t91mmnb", "p_nMMNB")]
        public Nullable<decimal> MaxMessNumInBatch
        {
            get
            {
                CheckLoad();
                return maxMessNumInBatch;
            }
            set
            {
                maxMessNumInBatch = value;
                NotifyPropertyChanged(() => this.MaxMessNumInBatch);
            }
        }
        /// <summary>
        /// T91MMNB: Максимальное число сообщений в пачке
        /// </summary>
        private Nullable<decimal> maxMessNumInBatch;

        #endregion

        #region T91AOFF

        /// <summary>
        /// Код приложения для обработки контролёра: T91AOFF
        /// </summary>
        [RSavedProperty("t91aoff", "p_sAOFF")]
        private string AOFF
        {
            get
            {
                CheckLoad();
                // The raw one-letter handler application code; it is private, and callers see it
                // only through Application.
                if (string.IsNullOrEmpty(aoff)) aoff = string.Empty;
                return aoff;
            }
            set
            {
                aoff = value;
                // Only Application is notified, since callers bind to the decoded value rather
                // than to the letter code.
                NotifyPropertyChanged(() => this.Application);
            }
        }
        /// <summary>
        /// Код приложения для обработки контролёра
        /// </summary>
        /// <remarks>
        /// T91AOFF: Код приложения для обработки контролёра
        /// </remarks>
        private string aoff;

        /// <summary>
        /// Приложение обработчика
        /// </summary>
        /// <remarks>
        /// T91AOFF: Код приложения для обработки контролёра
        /// </remarks>
        public RExchangeFileTypeApplicattions Application
        {
            get
            {
                CheckLoad();
                // The comparisons are ordinal and case-sensitive, so "c" matches nothing; a code
                // outside C, A, P, B and K leaves the application field as it was, which is the
                // enum's default on a fresh object.
                if (AOFF.Equals("C")) application = RExchangeFileTypeApplicattions.Clearing;
                else if (AOFF.Equals("A")) application = RExchangeFileTypeApplicattions.Authorisation;
                else if (AOFF.Equals("P")) application = RExchangeFileTypeApplicattions.Personalization;
                else if (AOFF.Equals("B")) application = RExchangeFileTypeApplicattions.Intrabank;
                else if (AOFF.Equals("K")) application = RExchangeFileTypeApplicattions.Converter;
                return application;
            }
            private set
            {
                application = value;
                RaisePropertyChanged(() => this.Application);
            }
        }
        /// <summary>
        /// T91AOFF: Код приложения для обработки контролёра
        /// </summary>
        private RExchangeFileTypeApplicattions application;

        #endregion

        #region T91TOFT

        /// <summary>
        /// Код формата
        /// </summary>
        /// <remarks>
        /// T91TOFT: Код формата
        /// </remarks>
        [RSavedProperty("t91toft", "p_sTOFT")]
        public string FileFormatCode
        {
            get
            {
                CheckLoad();
                // An empty or null format code is normalised to an empty string and kept.
                if (string.IsNullOrEmpty(toft)) toft = string.Empty;
                return toft;
            }
            set
            {
                toft = value;
                NotifyPropertyChanged(() => this.FileFormatCode);
            }
        }
        /// <summary>
        /// T91TOFT: Код формата
        /// </summary>
        private string toft;

        #endregion
        #region T91SQLR
        /// <summary>
        /// Блок SQL
        /// </summary>
        /// <remarks>
        /// T91SQLR: Блок SQL
        /// </remarks>
        [RSavedProperty("t91sqlr", "p_sSQLR")]
        private string SQLBlock
        {
            get
            {
                CheckLoad();
                // The stored SQL text is private and, like the other strings, read back as empty
                // rather than null.
                if (string.IsNullOrEmpty(sqlr)) sqlr = string.Empty;
                return sqlr;
            }
            set
            {
                sqlr = value;
                NotifyPropertyChanged(() => this.SQLBlock);
            }
        }
        /// <summary>
        /// T91SQLR: Блок SQL
        /// </summary>
        private string sqlr;
        #endregion
        #region T91SCDE
        /// <summary>
        /// ID состояния для сообщений при обработке принятого файла. 
        /// </summary>
        /// <remarks>
        /// T91SCDE: Состояние сообщения.
        /// </remarks>
        [RSavedProperty("t91scde", "p_nSCDE")]
        public Nullable<decimal> ReceiveMessageStateID
        {
            get
            {
                CheckLoad();
                return scde;
            }
            set
            {
                scde = value;
                NotifyPropertyChanged(() => this.ReceiveMessageStateID);
            }
        }
        /// <summary>
        /// T91SCDE: Состояние сообщения.
        /// </summary>
        private Nullable<decimal> scde;
        #endregion
        #region T91MCON
        /// <summary>
        /// Способ управления полями сообщений в файле: 
        ///  0 по стандарту, 
        ///  1 битовые карты, 
        /// -1 формирование процедурой, 
        /// другие отрицательные - целиком сообщения, 
        /// >1 символ-разделитель.
        /// </summary>
        /// <remarks>
        /// T91MCON: Контроль перекодировки
        /// </remarks>
        [RSavedProperty("t91mcon", "p_nMCON")]
        private Nullable<decimal> MCON
        {
            get
            {
                CheckLoad();
                return mcon;
            }
            set
            {
                // Notifies the two properties decoded from MCON, although MessageCreationMethods
                // keeps the mode it cached on its first read.
                mcon = value;
                NotifyPropertyChanged(() => this.MCON);
                NotifyPropertyChanged(() => this.MessageCreationMethods);
                NotifyPropertyChanged(() => this.FieldSeparator);
            }
        }
        /// <summary>
        /// T91MCON: Контроль перекодировки
        /// </summary>
        private Nullable<decimal> mcon;

        /// <summary>
        /// Способ управления полями сообщений в файле: 
        ///  0 по стандарту, 
        ///  1 битовые карты, 
        /// -1 формирование процедурой, 
        /// другие отрицательные - целиком сообщения, 
        /// >1 символ-разделитель.
        /// </summary>
        public RExchangeFileMessageFieldsCreationMethods MessageCreationMethods
        {
            get
            {
                CheckLoad();
                if(!messageCreationMethods.HasValue)
                {
                    // The MCON code maps to an enum: 0 Standart, 1 BitMaps, -1 CustomFunction (the
                    // fields formed by a procedure), another negative Whole, above 1 Separator, and
                    // null Unknow. The result is cached on first read, so a later MCON change does
                    // not update it.
                    if(MCON == 0 && MCON != null)
                    {
                        messageCreationMethods = RExchangeFileMessageFieldsCreationMethods.Standart;
                    }
                    else if(MCON == 1 && MCON != null)
                    {
                        messageCreationMethods = RExchangeFileMessageFieldsCreationMethods.BitMaps;
                    }
                    else if(MCON == -1)
                    {
                        messageCreationMethods = RExchangeFileMessageFieldsCreationMethods.CustomFunction;
                    }
                    else if(MCON < 0 && MCON != null)
                    {
                        messageCreationMethods = RExchangeFileMessageFieldsCreationMethods.Whole;
                    }
                    else if(MCON > 1 && MCON != null)
                    {
                        messageCreationMethods = RExchangeFileMessageFieldsCreationMethods.Separator;
                    }
                    else
                    {
                        messageCreationMethods = RExchangeFileMessageFieldsCreationMethods.Unknow;
                    }
                }
                return messageCreationMethods.Value;
            }
        }
        /// <summary>
        /// Способ управления полями сообщений в файле: 
        ///  0 по стандарту, 
        ///  1 битовые карты, 
        /// -1 формирование процедурой, 
        /// другие отрицательные - целиком сообщения, 
        /// >1 символ-разделитель.
        /// </summary>
        private Nullable<RExchangeFileMessageFieldsCreationMethods> messageCreationMethods;

        /// <summary>
        /// Символ-разделитель
        /// </summary>
        public string FieldSeparator
        {
            get
            {
                CheckLoad();
                // The separator exists only in Separator mode, where MCON holds a character code;
                // e.g. MCON 59 gives ";" and MCON 124 gives "|".
                if(MessageCreationMethods == RExchangeFileMessageFieldsCreationMethods.Separator)
                {
                    if (fieldSeparator == null)
                    {
                        // MCON.Value is safe here because Separator mode is chosen only for a
                        // non-null MCON above 1; the decimal is truncated to an int and then cast
                        // to a single char.
                        fieldSeparator = new string(new char[] { (char)(int)MCON.Value });
                    }
                }
                else
                {
                    // Every other mode resets the separator to an empty string, whatever was
                    // cached before.
                    fieldSeparator = string.Empty;
                }
                if (string.IsNullOrEmpty(fieldSeparator)) fieldSeparator = string.Empty;
                return fieldSeparator;
            }
        }
        /// <summary>
        /// Символ-разделитель
        /// </summary>
        private string fieldSeparator;
        #endregion
        #region T91USFT
        /// <summary>
        /// Код направления работы файла: 0 - исходящий (отправляется), 1 - входящий (приходит), 2 - без обработки.
        /// </summary>
        /// <remarks>
        /// T91USFT: Код направления работы файла
        /// </remarks>
        [RSavedProperty("t91usft", "p_nUSFT")]
        private Nullable<decimal> USFT
        {
            get
            {
                CheckLoad();
                return usft;
            }
            set
            {
                usft = value;
                // A null code becomes 0 (no flags); the explicit decimal-to-int cast truncates, so
                // 1.7 is treated as 1.
                this.fileTypeUsings = (RExchangeFileTypeUsings)(int)(usft.HasValue ? usft.Value : 0);
                NotifyPropertyChanged(() => this.USFT);
                NotifyPropertyChanged(() => this.UseForSend);
                NotifyPropertyChanged(() => this.UseForReceive);
            }
        }
        /// <summary>
        /// T91USFT: Код направления работы файла
        /// </summary>
        private Nullable<decimal> usft;
        /// <summary>
        /// Флаги использовыния
        /// </summary>
        private RExchangeFileTypeUsings fileTypeUsings;
        /// <summary>
        /// Использовать для отправки
        /// </summary>
        public bool UseForSend
        {
            get
            {
                CheckLoad();
                // Reads one bit of the usage flags, so sending and receiving can be enabled
                // independently of each other.
                return fileTypeUsings.BitGet<RExchangeFileTypeUsings>(RExchangeFileTypeUsings.UseOnSend);
            }
            set
            {
                if (value)
                {
                    // Sets or clears only the send bit, leaving the receive bit as it is.
                    this.fileTypeUsings = this.fileTypeUsings.BitSet(RExchangeFileTypeUsings.UseOnSend);
                }
                else
                {
                    this.fileTypeUsings = this.fileTypeUsings.BitClear(RExchangeFileTypeUsings.UseOnSend);
                }
                // Writes the usft field directly instead of going through USFT, so the two stay in
                // step without re-deriving the flags or raising USFT's notifications.
                this.usft = (decimal)(int)fileTypeUsings;
                NotifyPropertyChanged(() => this.UseForSend);
            }
        }
        /// <summary>
        /// Использовать для приема
        /// </summary>
        public bool UseForReceive
        {
            get
            {
                CheckLoad();
                return fileTypeUsings.BitGet<RExchangeFileTypeUsings>(RExchangeFileTypeUsings.UseOnReceive);
            }
            set
            {
                if (value)
                {
                    // Sets or clears only the receive bit, leaving the send bit as it is.
                    this.fileTypeUsings = this.fileTypeUsings.BitSet(RExchangeFileTypeUsings.UseOnReceive);
                }
                else
                {
                    this.fileTypeUsings = this.fileTypeUsings.BitClear(RExchangeFileTypeUsings.UseOnReceive);
                }
                // Same direct write as in UseForSend, keeping the stored number equal to the
                // combined flags.
                this.usft = (decimal)(int)fileTypeUsings;
                NotifyPropertyChanged(() => this.UseForReceive);
            }
        }
        #endregion
        #region T91OFFM
        /// <summary>
        /// Смещение сообщения относительно начала пачки.
        /// </summary>
        /// <remarks>
        /// T91OFFM: Смещение сообщения относительно начала пачки.
        /// </remarks>
        [RSavedProperty("t91offm", "p_nOFFM")]
        private Nullable<decimal> MessageTypeOffset
        {
            get
            {
                CheckLoad();
                return offm;
            }
            set
            {
                offm = value;
                NotifyPropertyChanged(() => this.MessageTypeOffset);
            }
        }
        /// <summary>
        /// T91OFFM: Смещение сообщения относительно начала пачки.
        /// </summary>
        private Nullable<decimal> offm;
        #endregion
        #region T91WDIR
        /// <summary>
        /// Код для привязки рабочего каталога для обработки функциями
        /// </summary>
        /// <remarks>
        /// T91WDIR: Код для привязки рабочего каталога для обработки функциями
        /// </remarks>
        [RSavedProperty("t91wdir", "p_sWDIR")]
        public string ConfigDirectoryName
        {
            get
            {
                CheckLoad();
                // The directory code drives both ContragentType and GetWorkingDirectory, so it is
                // normalised to an empty string rather than null.
                if (string.IsNullOrEmpty(wdir)) wdir = string.Empty;
                return wdir;
            }
            set
            {
                wdir = value;
                NotifyPropertyChanged(() => this.ConfigDirectoryName);
                // ContragentType is decoded from this code, so it is notified together with it.
                NotifyPropertyChanged(() => this.ContragentType);
            }
        }
        /// <summary>
        /// T91WDIR: Код для привязки рабочего каталога для обработки функциями
        /// </summary>
        private string wdir;

        public RExchangeFileTypeContragentType ContragentType
        {
            get
            {
                CheckLoad();
                RExchangeFileTypeContragentType result = RExchangeFileTypeContragentType.Unknown;
                // Exact, case-sensitive matches against fixed directory codes; any other code,
                // such as "DirMAIL_SOURCE", yields Unknown.
                if (ConfigDirectoryName.Equals("DirEXTSYS"))
                    result = RExchangeFileTypeContragentType.ExternalSystem;
                else if (ConfigDirectoryName.Equals("DirMAIL"))
                    result = RExchangeFileTypeContragentType.PaymentSystemMember;
                else if (ConfigDirectoryName.Equals("DirJPID"))
                    result = RExchangeFileTypeContragentType.LegalPerson;
                else if (ConfigDirectoryName.Equals("DirMAILBANK"))
                    result = RExchangeFileTypeContragentType.ClientOrganization;
                else if (ConfigDirectoryName.Equals("DirPAY_IN") ||
                    ConfigDirectoryName.Equals("DirPAY_OUT"))
                {
                    result = RExchangeFileTypeContragentType.SettlementBank;
                }
                return result;
            }
        }

        public RObjectStandardTypes ContragentTypeID
        {
            get
            {
                CheckLoad();
                // NPSMember is the starting value, so both PaymentSystemMember and Unknown end up
                // as NPSMember because the switch has no case for Unknown.
                RObjectStandardTypes result = RObjectStandardTypes.NPSMember;
                switch (ContragentType)
                {
                    case RExchangeFileTypeContragentType.PaymentSystemMember: result = RObjectStandardTypes.NPSMember; break;
                    case RExchangeFileTypeContragentType.ExternalSystem: result = RObjectStandardTypes.ExternalSystem; break;
                    case RExchangeFileTypeContragentType.ClientOrganization: result = RObjectStandardTypes.TransferSystemPaymentMember; break;
                    case RExchangeFileTypeContragentType.LegalPerson: result = RObjectStandardTypes.LegalPerson; break;
                    case RExchangeFileTypeContragentType.SettlementBank: result = RObjectStandardTypes.Bank; break;
                }
                return result;
            }
        }

        #endregion
        #region T91FPRP
        /// <summary>
        /// FPRP is a string of single-character flags; each public property below owns one position
        /// in it, from 1 (one file per day) up to 17 (error level).
        /// </summary>
        [RSavedProperty("t91fprp", "p_sFPRP")]
        private string Fprp
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(fprp)) fprp = string.Empty;
                return fprp;
            }
            set
            {
                // Every property decoded from the flag string is notified because a new string may
                // change any position.
                fprp = value;
                NotifyPropertyChanged(() => this.Fprp);
                NotifyPropertyChanged(() => this.OneFilePerDayOnly);
                NotifyPropertyChanged(() => this.CanAddToExistingFile);
                NotifyPropertyChanged(() => this.SequenceResetRule);
                NotifyPropertyChanged(() => this.MessageTypeLength);
                NotifyPropertyChanged(() => this.HasHeader);
                NotifyPropertyChanged(() => this.HasTrailer);
                NotifyPropertyChanged(() => this.MakeBatchOnReceive);
                NotifyPropertyChanged(() => this.CheckFileNumberOnReceive);
                NotifyPropertyChanged(() => this.Encoding);
                NotifyPropertyChanged(() => this.FileNumberInAllFormatContext);
                NotifyPropertyChanged(() => this.NoDeleteSendFileInfoOnRollback);
                NotifyPropertyChanged(() => this.Change810to643Currency);
                NotifyPropertyChanged(() => this.RowEndSymbols);
                NotifyPropertyChanged(() => this.SendingByOpertion);
                NotifyPropertyChanged(() => this.ReceiveWithInternalCommits);
                NotifyPropertyChanged(() => this.NoHandleReceiveMessageErrorLevel);
            }
        }
        private string fprp;

        /// <summary>
        /// Использование одного файла в день: 
        /// 0 - нет, 
        /// 1 - да (обязательное проставление флага даты создания и частичное совпадение имени)
        /// </summary>
        public bool OneFilePerDayOnly 
        {
            get
            {
                CheckLoad();
                // Position 1; a missing character falls back to "0", so an empty string reads as
                // false.
                return Fprp.ByteGet(1, "0") == "1";
            }
            set
            {
                // SetFPRP writes the fprp field directly, so only this property is notified rather
                // than the whole list raised by the Fprp setter.
                this.SetFPRP(1, value ? "1" : "0");
                NotifyPropertyChanged(() => this.OneFilePerDayOnly);
            }
        }
        /// <summary>
        /// Возможность добавлять сообщения в существующий файл: 
        /// 0 - нет, 
        /// 1 - да (обязательное проставление флага даты создания и частичное совпадение имени)
        /// </summary>
        public bool CanAddToExistingFile 
        {
            get
            {
                CheckLoad();
                // Position 2; "1" means messages may be added to an existing file.
                return Fprp.ByteGet(2, "0") == "1";
            }
            set
            {
                this.SetFPRP(2, value ? "1" : "0");
                NotifyPropertyChanged(() => this.CanAddToExistingFile);
            }
        }

        /// <summary>
        /// Сброс сквозной нумерации: 0 - никогда, 1 - при создании файла, 2 - ежедневно, 3 - ежемесячно
        /// </summary>
        public RExchangeFileNumberSequenceResetModes SequenceResetRule
        {
            get
            {
                CheckLoad();
                // Position 3 holds one character, the mode's code as a hexadecimal digit, so the
                // stored modes 0–9 read as before and a code of two decimal digits comes back
                // whole (10 is kept as "A"). Any other character makes the parse throw.
                return (RExchangeFileNumberSequenceResetModes)Convert.ToInt32(Fprp.ByteGet(3, "0"), 16);
            }
            set
            {
                // Written as one hexadecimal digit, so a code of more than one decimal digit keeps
                // its single position and leaves the message type length at position 4 as it is.
                this.SetFPRP(3, ((int)value).ToString("X"));
                NotifyPropertyChanged(() => this.SequenceResetRule);
            }
        }
        /// <summary>
        /// Длина типа сообщения
        /// </summary>
        private Nullable<decimal> MessageTypeLength
        {
            get
            {
                CheckLoad();
                // Position 4 holds the message type length; a blank there (or a missing character,
                // through the " " default) means no length, and the second read's "0" default is
                // never used because the first read returned non-blank.
                if (Fprp.ByteGet(4, " ") != " ")
                {
                    // A non-digit character at position 4 makes int.Parse throw a FormatException.
                    return (decimal)int.Parse(Fprp.ByteGet(4, "0"));
                }
                return null;
            }
            set
            {
                // Null is written back as a blank so the getter reads it as no length again.
                this.SetFPRP(4, value.HasValue ? value.ToString() : " ");
                NotifyPropertyChanged(() => this.MessageTypeLength);
            }
        }
        /// <summary>
        /// Файл должен присутствовать заголовок
        /// </summary>
        public bool HasHeader
        {
            get
            {
                CheckLoad();
                // Position 5; "1" means the file must have a header.
                return Fprp.ByteGet(5, "0") == "1";
            }
            set
            {
                this.SetFPRP(5, value ? "1" : "0");
                NotifyPropertyChanged(() => this.HasHeader);
            }
        }

        /// <summary>
        /// Файл должен присутствовать завершающий заголовок
        /// </summary>
        public bool HasTrailer
        {
            get
            {
                CheckLoad();
                // Position 6; "1" means the file must have a trailer.
                return Fprp.ByteGet(6, "0") == "1";
            }
            set
            {
                this.SetFPRP(6, value ? "1" : "0");
                NotifyPropertyChanged(() => this.HasTrailer);
            }
        }
        /// <summary>
        /// Включить в файл сообщения только операций в которых отправитель является ведущим участником
        /// </summary>
        public bool SendingByOpertion
        {
            get
            {
                CheckLoad();
                // Position 15; "1" limits the file to operations where the sender is the leading
                // participant.
                return Fprp.ByteGet(15, "0") == "1";
            }
            set
            {
                this.SetFPRP(15, value ? "1" : "0");
                NotifyPropertyChanged(() => this.SendingByOpertion);
            }
        }
        /// <summary>
        /// Прием с промежуточными фиксациями
        /// </summary>
        public bool ReceiveWithInternalCommits
        {
            get
            {
                CheckLoad();
                // Position 16; "1" enables intermediate commits during receiving.
                return Fprp.ByteGet(16, "0") == "1";
            }
            set
            {
                this.SetFPRP(16, value ? "1" : "0");
                NotifyPropertyChanged(() => this.ReceiveWithInternalCommits);
            }
        }
        /// <summary>
        /// Уровень ошибки для сообщения об отсутствии обработчика принятого сообщения
        /// </summary>
        public RNoHandleReceiveMessageErrorLevels NoHandleReceiveMessageErrorLevel
        {
            get
            {
                CheckLoad();
                RNoHandleReceiveMessageErrorLevels result = RNoHandleReceiveMessageErrorLevels.Ignory;
                // Position 17 is upper-cased first, so "e" and "w" work too; any other character,
                // including the blank default, means Ignory.
                string sym = Fprp.ByteGet(17, " ").ToUpper();
                if (sym == "E")
                    result = RNoHandleReceiveMessageErrorLevels.Error;
                else if (sym == "W")
                    result = RNoHandleReceiveMessageErrorLevels.Warning;
                return result;
            }
            set
            {
                // Ignory is written as a blank, the same value the getter falls back to.
                string sym = " ";
                if (value == RNoHandleReceiveMessageErrorLevels.Error)
                    sym = "E";
                else if (value == RNoHandleReceiveMessageErrorLevels.Warning)
                    sym = "W";
                this.SetFPRP(17, sym);
                NotifyPropertyChanged(() => this.NoHandleReceiveMessageErrorLevel);
            }
        }
        
        /// <summary>
        /// Обрабатывать файл как пачку: 0 - нет, если в файле больше одной операции, то заносить в таблицу пачек
        /// </summary>
        public bool MakeBatchOnReceive
        {
            get
            {
                CheckLoad();
                // Position 7; "1" makes a received file with more than one operation go to the
                // batch table.
                return Fprp.ByteGet(7, "0") == "1";
            }
            set
            {
                this.SetFPRP(7, value ? "1" : "0");
                NotifyPropertyChanged(() => this.MakeBatchOnReceive);
            }
        }
        /// <summary>
        /// Выполнять контроль нумерации файлов при приеме: 0 - нет, 1 - да
        /// </summary>
        public bool CheckFileNumberOnReceive
        {
            get
            {
                CheckLoad();
                // Position 8; "1" turns on file number checks during receiving.
                return Fprp.ByteGet(8, "0") == "1";
            }
            set
            {
                this.SetFPRP(8, value ? "1" : "0");
                NotifyPropertyChanged(() => this.CheckFileNumberOnReceive);
            }
        }
        /// <summary>
        /// Кодировка
        /// </summary>
        private Dictionary<string, RExchangeFileEncodings> Encodings
        {
            get
            {
                // The letter table is built once per instance on first use; each letter at
                // position 9 maps to one encoding, e.g. "O" to Oem and "D" to Base64Ebcdic.
                if (encodings == null)
                {
                    encodings = new Dictionary<string, RExchangeFileEncodings>();
                    encodings.Add("A", RExchangeFileEncodings.Ansi);
                    encodings.Add("O", RExchangeFileEncodings.Oem);
                    encodings.Add("E", RExchangeFileEncodings.Ebcdic);
                    encodings.Add("B", RExchangeFileEncodings.Base64Ansi);
                    encodings.Add("C", RExchangeFileEncodings.Base64Oem);
                    encodings.Add("D", RExchangeFileEncodings.Base64Ebcdic);
                }
                return encodings;
            }
        }
        private Dictionary<string, RExchangeFileEncodings> encodings;
        public RExchangeFileEncodings? Encoding
        {
            get
            {
                CheckLoad();
                RExchangeFileEncodings? result = null;
                RExchangeFileEncodings value;
                // Position 9 defaults to a blank, which is not in the table, so an unset encoding
                // reads as null.
                if(Encodings.TryGetValue(Fprp.ByteGet(9, " "), out value))
                {
                    result = value;
                }
                return result;
            }
            set
            {
                // Reverse lookup: the letter is found by scanning the pairs for the first value
                // equal to the requested encoding.
                var pair = this.Encodings.Where(c => c.Value == value).FirstOrDefault();
                this.SetFPRP(9, pair.Key);
                NotifyPropertyChanged(() => this.Encoding);
            }
        }
        public bool FileNumberInAllFormatContext
        {
            get
            {
                CheckLoad();
                // Position 10, read as a "0"/"1" flag.
                return Fprp.ByteGet(10, "0") == "1";
            }
            set
            {
                this.SetFPRP(10, value ? "1" : "0");
                NotifyPropertyChanged(() => this.FileNumberInAllFormatContext);
            }
        }
        public bool NoDeleteSendFileInfoOnRollback
        {
            get
            {
                CheckLoad();
                // Position 11, read as a "0"/"1" flag.
                return Fprp.ByteGet(11, "0") == "1";
            }
            set
            {
                this.SetFPRP(11, value ? "1" : "0");
                NotifyPropertyChanged(() => this.NoDeleteSendFileInfoOnRollback);
            }
        }
        public bool Change810to643Currency
        {
            get
            {
                CheckLoad();
                // Position 12, read as a "0"/"1" flag.
                return Fprp.ByteGet(12, "0") == "1";
            }
            set
            {
                this.SetFPRP(12, value ? "1" : "0");
                NotifyPropertyChanged(() => this.Change810to643Currency);
            }
        }
        public bool NoEncodingFileHeader
        {
            get
            {
                CheckLoad();
                // Position 13, read as a "0"/"1" flag.
                return Fprp.ByteGet(13, "0") == "1";
            }
            set
            {
                this.SetFPRP(13, value ? "1" : "0");
                NotifyPropertyChanged(() => this.NoEncodingFileHeader);
            }
        }
        public RExchangeFileRowEnds RowEndSymbols
        {
            get
            {
                CheckLoad();
                // Position 14 holds one digit cast to the row-end enum; the default "0" gives
                // value 0, and a non-digit throws.
                return (RExchangeFileRowEnds)int.Parse(Fprp.ByteGet(14, "0"));
            }
            set
            {
                // Written as the enum's decimal number; it fits the single position only while
                // that number has one digit.
                this.SetFPRP(14, ((int)value).ToString());
                NotifyPropertyChanged(() => this.RowEndSymbols);
            }
        }
        #endregion
        #region T91FNAM
        /// <summary>
        /// Шаблоны имен файлов (разделяются ;)
        /// </summary>
        [RSavedProperty("t91fnam", "p_sFNAM")]
        private string Fnam
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(fnam)) fnam = string.Empty;
                return fnam;
            }
            set
            {
                // Dropping both caches makes the next reads of FileNameTemplates and
                // FileNameTemplatesForRegexScan rebuild them from the new text.
                fnam = value;
                RaisePropertyChanged(() => this.Fnam);
                fileNameTemplates = null;
                RaisePropertyChanged(() => this.FileNameTemplates);
                fileNameTemplatesForRegexScan = null;
                RaisePropertyChanged(() => this.FileNameTemplatesForRegexScan);
            }
        }
        private string fnam;
        private List<string> fileNameTemplates;
        public List<string> FileNameTemplates
        {
            get
            {
                CheckLoad();
                // The list is cached and the same instance is returned each time, so callers may
                // edit it and NeedToSaveBase writes the edits back into fnam.
                if (fileNameTemplates == null)
                {
                    fileNameTemplates = new List<string>();
                    if(!string.IsNullOrEmpty(Fnam))
                    {
                        // The Fnam getter above has already turned null into an empty string, so
                        // the field is safe to split; empty entries are dropped, e.g.
                        // "A*.txt;;B?.dat" gives ["A*.txt", "B?.dat"].
                        string[] templates = fnam.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
                        fileNameTemplates.AddRange(templates);
                    }
                }
                return fileNameTemplates;
            }
        }
        private List<System.Text.RegularExpressions.Regex> fileNameTemplatesForRegexScan;
        public List<System.Text.RegularExpressions.Regex> FileNameTemplatesForRegexScan
        {
            get
            {
                CheckLoad();
                // Built once from FileNameTemplates, one case-insensitive regex per template, in
                // the same order as the templates.
                if(fileNameTemplatesForRegexScan == null)
                {
                    fileNameTemplatesForRegexScan = new List<System.Text.RegularExpressions.Regex>();
                    foreach(string template in this.FileNameTemplates)
                    {
                        fileNameTemplatesForRegexScan.Add(new System.Text.RegularExpressions.Regex(GetFileNameTemplatesForRegexScan(template), System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                    }
                }
                return fileNameTemplatesForRegexScan;
            }
        }
        #endregion
        #region T91BTCR
        [RSavedProperty("t91btcr", "p_nBTCR")]
        private Nullable<decimal> Btcr
        {
            get
            {
                CheckLoad();
                return btcr;
            }
            set
            {
                // The enum is derived from the number, and a null number becomes 0.
                btcr = value;
                NotifyPropertyChanged(() => this.Btcr);
                clearingBatchRule = (RExchangeFileClearingMessageBatchMethods)(int)(btcr.HasValue ? btcr.Value : 0);
                RaisePropertyChanged(() => this.ClearingBatchRule);
            }
        }
        private Nullable<decimal> btcr;
        private RExchangeFileClearingMessageBatchMethods clearingBatchRule;
        public RExchangeFileClearingMessageBatchMethods ClearingBatchRule
        {
            // Like the other properties, this getter calls CheckLoad, so it reflects the stored
            // method once loaded.
            get
            {
                CheckLoad();
                return clearingBatchRule;
            }
            set
            {
                // Writes the btcr field directly, so the number follows the enum without
                // re-deriving it through the Btcr setter.
                clearingBatchRule = value;
                btcr = (decimal)(int)clearingBatchRule;
                RaisePropertyChanged(() => this.ClearingBatchRule);
            }
        }
        #endregion
        #region T91SUSE
        /// <summary>
        /// Правила использования при отсутствии обработчика: 
        /// для отсылки файлов None, для получения None, для файлов с ошибкой None
        /// </summary>
        [RSavedProperty("t91suse", "p_sSUSE")]
        private string Suse
        {
            get
            {
                CheckLoad();
                // The stored rules text is normalised to an empty string rather than null.
                if (string.IsNullOrEmpty(suse)) suse = string.Empty;
                return suse;
            }
            set
            {
                suse = value;
                RaisePropertyChanged(() => this.Suse);
            }
        }
        private string suse;
        #endregion
        #region Converters
        private bool initConverters;
        private RExchangeFileConverterSetting converters;
        public RExchangeFileConverterSetting Converters
        {
            get
            {
                CheckLoad();
                // A separate flag marks the lookup as done, so even a null result is kept and the
                // pool is not queried again; the lookup uses the raw eftp and fltp fields.
                if(!initConverters)
                {
                    initConverters = true;
                    converters = RExchangeFileConverterSettingCollectionPull.GetConverter(eftp, fltp);
                }
                return converters;
            }
        }
        #endregion
        #region Save
        protected override bool NeedToSaveBase
        {
            get
            {
                // Reading FileNameTemplates first builds the list from fnam while it still holds
                // the old text; fnam is then rebuilt from that list.
                var troed = this.FileNameTemplates;
                fnam = string.Empty;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach(var template in this.FileNameTemplates)
                {
                    if (sb.Length > 0) sb.Append(';');
                    sb.Append(template);
                }
                // Templates are rejoined with ';', e.g. ["A*.txt", "B?.dat"] gives
                // "A*.txt;B?.dat"; the getter then returns false either way.
                fnam = sb.ToString();
                return false;
            }
        }
        protected override void VirtSaveBase(IRSaveProvider provider)
        {
            // The joined template text is limited to 2000 characters; a longer value throws
            // RGeneralException before the save goes further.
            int maxLength = 2000;
            if(fnam.Length > maxLength)
            {
                throw new RGeneralException("Общая длина поля с шаблонами имен файлов привысило максимально возможное значение (" + maxLength + ")");
            }
        }
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // When only the ID is known and the composite key is still empty, the key is resolved
            // through the service before base loading, which the attributed load procedure takes
            // it from.
            if (ID != 0 && FileFormatID == 0 && string.IsNullOrEmpty(FileType))
            {
                var service = new RLoadExchangeFileTypeSettingByIDService(ID);
                service.Execute();
                this.eftp = service.EFTP;
                this.fltp = service.FLTP;
            }
            base.VirtLoad(pConnection);
        }
        #endregion
        private void SetFPRP(int pos, string sym)
        {
            // Going through the Fprp getter turns a null string into an empty one before ByteSet
            // writes the character at the given position.
            fprp = this.Fprp.ByteSet(pos, sym);
        }

        /// <summary>
        /// Проверяет соответствие имени файла шаблонам имен файлов
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        public bool FileNameIsMatch(string fileName)
        {
            bool result = false;
            // Tries the compiled templates in order and stops at the first match; with no
            // templates the result is false.
            foreach(var reg in this.FileNameTemplatesForRegexScan)
            {
                var match = reg.Match(fileName);
                if (match.Success)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Формирует регулярные выражения из шаблонов имени файла
        /// </summary>
        /// <param name="template">Шаблон имени файла</param>
        private string GetFileNameTemplatesForRegexScan(string template)
        {
            // Translates one name template into an anchored pattern: '.' becomes a literal dot,
            // '?' any one character, '*' any run, and a marker (@, #, & or ~) followed by a digit
            // n becomes n arbitrary characters; e.g. "F#2.dat" gives "^F..[.]dat$".
            bool fixSimvolCount = false;
            string fixReguler = "";
            var sb = new System.Text.StringBuilder();
            for(int i = 0; i < template.Length; i++)
            {
                var c = template.Substring(i, 1);
                // A marker character only arms the count; the digit that follows it decides how
                // many characters are matched.
                if (c != "@" && c != "#" && c != "&" && c != "~")
                {
                    if (fixSimvolCount)
                    {
                        int simvolCount;
                        // Only one character is parsed, so a count is always 0 to 9.
                        if(int.TryParse(c.ToString(), out simvolCount))
                        {
                            // PadRight never shortens its string, so a count of 0 still yields one
                            // ".".
                            sb.Append(".".PadRight(simvolCount, '.'));
                            if(fixReguler == "@")
                            {
                                i = i + simvolCount;
                            }
                            fixSimvolCount = false;
                        }
                        else
                        {
                            // A non-digit after a marker ends the translation; anything built so
                            // far is still anchored and used.
                            break;
                        }
                    }
                    else if(c == ".")
                    {
                        // The dot is wrapped in a character class so it matches only a literal
                        // '.'.
                        sb.Append("[" + c + "]");
                    }
                    else if (c == "?")
                    {
                        sb.Append(".");
                    }
                    else if (c == "*")
                    {
                        sb.Append(".*");
                    }
                    else
                    {
                        // Other characters go into the pattern as they are, so any regex syntax in
                        // a template keeps its regex meaning.
                        sb.Append(c);
                    }
                }
                else
                {
                    fixSimvolCount = true;
                    fixReguler = c;
                }
            }
            // Anchors are added only to a non-empty pattern; a template that produces no pattern
            // text yields an empty regex, which matches every file name.
            if (sb.Length > 0)
            {
                sb.Insert(0, "^");
                sb.Append("$");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Получает текущий рабочий каталог
        /// </summary>
        /// <param name="objectID">Идентификатор контрагента (участник, банк-участник)</param>
        /// <param name="direction">Направление файла работы</param>
        /// <param name="directoryType">Тип файла для обработки</param>
        public string GetWorkingDirectory(decimal objectID, RExchangeFileDirectionTypes direction, RExchangeFileDirectoryTypes directoryType)
        {
            // Uses the shared member path collection as the source of per-contragent directory
            // overrides.
            return this.GetWorkingDirectory(objectID, direction, directoryType, RExchangeFileMemberPathSettingCollection.MemberPathSetting);
        }
        /// <summary>
        /// Получает текущий рабочий каталог
        /// </summary>
        /// <param name="objectID">Идентификатор контрагента (участник, банк-участник)</param>
        /// <param name="direction">Направление файла работы</param>
        /// <param name="directoryType">Тип файла для обработки</param>
        /// <param name="userPathSetting">Варианты расположения каталога для обработки</param>
        public string GetWorkingDirectory(decimal objectID, RExchangeFileDirectionTypes direction, RExchangeFileDirectoryTypes directoryType, RExchangeFileMemberPathSettingCollection userPathSetting)
        {
            string rootPath = string.Empty;
            string path = string.Empty;
            // For every contragent type except a settlement bank, the directory code is
            // ConfigDirectoryName, with "DirMAIL_SOURCE" replaced by "DirMAIL" for sending when
            // the directory type is Source, Unknow or Out.
            if(ContragentType != RExchangeFileTypeContragentType.SettlementBank)
            {
                if(direction == RExchangeFileDirectionTypes.Send && (directoryType == RExchangeFileDirectoryTypes.Source || directoryType == RExchangeFileDirectoryTypes.Unknow) && ConfigDirectoryName == "DirMAIL_SOURCE")
                {
                    path = "DirMAIL";
                }
                else if (direction == RExchangeFileDirectionTypes.Send && directoryType == RExchangeFileDirectoryTypes.Out && ConfigDirectoryName == "DirMAIL_SOURCE")
                {
                    path = "DirMAIL";
                }
                else
                {
                    path = ConfigDirectoryName;
                }
            }
            else
            {
                // Settlement banks use fixed codes chosen by direction alone: Send gives
                // "DirPAY_IN", any other direction "DirPAY_OUT".
                if (direction == RExchangeFileDirectionTypes.Send)
                {
                    path = "DirPAY_IN";
                }
                else
                {
                    path = "DirPAY_OUT";
                }
            }

            if (!string.IsNullOrEmpty(path))
            {
                // An override set for this file type, directory code and contragent takes
                // precedence; without one, the directory configured for the code is used.
                RExchangeFileMemberPathSetting userPath = userPathSetting.GetMemberPathSetting(this, path, objectID);
                if (userPath != null)
                {
                    rootPath = userPath.Path;
                }
                else
                {
                    rootPath = RExchangeFileDirSettingPull.GetDirectory(path);
                }
            }

            // Appends the contragent ID and the subfolder for the directory type, each ending in a
            // backslash; e.g. root "X", ID 12345 and subfolder "IN" give "X\12345\IN\". An empty
            // root is returned as it is.
            if (!string.IsNullOrEmpty(rootPath))
            {
                var sb = new System.Text.StringBuilder();
                sb.Append(rootPath);
                addDirectoryPath(sb);
                // Convert.ToInt64 rounds the decimal ID to a whole number, so the folder name has
                // no fractional part.
                sb.Append(Convert.ToInt64(objectID).ToString());
                addDirectoryPath(sb);
                sb.Append(RExchangeFileDirSettingPull.GetDirectoryForDirectionType(directoryType));
                addDirectoryPath(sb);
                rootPath = sb.ToString();
            }
            return rootPath;
        }
        private void addDirectoryPath(StringBuilder sb)
        {
            string path = sb.ToString();
            // A backslash is added only when the text does not already end in one, so a root like
            // "X\" does not get a doubled separator.
            if (path.Length == 0 || path.Substring(path.Length - 1, 1) != "\\")
            {
                sb.Append("\\");
            }
        }
        #region Services

        public void CreateReceiveFileService(IRSaveProvider connection, IScriptState scriptState, RObject sender, System.IO.FileInfo file)
        {
            // Builds the receive service for this file type, the given file and its sender, and
            // runs it on the caller's connection.
            RCreatePostReceiveFileService service = 
                new RCreatePostReceiveFileService(scriptState, sender, this, file);
            service.Execute(connection);
        }

        public void CreateSendFileService(IRSaveProvider connection, IScriptState scriptState, RObject sender, RObject receiver, string workingDirectory)
        {
            // Builds the send service for this file type between the sender and the receiver in
            // the given working directory, and runs it on the caller's connection.
            RCreatePostSendFileService service =
                new RCreatePostSendFileService(scriptState, sender, receiver, this, workingDirectory);
            service.Execute(connection);
        }

        #endregion

        #region XML

        protected override string GetXML()
        {
            // XML export is delegated to RFileTypeSettingXML, which reads this setting.
            RFileTypeSettingXML serv = new RFileTypeSettingXML(this);
            return serv.GetXMLClobContent();
        }

        protected override decimal SaveFromXML(IRSaveProvider pConnection, System.Xml.XmlNode loadedFromXMLDocument)
        {
            // XML import is delegated to the same helper, which saves through the given connection
            // and returns its decimal result.
            RFileTypeSettingXML serv = new RFileTypeSettingXML(this);
            return serv.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
        #endregion
    }
}
