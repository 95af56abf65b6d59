/*
 * Sends one external payment template to the virtual-table add routine as a flat set of named
 * parameters. The constructor keeps the template, and each private property tagged with a service
 * parameter name is a getter. Each getter reads the template, or an object hanging off it, when
 * the service collects its parameters, so the values reflect the template at execution time, not
 * at construction. Optional nested objects such as the recipient bank, intermediary bank, owner or
 * currency mostly map to null when absent. Enum values and ids are converted to decimal or to
 * fixed text codes.
 */
using System;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.Payment;

namespace QUARATOR.Business.PaymentTemplate.Service
{
    /// <summary>
    /// Сервис виртуальной таблицы для сохранения типа шаблона
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N54", AutoAddErrorParam = false)]
    class N54SaveVirtualService : Common.RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор сервиса на сохранение типа шаблона
        /// </summary>
        /// <param name="externalPaymentTemplate">Объект внешнего шаблона</param>
        public N54SaveVirtualService(RExternalPaymentTemplate externalPaymentTemplate)
        {
            // The template is kept as given, and the parameter getters read it only when the
            // parameters are collected.
            ExternalPaymentTemplate = externalPaymentTemplate;
        }

        /// <summary>
        /// Объект внешнего шаблона
        /// </summary>
        [RNonServiceProperty]
        public RExternalPaymentTemplate ExternalPaymentTemplate { get; set; }

        /// <summary>
        /// Навание шаблона
        /// </summary>
        [RServiceProperty("PC39")]
        private string PC39
        {
            get 
            { 
                // Passes the template's PC39 value through unchanged as the template name.
                return ExternalPaymentTemplate.PC39; 
            }
        }

        /// <summary>
        /// Уникальный идентификатор
        /// </summary>
        [RServiceProperty("HPID")]
        private decimal? HPID
        {
            get 
            { 
                // The template id, widened to a nullable decimal for the HPID parameter.
                return ExternalPaymentTemplate.ID;
            }
        }

        /// <summary>
        /// SWIFT код посреднического банка
        /// </summary>
        [RServiceProperty("PSWT")]
        private string PSWT
        {
            get 
            {
                // The SWIFT code is taken from the Intermediary object inside IntermediaryBank;
                // with no intermediary bank the parameter is null.
                if (this.ExternalPaymentTemplate.IntermediaryBank != null)
                    return this.ExternalPaymentTemplate.IntermediaryBank.Intermediary.SWIFT;

                return null;
            }
        }

        /// <summary>
        /// SWIFT главного банка
        /// </summary>
        [RServiceProperty("CSWT")]
        private string CSWT
        {
            get
            {
                // Null when the template has no recipient bank; otherwise that bank's SWIFT code.
                return this.ExternalPaymentTemplate.RecipientBank != null ? this.ExternalPaymentTemplate.RecipientBank.SWIFT : null;
            }
        }

        /// <summary>
        /// БИК банка получателя
        /// </summary>
        [RServiceProperty("CBIK")]
        private string CBIK
        {
            get
            {
                // Follows the same null rule as CSWT, but takes the recipient bank's BIK instead.
                return this.ExternalPaymentTemplate.RecipientBank != null ? this.ExternalPaymentTemplate.RecipientBank.BIK : null;
            }
        }

        /// <summary>
        /// Лоро счет банка получателя
        /// </summary>
        [RServiceProperty("CBKA")]
        private string CBKA
        {
            // Like CSWT, CBIK and CBNK, this sends null when the template has no recipient bank.
            get
            {
                return this.ExternalPaymentTemplate.RecipientBank != null ? this.ExternalPaymentTemplate.RecipientBank.LoroAccount : null;
            }
        }

