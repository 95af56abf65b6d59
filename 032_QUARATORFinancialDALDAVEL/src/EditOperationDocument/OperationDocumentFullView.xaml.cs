using AvalonDock;
using System.ComponentModel;
using System.Windows;
using QUARATOR.Financial.DALDAVEL.OperationDocument;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    /// <summary>
    /// Логика взаимодействия для OperationDocumentFullView.xaml
    /// </summary>
    public partial class OperationDocumentFullView : RContentControl
    {
        /// <summary>
        /// Read lazily from DataContext, and Title is copied once on the first read that finds a
        /// view model. While DataContext is not an EditOperDocumentViewModel, each read returns
        /// null and tries again.
        /// </summary>
        public EditOperDocumentViewModel ViewModel
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = DataContext as EditOperDocumentViewModel;
                    if (_viewModel != null)
                        Title = _viewModel.Title;
                }
                return _viewModel;
            }
        }
        EditOperDocumentViewModel _viewModel;

        #region Анализ Администратор Модели (Посредник)

        /// <summary>
        /// Основное окно
        /// </summary>
        public DockableContent MainWindow
        {
            // Each panel below is created on first request and then kept, so showing it again
            // reuses the same instance and its state. Its DataContext is whatever ViewModel
            // returns at creation, and a null there is never replaced later.
            get
            {
                if (_MainWindow == null)
                {
                    _MainWindow = new MainView();
                    _MainWindow.DataContext = ViewModel;
                }
                return _MainWindow;
            }
        }
        DockableContent _MainWindow;

        /// <summary>
        /// Окно просмотра проводок
        /// </summary>
        public DockableContent WiresWindow
        {
            get
            {
                if (_wiresWindow == null)
                {
                    // Inside this class the name also denotes the property. In a new expression it
                    // resolves to the WiresWindow type.
                    _wiresWindow = new WiresWindow();
                    _wiresWindow.DataContext = ViewModel;
                }
                return _wiresWindow;
            }
        }
        DockableContent _wiresWindow;

        /// <summary>
        /// Окно просмотра проводок в виде дерева
        /// </summary>
        public DockableContent WiresTreeWindow
        {
            get
            {
                if (_wiresTreeWindow == null)
                {
                    _wiresTreeWindow = new WiresTreeWindow();
                    _wiresTreeWindow.DataContext = ViewModel;
                }
                return _wiresTreeWindow;
            }
        }
        DockableContent _wiresTreeWindow;

        /// <summary>
        /// Окно просмотра проводок по суммам
        /// </summary>
        public DockableContent SummWindow
        {
            get
            {
                if (_summWindow == null)
                {
                    // In a new expression the name resolves to the SummWindow type, not to this
                    // property.
                    _summWindow = new SummWindow();
                    _summWindow.DataContext = ViewModel;
                }
                return _summWindow;
            }
        }
        DockableContent _summWindow;

        /// <summary>
        /// Окно просмотра счетов введенные нами по предшествующим документам
        /// </summary>
        public DockableContent AccountWindow
        {
            get
            {
                if (_accountWindow == null)
                {
                    // In a new expression the name resolves to the AccountWindow type, not to this
                    // property.
                    _accountWindow = new AccountWindow();
                    _accountWindow.DataContext = ViewModel;
                }
                return _accountWindow;
            }
        }
        DockableContent _accountWindow;

        /// <summary>
        /// Окно для тестирования и отображения ошибок
        /// </summary>
        public DockableContent TestWindow
        {
            get
            {
                if (_testWindow == null)
                {
                    _testWindow = new TestWindow();
                    _testWindow.DataContext = ViewModel;
                }
                return _testWindow;
            }
        }
        DockableContent _testWindow;


        /// <summary>
        /// Окно для тестирования и отображения ощибок 
        /// </summary>
        public DockableContent CurrentTestWindow
        {
            get
            {

                if (_currentTestWindow == null)
                {
                    _currentTestWindow = new CurrentTestViewerWindow();
                    _currentTestWindow.DataContext = ViewModel;

                }
                return _currentTestWindow;
            }
        }
        DockableContent _currentTestWindow;

        /// <summary>
        /// Окно просмотра/редактирования аналитики 
        /// </summary>
        public DockableContent AnaliticalSignFullView
        {
            get
            {
                if (_analiticalSignFullView == null)
                {
                    // In a new expression the name resolves to the AnaliticalSignFullView type,
                    // not to this property.
                    _analiticalSignFullView = new AnaliticalSignFullView();
                    _analiticalSignFullView.DataContext = ViewModel;
                }
                return _analiticalSignFullView;
            }
        }
        DockableContent _analiticalSignFullView;

        /// <summary>
        /// Окно просмотра аналитических признаков
        /// </summary>
        public DockableContent AnalSignWindow
        {
            get
            {
                if (_analSignWindow == null)
                {
                    // AnalSignWindow holds the compact AnaliticalSignView, not
                    // AnaliticalSignFullView.
                    _analSignWindow = new AnaliticalSignView();
                    _analSignWindow.DataContext = ViewModel;
                }
                return _analSignWindow;
            }
        }
        DockableContent _analSignWindow;

        #endregion

        /// <summary>
        /// Конструктор окна создания/редактирования Операционного документа
        /// </summary>
        public OperationDocumentFullView()
        {
            InitializeComponent();
            // Docking is deferred to Loaded, so the main panel is added only once this control and
            // its DockManager are loaded.
            this.Loaded += new RoutedEventHandler(ROperDocEditWindow_Loaded);
        }

        /// <summary>
        /// Событие...Загрузка Окна создания/редактирования Операционного документа
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ROperDocEditWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Every Loaded event shows the main panel again, and the cached instance is reused.
            this.MainWindow.ShowAsDocument(this.DockManager);
            MainWindow.Activate();
        }

        private void DockManagerDocumentClosing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Менюшка...выбора темы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ChangeStandardTheme(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Менюшка...выбора темы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ChangeCustomTheme(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Менюшка...выбора темы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SetDefaultTheme(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Менюшка...Показать Основное окно
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ShowMain(object sender, RoutedEventArgs e)
        {
            // Shows the cached main panel and brings it to the front. Its state from earlier
            // showings is kept.
            MainWindow.ShowAsDocument(this.DockManager);
            MainWindow.Activate();
        }

        /// <summary>
        /// Меню...Просмотр текущих проводок
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowFinItem(object sender, RoutedEventArgs e)
        {
            // The panel is shown first, so it is already in the DockManager when it is activated.
            this.WiresWindow.ShowAsDocument(this.DockManager);
            this.WiresWindow.Activate();
        }

        /// <summary>
        /// Меню...Просмотр проводк в виде дерева
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowFinItemTree(object sender, RoutedEventArgs e)
        {
            this.WiresTreeWindow.ShowAsDocument(this.DockManager);
            this.WiresTreeWindow.Activate();
        }

        /// <summary>
        /// Меню... Просмотр списка счетов
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowAccounts(object sender, RoutedEventArgs e)
        {
            this.AccountWindow.ShowAsDocument(this.DockManager);
            this.AccountWindow.Activate();
        }

        /// <summary>
        /// Меню..Просмотр списка данных отображённых в лекции суммы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowSumm(object sender, RoutedEventArgs e)
        {
            this.SummWindow.ShowAsDocument(this.DockManager);
            this.SummWindow.Activate();
        }

        /// <summary>
        /// Меню...Просмотр аналитических признаков
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowSign(object sender, RoutedEventArgs e)
        {
            AnalSignWindow.ShowAsDocument(this.DockManager);
            AnalSignWindow.Activate();
        }

    }
}
