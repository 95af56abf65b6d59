/*
 * Extends XmlTextWriter so that WriteEndElement reaches the base class's non-public
 * InternalWriteEndElement through reflection, passing LongFormat as its argument, which lets
 * callers choose the end-tag form through a property.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Reflection;

namespace QUARATOR.Core
{
  public class RXmlTextWriter : XmlTextWriter
  {
    private MethodInfo m_InternalWriteEndElementMethod = null;

    public bool LongFormat { get; set; }

    public RXmlTextWriter(TextWriter textWriter) : base(textWriter)
    {
    }

    public RXmlTextWriter(Stream w, Encoding encoding) : base(w, encoding)
    {
    }

    public RXmlTextWriter(string filename, Encoding encoding) : base(filename, encoding)
    {
    }

    /// <summary>
    /// Looked up once per instance and cached; if the framework lacks this method, GetMethod
    /// returns null and WriteEndElement fails.
    /// </summary>
    private MethodInfo InternalWriteEndElementMethod
    {
      get
      {
        if (m_InternalWriteEndElementMethod == null)
        {
          Type xmlTextWriterType = typeof(XmlTextWriter);
          m_InternalWriteEndElementMethod = xmlTextWriterType.GetMethod("InternalWriteEndElement", BindingFlags.NonPublic | BindingFlags.Instance);
        }
        return m_InternalWriteEndElementMethod;
      }
    }

    public override void WriteEndElement()
    {
      // Errors thrown inside the invoked method arrive wrapped in TargetInvocationException.
      InternalWriteEndElementMethod.Invoke(this, new object[] { LongFormat });
    }
  }
}
