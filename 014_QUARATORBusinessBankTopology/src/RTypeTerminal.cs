/*
 * Models a terminal type: its name, state, device type and input format, plus the per-currency
 * exponent collection stored with it. The class attributes name the DIVISION load, save and delete
 * procedures and map ID and Name to their parameters, with the ID passed both in and out on save.
 * Getters call CheckLoad before returning fields, and the exponent collection is made on first use
 * and loaded only for a type that is not new. Save writes the type through the base class and then
 * the changed exponents; delete validation reports an error while terminals of this type exist.
 */
using System;
using System.Data;
using QUARATOR;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core;
using QUARATOR.Collection;


namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Тип терминала
    /// </summary>
    [RSavedClassProperty("B72TRTP", "p_sTRTP", "Name")]
    [RSavedClassProperty("p_nTRTC", "p_nTRTC", "ID", LoadDirection = System.Data.ParameterDirection.InputOutput, SavedDirection = ParameterDirection.InputOutput,
        SavedOraType = DbParameterType.Object, LoadOraType = DbParameterType.Object)]//Код
    [RDeleteProcedure("DIVISION.DeleteTypeTerminal")]
    [RLoadProcedure("DIVISION.GetTypeTerminal")]
    [RSavedProcedure("DIVISION.SaveTypeTerminal")] //Сохранить
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Object)]
    public class RTypeTerminal : RObject
    {
        #region constructor, initialize
        public RTypeTerminal()
        { }

        public RTypeTerminal(decimal id)
            : base(id)
        { }

        protected override void Initialize()
        {
            base.Initialize();
            // Runs in Initialize, so every instance gets the same type ID whichever constructor is
            // used.
            SetTypeID(1166);
            NeedUserValidate = true;
        }

        decimal _sostId;
        decimal? _deviceTypeId;
        decimal? _pinFormat;
        #endregion

        /// <summary>
        /// Состояние типа терминала
        /// </summary>
        [RSavedProperty("B72TTST", "p_nTTST")]
        public decimal SostId
        {
            get
            {
                // CheckLoad runs before the field is returned, so reading a property of an
                // unloaded object can trigger its load.
                CheckLoad();
                return _sostId;
            }
            set
            {
                if (_sostId != value)
                {
                    _sostId = value;
                    NotifyPropertyChanged(() => SostId);
                }
            }
        }

        /// <summary>
        /// Код типа устройства
        /// </summary>
        [RSavedProperty("B72DVTP", "p_nDVTP")]
        public decimal? DeviceTypeId
        {
            get
            {
                // CheckLoad runs on this getter, as on SostId and PinFormat, before returning the
                // field.
                CheckLoad();
                return _deviceTypeId;
            }
            set
            {
                if (_deviceTypeId != value)
                {
                    _deviceTypeId = value;
                    NotifyPropertyChanged(() => DeviceTypeId);
                }
            }
        }

        /// <summary>
        /// Код формата вводимых данных
        /// </summary>
        [RSavedProperty("B72PINF", "p_nPINF")]      
        public decimal? PinFormat
        {
            get
            {
                CheckLoad();
                return _pinFormat;
            }
            set
            {
                if (_pinFormat != value)
                {
                    _pinFormat = value;
                    NotifyPropertyChanged(() => PinFormat);
                }
            }
        }

        RTerminalsExpCurrencyCollection _expCurrCollection;

        /// <summary>
        /// Cписок локальных валют
        /// </summary>
        public RTerminalsExpCurrencyCollection ExpCurrCollection
        {
            get
            {
                // Built once and cached, taking this.ID at that moment; a new type has no stored
                // exponent rows, so only an existing one loads them.
                if (_expCurrCollection == null)
                {
                    _expCurrCollection = new RTerminalsExpCurrencyCollection(this);
                    if (!this.New)
                        _expCurrCollection.Load();
                }
                return _expCurrCollection;
            }
        }

        /// <summary>
        /// Признак, что нужно сохранить
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // The || stops early when the base reports changes; otherwise the getter may
                // create and load the collection just to answer.
                return base.NeedToSave || ExpCurrCollection.NeedToSave;
            }
        }

        /// <summary>
        /// Возвращает кол-во терминалов в текущем типе/подтипе терминала по фильтру состояния
        /// </summary>
        /// <param name="sostTerm">ID состояния для фильтрации</param>
        /// <returns>
        /// Количество терминалов.
        /// Если состояния не указано - Количество для всех состояний
        /// </returns>
        public int GetCountTerminal(decimal? sostTerm = null)
        {
            // Execute runs without a provider, and Result takes the procedure's return value; a
            // null sostTerm is sent as p_sostTerm without a state filter.
            GetCountTerminalFromTypeService comand = new GetCountTerminalFromTypeService(ID, sostTerm);
            comand.Execute();
            return comand.Result;    
        }
        
        #region User validation

        #region overrides
        protected override IErrorCollection VirtValidateBeforeDeleting(IRSaveProvider pConnection)
        {
            IErrorCollection coll = base.VirtValidateBeforeDeleting(pConnection);
            //Проверка нет ли терминалов относящихся к данному типу
            var countterm = GetCountTerminal();
            if (countterm > 0)
            {
                string msgEnd = string.Empty;
                // Picks the Russian plural form: 21 gives 21 % 10 = 1 and the singular form, 3
                // gives 3 and the form for 2 to 4, 12 falls in 11 to 14 of % 100 and becomes 0,
                // and 25 gives 5 and the default plural; counts up to 10 use the count itself.
                var descrEnd = countterm > 10 ? countterm % 10 : countterm;
                if (countterm % 100 >= 11 && countterm % 100 <= 14)
                    descrEnd = 0;
                switch (descrEnd)
                {
                    case 1:
                        msgEnd = "не закрытый и не удаленный терминал";
                        break;
                    case 2:
                    case 3:
                    case 4:
                        msgEnd = "не закрытых и не удаленных терминала";
                        break;
                    case 0:
                    default:
                        msgEnd = "не закрытых и не удаленных терминалов";
                        break;
                }
                // The message is added to the errors from the base check, so it is returned
                // together with them.
                RError er = new RError("TEXT", string.Format("Удаление невозможно. Существует {0} {1} данного типа.", countterm, msgEnd));
                coll.Add(er);
            }
            return coll;
        }
        #endregion
        
        #endregion  

        #region delete

        protected override void VirtDelete(IRSaveProvider provider)
        {
            base.VirtDelete(provider);
        }

        #endregion

        #region update, delete
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            
            // The getter call in the condition makes sure _expCurrCollection exists, so the field
            // can be used directly; the base save has already run by then.
            if (ExpCurrCollection.NeedToSave)
                _expCurrCollection.Save(pConnection);           
        }

        #endregion

        #region GetCountTerminalFromType service
        [RServiceName("DIVISION.GetCountTerminalFromType", AutoAddErrorParam = true)] //Название сервиса
        private class GetCountTerminalFromTypeService : RExecServiceAdapter
        {
            public GetCountTerminalFromTypeService(decimal typeTerm, decimal? sostTerminal = null)
            {
                TypeTermId = typeTerm;
                SostTermIndex = sostTerminal;
            }
            /// <summary>
            /// Receives the procedure's return value as a number and is read by GetCountTerminal
            /// after Execute.
            /// </summary>
            [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
            public int Result
            {
                get;
                set;
            }
            
            [RServiceProperty("p_typeTerm")]
            public decimal TypeTermId
            {
                get;
                set;
            }

            [RServiceProperty("p_sostTerm")]
            public decimal? SostTermIndex
            {
                get;
                set;
            }
        }
        #endregion
    }
}
