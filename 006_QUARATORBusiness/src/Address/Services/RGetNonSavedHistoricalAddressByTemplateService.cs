/*
 * Calls H_ADRESS.GetTemplateAddressByRec to format one historical address through a template, and
 * the text comes back in Result. Every field of the address is passed as its own parameter, down
 * to the names and types of its street, city, region, area and plan. Each value is read from
 * Address whenever its getter runs. So Address and every nested part it reaches must be non-null
 * then; Country is the only part guarded against null.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Extensions;

namespace QUARATOR.Business.Address.Services
{
    [RServiceName("H_ADRESS.GetTemplateAddressByRec", AutoAddErrorParam = false)]
    internal class RGetNonSavedHistoricalAddressByTemplateService : RExecServiceAdapter
    {
        /// <summary>
        /// The decimal templateID becomes the nullable TemplateID, so P_TemplateID is non-null
        /// unless later cleared through the public setter.
        /// </summary>
        public RGetNonSavedHistoricalAddressByTemplateService(RHistoricalAddress address, decimal templateID)
        {
            this.Address = address;

            this.TemplateID = templateID;
        }

        /// <summary>
        /// Адрес, по которому нужно получить строку
        /// </summary>
        [RNonServiceProperty]
        public RHistoricalAddress Address { get; set; }

        [RServiceProperty("P_TemplateID")]
        public decimal? TemplateID { get; set; }

        /// <summary>
        /// Declared as the return value with room for 32000 characters, so the formatted text
        /// arrives here rather than in a named output parameter.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.NVarChar, Size = 32000)]
        public string Result { get; set; }

        /// <summary>
        /// Идентификатор записи
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal? OBID
        {
            // Each getter below reads Address afresh, so changes made to the address after
            // construction still reach the parameters.
            get
            {
                return this.Address.ID;
            }
        }

        /// <summary>
        /// Наименование записи
        /// </summary>
        [RServiceProperty("p_sNPAD")]
        private string NPAD
        {
            get
            {
                return this.Address.Name;
            }
        }

        /// <summary>
        /// Идентификатор страны
        /// </summary>
        [RServiceProperty("p_nCNTR")]
        private decimal? CNTR
        {
            get
            {
                // Country is the only nested part checked; with no country, this parameter value
                // is null instead of an exception being thrown.
                if (this.Address.Country == null)
                    return null;
                else
                    return this.Address.Country.ID;
            }
        }

        /// <summary>
        /// Наименование адресного аггрегата
        /// </summary>
        [RServiceProperty("p_sPNNM")]
        private string PNNM
        {
            get
            {
                // PopulationAggregate is read without a check, so it must be set; the same object
                // also supplies PNTP.
                return this.Address.PopulationAggregate.Name;
            }
        }

        /// <summary>
        /// Идентификатор истории
        /// </summary>
        [RServiceProperty("p_nHTID")]
        private decimal? HTID
        {
            get
            {
                // The cut of history comes from the address itself, not from a separate
                // constructor argument.
                return this.Address.CutOfHistory;
            }
        }

        /// <summary>
        /// Тип объекта
        /// </summary>
        [RServiceProperty("p_nMBST")]
        private decimal? MBST
        {
            get
            {
                // Owner must be set on the address. TypeID is cast to decimal and widened to
                // decimal?, so this value is never null once Owner exists; MBID below has the same
                // need.
                return (decimal)this.Address.Owner.TypeID;
            }
        }

        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        [RServiceProperty("p_nMBID")]
        private decimal? MBID
        {
            get
            {
                return this.Address.Owner.ID;
            }
        }

        /// <summary>
        /// Тип адреса
        /// </summary>
        [RServiceProperty("p_nADRT")]
        private decimal? ADRT
        {
            get
            {
                // AddressType must be non-null, or reading this parameter throws.
                return this.Address.AddressType.Type;
            }
        }

        /// <summary>
        /// Номер дома
        /// </summary>
        [RServiceProperty("p_sHOUS")]
        private string HOUS
        {
            get
            {
                // House, Apartment, Building and Structure are plain strings on the address and
                // are returned as stored, including null.
                return this.Address.House;
            }
        }

        /// <summary>
        /// Номер квартиры
        /// </summary>
        [RServiceProperty("p_sAPRT")]
        private string APRT
        {
            get
            {
                return this.Address.Apartment;
            }
        }

        /// <summary>
        /// Тип улицы
        /// </summary>
        [RServiceProperty("p_sSTTP")]
        private string STTP
        {
            get
            {
                // Street must be non-null; STNM reads the same object for the street name.
                return this.Address.Street.Type;
            }
        }

        /// <summary>
        /// Наименование улицы
        /// </summary>
        [RServiceProperty("p_sSTNM")]
        private string STNM
        {
            get
            {
                return this.Address.Street.Name;
            }
        }

        /// <summary>
        /// Тип населенного пункта
        /// </summary>
        [RServiceProperty("p_sPNTP")]
        private string PNTP
        {
            get
            {
                return this.Address.PopulationAggregate.Type;
            }
        }

        /// <summary>
        /// Наименование населенного пункта
        /// </summary>
        [RServiceProperty("p_sSITY")]
        private string SITY
        {
            get
            {
                // City supplies both SITY and TSIT and must be non-null.
                return this.Address.City.Name;
            }
        }

        /// <summary>
        /// Тип населенного пункта
        /// </summary>
        [RServiceProperty("p_sTSIT")]
        private string TSIT
        {
            get
            {
                return this.Address.City.Type;
            }
        }

        /// <summary>
        /// Почтовый индекс
        /// </summary>
        [RServiceProperty("p_sINDX")]
        private string INDX
        {
            get
            {
                return this.Address.PostCode;
            }
        }

        /// <summary>
        /// Наименование района
        /// </summary>
        [RServiceProperty("p_sAREA")]
        private string AREA
        {
            get
            {
                // Area supplies both AREA and TARE, and Region supplies both RGNM and TRNM;
                // neither is checked for null.
                return this.Address.Area.Name;
            }
        }

        /// <summary>
        /// Номер строения
        /// </summary>
        [RServiceProperty("p_sBLDN")]
        private string BLDN
        {
            get
            {
                return this.Address.Building;
            }
        }

        /// <summary>
        /// Наименование региона
        /// </summary>
        [RServiceProperty("p_sRGNM")]
        private string RGNM
        {
            get
            {
                return this.Address.Region.Name;
            }
        }

        /// <summary>
        /// Тип региона
        /// </summary>
        [RServiceProperty("p_sTRNM")]
        private string TRNM
        {
            get
            {
                return this.Address.Region.Type;
            }
        }

        /// <summary>
        /// Тип района
        /// </summary>
        [RServiceProperty("p_sTARE")]
        private string TARE
        {
            get
            {
                return this.Address.Area.Type;
            }
        }

        /// <summary>
        /// КЛАДР Код
        /// </summary>
        [RServiceProperty("p_sKLAD")]
        private string KLAD
        {
            get
            {
                // Code strings such as this one and the OKATO, OKTMO, FIAS and external-directory
                // values are returned unchanged, including null.
                return this.Address.CLADR;
            }
        }

        /// <summary>
        /// Код
        /// </summary>
        [RServiceProperty("p_sCODE")]
        private string CODE
        {
            get
            {
                return this.Address.OKATO;
            }
        }

        /// <summary>
        /// Строение (корпус)
        /// </summary>
        [RServiceProperty("p_sCOMP")]
        private string COMP
        {
            get
            {
                return this.Address.Structure;
            }
        }

        /// <summary>
        /// Коды внешних справочников КЛВР
        /// </summary>
        [RServiceProperty("p_sKLVR")]
        private string KLVR
        {
            get
            {
                return this.Address.KLVR;
            }
        }

        /// <summary>
        /// Код элемента во внешнем справочнике. На С++ в адресах тоже нет.
        /// </summary>
        [RServiceProperty("p_sEDID")]
        private string EDID
        {
            get
            {
                return this.Address.CodeInExternalDirectory;
            }
        }

        /// <summary>
        /// Название внешнего справочника
        /// </summary>
        [RServiceProperty("p_sEDST")]
        private string EDST
        {
            get
            {
                return this.Address.ExternalDirectory;
            }
        }

        /// <summary>
        /// Название планировочного элемента (микрорайон, группа новостроек, садоводство, полоса отвода, городок автозаправочный, квартал и т.д)
        /// </summary>
        [RServiceProperty("p_sPLAN")]
        private string PLAN
        {
            get
            {
                // Plan must be non-null; it supplies both PLAN and PLNT.
                return this.Address.Plan.Name;
            }
        }

        [RServiceProperty("p_sPLNT")]
        private string PLNT
        {
            get
            {
                return this.Address.Plan.Type;
            }
        }

        #region Additional registration attributes

        /// <summary>
        /// Код ОКТМО
        /// </summary>
        [RServiceProperty("p_sOKTM")]
        private string OKTMO
        {
            get
            {
                return this.Address.OKTMO;
            }
        }

        /// <summary>
        /// ФИАС ID записи
        /// </summary>
        [RServiceProperty("p_sFIAS")]
        private string FIAS
        {
            get
            {
                return this.Address.FIAS;
            }
        }
        
        /// <summary>
        /// Версия справочника ФИАС в котором запись был найден
        /// </summary>
        [RServiceProperty("p_sFIVR")]
        private string FIVR
        {
            get
            {
                return this.Address.FIASVersion;
            }
        }

        /// <summary>
        /// Тип записи ФИАС (0 - Адресный элемент (ADDROBJECT) 1 - Помещение (HOUSE/APARTMENT))
        /// </summary>
        [RServiceProperty("p_nFICT")]
        private decimal? FICT
        {
            get
            {
                // FIASType is already nullable and is returned unchanged, so a missing type is
                // passed as null.
                return this.Address.FIASType;
            }
        }

        #endregion
    }
}
