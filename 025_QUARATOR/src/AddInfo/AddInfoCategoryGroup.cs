using System.Collections.ObjectModel;
using System.Linq;

namespace QUARATOR.AddInfo
{
    /// <summary>
    /// Группы категорий доп. информации, заданные для типа объекта.
    /// </summary>
    public class AddInfoCategoryGroup : ObservableCollection<AddInfoCategoryGroupItem>
    {
        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Returns null when the group is not in the list.
        /// </summary>
        public AddInfoCategoryGroupItem GetByID(decimal groupID)
        {
            return this.FirstOrDefault(g => g.GroupID == groupID);
        }
    }
}
