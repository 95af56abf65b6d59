using System.ComponentModel;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Overloader
{
    /// <summary>
    /// Коллеция объектов слоя <see cref="ROverloaderItem"/>.
    /// </summary>
    public class ROverloaderItemCollection : global::QUARATOR.Business.TypeManager.Report.RBaseViewObjCollection<ROverloaderItem>
    {
        /// <summary>
        /// Set by item property changes and by inserts; cleared after a full load and after a save,
        /// so loading items does not mark the collection as changed.
        /// </summary>
        private bool _isChanged;
        protected override bool IsChanged
        {
            get
            {
                return _isChanged;
            }
        }
        /// <summary>
        /// Ссылка на <see cref="ROverloader"/> к которому относяться
        /// устройства из данной коллекции.
        /// </summary>
        private ROverloader Overloader { get; set; }

        /// <summary>
        /// Создает коллекцию устройств для установки слоя.
        /// </summary>
        /// <param name="overloader"></param>
        public ROverloaderItemCollection(ROverloader overloader)
        {
            Overloader = overloader;
        }

        /// <summary>
        /// Replaces the contents with all O21 rows of this layer. The layer ID must already be
        /// known, since it is the only filter.
        /// </summary>
        public override void Load()
        {
            this.Clear();
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            RBaseCommand cmd = new RBaseCommand("Select * from O21 where o21olid=:ID");
            cmd.Parameters.Add("ID", this.Overloader.ID);
            using (System.Data.IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                while (reader.Read())
                {
                    ROverloaderItem item = new ROverloaderItem(Overloader);
                    item.Load(reader);
                    // Rows read from the database are marked as not new, so a later save updates
                    // them instead of inserting them again.
                    item.New = false;
                    item.PropertyChanged += new PropertyChangedEventHandler(link_PropertyChanged);
                    this.Add(item);
                }
                // Reset after the loop because each Add during loading sets the flag through
                // InsertItem.
                _isChanged = false;
            }
        }

        void link_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _isChanged = true;
        }

        /// <summary>
        /// Сохраняет изменения в коллекции и составляющих ее объектах.
        /// Игнорирует удаленные объекты как в коллекции так и в коллекциях содержащихся в objects, требуется ручное удаление объектов из данной коллекции
        /// и последующая очистка коллекции.
        /// </summary>
        /// <param name="provider">Установленное соединение с БД</param>
        public override void Save(IRSaveProvider provider)
        {
            // Every item is saved whether it changed or not; deleted items are not removed from
            // the collection here.
            foreach (ROverloaderItem obj in this)
            {
                ((RBaseObject)obj).Save(provider);
            }
            _isChanged = false;
        }

        protected override void InsertItem(int index, ROverloaderItem item)
        {
            base.InsertItem(index, item);
            _isChanged = true;
        }

        internal void SetCreateXmlWithObjectXml(bool val)
        {
            foreach (ROverloaderItem item in this)
            {
                item.CreateXmlWithObjectXml = val;
            }
        }

        /// <summary>
        /// True as soon as one item reports ObjectNeedToSave; false for an empty collection.
        /// </summary>
        public bool AnyObjectNeedToSave
        {
            get
            {
                foreach (ROverloaderItem o in this)
                {
                    if (o.ObjectNeedToSave)
                        return true;
                }
                return false;
            }
        }
    }
}