        /// <summary>
        /// РРќР Р±Р°РЅРєР° РїРѕР»СѓС‡Р°С‚РµР»СЏ
        /// </summary>
        [RServiceProperty("CINN")]
        private string CINN
        {
            get
            {
                // Sends the template's RecipientINN value as is, with no recipient-bank check.
                return ExternalPaymentTemplate.RecipientINN;
            }
        }

        /// <summary>
        /// Уникальный идентификатор посреднического банка
        /// </summary>
        [RServiceProperty("PBID")]
        private decimal? PBID
        {
            get 
            {
                // Mirrors PSWT: the intermediary's ID when an intermediary bank is set, otherwise
                // null.
                if (this.ExternalPaymentTemplate.IntermediaryBank != null)
                    return ExternalPaymentTemplate.IntermediaryBank.Intermediary.ID;

                return null;
            }
        }

        /// <summary>
        /// Тип получателя платежа
        /// </summary>
        [RServiceProperty("CTYP")]
        private decimal? CTYP
        {  
            get 
            {
                // The recipient type's ID is cast to decimal; the (decimal?) cast on the null
                // branch lets both branches of the conditional share the nullable type.
                return this.ExternalPaymentTemplate.RecipientType != null ? (decimal)this.ExternalPaymentTemplate.RecipientType.ID : (decimal?)null;
            }
        }

        /// <summary>
        /// Направление ордера
        /// </summary>
        [RServiceProperty("DIRT")]
        private decimal? DIRT
        {
            get 
            {
                // Same pattern as CTYP for the order direction: its ID as a decimal, or null when
                // no direction is set.
                return this.ExternalPaymentTemplate.Direction != null ? (decimal)this.ExternalPaymentTemplate.Direction.ID : (decimal?)null;
            }
        }

        /// <summary>
        /// Р?Р”РќР—, РРќР , ... РїРѕР»СѓС‡Р°С‚РµР»СЏ РїР»Р°С‚РµР¶Р°
        /// </summary>
        [RServiceProperty("CAID")]
        private decimal? CAID
        {
            get
            {
                // RecipientID is passed straight through, null included.
                return this.ExternalPaymentTemplate.RecipientID;
            }
        }

        /// <summary>
        /// КПП получателя платежа
        /// </summary>
        [RServiceProperty("CKPP")]
        private string CKPP
        {  
            get
            {
                return this.ExternalPaymentTemplate.RecipientKPP;
            }
        }

        /// <summary>
        /// Наименование шаблона
        /// </summary>
        [RServiceProperty("NAME")]
        private string NAME
        {
            get
            {
                return this.ExternalPaymentTemplate.Name;
            }
        }

        /// <summary>
        /// Адрес получателя строкой (з 2.56)
        /// </summary>
        [RServiceProperty("ADPR")]
        private string ADPR
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Тип транзакции (FIN / FX / SWAP / MM)
        /// </summary>
        [RServiceProperty("CANL")]
        private decimal? CANL
        {
            get 
            { 
                // TransferType is an enum, cast to int and then to decimal, so the routine
                // receives the member's numeric value; a member with value 2 is sent as 2. It is
                // never null here, even though the property type allows it.
                return (decimal)(int)this.ExternalPaymentTemplate.TransferType; 
            }
        }

        /// <summary>
        /// Уникальный идентификатор реквизитов банка получателя
        /// </summary>
        [RServiceProperty("CBID")]
        private decimal? CBID
        {
            get
            {
                // The id of the recipient bank department when one is set, otherwise null.
                return this.ExternalPaymentTemplate.RecipientBankDepartment != null ? ExternalPaymentTemplate.RecipientBankDepartment.ID : ((decimal?)null);
            }
        }

        /// <summary>
        /// Тип клиента
        /// </summary>
        [RServiceProperty("CLTP")]
        private decimal? CLTP
        {
            get
            {
                // The owner's type id, or null when the template has no owner; CLID sends the
                // matching owner id.
                return this.ExternalPaymentTemplate.Owner != null ? (decimal?)this.ExternalPaymentTemplate.Owner.TypeID : null;
            }

        }

