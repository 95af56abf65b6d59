/*
 * Client cashier document that adds a single-document flag to the client source document. The flag
 * is exposed as SinglePar, a decimal 1 or 0, which the class attributes declare as the PSNGL input
 * of the load procedure, next to ID as POPID.
 */
using System;
using JetBrains.Annotations;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Service;
using QUARATOR.Business.Client;
using QUARATOR.Business.Client.Service;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using System.Data;
using QUARATOR.ExternalSystem;


namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Представляет клиенский кассовый документ
    /// </summary>
    [RLoadProcedure("SourceDoc.GetClientCashierDoc", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedClassProperty("PSNGL", "PSNGL", "SinglePar", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    [RSavedClassProperty("POPID", "POPID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    public class RClientCashierDoc : RClientSourceDoc
    {
        private bool _SingleDoc;

        public RClientCashierDoc() { }

        /// <summary>
        /// opid goes to the RClientSourceDoc id constructor, and singledoc is kept only in this
        /// class.
        /// </summary>
        public RClientCashierDoc(decimal opid, bool singledoc)
            : base(opid)
        {
            this._SingleDoc = singledoc;
        }

        public bool SingleDoc
        {
            get { return _SingleDoc; }
            set { _SingleDoc = value; }
        }

        /// <summary>
        /// Read-only numeric form of SingleDoc for the load parameter: true gives 1, false gives 0.
        /// </summary>
        public decimal SinglePar
        {
            get { return this.SingleDoc ? 1 : 0; }
        }

        /// <summary>
        /// Adds nothing to the base save, so saving runs RClientSourceDoc.VirtSave unchanged.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
        }
    }
}
