using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Card.Model.Implementation
{
    /// <summary>
    /// Хранит единственные экземпляры дизайнов карт
    /// </summary>
    public class RCardDesignCollectionPull
    {
        /// <summary>
        /// Designs cached by id so that every caller gets the same instance for a given id; entries
        /// live until Reset is called.
        /// </summary>
        static private Dictionary<decimal, ICardDising> cardDesignsCash = new Dictionary<decimal, ICardDising>();
        static private RCardDisingCollection allCardDesigns;

        /// <summary>
        /// Clears both caches; the next access to AllCardDesigns reloads the full list and
        /// GetCardDesign fetches each id again. The empty design is kept.
        /// </summary>
        static public void Reset()
        {
            cardDesignsCash.Clear();
            allCardDesigns = null;
        }

        static private ICardDising emptyCardDesign;

        /// <summary>
        /// Возвращает пустой дизайн карты ("Не используется")
        /// </summary>
        static public ICardDising EmptyCardDesign
        {
            // Created once on first access and then shared, marked New so it is treated as an
            // unsaved object.
            get
            {
                if (emptyCardDesign == null)
                {
                    emptyCardDesign = new RCardDising(true, "<Не используется>");
                    emptyCardDesign.New = true;
                }
                return emptyCardDesign;
            }
        }

        /// <summary>
        /// Возвращает все дизайны карт
        /// </summary>
        static public RCardDisingCollection AllCardDesigns
        {
            get
            {
                if (allCardDesigns == null)
                {
                    allCardDesigns = new RCardDisingCollection();
                    allCardDesigns.Adapter = new RReadAllCardDesignCollectionService();
                    allCardDesigns.Load();
                }

                return allCardDesigns;
            }
        }

        /// <summary>
        /// Возвращает дизайн карты по его ИД
        /// </summary>
        /// <param name="designID">Ид дизайна</param>
        /// <returns></returns>
        static public ICardDising GetCardDesign(decimal designID)
        {
            ICardDising result = null;

            bool successfully = cardDesignsCash.TryGetValue(designID, out result);

            if (!successfully)
            {
                // Once AllCardDesigns has loaded, lookups reuse its instances instead of fetching
                // one object per id, so the same design comes back from both paths.
                if (allCardDesigns != null)
                    result = allCardDesigns.Where(r => r.ID == designID).FirstOrDefault();
                else
                    result = RBusinessObjectFactory.Current.GetObject(designID, typeof (RCardDising)) as RCardDising;

                // A null lookup result is cached too, so a missing id keeps returning null until
                // Reset; Add throws if the same id is already present, which cannot happen here
                // because the miss was just checked.
                cardDesignsCash.Add(designID, result);
            }

            return result;
        }


        /// <summary>
        /// Возвращает коллекции с дизайнами карт, которые разрешены в заданном заявлении
        /// </summary>
        /// <param name="agree">Заявление, которому должны соответствовать список возвращаемых дизайнов</param>
        /// <param name="canAddEmptyValue">Признак, нужно ли добавить пустое значение для дизайна (например, ЧМПС)</param>
        /// <returns>Коллекция дизайнов</returns>
        static public RCardDisingCollection GetCardDesignsForAgree(QUARATOR.Business.Agree.IBaseAgree agree, out bool canAddEmptyValue)
        {
            RCardDisingCollection collection = null;

            RIDValueCollection idCards = new RIDValueCollection();
            idCards.Adapter = new RGetCardDesignsIDByObjectTreeService(agree, false);
            idCards.Load();

            // пересечение множеств - осталось только то, что правильно, а из условий - делаем join
            var result = AllCardDesigns.Join(idCards, all => all.ID, tree => tree.ID, (all, tree) => all);

            collection = new RCardDisingCollection(result);

            // Если нашли дизайн с ID == 0, то можно добавить пустое значение
            canAddEmptyValue = idCards.Where(p => p.ID == (decimal) 0).FirstOrDefault() != null;

            return collection;
        }

        /// <summary>
        /// Возвращает коллекции с дизайнами карт, которые разрешены в заданном заявлении
        /// </summary>
        /// <param name="sourceDoc">Документ формирования карты, которому должны соответствовать список возвращаемых дизайнов</param>
        /// <param name="canAddEmptyValue">Признак, нужно ли добавить пустое значение для дизайна (например, ЧМПС)</param>
        /// <returns>Коллекция дизайнов</returns>
        static public RCardDisingCollection GetCardDesignsForCardSourceDocument(RBaseCardSourceDoc sourceDoc, out bool canAddEmptyValue)
        {
            RCardDisingCollection collection = null;

            RIDValueCollection idCards = new RIDValueCollection();
            idCards.Adapter = new RGetCardDesignsIDByObjectTreeService(sourceDoc, false);
            idCards.Load();

            // пересечение множеств - осталось только то, что правильно, а из условий - делаем join
            var result = AllCardDesigns.Join(idCards, all => all.ID, tree => tree.ID, (all, tree) => all);

            collection = new RCardDisingCollection(result);

            // Если нашли дизайн с ID == 0, то можно добавить пустое значение
            canAddEmptyValue = idCards.Where(p => p.ID == (decimal) 0).FirstOrDefault() != null;

            return collection;
        }

        /// <summary>
        /// Возвращает список дизайнов карт, которые разрешены для подготовленного диапазона карт
        /// </summary>
        /// <param name="cardBinRange">Диапазон карт, для которого нужно получить список дизайнов</param>
        /// <returns></returns>
        static public RCardDisingCollection GetCardDesignsForPreparedBinRange(ICardRange cardBinRange)
        {
            RCardDisingCollection collection = null;

            RIDValueCollection idCards = new RIDValueCollection();
            idCards.Adapter = new RGetCardDesignsIDByObjectTreeService(cardBinRange);
            idCards.Load();

            // пересечение множеств - осталось только то, что правильно, а из условий - делаем join
            var result = AllCardDesigns.Join(idCards, all => all.ID, tree => tree.ID, (all, tree) => all);

            collection = new RCardDisingCollection(result);

            return collection;
        }

        /// <summary>
        /// Возвращает из коллекции только действующие дизайны
        /// </summary>
        /// <param name="coll">Коллекция для фильтра</param>
        /// <returns>Коллекция действующих дизайнов</returns>
        static public RCardDisingCollection GetActualDesigns(IEnumerable<ICardDising> coll)
        {
            // Only designs whose ApplicationState is Actual are kept; an empty input gives an
            // empty collection.
            return new RCardDisingCollection(coll.Where(p => p.ApplicationState == CardDesingStates.Actual));
        }
    }
}
