/*
 * Maps one visit to a safe-deposit cell: its status, the operation it is based on, the client, an
 * identity-document type, start and end dates and an archive value. It is loaded by id with
 * SAFE_CELL2.GetVisitSafeCell and saved with SaveVisitSafeCell; no delete procedure is declared.
 * As in RSafeCell, each mapped getter calls CheckLoad before returning its field, and each setter
 * only stores the value.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;

namespace QUARATOR.Business.Agree
    {
    /// <summary>
    /// ID is input on load and InputOutput on save, so saving a new visit can return the id
    /// assigned by the procedure.
    /// </summary>
    [RSavedClassProperty("p_nOBID", "ID",
        LoadOraType = DbParameterType.ntNumeric,
        LoadDirection = System.Data.ParameterDirection.Input,
        SavedOraType = DbParameterType.ntNumeric,
        SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("C32OBTP", "p_nTypeID", "TypeID")]
    [RLoadProcedure("SAFE_CELL2.GetVisitSafeCell", AutoAddErrorParam = false)]
    [RSavedProcedure("SAFE_CELL2.SaveVisitSafeCell", CallLoad = false)]
    public class RVisitSafeCell : RObject
    {
        public RVisitSafeCell() { }

        public RVisitSafeCell(bool p_bNew) : base(p_bNew)
            {
            // Only a new visit gets TypeID 603, State 1 and a start date taken from the DBSysdate
            // system preference rather than the local clock. The parameterless constructor sets
            // none of these.
            if (p_bNew)
                {
                TypeID = 603;
                State = 1m;
                DBEG = REnvironment.Current.SystemPreferences.DBSysdate;
                }
            }

        private decimal _State;

        /// <summary>
        /// Состояние
        /// </summary>
        [RSavedProperty("C32STAT", "p_nSTAT")]
        public decimal State
            {
            get { CheckLoad(); return _State; }
            set
                {
                _State = value;
                }
            }

        private decimal _OPID;

        /// <summary>
        /// id Операция(основание посещения)
        /// </summary>
        [RSavedProperty("C32OPID", "p_nOPID")]
        public decimal OPID
            {
            get { CheckLoad(); return _OPID; }
            set
                {
                _OPID = value;
                }
            }

        private decimal _ClientID;

        /// <summary>
        /// id клиента
        /// </summary>
        [RSavedProperty("C32CLID", "p_nCLID")]
        public decimal ClientID
            {
            get { CheckLoad(); return _ClientID; }
            set
                {
                _ClientID = value;
                }
            }

        private decimal? _DCTP;

        /// <summary>
        /// ссылка на справочник вида и типа документа, удостоверяющего личность
        /// </summary>
        [RSavedProperty("C32DCTP", "p_nDCTP")]
        public decimal? DCTP
            {
            get { CheckLoad(); return _DCTP; }
            set
                {
                _DCTP = value;
                }
            }

        /// <summary>
        /// Not nullable: a visit that is neither loaded nor set holds DateTime.MinValue, while DEND
        /// below can stay null.
        /// </summary>
        private DateTime _DBEG;

        /// <summary>
        /// Дата начала посещения
        /// </summary>
        [RSavedProperty("C32DBEG", "p_dDBEG")]
        public DateTime DBEG
            {
            get { CheckLoad(); return _DBEG; }
            set
                {
                _DBEG = value;
                }
            }

        private DateTime? _DEND;

        /// <summary>
        /// Дата окончания посещения
        /// </summary>
        [RSavedProperty("C32DEND", "p_dDEND")]
        public DateTime? DEND
            {
            get { CheckLoad(); return _DEND; }
            set
                {
                _DEND = value;
                }
            }

        /// <summary>
        /// Backs ARHU, which is public here, unlike the private one in RSafeCell.
        /// </summary>
        private int nARHU;
        /// <summary>
        /// АРХ_УДАЛ
        /// </summary>
        [RSavedProperty("C32_ARH", "p_nARHU")]
        public int ARHU
            {
            get { CheckLoad(); return nARHU; }
            set
                {
                nARHU = value;
                }
            }
        }
    }
