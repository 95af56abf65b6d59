using System.Collections.Generic;
using System.Data;
using System.Collections.Specialized;
using System.ComponentModel;

using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Core;

namespace QUARATOR.Common
{
	/// <summary>
	/// Коллекция бизнес-объектов: читается процедурой атрибута RReadCollection, параметры которой
	/// берутся из свойств коллекции, проверяется и сохраняется вместе со своими элементами
	/// </summary>
	public class RBaseObjectCollection<T> : ObservableCollectionWithViewFactory<T>, IBaseObjectCollection<T>, IParameterizedCollection
	{
		private bool m_IsLoad;
		private ParameterizedCollectionHelper m_ParametersHelper;

		public RBaseObjectCollection() : base() { }

		public RBaseObjectCollection(IEnumerable<T> coll) : base(coll) { }

		/// <summary>
		/// Конструктор для использования в отчётах
		/// </summary>
		public RBaseObjectCollection(IReport report) : base()
		{
			Report = report;
			// A collection built on a report reads through the report's query and parameters.
			if (report != null)
			{
				m_ParametersHelper = new ParameterizedCollectionHelper(report, this);
			}
		}

		/// <summary>
		/// Отчёт, для которого построена коллекция
		/// </summary>
		public IReport Report { get; private set; }

		/// <summary>
		/// Коллекция прочитана
		/// </summary>
		public bool IsLoad
		{
			get { return m_IsLoad; }
			protected set { m_IsLoad = value; }
		}

		/// <summary>
		/// Parameters of the report the collection is built on; null without a report.
		/// </summary>
		public CydaLixParameterCollection Parameters
		{
			get { return m_ParametersHelper != null ? m_ParametersHelper.Parameters : null; }
		}

		bool IParameterizedCollection.IsParametersEnabled
		{
			get { return m_ParametersHelper != null; }
		}

		/// <summary>
		/// With a report, the rows come from the report's query; otherwise from the read procedure.
		/// </summary>
		public override void Load()
		{
			if (m_ParametersHelper != null)
			{
				m_ParametersHelper.Fill();
				m_IsLoad = true;
			}
			else
			{
				base.Load();
			}
		}

		public override void Load(IRSaveProvider provider)
		{
			base.Load(provider);
			m_IsLoad = true;
		}

		public override void Load(IDataReader reader)
		{
			base.Load(reader);
			OnCollectionFilled(new ExceptionEventArgs(null));
		}

		/// <summary>
		/// Вызывается после заполнения коллекции
		/// </summary>
		protected virtual void OnCollectionFilled(ExceptionEventArgs ex)
		{
		}

		/// <summary>
		/// Проверяет коллекцию и сохраняет её элементы. Ошибки, кроме предупреждений, прерывают сохранение
		/// </summary>
		public override void Save(IRSaveProvider provider)
		{
			IErrorCollection errors = VirtValidateBeforeSaving(provider);
			if (errors != null && errors.Count > 0)
			{
				if (!errors.ContainsOnlyWarnings)
				{
					throw new RGeneralException(errors);
				}

				provider.ErrorCollection.AddRange(errors);
			}

			base.Save(provider);
		}

		/// <summary>
		/// Проверка коллекции перед сохранением
		/// </summary>
		protected virtual IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			return new RErrorCollection();
		}

		protected override ICollectionView VirtCreateView()
		{
			return new RBaseObjectCollectionView(this);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (object item in e.OldItems)
				{
					INotifyPropertyChanged notify = item as INotifyPropertyChanged;
					if (notify != null)
					{
						notify.PropertyChanged -= Object_PropertyChanged;
					}
				}
			}

			if (e.NewItems != null)
			{
				foreach (object item in e.NewItems)
				{
					INotifyPropertyChanged notify = item as INotifyPropertyChanged;
					if (notify != null)
					{
						notify.PropertyChanged += Object_PropertyChanged;
					}
				}
			}

			base.OnCollectionChanged(e);
		}

		/// <summary>
		/// Изменение свойства элемента меняет признак изменения коллекции
		/// </summary>
		protected virtual void Object_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(new PropertyChangedEventArgs("Changed"));
		}
	}
}
