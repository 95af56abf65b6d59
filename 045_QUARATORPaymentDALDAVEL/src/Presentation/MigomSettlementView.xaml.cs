/*
 * Keeps the selections of two multi-select list boxes in step with a MigomSettlementViewModel in
 * both directions. When the data context becomes such a model, the view subscribes to the model's
 * rule collection and property changes and updates the lists from them. The lists'
 * SelectionChanged handlers write the user's choices back to the model. Rules travel as
 * item-by-item differences, states as whole snapshots. The settingStates flag stops the view's own
 * reselection of states from echoing back into the model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.Migom;
using QUARATOR.Payment.DALDAVEL.V1_8_14.Methodical.ServiceProvider;
using QUARATOR.Payment.DALDAVEL.V1_8_14.ReferenceServices;
using QUARATOR.Utils.General;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для MigomSettlementView.xaml
    /// </summary>
    public partial class MigomSettlementView : RContentControl
    {
        public MigomSettlementView()
        {
            InitializeComponent();
            // Subscribed before any context is set, so the first assignment is handled too.
            DataContextChanged += MigomSettlementView_DataContextChanged;
        }

        /// <summary>
        /// A list box's selected items can't be bound: the lists show the rules the model holds,
        /// which a new work mode clears, and the positions' states the model sets by the work mode
        /// when the agent's settlements open.
        /// </summary>
        private void MigomSettlementView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other context, including null, leaves the lists unsynchronised.
            var viewModel = e.NewValue as MigomSettlementViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.SelectedSettlementRules.CollectionChanged += (s, args) =>
            {
                // Only an emptied collection is mirrored, such as when a new work mode clears the
                // rules; other changes come from the list itself.
                if (viewModel.SelectedSettlementRules.Count == 0)
                {
                    settlementRulesList.UnselectAll();
                }
            };
            viewModel.PropertyChanged += (s, args) =>
            {
                if (args.PropertyName == "AvailableSettlementStates")
                {
                    // Without this, UnselectAll and each Add below would fire
                    // SettlementStatesList_SelectionChanged and overwrite the model with a partial
                    // set, for example one state out of three.
                    settingStates = true;
                    settlementStatesList.UnselectAll();
                    foreach (IState state in viewModel.AvailableSettlementStates)
                    {
                        settlementStatesList.SelectedItems.Add(state);
                    }
                    settingStates = false;
                }
            };
        }

        private bool settingStates;

        private void SettlementRulesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as MigomSettlementViewModel;
            if (viewModel != null)
            {
                e.RemovedItems.Cast<RBusinessEvent>().ToList().ForEach(rule => viewModel.SelectedSettlementRules.Remove(rule));
                e.AddedItems.Cast<RBusinessEvent>().ToList().ForEach(viewModel.SelectedSettlementRules.Add);
            }
        }

        private void SettlementStatesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as MigomSettlementViewModel;
            if (viewModel != null && !settingStates)
            {
                viewModel.AvailableSettlementStates = settlementStatesList.SelectedItems.Cast<IState>().ToArray();
            }
        }
    }
}
