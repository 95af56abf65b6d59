using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;

using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Collection
{
	/// <summary>
	/// Оповещающая коллекция, которая строит для WPF своё представление и читает свои элементы
	/// процедурой, названной атрибутом RReadCollection класса
	/// </summary>
	public class ObservableCollectionWithViewFactory<T> : ObservableCollection<T>, ICollectionViewFactory, IRCollection<T>
	{
		public ObservableCollectionWithViewFactory() : base() { }

		public ObservableCollectionWithViewFactory(IEnumerable<T> collection) : base(collection) { }

		public ObservableCollectionWithViewFactory(List<T> list) : base(list) { }

		#region ICollectionViewFactory

		public ICollectionView CreateView()
		{
			return VirtCreateView();
		}

		protected virtual ICollectionView VirtCreateView()
		{
			return new RListCollectionView(this);
		}

		#endregion

		public void AddRange(System.Collections.Generic.IEnumerable<T> items)
		{
			foreach (T item in items)
			{
				Add(item);
			}
		}

		#region Load

		public virtual void Load()
		{
			using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				Load(provider);
			}
		}

		/// <summary>
		/// Читает элементы процедурой адаптера; параметры процедуры берутся из свойств коллекции
		/// </summary>
		public virtual void Load(IRSaveProvider provider)
		{
			RBaseCollectionServiceAdapter adapter = Adapter;
			if (adapter == null)
			{
				adapter = CreateAdapter();
				SetParamBeforeExecute(adapter, provider);
			}
			using (IDataReader reader = adapter.GetDataReader(provider))
			{
				Load(reader);
			}
		}

		public virtual void Load(IDataReader reader)
		{
			Clear();
			while (reader.Read())
			{
				Add(CreateObject(reader));
			}
		}

		/// <summary>
		/// Адаптер чтения, заданный извне: читает вместо процедуры атрибута RReadCollection,
		/// параметры берёт из своих свойств
		/// </summary>
		public RBaseCollectionServiceAdapter Adapter { get; set; }

		/// <summary>
		/// Адаптер процедуры чтения из атрибута RReadCollection класса
		/// </summary>
		protected virtual RBaseCollectionServiceAdapter CreateAdapter()
		{
			RReadCollectionAttribute attr = ReadDefine;
			if (attr == null)
			{
				throw new RSavedPropertyException("Отсутствует атрибут имени процедуры чтения");
			}

			RBaseCollectionServiceAdapter adapter = new RBaseCollectionServiceAdapter(GetType(), attr.ProcedureName);
			adapter.MaxRows = attr.MaxRows;
			return adapter;
		}

		protected virtual void SetParamBeforeExecute(RBaseCollectionServiceAdapter adapter, IRSaveProvider provider)
		{
			adapter.GetAdapterPropertys(this, provider);
		}

		/// <summary>
		/// Создаёт элемент по строке результата: интерфейс - через фабрику бизнес-объектов, класс - конструктором
		/// </summary>
		protected virtual T CreateObject(IDataRecord reader)
		{
			object item;
			if (typeof(T).IsInterface || typeof(T).IsAbstract)
			{
				item = RBusinessObjectFactory.Current.CreateObject(typeof(T));
			}
			else
			{
				item = Activator.CreateInstance(typeof(T), true);
			}

			IBaseObject baseObject = item as IBaseObject;
			if (baseObject != null)
			{
				baseObject.Load(reader);
			}

			return (T)item;
		}

		/// <summary>
		/// Атрибут чтения коллекции либо null
		/// </summary>
		public RReadCollectionAttribute ReadDefine
		{
			get
			{
				object[] attrs = GetType().GetCustomAttributes(typeof(RReadCollectionAttribute), true);
				return attrs.Length > 0 ? (RReadCollectionAttribute)attrs[0] : null;
			}
		}

		#endregion

		#region Save

		public virtual void Save(IRSaveProvider provider)
		{
			foreach (T item in this)
			{
				IBaseObject baseObject = item as IBaseObject;
				if (baseObject != null)
				{
					baseObject.Save(provider);
				}
			}
		}

		public virtual void Delete(IRSaveProvider provider)
		{
			foreach (T item in this)
			{
				IBaseObject baseObject = item as IBaseObject;
				if (baseObject != null)
				{
					baseObject.Delete(provider);
				}
			}
		}

		/// <summary>
		/// Deletes only the items marked Deleted; the other changes still need Save.
		/// </summary>
		public virtual void DeleteDeleted(IRSaveProvider provider)
		{
			foreach (T item in this)
			{
				IBaseObject baseObject = item as IBaseObject;
				if (baseObject != null && baseObject.Deleted)
				{
					baseObject.Delete(provider);
				}
			}
		}

		/// <summary>
		/// Есть ли элемент, который нужно сохранить
		/// </summary>
		protected virtual bool IsChanged
		{
			get
			{
				foreach (T item in this)
				{
					IBaseObject baseObject = item as IBaseObject;
					if (baseObject != null && baseObject.NeedToSave)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool Changed
		{
			get { return IsChanged; }
		}

		#endregion
	}
}
