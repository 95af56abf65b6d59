using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml
{
	public class RReportParameterViewer : ContentControl, IComponentConnector
	{
		public static readonly DependencyProperty DefaultTextProperty;

		public static readonly DependencyProperty IsFilterProperty;

		public static readonly DependencyProperty ShowCheckBoxProperty;

		private TabItem _tabItem;

		private FrameworkElement _contentElement;

		private bool _init;

		private ParameterViewModelBase _pvm;

		internal GroupBox GroupBox;

		private bool _contentLoaded;

		public event EventHandler ContentLoaded;

		public string DefaultText
		{
			get
			{
				return (string)base.GetValue(RReportParameterViewer.DefaultTextProperty);
			}
			set
			{
				base.SetValue(RReportParameterViewer.DefaultTextProperty, value);
			}
		}

		public FrameworkElement ContentElement
		{
			get
			{
				if (this._contentElement == null && this._pvm != null)
				{
					this.SetContent(this._pvm);
				}
				return this._contentElement;
			}
		}

		public bool IsFilter
		{
			get
			{
				return (bool)base.GetValue(RReportParameterViewer.IsFilterProperty);
			}
			set
			{
				base.SetValue(RReportParameterViewer.IsFilterProperty, value);
			}
		}

		public bool ShowCheckBox
		{
			get
			{
				return (bool)base.GetValue(RReportParameterViewer.ShowCheckBoxProperty);
			}
			set
			{
				base.SetValue(RReportParameterViewer.ShowCheckBoxProperty, value);
			}
		}

		public RReportParameterViewer()
		{
			this.InitializeComponent();
			base.Loaded += new RoutedEventHandler(this.RReportParameterViewer_Loaded);
			this.GroupBox.Content = this.DefaultText;
			base.DataContextChanged += new DependencyPropertyChangedEventHandler(this.RReportParameterViewer_DataContextChanged);
			base.IsEnabledChanged += new DependencyPropertyChangedEventHandler(this.RReportParameterViewer_IsEnabledChanged);
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			return base.ArrangeOverride(arrangeBounds);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			int num = connectionId;
			if (num == 1)
			{
				this.GroupBox = (GroupBox)target;
				return;
			}
			this._contentLoaded = true;
		}

		public void Init()
		{
			if (this._pvm != null && !this._init)
			{
				this._init = true;
				this.SetContent(this._pvm);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			System.Windows.Application.LoadComponent(this, new Uri("/QUARATOR.Core;component/sqlparameters/rreportparametrviewer.xaml", UriKind.Relative));
		}

		private void LoadContent(object sender, RoutedEventArgs e)
		{
			this.Init();
		}

		private static void OnShowCheckBoxChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		private void RReportParameterViewer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue != null)
			{
				this._pvm = e.NewValue as ParameterViewModelBase;
				if (this._pvm != null)
				{
					if (this._pvm.Parameter == null)
					{
						this._pvm = null;
						return;
					}
				}
				if (this._pvm == null)
				{
					CydaLixParameter newValue = e.NewValue as CydaLixParameter;
					if (newValue == null)
					{
						throw new Exception(string.Concat("Не удалось преобразовать дата Контекст к ParameterViewModelBase ", e.NewValue.GetType()));
					}
					RReportParameter parameterMetaData = newValue.ParameterMetaData as RReportParameter;
					if (parameterMetaData != null)
					{
						decimal num = new decimal();
						if (decimal.TryParse(parameterMetaData.ParamReportShortNameOrTypeId, out num))
						{
							IReport report = parameterMetaData.ParameterMetaData.ParamReport;
							this.Content = string.Concat("У отчета на основе типa ", report, " нет параметров");
						}
						else
						{
							this.Content = string.Concat("Не найден отчет ", parameterMetaData.ParamReportShortNameOrTypeId);
						}
					}
				}
				TabItem parent = Helper.GetParent<TabItem>(this);
				if (parent != null)
				{
					if (parent.IsSelected)
					{
						this.SetContent(this._pvm);
						return;
					}
					this._tabItem = parent;
					return;
				}
				this.SetContent(this._pvm);
				return;
			}
			this._pvm = null;
			this.Content = null;
			base.DataContextChanged -= new DependencyPropertyChangedEventHandler(this.RReportParameterViewer_DataContextChanged);
			base.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(this.RReportParameterViewer_IsEnabledChanged);
		}

		private void RReportParameterViewer_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				this.Init();
			}
		}

		private void RReportParameterViewer_Loaded(object sender, RoutedEventArgs e)
		{
			if (this._tabItem != null && this._tabItem.IsSelected)
			{
				this.Init();
			}
		}

		private void SetContent(ParameterViewModelBase pvm)
		{
			if (pvm == null)
			{
				return;
			}
			if (pvm.Parameter == null)
			{
				throw new Exception("Не задан параметр");
			}
			if (pvm.Parameter.ChildParameters == null)
			{
				throw new Exception("RReportFormViewer допустимо использовать только для параметров типа 'Report'");
			}
			RReportParameter parameterMetaData = pvm.Parameter.ParameterMetaData as RReportParameter;
			if (parameterMetaData == null)
			{
				throw new Exception();
			}
			if (parameterMetaData.ParamReport == null)
			{
				throw new Exception(string.Format("у параметра {0} не задан отчет", pvm.Parameter.Name));
			}
			IReport paramReport = parameterMetaData.ParamReport;
			RReportForm rReportForm = null;
			CydaLixReport cydaLixReport = paramReport as CydaLixReport;
			if (cydaLixReport != null)
			{
				if (this.IsFilter)
				{
					rReportForm = cydaLixReport.GetDefaultOrFirstFilterForm(null, false);
				}
				else
				{
					rReportForm = cydaLixReport.GetDefaultOrFirstInputForm(null, false, null);
				}
				if (rReportForm == null)
				{
					throw new Exception(string.Format("У отчета {0} не найдено разрешенной формы", paramReport.ShortName));
				}
			}
			try
			{
				string str = null;
				if (rReportForm != null)
				{
					object[] item = new object[] { "par", Convert.ToInt64(paramReport.ID), ";", null, null, null };
					item[3] = rReportForm.GetType().Name;
					item[4] = ";";
					item[5] = rReportForm.Name;
					str = string.Concat(item);
				}
				else
				{
					object[] objArray = new object[] { "par", Convert.ToInt64(paramReport.ID), ";", null, null, null };
					objArray[3] = typeof(RReportFilterForm).Name;
					objArray[4] = ";";
					objArray[5] = "DEFAULT";
					str = string.Concat(objArray);
				}
				IXAMLParsingService service = ServiceLocator.Instance.Resolve<IXAMLParsingService>();
				if (!parameterMetaData.Report.IsEditMode)
				{
					this._contentElement = service.GetByKey(str);
				}
				if (this._contentElement == null)
				{
					string filterXaml = string.Empty;
					if (rReportForm != null)
					{
						filterXaml = (rReportForm as RReportXamlForm).Xaml;
					}
					if (string.IsNullOrEmpty(filterXaml))
					{
						filterXaml = paramReport.AnyFilterXAML;
					}
					if (!parameterMetaData.Report.IsEditMode)
					{
						this._contentElement = service.GetByKey(str, filterXaml);
					}
					else
					{
						this._contentElement = service.GetBySource(filterXaml);
					}
				}
				if (this.ShowCheckBox)
				{
					this.GroupBox.Content = this._contentElement;
				}
				else
				{
					this.Content = this._contentElement;
				}
				this._init = true;
				if (this.ContentLoaded != null)
				{
					this.ContentLoaded(this, EventArgs.Empty);
				}
			}
			catch (Exception exception)
			{
				this.Content = exception.Message;
			}
		}

		private void tItem_Initialized(object sender, EventArgs e)
		{
			TabItem tabItem = sender as TabItem;
			if (tabItem != null && tabItem.IsSelected)
			{
				this.Init();
			}
		}

		private void tItem_Loaded(object sender, RoutedEventArgs e)
		{
			TabItem tabItem = sender as TabItem;
			if (tabItem != null && tabItem.IsSelected)
			{
				this.Init();
			}
		}

		static RReportParameterViewer()
		{
			RReportParameterViewer.DefaultTextProperty = DependencyProperty.Register("DefaultText", typeof(string), typeof(RReportParameterViewer), new UIPropertyMetadata("Нет биндинга"));
			RReportParameterViewer.IsFilterProperty = DependencyProperty.Register("IsFilter", typeof(bool), typeof(RReportParameterViewer), new UIPropertyMetadata(true));
			RReportParameterViewer.ShowCheckBoxProperty = DependencyProperty.Register("ShowCheckBox", typeof(bool), typeof(RReportParameterViewer), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(RReportParameterViewer.OnShowCheckBoxChanged)));
		}
	}
}
