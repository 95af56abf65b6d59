/*
 * Diagram node tied to an IDepartment whose ID is kept in the node's property bag under
 * "DepartmentID". The department is looked up when first read and then cached. Assigning one
 * writes its ID back, renames the node after it and copies its calculated time zone into the
 * inherited TimeZone settings.
 */
using System;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Reglament;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.Reglament
{
	/// <summary>
	/// Уровень блок и т.д.
	/// </summary>
	public class RObjectNode : RReglamentDiagramNode
	{
		private IDepartment m_Department;
		
		public RObjectNode()
		{
			base.Role = NodeRole.OBJECT;
		}

		public IDepartment Department
		{
			get {
				// A stored ID of 0, which is also the default when the property is absent,
				// resolves to RDepartment.Empty instead of a lookup.
				if (m_Department == null) {
					decimal depID = Convert.ToDecimal(GetPropertyValue("DepartmentID", 0));
					if (depID != 0) {
						m_Department = RDepartment.GetDepartment(depID);
					} else {
						m_Department = RDepartment.Empty;
					}
				}
				return m_Department;
			}
			set {
				m_Department = value;
				SetPropertyValue("DepartmentID", (m_Department == null) ? 0 : m_Department.ID);
				NotifyPropertyChanged("Department");
				
				// Assigning null stores ID 0 but leaves Name and the time-zone settings as they
				// were.
				if (m_Department != null) {
					// Устанавливаем имя графа диаграммы
					Name = m_Department.Name;
					
					// Устанавливаем часовой пояс для графа диаграммы
					int? tz = m_Department.CalculatedTimeZone;
					// Without a calculated zone, TimeZone itself is left unchanged and disabled,
					// so CalculatedTimeZone falls back to the node's ancestors.
					if (tz.HasValue) {
						this.TimeZone = tz.Value;
						this.TimeZoneEnabled = true;
					} else {
						this.TimeZoneEnabled = false;
					}
				}
			}
		}
		
		public ITypicalOperation TypicalOperation
		{
			get {
				return RTypicalOperation.GetOperation(1231);
			}
		}
	}
}
