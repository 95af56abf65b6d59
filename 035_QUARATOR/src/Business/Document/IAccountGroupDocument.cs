using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
namespace QUARATOR.Business.Document
{
}
