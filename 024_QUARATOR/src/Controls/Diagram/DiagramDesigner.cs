/*
 * Hosts an editable diagram by binding an IDiagram view model to a templated canvas, turning each
 * node into a DesignerItem and each relation into a Connection wired between connectors. It also
 * creates and deletes items and their view models on user action. The canvas is rebuilt whenever
 * the view model changes and again in OnApplyTemplate, because PART_Canvas only exists once the
 * template is applied. A floating ToolboxWindow shows the editor template of the single selected
 * item. It is refreshed on selection changes, opened by double click or the properties command,
 * and torn down and re-created as the control's visibility toggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.ViewModel.Diagram;
using QUARATOR.Core.Extensions;
using System.Collections.Specialized;

namespace QUARATOR.Controls.Diagram
{
    #region TemplateParts

    // These are the named parts OnApplyTemplate looks up; each lookup result is checked for null
    // there before use.
    [TemplatePart(Name = "PART_ZoomBox", Type = typeof(ZoomBox))]
    [TemplatePart(Name = "PART_Toolbox", Type = typeof(Toolbox))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof(DesignerCanvas))]
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]

    #endregion TemplateParts

    public class DiagramDesigner : Control
    {
        /// <summary>
        /// Registers the dependency property, the default style key and class-level command
        /// bindings once for the type, so every DiagramDesigner instance handles these routed
        /// commands without per-instance bindings.
        /// </summary>
        static DiagramDesigner()
        {
            // The changed callback rebuilds the canvas from the new view model.
            DiagramViewModelProperty = DependencyProperty.Register(
                "DiagramViewModel",
                typeof(IDiagram),
                typeof(DiagramDesigner),
                new FrameworkPropertyMetadata(null, OnDiagramViewModelChanged));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DiagramDesigner),
                new FrameworkPropertyMetadata(typeof(DiagramDesigner)));

            // The Delete key runs DeleteSelectedCommand on the designer it routes to, and
            // OnCanDeleteSelectedCommand reports false while nothing is selected, which disables
            // the command.
            _deleteSelectedCommand = new RoutedCommand("DeleteSelectedCommand", typeof(DiagramDesigner));
            CommandManager.RegisterClassCommandBinding(
                typeof(DiagramDesigner),
                new CommandBinding(_deleteSelectedCommand, OnDeleteSelectedCommand, OnCanDeleteSelectedCommand));
            CommandManager.RegisterClassInputBinding(
                typeof(DiagramDesigner),
                new InputBinding(_deleteSelectedCommand, new KeyGesture(Key.Delete)));

            // No CanExecute handler is given, so the binding treats the command as executable
            // whenever it routes to a designer.
            _openPropertiesCommand = new RoutedCommand("OpenPropertiesCommand", typeof(DiagramDesigner));
            CommandManager.RegisterClassCommandBinding(
                typeof(DiagramDesigner),
                new CommandBinding(_openPropertiesCommand, OnOpenPropertiesCommand));
        }

        /// <summary>
        /// Initial popup placement and size, used the first time the toolbox window is created; the
        /// visibility handler later overwrites them with the last popup geometry.
        /// </summary>
        public DiagramDesigner()
        {
            m_ToolboxLocation = new Point(100, 100);
            m_ToolboxSize = new Size(500, 150);

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DiagramDesigner_IsVisibleChanged);
        }

        private static RoutedCommand _deleteSelectedCommand;
        public static RoutedCommand DeleteSelectedCommand
        {
            get { return _deleteSelectedCommand; }
        }

        private static RoutedCommand _openPropertiesCommand;
        public static RoutedCommand OpenPropertiesCommand
        {
            get { return _openPropertiesCommand; }
        }

        /// <summary>
        /// Class handlers get the designer the command was routed to as sender; the as-cast makes
        /// any other sender a no-op.
        /// </summary>
        static void OnDeleteSelectedCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramDesigner designer = sender as DiagramDesigner;
            if (designer != null)
            {
                designer.DeleteSelectedItems();
            }
        }

        static void OnCanDeleteSelectedCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            DiagramDesigner designer = sender as DiagramDesigner;
            if (designer != null)
            {
                e.CanExecute = designer.CanDeleteSelectedItems();
            }
        }

        static void OnOpenPropertiesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DiagramDesigner designer = sender as DiagramDesigner;
            if (designer != null)
            {
                designer.ShowToolboxWindow();
            }
        }

        /// <summary>
        /// When the control is hidden, it remembers whether the popup was open plus its offsets and
        /// size, then closes and drops it. When the control is shown again, it reopens the popup at
        /// that geometry if it had been open. Hiding with no popup clears the open flag, so a later
        /// show does not create one.
        /// </summary>
        void DiagramDesigner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Если ранее был активен, открываем повторно
                if (m_ToolboxIsOpen)
                {
                    ShowToolboxWindow();
                }
            }
            else
            {
                // Подготовка к закрытию
                if (m_Popup != null)
                {
                    // X is filled from the vertical offset and Y from the horizontal one, and the
                    // ToolboxWindowPopup getter reads them back in the same pairing, so the round
                    // trip restores the same offsets.
                    m_ToolboxIsOpen = m_Popup.IsOpen;
                    m_ToolboxLocation = new Point(m_Popup.VerticalOffset, m_Popup.HorizontalOffset);
                    m_ToolboxSize = new Size(m_Popup.Width, m_Popup.Height);

                    // Closing, releasing through FreeParentPopup and nulling the field makes the
                    // getter build a fresh window on the next show.
                    m_Popup.IsOpen = false;
                    m_Popup.FreeParentPopup();
                    m_Popup = null;
                }
                else
                {
                    m_ToolboxIsOpen = false;
                }
            }
        }

        private static void OnDiagramViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DiagramDesigner designer = (DiagramDesigner)d;
            designer.SetDiagramViewModelInternal((IDiagram)e.NewValue);
        }

        /// <summary>
        /// Rebuilds the canvas in two passes: nodes first, so that every relation can then look up
        /// both endpoint DesignerItems by their view model. While no canvas exists yet it does
        /// nothing, and OnApplyTemplate calls it again once the canvas is found.
        /// </summary>
        private void SetDiagramViewModelInternal(IDiagram viewModel)
        {
            if (m_DesignerCanvas != null)
            {
                // Очистка текущего вида диаграммы
                m_DesignerCanvas.Children.Clear();
                m_DesignerCanvas.SelectedItems.Clear();
            }

            if (viewModel != null && m_DesignerCanvas != null)
            {
                // Для поиска дизайнера по связанной модели
                Dictionary<IDiagramItem, DesignerItem> designerItems = new Dictionary<IDiagramItem, DesignerItem>();

                // Создаём все узлы в видимых элементы, добавляем их в список
                foreach (IDiagramItem item in viewModel.Items)
                {
                    IDiagramNode node = item as IDiagramNode;
                    if (node != null)
                    {
                        // The node's runtime type selects its toolbox definition.
                        ToolboxItemDefinition definition = m_ToolboxItemDefinitions.FindByType(node.GetType());
                        DesignerItem designer = AddItem(definition, node);
                        // Dictionary.Add throws if the same node object appears twice in Items.
                        designerItems.Add(node, designer);
                    }
                }

                // Создаём связи и проставляем их в коннекторам модели
                foreach (IDiagramItem item in viewModel.Items)
                {
                    IDiagramRelation relation = item as IDiagramRelation;
                    if (relation != null)
                    {
                        Connector source = null;
                        Connector sink = null;

                        // С источником
                        DesignerItem designer = designerItems[relation.Source];
                        List<Connector> connectors = designer.GetConnectors();
                        // An empty connector list is retried after forcing ApplyTemplate, because
                        // an item created a moment ago may not have its visual parts yet.
                        if (connectors.Count == 0)
                        {
                            // Задержка в загрузке коннекторов, применяем все шаблоны
                            designer.ApplyTemplate();
                            connectors = designer.GetConnectors();
                        }
                        if (connectors.Count > 0)
                        {
                            int connectorIndex = 0;
                            // The connector name is read as an index. A missing or non-numeric
                            // name leaves 0, since TryParse writes 0 on failure, and the clamp
                            // keeps the index in range. For example, with 4 connectors the name
                            // "7" gives index 3 and "-2" gives 0.
                            int.TryParse(relation.SourceConnectorName, out connectorIndex);
                            connectorIndex = Math.Min(Math.Max(connectorIndex, 0), connectors.Count - 1);
                            source = connectors[connectorIndex];
                        }

                        // С получателем
                        designer = designerItems[relation.Sink];
                        connectors = designer.GetConnectors();
                        if (connectors.Count == 0)
                        {
                            // Задержка в загрузке коннекторов, применяем все шаблоны
                            designer.ApplyTemplate();
                            connectors = designer.GetConnectors();
                        }
                        if (connectors.Count > 0)
                        {
                            int connectorIndex = 0;
                            int.TryParse(relation.SinkConnectorName, out connectorIndex);
                            connectorIndex = Math.Min(Math.Max(connectorIndex, 0), connectors.Count - 1);
                            sink = connectors[connectorIndex];
                        }

                        // A relation with an endpoint that has no connectors stays in the view
                        // model but gets no Connection on the canvas.
                        if (source != null && sink != null)
                        {
                            AddConnection(source, sink, relation);
                        }
                    }
                }
            }
        }

        public static readonly DependencyProperty DiagramViewModelProperty;
        public IDiagram DiagramViewModel
        {
            get { return (IDiagram)GetValue(DiagramViewModelProperty); }
            set { SetValue(DiagramViewModelProperty, value); }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
        }

        #region ToolboxWindow
        /// <summary>
        /// Lazily creates the popup with the remembered geometry, placed relative to this control
        /// and owned by it. The visibility handler nulls m_Popup, so after each hide this builds a
        /// new window.
        /// </summary>
        private ToolboxWindow ToolboxWindowPopup
        {
            get
            {
                if (m_Popup == null)
                {
                    m_Popup = new ToolboxWindow();
                    m_Popup.PlacementTarget = this;
                    m_Popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                    m_Popup.VerticalOffset = m_ToolboxLocation.X;
                    m_Popup.HorizontalOffset = m_ToolboxLocation.Y;
                    m_Popup.Width = m_ToolboxSize.Width;
                    m_Popup.Height = m_ToolboxSize.Height;
                    m_Popup.Title = "Редактор свойств";
                    m_Popup.Owner = this;
                }
                return m_Popup;
            }
        }

        /// <summary>
        /// The getter always yields a window. It is opened only if closed, and the editor is filled
        /// afterwards, because ValidateItemEditor does nothing unless the popup is open.
        /// </summary>
        private void ShowToolboxWindow()
        {
            if (ToolboxWindowPopup != null)
            {
                if (!ToolboxWindowPopup.IsOpen)
                {
                    ToolboxWindowPopup.IsOpen = true;
                    ValidateItemEditor();
                }
            }
        }

        private void DeleteSelectedItems()
        {
            if (m_DesignerCanvas != null)
            {
                m_DesignerCanvas.DeleteSelectedItems();
            }
        }

        /// <summary>
        /// Backs the Delete command's CanExecute, which is false before the template supplies a
        /// canvas or while the selection is empty.
        /// </summary>
        private bool CanDeleteSelectedItems()
        {
            bool result = false;
            if (m_DesignerCanvas != null)
            {
                result = m_DesignerCanvas.SelectedItems.Count > 0;
            }
            return result;
        }

        /// <summary>
        /// Any double click inside the designer, whether on an item or on empty canvas, opens the
        /// properties popup before the base handling runs.
        /// </summary>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            ShowToolboxWindow();
            base.OnPreviewMouseDoubleClick(e);
        }

        #endregion ToolboxWindow

        #region ToolboxItemDefinitions

        /// <summary>
        /// Created lazily so markup can add definitions through the read-only property. Order
        /// matters, since the first definition whose view model type implements IDiagramRelation is
        /// used for every connection.
        /// </summary>
        ToolboxItemDefinitionCollection m_ToolboxItemDefinitions;
        public ToolboxItemDefinitionCollection ToolboxItemDefinitions
        {
            get
            {
                if (m_ToolboxItemDefinitions == null)
                {
                    m_ToolboxItemDefinitions = new ToolboxItemDefinitionCollection();
                }
                return m_ToolboxItemDefinitions;
            }
        }

        #endregion ToolboxItemDefinitions

        ToolboxWindow m_Popup;
        DesignerCanvas m_DesignerCanvas;
        /// <summary>
        /// Geometry and the open flag outlive the popup, which is recreated after each visibility
        /// change.
        /// </summary>
        Point m_ToolboxLocation;
        Size m_ToolboxSize;
        bool m_ToolboxIsOpen;

        #region OnApplyTemplate

        /// <summary>
        /// Links the zoom box to the scroll viewer, fills the toolbox with the visible definitions
        /// and hooks the canvas selection. It then rebuilds the diagram, because the view model may
        /// have been set before any canvas existed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template != null)
            {
                ZoomBox zoomBox = Template.FindName("PART_ZoomBox", this) as ZoomBox;
                ScrollViewer scrollViewer = Template.FindName("PART_ScrollViewer", this) as ScrollViewer;
                if (zoomBox != null)
                {
                    zoomBox.ScrollViewer = scrollViewer;
                }

                Toolbox toolbox = Template.FindName("PART_Toolbox", this) as Toolbox;
                if (toolbox != null)
                {
                    foreach (ToolboxItemDefinition definition in ToolboxItemDefinitions)
                    {
                        // Hidden definitions still render existing nodes and connections through
                        // FindByType and AddConnection; they only get no toolbox entry.
                        if (definition.Visible)
                        {
                            ToolboxItem item = new ToolboxItem(definition);
                            toolbox.Items.Add(item);
                        }
                    }
                }

                m_DesignerCanvas = Template.FindName("PART_Canvas", this) as DesignerCanvas;
                if (m_DesignerCanvas != null)
                {
                    // Every selection change re-runs ValidateItemEditor, so the popup follows the
                    // selection.
                    m_DesignerCanvas.SelectedItems.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
                }
            }

            SetDiagramViewModelInternal(DiagramViewModel);
        }

        /// <summary>
        /// Shows, in the popup, the editor template of the only selected item, inside a new Control
        /// bound to that item's DataContext. With zero or several selected items, or an item whose
        /// definition has no editor template, the content is cleared and the popup dims to half
        /// opacity. It does nothing unless the popup exists and is open.
        /// </summary>
        private void ValidateItemEditor()
        {
            DesignerItem designerItem = null;
            Connection connectionItem = null;

            if (m_Popup != null)
            {
                if (m_Popup.IsOpen)
                {
                    if (m_DesignerCanvas != null)
                    {
                        if (m_DesignerCanvas.SelectedItems.Count == 1)
                        {
                            designerItem = m_DesignerCanvas.SelectedItems[0] as DesignerItem;
                            if (designerItem != null)
                            {
                                if (designerItem.ToolboxItemDefinition.ItemEditorTemplate == null)
                                {
                                    designerItem = null;
                                }
                            }
                            else
                            {
                                // A selected element that is neither a DesignerItem nor a
                                // Connection leaves both null and falls into the dimmed state.
                                connectionItem = m_DesignerCanvas.SelectedItems[0] as Connection;
                                if (connectionItem != null)
                                {
                                    if (connectionItem.ToolboxItemDefinition.ItemEditorTemplate == null)
                                    {
                                        connectionItem = null;
                                    }
                                }
                            }
                        }
                    }

                    if (designerItem == null && connectionItem == null)
                    {
                        m_Popup.Content = null;
                        m_Popup.Opacity = 0.5;
                    }
                    else
                    {
                        Control control = new Control();
                        if (designerItem != null)
                        {
                            control.Template = designerItem.ToolboxItemDefinition.ItemEditorTemplate;
                            control.DataContext = designerItem.DataContext;
                        }
                        else if (connectionItem != null)
                        {
                            control.Template = connectionItem.ToolboxItemDefinition.ItemEditorTemplate;
                            control.DataContext = connectionItem.DataContext;
                        }

                        m_Popup.Content = control;
                        m_Popup.Opacity = 1;
                    }
                }
            }
        }

        void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ValidateItemEditor();
        }

        #endregion OnApplyTemplate

        #region Item & Connection Add operations

        /// <summary>
        /// Creates a node for a toolbox drop: the definition's view model type is built through its
        /// parameterless constructor, flagged New and centered on the drop point, with coordinates
        /// clamped to non-negative values. For example, point (40, 200) with size 100x60 gives Left
        /// 0 and Top 170. The model is then added to the diagram, gets a DesignerItem and becomes
        /// the only selection.
        /// </summary>
        internal void AddNewItem(ToolboxItemDefinition toolboxItemDefinition, Point position, Size desiredSize)
        {
            DesignerItem designerItem = null;

            IDiagramNode viewModel = null;
            Type viewModelType = toolboxItemDefinition.ViewModelType;
            if (viewModelType != null)
            {
                System.Reflection.ConstructorInfo designerConstructor = viewModelType.GetConstructor(Type.EmptyTypes);
                if (designerConstructor != null)
                {
                    viewModel = (IDiagramNode)designerConstructor.Invoke(null);

                    viewModel.New = true;
                    viewModel.Left = Math.Max(0, position.X - desiredSize.Width / 2);
                    viewModel.Top = Math.Max(0, position.Y - desiredSize.Height / 2);
                    viewModel.Width = desiredSize.Width;
                    viewModel.Height = desiredSize.Height;
                }
            }

            IDiagram diagram = DiagramViewModel;
            if (diagram != null && viewModel != null)
            {
                diagram.Items.Add(viewModel);
            }
            designerItem = AddItem(toolboxItemDefinition, viewModel);

            // Each item's own IsSelected flag is reset as well as emptying the collection, so the
            // items and the canvas agree on the new single selection.
            foreach (ISelectable selectedItem in m_DesignerCanvas.SelectedItems)
            {
                selectedItem.IsSelected = false;
            }
            m_DesignerCanvas.SelectedItems.Clear();

            designerItem.IsSelected = true;
            m_DesignerCanvas.SelectedItems.Add(designerItem);
        }

        /// <summary>
        /// Sizes and places the DesignerItem from the model, clamping negative coordinates to 0 on
        /// the canvas only. A model Left of -15 shows at 0 while the model keeps -15.
        /// </summary>
        private DesignerItem AddItem(ToolboxItemDefinition toolboxItemDefinition, IDiagramNode viewModel)
        {
            DesignerItem designerItem = new DesignerItem(toolboxItemDefinition, viewModel);
            designerItem.Width = viewModel.Width;
            designerItem.Height = viewModel.Height;
            Canvas.SetLeft(designerItem, Math.Max(0, viewModel.Left));
            Canvas.SetTop(designerItem, Math.Max(0, viewModel.Top));
            m_DesignerCanvas.Children.Add(designerItem);
            return designerItem;
        }

        /// <summary>
        /// Handles a user-drawn link: builds a relation view model from the first definition whose
        /// type implements IDiagramRelation, marks it New, puts its Connection on the canvas, then
        /// adds it to the diagram's Items.
        /// </summary>
        internal void AddNewConnection(Connector source, Connector sink)
        {
            IDiagramRelation viewModel = null;
            ToolboxItemDefinition toolboxItemDefinition = null;

            // Выбираем первую подходящую модель для связи
            foreach (ToolboxItemDefinition item in ToolboxItemDefinitions)
            {
                if (item.ViewModelType.IsRealizeInterface(typeof(IDiagramRelation)))
                {
                    toolboxItemDefinition = item;
                    break;
                }
            }

            System.Reflection.ConstructorInfo connectionConstructor = toolboxItemDefinition.ViewModelType.GetConstructor(Type.EmptyTypes);
            if (connectionConstructor != null)
            {
                viewModel = (IDiagramRelation)connectionConstructor.Invoke(null);
            }
            viewModel.New = true;

            AddConnection(source, sink, viewModel);

            IDiagram diagram = DiagramViewModel;
            if (diagram != null && viewModel != null)
            {
                diagram.Items.Add(viewModel);
            }
        }

        /// <summary>
        /// Every Connection gets the first relation definition in the collection, whatever the type
        /// of the relation it shows.
        /// </summary>
        private Connection AddConnection(Connector source, Connector sink, IDiagramRelation viewModel)
        {
            ToolboxItemDefinition toolboxItemDefinition = null;

            // Выбираем первую подходящую модель для связи
            foreach (ToolboxItemDefinition item in ToolboxItemDefinitions)
            {
                if (item.ViewModelType.IsRealizeInterface(typeof(IDiagramRelation)))
                {
                    toolboxItemDefinition = item;
                    break;
                }
            }

            // Inserting at index 0 puts connections first in Children, so with equal z-index they
            // are drawn beneath the items.
            Connection connectionItem = new Connection(
                toolboxItemDefinition,
                source, sink,
                viewModel);
            // Вставляем в начало, за собой потянуть
            m_DesignerCanvas.Children.Insert(0, connectionItem);
            return connectionItem;
        }

        /// <summary>
        /// Removes one element from the canvas and flags its view model Deleted instead of taking
        /// it out of the diagram's Items. Deleting a node first deletes each of its connections
        /// recursively, and deleting a connection clears its Sink and Source. DataContext is
        /// cleared after flagging, so the view model is no longer bound to the removed element.
        /// </summary>
        internal void DeleteItem(DependencyObject item)
        {
            DesignerItem designerItem = item as DesignerItem;
            Connection connection = item as Connection;

            if (designerItem != null)
            {
                IDiagramItem viewModel = designerItem.DataContext as IDiagramItem;
                if (viewModel != null)
                {
                    viewModel.Deleted = true;
                    designerItem.DataContext = null;
                }
                List<Connection> connections = designerItem.GetConnections();
                foreach (Connection conn in connections)
                {
                    DeleteItem(conn);
                }
            }
            else if (connection != null)
            {
                IDiagramItem viewModel = connection.DataContext as IDiagramItem;
                if (viewModel != null)
                {
                    viewModel.Deleted = true;
                    connection.DataContext = null;
                }
                connection.Sink = null;
                connection.Source = null;
            }

            m_DesignerCanvas.Children.Remove(item as UIElement);
        }
        #endregion Item & Connection Add operations
    }
}
