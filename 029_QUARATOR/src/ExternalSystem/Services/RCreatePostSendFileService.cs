using QUARATOR.Core.OperationEngine;
using QUARATOR.Interfaces.ServiceRuntime;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.Services
{
    /// <summary>
    /// Сервис создания записи об обработке файла обмена.
    /// </summary>
    [RServiceName("FILE_SEND.CreateSendFileRecord", AutoAddErrorParam = true)]
    internal class RCreatePostSendFileService : RExecServiceAdapter
    {
        /// <summary>
        /// Инициализация экземпляра класса <see cref="RCreatePostSendFileService"/>.
        /// </summary>
        public RCreatePostSendFileService(IScriptState ss, RObject sender,
            RObject receiver, RExchangeFileTypeSetting fileType, string workingDirectory)
        {
            this.FileType = fileType;
            this.SS = ss;
            this.Sender = sender;
            this.Receiver = receiver;
            this.WorkingDirectory = workingDirectory;
        }

        /// <summary>
        /// Состояние выполнения скрипта.
        /// </summary>
        [RNonServicePropertyAttribute]
        public IScriptState SS
        {
            get;
            set;
        }

        /// <summary>
        /// Объект-отправитель.
        /// </summary>
        [RNonServicePropertyAttribute]
        public RObject Sender
        {
            get;
            set;
        }

        /// <summary>
        /// Объект-получатель.
        /// </summary>
        [RNonServicePropertyAttribute]
        public RObject Receiver
        {
            get;
            set;
        }

        /// <summary>
        /// Профиль вида обмена.
        /// </summary>
        [RNonServicePropertyAttribute]
        public RExchangeFileTypeSetting FileType
        {
            get;
            set;
        }

        /// <summary>
        /// Данные по операции.
        /// </summary>
        [RServicePropertyAttribute("p_nOPID")]
        private decimal? OPID
        {
            get { return SS.OPID; }
        }

        /// <summary>
        /// Данные по процессу.
        /// </summary>
        [RServicePropertyAttribute("p_nPHID")]
        private decimal? PHID
        {
            get { return SS.PHID; }
        }

        /// <summary>
        /// Формат файла.
        /// </summary>
        [RServicePropertyAttribute("p_nEFTP")]
        private decimal? EFTP
        {
            get { return FileType.FileFormatID; }
        }

        /// <summary>
        /// Тип файла.
        /// </summary>
        [RServicePropertyAttribute("p_sFLTP")]
        private string FLTP
        {
            get { return FileType.FileType; }
        }

        /// <summary>
        /// Участник-отправитель.
        /// </summary>
        [RServicePropertyAttribute("p_nMBID")]
        private decimal? MBID
        {
            // Here the member parameter holds the sender's ID, while the recipient goes to
            // p_nP100.
            get { return Sender.ID; }
        }

        /// <summary>
        /// Тип объекта-получателя.
        /// </summary>
        [RServicePropertyAttribute("p_nDCTP")]
        private decimal? DCTP
        {
            // DCTP carries the receiver's type here, whereas the receive service sends the
            // sender's type.
            get { return Receiver.TypeID; }
        }

        /// <summary>
        /// Объект-получатель.
        /// </summary>
        [RServicePropertyAttribute("p_nP100")]
        private decimal? P100
        {
            get { return Receiver.ID; }
        }

        /// <summary>
        /// Подкаталог обработки файлов, назначенный файлу.
        /// </summary>
        [RServicePropertyAttribute("p_sWorkDir")]
        private string WorkingDirectory
        {
            get;
            set;
        }
    }
}
