/*
 * Describes one member pair of a typical link and turns that description into concrete object
 * links. The pair holds, for each side, the object type, flags, role, adjacent-selection filter
 * text and adjacent text, plus a link state. Getters call CheckLoad before reading their fields.
 * Values are written back through the nested service adapter, which both VirtSave and VirtDelete
 * execute. Each side's filter string is the shared state behind its find-operation and find-report
 * properties: the cached objects are cleared whenever the filter changes and are rebuilt from it
 * on read through GetMemberFindOperationID. Imported or merged members are matched to local rows
 * by Guid before saving.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;

using QUARATOR.Collection;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.XPathHelpers;
using QUARATOR.Business.Classes.MetadataPackage__PKG_METADATA;
using QUARATOR.Business.Core.Security;
using QUARATOR.Business.TypeManager.Core.Security;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager.QueryService;
using QUARATOR.Business.TypeManager.TypicalOperationEquipement.TypicalOperationRole.EndDay;
using QUARATOR.Business.TypeManager.TypicalObjectMenu;
using QUARATOR.Common;
using QUARATOR.Common.Search;
using QUARATOR.ConnectionSQL;
using QUARATOR.Core;
using QUARATOR.Mapper;
using QUARATOR.TypeManager;
using QUARATOR.TypicalControls.Lookup.LookupList;
using QUARATOR.Unity.Core;

#endregion using

namespace QUARATOR.Business.TypeManager
{
	/// <summary>
	/// Loading runs the named procedure with ID bound to p_nOBID as an Int64 input.
	/// </summary>
	[RLoadProcedure("OBJECT_LINK.TypicalLinkMember_GetCRS")]
	[RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Int64, LoadDirection = ParameterDirection.Input)]
	public class RTypicalLinkMember : RTypicalObject, ITypicalLinkMember
	{
		/// <summary>
		/// Link ID kept for when the link object itself is not loaded; TypicalLinkID and
		/// TypicalLink keep the two consistent.
		/// </summary>
		private decimal _typicalLinkID;
		private ITypicalLink _typicalLink;
		#region  И м я   п о л я :    TypicalLinkID;
 
		[XmlIgnore]
		[RSavedProperty("c02ltyp", "p_nLTYP")]
		decimal TypicalLinkID
		{
			get
			{
				CheckLoad();
				// A loaded link wins over the stored ID, so a member built with the RTypicalLink
				// constructor reports that link's ID even though _typicalLinkID was never set.
				return _typicalLink != null ? _typicalLink.ID : _typicalLinkID ;
			}
			set
			{
				_typicalLinkID = value;
				// A cached link with a different ID is dropped so the next TypicalLink read
				// reloads it by the new ID; an equal ID keeps the loaded object.
				if (_typicalLink != null && _typicalLink.ID !=_typicalLinkID)
				{
					_typicalLink = null;
				}
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    TypicalLink;
 
		public ITypicalLink TypicalLink
		{
			get
			{
				// Loaded on first read from TypicalLinkID, then reused until the ID setter or this
				// setter replaces it.
				if (_typicalLink == null)
				{
					_typicalLink = RTypicalLink.GetTypicalLink(TypicalLinkID);
				}
				return _typicalLink;
			}
			set
			{
				if (_typicalLink != value)
				{
					_typicalLink = value;
					// Clearing the link also resets the ID to 0, so TypicalLinkID reads 0
					// afterwards.
					_typicalLinkID = _typicalLink != null ? _typicalLink.ID : 0;
					NotifyPropertyChanged("TypicalLink");
				}
			}
		}
		#endregion
		private long nPrimaryMemberTypeID;
		#region  И м я   п о л я :    nPrimaryMemberTypeID;
 

		[RSavedProperty("c02owst","p_nOWST")]
		public long PrimaryMemberTypeID
		{
			get
			{
				CheckLoad();
				return nPrimaryMemberTypeID;
			}
			internal set
			{
				nPrimaryMemberTypeID = value;
				NotifyPropertyChanged<long>(()=>PrimaryMemberTypeID);
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    PrimaryMemberType;
 
		public IStandardCollectionItem PrimaryMemberType
		{
			get
			{
				IStandardCollectionItem result = null;
				// Zero means no type; the metadata type is looked up again on each read rather
				// than cached.
				if (PrimaryMemberTypeID != 0)
				{
					var objType = RTypePull.GetMetadataType(PrimaryMemberTypeID);
					result = (IStandardCollectionItem)objType;
				}
				return result;
			}
			set
			{
				if (value != null)
				{
					// Setting goes through PrimaryMemberTypeID, which raises its own notification,
					// and then this property is announced too; null stores 0.
					PrimaryMemberTypeID = value.ID;
				}
				else
				{
					PrimaryMemberTypeID = 0;
				}

				NotifyPropertyChanged(()=>PrimaryMemberType);
			}
		}
		#endregion
		private string sPrimaryMemberFlags;
		#region  И м я   п о л я :    owner_flags_;

		[RSavedProperty("c02oflg", "p_sOFLG")]
		public string PrimaryMemberFlags
		{
			get
			{
				CheckLoad();
				// Null is normalized to empty and kept, so later reads and the save adapter never
				// get null from this getter.
				if (sPrimaryMemberFlags == null)
				{
					sPrimaryMemberFlags = string.Empty;
				}
				return sPrimaryMemberFlags;
			}
			set
			{
				sPrimaryMemberFlags = value;
			}
		}
		#endregion
		private string m_sPrimaryMemberAdjacentFilter;
		#region  И м я   п о л я :    PrimaryMemberAdjacentFilter;
 
		[RSavedProperty("c02odoc")]
		public string PrimaryMemberAdjacentFilter
		{
			get
			{
				CheckLoad();
				return m_sPrimaryMemberAdjacentFilter;
			}
			set
			{
				// Null is stored as empty. Both cached lookups are dropped because they were
				// derived from the old filter text; the next read of FindPrimaryMemberOperation or
				// FindPrimaryMemberReport rebuilds them.
				m_sPrimaryMemberAdjacentFilter = value ?? string.Empty;
				_findPrimaryMemberOperation = null;
				_findPrimaryMemberReport = null;
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    FindPrimaryMemberOperation;
 
		ITypicalOperation _findPrimaryMemberOperation;
		public ITypicalOperation FindPrimaryMemberOperation
		{
			get
			{
				// Resolved only when nothing is cached and the filter has text. The parameter list
				// filled by the parse is discarded here. For "OPERATION:42:MODE=ABC" the ID is 42;
				// for any REPORT filter it is 1154. A malformed filter still throws, because the
				// parse sits outside the try.
				if (_findPrimaryMemberOperation == null && !string.IsNullOrWhiteSpace(PrimaryMemberAdjacentFilter))
				{
					var parameters = new RNamedNullableValueList();
					var id = this.GetMemberFindOperationID(PrimaryMemberAdjacentFilter, parameters);
					if (id != null)
					{
						try
						{
							// Any failure to fetch the operation is recorded as an error against
							// PrimaryMemberAdjacentFilter instead of being thrown, and the
							// property then returns null.
							_findPrimaryMemberOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation((long)id.Value);
						}
						catch (Exception)
						{
							AddError("PrimaryMemberAdjacentFilter","Не найдена операция для выбора Главного члена " + id );
						}
					}
				}
				return _findPrimaryMemberOperation;
			}
			set
			{
				if (value == null)
				{
					// Clearing writes null, which the filter setter stores as empty text.
					PrimaryMemberAdjacentFilter = null;
					_findPrimaryMemberOperation = null;
					_findPrimaryMemberReport = null;
				}
				else
				{
					// The ID setter rewrites the filter, and the filter setter clears this cache,
					// so the object can only be cached after that call.
					FindPrimaryMemberOperationID = value.ID;
					_findPrimaryMemberOperation = value;
				}

			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    FindPrimaryMemberOperationID;
 
		internal decimal? FindPrimaryMemberOperationID
		{
			get
			{
				// Read from the cached operation first, otherwise from the second segment of an
				// OPERATION filter: "OPERATION:42:X" gives 42. REPORT or empty filters give null.
				if (_findPrimaryMemberOperation != null)
				{
					return _findPrimaryMemberOperation.ID;
				}
				else if (!string.IsNullOrEmpty(PrimaryMemberAdjacentFilter))
				{
					var m = PrimaryMemberAdjacentFilter.Split(':');
					if (m.Length > 1 && m[0] == "OPERATION")
					{
						// Convert.ToDecimal throws if that segment is not a number.
						return Convert.ToDecimal(m[1]);
					}
				}
				return null;
			}
			set
			{
				_findPrimaryMemberOperation = null;
				var refPath = String.Empty;
				if (!string.IsNullOrEmpty(PrimaryMemberAdjacentFilter))
				{
					var m = PrimaryMemberAdjacentFilter.Split(':');

					// Only the third segment of an existing OPERATION filter is carried over; with
					// a REPORT filter or none it starts empty. Example: filter
					// "OPERATION:42:MODE=ABC" and value 7 gives "OPERATION:7:MODE=ABC".
					if (m.Length > 2 && m[0] == "OPERATION")
					{
						refPath = m[2];
					}
				}
				PrimaryMemberAdjacentFilter =
					String.Concat("OPERATION:", value, ":", refPath);
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    FindPrimaryMemberReport;
 
		IReport _findPrimaryMemberReport;
		public IReport FindPrimaryMemberReport
		{
			get
			{
				// Applies only when the filter resolves to operation 1154, the value
				// GetMemberFindOperationID returns for REPORT filters, and a short name is
				// present. In that case the report is fetched again on every read; otherwise
				// whatever is cached is returned.
				if (FindPrimaryMemberOperation != null && FindPrimaryMemberOperation.ID == 1154 && !string.IsNullOrEmpty(PrimaryMemberReportShortName))
				{
					try
					{
						IReportHelper srv = ServiceLocator.Instance.Resolve<IReportHelper>();
						_findPrimaryMemberReport = srv.GetReport(PrimaryMemberReportShortName);
					}
					catch (RReportNotFoundException)
					{
						// Only RReportNotFoundException is turned into an error here; other
						// failures from the service locator or report helper propagate.
						AddError("PrimaryPrimaryAdjacentFilter", "Не найден отчет для выбора первого члена " + PrimaryMemberReportShortName);
					}
				}
				return _findPrimaryMemberReport;
			}
			set
			{
				if (value == null)
				{
					PrimaryMemberAdjacentFilter = null;
					_findPrimaryMemberOperation = null;
					_findPrimaryMemberReport = null;
				}
				else
				{
					// Same order as the operation setter: the short-name setter rewrites the
					// filter and clears the cache, then the report is cached.
					PrimaryMemberReportShortName = value.ShortName;
					_findPrimaryMemberReport = value;
				}
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    PrimaryMemberReportShortName;
 
		internal string PrimaryMemberReportShortName
		{
			get
			{
				if (_findPrimaryMemberReport != null)
				{
					return _findPrimaryMemberReport.ShortName;
				}
				// Without a cached report, the name is the second segment of a REPORT filter:
				// "REPORT:R1:X" gives "R1", and an OPERATION filter gives null.
				var m = PrimaryMemberAdjacentFilter.Split(':');
				if (m.Length > 1 && m[0] == "REPORT")
				{
					return m[1];
				}
				return null;
			}
			set
			{
				_findPrimaryMemberReport = null;
				// A null name only drops the cached report and leaves the filter text unchanged.
				if (value != null)
				{
					var refPath = String.Empty;
					if (!string.IsNullOrEmpty(PrimaryMemberAdjacentFilter))
					{
						var m = PrimaryMemberAdjacentFilter.Split(':');
						// As with operations, only the third segment of an existing REPORT filter
						// is kept: "REPORT:R1:X" with value "R2" becomes "REPORT:R2:X".
						if (m.Length > 2 && m[0] == "REPORT")
						{
							refPath = m[2];
						}
					}
					PrimaryMemberAdjacentFilter =
						String.Concat("REPORT:", value, ":", refPath);
				}
			}
		}
		#endregion
		private long nSecondaryMemberTypeID;
		#region  И м я   п о л я :    nSecondaryMemberTypeID;
 
		[RSavedProperty("c02mbst", "p_nMBST")]
		public long SecondaryMemberTypeID
		{
			get
			{
				CheckLoad();
				return nSecondaryMemberTypeID;
			}
			internal set
			{
				nSecondaryMemberTypeID = value;
				NotifyPropertyChanged<long>(()=>SecondaryMemberTypeID);
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    SecondaryMemberType;
 
		public IStandardCollectionItem SecondaryMemberType
		{
			get
			{
				IStandardCollectionItem result = null;
				// Zero means no type; like the primary side, the type is looked up on every read.
				if (SecondaryMemberTypeID != 0)
				{
					var objType = RTypePull.GetMetadataType(SecondaryMemberTypeID);
					result = (IStandardCollectionItem)objType;
				}
				return result;
			}
			set
			{
				if (value != null)
				{
					SecondaryMemberTypeID = value.ID;
				}
				else
				{
					SecondaryMemberTypeID = 0;
				}

				NotifyPropertyChanged(()=>SecondaryMemberType);
			}
		}
		#endregion
		private string sSecondaryMemberFlags;
		#region  И м я   п о л я :    member_flags_;

		[RSavedProperty("c02mflg", "p_sMFLG")]
		public string SecondaryMemberFlags
		{
			get
			{
				CheckLoad();
				if (sSecondaryMemberFlags == null)
				{
					sSecondaryMemberFlags = string.Empty;
				}
				return sSecondaryMemberFlags;
			}
			set
			{
				sSecondaryMemberFlags = value;
			}
		}
		#endregion
		private string m_sSecondaryMemberAdjacentFilter;
		#region  И м я   п о л я :    SecondaryMemberAdjacentFilter;
 
		[RSavedProperty("c02mdoc")]
		public string SecondaryMemberAdjacentFilter
		{
			get
			{
				CheckLoad();
				return m_sSecondaryMemberAdjacentFilter;
			}
			set
			{
				// Dropping both caches here makes the secondary find properties rebuild from the
				// new text, as on the primary side.
				m_sSecondaryMemberAdjacentFilter = value ?? string.Empty;
				_findSecondaryMemberOperation = null;
				_findSecondaryMemberReport = null;
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    FindSecondaryMemberOperation;
 
		ITypicalOperation _findSecondaryMemberOperation;
		public ITypicalOperation FindSecondaryMemberOperation
		{
			get
			{
				// Same resolution as FindPrimaryMemberOperation, using the secondary filter and
				// reporting errors against SecondaryMemberAdjacentFilter.
				if (_findSecondaryMemberOperation == null && !string.IsNullOrWhiteSpace(SecondaryMemberAdjacentFilter))
				{
					var parameters = new RNamedNullableValueList();
					var id = this.GetMemberFindOperationID(SecondaryMemberAdjacentFilter, parameters);
					if (id != null)
					{
						try
						{
							_findSecondaryMemberOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation((long)id.Value);
						}
						catch (Exception )
						{
							AddError("SecondaryMemberAdjacentFilter", "Не найдена операция для выбора второго члена " + id );
						}
					}
				}
				return _findSecondaryMemberOperation;
			}
			set
			{
				if (value == null)
				{
					SecondaryMemberAdjacentFilter = null;
					_findSecondaryMemberOperation = null;
					_findSecondaryMemberReport = null;
				}
				else
				{
					// The ID setter resets the cache through the filter setter, so the value is
					// stored only afterwards.
					FindSecondaryMemberOperationID = value.ID;
					_findSecondaryMemberOperation = value;
				}

			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    FindSecondaryMemberOperationID;
 
		internal decimal? FindSecondaryMemberOperationID
		{
			get
			{
				if (_findSecondaryMemberOperation != null)
				{
					return _findSecondaryMemberOperation.ID;
				}
				else if (!string.IsNullOrEmpty(SecondaryMemberAdjacentFilter))
				{
					// Same parsing as FindPrimaryMemberOperationID: the second segment of an
					// OPERATION filter, else null.
					var m = SecondaryMemberAdjacentFilter.Split(':');
					if (m.Length > 1 && m[0] == "OPERATION")
					{
						return Convert.ToDecimal(m[1]);
					}
				}
				return null;
			}
			set
			{
				_findSecondaryMemberOperation = null;
				var refPath = String.Empty;
				if (!string.IsNullOrEmpty(SecondaryMemberAdjacentFilter))
				{
					var m = SecondaryMemberAdjacentFilter.Split(':');

					if (m.Length > 2 && m[0] == "OPERATION")
					{
						refPath = m[2];
					}
				}
				SecondaryMemberAdjacentFilter =
					String.Concat("OPERATION:", value, ":", refPath);

			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    FindSecondaryMemberReport;
 
		IReport _findSecondaryMemberReport;
		public IReport FindSecondaryMemberReport
		{
			get
			{
				// Unlike the primary side, any exception from the report lookup is recorded as an
				// error, not only RReportNotFoundException.
				if (FindSecondaryMemberOperation != null && FindSecondaryMemberOperation.ID == 1154 && !string.IsNullOrEmpty(SecondaryMemberReportShortName))
				{
					try
					{

						IReportHelper srv = ServiceLocator.Instance.Resolve<IReportHelper>();
						_findSecondaryMemberReport = srv.GetReport(SecondaryMemberReportShortName);
					}
					catch (Exception)
					{
						AddError("SecondarySecondaryAdjacentFilter", "Не найден отчет для выбора второго члена " + SecondaryMemberReportShortName);
					}
				}
				return _findSecondaryMemberReport;
			}
			set
			{
				if (value == null)
				{
					SecondaryMemberAdjacentFilter = null;
					_findSecondaryMemberOperation = null;
					_findSecondaryMemberReport = null;
				}
				else
				{
					SecondaryMemberReportShortName = value.ShortName;
					_findSecondaryMemberReport = value;
				}
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    SecondaryMemberReportShortName;
 
		internal string SecondaryMemberReportShortName
		{
			get
			{
				if (_findSecondaryMemberReport != null)
				{
					return _findSecondaryMemberReport.ShortName;
				}

				// Same parsing as PrimaryMemberReportShortName: the second segment of a REPORT
				// filter, else null.
				var m = SecondaryMemberAdjacentFilter.Split(':');
				if (m.Length > 1 && m[0] == "REPORT")
				{
					return m[1];
				}

				return null;
			}
			set
			{
				_findSecondaryMemberReport = null;
				if (value != null)
				{

					var refPath = String.Empty;
					if (!string.IsNullOrEmpty(SecondaryMemberAdjacentFilter))
					{
						var m = SecondaryMemberAdjacentFilter.Split(':');

						// Only the third segment of an existing REPORT filter survives the
						// rewrite.
						if (m.Length > 2 && m[0] == "REPORT")
						{
							refPath = m[2];
						}
					}
					SecondaryMemberAdjacentFilter =
						String.Concat("REPORT:", value, ":", refPath);
				}
			}
		}
		#endregion
		private string sPrimaryMemberAdjacent;
		#region  И м я   п о л я :    PrimaryMemberAdjacent;

		[RSavedProperty("c02odef", "p_sODEF")]		 
		public string PrimaryMemberAdjacent
		{
			get
			{
				CheckLoad();
				// Null is normalized to empty and kept, as with the flag properties.
				if (sPrimaryMemberAdjacent == null)
				{
					sPrimaryMemberAdjacent = string.Empty;
				}
				return sPrimaryMemberAdjacent;
			}
			set
			{
				sPrimaryMemberAdjacent = value;
			}
		}
		#endregion
		private string sSecondaryMemberAdjacent;
		#region  И м я   п о л я :    SecondaryMemberAdjacent;

		[RSavedProperty("c02mdef", "p_sMDEF")]	
		public string SecondaryMemberAdjacent
		{
			get
			{
				CheckLoad();
				if (sSecondaryMemberAdjacent == null)
				{
					sSecondaryMemberAdjacent = string.Empty;
				}
				return sSecondaryMemberAdjacent;
			}
			set
			{
				sSecondaryMemberAdjacent = value;
			}
		}
		#endregion
		private decimal nStateID;
		#region  И м я   п о л я :    StateID;
 
		[RSavedProperty("c02stat", "p_nSTAT")]
		decimal StateID
		{
			get
			{
				CheckLoad();
				return nStateID;
			}
			set
			{
				nStateID = value;
				NotifyPropertyChanged("State");
			}
		}
		#endregion
		#region  И м я   с в о й с т в а :    State;
 
		public RTypicalLinkMemberState State
		{
			get
			{
				// Stored as decimal and cast through int to the enum, so the stored value must fit
				// an int.
				return (RTypicalLinkMemberState)(int)StateID;
			}
			set
			{
				// The enum value is written straight to the field, bypassing the StateID setter;
				// both paths raise the same "State" notification.
				nStateID = (long)value;
				NotifyPropertyChanged("State");
			}
		}
		#endregion
		private decimal nPrimaryMemberRoleId;
		#region  И м я   п о л я :    PrimaryMemberRoleId;
 
		[RSavedProperty("c02owrl", "p_nOWRL")]
		public decimal PrimaryMemberRoleID
		{
			get
			{
				CheckLoad();
				// When the role object is loaded, its ID overrides the stored one, keeping the two
				// in step.
				if (objPrimaryMemberRole != null)
				{
					nPrimaryMemberRoleId = objPrimaryMemberRole.ID;
				}
				return nPrimaryMemberRoleId;
			}
			set
			{
				nPrimaryMemberRoleId = value;
				// A new ID drops the cached role, so PrimaryMemberRole resolves it again from the
				// link's role collection.
				objPrimaryMemberRole = null;
				NotifyPropertyChanged("PrimaryMemberRole");
			}
		}
		#endregion
		ITypicalLinkRole objPrimaryMemberRole;
		#region  И м я   с в о й с т в а :    PrimaryMemberRole;
 
		public ITypicalLinkRole PrimaryMemberRole
		{
			get
			{
				// Looked up lazily only for positive IDs; this reads TypicalLink, which may load
				// the link first.
				if (objPrimaryMemberRole == null && PrimaryMemberRoleID > 0)
				{
					objPrimaryMemberRole = TypicalLink.RoleCollection.FindLinkRole(PrimaryMemberRoleID);
				}
				return objPrimaryMemberRole;
			}
			set
			{
				// Null resets the ID to 0.
				if (objPrimaryMemberRole != value)
				{
					objPrimaryMemberRole = value;
					if (objPrimaryMemberRole != null)
					{
						nPrimaryMemberRoleId = objPrimaryMemberRole.ID;
					}
					else
					{
						nPrimaryMemberRoleId = 0;
					}
					NotifyPropertyChanged("PrimaryMemberRole");
				}
			}
		}
		#endregion
		private decimal nSecondaryMemberRoleId;
		#region  И м я   п о л я :    SecondaryMemberRoleId;
 
		[RSavedProperty("c02mbrl", "p_nMBRL")]
		public decimal SecondaryMemberRoleID
		{
			get
			{
				CheckLoad();
				// When the role object is loaded, its ID overrides the stored one.
				if (objSecondaryMemberRole != null)
				{
					nSecondaryMemberRoleId = objSecondaryMemberRole.ID;
				}
				return nSecondaryMemberRoleId;
			}
			set
			{
				nSecondaryMemberRoleId = value;
				// Dropping the cached role makes SecondaryMemberRole resolve the new ID lazily.
				objSecondaryMemberRole = null;
				NotifyPropertyChanged("SecondaryMemberRole");
			}
		}
		#endregion
		ITypicalLinkRole objSecondaryMemberRole;
		#region  И м я   с в о й с т в а :    SecondaryMemberRole;
 
		public ITypicalLinkRole SecondaryMemberRole
		{
			get
			{
				// Looked up only for positive IDs, through the link's role collection.
				if (objSecondaryMemberRole == null && SecondaryMemberRoleID > 0)
				{
					objSecondaryMemberRole = TypicalLink.RoleCollection.FindLinkRole(SecondaryMemberRoleID);
				}
				return objSecondaryMemberRole;
			}
			set
			{
				if (objSecondaryMemberRole != value)
				{
					objSecondaryMemberRole = value;
					if (objSecondaryMemberRole != null)
					{
						nSecondaryMemberRoleId = objSecondaryMemberRole.ID;
					}
					else
					{
						nSecondaryMemberRoleId = 0;
					}
					NotifyPropertyChanged("SecondaryMemberRole");
				}
			}
		}
		#endregion

	   public RTypicalLinkMember()
		{
			// Every instance gets this fixed TypeID, which VirtSave and VirtAppendToXML pass to
			// the Guid service.
			TypeID = 1208;
		}

		public RTypicalLinkMember(RTypicalLink typicalLink): this()
		{
			// Only the link object is stored; TypicalLinkID then reads its ID through the getter.
			_typicalLink = typicalLink;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// Setting empty filters also clears the cached find operations and reports through the
			// filter setters.
			PrimaryMemberAdjacentFilter = String.Empty;
			SecondaryMemberAdjacentFilter = String.Empty;
		}

		#region  И м я   п о л я :    _needToSave;

		bool _needToSave;
		#endregion

		public IObjectLink GetLink(IObject firstObject, IObject secondObject)
		{
			// Convenience overload: no start or end date, the current user and an empty comment.
			return this.GetLink(firstObject, secondObject, null, null, REnvironment.Current.User, String.Empty);
		}
		#region IObjectLinkType Members
		/// <summary>
		/// Преобразует связь члена связи к обьектам 
		/// </summary>
		/// <param name="firstObject">объект P в соответствии с декларацией LINK</param>
		/// <param name="secondObject">объект C в соответствии с декларацией LINK</param>
		/// <param name="DBEG"></param>
		/// <param name="DEND"></param>
		/// <param name="user"></param> 
		/// <param name="COMM"></param>
		/// <returns></returns>
		public IObjectLink GetLink(IObject firstObject, IObject secondObject, DateTime? DBEG, DateTime? DEND, IUser user, string COMM)
		{
			RObjectLink linkData = null;
			// Types are matched in both orders. The objects keep their argument positions and only
			// the roles follow the types. Example: with primary type 10 and secondary type 20,
			// passing a type-20 object then a type-10 object gives the first object the secondary
			// role. When both sides share one type, the first branch is taken.
			if (PrimaryMemberType.ID == firstObject.TypeID && SecondaryMemberType.ID == secondObject.TypeID)
			{
				linkData = new RObjectLink();
				linkData.Create(this, firstObject, PrimaryMemberRole, secondObject, SecondaryMemberRole, DBEG, DEND, user, COMM, State);
			}
			else if (PrimaryMemberType.ID == secondObject.TypeID && SecondaryMemberType.ID == firstObject.TypeID)
			{
				linkData = new RObjectLink();
				linkData.Create(this, firstObject, SecondaryMemberRole, secondObject, PrimaryMemberRole, DBEG, DEND, user, COMM, State);
			}
			if (linkData == null)
			{
				// Neither order matched; the message lists the given types and the expected pair.
				throw new Exception("Не правильно заданы типы обьектов для создания связи "+"\"" + firstObject.TypeID + "\" , \"" + secondObject.TypeID + "\"" +
					" должны быть " +
					"\"" + PrimaryMemberType.ID + "\" , \"" + SecondaryMemberType.ID + "\"");
			}
			return linkData;
		}

		#endregion

		#region IObjectLinkType Members

		/// <summary>
		/// Определяет тип члена для заданного обьекта
		/// </summary>
		/// <param name="OwnerTypeID"> Тип обьекта принадлежащего члену связи</param>
		/// <returns> Тип члена связи</returns>
		public IStandardCollectionItem GetMemberType(decimal OwnerTypeID)
		{
			// Returns the type on the other side of the pair. With primary 10 and secondary 20,
			// owner 10 yields type 20, owner 20 yields type 10, and anything else gives null. If
			// both sides share one type, the secondary type is returned.
			if ((decimal)PrimaryMemberTypeID == OwnerTypeID)
			{
				return SecondaryMemberType;
			}
			else if ((decimal)SecondaryMemberTypeID == OwnerTypeID)
			{
				return PrimaryMemberType;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Возвращает код операции общемого назначения для поиска сопредлельного обьекта
		/// </summary>
		/// <param name="opdef">Параметр описывающий способ выбора </param>
		/// <param name="param">Дополнительный параметры</param>
		/// <returns></returns>
		public decimal? GetMemberFindOperationID(string opdef, INamedNullableValueList param)
		{
			decimal? result = null;
			// The list is cleared first, so even a null result leaves it empty rather than holding
			// values from a previous call.
			param.Clear();
			if (string.IsNullOrWhiteSpace(opdef))
			{
				return null;
			}

			var mem = opdef.Split(':');
			// Fewer than two colon-separated parts, for example a bare "OPERATION", is a
			// configuration error naming the filter and this member.
			if (mem.Count() < 2)
			{
				throw new RGeneralException(String.Concat("Ошибка настройки выбора объекта \"", opdef, "\" у ", " \"", ToString(), "\""));
			}
			else
			{
				var kind = mem[0];

				var name = mem[1];
				// The optional third part holds ';'-separated settings; anything after a further
				// colon is not read.
				var dat = mem.Count() > 2 ? mem[2].Split(';') : null;

				switch (kind)
				{
					#region OPERATION
					case "OPERATION":
						// decimal.Parse throws for a non-numeric operation segment.
						result = decimal.Parse(name);
						if (dat != null)
						{
							foreach (var p in dat)
							{
								// Each setting is "key=value", and a setting without '=' is
								// skipped. The value is tried as a date first, then as a decimal,
								// and is otherwise kept as text, so any value that parses as a
								// date is stored as DateTime. Example: "OPERATION:42:MODE=ABC"
								// returns 42 with MODE set to the text "ABC".
								var kv = p.Split('=');
								if (kv.Count() > 1)
								{
									DateTime datVal;
									decimal decVal;
									if (DateTime.TryParse(kv[1], out datVal))
									{
										param.Add(kv[0], datVal);
									}
									else if (decimal.TryParse(kv[1], out decVal))
									{
										param.Add(kv[0], decVal);
									}
									else
									{
										param.Add(kv[0], kv[1]);
									}
								}
							}
						}
						break;
					#endregion
					#region REPORT
					case "REPORT":
						// Report filters map to 1154, and their parts go into the list as named
						// values without parsing. Example: "REPORT:R1:X" gives 1154 with the
						// report name "R1", the select-object flag true and the parameter string
						// "X".
						result = 1154;
						((ICollection<INamedNullableValue>)param).Add(new RNamedNullableValue("ИмяОтчета", new StringWrapper(name)));
						((ICollection<INamedNullableValue>)param).Add(new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true)));
						if (mem.Count() > 2)
						{
							((ICollection<INamedNullableValue>)param).Add(new RNamedNullableValue("ПараметрыОтчета", new StringWrapper(mem[2])));
						}
						break;
					#endregion
					default:
						// Any other kind throws.
						throw new Exception(String.Concat("Неизвестный способ выбора объекта: \"", opdef, "\" у ", " \"", ToString(), "\""));
				}
			}
			return result;
		}
		/// <summary>
		/// Возвращает код операции общемого назначения для поиска сопредлельного объекта
		/// </summary>
		/// <param name="ownerTypeId"> Тип обьекта выбираемого члена связи </param>
		/// <param name="param">Дополнительный параметры</param>
		/// <returns></returns>
		public decimal? GetMemberFindOperationID(long ownerTypeId, INamedNullableValueList param)
		{
			string s = null;
			// The filter of the side whose type equals ownerTypeId is used, primary first. With no
			// match the filter is null, and the call returns null after clearing param.
			if (PrimaryMemberTypeID == ownerTypeId)
			{
				s = this.PrimaryMemberAdjacentFilter;
			}
			else if (SecondaryMemberTypeID == ownerTypeId)
			{
				s = this.SecondaryMemberAdjacentFilter;
			}
			return GetMemberFindOperationID(s, param);
		} 

		#endregion

		/// <summary>
		/// Текстовое представление члена связи
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Used in the configuration error messages of GetMemberFindOperationID.
			return string.Concat(ID,
				" LTYP=", TypicalLinkID.ToString(), " Name=", Name, "class RTypicalLinkMember ");
		}

		#region IObjectLinkType Members

		/// <summary>
		/// Objects of any other runtime type, subclasses included, are never equal; without a Guid
		/// or ID match the result falls back to base.Equals.
		/// </summary>
		public override bool SimpleEquals(Object obj)
		{
			var eq = false;
			if (obj != null && GetType() == obj.GetType())
			{
				RTypicalLinkMember v = (RTypicalLinkMember)obj;
				// Equal non-empty Guids or equal non-zero IDs count as the same member.
				if ((!string.IsNullOrEmpty(Guid) && Guid == v.Guid) || (ID != 0 && ID == v.ID))
				{
					eq = true;
				}
				else
				{
					eq = base.Equals(obj);
				}

			}
			return eq;
		}


		/// <summary>
		/// Service adapter whose properties are bound by name to the save service. ID is
		/// input-output, so an ID assigned by the service is available after Execute.
		/// </summary>
		[RServiceName("OBJECT_LINK.Save_TypicalLinkMember", AutoAddErrorParam = true)]
		private class SaveLinkMemberAdapter : RExecServiceAdapter
		{
			#region ID
			/// <summary>
			/// ID
			/// </summary>

			[RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
			public decimal ID
			{
				get;
				private set;
			}
			#endregion

			#region LinkType
			/// <summary>
			/// LinkType
			/// </summary>

			[RServiceProperty("LinkType")]
			public decimal LinkType
			{
				get;
				private set;
			}
			#endregion
			#region OwnerType

			[RServiceProperty("OwnerType")]
			public decimal OwnerType
			{
				get;
				private set;
			}
			#endregion
			#region OwnerFlags

			[RServiceProperty("OwnerFlags")]
			public string OwnerFlags
			{
				get;
				private set;
			}
			#endregion
			#region PrimaryMemberAdjacentFilter

			[RServiceProperty("PrimaryMemberAdjacentFilter")]
			public string PrimaryMemberAdjacentFilter
			{
				get;
				private set;
			}
			#endregion
			#region MemberType

			[RServiceProperty("MemberType")]
			public decimal MemberType
			{
				get;
				private set;
			}
			#endregion
			#region MemberFlags
			[RServiceProperty("MemberFlags")]
			public string MemberFlags
			{
				get;
				private set;
			}
			#endregion
			#region SecondaryMemberAdjacentFilter

			[RServiceProperty("SecondaryMemberAdjacentFilter")]
			public string SecondaryMemberAdjacentFilter
			{
				get;
				private set;
			}
			#endregion

			#region PrimaryMemberAdjacent

			[RServiceProperty("PrimaryMemberAdjacent")]
			public string PrimaryMemberAdjacent
			{
				get;
				private set;
			}
			#endregion

			#region SecondaryMemberAdjacent

			[RServiceProperty("SecondaryMemberAdjacent")]
			public string SecondaryMemberAdjacent
			{
				get;
				private set;
			}
			#endregion
			#region State

			[RServiceProperty("State")]
			public decimal State
			{
				get;
				private set;
			}
			#endregion

			#region MemberRole
			[RServiceProperty("MemberRole")]
			public decimal MemberRole { get; private set; }
			#endregion

			#region OwnerRole
			[RServiceProperty("OwnerRole")]
			public decimal OwnerRole { get; private set; }
			#endregion

			#region New
			[RServiceProperty("New")]
			public bool New
			{
				get;
				private set;
			}
			#endregion
			#region Deleted
			[RServiceProperty("Deleted")]
			public bool Deleted
			{
				get;
				private set;
			}
			#endregion

			public SaveLinkMemberAdapter(RTypicalLinkMember linkMember)
			{

				// Snapshot of the member at construction: the primary side maps to the Owner
				// properties and the secondary side to the Member properties. These getters run
				// CheckLoad, and TypicalLinkID prefers a loaded link.
				ID = linkMember.ID;
				LinkType = linkMember.TypicalLinkID;
				OwnerType = linkMember.PrimaryMemberTypeID;
				OwnerFlags = linkMember.PrimaryMemberFlags;
				PrimaryMemberAdjacentFilter = linkMember.PrimaryMemberAdjacentFilter;
				MemberType = linkMember.SecondaryMemberTypeID;
				MemberFlags = linkMember.SecondaryMemberFlags;
				SecondaryMemberAdjacentFilter = linkMember.SecondaryMemberAdjacentFilter;
				PrimaryMemberAdjacent = linkMember.PrimaryMemberAdjacent;
				SecondaryMemberAdjacent = linkMember.SecondaryMemberAdjacent;
				// The enum goes through short before landing in the decimal property.
				State = (short)linkMember.State;
				MemberRole = linkMember.SecondaryMemberRoleID;
				OwnerRole = linkMember.PrimaryMemberRoleID;
				New = linkMember.New;
				Deleted = linkMember.Deleted;
			}
		}

		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			// Delete uses the same adapter and service as save; the New and Deleted values copied
			// into the adapter set this call apart. The returned ID is written back.
			var adapter = new SaveLinkMemberAdapter(this);
			adapter.Execute();
			SetID(adapter.ID);
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// Imported or merged members carry a Guid that may already map to a local row, so the
			// ID is reconciled before saving.
			if (IsLoadedFromXml || IsMerged)
			{
				var id = ObjectHelper.GuidServ.GetIdByGuid(Guid, TypeID);
				if (id != null)
				{
					// The Guid is known locally, so its ID is adopted and the member is treated as
					// new unless a C02 row with that ID exists. That row must belong to this
					// typical link, or the save stops. Example: Guid mapped to 500 and row 500
					// present under this link gives New false, and the member is saved over row
					// 500.
					New = true;
					ID = id.Value;
                    if (SqlHelper.ExecuteSelectSimpleLong("Select count(*) from C02 where C02obid=:ID", new NamedValue(ID, "ID")) == 1)
                    {
                        var idType = SqlHelper.ExecuteSelectSimpleLong("Select C02LTYP from C02 where C02obid=:ID", new NamedValue(ID, "ID"));
                        if (idType != TypicalLinkID)
                        {
                            throw new Exception("Пара с id =" + ID + " Принадлежит другой типовой связи ID=" + idType);
                        }
                        New = false;
					}

				}
				else
				{
					// The Guid is unknown. If the incoming ID already exists in C02, a fresh ID
					// from GetNextID(IsStandard) is used so that the import is saved as a new row.
					// The Guid is then recorded against the ID that will be saved.
					if (SqlHelper.ExecuteSelectSimpleLong("Select count(*) from C02 where C02obid=:ID", new NamedValue(ID, "ID")) == 1)
					{
						New = true;
						ID = GetNextID(IsStandard);
					}
					ObjectHelper.GuidServ.SaveGuid(Guid, ID, TypeID, pConnection);
				}
			}
			// Built after reconciliation so it carries the final ID and New flag; the ID returned
			// by the service replaces the local one.
			var adapter = new SaveLinkMemberAdapter(this);
			adapter.Execute();
			SetID(adapter.ID);
		}

		#endregion
		#region И М П О Р Т \ Э К С П О Р Т
		protected override XmlNode VirtAppendToXML(XmlNode parent)
		{
			var main = base.VirtAppendToXML(parent);                        
			// A member without a Guid gets the one the Guid service holds for its ID and type, so
			// the export carries the Guid that VirtSave later matches on.
			if (Guid == null) 
				Guid = ObjectHelper.GuidServ.GetGuid(ID, TypeID);

			XMLHelper.SetText(main, "Guid", Guid);
			
			return main;
		}


		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			var l = new List<string> { "New" };
			this.SimpleMerge(source, l, mode);
		}

		protected override void VirtLoadFromXML(XmlNode node)
		{
			base.VirtLoadFromXML(node);
			// Read after the base load so the Guid is available for the matching in VirtSave.
			Guid = XMLHelper.GetValueSafety(node, "Guid");
		}
		#endregion
		#region  И м я   п о л я :    _isStandard;

		bool? _isStandard;
		#endregion

		/// <summary>
		/// Член связи является стандартным. Стандартным является Член связи у которых
		/// не задан стандартно типовой связи,членов связи и сам объект.
		/// </summary>
		public override bool IsStandard
		{
			get
			{
				bool result;
				// A non-standard typical link, or a non-standard role on either side, makes the
				// member non-standard whatever was set explicitly. Reading the roles here may load
				// them and the link.
				if (!TypicalLink.IsStandard)
				{
					result = false;
				}
				else if (PrimaryMemberRole != null && !(((RTypicalLinkRole)PrimaryMemberRole).IsStandard))
				{
					result = false;
				}
				else if (SecondaryMemberRole != null && !(((RTypicalLinkRole)SecondaryMemberRole).IsStandard))
				{
					result = false;
				}
				else if (_isStandard == null)
				{
					// With no explicit value, the result is base.IsStandard or New.
					result = base.IsStandard || New;
				}
				else
				{
					// An explicitly set value is returned as it was set.
					result = _isStandard == true && _isStandard.HasValue;
				}
				return result;
			}
			set
			{
				// The stored value only takes effect when none of the link and role checks above
				// forces false.
				_isStandard = value;
			}
		}
	}
}
