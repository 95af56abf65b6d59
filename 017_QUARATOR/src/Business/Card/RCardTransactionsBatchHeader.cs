    /*
     * Holds the header of one card transaction batch, keyed by BTCH and filled by the
     * TRANZ.GETS07_CRS load procedure, which takes BTCH as the Int64 input parameter p_nBTCH. Each
     * data property maps to an S07 column through RSavedProperty. Its getter calls the base
     * class's CheckLoad before returning the field, and its setter stores the value and raises a
     * change notification. The key has to be set first, through the decimal constructor or the
     * BTCH setter, because the load parameter is read from it.
     */
    using System;
    using System.Data;

    using QUARATOR.Common;
    using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{


	[RLoadProcedure( "TRANZ.GETS07_CRS" )]
    [RSavedClassProperty( "p_nBTCH", "", "BTCH", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Int64 )]
	public class RCardTransactionsBatchHeader: RBaseObject, ICardTransactionsBatchHeader
	{
		#region === Конструкторы ============================================================
		/// <summary>
		/// Stores only the key and, like the parameterless constructor, passes false to the base
		/// constructor.
		/// </summary>
		public RCardTransactionsBatchHeader(decimal id) : base(false) 
        {
            this.BTCH = id;
        }

		public RCardTransactionsBatchHeader() : base(false) {}

		/// <summary>
		/// The only constructor that lets the caller choose the flag handed to the base
		/// constructor.
		/// </summary>
		public RCardTransactionsBatchHeader(Boolean bNew) : base(bNew) {}
		#endregion
		#region === Поля класса =============================================================
        /// <summary>
		/// ИД
		/// </summary>
		private Decimal nBTCH;

        /// <summary>
        /// S07P094
        /// </summary>
        private Decimal? nP094;
        /// <summary>
        /// S07P093
        /// </summary>
        private Decimal? nP093;
        /// <summary>
        /// Дата и время транзакции
        /// </summary>
        private DateTime? dtP028;
        /// <summary>
        /// Контрольная сумма
        /// </summary>
        private Decimal? nP029;
        /// <summary>
        /// Идентификатор типа сообщения
        /// </summary>
        private Int32? nMTID;
        #endregion
		#region === Публичные методы ========================================================
        #endregion
		#region === Публичные свойства ======================================================
        /// <summary>
		/// ИД
		/// </summary>
		public Decimal BTCH
		{
			// Skips CheckLoad, since BTCH is the input of the load rather than one of its results.
			get { return this.nBTCH ; }
			set { this.nBTCH = value; }
		}
        /// <summary>
		/// "S07P094"
		/// </summary>
        [RSavedProperty("S07P094", "")]
		public Decimal? P094
		{
			get {
                this.CheckLoad();
                return this.nP094;
                }
			// The setter does not call CheckLoad. It only stores the value and names the property
			// to NotifyPropertyChanged through an expression.
			set {
                this.nP094 = value;
                this.NotifyPropertyChanged(() => P094);
			}
		}
		/// <summary>
		/// "S07P093"
		/// </summary>
        [RSavedProperty("S07P093", "")]
		public Decimal? P093
		{
			get {
                this.CheckLoad();
                return this.nP093;
                }
			set {
                this.nP093 = value;
                this.NotifyPropertyChanged(() => P093);
			}
		}
		/// <summary>
		/// "Дата и время транзакции"
		/// </summary>
        [RSavedProperty("S07P028", "")]
		public DateTime? P028
		{
			get {
                this.CheckLoad();
                return this.dtP028;
                }
			set {
                this.dtP028 = value;
                this.NotifyPropertyChanged(() => P028);
			}
		}
		/// <summary>
		/// "Контрольная сумма"
		/// </summary>
        [RSavedProperty("S07P029", "")]
		public Decimal? P029
		{
			get {
                this.CheckLoad();
                return this.nP029;
                }
			set {
                this.nP029 = value;
                this.NotifyPropertyChanged(() => P029);
			}
		}
		/// <summary>
		/// "Идентификатор типа сообщения"
		/// </summary>
        [RSavedProperty("S07MTID", "")]
		public Int32? MTID
		{
			// Getter only: the message type can be filled only through the S07MTID mapping and
			// can't be changed through this class.
			get {
                this.CheckLoad();
                return this.nMTID;
                }
		}
        #endregion
	}
}
