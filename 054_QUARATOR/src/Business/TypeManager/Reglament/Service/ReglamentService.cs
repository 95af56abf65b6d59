/*
 * Declares the stored-procedure adapters used by ReglamentTask. Each class attribute names a
 * REGLAMENT procedure, and each RServiceProperty attribute binds a property to a parameter. Update
 * inherits the ID and type parameters from Delete and adds the task columns, and Insert inherits
 * all of them with ID 0. Load reads rows through a reference cursor, while Lock reports its result
 * through the procedure's return value.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
    [RServiceName("REGLAMENT.Reglament_Delete", AutoAddErrorParam = true)]
    internal class RReglamentDeleteService : RExecServiceAdapter
    {
        private decimal m_ReglamentID;
        private decimal m_ReglamentTypeID;

        public RReglamentDeleteService(decimal reglamentID, decimal reglamentTypeID)
        {
            m_ReglamentID = reglamentID;
            m_ReglamentTypeID = reglamentTypeID;
        }

        /// <summary>
        /// The ID parameter is InputOutput and has a protected setter. VirtSave reads ReglamentID
        /// after an insert to obtain the new task's ID.
        /// </summary>
        [RServiceProperty("p_nN16OBID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Float)]
        public decimal ReglamentID
        {
            get { return m_ReglamentID; }
            protected set { m_ReglamentID = value; }
        }

        [RServiceProperty("p_nN16OBTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Float)]
        public decimal ReglamentTypeID
        {
            get { return m_ReglamentTypeID; }
        }

    }

    [RServiceName("REGLAMENT.Reglament_Update", AutoAddErrorParam = true)]
    internal class RReglamentUpdateService : RReglamentDeleteService
    {
        /// <summary>
        /// Adds the task columns on top of the ID and type parameters inherited from the delete
        /// adapter.
        /// </summary>
        public RReglamentUpdateService(decimal reglamentID, decimal reglamentTypeID) : base(reglamentID, reglamentTypeID) { }

        [RServiceProperty("p_nN16GRID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Float)]
        public decimal GroupID { get; set; }

        [RServiceProperty("p_nN16TRID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Float)]
        public decimal TypicalReglamentID { get; set; }

        /// <summary>
        /// Nullable, so it stays null when VirtSave finds BankOperationID equal to 0.
        /// </summary>
        [RServiceProperty("p_nN16OPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Float)]
        public decimal? OperationID { get; set; }

        [RServiceProperty("p_nN16STAT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int ApplicationStateID { get; set; }

        [RServiceProperty("p_dtN16SDAT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Date)]
        public DateTime? StartDate_Plan { get; set; }

        [RServiceProperty("p_dtN16LDAT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Date)]
        public DateTime? StartDate_Fact { get; set; }

        [RServiceProperty("p_nN16FLAG", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int Flags { get; set; }

        [RServiceProperty("p_sN16INFO", Direction = ParameterDirection.Input, OutDbType = DbParameterType.String)]
        public String Data { get; set; }
    }

    [RServiceName("REGLAMENT.Reglament_Insert", AutoAddErrorParam = true)]
    internal class RReglamentInsertService : RReglamentUpdateService
    {
        /// <summary>
        /// The 0 ID stands until the procedure writes the generated ID back through the inherited
        /// ReglamentID.
        /// </summary>
        public RReglamentInsertService(decimal reglamentTypeID)
            : base(0, reglamentTypeID)
        {
        }
    }

    [RReadCollection("REGLAMENT.Reglament_Load", Method = RReadMethod.ReferenceCursor)]
    internal class RReglamentLoadService : RCollectionServiceAdapter
    {
        private decimal m_ReglamentID;

        public RReglamentLoadService(decimal reglamentID)
        {
            m_ReglamentID = reglamentID;
        }

        [RServiceProperty("p_nN16OBID")]
        public decimal ReglamentID
        {
            get { return m_ReglamentID; }
        }
    }

    /// <summary>
    /// This adapter sets AutoAddErrorParam to false, unlike the other exec adapters in this file.
    /// </summary>
    [RServiceName("REGLAMENT.Reglament_Lock", AutoAddErrorParam = false)]
    internal class RReglamentLockService : RExecServiceAdapter
    {
        private decimal m_ReglamentID;
        private int m_Result;

        public RReglamentLockService(decimal id)
        {
            m_ReglamentID = id;
        }

        [RServiceProperty("p_nN16OBID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Float)]
        public decimal ReglamentID
        {
            get
            {
                return m_ReglamentID;
            }
        }

        /// <summary>
        /// Bound as the procedure's return value, so the attribute gives no parameter name.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int32)]
        private int InternalResult
        {
            get
            {
                return m_Result;
            }
            set
            {
                m_Result = value;
            }
        }

        [RNonServiceProperty]
        public bool IsLocked
        {
            get
            {
                // Any non-zero result counts as locked; 0 means the lock was not obtained and the
                // caller tries again.
                return !(InternalResult == 0);
            }
        }
    }
}
