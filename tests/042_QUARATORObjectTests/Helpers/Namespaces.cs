// Namespaces that the object tests import and from which they use no type.
namespace QUARATOR.Financial { }
namespace QUARATOR.Core.DataAccess { }
namespace QUARATOR.ORM { }
namespace QUARATOR.Agree.Activities { }
