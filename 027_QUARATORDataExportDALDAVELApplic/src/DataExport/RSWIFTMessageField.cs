using System;
using System.Data;
using System.Linq;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.DataExport
{
    /// <summary>
    /// Field of a SWIFT message: its typical field, option letter, value and place in the
    /// message. In the message text it stands as ":32A:value".
    /// </summary>
    [RLoadProcedure("SWIFT_DATA_EXCHANGE.GetMessageField", ThisOnly = true)]
    [RSavedProcedure("SWIFT_DATA_EXCHANGE.SaveMessageField", ThisOnly = true)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    public class RSWIFTMessageField : RObject
    {
        private decimal m_MessageID;
        private decimal m_TypicalFieldID;
        private decimal m_TypicalFieldType;
        private string m_Option;
        private string m_Value;
        private int m_Order;
        private decimal m_State;
        private ISWIFTMessageTypicalField m_TypicalField;
        private string m_MessageTypeName;

        public RSWIFTMessageField()
            : base()
        {
            m_Option = string.Empty;
            m_Value = string.Empty;
            m_State = 1;
        }

        public RSWIFTMessageField(decimal id)
            : base(id)
        {
        }

        /// <summary>
        /// Идентификатор сообщения
        /// </summary>
        [RSavedProperty("B53MSID", "p_nMessageID")]
        public decimal MessageID
        {
            get { CheckLoad(); return m_MessageID; }
            set { m_MessageID = value; }
        }

        /// <summary>
        /// Идентификатор типового поля
        /// </summary>
        [RSavedProperty("B53TFID", "p_nTypicalFieldID")]
        public decimal TypicalFieldID
        {
            get { CheckLoad(); return m_TypicalFieldID; }
            set { m_TypicalFieldID = value; m_TypicalField = null; }
        }

        /// <summary>
        /// Тип объекта типового поля: поле сообщения (10069) или системное поле (10079), которое
        /// в текст сообщения не входит
        /// </summary>
        [RSavedProperty("B53TFTP", "p_nTypicalFieldType")]
        public decimal TypicalFieldType
        {
            get { CheckLoad(); return m_TypicalFieldType; }
            set { m_TypicalFieldType = value; }
        }

        /// <summary>
        /// Типовое поле
        /// </summary>
        public ISWIFTMessageTypicalField TypicalField
        {
            get
            {
                if (m_TypicalField == null && TypicalFieldID != 0)
                {
                    m_TypicalField = RBusinessObjectFactory.Current.GetObject(TypicalFieldID,
                        TypicalFieldType != 0 ? (long)TypicalFieldType : (long)RObjectStandardTypes.RSWIFTMessageTypicalField) as ISWIFTMessageTypicalField;
                }
                return m_TypicalField;
            }
            set
            {
                m_TypicalField = value;
                m_TypicalFieldID = value != null ? value.ID : 0;
            }
        }

        /// <summary>
        /// Буква опции (пустая строка для поля без опции)
        /// </summary>
        [RSavedProperty("B53OPTN", "p_sOption")]
        public string Option
        {
            get { CheckLoad(); return m_Option; }
            set { m_Option = value; RaisePropertyChanged(() => Option); }
        }

        /// <summary>
        /// Значение поля
        /// </summary>
        [RSavedProperty("B53VALU", "p_sValue")]
        public string Value
        {
            get { CheckLoad(); return m_Value; }
            set { m_Value = value; RaisePropertyChanged(() => Value); }
        }

        /// <summary>
        /// Порядковый номер поля в сообщении
        /// </summary>
        [RSavedProperty("B53ORDR", "p_nOrder")]
        public int Order
        {
            get { CheckLoad(); return m_Order; }
            set { m_Order = value; }
        }

        /// <summary>
        /// Состояние поля: 0 - поле нельзя изменять
        /// </summary>
        [RSavedProperty("B53STAT", "p_nState")]
        public decimal State
        {
            get { CheckLoad(); return m_State; }
            set { m_State = value; }
        }

        /// <summary>
        /// Номер поля вместе с буквой опции, как "32A"
        /// </summary>
        public string NameAndOption
        {
            get { return (TypicalField != null ? TypicalField.Code : string.Empty) + (Option ?? string.Empty); }
        }

        /// <summary>
        /// Поле в тексте сообщения: ":32A:значение"
        /// </summary>
        public override string ToString()
        {
            return ":" + NameAndOption + ":" + (Value ?? string.Empty);
        }

        /// <summary>
        /// Creates a new field of the message: its typical field is the one of the message type
        /// with this code in the first sequence of the message.
        /// </summary>
        public static RSWIFTMessageField CreateNewSWIFTMessageField(string code, string option, string value, string messageTypeName,
            decimal messageID, IScriptState scriptState)
        {
            return CreateNewSWIFTMessageField(code, option, value, messageTypeName, messageID, scriptState, 1);
        }

        public static RSWIFTMessageField CreateNewSWIFTMessageField(string code, RSWIFTOptions option, string value, string messageTypeName,
            decimal messageID, IScriptState scriptState)
        {
            return CreateNewSWIFTMessageField(code, option.ToStr(), value, messageTypeName, messageID, scriptState, 1);
        }

        public static RSWIFTMessageField CreateNewSWIFTMessageField(string code, RSWIFTOptions option, string value, string messageTypeName,
            decimal messageID, IScriptState scriptState, int sequence)
        {
            return CreateNewSWIFTMessageField(code, option.ToStr(), value, messageTypeName, messageID, scriptState, sequence);
        }

        /// <summary>
        /// Creates a new system field of the message (a header value that the bank keeps with
        /// the message): its typical field is the system field named systemName (its StringID),
        /// whose ID is looked up when the field is saved. The field is not saved. place is not used:
        /// the callers give there a number of the field on their screen (RSWIFTMessageSystemFields),
        /// 1 or 2, or the routing's header direction, none of which names the field.
        /// </summary>
        public static RSWIFTMessageField CreateNewSWIFTMessageSystemField(string code, string systemName, string value, string messageTypeName,
            decimal messageID, IScriptState scriptState, decimal place)
        {
            RSWIFTMessageField field = new RSWIFTMessageField { New = true, m_MessageTypeName = messageTypeName };
            field.MessageID = messageID;
            field.TypicalFieldType = (decimal)RObjectStandardTypes.RSWIFTMessageSystemTypicalField;
            field.TypicalField = new RSWIFTMessageSystemTypicalField { New = true, StringID = systemName };
            field.Value = value ?? string.Empty;
            return field;
        }

        /// <summary>
        /// A system field made by CreateNewSWIFTMessageSystemField is saved under the ID of its
        /// system field, looked up by its name.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            RSWIFTMessageSystemTypicalField systemField = m_TypicalField as RSWIFTMessageSystemTypicalField;
            if (m_TypicalFieldID == 0 && systemField != null)
            {
                RGetSWIFTTypicalFieldAdapter adapter = new RGetSWIFTTypicalFieldAdapter { MessageTypeName = m_MessageTypeName, Code = systemField.StringID };
                adapter.Execute(provider);
                m_TypicalFieldID = adapter.TypicalFieldID ?? 0;
            }
            base.VirtSave(provider);
        }

        /// <summary>
        /// Creates a new field of the message: its typical field is the one of the message type
        /// with this code in the given sequence, looked up in the database; the field is not saved.
        /// </summary>
        public static RSWIFTMessageField CreateNewSWIFTMessageField(string code, string option, string value, string messageTypeName,
            decimal messageID, IScriptState scriptState, int? sequence)
        {
            RGetSWIFTTypicalFieldAdapter adapter = new RGetSWIFTTypicalFieldAdapter();
            adapter.MessageTypeName = messageTypeName;
            adapter.Code = code;
            adapter.Option = option;
            adapter.Sequence = sequence;
            adapter.Execute();

            RSWIFTMessageField field = new RSWIFTMessageField { New = true };
            field.MessageID = messageID;
            field.TypicalFieldType = adapter.TypicalFieldType ?? (decimal)RObjectStandardTypes.RSWIFTMessageTypicalField;
            field.TypicalFieldID = adapter.TypicalFieldID ?? 0;
            field.Order = (int)(adapter.Order ?? 0);
            field.Option = option ?? string.Empty;
            field.Value = value ?? string.Empty;
            return field;
        }
    }

    /// <summary>
    /// Fields of one message, in the order they stand in it.
    /// </summary>
    [RReadCollection("SWIFT_DATA_EXCHANGE.GetMessageFields", ColID = "B53ID", ThisOnly = true)]
    public class RSWIFTMessageFieldCollection : RObjectCollection<RSWIFTMessageField>
    {
        private decimal m_MessageID;

        public RSWIFTMessageFieldCollection()
        {
        }

        public RSWIFTMessageFieldCollection(decimal messageID)
        {
            m_MessageID = messageID;
        }

        [RServiceProperty("p_nMessageID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal MessageID
        {
            get { return m_MessageID; }
            set { m_MessageID = value; }
        }

        /// <summary>
        /// Adds the field at its place: the fields from its order on move one place down. A field
        /// with no order goes last.
        /// </summary>
        public void AddWithOrder(RSWIFTMessageField field)
        {
            if (field.Order <= 0)
            {
                field.Order = this.Count == 0 ? 1 : this.Max(cur => cur.Order) + 1;
            }
            else
            {
                foreach (RSWIFTMessageField item in this.Where(cur => cur.Order >= field.Order))
                {
                    item.Order++;
                }
            }
            Add(field);
        }

        /// <summary>
        /// Removes the field: the fields after it move one place up.
        /// </summary>
        public void RemoveWithOrder(RSWIFTMessageField field)
        {
            if (Remove(field))
            {
                foreach (RSWIFTMessageField item in this.Where(cur => cur.Order > field.Order))
                {
                    item.Order--;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the typical field of a message type by its code, option letter and sequence
    /// (any option or sequence when none is given), or its system field by its name as the code.
    /// </summary>
    [RServiceName("SWIFT_DATA_EXCHANGE.GetTypicalFieldByCode", AutoAddErrorParam = true)]
    internal class RGetSWIFTTypicalFieldAdapter : RExecServiceAdapter
    {
        [RServiceProperty("p_sMessageType", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string MessageTypeName { get; set; }

        [RServiceProperty("p_sCode", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Code { get; set; }

        [RServiceProperty("p_sOption", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string Option { get; set; }

        [RServiceProperty("p_nSequence", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal? Sequence { get; set; }

        [RServiceProperty("p_nTypicalFieldID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Id)]
        public decimal? TypicalFieldID { get; set; }

        [RServiceProperty("p_nTypicalFieldType", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? TypicalFieldType { get; set; }

        [RServiceProperty("p_nOrder", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? Order { get; set; }
    }
}
