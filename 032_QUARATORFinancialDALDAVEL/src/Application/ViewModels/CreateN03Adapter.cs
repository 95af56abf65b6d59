/*
 * Carries the parameters of the SOURCEDOC.CREATE_N03ROW service call. Each property is bound to a
 * service parameter name by its RServicePropertyAttribute. A caller either sets Seid alone or
 * fills every value at once through the long constructor. The type holds no logic of its own, only
 * the values and their parameter bindings.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Application.ViewModels
{
	[RServiceNameAttribute( "SOURCEDOC.CREATE_N03ROW", AutoAddErrorParam = true, ThisOnly = true )]
    public class CreateN03Adapter : RExecServiceAdapter
    {
        /// <summary>
        /// Sets only Seid. The nullable properties and the strings stay null, and Clid stays 0,
        /// until they are assigned.
        /// </summary>
        public CreateN03Adapter( decimal seid )
        {
            Seid = seid;
        }

        /// <summary>
        /// The parameters are plain decimals, so this path always gives Dctp, Phid, Fhtp, Summ,
        /// Smtp, Curc, Scde and Isrs a value and never leaves them null; only vald can carry null.
        /// Chaining to the Seid constructor keeps Seid assigned in one place.
        /// </summary>
        public CreateN03Adapter( decimal seid, string namf, string nami, string namo, decimal dctp, decimal phid, decimal fhtp,
                        decimal summ, decimal smtp, decimal curc, decimal scde, DateTime? vald, decimal isrs, decimal clid, string accn )
            : this( seid )
        {
            Namf = namf;
            Nami = nami;
            Namo = namo;
            Dctp = dctp;
            Phid = phid;
            Fhtp = fhtp;
            Summ = summ;
            
            // Smtp is stored as its own parameter next to Summ, so both amounts are passed in and
            // neither is computed from the other here.
            Smtp = smtp;
            Curc = curc;
            Scde = scde;
            Vald = vald;
            Isrs = isrs;
            Clid = clid;
            Accn = accn;
        }

        //Фамилия
        [RServicePropertyAttribute( "P_NAMF" )]
        public string Namf
        {
            get;
            set;
        }

        //Имя
		[RServicePropertyAttribute( "P_NAMI" )]
        public string Nami
        {
            get;
            set;
        }

        //Отчество
		[RServicePropertyAttribute( "P_NAMO" )]
        public string Namo
        {
            get;
            set;
        }

        //Вид  документа выдавшего РП. Справочник виды документов
        [RServicePropertyAttribute( "P_DCTP" )]
        public decimal? Dctp
        {
            get;
            set;
        }

        //Счет из филиала
        [RServicePropertyAttribute( "P_PHID" )]
        public decimal? Phid
        {
            get;
            set;
        }

        //Счет клиента
        [RServicePropertyAttribute( "P_FHTP" )]
        public decimal? Fhtp
        {
            get;
            set;
        }

        //Сумма к уплате по документу
        [RServicePropertyAttribute( "P_SUMM" )]
        public decimal? Summ
        {
            get;
            set;
        }

        //Сумма к уплате в рублях
        [RServicePropertyAttribute( "P_SMTP" )]
        public decimal? Smtp
        {
            get;
            set;
        }

        //Валюта документа.  Присутствует обязательное поле!!!!
        [RServicePropertyAttribute( "P_CURC" )]
        public decimal? Curc
        {
            get;
            set;
        }
        //ID рассчитанной операции
        //RBA_AMOUNT_OPERATIONS
        [RServicePropertyAttribute( "P_SEID" )]
        public decimal Seid
        {
            // Seid and Clid are non-nullable, so they always hold a number (0 when never set),
            // whereas the other numeric properties can be left null.
            get;
            set;
        }

        //Дата рассчитанной операции
        //RBA_AMOUNT_OPERATIONS
        [RServicePropertyAttribute( "P_SCDE" )]
        public decimal? Scde
        {
            get;
            set;
        }

        //Дата валютирования по плательщику
        [RServicePropertyAttribute( "P_VALD" )]
        public DateTime? Vald
        {
            get;
            set;
        }

        //выдавший РС
        [RServicePropertyAttribute( "P_ISRS" )]
        public decimal? Isrs
        {
            get;
            set;
        }

        //ID клиента
        [RServicePropertyAttribute( "P_CLID" )]
        public decimal Clid
        {
            get;
            set;
        }

        //Лицевой счет в филиала нужно для зачисления денежных средств после осуществления операции
        [RServicePropertyAttribute( "P_ACCN" )]
        public string Accn
        {
            get;
            set;
        }
    }
}
