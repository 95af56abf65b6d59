/*
 * Adds four application-group variables, three numeric identifiers and one date, to the variable
 * list that the base condition builder provides. Each variable is a static VariableDescription
 * created on the first read of its property and then reused, so every call to
 * VirtGetAvailableVariables appends the same four instances.
 */
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.ValidationRule;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.TypeManager
{
	/// <summary>
	/// Помощник предмета получения доступных переменных в построителе условий с коллекцией переменных описывающих общие понятия системы в том числе и "Приложение"
	/// </summary>
	public class EnvironmentConditionBuilderDataProviderHelper:RBaseConditionBuilderDataProviderHelper
	{
		/// <summary>
		/// Null until OFID is first read; from then on all callers share the instance stored here.
		/// </summary>
		private static VariableDescription g_OFID;
		private static VariableDescription OFID
		{
			get
			{
				if (g_OFID == null)
				{
					g_OFID = new VariableDescription();
					// IDs are fixed constants here: OFID 1, EMID 2, OWID 3, ODDT 4.
					g_OFID.ID = new decimal(1);
					g_OFID.Name = "OFID";
					g_OFID.GroupName = "Приложение";
					g_OFID.Description = "Идентификатор рабочего места";
					// The domain is fetched from RDomainPull once, at first access; later reads
					// return the stored description unchanged.
					g_OFID.Domain = RDomainPull.NumberDomain;
				}
				return g_OFID;
			}
		}

		private static VariableDescription g_EMID;
		private static VariableDescription EMID
		{
			get
			{
				if (g_EMID == null)
				{
					g_EMID = new VariableDescription();
					g_EMID.ID = new decimal(2);
					g_EMID.Name = "EMID";
					g_EMID.GroupName = "Приложение";
					g_EMID.Description = "Идентификатор операциониста";
					g_EMID.Domain = RDomainPull.NumberDomain;
				}
				return g_EMID;
			}
		}

		/// <summary>
		/// Переменная описывающая подразделение
		/// </summary>
		private static VariableDescription g_OWID;
		private static VariableDescription OWID
		{
			get
			{
				if (g_OWID == null)
				{
					g_OWID = new VariableDescription();
					g_OWID.ID = new decimal(3);
					g_OWID.Name = "OWID";
					g_OWID.GroupName = "Приложение";
					g_OWID.Description = "Идентификатор подразделения";
					g_OWID.Domain = RDomainPull.NumberDomain;
				}
				return g_OWID;
			}
		}

		/// <summary>
		/// Переменная описывающая опердень рабочего места
		/// </summary>
		private static VariableDescription g_ODDT;
		private static VariableDescription ODDT
		{
			get
			{
				if (g_ODDT == null)
				{
					g_ODDT = new VariableDescription();
					g_ODDT.ID = new decimal(4);
					g_ODDT.Name = "ODDT";
					g_ODDT.GroupName = "Приложение";
					g_ODDT.Description = "Опердень рабочего места";
					// Only ODDT uses the date domain; the other three are numeric.
					g_ODDT.Domain = RDomainPull.DateDomain;
				}
				return g_ODDT;
			}
		}

		/// <summary>
		/// Определяет доступные переменные для построителя условий
		/// </summary>
		/// <returns>Коллекция доступных переменных</returns>
		protected override ICollection<IVariableDescription> VirtGetAvailableVariables()
		{
			// The base collection is extended in place and returned, so the base variables come
			// first and these four follow in this order.
			ICollection<IVariableDescription> list = base.VirtGetAvailableVariables();
			//переменные приложения
			list.Add(OFID);
			list.Add(EMID);
			list.Add(OWID);
			list.Add(ODDT);
			return list;
		}
	}
}
