/*
 * Holds the header of a register of cash-desk currency documents as a persistent record, following
 * the same pattern as RCurrencyOperation. Backing fields sit behind getters that call CheckLoad
 * and are mapped by RSavedProperty attributes to n10 columns and to parameters of the REESTR113
 * load and save procedures. The three-argument constructor starts a new record for an employee,
 * office and mode; the parameterless one creates an empty record. GetID obtains a fresh identifier
 * by running the RGetReestID service but does not assign it to the object.
 */
using System;
using System.Windows;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.Legal;
using QUARATOR.Business.BankTopology;

using QUARATOR.Business.Financial.Internal.Service;

namespace QUARATOR.Business.Financial.OperationDocuments
{    
    /// <summary>
    /// Объект. Реестр документов для записи в кассу 
    /// </summary>
    [RSavedClassProperty("P_LOID", "P_LOID", "ID", LoadOraType = DbParameterType.OtInt32, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.OtInt32, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.OtInt32, SavedDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("REESTR113.GetN10CRS", AutoAddErrorParam = false)]
    [RSavedProcedure("REESTR113.ReestrSave", CallLoad = false, AutoAddErrorParam = true)]
    [RDeleteProcedure("REESTR113.Dummy")]
    public class RCurrencyOperationReestr : RObject
    {
        #region Constructors
        /// <summary>
        /// Создание пустого реестра документов
        /// </summary>
        public RCurrencyOperationReestr()
            : base(false)
        {
        }
        /// <summary>
        /// Создание нового реестра документов
        /// </summary>
        /// <param name="employeeID">Идентификатор пользователя</param>
        /// <param name="officeID">Идентификатор отделения</param>
        /// <param name="kassaMode">Режим работы с реестром</param>
        public RCurrencyOperationReestr(decimal employeeID, decimal officeID, decimal kassaMode)
            : base(true)
        {
            // Only these three values are set on creation. BeginDate stays DateTime.MinValue, and
            // the nullable fields stay null until they are set or saved and reloaded.
            EmployeeID = employeeID;
            OfficeID = officeID;
            KassaMode = kassaMode;
        }
        #endregion
        #region Public proeprties
        /// <summary>
        /// Stays 0 until set or loaded. The Employee lookup is driven by this value.
        /// </summary>
        private decimal nEmployeeID = 0;
        /// <summary>
        /// Идентификатор сотрудника, который создал реестр
        /// </summary>
        [RSavedProperty("n10emid", "p_nEMID")]
        public decimal EmployeeID
        {
            get
            {
                CheckLoad();
                return nEmployeeID;
            }
            set
            {
                nEmployeeID = value;
            }
        }
        /// <summary>
        /// Пользователь, который создал реестр
        /// </summary>
        public IUser Employee
        {
            get
            {
                // Looks the user up on every read; the result is not cached. It goes through
                // EmployeeID, so an unloaded record first passes through CheckLoad.
                return RUser.GetUser(EmployeeID);
            }
        }
        private decimal nOfficeID = 0;
        /// <summary>
        /// Идентификатор отделения
        /// </summary>
        [RSavedProperty("n10ofid", "p_nOFID")]
        public decimal OfficeID
        {
            get
            {
                CheckLoad();
                return nOfficeID;
            }
            set
            {
                nOfficeID = value;
            }
        }        


        /// <summary>
        /// Non-nullable, so an unset creation date reads as DateTime.MinValue, whereas EndDate can
        /// be null.
        /// </summary>
        private DateTime dBeginDate = DateTime.MinValue;
        /// <summary>
        /// Дата создания реестра
        /// </summary>
        [RSavedProperty("n10bdat", "p_nBDAT")]
        public DateTime BeginDate
        {
            get
            {
                CheckLoad();
                return dBeginDate;
            }
            set
            {
                dBeginDate = value;
            }
        }
        private DateTime? dEndDate = null;
        /// <summary>
        /// Дата закрытия реестра документов
        /// </summary>
        [RSavedProperty("n10edat", "p_nEDAT")]
        public DateTime? EndDate
        {
            get
            {
                CheckLoad();
                return dEndDate;
            }
            set
            {
                dEndDate = value;
            }
        }
        /// <summary>
        /// Uses the nnum column suffix, like RCurrencyOperation.NextNumber and the NNUM output of
        /// RGetReestrLastNumber. This class itself never assigns it.
        /// </summary>
        private decimal? nNextNumber = null;
        /// <summary>
        /// Следующий номер документа
        /// </summary>
        [RSavedProperty("n10nnum", "p_nNNUM")]
        public decimal? NextNumber
        {
            get
            {
                CheckLoad();
                return nNextNumber;
            }
            set
            {
                nNextNumber = value;
            }
        }
        private decimal? nOperationID = null;
        /// <summary>
        /// Идентификатор произведенной операции
        /// </summary>
        [RSavedProperty("n10opid", "p_nOPID")]
        public decimal? OperationID
        {
            get
            {
                CheckLoad();
                return nOperationID;
            }
            set
            {
                nOperationID = value;
            }
        }
        private decimal? nSourceID = null;
        /// <summary>
        /// Источник создания документа
        /// </summary>
        [RSavedProperty("n10soid", "p_nSOID")]
        public decimal? SourceID
        {
            get
            {
                CheckLoad();
                return nSourceID;
            }
            set
            {
                nSourceID = value;
            }
        }
        private decimal? nFileReferenceID = null;
        /// <summary>
        /// Идентификатор файла
        /// </summary>
        [RSavedProperty("n10frid", "p_nFRID")]
        public decimal? FileReferenceID
        {
            get
            {
                CheckLoad();
                return nFileReferenceID;
            }
            set
            {
                nFileReferenceID = value;
            }
        }
        private decimal? nStatus = null;
        /// <summary>
        /// Статус
        /// </summary>
        [RSavedProperty("n10stat", "p_nSTAT")]
        public decimal? Status
        {
            get
            {
                CheckLoad();
                return nStatus;
            }
            set
            {
                nStatus = value;
            }
        }
        private string sComment = null;
        /// <summary>
        /// Комментарий
        /// </summary>
        [RSavedProperty("n10comm", "p_nCOMM")]
        public string Comment
        {
            get
            {
                CheckLoad();
                return sComment;
            }
            set
            {
                sComment = value;
            }
        }

        /// <summary>
        /// ArhiveID is private and saved with InputOutput direction, as on RCurrencyOperation. It
        /// is the only such property in this class.
        /// </summary>
        private decimal nArhiveID = 0;
        /// <summary>
        /// Идентификатор узла справочника Архивов
        /// </summary>
        [RSavedProperty("n10_arh", "p_nARH", SavedOraType = DbParameterType.OtInt32, SavedDirection = System.Data.ParameterDirection.InputOutput)]
        private decimal ArhiveID
        {
            get
            {
                CheckLoad();
                return nArhiveID;
            }
            set
            {
                nArhiveID = value;
            }
        }
        
        /// <summary>
        /// Has no initializer, so it starts null like the other nullable fields.
        /// </summary>
        private decimal? nElementCount;
        /// <summary>
        /// Кол-во элементов в КО
        /// </summary>
        [RSavedProperty("n10ecnt", "p_nECNT")]
        public decimal? ElementCount
        {
            get
            {
                CheckLoad();
                return nElementCount;
            }
            set
            {
                nElementCount = value;
            }
        }
        /// <summary>
        /// Holds the same pair of rate dates as on RCurrencyOperation. The RGetRECRTDT and
        /// RGetRECDTEF services return dates under matching names, but this class does not call
        /// them.
        /// </summary>
        private DateTime? nDateOperDayCurse = null;
        /// <summary>
        /// На конец какого дня будет курс для КО (если nill - текущий)
        /// </summary>
        [RSavedProperty("n10rtdt", "p_nRTDT")]
        public DateTime? DateOperDayCurse
        {
            get
            {
                CheckLoad();
                return nDateOperDayCurse;
            }
            set
            {
                nDateOperDayCurse = value;
            }
        }
        private DateTime? nStartDateCurse = null;
        /// <summary>
        /// На начало какого дня будет курс для КО (если nill - текущий)
        /// </summary>
        [RSavedProperty("n10dtef", "p_nDTEF")]
        public DateTime? StartDateCurse
        {
            get
            {
                CheckLoad();
                return nStartDateCurse;
            }
            set
            {
                nStartDateCurse = value;
            }
        }

        /// <summary>
        /// Nullable even though the constructor takes a non-nullable decimal. Records made with the
        /// parameterless constructor keep null until the value is loaded or set.
        /// </summary>
        private decimal? nKassaMode = null;
        /// <summary>
        /// Режим работы (0 – проведение, 1 - вычитка)
        /// </summary>
        [RSavedProperty("n10kmod", "p_nKMOD")]
        public decimal? KassaMode
        {
            get
            {
                CheckLoad();
                return nKassaMode;
            }
            set
            {
                nKassaMode = value;
            }
        }

        private decimal? nGroupCourseRatesID = null;
        /// <summary>
        /// Идентификатор группы котировок
        /// </summary>
        [RSavedProperty("n10rtyp", "p_nRTYP")]
        public decimal? GroupCourseRatesID
        {
            get
            {
                CheckLoad();
                return nGroupCourseRatesID;
            }
            set { nGroupCourseRatesID = value; }
        }

        #endregion
        #region Public functions
        /// <summary>
        /// Получить идентификатор нового объекта
        /// </summary>
        /// <returns>Идентификатор нового объекта</returns>
        public decimal GetID()
        {
            // Each call executes the service again and returns its NewID. The result is neither
            // cached nor written to this object's ID, so the caller must assign it if needed.
            RGetReestID s = new RGetReestID();
            s.Execute();
            return s.NewID;
        }
        #endregion
    }

}
