/*
 * Base for activities that own a WPF view and a view model. The view is created lazily on the UI
 * thread through the application dispatcher. The view model is created lazily under `SyncObject`.
 * On start, the view model is fetched first and then the view. The view is shown, the view model
 * is initialized and then bound as `DataContext`. When a child activity terminates, its result
 * goes to the view model, and a child recorded by `EnterWaitingMode` is handled as modal. On
 * terminating, both objects are detached and closed.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Windows.Controls;
using QUARATOR.Common;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Security;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.Core
{
  public abstract class RBaseVisualActivity : RBaseActivity, IVisualActivity, INotifyPropertyChanged
  {
    #region fields
    /// <summary>
    /// Set only by `OnGetViewInternal` and cleared atomically in `OnTerminating`; `IsViewValid`
    /// reads it without creating a view.
    /// </summary>
    private IView m_View = null;
    /// <summary>
    /// Recorded by `VirtBeforeShowView`. The value `Manual` makes `PrivateOnStarting` show the view
    /// before the view model is initialized.
    /// </summary>
    private SizeToContent              m_ViewSizeToContent;

    private IViewModel         m_ViewModel = null;
    private IAddChild         m_ChildContainer = null;
    
    private bool               m_bIsInWait = false;
    /// <summary>
    /// Detects a recursive read from inside `OnGetViewModel`. The `lock` is reentrant on the same
    /// thread, so the lock alone would not stop it.
    /// </summary>
    private bool               m_bInGetViewModel = false;

    private IActivity          m_ModalChildActivity = null;

    /// <summary>
    /// Carries an exception out of `OnGetViewInternal`, which may run inside `Dispatcher.Invoke`,
    /// back to the thread that read `View`.
    /// </summary>
    Exception m_InterThreadingException = null;
    #endregion

    #region Properties
    public IView View 
    { 
      get 
      {
        var v = m_View;
        // Cleared before each attempt so that an error from an earlier attempt is not rethrown.
        m_InterThreadingException = null;
        // When the calling thread is not the UI thread, creation is marshalled synchronously at
        // `Send` priority, and the caller blocks until it finishes.
        if(v == null)
          if (System.Windows.Application.Current.CheckAccess())
            v = OnGetViewInternal();
          else
          {
            CreateViewHandler handler = OnGetViewInternal;
            v = System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, handler) as IView;
          }

        // Any exception caught during creation is rethrown here, wrapped, on the caller's own
        // thread.
        if(m_InterThreadingException != null)
          throw new InvalidActivityOperationException("Ошибка создания объекта View", m_InterThreadingException);

        return v; 
      } 
    }
    public IViewModel ViewModel 
    { 
      get 
      {
        var v = m_ViewModel;
        // Double-checked locking: the unlocked read is the fast path, and the recheck under the
        // lock lets only one thread create the view model.
        if (v == null)
        {
          lock (this.SyncObject)
          {
            v = m_ViewModel;
            if (v == null)
            {
              if (m_bInGetViewModel)
                throw new InvalidOperationException("Рекурсивный вызов ViewModel");
              m_bInGetViewModel = true;
              try
              {
                v = OnGetViewModel();
                // Assigned only after `OnGetViewModel` returns, so a throwing factory leaves the
                // field null and the next read tries again.
                m_ViewModel = v;
              }
              finally
              {
                m_bInGetViewModel = false;
              }
            }
          }
        }
        return v; 
      } 
    }

    public bool IsViewValid { get { return m_View != null; } }
    #endregion

    #region constructors
    public RBaseVisualActivity(): base()
    {
      Initialize();
    }

    protected override void Initialize()
    {
      base.Initialize();
      m_View = null;
      m_ViewModel = null;
      m_ChildContainer = null;
    }
    #endregion

    #region methods
    /// <summary>
    /// Depth-first pre-order: each node comes before its descendants. For a panel holding buttons A
    /// and B, the order is panel, A, A's subtree, B, B's subtree. Children that are not
    /// `DependencyObject`, such as plain strings, are skipped.
    /// </summary>
    public static List<DependencyObject> GetAllLogicalChildren(DependencyObject parent)
    {
      List<DependencyObject> logicalCollection = new List<DependencyObject>();
      logicalCollection.Add(parent);
      var children = LogicalTreeHelper.GetChildren(parent);
      foreach (object child in children)
      {
        DependencyObject depChild = child as DependencyObject;
        if (depChild != null)
          logicalCollection.AddRange(GetAllLogicalChildren(depChild));
      }
      return logicalCollection;
    }

    /// <summary>
    /// When overriding, call base; otherwise `m_ViewSizeToContent` keeps its default value,
    /// `Manual`.
    /// </summary>
    protected virtual void VirtBeforeShowView(IView view)
    {
      if(view != null)
        m_ViewSizeToContent = view.SizeToContent;
    }

    /// <summary>
    /// Asks `OnGetUserDefinedView` first and falls back to `OnGetView`. Only a non-null view is
    /// cached. Exceptions are stored rather than thrown because this method may run on the
    /// dispatcher.
    /// </summary>
    IView OnGetViewInternal()
    {
      var v = m_View;
      if (v == null)
        try
        {
          v = OnGetUserDefinedView();
          if (v == null)
            v = OnGetView();
          if(v != null)
          {
            m_View = v;
            VirtBeforeShowView(v);
          }
        }
        catch (Exception ex)
        {
          m_InterThreadingException = ex;
        }

      return v;
    }

    protected virtual IView OnGetUserDefinedView()
    {
        return null;
    }
    protected virtual IView OnGetView()
    {
        return new RStubView();
    }

    IViewModel OnGetViewModelInternal()
    {
      throw new InvalidOperationException();
    }

    protected virtual IViewModel OnGetViewModel()
    {
      return new RStubViewModel(this);
    }

    /// <summary>
    /// Resolved once through the dispatcher at `Normal` priority and then cached. A null result is
    /// not cached, so the next read tries again.
    /// </summary>
    protected IAddChild ChildContainer
    {
      get
      {
        var c = m_ChildContainer;
        if (c == null)
        {
          GetChildContainerHandler handler = GetChildContainer;
          c = System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, handler) as IAddChild;

          m_ChildContainer = c;
        }
        return c;
      }
    }

    internal bool IsWaiting
    {
      get { return m_bIsInWait; }
      set {m_bIsInWait = value; }
    }

    /// <summary>
    /// Allows only one modal child at a time. The view model shows its busy state with `waitText`
    /// until `OnTerminatingChildActivity` sees that child end and calls `LeaveWaitingMode`.
    /// </summary>
    internal void EnterWaitingMode(IActivity childActivity, string waitText)
    {
      if(IsWaiting)
        throw new InvalidOperationException("Деятельность уже находится в режиме ожидания");
      IsWaiting = true;
      ViewModel.IsLongAction = true;
      ViewModel.LongActionText = waitText;
      m_ModalChildActivity = childActivity;
      AddChildActivity(childActivity);
    }
    internal void LeaveWaitingMode()
    {
      ViewModel.IsLongAction = false;
      m_ModalChildActivity = null;
      IsWaiting = false;
    }

    protected virtual IAddChild GetChildContainer()
    {
      return View as IAddChild;
    }

    /// <summary>
    /// A child terminating never causes this activity to terminate.
    /// </summary>
    protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
    {
      return false;
    }
    /// <summary>
    /// Collects the result while the view model still exists, since `OnTerminating` clears it
    /// afterwards. If no view model was ever created, no result is set here.
    /// </summary>
    protected override void BeforeTerminate()
    {
      if (m_ViewModel != null)
      {
        IActivityResult activityResult = ViewModel.GetResult();
        SetResult(activityResult);
      }
    }

    /// <summary>
    /// The view model is fetched first. If that fails, the activity terminates, and the error
    /// becomes the result unless it is an `RTerminateActivityException`. When the view model is
    /// visible and sizing is `Manual`, the view is shown early with a wait indicator. Otherwise the
    /// view is shown only after it is bound.
    /// </summary>
    void PrivateOnStarting()
    {
      bool bShowUI = true;
      IViewModel viewModel = null;
      // With animation disabled, whether globally or for data-grid and filter activities, no wait
      // text or busy flag is set on the view.
      bool bDisableAnimation = REnvironment.Current.IsDisableAnimation
        || this is QUARATOR.Business.TypeManager.Report.IDataGridActivity
        || this is QUARATOR.Activity.ReportGeneration.IFilterActivity;
      try
      {
        viewModel = ViewModel;
      }
      catch (Exception ex)
      {
        if (!(ex is RTerminateActivityException))
          SetResult(new RActivityResult(ex));
        Terminate();
      }
      // Reached after the `Terminate` call in the `catch` above; stops before any view is created.
      if (this.State == ActivityState.Terminated)
        return;
      if (viewModel == null)
        throw new InvalidOperationException("Объект IViewModel не создан при старте деятельности");
      IView view = View;
      if (view == null)
        throw new InvalidOperationException("Объект IView не создан при старте деятельности");
      if (viewModel.Visibility == Visibility.Visible && m_ViewSizeToContent == SizeToContent.Manual)
      {
        if (!bDisableAnimation)
          view.LongActionText = "Подождите...";
        view.Show();

        if (!bDisableAnimation)
          view.IsLongAction = true;

        bShowUI = false;
      }
      // Termination is checked again after `Initialize`, because initialization may request it. In
      // that case the view is neither bound nor shown.
      if (!InternalRequestToTerminating)
        viewModel.Initialize();
      if (!InternalRequestToTerminating)
      {
        view.DataContext = viewModel;
        if (bShowUI)
        {
          Thread.Sleep(100);
          view.Show();
        }
        else
          if (!bDisableAnimation)
            view.IsLongAction = false;
      }
    }
    
    void PrintAllVisualChildren()
    {
      DependencyObject parent = View as DependencyObject;
      PrintAllVisualChildren(parent, 0);
    }
    
    void PrintAllVisualChildren(DependencyObject parent, int level)
    {
      string spaces = new string(' ', level * 2);
      string sOut = spaces + parent.ToString();
      if (parent as FrameworkElement != null && !string.IsNullOrEmpty((parent as FrameworkElement).Name))
        sOut += ", Name = " + (parent as FrameworkElement).Name;
      int cChildren = VisualTreeHelper.GetChildrenCount(parent);
      for (int i = 0; i < cChildren; i++)
      {
        DependencyObject child = VisualTreeHelper.GetChild(parent, i);
        PrintAllVisualChildren(child, level + 1);
      }
    }
    protected override void OnAddChildActivity(IActivity cont)
    {
      var container = ChildContainer;
      IVisualActivity virtualActivity = cont as IVisualActivity;
      if (container != null)
      {
      }
    }
    /// <summary>
    /// `LeaveWaitingMode` runs before the result is delivered, so the view model is no longer busy
    /// when it receives the modal result.
    /// </summary>
    protected override void OnTerminatingChildActivity(IActivity activity)
    {
      if(IsWaiting && m_ModalChildActivity == activity)
      {
        LeaveWaitingMode();
        SetModalActivityResult(activity);
      }
      else
      {
        SetChildActivityResult(activity);
      }
      base.OnTerminatingChildActivity(activity);
    }

    /// <summary>
    /// Both result methods require the view model to derive from `RBaseViewModel`.
    /// </summary>
    internal void SetModalActivityResult(IActivity activity)
    {
      RBaseViewModel viewModel = ViewModel as RBaseViewModel;
      viewModel.SetModalActivityResult(activity);
    }

    internal void SetChildActivityResult(IActivity activity)
    {
      RBaseViewModel viewModel = ViewModel as RBaseViewModel;
      viewModel.SetChildActivityResult(activity);
    }

    /// <summary>
    /// Runs only if the activity is still `Started`. Any child still in `Created` state is then
    /// started with this activity's `Parameters`.
    /// </summary>
    protected override void OnFinallyStarted()
    {
      base.OnFinallyStarted();
      RBaseViewModel rViewModel = m_ViewModel as RBaseViewModel;
      if (rViewModel != null)
        rViewModel.RaiseValidateCommands();
      if (State == ActivityState.Started)
      {
        foreach (var ca in ChildActivities)
        {
          if (ca.State == ActivityState.Created)
            ca.Start(this.Parameters);
        }
      }
    }
    /// <summary>
    /// The view and view model are set up before the base start logic runs.
    /// </summary>
    protected override void OnStarted()
    {
      PrivateOnStarting();
      base.OnStarted();
    }
    protected override void OnTerminating()
    {
      // `Interlocked.Exchange` takes and clears each field in one step, so a second call finds
      // null and closes nothing twice. Close failures are logged and stored as the result, and
      // they do not prevent `base.OnTerminating`.
      var v = Interlocked.Exchange(ref m_View, null);
      var vm = Interlocked.Exchange(ref m_ViewModel, null);
      if(v != null)
      {
        try
        {
          v.DataContext = null;
          v.Close();
        }
        catch(Exception ex)
        {
          REnvironment.Current.Protocol.PutExceptionMessage(ex);
          SetResult(new RActivityResult(ex));
        }
      }

      if(vm != null)
        try
        {
          vm.Close();
        }
        catch(Exception ex)
        {
          REnvironment.Current.Protocol.PutExceptionMessage(ex);
          SetResult(new RActivityResult(ex));
        }
      base.OnTerminating();
    }
    #endregion
  }
}