        /// <summary>
        /// Валюта платежа
        /// </summary>
        [RServiceProperty("CURC")]
        private decimal? CURC
        {
            get 
            {
                // The currency id, or null when no currency is chosen.
                return this.ExternalPaymentTemplate.Currency != null ? (decimal?)this.ExternalPaymentTemplate.Currency.ID : null;
            }
        }

        /// <summary>
        /// Интерпретировка платежной инструкции ( OUR/BEN/SHA )
        /// </summary>
        [RServiceProperty("IOOL")]
        private string IOOL
        {
            get 
            {
                // Maps the charges setting to a three-letter code: Payer gives OUR, Recipient
                // gives BEN, and every other value falls through to SHA.
                if (this.ExternalPaymentTemplate.Charges == RemittanceCharges.Payer)
                    return "OUR";

                if (this.ExternalPaymentTemplate.Charges == RemittanceCharges.Recipient)
                    return "BEN";

                return "SHA";
            }
        }

        /// <summary>
        /// Уникальный идентификатор отделения банка плателющика
        /// </summary>
        [RServiceProperty("OWID")]
        private decimal? OWID
        {
            get 
            {
                // The id of the payer's bank department, or null without one.
                return this.ExternalPaymentTemplate.Department != null ? this.ExternalPaymentTemplate.Department.ID : (decimal?)null;
            }
        }

        /// <summary>
        /// Тип шаблона
        /// </summary>
        [RServiceProperty("PTYP")]
        private string PTYP
        {
            get 
            {
                return null;
            }
        }

        /// <summary>
        /// Текст в банковском спецтокене ":70" (Назначение платежа)
        /// </summary>
        [RServiceProperty("DESP")]
        private string DESP
        {
            get 
            {
                // The DESP text is sent unchanged; DESK below carries the separate Description
                // field.
                return this.ExternalPaymentTemplate.DESP;
            }
        }

        /// <summary>
        /// Уникальный идентификатор клиента
        /// </summary>
        [RServiceProperty("CLID")]
        private decimal? CLID
        {
            // Like CLTP, this sends null when the template has no owner.
            get
            {
                return this.ExternalPaymentTemplate.Owner != null ? (decimal?)this.ExternalPaymentTemplate.Owner.ID : null;
            }
        }

        /// <summary>
        /// Счет получателя платежа
        /// </summary>
        [RServiceProperty("CACN")]
        private string CACN
        {
            get 
            {
                // The recipient account, name and address strings (CACN, CNAM, CADR) are passed as
                // stored, with no trimming or length limit.
                return this.ExternalPaymentTemplate.RecipientAccount;
            }
        }

        /// <summary>
        /// Наименование получателя
        /// </summary>
        [RServiceProperty("CNAM")]
        private string CNAM
        {
            get
            {
                return this.ExternalPaymentTemplate.RecipientName;
            }
        }

        /// <summary>
        /// Адрес получателя
        /// </summary>
        [RServiceProperty("CADR")]
        private string CADR
        {
            get
            {
                return this.ExternalPaymentTemplate.RecipientAddress;
            }
        }

        /// <summary>
        /// Текстовое поле назначения платежа
        /// </summary>
        [RServiceProperty("DESK")]
        private string DESK
        {
            get 
            {
                return this.ExternalPaymentTemplate.Description;
            }
        }

        /// <summary>
        /// Наименование банка получателя
        /// </summary>
        [RServiceProperty("CBNK")]
        private string CBNK
        {
            get 
            {
                // The recipient bank name, or null without a recipient bank, as with CSWT and
                // CBIK.
                return this.ExternalPaymentTemplate.RecipientBank != null ? this.ExternalPaymentTemplate.RecipientBank.Name : null;
            }
        }

