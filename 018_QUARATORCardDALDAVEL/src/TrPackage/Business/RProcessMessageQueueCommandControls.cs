using QUARATOR.Core;
using QUARATOR.Core.ExceptionHandling;
using System.Data.Common;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;

namespace QUARATOR.Card.DALDAVEL.TrPackage.Business
{
}
