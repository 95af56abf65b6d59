using System;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the rating indicator values of a correspondent account, with the calculate, save and cancel buttons,
    /// live as the model's flags say
    /// </summary>
    public partial class ValueIndikatorOfRatingCorAccountView : RContentControl
    {
        public ValueIndikatorOfRatingCorAccountView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's edit runs no command: once an edited cell is left, the model checks the values and
        /// sets whether they can be saved.
        /// </summary>
        private void Values_CurrentCellChanged(object sender, EventArgs e)
        {
            ValueIndikatorOfRatingCorAccountViewModel model = DataContext as ValueIndikatorOfRatingCorAccountViewModel;
            if (model != null && !model.IsReadOnly)
                model.TextChangedCommand.Execute(null);
        }
    }
}
