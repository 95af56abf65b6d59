using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.TypeManager.Overloader
{
    /// <summary>
    /// Коллекция древовидных элеменов слоя.
    /// </summary>
    public class ROverloaderTreeItemCollection : RBaseViewObjCollection<ROverloaderTreeNode>
    {
        private bool _isChanged;

        /// <summary>
        /// Ссылка на <see cref="ROverloader"/> к которому относяться
        /// устройства из данной коллекции.
        /// </summary>
        private ROverloader Overloader { get; set; }


        protected override bool IsChanged
        {
            get
            {
                return _isChanged;
            }
        }

        /// <summary>
        /// Создает коллекцию устройств для установки слоя.
        /// </summary>
        /// <param name="overloader"></param>
        public ROverloaderTreeItemCollection(ROverloader overloader)
        {
            Overloader = overloader;
        }

        /// <summary>
        /// Rows are collected first and added after the reader is closed. The nodes stay flat here;
        /// MadeTreeFromLoadedCollection links them into a tree.
        /// </summary>
        public override void Load()
        {
            List<ROverloaderTreeNode> lst = new List<ROverloaderTreeNode>();
            this.Clear();
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            RBaseCommand cmd = new RBaseCommand("Select * from O22 where o22olid=:ol");
            cmd.Parameters.Add("ol", Overloader.ID);
            using (System.Data.IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                while (reader.Read())
                {
                    ROverloaderTreeNode item = new ROverloaderTreeNode(Overloader);
                    item.Load(reader);
                    // Loaded rows are not new, so a save updates them.
                    item.New = false;
                    item.PropertyChanged += new PropertyChangedEventHandler(link_PropertyChanged);
                    lst.Add(item);
                }
            }
            foreach (var item in lst)
            {
                this.Add(item);
            }
            // Reset after the adds, which set the flag through InsertItem.
            _isChanged = false;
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
            // Saves every node in the flat list, including children that a parent's VirtSave also
            // saves.
            foreach (ROverloaderTreeNode obj in this)
            {
                ((RBaseObject)obj).Save(provider);
            }
            _isChanged = false;
        }

        protected override void InsertItem(int index, ROverloaderTreeNode node)
        {
            base.InsertItem(index, node);
            _isChanged = true;
        }

    }
}
