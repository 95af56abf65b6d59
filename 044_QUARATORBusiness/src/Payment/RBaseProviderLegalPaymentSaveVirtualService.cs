using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Este servicio permite guardar los datos de la tabla virtual asociada a la clase RBaseProviderLegalPayment
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_J18", AutoAddErrorParam = false)]
    internal class RBaseProviderLegalPaymentSaveVirtualService : RExecServiceAdapter
    {
        /// <summary>
        /// Obtiene o establece el LegalPayment
        /// </summary>
        [RNonServiceProperty()]
        public RBaseProviderLegalPayment LegalPayment
        {
            get;
            set;
        }

        /// <summary>
        /// Id del pago legal
        /// </summary>
        [RServiceProperty("OBID")]
        private decimal? OBID
        {
            get
            {
                // Every mapped getter dereferences LegalPayment, so it must be set before the
                // service runs or the read throws NullReferenceException.
                return this.LegalPayment.ID;
            }
        }

        /// <summary>
        /// ID del agente receptor del pago legal.
        /// </summary>
        [RServiceProperty("AGNT")]
        private decimal? AGNT
        {
            get
            {
                return this.LegalPayment.RecipientAgentID;
            }
        }

        /// <summary>
        /// ID del punto receptor del pago legal.
        /// </summary>
        [RServiceProperty("APNT")]
        private decimal? APNT
        {
            get
            {
                return this.LegalPayment.RecipientPointID;
            }
        }

        /// <summary>
        /// ID del tipo de pago del pago legal.
        /// </summary>
        [RServiceProperty("PTYP")]
        private decimal? PTYP
        {
            get
            {
                return this.LegalPayment.KindOfPaymentID;
            }
        }

        /// <summary>
        /// El nombre del pago legal.
        /// </summary>
        [RServiceProperty("AIDT")]
        private string AIDT
        {
            get
            {
                return this.LegalPayment.Name;
            }
        }

        /// <summary>
        /// El número externo del pago legal.
        /// </summary>
        [RServiceProperty("PIDT")]
        private string PIDT
        {
            get
            {
                return this.LegalPayment.ExternalNumber;
            }
        }

        /// <summary>
        /// El mensaje para el cliente del pago legal.
        /// </summary>
        [RServiceProperty("CMSG")]
        private string CMSG
        {
            get
            {
                return this.LegalPayment.MessageForClient;
            }
        }

        /// <summary>
        /// El mensaje de error del pago legal.
        /// </summary>
        [RServiceProperty("EMSG")]
        private string EMSG
        {
            get
            {
                return this.LegalPayment.ErrorMessage;
            }
        }

        /// <summary>
        /// El ID del pagador del historico del pago legal.
        /// </summary>
        [RServiceProperty("HTID")]
        private decimal? HTID
        {
            get
            {
                return this.LegalPayment.HistoricalPayerID;
            }
        }
        
        /// <summary>
        /// La fecha de registro del pago legal en el proveedor.
        /// </summary>
        [RServiceProperty("DACT")]
        private DateTime? DACT
        {
            get
            {
                return this.LegalPayment.RegisterInProviderDate;
            }
        }

        /// <summary>
        /// El estado del pago legal.
        /// </summary>
        [RServiceProperty("STAT")]
        private decimal? STAT
        {
            get
            {
                // Convert.ToDecimal turns a null object into 0, so STAT is never null even when
                // the state value is missing, unlike the other nullable fields.
                return Convert.ToDecimal(this.LegalPayment.ApplicationStateIDValue);
            }
        }
                
        /// <summary>
        /// El ID del pagador del pago legal.
        /// </summary>
        [RServiceProperty("CLID")]
        private decimal? CLID
        {
            get
            {
                return this.LegalPayment.PayerID;
            }
        }

        /// <summary>
        /// La asignación del pago legal.
        /// </summary>
        [RServiceProperty("DEST")]
        private string DEST
        {
            get
            {
                return this.LegalPayment.Assignment;
            }
        }

        /// <summary>
        /// El número del pago legal.
        /// </summary>
        [RServiceProperty("DNUM")]
        private string DNUM
        {
            get
            {
                return this.LegalPayment.Number;
            }
        }
        /// <summary>
        /// El ID de la plantilla del pago legal.
        /// </summary>
        [RServiceProperty("TEMP")]
        private decimal? TEMP
        {
            get
            {
                // A payment with no template sends a null TEMP instead of throwing on Template.ID.
                return this.LegalPayment.Template == null?(decimal?)null:this.LegalPayment.Template.ID;
            }
         }

        #region .Ctor
        /// <summary>
        /// Initializes a new instance of the RBaseProviderLegalPaymentSaveVirtualService.
        /// </summary>
        /// <param name="legalPayment">RBaseProviderLegalPayment para asignar.</param>
        public RBaseProviderLegalPaymentSaveVirtualService(RBaseProviderLegalPayment legalPayment) 
        {
            // The payment is held by reference, so the values sent are those present when the
            // service executes, not when it was built.
            this.LegalPayment = legalPayment;
        }
        #endregion
    }
}