        /// <summary>
        /// Адрес банка получателя
        /// </summary>
        [RServiceProperty("CBAD")]
        private string CBAD
        {
            get
            {
                // Starts as an empty string, so with no recipient bank this parameter is sent as
                // empty text rather than null, unlike CBNK and CSWT.
                string tempStr = string.Empty;

                if (this.ExternalPaymentTemplate.RecipientBank != null)
                {
                    // Prefers the legal address's Name; when that is null or empty, the address's
                    // ToString member is used instead.
                    if (string.IsNullOrEmpty(this.ExternalPaymentTemplate.RecipientBank.BankJurAddress.Name))
                        tempStr = this.ExternalPaymentTemplate.RecipientBank.BankJurAddress.ToString;
                    else
                        tempStr = this.ExternalPaymentTemplate.RecipientBank.BankJurAddress.Name;
                }

                // Cuts the text to at most 100 characters, and Math.Min keeps Substring in range
                // for shorter text. A 150-character address is sent as its first 100 characters; a
                // 40-character one is sent whole.
                return tempStr.Substring(0,Math.Min(tempStr.Length, 100));
            }
        }

        /// <summary>
        /// Id страны банка получателя
        /// </summary>
        [RServiceProperty("CCNT")]
        private decimal? CCNT
        {
            get 
            {
                // The country id of the recipient bank, or null without a recipient bank.
                return this.ExternalPaymentTemplate.RecipientBank != null ? (decimal?)this.ExternalPaymentTemplate.RecipientBank.Country.ID : (decimal?)null;
            }
        }

        /// <summary>
        /// Наименование посреднического банка
        /// </summary>
        [RServiceProperty("PBNK")]
        private string PBNK
        {
            get
            {
                // The name of the intermediary, or null without an intermediary bank.
                return this.ExternalPaymentTemplate.IntermediaryBank != null ? this.ExternalPaymentTemplate.IntermediaryBank.Intermediary.Name : null;
            }
        }

        /// <summary>
        /// Адрес посреднического банка
        /// </summary>
        [RServiceProperty("PBAD")]
        private string PBAD
        {
            get
            {
                string tempStr = string.Empty;
                // Makes the same choice between the legal address Name and its ToString member as
                // CBAD, but reads from the intermediary.
                if (this.ExternalPaymentTemplate.IntermediaryBank != null)
                {
                    if (string.IsNullOrEmpty(this.ExternalPaymentTemplate.IntermediaryBank.Intermediary.BankJurAddress.Name))
                        return this.ExternalPaymentTemplate.IntermediaryBank.Intermediary.BankJurAddress.ToString;
                    else
                        return ExternalPaymentTemplate.IntermediaryBank.Intermediary.BankJurAddress.Name;
                }
                return tempStr.Substring(0, Math.Min(tempStr.Length, 100));
            }
        }

        /// <summary>
        /// Лоро счет посреднического банка
        /// </summary>
        [RServiceProperty("PACC")]
        private string PACC
        {
            get
            {
                // The intermediary's loro account, or null without an intermediary bank.
                return this.ExternalPaymentTemplate.IntermediaryBank != null ? this.ExternalPaymentTemplate.IntermediaryBank.Intermediary.LoroAccount : null;
            }
        }

        /// <summary>
        /// Тип данных внешней системы для подстановки куда производится платеж
        /// </summary>
        [RServiceProperty("DTYP")]
        private decimal? DTYP
        {
            get 
            {
                // The id of the destination type item, or null when none is chosen.
                return (this.ExternalPaymentTemplate.DestinationTypeItem != null) ? (decimal?)this.ExternalPaymentTemplate.DestinationTypeItem.ID : (decimal?)null;
            }
        }

        /// <summary>
        /// Статус
        /// </summary>
        [RServiceProperty("STAT")]
        private int STAT
        {
            get 
            {
                // The application state id of the template's State, sent as a non-nullable int.
                return this.ExternalPaymentTemplate.State.ApplicationStateID;
            }
        }
    }
}
