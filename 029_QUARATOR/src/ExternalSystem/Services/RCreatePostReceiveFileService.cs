using System.Data;
using System.IO;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Interfaces.ServiceRuntime;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.Services
{
    /// <summary>
    /// Сервис создания записи об обработке файла обмена.
    /// </summary>
    [RServiceName("FILE_RECEIVE.CreateReceiveFileRecord", AutoAddErrorParam = true)]
    internal class RCreatePostReceiveFileService : RExecServiceAdapter
    {
        /// <summary>
        /// Инициализация элемента <see cref="RCreatePostReceiveFileService"/>.
        /// </summary>
        public RCreatePostReceiveFileService(IScriptState ss, RObject sender, RExchangeFileTypeSetting fileType, FileInfo file)
        {
            this.FileType = fileType;
            this.SS = ss;
            this.Sender = sender;
            this.File = file;
        }
        
        /// <summary>
        /// Состояние выполнения скрипта.
        /// </summary>
        [RNonServicePropertyAttribute]
        public IScriptState SS { get; set; }

        /// <summary>
        /// Объект-отправитель.
        /// </summary>
        [RNonServicePropertyAttribute]
        public RObject Sender { get; set; }
        
        /// <summary>
        /// Профиль вида обмена.
        /// </summary>
        [RNonServicePropertyAttribute]
        public RExchangeFileTypeSetting FileType { get; set; }

        /// <summary>
        /// Обрабатываемый файл.
        /// </summary>
        [RNonServicePropertyAttribute]
        public FileInfo File { get; set; }

        /// <summary>
        /// Данные по операции.
        /// </summary>
        [RServicePropertyAttribute("p_nOPID")]
        private decimal? OPID
        {
            // SS must be set before the service runs; these getters read it when the parameters
            // are built.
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
        /// Объект-отправитель.
        /// </summary>
        [RServicePropertyAttribute("p_nP033")]
        private decimal? P033
        {
            get { return Sender.ID; }
        }

        /// <summary>
        /// Тип объекта-отправителя.
        /// </summary>
        [RServicePropertyAttribute("p_nDCTP")]
        private decimal? DCTP
        {
            get { return Sender.TypeID; }
        }
        
        /// <summary>
        /// Получатель.
        /// </summary>
        [RServicePropertyAttribute("p_nMBID")]
        private decimal? MBID
        {
            // Always sent as null; the receive record has no recipient member.
            get { return null; }
        }

        /// <summary>
        /// Полное имя файла в файловой системе на сервере.
        /// </summary>
        [RServicePropertyAttribute("p_sFNAM")]
        private string FNAM
        {
            get { return File.FullName; }
        }

        /// <summary>
        /// Первичный ключ созданной записи.
        /// </summary>
        [RServicePropertyAttribute("p_nFRID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Int)]
        public decimal? FRID { get; private set; }
    }
}
