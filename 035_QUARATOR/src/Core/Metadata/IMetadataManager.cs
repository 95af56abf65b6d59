/*
 * Looks up business metadata types either by long id or by RObjectStandardTypes. It also registers
 * links from an attribute to a property name and a possible-values property name, and reads the
 * possible values for an object given such a property name.
 */
namespace QUARATOR.Core.Metadata {
  using System.Collections;
  using QUARATOR.Business.Core;
  using QUARATOR.Business.UserObject;
  using QUARATOR.Business.BankTopology;

  using QUARATOR.Business.TypeManager;
  using System.Collections.Generic;

  public interface IMetadataManager {
    IType GetBusinessMetadataType(long typeID);
    IType GetBusinessMetadataType(RObjectStandardTypes typeID);
    void RegisterMetadata_LinkAttribute2Property(long typeID, string attributeName, string propertyName, string possibleValuesPropertyName);
    /// <summary>
    /// Same registration, but takes the attribute object itself in place of a type id and attribute
    /// name.
    /// </summary>
    void RegisterMetadata_LinkAttribute2Property(IAttribute attribute, string propertyName, string possibleValuesPropertyName);
    ICollection GetPossibleValues(IObject obj, string possibleValuesPropertyName);
  }
}
