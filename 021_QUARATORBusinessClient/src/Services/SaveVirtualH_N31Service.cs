using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Сервис сохранения виртуального клиента
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_H_N31", AutoAddErrorParam = false)]
    internal class SaveVirtualH_N31Service : RExecServiceAdapter
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="client">Виртуальный клиент.</param>
        /// <param name="tmpHTID">Идентификатор временно созданного клиента (H_N34)</param>
        public SaveVirtualH_N31Service(RHistoricalClient client, decimal? tmpHTID)
        {
            Client = client;
            TmpHTID = tmpHTID;
        }

        /// <summary>
        /// Виртуальный клиент
        /// </summary>
        [RNonServiceProperty]
        private RHistoricalClient Client { get; set; }

        /// <summary>
        /// Идентификатор временно созданного клиента (H_N34)
        /// </summary>
        [RNonServiceProperty]
        private decimal? TmpHTID { get; set; }

        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        [RServiceProperty("CLID")] 
        private decimal? CLID
        {
            get { return Client.ClientId; }
        }

        /// <summary>
        /// Фамилия родительного падежа, для физ. лица
        /// </summary>
        [RServiceProperty("NAMF")]
        private string NAMF
        {
            get { return Client.NAMF; }
        }

        /// <summary>
        /// Имя родительного падежа, для физ. лица
        /// </summary>
        [RServiceProperty("NAMI")] 
        private string NAMI
        {
            get { return Client.NAMI; }
        }

        /// <summary>
        /// Отчество родительного падежа, для физ. лица
        /// </summary>
        [RServiceProperty("NAMO")]
        private string NAMO
        {
            get { return Client.NAMO; }
        }

        /// <summary>
        /// Фамилия дательного падежа, для физ. лица
        /// </summary>
        [RServiceProperty("NMLF")] 
        private string NMLF
        {
            get { return Client.NMLF; }
        }

        /// <summary>
        /// Имя дательного падежа, для физ. лица
        /// </summary>
        [RServiceProperty("NMLI")]
        private string NMLI
        {
            get { return Client.NMLI; }
        }

        /// <summary>
        /// Отчество дательного падежа, для физ. лица
        /// </summary>
        [RServiceProperty("NMLO")]
        private string NMLO
        {
            get { return Client.NMLO; }
        }

        /// <summary>
        /// Работа, для физ. лица
        /// </summary>
        [RServiceProperty("WORK")]
        private string WORK
        {
            get { return Client.WorkPlace; }
        }

        /// <summary>
        /// Место рождения, для физ. лица
        /// </summary>
        [RServiceProperty("LBIR")] 
        private string LBIR
        {
            get { return Client.BithPlace; }
        }

        /// <summary>
        /// Пол
        /// </summary>
        [RServiceProperty("TSEX")]
        private short? TSEX
        {
            get { return Client.TSEX; }
        }

        /// <summary>
        /// Кем создан
        /// </summary>
        [RServiceProperty("OPRI")]
        private decimal? OPRI
        {
            get
            {
                // Each reference field below is sent as the ID of the linked object, or null when
                // that object is not set.
                if (Client.Creator != null)
                {
                    return Client.Creator.ID;
                }

                return null;
            }
        }

        /// <summary>
        /// Где создан
        /// </summary>
        [RServiceProperty("OWID")]
        private decimal? OWID
        {
            get
            {
                if (Client.CreatorDepartment != null)
                {
                    return Client.CreatorDepartment.ID;
                }

                return null;
            }
        }

        /// <summary>
        /// Дата рождения
        /// </summary>
        [RServiceProperty("BITH")]
        private DateTime? BITH
        {
            get { return Client.BITH; }
        }

        /// <summary>
        /// Дата создания
        /// </summary>
        [RServiceProperty("DTST")]
        private DateTime? DTST
        {
            get { return Client.CreateDate; }
        }

        /// <summary>
        /// Дата смерти
        /// </summary>
        [RServiceProperty("DETH")]
        private DateTime? DETH
        {
            get { return Client.DeathDate; }
        }

        /// <summary>
        /// Страна
        /// </summary>
        [RServiceProperty("CNTR")] 
        private decimal? CNTR
        {
            get
            {
                if (Client.Citizenship != null)
                {
                    return Client.Citizenship.ID;
                }

                return null;
            }
        }

        /// <summary>
        /// ИНН
        /// </summary>
        [RServiceProperty("CINN")]
        private string CINN
        {
            get { return Client.INN; }
        }

        /// <summary>
        /// Код клиента
        /// </summary>
        [RServiceProperty("CLCD")] 
        private string CLCD
        {
            get { return Client.Code; }
        }

        /// <summary>
        /// Филиал
        /// </summary>
        [RServiceProperty("CLFL")]
        private string CLFL
        {
            get { return Client.CLFL; }
        }

        /// <summary>
        /// Тег доступа
        /// </summary>
        [RServiceProperty("TAGO")]
        private decimal? TAGO
        {
            get
            {
                if (Client.AccessTag != null)
                {
                    return Client.AccessTag.ID;
                }

                return null;
            }
        }

        /// <summary>
        /// Дата модификации
        /// </summary>
        [RServiceProperty("CDAT")]
        private DateTime? CDAT
        {
            get { return Client.ModifyDate; }
        }

        /// <summary>
        /// Носитель
        /// </summary>
        [RServiceProperty("ESID")]
        private string ESID
        {
            get { return Client.ESID; }
        }

        /// <summary>
        /// Вид
        /// </summary>
        [RServiceProperty("TPID")]
        private decimal? TPID
        {
            get { return Client.TypeID; }
        }

        /// <summary>
        /// Примечание
        /// </summary>
        [RServiceProperty("TIEM")]
        private string TIEM
        {
            get { return Client.Treatment; }
        }

        /// <summary>
        /// HTID
        /// </summary>
        [RServiceProperty("HTID")] 
        private decimal? HTID
        {
            get
            {
                // A real historical ID has priority; when it is 0 the client has not been saved,
                // and the temporary ID is sent instead, which may also be null.
                if (Client.ID != 0)
                {
                    return Client.ID;
                }
                 return TmpHTID;
            }
        }
    }
}
