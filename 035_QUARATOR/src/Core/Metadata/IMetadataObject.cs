/*
 * Marks an object as metadata, adding flags for whether it is a root and whether it is standard.
 */
namespace QUARATOR.Core.Metadata {
  using System.Windows;
  using System.Security;
  using System.Security.Permissions;
  using System.Security.Principal;

  using QUARATOR.Common;
  using QUARATOR.Business.Core;
  using QUARATOR.Core.OperationEngine;


  public interface IMetadataObject : IObject{
    bool IsRoot { get; }
    bool IsStandard { get; }
  }
  
}
