using System.Collections.Generic;
using QUARATOR.Business.Card;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Коллекция процессинговых кодов МПС.
    /// </summary>
    [RReadCollection("tranz.GetProcCodes")]
    public class RProcessingCodeCollection : RBaseObjectCollection<RProcessingCode>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RProcessingCodeCollection()
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="coll">Исходные процессинговые коды</param>
        public RProcessingCodeCollection(IEnumerable<RProcessingCode> coll)
            : base(coll) { }
    }

    /// <summary>
    /// Класс для хранения глобального кэша коллкций процессинговых кодов 
    /// </summary>
    public class RProcessingCodeCollectionPull
    {
        /// <summary>
        /// Список всех процессинговых кодов
        /// </summary>
        private static RProcessingCodeCollection _allProcessingCodes;
        /// <summary>
        /// Loaded once on first access and shared for the process from then on. There is no lock,
        /// so two threads reading it for the first time may each load a collection.
        /// </summary>
        public static RProcessingCodeCollection AllProcessingCodes
        {
            get
            {
                if (_allProcessingCodes == null)
                {
                    _allProcessingCodes = new RProcessingCodeCollection();
                    // A failed Load leaves the field already set, so later reads return that
                    // collection without loading again.
                    _allProcessingCodes.Load();
                }

                return _allProcessingCodes;
            }
        }
    }
}
