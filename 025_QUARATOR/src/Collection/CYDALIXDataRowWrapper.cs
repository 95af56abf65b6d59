/*
 * Wraps one DataRow so bound UI code can read and write its columns by name or by index, see a
 * name/value pair taken from columns the owning collection picks, and read row and column errors.
 * Name-based reads go through GetFieldValue, which falls back to the Name and Value properties
 * when the row is deleted or detached, or when no column matches. Writes store into the row and
 * then raise a change notice for the column written. The owning collection supplies the column
 * names, the source table and the property descriptors, so after Detach clears it those features
 * return empty results or throw. UpdateDataRow replaces all fields at once and notifies both
 * per-field listeners and the collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.Collection
{
	/// <summary>
	/// Provides a custom property binding wrapper for strongly and weakly-typed objects for use in bound GUI applications like WPF, etc.
	/// </summary>
	public class CYDALIXDataRowWrapper : ObservableObject, IBindableNamedValue, IEditableObject, IDataErrorInfo
	{
		#region Private variables 
		/// <summary>
		/// The wrapped row; the constructor guarantees it is non-null.
		/// </summary>
		private DataRow					m_DataRow= null;
		/// <summary>
		/// Owning collection; it is not null-checked on construction and is cleared by Detach.
		/// </summary>
		private CYDALIXCollection			m_Collection= null;
		/// <summary>
		/// Column collection of the row's table, cached once so name lookups in GetFieldValue skip
		/// the Table hop.
		/// </summary>
		private DataColumnCollection	m_DCC;
		#endregion

		#region Constructor
		internal CYDALIXDataRowWrapper(DataRow rowView, CYDALIXCollection collection)
		{
			if (rowView == null)
			{
				throw new ArgumentNullException("rowView");
			}
			m_DataRow = rowView;
			m_Collection = collection;
			m_DCC = m_DataRow.Table.Columns;
		}
			
		#endregion

		/// <summary>
		/// Reading the Default version of a deleted row throws, so deleted rows are read from their
		/// Original version instead.
		/// </summary>
		private DataRowVersion ReadVersion()
		{
			return m_DataRow.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default;
		}

		/// <summary>
		/// After this, Name returns an empty string, Value returns null, setting Value throws
		/// InvalidOperationException and the property list is empty.
		/// </summary>
		internal void Detach()
		{
			this.DisposeEvents();
			m_Collection= null;
		}

		public DataRow Row 
		{ 
			get { return m_DataRow; } 
		}

		/// <summary>
		/// Returns the column's value for live rows; DataColumnCollection returns null for an
		/// unknown name, which routes the lookup to the Name/Value fallback.
		/// </summary>
		private object GetFieldValue(string propertyName) 
		{

            object value = null;
			DataColumn column = null;
            DataRow row = this.m_DataRow;
            DataRowState rowState = row.RowState;
            // Deleted and detached rows skip column access entirely. For example, on a deleted row
            // "Price" yields null while "Value" still returns the original ID.
            if (rowState != DataRowState.Deleted && rowState != DataRowState.Detached)
            {
                column = m_DCC[propertyName];
                if (column != null)
                {
                    value = row[column];
                }
            }
			if (column == null)
            {
				// This match is case-sensitive, unlike the setter's case-insensitive check for
				// "Value".
				if (string.Compare(propertyName, "Name", false) == 0)
				{
					value = this.Name;
				}
				else
				if (string.Compare(propertyName, "Value", false) == 0)
				{
					value = this.Value;
				}
			}

			return value;	
		}

		public object this[string propertyName]
		{
			get
			{
				return this.GetFieldValue(propertyName);
			}
			set
			{
				// Any casing of "value" is routed through the Value property, so the ID column and
				// its null-to-DBNull mapping are used.
				if (string.Compare(propertyName, "Value", true) == 0)
				{
					Value = value;
				}
				else
				{
                    if (Row != null)
                    {
                        DataColumn column = Row.Table.Columns[propertyName];
                        Row[column] = value;
                        RaisePropertyChanged(column.ColumnName);
                    }
				}
			}
		}

        /// <summary>
        /// Values are compared by position against the current fields. For example, if the current
        /// row holds [1, "a"] and the new array is [1, "b"], only the second column's name is
        /// collected and notified.
        /// </summary>
        public void UpdateDataRow(object[] itemArray)
        {
            var DR = m_DataRow;
            if (DR != null)
            {
                var updated = false;
                var index = 0;
                var fieldNames = new List<string>();
                foreach (var i in itemArray)
                {
                    if (!DR.ItemArray[index].Equals(i))
                    {
                        fieldNames.Add(DR.Table.Columns[index].ColumnName);
                        updated = true;
                    }
                    index++;
                }
                if (updated)
                {
                    // The whole array is assigned once, and listeners are notified only
                    // afterwards, so handlers see the new values.
                    DR.ItemArray= itemArray;
                    foreach (var s in fieldNames)
                    {
                        RaisePropertyChanged(s);
                    }
                    // The collection is told once per call and only when at least one field
                    // differed.
                    m_Collection.RaiseRowsUpdated(this);
                }
            }
        }

        /// <summary>
        /// Positional access into the row; the setter notifies using the column's name.
        /// </summary>
        public object this[int index]
        {
            get
            {
                return Row[index];
            }
            set
            {
                DataColumn column = Row.Table.Columns[index];
                Row[column] = value;
                RaisePropertyChanged(column.ColumnName);
            }
        }

		/// <summary>
		/// Compares based on the wrapped data row.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			bool rtn;
            CYDALIXDataRowWrapper objAsWrapper = obj as CYDALIXDataRowWrapper;
            if (objAsWrapper != null)
            {
                // Two wrappers are equal when they wrap the same row, which keeps this consistent
                // with GetHashCode.
                rtn = m_DataRow.Equals(objAsWrapper.m_DataRow);
            }
            else
            {
                rtn = base.Equals(obj);
            }
			return rtn;
		}

		/// <summary>
		/// Computes hash code based on the wrapped data row.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
            return m_DataRow.GetHashCode();
		}

		#region IBindableNamedValue Members

		public string Name
		{
			get
			{
				string rtn= string.Empty;
				// Empty when detached or when no name column is configured; the value is converted
				// to a string from the readable row version.
				if (m_Collection != null && !string.IsNullOrWhiteSpace(m_Collection.ObjectNameColumnName))
				{
					rtn= Convert.ToString(Row[m_Collection.ObjectNameColumnName, ReadVersion()]);
				}
				return rtn;
			}
		}

		public object Value {
			get 
			{
				object rtn = null; 
				if (m_Collection != null && !string.IsNullOrWhiteSpace(m_Collection.ObjectIDColumnName))
				{ 
					rtn = Row[m_Collection.ObjectIDColumnName, ReadVersion()]; 
					// DBNull is turned into null, or into an empty string when the ID column holds
					// strings, so bindings never receive DBNull.
					if (rtn == DBNull.Value)
					{ 
						rtn = null; 
						DataColumn col = m_Collection.SourceTable.Columns[m_Collection.ObjectIDColumnName]; 
						if (col != null && col.DataType == typeof(string))
						{
							rtn = string.Empty;
						}
					}
				}
				return rtn; 
            }
            set
            {
                if (m_Collection != null)
                {
                    DataColumn col = m_Collection.SourceTable.Columns[m_Collection.ObjectIDColumnName];
                    // Null is stored as DBNull, the inverse of the getter's mapping.
                    Row[col] = value == null ? DBNull.Value : value;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                this.RaisePropertyChanged(() => Value);
            }
		}

		#endregion

		#region System.ComponentModel.ICustomTypeDescriptor implementation

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return AttributeCollection.Empty;
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return null;
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return null;
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return new TypeConverter();
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return null;
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return null;
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return null;
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return EventDescriptorCollection.Empty;
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return EventDescriptorCollection.Empty;
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor) this).GetProperties(null);
		}

		/// <summary>
		/// Properties come from the owning collection, so a detached wrapper exposes none.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection rtn = PropertyDescriptorCollection.Empty;
			if (this.m_Collection != null)
			{
				rtn = this.m_Collection.GetPropertiesInternal();
			}
			return rtn;
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}
		#endregion

		#region IEditableObject Members

		/// <summary>
		/// Nothing happens here; CancelEdit and EndEdit act directly on the row's own edit state.
		/// </summary>
		void IEditableObject.BeginEdit()
		{
		}

		void IEditableObject.CancelEdit()
		{
			DataRow DR= this.Row;
			DR.CancelEdit();
		}

		void IEditableObject.EndEdit()
		{
			this.Row.EndEdit();
		}
		#endregion

		#region IDataErrorInfo Members
		string IDataErrorInfo.Error
		{
			get
			{
				return this.Row.RowError;
			}
		}

		string IDataErrorInfo.this[string colName]
		{
			get
			{
				// GetColumnError throws for a column name the table lacks; that case is reported
				// as null, meaning no error.
				try
				{
					return this.Row.GetColumnError(colName);
				}
				catch
				{
				}
				return null;
			}
		}
		#endregion
	}
}
