// Stand-in for the Oracle client's Advanced Queuing classes (OracleAQQueue and its options, messages and
// events) and its user-defined type mapping. No server queue exists here: no message ever arrives,
// and a dequeue finds none.
using System;

namespace Oracle.DataAccess.Client
{
    public enum OracleAQMessageType { Udt }
    public enum OracleAQVisibilityMode { Immediate }
    public enum OracleAQDequeueMode { Browse }
    public enum OracleAQNavigationMode { FirstMessage }
    public enum OracleAQMessageDeliveryMode { PersistentOrBuffered }

    public class OracleAQDequeueOptions
    {
        public OracleAQVisibilityMode Visibility { get; set; }
        public OracleAQDequeueMode DequeueMode { get; set; }
        public OracleAQNavigationMode NavigationMode { get; set; }
        public OracleAQMessageDeliveryMode DeliveryMode { get; set; }
        public byte[] MessageId { get; set; }
        public int Wait { get; set; }
    }

    public class OracleAQMessage
    {
        public object Payload { get; set; }
    }

    public class OracleAQMessageAvailableEventArgs : EventArgs
    {
        public byte[][] MessageId { get; private set; }
        public string Correlation { get; private set; }
    }

    public delegate void OracleAQMessageAvailableEventHandler(object sender, OracleAQMessageAvailableEventArgs eventArgs);

    public class OracleAQQueue : IDisposable
    {
        private readonly string m_Name;
        private readonly OracleConnection m_Connection;

        public OracleAQQueue(string name, OracleConnection con)
        {
            m_Name = name;
            m_Connection = con;
            DequeueOptions = new OracleAQDequeueOptions();
        }

        public OracleConnection Connection { get { return m_Connection; } }
        public OracleAQMessageType MessageType { get; set; }
        public string UdtTypeName { get; set; }
        public OracleAQDequeueOptions DequeueOptions { get; set; }

        /// <summary>Raised when a message arrives in the queue; none arrives here.</summary>
        public event OracleAQMessageAvailableEventHandler MessageAvailable;

        /// <summary>No message is in the queue: fails as the client does when the wait ends empty (ORA-25228).</summary>
        public OracleAQMessage Dequeue()
        {
            m_Connection.CheckOpen();
            throw new OracleException(25228, "ORA-25228: timeout or end-of-fetch during message dequeue from " + m_Name);
        }

        public void Dispose()
        {
            MessageAvailable = null;
        }
    }

    /// <summary>A class that maps a user-defined database type.</summary>
    public interface IOracleCustomType
    {
        void FromCustomObject(OracleConnection con, IntPtr pUdt);
        void ToCustomObject(OracleConnection con, IntPtr pUdt);
    }

    public interface IOracleCustomTypeFactory
    {
        IOracleCustomType CreateObject();
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class OracleCustomTypeMappingAttribute : Attribute
    {
        public OracleCustomTypeMappingAttribute(string udtTypeName) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OracleObjectMappingAttribute : Attribute
    {
        public OracleObjectMappingAttribute(string attributeName) { }
    }

    /// <summary>Reads and writes the attributes of a user-defined type instance; no instance comes from a server here.</summary>
    public static class OracleUdt
    {
        public static object GetValue(OracleConnection con, IntPtr pUdt, string attrName)
        {
            throw new NotSupportedException("No user-defined type instance: " + attrName);
        }

        public static void SetValue(OracleConnection con, IntPtr pUdt, string attrName, object value)
        {
            throw new NotSupportedException("No user-defined type instance: " + attrName);
        }
    }
}
