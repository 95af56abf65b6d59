/*
 * Adds query metadata to a token expression: a base type ID, the column names that carry the
 * object ID, object name and type ID, a lazily created list of object pairs, and the parameter
 * metadata collection. Text rendering is inherited unchanged from RTokenExpression. Column-name
 * setters reject null and store the trimmed value.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;

namespace QUARATOR.Collection.Builder
{
	public class CydaLixQueryExpression : RTokenExpression, ISqlQueryExpression, ITokenExpression, IStringExpression
	{
		public long BaseTypeID
		{
			get
			{
				return this.m_nBaseTypeID;
			}
			set
			{
				this.m_nBaseTypeID = value;
			}
		}

		public string ObjectIDColumnName
		{
			get
			{
				// Callers never see null here; an unset column name reads as an empty string.
				return this.m_sObjectIDColumnName ?? string.Empty;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this.m_sObjectIDColumnName = value.Trim();
			}
		}

		public string ObjectNameColumnName
		{
			get
			{
				return this.m_sObjectNameColumnName;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this.m_sObjectNameColumnName = value.Trim();
			}
		}

		public string TypeIDColumnName
		{
			get
			{
				return this.m_sTypeIDColumnName;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this.m_sTypeIDColumnName = value.Trim();
			}
		}

		public List<NamedValue> ObjectPairList
		{
			get
			{
				// The list is created on first access, so the property never returns null and the
				// list is kept across calls.
				if (this._objectPairList == null)
				{
					this._objectPairList = new List<NamedValue>();
				}
				return this._objectPairList;
			}
		}

		public RParameterMetaDataCollection Parameters
		{
			get
			{
				return this.m_Parameters;
			}
		}

		/// <summary>
		/// The interface view exposes the same collection instance as the public property.
		/// </summary>
		IParameterMetaDataCollection ISqlQueryExpression.Parameters
		{
			get
			{
				return this.Parameters;
			}
		}

		public CydaLixQueryExpression(string sql) : base(sql)
		{
			this.m_Parameters = new RParameterMetaDataCollection();
			this.m_sObjectIDColumnName = string.Empty;
			this.m_sTypeIDColumnName = string.Empty;
			this.m_sObjectNameColumnName = string.Empty;
			// Field initializers run before the constructor body, so this assignment overrides the
			// initializer and a new instance starts with base type 0.
			this.m_nBaseTypeID = 0L;
		}

		private long m_nBaseTypeID = 3L;

		private string m_sObjectIDColumnName;

		private string m_sObjectNameColumnName;

		private string m_sTypeIDColumnName;

		private List<NamedValue> _objectPairList;

		private readonly RParameterMetaDataCollection m_Parameters;
	}
}
