/*
 * User control that shows a card in one of four modes and picks its view model from the card's
 * action type. Callers set its dependency properties: the card, the two report settings, the save
 * context and others. When the control loads, View_Loaded builds the matching view model from the
 * card and report settings and links it back to the control. It then hands the view model the save
 * context and makes it the tab control's data context. The choice is made only once.
 * AgreeSaveContext carries a save provider, an error collection and the start and finish events
 * for saving an agreement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel;
using QUARATOR.Business.Card;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation
{
    public partial class CardBaseView : UserControl
    {
        /// <summary>
        /// Holds the view model chosen in View_Loaded; once this is non-null, later Loaded events
        /// skip rebuilding it.
        /// </summary>
        internal RCardBaseViewModel _viewModel;

        public CardBaseView()
        {
            InitializeComponent();
            // The view model is built on Loaded rather than here, because RCard and the report
            // settings that View_Loaded reads can only be assigned after the constructor returns.
            this.Loaded += new RoutedEventHandler(View_Loaded);
        }

        #region CardAgreeContext
        /// <summary>
        /// Read once, when View_Loaded hands it to the new view model; setting it after that point
        /// does not reach the existing view model.
        /// </summary>
        public static readonly DependencyProperty CardAgreeContextProperty = DependencyProperty.Register("CardAgreeContext", typeof(AgreeSaveContext), typeof(CardBaseView), new FrameworkPropertyMetadata() );

        /// <summary>
        /// AgreeSaveContext - this used in graphical agree only
        /// </summary>
        public AgreeSaveContext CardAgreeContext
        {
            get { return (AgreeSaveContext)GetValue(CardAgreeContextProperty); }
            set { SetValue(CardAgreeContextProperty, value); }
        }
        #endregion

        #region ModeOfWork
        /// <summary>
        /// Integer mode property with a default value of 0.
        /// </summary>
        public static readonly DependencyProperty ModeOfWorkProperty = DependencyProperty.Register("ModeOfWork", typeof(int), typeof(CardBaseView), new FrameworkPropertyMetadata() 
        { DefaultValue = 0 });

        public int ModeOfWork
        {
            get { return (int)GetValue(ModeOfWorkProperty); }
            set { SetValue(ModeOfWorkProperty, value); }
        }
        #endregion

        #region RCard
        /// <summary>
        /// The card's ActType selects the view model. While the card is null View_Loaded does
        /// nothing, and replacing the card after a view model exists does not rebuild it.
        /// </summary>
        public static readonly DependencyProperty RCardProperty = DependencyProperty.Register("RCard", typeof(ICard), typeof(CardBaseView), new FrameworkPropertyMetadata()); 

        public ICard RCard
        {
            get { return (ICard)GetValue(RCardProperty); }
            set { SetValue(RCardProperty, value); }
        }
        #endregion

        #region OPID
        public static readonly DependencyProperty OPIDProperty = DependencyProperty.Register("OPID", typeof(string), typeof(CardBaseView), new FrameworkPropertyMetadata()); 

        public string OPID
        {
            get { return (string)GetValue(OPIDProperty); }
            set { SetValue(OPIDProperty, value); }
        }
        #endregion

        #region CardIsCreated
        public static readonly DependencyProperty CardIsCreatedProperty = DependencyProperty.Register("CardIsCreated", typeof(bool), typeof(CardBaseView), new FrameworkPropertyMetadata()); 

        public bool CardIsCreated
        {
            get { return (bool)GetValue(CardIsCreatedProperty); }
            set { SetValue(CardIsCreatedProperty, value); }
        }
        #endregion

        #region DistributionDepartmentReportName
        /// <summary>
        /// The report name and parameters are read only as constructor arguments for the view model
        /// in View_Loaded; later changes are not passed on.
        /// </summary>
        public static readonly DependencyProperty DistributionDepartmentReportNameProperty = DependencyProperty.Register("DistributionDepartmentReportName", typeof(string), typeof(CardBaseView), new FrameworkPropertyMetadata());

        public string DistributionDepartmentReportName
        {
            get
            {
                return (string)GetValue(DistributionDepartmentReportNameProperty);
            }
            set
            {
                SetValue(DistributionDepartmentReportNameProperty, value);
            }
        }
        #endregion

        #region DistributionDepartmentReportParameters
        public static readonly DependencyProperty DistributionDepartmentReportParametersProperty = DependencyProperty.Register("DistributionDepartmentReportParameters", typeof(string), typeof(CardBaseView), new FrameworkPropertyMetadata());

        public string DistributionDepartmentReportParameters
        {
            get
            {
                return (string)GetValue(DistributionDepartmentReportParametersProperty);
            }
            set
            {
                SetValue(DistributionDepartmentReportParametersProperty, value);
            }
        }
        #endregion

        #region ScriptSt
        /// <summary>
        /// The coerce callback returns the value unchanged, so coercion never alters what is set.
        /// </summary>
        public static readonly DependencyProperty ScriptStProperty = DependencyProperty.Register("ScriptSt", typeof(QUARATOR.Core.OperationEngine.IScriptState), typeof(CardBaseView), 
            new FrameworkPropertyMetadata() { CoerceValueCallback = new CoerceValueCallback(rScrSt_Changed) });

        public QUARATOR.Core.OperationEngine.IScriptState ScriptSt
        {
            get { return (QUARATOR.Core.OperationEngine.IScriptState)GetValue(ScriptStProperty); }
            set 
            { 
                SetValue(ScriptStProperty, value);
            }
        }

        private static object rScrSt_Changed(DependencyObject d, object value)
        {
            return value;
        }
        #endregion ScriptSt

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            // There are two exits. If a view model already exists, the event is a repeat. If no
            // card is set yet, a later Loaded event with a card assigned can still build one.
            if (_viewModel != null || RCard == null)
            {
                return;
            }
            // An ActType that matches none of the four cases leaves _viewModel null and the tab
            // control's data context unchanged, so the next Loaded event tries again.
            switch (RCard.ActType)
            {
                case cardActionType.Create:
                    {
                        // Each case runs the same steps in order: construct with the card and
                        // report settings, link back to this view, attach the save context, set
                        // the tab control's data context, then remember the model.
                        RCardBaseViewModel addViewModel = new RCardBaseViewModel(RCard, DistributionDepartmentReportName, DistributionDepartmentReportParameters);
                        addViewModel._baseView = this;
                        addViewModel.AgreeSaveContext = CardAgreeContext;
                        tabControl.DataContext = addViewModel;
                        _viewModel = addViewModel;
                        break;
                    }
                case cardActionType.Present:
                    {
                        RCardPresentViewModel presentViewModel = new RCardPresentViewModel(RCard, DistributionDepartmentReportName, DistributionDepartmentReportParameters);
                        presentViewModel._baseView = this;
                        presentViewModel.AgreeSaveContext = CardAgreeContext;
                        tabControl.DataContext = presentViewModel;
                        _viewModel = presentViewModel;
                        break;
                    }
                case cardActionType.Edit:
                    {
                        RCardEdiTViewModel editViewModel = new RCardEdiTViewModel(RCard, DistributionDepartmentReportName, DistributionDepartmentReportParameters);
                        editViewModel._baseView = this;
                        editViewModel.AgreeSaveContext = CardAgreeContext;
                        tabControl.DataContext = editViewModel;
                        _viewModel = editViewModel;
                        break;
                    }
                case cardActionType.EditInAgree:
                    {
                        RCardEditInAgreeViewModel agreeViewModel = new RCardEditInAgreeViewModel(RCard, DistributionDepartmentReportName, DistributionDepartmentReportParameters);
                        agreeViewModel._baseView = this;
                        agreeViewModel.AgreeSaveContext = CardAgreeContext;
                        tabControl.DataContext = agreeViewModel;
                        _viewModel = agreeViewModel;
                        // Only the agreement-edit model gets refreshModeOfWork, and it is called
                        // after that model has become the data context.
                        agreeViewModel.refreshModeOfWork();
                        break;
                    }
            }
        }

        #region AgreeSaveContext
        /// <summary>
        /// Holder passed to the view models. Provider and ErrorCollection are freely settable, and
        /// the two events let listeners react when an agreement save starts and when it finishes.
        /// </summary>
        public class AgreeSaveContext
        {
            #region property
            public QUARATOR.Common.IRSaveProvider Provider { get; set; }

            public QUARATOR.Core.IErrorCollection ErrorCollection { get;  set; }
            #endregion

            #region event 
            public event EventHandler AgreeStartSave;

            public event EventHandler AgreeFinishSave;

            /// <summary>
            /// Raises AgreeStartSave with empty EventArgs, passing this context as the sender; with
            /// no subscribers it does nothing.
            /// </summary>
            public void OnStartSaveAgree()
            {
                if (AgreeStartSave != null)
                {
                    AgreeStartSave(this, new EventArgs());
                }
            }

            /// <summary>
            /// Mirrors OnStartSaveAgree for the finish event.
            /// </summary>
            public void OnFinishSaveAgree()
            {//если карта сохранилась то ...
                if (AgreeFinishSave != null)
                {//ищем есть ли обработчик события на завершение соглашения - выполняем его
                    AgreeFinishSave(this, new EventArgs());
                }
            }

            #endregion event
        }
        #endregion AgreeSaveContext
    }
    
}
