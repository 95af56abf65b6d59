using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Контрол для выбора кодов подозрительных операций
    /// </summary>
    public partial class RSuspectCodeChooseTextBox : RObservableContentControl
    {
        public RSuspectCodeChooseTextBox()
        {
            InitializeComponent();
        }

        #region Public properties

        /// <summary>
        /// Родительский визуальный элемент
        /// </summary>
        public IVisualActivity ParentActivity
        {
            get { return (IVisualActivity)GetValue(ParentActivityProperty); }
            set { SetValue(ParentActivityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ParentActivity.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ParentActivityProperty =
            DependencyProperty.Register("ParentActivity", typeof(IVisualActivity), typeof(RSuspectCodeChooseTextBox));

        /// <summary>
        /// Список выбранных кодов подозрительных операций
        /// </summary>
        public ObservableCollection<ISuspectOperationRefCodeBase> CodeList
        {
            get { return (ObservableCollection<ISuspectOperationRefCodeBase>)GetValue(CodeListProperty); }
            set { SetValue(CodeListProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CodeList.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CodeListProperty =
            DependencyProperty.Register("CodeList", typeof(ObservableCollection<ISuspectOperationRefCodeBase>), 
                                        typeof(RSuspectCodeChooseTextBox),
                                        new UIPropertyMetadata(new PropertyChangedCallback(OnCodeListChanged)));
        
        /// <summary>
        /// Moves the CollectionChanged subscription from the old list to the new one. After this,
        /// adds and removes in the current list refresh CodeListText and run
        /// CodeListChangedCommand. Without the unsubscribe, an old list would keep this control
        /// referenced and keep triggering it.
        /// </summary>
        private static void OnCodeListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var view = obj as RSuspectCodeChooseTextBox;
            if (view != null)
            {
                // отписываемся от предыдущего источника
                if (args.OldValue != null)
                {
                    // The property type is ObservableCollection, which implements
                    // INotifyCollectionChanged, so this cast always succeeds for a non-null value.
                    var collection = (INotifyCollectionChanged)args.OldValue;
                    collection.CollectionChanged -= view.sourceCodes_CollectionChanged;
                }

                // подписываемся на новый источник
                if (args.NewValue != null)
                {
                    var collection = (INotifyCollectionChanged)args.NewValue;
                    collection.CollectionChanged += view.sourceCodes_CollectionChanged;
                }
            }

            // Replacing the whole list raises no CollectionChanged event, so the text is refreshed
            // here explicitly.
            view.RaisePropertyChanged(() => view.CodeListText);
        }

        /// <summary>
        /// Признак множественного выбора
        /// </summary>
        public bool MultipleSelection
        {
            get { return (bool)GetValue(MultipleSelectionProperty); }
            set { SetValue(MultipleSelectionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MultipleSelection.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MultipleSelectionProperty =
            DependencyProperty.Register("MultipleSelection", typeof(bool), typeof(RSuspectCodeChooseTextBox), new UIPropertyMetadata(true));

        /// <summary>
        /// Текст на кнопке выбора
        /// </summary>
        public string ChooseButtonText
        {
            get { return (string)GetValue(ChooseButtonTextProperty); }
            set { SetValue(ChooseButtonTextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ChooseButtonText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ChooseButtonTextProperty =
            DependencyProperty.Register("ChooseButtonText", typeof(string), typeof(RSuspectCodeChooseTextBox),
                                        new UIPropertyMetadata("+"));

        /// <summary>
        /// Возможность редактировать список выбранных кодов подозрительных операций
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for IsReadOnly.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RSuspectCodeChooseTextBox), new UIPropertyMetadata(false));

        /// <summary>
        /// Тип кодов подозрительных операций 
        /// Если не задан, будут показываться все коды
        /// </summary>
        public SuspectOperationCodeType CodeTypeToShow
        {
            get { return (SuspectOperationCodeType)GetValue(CodeTypeToShowProperty); }
            set { SetValue(CodeTypeToShowProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CodeTypeToShow.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CodeTypeToShowProperty =
            DependencyProperty.Register("CodeTypeToShow", typeof(SuspectOperationCodeType), typeof(RSuspectCodeChooseTextBox),
                                        new UIPropertyMetadata(SuspectOperationCodeType.All));

        /// <summary>
        /// Список кодов подозрительных операций, возможных к выбору
        /// Если не задан, будут показываться все коды
        /// </summary>
        public ObservableCollection<ISuspectOperationRefCodeBase> CodeListToShow
        {
            get { return (ObservableCollection<ISuspectOperationRefCodeBase>)GetValue(CodeListToShowProperty); }
            set { SetValue(CodeListToShowProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CodeListToShow.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CodeListToShowProperty =
            DependencyProperty.Register("CodeListToShow", typeof(ObservableCollection<ISuspectOperationRefCodeBase>), typeof(RSuspectCodeChooseTextBox),
            new UIPropertyMetadata(new PropertyChangedCallback(OnCodeListToShowChanged)));

        /// <summary>
        /// Same subscription swap for the list of codes offered for choice. Changes to that list
        /// only refresh CodeListText; they never run CodeListChangedCommand.
        /// </summary>
        private static void OnCodeListToShowChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var view = obj as RSuspectCodeChooseTextBox;
            if (view != null)
            {
                // отписываемся от предыдущего источника
                if (args.OldValue != null)
                {
                    var collection = (INotifyCollectionChanged)args.OldValue;
                    collection.CollectionChanged -= view.codeListToShow_CollectionChanged;
                }

                // подписываемся на новый источник
                if (args.NewValue != null)
                {
                    var collection = (INotifyCollectionChanged)args.NewValue;
                    collection.CollectionChanged += view.codeListToShow_CollectionChanged;
                }
            }

            // уведомление об изменении
            view.RaisePropertyChanged(() => view.CodeListText);
        }

        /// <summary>
        /// Команда вызываемая при добавлении или удаелении кода
        /// </summary>
        public ICommand CodeListChangedCommand
        {
            get { return (ICommand)GetValue(CodeListChangedCommandProperty); }
            set { SetValue(CodeListChangedCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CodeListChangedCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CodeListChangedCommandProperty =
            DependencyProperty.Register("CodeListChangedCommand", typeof(ICommand), typeof(RSuspectCodeChooseTextBox),
            new UIPropertyMetadata(null));

        #endregion
        
        #region Command

        /// <summary>
        /// Команда выбора кода подозрительной операции
        /// </summary>
        private ICommand m_ChooseCodeCommand;
        public ICommand ChooseCodeCommand
        {
            get
            {
                if (m_ChooseCodeCommand == null)
                {
                    // Created on first access and then reused, so every binding sees the same
                    // command instance.
                    m_ChooseCodeCommand = new RDelegateCommand(() => ChooseCodeCommandExecute(),
                                                               () => ChooseCodeCommandCanExecute());
                }
                return m_ChooseCodeCommand;
            }
        }

        /// <summary>
        /// Settings are pushed onto the activity just before each Start, so the dialog uses the
        /// values current at the moment of the click.
        /// </summary>
        private void ChooseCodeCommandExecute()
        {
            // параметры открываемой Activity
            IActivityParameters activityParameters = new ActivityParameters();
            
            // настраиваем Activity
            SuspectCodeChooseActivity.CodeTypeToShow = CodeTypeToShow;
            SuspectCodeChooseActivity.CodeListToShow = CodeListToShow;
            // Passes the bound collection itself, not a copy, so changes made to it raise the
            // CollectionChanged handler subscribed in OnCodeListChanged.
            SuspectCodeChooseActivity.CurrentCodeList = CodeList;
            SuspectCodeChooseActivity.MultipleSelection = MultipleSelection;

            // запускаем Activity
            SuspectCodeChooseActivity.Start(activityParameters, ParentActivity, "Ожидание выбора кода");
        }

        /// <summary>
        /// Choosing is allowed only while the control is not read-only.
        /// </summary>
        private bool ChooseCodeCommandCanExecute()
        {
            return !IsReadOnly;
        }

        #endregion
        
        #region Others

        /// <summary>
        /// Текст со списком выбранных кодов
        /// </summary>
        public string CodeListText
        {
            get
            {
                // выбранные коды  
                var text = string.Empty;
                // Aggregate without a seed throws on an empty sequence, hence the count check. A
                // null or empty list yields an empty string.
                if (CodeList != null && CodeList.Count > 0)
                {
                    // Joins the codes in list order. For example, codes A1, B2, C3 give "A1, B2,
                    // C3".
                    text = CodeList.Select(code => code.Code).Aggregate((current, next) => string.Format("{0}, {1}", current, next));
                }

                return text;
            }
        }

        /// <summary>
        /// Activity для выбора кода подозрительной операции
        /// </summary>
        private SuspectCodeChooseActivity m_SuspectCodeChooseActivity;
        /// <summary>
        /// A fresh activity is made whenever the cached one is missing or not Idle. Each click
        /// therefore gets an instance that has not been started, rather than one already running or
        /// finished.
        /// </summary>
        private SuspectCodeChooseActivity SuspectCodeChooseActivity
        {
            get
            {
                // если Activity еще не определена или уже завершилась, создаем новую
                if (m_SuspectCodeChooseActivity == null || m_SuspectCodeChooseActivity.State != ActivityState.Created)
                {
                    m_SuspectCodeChooseActivity = new SuspectCodeChooseActivity();

                    if (m_SuspectCodeChooseActivity == null)
                    {
                        throw new Common.RGeneralException("Не определена Activity для выбора кодов подозрительных операций");
                    }
                }

                return m_SuspectCodeChooseActivity;
            }
        }

        /// <summary>
        /// Изменение списка выбранных кодов
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sourceCodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the selected list, whether add, remove, replace or reset, rebuilds the
            // whole text.
            this.RaisePropertyChanged(() => this.CodeListText);

            // выполнение коммнады изменения списка кодов
            if (CodeListChangedCommand != null)
            {
                // Runs with a null parameter and without asking CanExecute first.
                CodeListChangedCommand.Execute(null);
            }
        }

        /// <summary>
        /// Изменение списка возможных к выбору кодов
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void codeListToShow_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged(() => this.CodeListText);
        }
        #endregion
    }
}
