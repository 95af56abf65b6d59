/*
 * Describes the receive and send converter settings for one file format and file type. The object
 * is loaded through FILE_RECEIVE.GetT94_SRC, with FileFormatID and FileType bound as input
 * parameters. The raw name and parameter columns sit in private properties. The public
 * ReceiveConverter and SendConverter objects are built lazily from those columns. NeedToSave
 * copies the converter objects back into the raw fields before the base class decides whether to
 * save.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core.DBCommand;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Data.Core;
using QUARATOR.ExternalSystem.Services;
using QUARATOR.Localization.Globalization;
using QUARATOR.Interfaces.ServiceRuntime;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Класс представляет собой набор параметров настроек конвертера
    /// для приёма и передачи файлов обмена.
    /// </summary>
    [RDeleteProcedure("DUMMY", AutoAddErrorParam = false)]
    [RLoadProcedure("FILE_RECEIVE.GetT94_SRC", AutoAddErrorParam = false)]
    [RSavedProcedure("DUMMY")]
    public class RExchangeFileConverterSetting : RBaseObject
    {
        #region Поля
        /// <summary>
        /// Cached receive converter, either built on the first read of ReceiveConverter from rfnm
        /// and rpar or assigned directly; it stays null while either string is empty.
        /// </summary>
        private RExchangeFileConverter receiveConverter;
        private RExchangeFileConverter sendConverter;
        /// <summary>
        /// Raw column values for the converters; NeedToSave overwrites them from the converter
        /// objects, so the objects are what gets saved.
        /// </summary>
        private string rfnm;
        private string rpar;
        private string sfnm;
        private string spar;
        /// <summary>
        /// eftp and fltp form the key that collection lookups match on.
        /// </summary>
        private decimal eftp;
        private string fltp;
        #endregion
        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileConverterSetting"/>.
        /// </summary>
        public RExchangeFileConverterSetting()
        {
        }

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileConverterSetting"/>.
        /// </summary>
        /// <param name="eftp">Формат обрабатываемых файлов.</param>
        /// <param name="fltp">Тип файла.</param>
        public RExchangeFileConverterSetting(decimal eftp, string fltp)
        {
            // Writes the key fields directly, so no change notification is raised; these are the
            // values the attributes on FileFormatID and FileType bind as load input parameters.
            this.eftp = eftp;
            this.fltp = fltp;
        }

        #region Свойства
        /// <summary>
        /// Формат обрабатываемых файлов
        /// </summary>
        [RSavedProperty("p_nEFTP", "", LoadDirection = ParameterDirection.Input)]
        [RSavedProperty("t94eftp")]
        public decimal FileFormatID
        {
            get
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                return eftp;
            }
            private set
            {
                eftp = value;
                RaisePropertyChanged(() => FileFormatID);
            }
        }

        /// <summary>
        /// Тип файла
        /// </summary>
        [RSavedProperty("p_sFLTP", "", LoadDirection = ParameterDirection.Input)]
        [RSavedProperty("t94fltp")]
        public string FileType
        {
            get
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                if (String.IsNullOrEmpty(fltp))
                {

                    fltp = String.Empty;
                }
                return fltp;
            }
            private set
            {
                fltp = value;
                RaisePropertyChanged(() => FileType);
            }
        }

        /// <summary>
        /// Название конвертера (dll) для приёма файла обмена.
        /// </summary>
        [RSavedProperty("t94rfnm")] 
        private string RFNM
        {
            get
            {
                // An empty string rather than null is returned, so ReceiveConverter's emptiness
                // check and the converter constructor always receive a string.
                if (String.IsNullOrEmpty(rfnm))
                {
                    rfnm = String.Empty;
                }
                return rfnm;
            }
            set
            {
                rfnm = value;
                RaisePropertyChanged(() => RFNM);
                // ReceiveConverter is also notified because its value is derived from this name,
                // though an already cached receiveConverter object is left as it is.
                RaisePropertyChanged(() => ReceiveConverter);
                
            }
        }

        /// <summary>
        /// Параметры конвертера для приёма файла обмена
        /// </summary>
        [RSavedProperty("t94rpar")]
        private string RPAR
        {
            get
            {
                if (String.IsNullOrEmpty(rpar))
                {
                    rpar = String.Empty;
                }
                return rpar;
            }
            set
            {
                rpar = value;
                RaisePropertyChanged(() => RPAR);
                RaisePropertyChanged(() => ReceiveConverter);
            }
        }

        /// <summary>
        /// Конвертер для приёма файла обмена.
        /// </summary>
        public RExchangeFileConverter ReceiveConverter
        {
            get
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                // The converter is created only when both the name and the parameters are
                // non-empty. For example, RFNM "A" with empty RPAR leaves it null, and every later
                // read checks again.
                if (receiveConverter == null)
                {
                    if (!String.IsNullOrEmpty(RFNM) && !String.IsNullOrEmpty(RPAR))
                    {
                        receiveConverter = new RExchangeFileConverter(RFNM, RPAR);
                    }
                }
                return receiveConverter; 
            }
            set 
            {
                // Assigning null makes the next read rebuild the converter from RFNM and RPAR when
                // both are non-empty.
                receiveConverter = value;
                RaisePropertyChanged(() => ReceiveConverter);
            }
        }

        /// <summary>
        /// Название конвертера (dll) для передачи файла обмена.
        /// </summary>
        [RSavedProperty("t94sfnm")]
        private string SFNM
        {
            get
            {
                if (String.IsNullOrEmpty(sfnm))
                {
                    sfnm = String.Empty;
                }
                return sfnm;
            }
            set 
            {
                sfnm = value;
                RaisePropertyChanged(() => SFNM);
                RaisePropertyChanged(() => SendConverter);
            }
        }

        /// <summary>
        /// Параметры конвертера для передачи файла
        /// </summary>
        [RSavedProperty("t94spar")]
        private string SPAR
        {
            get
            {
                if (String.IsNullOrEmpty(spar))
                {
                    spar = String.Empty;
                }
                return spar;
            }
            set 
            {
                spar = value;
                RaisePropertyChanged(() => SPAR);
                RaisePropertyChanged(() => SendConverter);
            }
        }

        /// <summary>
        /// Конвертер для отправки файла обмена.
        /// </summary>
        public RExchangeFileConverter SendConverter
        {
            get 
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                // Same lazy build as ReceiveConverter, using SFNM and SPAR.
                if (sendConverter == null)
                {
                    if (!String.IsNullOrEmpty(SFNM) && !String.IsNullOrEmpty(SPAR))
                    {
                        sendConverter = new RExchangeFileConverter(SFNM, SPAR);
                    }
                }
                return sendConverter; }
            set 
            {
                sendConverter = value; 
                RaisePropertyChanged(() => SendConverter);
            }
        }
        #endregion

        /// <summary>
        /// Флаг необходимости сохранения архитектурного объекта.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // Reading SendConverter may first build it from sfnm and spar, so unchanged values
                // round-trip. A null converter clears both fields to empty. The fields are written
                // directly, so no notifications fire while the save state is being worked out.
                sfnm = SendConverter != null ? SendConverter.ConverterName : String.Empty;
                spar = SendConverter != null ? SendConverter.ConverterParameters : String.Empty;
                rfnm = ReceiveConverter != null ? ReceiveConverter.ConverterName : String.Empty;
                rpar = ReceiveConverter != null ? ReceiveConverter.ConverterParameters : String.Empty;
                return base.NeedToSave;
            }
        }
    }
}
