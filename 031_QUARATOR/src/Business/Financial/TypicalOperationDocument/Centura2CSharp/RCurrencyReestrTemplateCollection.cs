using QUARATOR.Common;
using QUARATOR.Collection;
using System.ComponentModel;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Коллекция объектов: типовой шаблон передачи данных по валютному изменению
    /// </summary>
    internal class RCurrencyReestrTemplateCollection : RBaseObjectCollection<RCurrencyReestrTemplate>
    {
        /// <summary>
        /// Создает объект коллекции
        /// </summary>
        public RCurrencyReestrTemplateCollection()
            : base()
        {
        }

        /// <summary>
        /// Binds views to only the templates not marked as deleted, while deleted items stay in the
        /// collection until they are saved.
        /// </summary>
        protected override ICollectionView VirtCreateView()
        {
            return new RBaseObjectNonDeletedCollectionView(this);
        }
    }
}
