/*
 * A WPF content control that lists a stoplist entry's roles. The RStoplistEntryRoles collection
 * arrives through StoplistEntryRoleCollection, and the current role is exposed through
 * SelectedRole. Both are dependency properties without change callbacks, so either can be bound.
 */
using System.Windows;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RStoplistEntryRolesList.xaml
    /// </summary>
    public partial class RStoplistEntryRolesList : RObservableContentControl
    {
        public RStoplistEntryRolesList()
        {
            InitializeComponent();
        }

        #region Dependency properties
        public static readonly DependencyProperty StoplistEntryRoleCollectionProperty =
            DependencyProperty.Register(
                "StoplistEntryRoleCollection",
                typeof(RStoplistEntryRoles),
                typeof(RStoplistEntryRolesList),
                new UIPropertyMetadata(null));

        /// <summary>
        /// With no metadata given, the default value is null, the dependency property default for
        /// this reference type.
        /// </summary>
        public static readonly DependencyProperty SelectedRoleProperty =
          DependencyProperty.Register(
              "SelectedRole",
              typeof(RStoplistEntryRole),
              typeof(RStoplistEntryRolesList));
        #endregion
        #region Public properties
        public RStoplistEntryRoles StoplistEntryRoleCollection
        {
            get { return (RStoplistEntryRoles)GetValue(StoplistEntryRoleCollectionProperty); }
            set { SetValue(StoplistEntryRoleCollectionProperty, value); }
        }

        /// <summary>
        /// Bound updates set the dependency property directly and skip this wrapper, so code added
        /// here would not run for them.
        /// </summary>
        public RStoplistEntryRole SelectedRole
        {
            get { return (RStoplistEntryRole)GetValue(SelectedRoleProperty); }
            set { SetValue(SelectedRoleProperty, value); }
        }
        #endregion
    }
}
