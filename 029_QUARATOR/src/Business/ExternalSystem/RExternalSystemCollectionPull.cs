/*
 * Holds process-wide, lazily loaded caches of the extended external system collection and of the
 * message handler XML query list. Each static property loads its data on first access and returns
 * the same instance afterwards. Nothing in this class clears or reloads either cache.
 */
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.ExternalSystem.Internal.Service;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Класс доступа к пулу Внешних систем
    /// </summary>
    public class RExternalSystemCollectionPull
    {

        #region Fields

        private static RExternalSystemCollection systems;

        private static RStandardCollection objMessageHandlerQueryXmlList;

        #endregion

        #region Methods

        /// <summary>
        /// Описание процедуры поиска структуры внешней системы
        /// </summary>
        public static RExternalSystemCollection ExternalSystems
        {
            get
            {
                if (systems == null)
                {
                    // The collection is built and loaded in a local first, so if Load throws, the
                    // field stays null and the next access tries again.
                    RExternalSystemCollection loaded = new RExternalSystemCollection(ExternalSystemObjectFlags.Extended);
                    loaded.Load();
                    systems = loaded;
                }
                return systems;
            }
        }
        public static RStandardCollection MessageHandlerQueryXmlList
        {
            get
            {
                if (objMessageHandlerQueryXmlList == null)
                {
                    // A provider is taken from the pool only for this load and is disposed when
                    // the using block ends.
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        RGetMessageHandlerXMLQueryListService objService;
                        RStandardCollectionItem emptyState;

                        objService = new RGetMessageHandlerXMLQueryListService();
                        emptyState = new RStandardCollectionItem();

                        RStandardCollection list = new RStandardCollection(false);
                        list.Load(objService, provider);
                        // An extra item with ID 0 and a placeholder caption is appended after the
                        // loaded rows, giving a choice that selects no query.
                        list.Add(new RStandardCollectionItem(0, null, null, "<Не выбрана>"));
                        objMessageHandlerQueryXmlList = list;
                    }
                }
                return objMessageHandlerQueryXmlList;
            }
        }

        #endregion



    }
}
