/*
 * Holds a memorial order template that is loaded through the SUMMARY_ORDER.GetTypicalMemorialOrder
 * procedure, with the template ID as its input. VirtLoad maps one result row onto the fields and
 * turns database nulls into 0, an empty string or a missing template. Every public getter calls
 * CheckLoad before returning its field. Setters store the value and raise a notification for the
 * property plus a general "Changed" one, except ObjectTypeID, which raises only its own.
 */
using System;
using System.Data.Common;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.Financial;
using System.Linq.Expressions;

namespace QUARATOR.Business.Payment
{
	/// <summary>
	///  Шаблон документа
	/// </summary>
	[
	RLoadProcedure("SUMMARY_ORDER.GetTypicalMemorialOrder"),
	RSavedClassProperty("p_nSVTP", "", "ID", LoadOraType = DbParameterType.Integer, LoadDirection = ParameterDirection.Input),
	RSavedClassProperty("T77SVNM", "", "Name")
	]
	public class RTypicalMemorialOrder : RBaseViewObject
	{
		/// <summary>
		/// Ссылка на Типовую операцию главной книги
		/// </summary>
		private decimal nTypicalOperationDocID;
		private long nObjectTypeID;
		private string sPrintForm;
		private ITemplate objAssigmentTemplate;	// Шаблон назначения платежа
		private ITemplate objNumberTemplate;		// Шаблон номера документа

		#region Constructor
		public RTypicalMemorialOrder() : base() { }
		public RTypicalMemorialOrder(decimal id) : base(id, string.Empty) { }
		#endregion

		/// <summary>
		/// Тип мемориального ордера по умолчанию 18 - ПВ
		/// </summary>
		public static decimal DefaultMemorialTypeID
		{
			get
			{
				return 18;
			}
		}
		/// <summary>
		/// Ссылка на Типовую операцию главной книги
		/// </summary>
		public decimal TypicalOperationDocID
		{
			get
			{
				CheckLoad();
				return nTypicalOperationDocID;
			}
			set
			{
				nTypicalOperationDocID = value;
				NotifyPropertyChanged("TypicalOperationDocID");
				NotifyPropertyChanged("Changed");
			}
		}

        public long ObjectTypeID
        {
            get
            {
                CheckLoad();
                return nObjectTypeID;
            }
            set
            {
                nObjectTypeID = value; NotifyPropertyChanged<long>(() => ObjectTypeID);
            }
        }

		/// <summary>
		/// Форма печати
		/// </summary>
		public string PrintForm
		{
			get
			{
				CheckLoad();
				return sPrintForm;
			}
			set
			{
				sPrintForm = value;
				NotifyPropertyChanged("PrintForm");
				NotifyPropertyChanged("Changed");
			}
		}
		/// <summary>
		/// Шаблон назначения платежа
		/// </summary>
		public ITemplate AssigmentTemplate
		{
			get
			{
				CheckLoad();
				return objAssigmentTemplate;
			}
			set
			{
				objAssigmentTemplate = value;
				NotifyPropertyChanged("AssigmentTmeplate");
				NotifyPropertyChanged("Changed");
			}
		}
		/// <summary>
		/// Шаблон номера докумена
		/// </summary>
		public ITemplate NumberTemplate
		{
			get
			{
				CheckLoad();
				return objNumberTemplate;
			}
			set
			{
				objNumberTemplate = value;
				NotifyPropertyChanged("NumberTemplate");
				NotifyPropertyChanged("Changed");
			}
		}	

		/// <summary>
		/// Fields are assigned directly rather than through the setters, so reading a row raises
		/// none of their change notifications. SetLoadValues runs last, after every column has been
		/// read.
		/// </summary>
		protected override void VirtLoad(IDataRecord reader)
		{
			SetID(Convert.ToDecimal(reader["T77SVTP"]));
			Name = Convert.ToString(reader["T77SVNM"]);
			object o = reader["T77FHTP"];
			// A null T77FHTP becomes 0, so callers see 0 both for a null column and for a stored
			// zero.
			nTypicalOperationDocID = o == DBNull.Value ? 0 : Convert.ToDecimal(o);
			o = reader["T77MBST"];
			nObjectTypeID = o == DBNull.Value ? 0 : Convert.ToInt64(o);
			o = reader["T77DCFC"];
			sPrintForm = o == DBNull.Value ? string.Empty : Convert.ToString(o);
			o = reader["T77ASTT"];
			// A null template column leaves the field untouched, so the property keeps what it
			// held before, which is null on a fresh object. A non-null column, even empty text,
			// creates a new RTemplate.
			if (o != DBNull.Value)
			{
				objAssigmentTemplate = new RTemplate();
				objAssigmentTemplate.Template = Convert.ToString(o);
			}
			o = reader["T77SVTT"];
			if (o != DBNull.Value)
			{
				objNumberTemplate = new RTemplate();
				objNumberTemplate.Template = Convert.ToString(o);
			}
			SetLoadValues();
		}
	}
}
