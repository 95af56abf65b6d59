/*
 * Represents a remittance that registers itself, and later its discharge, with an external
 * provider by handing each step to a service object run over the caller's connection. Each method
 * builds its service around this remittance and executes it. If the service reports a non-empty
 * error, the error text and parameters are copied onto the remittance and then thrown as
 * RGeneralException. Registration stores the service's CNR as ExternalNumber only when no error
 * occurred. Loading is left entirely to the base class.
 */
using System;

using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;

using QUARATOR.Business.Payment.Service;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Бизнес объект "Перевод в системе Migom, Forint, Лидер, PrivilegPay и проч."
    /// </summary>
    [Serializable]
    public class RMigomRemittance : Payment.RBaseOnlineRemittance, IUnconditionalForwardingOnlineRemittance
    {
        #region init

        /// <summary>
        /// Конструктор по умолчанию  для объекта "Перевод в системе Migom, Forint, Лидер, PrivilegPay и проч."
        /// </summary>
        public RMigomRemittance()
        {
            Initialize();
        }


        private void Initialize()
        {
        }
        #endregion

        #region Загрузка объекта из базы данных
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            base.VirtLoad(pConnection);
        }
        #endregion

        #region IUnconditionalForwardingOnlineRemittance methods
        /// <summary>
        /// The error is recorded in RegisterError before the throw, so the remittance keeps it for
        /// the caller that catches. ExternalNumber changes only on success; a failed call leaves
        /// the previous value in place.
        /// </summary>
        public void RegisterInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal? p_nActAtOnce)
        {
            RRegisterRemittanceInProviderService objService = new RRegisterRemittanceInProviderService(this, p_objScriptState, p_nActAtOnce, false);
            objService.Execute(p_objConnection);

            if (!string.IsNullOrEmpty(objService.Error))
            {
                this.RegisterError = objService.Error;
                this.RegisterErrorParameters = objService.ErrorParams;
                throw new RGeneralException(objService.Error, objService.ErrorParams);
            }
            this.ExternalNumber = objService.CNR;
        }

        /// <summary>
        /// Virtual, so a derived remittance can replace the discharge step. Unlike registration, a
        /// successful discharge records nothing on the remittance.
        /// </summary>
        public virtual void RegisterDischargeInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID)
        {
            RDischargeRemittanceInProviderService objService = new RDischargeRemittanceInProviderService(this, p_objScriptState, p_nPointOfServiceID, false);
            objService.Execute(p_objConnection);

            if (!string.IsNullOrEmpty(objService.Error))
            {
                this.DischargeError = objService.Error;
                this.DischargeErrorParameters = objService.ErrorParams;
                throw new RGeneralException(objService.Error, objService.ErrorParams);
            }
        }
        #endregion IUnconditionalForwardingOnlineRemittance methods
    }
}
