/*
 * Shows one test case out of a collection and steps through it with back and next commands.
 * CurrentTestViewer exposes SelectedTest and TestCollection as dependency properties and copies
 * each change into an RCurrentTestModel, which is the data context of MainGrid. The model answers
 * the navigation command. When the model moves the selection it raises PropertyChanged, and the
 * control writes the new test back to its own SelectedTest so that an outside two-way binding sees
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using QUARATOR.TypeManager.Common;
using System.ComponentModel;

using QUARATOR.Core;


namespace QUARATOR.TypeManager.ConditionTree
{
    public partial class CurrentTestViewer : UserControl
    {
        /// <summary>
        /// Two-way by default, so a binding on SelectedTest carries selections made by the back and
        /// next commands back to its source.
        /// </summary>
        public static readonly DependencyProperty SelectedTestProperty =
            DependencyProperty.Register("SelectedTest", typeof(RTestCase), typeof(CurrentTestViewer), 
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onSelectedTestChanged));

        public static readonly DependencyProperty TestCollectionProperty =
            DependencyProperty.Register("TestCollection", typeof(RTestCaseCollection), typeof(CurrentTestViewer),
            new FrameworkPropertyMetadata(onTestCollectionChanged));

        /// <summary>
        /// Created on the first read of Model, which the constructor performs; its PropertyChanged
        /// is hooked once, at creation.
        /// </summary>
        private RCurrentTestModel _model;
        internal RCurrentTestModel Model
        {
            get 
            {
                if (_model == null)
                {
                    _model = new RCurrentTestModel(this);
                    _model.PropertyChanged += _model_PropertyChanged;
                }
                return _model; 
            }
        }
        /// <summary>
        /// Completes a round trip: the model raises, this sets the dependency property, and its
        /// callback assigns the same test to the model again. The model raises once more, but WPF
        /// skips the callback when a dependency property keeps its value, so the exchange stops
        /// there.
        /// </summary>
        private void _model_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedTest")
            {
                this.SelectedTest = Model.SelectedTest;
            }
        }
        public RTestCase SelectedTest
        {
            get
            {
                return (RTestCase)base.GetValue(SelectedTestProperty);
            }
            set
            {
                base.SetValue(SelectedTestProperty, value);
            }
        }
        /// <summary>
        /// While true, new SelectedTest values stay in the dependency property and are not copied
        /// into the model.
        /// </summary>
        internal bool _SelectedTestFlag = false;
        private static void onSelectedTestChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CurrentTestViewer owner = sender as CurrentTestViewer;
            if (!owner._SelectedTestFlag)
            {
                owner.Model.SelectedTest = e.NewValue as RTestCase;
            }
        }

        public RTestCaseCollection TestCollection
        {
            get
            {
                return (RTestCaseCollection)base.GetValue(TestCollectionProperty);
            }
            set
            {
                base.SetValue(TestCollectionProperty, value);
            }
        }
        private static void onTestCollectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CurrentTestViewer owner = sender as CurrentTestViewer;
            // A null value, or one of another type, reaches the model as null, which makes
            // CanTestCommand return false.
            owner.Model.TestCollection = e.NewValue as RTestCaseCollection;
        }


        public CurrentTestViewer()
        {
            InitializeComponent();
            // Reading Model here creates the model and hooks its PropertyChanged before the grid's
            // bindings use it as data context.
            this.MainGrid.DataContext = Model;
        }
    }

    public class RCurrentTestModel : ObservableObject
    {
        private CurrentTestViewer _parentControl;
        private RTestCaseCollection _testCollection;
        private RTestCase _selectedTest;
        private System.Windows.Input.ICommand _testCommand;
        public CurrentTestViewer ParentControl
        {
            get { return _parentControl; }
        }
        public RTestCaseCollection TestCollection
        {
            get { return _testCollection; }
            set
            {
                _testCollection = value;
                this.RaisePropertyChanged(() => this.TestCollection);
            }
        }
        public RTestCase SelectedTest
        {
            get { return _selectedTest; }
            set
            {
                _selectedTest = value;
                // There is no equality check, so each assignment raises PropertyChanged, even when
                // the test is the same.
                this.RaisePropertyChanged("SelectedTest");
            }
        }

        public RCurrentTestModel(CurrentTestViewer parentControl)
        {
            _parentControl = parentControl;
        }
        public System.Windows.Input.ICommand TestCommand
        {
            get
            {
                if (_testCommand == null)
                {
                    // Built once and reused; the command parameter picks the direction as the
                    // string "back" or "next".
                    _testCommand = new RDelegateCommand(
                    p => OnTestCommand(p),
                    p => CanTestCommand(p));
                }
                return _testCommand;
            }
        }

        /// <summary>
        /// Any other parameter, a null parameter or a missing collection disables the command.
        /// </summary>
        private bool CanTestCommand(object p)
        {
            if (TestCollection != null && p != null)
            {
                string par = p.ToString();
                switch (par)
                {
                    case "next":
                        return CanNext();
                    case "back":
                        return CanBack();
                }
            }
            return false;
        }

        /// <summary>
        /// Enabled only when the selection sits at index 1 or later; the first test, or a selection
        /// reported as -1, disables back.
        /// </summary>
        private bool CanBack()
        {
            if (TestCollection.Count > 0)
            {
                int index = TestCollection.IndexOf(SelectedTest);
                if (index > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// With three tests and the second selected, IndexOf gives 1 and 3 &gt; 2, so next is
        /// enabled; on the third test, 3 &gt; 3 fails. If IndexOf reports -1 for a selection not in
        /// the collection, CanNext is true and Next selects the first test.
        /// </summary>
        private bool CanNext()
        {
            if (TestCollection.Count > 0)
            {
                int index = TestCollection.IndexOf(SelectedTest);
                if (TestCollection.Count > (index + 1))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnTestCommand(object p)
        {
            switch (p.ToString())
            {
                case "back":
                    Back();
                    break;
                case "next":
                    Next();
                    break;
            }
        }
        /// <summary>
        /// Repeats the CanBack test before moving, so a call made while back is disabled changes
        /// nothing.
        /// </summary>
        private void Back()
        {
            if (TestCollection.Count > 0)
            {
                int index = TestCollection.IndexOf(SelectedTest);
                if (index > 0)
                {
                    // Setting SelectedTest raises PropertyChanged, which the control copies to its
                    // own SelectedTest.
                    SelectedTest = TestCollection[index - 1];
                }
            }
        }
        private void Next()
        {
            if (TestCollection.Count > 0)
            {
                int index = TestCollection.IndexOf(SelectedTest);
                if (TestCollection.Count > (index + 1))
                {
                    SelectedTest = TestCollection[index + 1];
                }
            }
        }

        
    }
}
