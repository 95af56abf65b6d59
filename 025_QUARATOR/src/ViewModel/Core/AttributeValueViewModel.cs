/*
 * Wraps one additional-attribute value for display in an AttributeValueViewer and builds a tree of
 * child view models that mirrors the value's nested values. Children are created lazily on first
 * access to ChildItems, ordered by the attributes' sort order, and each child gets a back-link to
 * its parent and a copy of its read-only flag. Read-only state combines a local flag with the
 * value's own flag and is pushed down to existing children. Changes raised by the wrapped value
 * are forwarded as view property changes until Dispose detaches the handler. A list value can grow
 * through AddNewItemCommand, which appends the child and raises AddNewItemEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.ViewModel.Core
{
	/// <summary>
	/// Модель представления значения дополнительного атрибута в AttributeValueViewer: значение,
	/// его вложенные значения (по порядку сортировки атрибутов) и добавление элемента списка
	/// </summary>
	internal class AttributeValueViewModel : ObservableObject
	{
		private readonly IAttributeValue m_AttributeValue;
		private readonly AttributeValueViewer m_AttributeValueViewer;
		/// <summary>
		/// Set only by CreateChild; stays null for a root value, which is what ends the path built
		/// by NameForFoundedList.
		/// </summary>
		private AttributeValueViewModel m_Parent;
		/// <summary>
		/// Stays null until ChildItems is first read, so IsReadOnly and Dispose only reach children
		/// that were actually built.
		/// </summary>
		private AttributeValueViewModelCollection m_ChildItems;
		/// <summary>
		/// Local read-only flag; the effective value also honours the wrapped value's own flag, so
		/// clearing this flag cannot make a read-only value editable.
		/// </summary>
		private bool m_IsReadOnly;
		private RDelegateCommand m_AddNewItemCommand;

		/// <summary>
		/// В список добавлен новый элемент (родитель, новый элемент)
		/// </summary>
		public event Action<AttributeValueViewModel, AttributeValueViewModel> AddNewItemEvent;

		/// <summary>
		/// Only attributeValue is checked for null; the viewer is stored as given and handed to
		/// every child.
		/// </summary>
		public AttributeValueViewModel(IAttributeValue attributeValue, AttributeValueViewer attributeValueViewer)
		{
			if (attributeValue == null)
			{
				throw new ArgumentNullException("attributeValue");
			}

			m_AttributeValue = attributeValue;
			m_AttributeValueViewer = attributeValueViewer;
			// This subscription keeps the view model referenced by the value until Dispose removes
			// it.
			m_AttributeValue.PropertyChanged += AttributeValue_PropertyChanged;
		}

		public IAttributeValue AttributeValue
		{
			get { return m_AttributeValue; }
		}

		public AttributeValueViewer AttributeValueViewer
		{
			get { return m_AttributeValueViewer; }
		}

		public AttributeValueViewModel Parent
		{
			get { return m_Parent; }
		}

		public string Name
		{
			get { return m_AttributeValue.Name; }
		}

		/// <summary>
		/// Имя в списке найденных: путь от корневого значения
		/// </summary>
		public string NameForFoundedList
		{
			// Recurses up the parent chain; a value "B" under root "A" yields "A / B", and a value
			// under "B" yields "A / B / C".
			get { return m_Parent == null ? Name : m_Parent.NameForFoundedList + " / " + Name; }
		}

		public bool Deleted
		{
			get { return m_AttributeValue.Deleted; }
		}

		public bool IsVisible
		{
			get { return m_AttributeValue.IsVisible; }
		}

		public Visibility Visibility
		{
			// Collapsed rather than Hidden, so an invisible value takes no layout space.
			get { return IsVisible ? Visibility.Visible : Visibility.Collapsed; }
		}

		public bool IsReadOnly
		{
			// True when either flag is set: setting the local flag to false still leaves the value
			// read-only if the value reports IsReadOnly.
			get { return m_IsReadOnly || m_AttributeValue.IsReadOnly; }
			set
			{
				m_IsReadOnly = value;
				if (m_ChildItems != null)
				{
					// Children not built yet need no update: CreateChild copies m_IsReadOnly when
					// they are created later.
					m_ChildItems.SetIsReadOnly(value);
				}
				RaisePropertyChanged("IsReadOnly");
			}
		}

		public bool IsStructure
		{
			get { return m_AttributeValue is IAttributeStructureValue; }
		}

		public bool IsStructureList
		{
			get { return m_AttributeValue is IAttributeListValueStructure; }
		}

		public bool IsBynaryData
		{
			get { return m_AttributeValue.Attribute.IsBinary; }
		}

		/// <summary>
		/// Несколько значений из списка возможных
		/// </summary>
		public bool IsMultiList
		{
			get { return IsMultiValues && m_AttributeValue.Attribute.HasPossibleValues; }
		}

		public bool IsStringMultiValues
		{
			get { return IsMultiValues && !m_AttributeValue.Attribute.HasPossibleValues && m_AttributeValue.Attribute.IsString; }
		}

		public bool IsNumberMultiValues
		{
			get { return IsMultiValues && !m_AttributeValue.Attribute.HasPossibleValues && m_AttributeValue.Attribute.IsNumber; }
		}

		public bool IsDateMultiValues
		{
			get { return IsMultiValues && !m_AttributeValue.Attribute.HasPossibleValues && m_AttributeValue.Attribute.IsDate; }
		}

		private bool IsMultiValues
		{
			get
			{
				IAttribute attribute = m_AttributeValue.Attribute;
				// Common precondition of the multi-value kinds below: several values allowed, not
				// binary and not a list of structures. A multi-value string attribute without
				// possible values makes only IsStringMultiValues true; with possible values only
				// IsMultiList is true.
				return !attribute.IsOnlyOneValue && !attribute.IsBinary && !IsStructureList;
			}
		}

		/// <summary>
		/// Вложенные значения по порядку сортировки атрибутов
		/// </summary>
		public AttributeValueViewModelCollection ChildItems
		{
			get
			{
				if (m_ChildItems == null)
				{
					m_ChildItems = new AttributeValueViewModelCollection();
					if (m_AttributeValue.HasAttributeValues)
					{
						// OrderBy is stable, so values with equal SortOrderNumber keep their
						// original order. The collection is built once and does not follow later
						// changes to AttributeValues, apart from items added through AddNewItem.
						foreach (IAttributeValue av in m_AttributeValue.AttributeValues.OrderBy(item => item.Attribute.SortOrderNumber))
						{
							m_ChildItems.Add(CreateChild(av));
						}
					}
				}

				return m_ChildItems;
			}
		}

		/// <summary>
		/// Вложенные значения показываются отдельными строками (плоский режим)
		/// </summary>
		public void SetEmptyChildItems()
		{
			// A non-null empty collection stops the lazy getter from building children, so this
			// must be called before ChildItems is first read for the children to stay hidden.
			m_ChildItems = new AttributeValueViewModelCollection();
		}

		/// <summary>
		/// Добавить элемент в список значений
		/// </summary>
		public ICommand AddNewItemCommand
		{
			get
			{
				if (m_AddNewItemCommand == null)
				{
					// Enabled only for list values that are not read-only under the combined
					// IsReadOnly rule.
					m_AddNewItemCommand = new RDelegateCommand(AddNewItem, () => m_AttributeValue is IAttributeListValue && !IsReadOnly);
				}

				return m_AddNewItemCommand;
			}
		}

		private void AddNewItem()
		{
			// The cast relies on the value being an IAttributeListValue, which is the command's
			// CanExecute condition.
			IAttributeListValue list = (IAttributeListValue)m_AttributeValue;

			// The items are read before the list grows, so the new item is added once.
			AttributeValueViewModelCollection items = ChildItems;
			AttributeValueViewModel newItem = CreateChild(list.AddNewItem());
			items.Add(newItem);

			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			Action<AttributeValueViewModel, AttributeValueViewModel> handler = AddNewItemEvent;
			if (handler != null)
			{
				handler(this, newItem);
			}
		}

		/// <summary>
		/// Значения, имя которых содержит строку (без учёта регистра), среди этого и вложенных
		/// </summary>
		public ICollection<AttributeValueViewModel> GetAttributeValueViewModelsByFilter(string filter)
		{
			List<AttributeValueViewModel> result = new List<AttributeValueViewModel>();
			string name = Name;
			// Case-insensitive match under the current culture: filter "nam" finds "Name". A null
			// filter makes IndexOf throw.
			if (name != null && name.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
				result.Add(this);
			}

			// Reading ChildItems builds the children if needed, so a search creates the view
			// models of the whole subtree it walks.
			result.AddRange(ChildItems.GetAttributeValueViewModelsByFilter(filter));
			return result;
		}

		public void Dispose()
		{
			// Detaching here is what lets the view model be released while the wrapped value lives
			// on.
			m_AttributeValue.PropertyChanged -= AttributeValue_PropertyChanged;
			if (m_ChildItems != null)
			{
				m_ChildItems.Dispose();
			}
		}

		private AttributeValueViewModel CreateChild(IAttributeValue attributeValue)
		{
			AttributeValueViewModel child = new AttributeValueViewModel(attributeValue, m_AttributeValueViewer);
			// Parent and read-only flag are set directly on the new child, so it inherits the
			// state of this node at creation time.
			child.m_Parent = this;
			child.m_IsReadOnly = m_IsReadOnly;
			return child;
		}

		private void AttributeValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Deleted")
			{
				RaisePropertyChanged("Deleted");
			}
			else if (e.PropertyName == "IsVisible")
			{
				RaisePropertyChanged("IsVisible");
				// Visibility is derived from IsVisible, so both are raised to keep bindings of
				// either in step.
				RaisePropertyChanged("Visibility");
			}
			else if (e.PropertyName == "IsReadOnly")
			{
				RaisePropertyChanged("IsReadOnly");
			}
		}
	}
}
