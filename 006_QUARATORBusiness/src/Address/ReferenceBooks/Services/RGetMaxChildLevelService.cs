/*
 * Describes one call of the ADRESS.ReferenceBook_GetMaxChildLevel service for a reference book
 * element. The element's ID goes in as p_nPTID, and the maximum child level is declared as the
 * numeric output p_nLEVL and held in ChildsMaxLevel. The element is fixed by the constructor, and
 * ChildsMaxLevel stays null until something sets it.
 */
using System.Data;

using QUARATOR.Common;
namespace QUARATOR.Business.Address.ReferenceBooks.Services
{
    /// <summary>
    /// Сервис получения максимального уроня расположения справочника
    /// </summary>
    [RServiceName("ADRESS.ReferenceBook_GetMaxChildLevel", AutoAddErrorParam = false)]
    internal class RGetMaxChildLevelService : RExecServiceAdapter
    {
        RAddressReferenceBookElement objReferenceBookElement;
        decimal? nChildsMaxLevel;

        public RGetMaxChildLevelService(RAddressReferenceBookElement p_objReferenceBookElement)
        {
            this.ReferenceBookElement = p_objReferenceBookElement;
        }

        [RNonServiceProperty]
        public RAddressReferenceBookElement ReferenceBookElement
        {
            get { return this.objReferenceBookElement; }
            private set { this.objReferenceBookElement = value; }
        }

        [RServiceProperty("p_nPTID")]
        public decimal ElementID
        {
            get
            {
                // The ID is read on every access, so a null element given to the constructor makes
                // this throw a NullReferenceException.
                return this.objReferenceBookElement.ID;
            }
        }

        [RServiceProperty("p_nLEVL", OutDbType = DbParameterType.Number, Direction = ParameterDirection.Output)]
        public decimal? ChildsMaxLevel
        {
            get { return this.nChildsMaxLevel; }
            set { this.nChildsMaxLevel = value; }
        }
    }
}
