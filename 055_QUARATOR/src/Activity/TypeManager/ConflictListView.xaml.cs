using QUARATOR.TypeManager;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Window of the objects loaded from a file that clash with the database: each object with its
    /// solution, its conflicts, and the buttons that set a solution for all, compare, confirm and cancel
    /// </summary>
    public partial class ConflictListView : RContentControl
    {
        public ConflictListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window's model, made when the loaded list is handed in
        /// </summary>
        public ConflictListModel Model { get; private set; }

        public RLoadList LoadList
        {
            get { return Model == null ? null : Model.LoadList; }
            set
            {
                Model = new ConflictListModel(value, this);
                DataContext = Model;
            }
        }
    }
}
