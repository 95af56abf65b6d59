/*
 * Represents a card as it stood at one history point. The history ID given to the constructor is
 * stored in HTID, and the class attributes bind it as the input parameter P_nHTID of the load
 * procedure H_RCARD.GetCardCRS. After the base load, VirtLoad copies that ID into HistoryID.
 * Contact information and limits are fetched on first access, cached in fields and keyed by the
 * same history ID.
 */
using QUARATOR.Core.Collection;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core.AdditionalInfo.StaticInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo.StaticInfo.ConcreteInfoType;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core.HistoricalViewImpl;
using QUARATOR.Business.Address;

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Карта
    /// </summary>
    [RSavedClassProperty("B31OBID", "", "ID")]
    [RLoadProcedure("H_RCARD.GetCardCRS", ThisOnly = true)]
    [RSavedClassProperty("P_nHTID", "", "HTID", LoadOraType = DbParameterType.Long, LoadDirection = System.Data.ParameterDirection.Input)]
    public class RCardBaseCutOfHistory : RCardBase
    {
        #region Поля
        /// <summary>
        /// Данные из БД
        /// </summary>
        private decimal objHTID;
        /// <summary>
        /// Описывает несуществующие свойства
        /// </summary>
        private RObject objCard;
        /// <summary>
        /// Stays null until ContactInfoCollection is first read, then holds the historical
        /// collection for this card and HTID.
        /// </summary>
        private IContactInfoCollection objContactInfoCollection;
        /// <summary>
        /// Stays null until LimitsCollection is first read, then holds a copy of the historical
        /// limit rows rather than the collection that loaded them.
        /// </summary>
        private ICardLimitActivityCollection limitsCollection;
        #endregion

        #region Конструкторы
        public RCardBaseCutOfHistory(decimal htid)
        {
            // Goes through the setter, which only stores the value and does not call CheckLoad.
            HTID = htid;
        }
        #endregion
        #region Методы
        /// <summary>
        /// Загрузка вновь созданного объекта
        /// </summary>
        /// <param name="pConnection">провайдер</param>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            base.VirtLoad(pConnection);
            // Runs after base.VirtLoad, so HistoryID ends up with the history ID this instance was
            // constructed with.
            HistoryID = HTID;
        }
        #endregion

        #region Зарезервированные поля
        private decimal HTID
        {
            get
            {
                // Every read calls CheckLoad first, including the read in VirtLoad and the reads
                // that key both history collections.
                CheckLoad();
                return objHTID;
            }
            set
            {
                objHTID = value;
            }
        }
        #endregion

        #region Несуществующие свойства, выдаваемые извне
        private RObject Card
        {
            get
            {
                CheckLoad();
                if (objCard == null)
                {
                    // Built once and reused; ID and TypeID are copied from this card at first
                    // access, so later changes to them are not reflected here.
                    objCard = new RObject(true);
                    ((RObjectReference)objCard).ID = ID;
                    ((RObjectReference)objCard).TypeID = TypeID;
                }
                return objCard;
            }            
        }        
        #endregion

        /// <summary>
        /// Коллекция контактной информации
        /// </summary>
        public override IContactInfoCollection ContactInfoCollection
        {
            get
            {
                if (objContactInfoCollection == null)
                {
                    // Passes the lightweight reference from Card together with HTID, so the
                    // contacts come from the same history point as the card.
                    objContactInfoCollection =
                        RContactInfoCollection.GetObjectHistoricalCollection(Card, HTID);
                }
                return objContactInfoCollection;
            }
        }

        internal override ICardLimitActivityCollection LimitsCollection
        {
            get
            {
                if (limitsCollection == null)
                {
                    RCardLimitActivityCutOfHistoryCollection lim =
                        new RCardLimitActivityCutOfHistoryCollection(this);
                    // Loaded once; its items are then copied into a plain
                    // RCardLimitActivityCollection, which is what gets cached and returned.
                    lim.Load();
                    limitsCollection = new RCardLimitActivityCollection();
                    // foreach casts each element to RCardLimitActivity; an element of another type
                    // would throw InvalidCastException.
                    foreach (RCardLimitActivity hcl in lim)
                        limitsCollection.Add(hcl);
                }
                return limitsCollection;
            }
        }

    }
}
