/*
 * Holds one object's audit setting as a row saved through AUDIT_OBJECTS.SaveAuditPlace. Each
 * RSavedProperty pairs a field with its result column and, where one is given, a save parameter.
 * The mapped getters call CheckLoad first. The display name falls back to the object that the
 * business object factory returns for ID and TypeID.
 */
using System.Windows;
using System.Windows.Markup;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Localization;
using QUARATOR.DataAccess;
using QUARATOR.Interfaces;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
	[RSavedProcedure("AUDIT_OBJECTS.SaveAuditPlace", ThisOnly = true)]
    [RLoadProcedure("EMPTY")]
	public class RAuditablePlaceWithFlag : RBaseObject
	{
		#region Constructors
		public RAuditablePlaceWithFlag()
		{
		}
		#endregion

		private decimal m_ID;
		[RSavedPropertyAttribute("OBJECT_ID", "p_PlaceID")]
		public decimal ID
		{
			get
			{
				this.CheckLoad();
				return m_ID;
			}
			set
			{
				m_ID = value;
			}
		}
		
		private long m_TypeID;
		[RSavedPropertyAttribute("TYPE_ID", "p_PlaceTypeID")]
		public long TypeID
		{
			get
			{
				this.CheckLoad();
				return m_TypeID;
			}
			set
			{
				m_TypeID = value;
			}
		}

		private string m_State;
		[RSavedPropertyAttribute("STATE", "")]
		public string State
		{
			get
			{
				this.CheckLoad();
				return this.m_State;
			}
			set
			{
				m_State = value;
			}
		}

		public AuditablePlacesTypes AuditType
		{
			get { return (AuditablePlacesTypes)this.TypeID; }
			set { this.TypeID = (int)value; }
		}

		private string m_Name;
		[RSavedPropertyAttribute("OBJECT_NAME", "p_AuditName")]
		public string Name
		{
			get
			{
				this.CheckLoad();
				// An empty stored name is replaced by the looked-up object's name and then kept.
				// Because AuditablePlaceObject is also cached, the factory lookup happens at most
				// once per item.
				if (this.m_Name == null || this.m_Name == string.Empty)
				{
					this.m_Name = this.AuditablePlaceObject.Name;
				}
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		private decimal m_IsAuditable;
		[RSavedPropertyAttribute("FLAG", "p_AuditFlag")]
		public decimal DecIsAuditable
		{
			get
			{
				this.CheckLoad();
				return m_IsAuditable;
			}
			set
			{
				m_IsAuditable = value;
			}
		}

		/// <summary>
		/// Maps the stored FLAG decimal: 1 reads as true and any other value as false. Writing
		/// stores 1 or 0 straight into the field, without CheckLoad.
		/// </summary>
		public bool IsAuditable
		{
			get { return this.m_IsAuditable == 1; }
			set { this.m_IsAuditable = (value ? 1 : 0); }
		}

		private IObject m_AuditablePlaceObject;
		public IObject AuditablePlaceObject
		{
			get
			{
				if (this.m_AuditablePlaceObject == null)
				{
					this.m_AuditablePlaceObject = RBusinessObjectFactory.Current.GetObject(ID, TypeID);
				}
				return this.m_AuditablePlaceObject;
			}
		}

		private string m_ShortName;
		[RSavedPropertyAttribute("SHORT_NAME", "")]
		public string ShortName
		{
			get
			{
				this.CheckLoad();
				return this.m_ShortName;
			}
			set
			{
				m_ShortName = value;
			}
		}

		public bool IsReport
		{
			// Uses the same type ID 616 that the view model's IsReportsFiltered and the
			// collection's Load single out.
			get { return this.TypeID == 616; }
		}
	}
}
