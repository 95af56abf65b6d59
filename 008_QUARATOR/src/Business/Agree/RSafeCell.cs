/*
 * Reads and writes bank safe-deposit cells through the SAFE_CELL2 procedures. SafeCellTypes keeps
 * one shared, lazily loaded list of cell types. ClientSafeCells loads the short rows of one
 * client's cells as soon as it is built. RSafeCell is the full record: it is loaded by id with
 * GetSafeCell, saved with SaveSafeCell and removed with DeleteSafeCell. Its id goes both ways on
 * save, so a new cell can get its id back.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Agree
    {
    /// <summary>
    /// Тип сейфовой ячейки
    /// </summary>
    [RReadCollection("SAFE_CELL2.GetSafeCellTypes", ColID = "T81CNMK")]
    public class SafeCellTypes : RObjectCollection<RSafeCellType>
        {
        /// <summary>
        /// Single cache shared by all callers of GetSafeCellTypes. Nothing in this class clears it,
        /// so the list read first is kept for the life of the process.
        /// </summary>
        private static SafeCellTypes _SafeCellTypes;

        public SafeCellTypes()
            {
            // Load runs at once, so every new instance reads the list again. GetSafeCellTypes
            // reuses the list it has already loaded.
            Load();
            }


        public static SafeCellTypes GetSafeCellTypes()
            {
            // The first call builds and loads the list; every later call returns that same
            // instance without reading again.
            if (_SafeCellTypes == null)
                {
                _SafeCellTypes = new SafeCellTypes();
                }
            return _SafeCellTypes;
            }
        }



    [RSavedClassProperty("C30OBID", "ID")]
    [RSavedClassProperty("C30NAME", "Name")]
    public class RSafeCellShort : RObject
        {
        public RSafeCellShort()
            {
            // Every short row gets TypeID 139, the same value RSafeCell gives a new cell.
            TypeID = 139;
            }

        /// <summary>
        /// Сейфовой ячейки
        /// </summary>
        [RSavedProperty("C30TYPE_NAME")]
        public string SafeCellType { get; set; }

        /// <summary>
        /// Свойство принадлежности
        /// </summary>
        [RSavedProperty("C30SFID_NAME")]
        public string SFID_NAME { get; set; }

        [RSavedProperty("N30AGCD")]
        public string Agree { get; set; }
        }
    /// <summary>
    /// Список сейфовых ячеек клиента
    /// </summary>
    [RReadCollection("SAFE_CELL2.GetClientSafeCells", ColID = "C30OBID")]
    public class ClientSafeCells : RObjectCollection<RSafeCellShort>
        {
        public ClientSafeCells(decimal ClientID)
            {
            // ClientID must be set before Load, because the property is the p_nCLID parameter of
            // the read procedure. In the other order the list would be read for client 0.
            this.ClientID = ClientID;
            this.Load();
            }

        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        [RServiceProperty("p_nCLID")]
        public decimal ClientID { get; set; }
        }



    /// <summary>
    /// Сейфовая ячейка
    /// </summary>
    [RLoadProcedure("SAFE_CELL2.GetSafeCell", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nOBID", "ID",
        LoadOraType = DbParameterType.ntNumeric,
        LoadDirection = System.Data.ParameterDirection.Input,
        SavedOraType = DbParameterType.ntNumeric,
        SavedDirection = System.Data.ParameterDirection.InputOutput,
        DeleteName = "p_nOBID")]
    [RSavedClassProperty("C30NAME", "p_sNAME", "Name")]
    [RSavedClassProperty("C30OBTP", "p_nTypeID", "TypeID",
        DeleteName = "")]
    [RSavedClassProperty("", "p_bNew", "New",
        SavedOraType = DbParameterType.ntNumeric, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedProcedure("SAFE_CELL2.SaveSafeCell", CallLoad = false)]
    [RDeleteProcedure("SAFE_CELL2.DeleteSafeCell")]
    public class RSafeCell : RObject
        {
        public RSafeCell() { }

        /// <summary>
        /// IsEnabled is stored for both new and existing cells; only a new cell also gets TypeID
        /// 139 and State 3.
        /// </summary>
        public RSafeCell(bool p_bNew, bool IsEnabled) : base(p_bNew)
            {
            this.IsEnabled = IsEnabled;

            if (p_bNew)
                {
                TypeID = 139;
                State = 3m;
                }
            }



        /// <summary>
        /// Starts at -1 rather than 0 until it is loaded or assigned.
        /// </summary>
        private decimal _SafeCellType = -1m;

        /// <summary>
        /// Тип сейфа
        /// </summary>
        [RSavedProperty("C30TYPE", "p_nTYPE")]
        public decimal SafeCellType
            {
            // Calls CheckLoad before returning the field, while the setter writes the field
            // directly, so assigning a value calls no CheckLoad. The other mapped properties
            // follow the same pattern.
            get { CheckLoad(); return _SafeCellType; }
            set
                {
                _SafeCellType = value;
                }
            }

        private decimal _State;

        /// <summary>
        /// Состояние
        /// </summary>
        [RSavedProperty("C30STAT", "p_nSTAT")]
        public decimal State
            {
            get { CheckLoad(); return _State; }
            set
                {
                _State = value;
                }
            }



        /// <summary>
        /// Nullable, so it can hold null, unlike State.
        /// </summary>
        private decimal? _SFID;

        /// <summary>
        /// Свойство принадлежности
        /// </summary>
        [RSavedProperty("C30SFID", "p_nSFID")]
        public decimal? SFID
            {
            get { CheckLoad(); return _SFID; }
            set
                {
                _SFID = value;
                }
            }

        private string _COMM;

        /// <summary>
        /// Примечание состояния
        /// </summary>
        [RSavedProperty("C30COMM", "p_sCOMM")]
        public string COMM
            {
            get { CheckLoad(); return _COMM; }
            set
                {
                _COMM = value;
                }
            }

        private DateTime? _DTST;

        /// <summary>
        /// Дата состояния
        /// </summary>
        [RSavedProperty("C30DTST", "p_dDTST")]
        public DateTime? DTST
            {
            get { CheckLoad(); return _DTST; }
            set
                {
                _DTST = value;
                }
            }


        private decimal? _OWID;
        /// <summary>
        /// Основание ссылки(документ)
        /// </summary>
        [RSavedProperty("C30OWID", "p_nOWID")]
        public decimal? OWID
            {
            get { CheckLoad(); return _OWID; }
            set
                {
                _OWID = value;
                }
            }


        private int _TAGO;

        /// <summary>
        /// ТАГ_ОБЪЕКТА
        /// </summary>
        [RSavedProperty("C30TAGO", "p_nTAGO")]
        public int TAGO
            {
            get { CheckLoad(); return _TAGO; }
            set
                {
                _TAGO = value;
                }
            }


        /// <summary>
        /// Unlike in RVisitSafeCell, the archive property built on this field is private, so code
        /// outside this class can neither read nor set it.
        /// </summary>
        private int nARHU;
        /// <summary>
        /// АРХ_УДАЛ
        /// </summary>
        [RSavedProperty("C30_ARH", "p_nARHU")]
        private int ARHU
            {
            get { CheckLoad(); return nARHU; }
            set
                {
                nARHU = value;
                }
            }

        /// <summary>
        /// Has no RSavedProperty attribute and no CheckLoad call, so it is a plain in-memory flag
        /// set through the constructor or this setter.
        /// </summary>
        public bool IsEnabled { get; set; }
        }
    }
