/*
 * Holds an event object's ID, parent ID and optional extra XML, all fixed at construction;
 * equality and hashing use ObjectID alone.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace QUARATOR.Core.Event
{
  /// <summary>
  /// The base event object implementation
  /// </summary>
  class REventObject : IEventObject
  {
    /// <summary>
    /// Leaves AddInfo null.
    /// </summary>
    public REventObject(long id, long parentID) : this(id, parentID, null)
    { }

    public REventObject(long id, long parentID, XmlNode addInfo)
    {
      ObjectID = id;
      ParentObjectID = parentID;
      AddInfo = addInfo;
    }

    public long ObjectID { get; private set; }
    public long ParentObjectID { get; private set; }
    public XmlNode AddInfo { get; private set; }

    /// <summary>
    /// Hashes the decimal text of ObjectID, so equal IDs give equal hashes, as Equals requires.
    /// </summary>
    public override int GetHashCode()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append(ObjectID);
      return sb.ToString().GetHashCode();
    }

    public override bool Equals(object obj)
    {
      // Reference equality is checked first, then an ID match for any REventObject; ParentObjectID
      // and AddInfo are ignored.
      bool result = base.Equals(obj);
      if (!result)
      {
        REventObject o = obj as REventObject;
        if (o != null)
          result = (ObjectID == o.ObjectID);
      }
      return result;
    }
  }
}
