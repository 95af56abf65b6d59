/*
 * Models one stored protocol line of a bank operation, plus a plain list that holds such lines. A
 * record is filled once from a data row by VirtLoad, which reads the phase, date, rollback and
 * system flags, text and record number. Every setter is private, so from outside a loaded record
 * is read-only. Getters pass through CheckLoad before returning a field, and the two booleans are
 * packed into one flags field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.BankOperation
{
    /// <summary>
    /// Each flag occupies its own bit, so the BitGet and SetFlag calls read and write it
    /// independently of the others.
    /// </summary>
    [Flags]
    enum OperationProtocolRecordFlags
    {
        IsRollback = 2,
        IsSystem = 1
    }

    class OperationProtocolRecord : RBaseObject, IOperationProtocolRecord
    {
        DateTime m_RecordDate;
        string m_Text;
        OperationProtocolRecordFlags m_Flags;
        int m_PhaseNumber;
        long m_RecordNumber;

        public OperationProtocolRecord()
        {
            this._IsLoad = true;
        }

        public DateTime RecordDate
        {
            get
            {
                CheckLoad();
                return m_RecordDate;
            }
            private set
            {
                m_RecordDate = value;
                RaisePropertyChanged(() => RecordDate);
            }
        }

        public long RecordNumber
        {
            get
            {
                CheckLoad();
                return m_RecordNumber;
            }
            private set
            {
                m_RecordNumber = value;
                RaisePropertyChanged(() => RecordNumber);
            }
        }

        public string Text
        {
            get
            {
                CheckLoad();
                return m_Text;
            }
            private set
            {
                m_Text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        OperationProtocolRecordFlags Flags
        {
            get
            {
                CheckLoad();
                return m_Flags;
            }
        }

        /// <summary>
        /// Reads and writes the bit with value 2 of the packed flags; the setter replaces m_Flags
        /// with SetFlag applied to the current flags, so it is rebuilt from the existing value
        /// rather than from zero.
        /// </summary>
        public bool IsRollback
        {
            get
            {
                return Flags.BitGet(OperationProtocolRecordFlags.IsRollback);
            }
            private set
            {
                m_Flags = Flags.SetFlag(OperationProtocolRecordFlags.IsRollback, value);
            }
        }

        public bool IsSystem
        {
            get
            {
                return Flags.BitGet(OperationProtocolRecordFlags.IsSystem);
            }
            private set
            {
                m_Flags = Flags.SetFlag(OperationProtocolRecordFlags.IsSystem, value);
            }
        }

        public int PhaseNumber
        {
            get
            {
                CheckLoad();
                return m_PhaseNumber;
            }
        }

        /// <summary>
        /// Convert.ToString turns a DBNull TEXT into an empty string, while a DBNull in PHID,
        /// RECORD_DATE, the two flag columns or RECORD_NUMBER makes the matching Convert call throw
        /// InvalidCastException.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            m_PhaseNumber = Convert.ToInt32(reader["PHID"]);
            m_RecordDate = Convert.ToDateTime(reader["RECORD_DATE"]);
            // The flags go through the private setters so each value lands on its own bit; the
            // other columns are written straight to fields, so no property-change notification is
            // raised while loading.
            IsRollback = Convert.ToBoolean(reader["ISROLLBACK"]);
            m_Text = Convert.ToString(reader["TEXT"]);
            IsSystem = Convert.ToBoolean(reader["ISSYSTEM"]);
            m_RecordNumber = Convert.ToInt64(reader["RECORD_NUMBER"]);
        }
    }

    /// <summary>
    /// Adds nothing to List; records are added and read through the usual list members.
    /// </summary>
    class OperationProtocol : List<IOperationProtocolRecord>, IOperationProtocol
    {
        public OperationProtocol()
        {
        }
    }
}
