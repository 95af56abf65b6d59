using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Коллекция профилей видов обмена
    /// </summary>
    [RReadCollection("FILE_RECEIVE.GetT91_SRC", RReadMethod.ReadFromServiceByPaging, ColID = "ID")]
    public class RExchangeFileTypeSettingCollection : RObjectCollection<RExchangeFileTypeSetting>
    {
        /// <summary>
        /// Backing field for Fltp; the getter turns null into an empty string so filters never pass
        /// null to the service.
        /// </summary>
        private string fltp;

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileTypeSettingCollection"/>.
        /// </summary>
        public RExchangeFileTypeSettingCollection()
        {
            // Resets the filter so a collection built without arguments is loaded with no format
            // restriction.
            Initilize();
        }

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileTypeSettingCollection"/>.
        /// </summary>
        /// <param name="coll">Коллекция профилей видов обмена.</param>
        public RExchangeFileTypeSettingCollection(IEnumerable<RExchangeFileTypeSetting> coll)
            : base(coll)
        {
            Initilize();
        }

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileTypeSettingCollection"/>.
        /// </summary>
        /// <param name="eftp">Формат вида обмена</param>
        public RExchangeFileTypeSettingCollection(decimal eftp)
            : this()
        {
            // Runs after the chained parameterless constructor, so this value overrides the null
            // set by Initilize.
            this.Eftp = eftp;
        }

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileTypeSettingCollection"/>.
        /// </summary>
        /// <param name="eftp">Формат вида обмена</param>
        /// <param name="fltp">Тип файла обмена</param>
        public RExchangeFileTypeSettingCollection(decimal eftp, string fltp)
            : this(eftp)
        {
            // Set last, after the eftp constructor chain has already cleared Fltp to an empty
            // string.
            this.Fltp = fltp;
        }

        /// <summary>
        /// Метод инициализации класса
        /// </summary>
        private void Initilize()
        {
            this.Fltp = String.Empty;
            this.Eftp = null;
        }

        /// <summary>
        /// Получает профиль вида обмена по формату и типу файла обмена.
        /// </summary>
        /// <param name="eftp">Формат вида обмена.</param>
        /// <param name="fltp">Тип файла обмена.</param>
        /// <returns>Отыскиваемый профиль или <see langword="null"/>.</returns>
        public RExchangeFileTypeSetting GetByFormat(decimal eftp, string fltp)
        {
            // Comparison is exact and case-sensitive; with duplicate profiles the first loaded one
            // wins, and null is returned on no match.
            return this.Where(v => v.FileFormatID == eftp && v.FileType == fltp).FirstOrDefault();
        }

        /// <summary>
        /// Список профилей видов обмена по формату и типу файла обмена.
        /// </summary>
        /// <param name="eftp">Формат вида обмена.</param>
        /// <returns>Список отыскиваемых профилей.</returns>
        public List<RExchangeFileTypeSetting> GetByFormat(decimal eftp)
        {
            // Returns a new list, so callers can modify it without changing the collection; empty
            // when nothing matches.
            return this.Where(v => v.FileFormatID == eftp).ToList();
        }

        /// <summary>
        /// Формат вида обмена
        /// </summary>
        [RServicePropertyAttribute("p_nEFTP")]
        public decimal? Eftp { get; set; }

        /// <summary>
        /// Тип файла обмена
        /// </summary>
        [RServicePropertyAttribute("p_sFLTP")]
        public string Fltp
        {
            get 
            {
                // Stores an empty string in place of null, so the p_sFLTP parameter is never null.
                if (String.IsNullOrEmpty(fltp))
                {
                    fltp = String.Empty;
                }
                return fltp; 
            }
            set 
            {
                fltp = value; 
            }
        }
    }
}
