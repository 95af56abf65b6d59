using System;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.DataExport
{
    /// <summary>
    /// Typical field of a SWIFT message type: its code (the field number, as 32 or 50), its name
    /// and whether the message needs it.
    /// </summary>
    public interface ISWIFTMessageTypicalField
    {
        decimal ID { get; }

        string Code { get; }

        string Name { get; }

        bool IsRequired { get; }
    }

    /// <summary>
    /// Typical field of a SWIFT message type, with the sequence of the message it belongs to
    /// ("1" the message itself, "2" the cover part of MT202).
    /// </summary>
    [RLoadProcedure("SWIFT_DATA_EXCHANGE.GetMessageTypicalField", ThisOnly = true)]
    public class RSWIFTMessageTypicalField : RObject, ISWIFTMessageTypicalField
    {
        private string m_Code;
        private string m_Option;
        private string m_FormatString;
        private bool m_IsRequired;
        private int m_SequenceNumber;

        public RSWIFTMessageTypicalField()
            : base()
        {
            SetTypeID(RObjectStandardTypes.RSWIFTMessageTypicalField);
        }

        public RSWIFTMessageTypicalField(decimal id)
            : base(id)
        {
            SetTypeID(RObjectStandardTypes.RSWIFTMessageTypicalField);
        }

        /// <summary>
        /// Номер поля без буквы опции
        /// </summary>
        [RSavedProperty("B52CODE", "p_sCode")]
        public string Code
        {
            get { CheckLoad(); return m_Code; }
            set { m_Code = value; }
        }

        /// <summary>
        /// Буква опции поля (пустая строка для поля без опции)
        /// </summary>
        [RSavedProperty("B52OPTN", "p_sOption")]
        public string Option
        {
            get { CheckLoad(); return m_Option; }
            set { m_Option = value; }
        }

        /// <summary>
        /// Формат значения поля в нотации SWIFT (как "6!n3!a15d")
        /// </summary>
        [RSavedProperty("B52FRMT", "p_sFormat")]
        public string FormatString
        {
            get { CheckLoad(); return m_FormatString; }
            set { m_FormatString = value; }
        }

        /// <summary>
        /// Признак обязательного поля сообщения
        /// </summary>
        [RSavedProperty("B52REQD", "p_bRequired")]
        public bool IsRequired
        {
            get { CheckLoad(); return m_IsRequired; }
            set { m_IsRequired = value; }
        }

        /// <summary>
        /// Номер последовательности сообщения, к которой относится поле
        /// </summary>
        [RSavedProperty("B52SEQN", "p_nSequence")]
        public int SequenceNumber
        {
            get { CheckLoad(); return m_SequenceNumber; }
            set { m_SequenceNumber = value; }
        }

        /// <summary>
        /// Последовательность сообщения: её код (StringID) - номер последовательности
        /// </summary>
        public RStandardCollectionItem Sequence
        {
            get
            {
                return new RStandardCollectionItem(SequenceNumber, SequenceNumber.ToString(), SequenceNumber.ToString(), SequenceNumber.ToString());
            }
        }

        /// <summary>
        /// The typical field of the message type with this code and option letter (in the
        /// sequence given), or null.
        /// </summary>
        public static RSWIFTMessageTypicalField GetSWIFTTypicalField(string messageTypeName, string code, string option = "", int? sequence = null)
        {
            RGetSWIFTTypicalFieldAdapter adapter = new RGetSWIFTTypicalFieldAdapter();
            adapter.MessageTypeName = messageTypeName;
            adapter.Code = code;
            adapter.Option = option;
            adapter.Sequence = sequence;
            adapter.Execute();
            return adapter.TypicalFieldID.HasValue
                ? RBusinessObjectFactory.Current.GetObject(adapter.TypicalFieldID.Value, RObjectStandardTypes.RSWIFTMessageTypicalField) as RSWIFTMessageTypicalField
                : null;
        }
    }

    /// <summary>
    /// System field of a SWIFT message: a value the bank keeps with the message (as the copy of
    /// the message it was formed from) that is not put in the message text. It is named by its
    /// code (StringID).
    /// </summary>
    [RLoadProcedure("SWIFT_DATA_EXCHANGE.GetMessageSystemTypicalField", ThisOnly = true)]
    public class RSWIFTMessageSystemTypicalField : RObject, ISWIFTMessageTypicalField
    {
        private string m_StringID;

        public RSWIFTMessageSystemTypicalField()
            : base()
        {
            SetTypeID(RObjectStandardTypes.RSWIFTMessageSystemTypicalField);
        }

        public RSWIFTMessageSystemTypicalField(decimal id)
            : base(id)
        {
            SetTypeID(RObjectStandardTypes.RSWIFTMessageSystemTypicalField);
        }

        /// <summary>
        /// Код системного поля
        /// </summary>
        [RSavedProperty("B52SCOD", "p_sStringID")]
        public string StringID
        {
            get { CheckLoad(); return m_StringID; }
            set { m_StringID = value; }
        }

        public string Code
        {
            get { return StringID; }
        }

        /// <summary>
        /// A system field is never required in the message text.
        /// </summary>
        public bool IsRequired
        {
            get { return false; }
        }
    }
}
