/*
 * Activity limit held at card group level, tied to its group by a decimal type code.
 */
using QUARATOR.Core.Reflection.DescribingTypes;
using QUARATOR.Business.Core.SerealizingForDataContract;
using QUARATOR.Business.Core;
using QUARATOR.Core.Persistence;

namespace QUARATOR.Business.Card
{
  public interface ICardGroupLimitActivity:ICardLimitActivityBase
  {
    decimal CardGroupeTypeCode { get; set; }
  }

}
