#region Using Directives

using QUARATOR.Business.Client;
using QUARATOR.Common;

#endregion

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Представляет список клиентских первичных документов
    /// </summary>
    [RReadCollection("SourceDoc.GetSourceDocS_CRS", AutoAddErrorParam = false, ColID="n03seid")]
    public class RClientSourceDocList : RObjectCollection<RClientSourceDoc>
    {
        #region constructors

        public RClientSourceDocList() { }

        /// <summary>
        /// Создает список первичных документов по идентификатору операции
        /// </summary>
        /// <param name="opid">идентификатор операции</param>
        public RClientSourceDocList(decimal? opid)
        {
            this._POPID = opid;
        }

        #endregion

        #region Service properties

        private decimal? _POPID;
        /// <summary>
        /// Идентификатор операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        public decimal? POPID
        {
            get { return this._POPID; }
            set { this._POPID = value; }
        }

        #endregion
    }
}
