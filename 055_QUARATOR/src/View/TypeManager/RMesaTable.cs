// The namespace that the type manager's windows alias as Utility; they use no type from it, so it
// is declared here, empty, for their using directives to resolve.
namespace QUARATOR.Core.RMesaTable { }
