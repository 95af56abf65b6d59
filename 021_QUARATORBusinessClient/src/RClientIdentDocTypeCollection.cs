/*
 * Holds identity document types read by the stored procedure in the class attribute and keyed by
 * the t27dctp column. A static property loads every type once and shares that list. Another
 * property derives the non-slave types from it, sorted, and Find looks a type up by ID.
 */
#region

using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Utility;

#endregion

namespace QUARATOR.Business.Client {
  [RReadCollection("IDENTDOC.GetTypicalDocumentsCRS", AutoAddErrorParam = false, Method = RReadMethod.Default, ColID = "t27dctp")]
  public class RClientIdentDocTypeCollection : RObjectCollection<RClientIdentDocType> {
    /// <summary>
    /// Определение коллекции типов документов
    /// </summary>
    static private RClientIdentDocTypeCollection objClientIdentDocTypeCollection;

    /// <summary>
    /// Конструктор 
    /// </summary>
    public RClientIdentDocTypeCollection() : base() { }

    /// <summary>
    /// Конструктор 
    /// </summary>
    public RClientIdentDocTypeCollection(IEnumerable<RClientIdentDocType> coll)
      : base(coll) {
    }

    /// <summary>
    /// Коллекция типов документов
    /// </summary>
    static public RClientIdentDocTypeCollection ClientIdentDocTypeCollection {
      get {
        // Loaded once per process and never reset, so later database changes are not seen. The
        // field is assigned only after Load returns, so a Load that throws leaves it null and the
        // next access tries again.
        if (null == objClientIdentDocTypeCollection) {
          RClientIdentDocTypeCollection loadedCollection = new RClientIdentDocTypeCollection();
          loadedCollection.Load();
          objClientIdentDocTypeCollection = loadedCollection;
        }
        return objClientIdentDocTypeCollection;
      }
    }

    public static RClientIdentDocTypeCollection ClientBaseIdentDocTypeCollection {
      get {
        // Each read builds a new collection from the shared one. Every entry is non-slave, so
        // SortOrder orders them by priority and then ID.
        var baseDocuments = from entry in ClientIdentDocTypeCollection
                             where !entry.IsSlave
                             orderby entry.SortOrder
                             select entry;
        RClientIdentDocTypeCollection ret =
          new RClientIdentDocTypeCollection(baseDocuments);
        return ret;
      }
    }

    /// <summary>
    /// Поиск элемента по ключу
    /// </summary>
    /// <param name="p_nDCTP">Ключ</param> 
    /// <returns>Элемент</returns>
    public RClientIdentDocType Find(decimal p_nDCTP) {
      // Linear scan returning the first match, or null if no ID matches.
      return this.FirstOrDefault(p => p.ID == p_nDCTP);
    }
  }
}
