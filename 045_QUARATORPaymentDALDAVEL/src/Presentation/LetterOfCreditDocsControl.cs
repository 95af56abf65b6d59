/*
 * Shows a letter of credit's document list in a DataGrid whose columns are rebuilt in code
 * whenever the list or the mode changes. Both dependency properties share one change callback that
 * runs Build. Build resets the grid's read-only state, recreates every column for the mode and
 * binds a filtered view of Docs. Rows cannot be added or removed in the grid; they come only from
 * Docs, and a row is hidden by setting its IsDeleted rather than removed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QUARATOR.Payment.LetterOfCredit;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Документы по аккредитиву. In the "Require" modes the list of required documents is shown
    /// (name and requirements); in the "Provide" modes the documents presented against them, with
    /// the name and requirements fixed. Deleted rows are not shown.
    /// </summary>
    public class LetterOfCreditDocsControl : UserControl
    {
        /// <summary>
        /// Режим работы со списком документов
        /// </summary>
        public enum DocControlMode
        {
            ReadOnlyRequire,
            EditModeRequire,
            ReadOnlyProvide,
            EditModeProvide
        }

        /// <summary>
        /// Setting Docs or Mode calls OnSettingChanged, which rebuilds the grid; with the null
        /// default the grid has columns but no rows.
        /// </summary>
        public static readonly DependencyProperty DocsProperty = DependencyProperty.Register(
            "Docs", typeof(LCDocList), typeof(LetterOfCreditDocsControl), new PropertyMetadata(null, OnSettingChanged));

        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            "Mode", typeof(DocControlMode), typeof(LetterOfCreditDocsControl), new PropertyMetadata(DocControlMode.ReadOnlyRequire, OnSettingChanged));

        private readonly DataGrid grid;

        public LetterOfCreditDocsControl()
        {
            // Columns are made by Build and not generated from item properties, so only the fields
            // bound there appear.
            grid = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false
            };
            Content = grid;
            // Built once here so the grid has its columns before Docs or Mode is first set.
            Build();
        }

        /// <summary>
        /// Список документов
        /// </summary>
        public LCDocList Docs
        {
            get { return (LCDocList)GetValue(DocsProperty); }
            set { SetValue(DocsProperty, value); }
        }

        public DocControlMode Mode
        {
            get { return (DocControlMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        private static void OnSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LetterOfCreditDocsControl)d).Build();
        }

        private void Build()
        {
            // Example: EditModeProvide gives an editable grid in which Name, Requirements and
            // PresenterText stay read-only; EditModeRequire leaves Name and Requirements editable.
            bool provide = Mode == DocControlMode.ReadOnlyProvide || Mode == DocControlMode.EditModeProvide;
            // The grid-level IsReadOnly overrides the columns, so in the ReadOnly modes nothing is
            // editable whatever each column says.
            grid.IsReadOnly = Mode == DocControlMode.ReadOnlyRequire || Mode == DocControlMode.ReadOnlyProvide;
            grid.Columns.Clear();

            AddTextColumn("Документ", "Name", provide);
            AddTextColumn("Требования", "Requirements", provide);
            if (provide)
            {
                AddTextColumn("Дата получения", "ReceipDate", false);
                AddTextColumn("Представил", "PresenterText", true);
                AddTextColumn("Реквизиты", "Requisites", false);
                AddTextColumn("Количество", "DocCount", false);
                AddTextColumn("Сумма", "DocSumm", false);
                AddTextColumn("Комментарий", "Comments", false);
                grid.Columns.Add(new DataGridCheckBoxColumn { Header = "Соответствует", Binding = new Binding("IsCorrect") });
                AddTextColumn("Причина отказа", "Rejection", false);
            }

            ICollectionView view = null;
            if (Docs != null)
            {
                view = new CollectionViewSource { Source = Docs }.View;
                // Every item must be an RRequiredDoc; any other item type makes this cast throw
                // when the view filters.
                view.Filter = item => !((RRequiredDoc)item).IsDeleted;
            }
            grid.ItemsSource = view;
        }

        private void AddTextColumn(string header, string path, bool isReadOnly)
        {
            grid.Columns.Add(new DataGridTextColumn { Header = header, Binding = new Binding(path), IsReadOnly = isReadOnly });
        }
    }
}
