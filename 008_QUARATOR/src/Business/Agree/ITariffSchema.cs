/*
 * Declares the tariff schema contract: the interest schema code and the purpose code can be read
 * and written, while the purpose name is read-only.
 */
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
namespace QUARATOR.Business.Agree
{
    public interface ITariffSchema:IBaseObject
    {
        //Код схемы
        decimal InterestShemaCode { get; set; }
        //Код назначения расчета
        decimal TariffShemaPurposeCode { get; set; }
        //Наименование схемы расчета
        string TariffName { get; }
    }
}
