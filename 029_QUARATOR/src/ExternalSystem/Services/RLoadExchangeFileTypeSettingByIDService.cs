using System.Data;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.Services
{
    /// <summary>
    /// Сервис загрузки профиля вида обмена.
    /// </summary>
    [RServiceName("FILE_RECEIVE.ParseT91VirtualID", AutoAddErrorParam = false)]
    internal class RLoadExchangeFileTypeSettingByIDService : RExecServiceAdapter
    {
        /// <summary>
        /// Уникальный идентификатор профиля.
        /// </summary>
        [RServicePropertyAttribute("p_nID")]
        decimal ID 
        {
            get; set;
        }

        /// <summary>
        /// Формат разбираемого файла.
        /// </summary>
        [RServicePropertyAttribute("p_nEFTP", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int)]
        public decimal EFTP
        {
            get;
            private set;
        }

        /// <summary>
        /// Тип файла обмена.
        /// </summary>
        [RServicePropertyAttribute("p_sFLTP", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar, Size = 10)]
        public string FLTP
        {
            get;
            private set;
        }

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RLoadExchangeFileTypeSettingByIDService"/>.
        /// </summary>
        /// <param name="iD">Уникальный идентификатор профиля.</param>
        public RLoadExchangeFileTypeSettingByIDService(decimal iD)
        {
            // The parameterless properties EFTP and FLTP are filled only from output parameters.
            this.ID = iD;
        }
    }
}
