/*
 * Holds template records and provides three kinds of lists: general templates, loaded once into a
 * static field; individual templates for one agid, held statically until a different agid is
 * requested; and lists filtered by TemplateId, which is exposed as the p_nTEMP service property.
 * GetTemplateForDate picks from an already loaded list the first record whose start and end dates
 * cover a given day, treating a missing bound as open.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Service;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;
using System.Linq;
using QUARATOR.Business.Payment.Service;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Payment
{
	/// <summary>
	/// Коллекция элементов финансового действия RTypicalLegalPaymentTemplate
	/// </summary>
	[RReadCollection("Legal_Payment.Templates_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Linq, ColID = "t49obid")]
	public class RTypicalLegalPaymentTemplateCollection : RObjectCollection<ITypicalLegalPaymentTemplate>, ITypicalLegalPaymentTemplateCollection
	{
		#region ITypicalLegalPaymentTemplateCollection Members

		/// <summary>
		/// Список шаблонов
		/// </summary>
		private static RTypicalLegalPaymentTemplateCollection col_GeneralTempates;

		/// <summary>
		/// Идентификатор, для которого загружены индивидуальные шаблоны
		/// </summary>
		private static decimal d_prevAgid;

		/// <summary>
		/// Список шаблонов
		/// </summary>
		private static RTypicalLegalPaymentTemplateCollection col_individualTemplates;

		/// <summary>
		/// Общие шаблоны
		/// </summary>
		private static RTypicalLegalPaymentTemplateCollection GeneralTemplates
		{
			get
			{
				if (col_GeneralTempates == null)
				{
					col_GeneralTempates = new RTypicalLegalPaymentTemplateCollection();
					col_GeneralTempates.Adapter = new RGetGeneralTypicalLegalPaymentTemplateCollectionService();
					col_GeneralTempates.Load();
				}

				return col_GeneralTempates;
			}
		}

        /// <summary>
        /// Возвращает общие шаблоны
        /// </summary>
        public static RTypicalLegalPaymentTemplateCollection GetGeneralTemplates()
        {
            return GeneralTemplates;
        }

        /// <summary>
        /// Возвращает индивидуальные шаблоны
        /// </summary>
        public static RTypicalLegalPaymentTemplateCollection GetIndividualTemplates(decimal agid)
        {
            // The cached list is reused only when the same agid is requested again. d_prevAgid
            // starts at 0, and the null check keeps a first call with agid 0 from returning
            // nothing.
            if (d_prevAgid == agid && col_individualTemplates != null)
            {
                return col_individualTemplates;
            }

            if (col_individualTemplates != null)
            {
                // The previous list is emptied before it is replaced, so any caller still holding
                // it will see it empty.
                col_individualTemplates.Clear();
            }
                
            col_individualTemplates = new RTypicalLegalPaymentTemplateCollection();
            col_individualTemplates.Adapter = new RGetIndividualTypicalLegalPaymentTemplateCollectionService(agid);
            col_individualTemplates.Load();
            d_prevAgid = agid;
            return col_individualTemplates;
        }

        /// <summary>
        /// Substitutes def for a missing date, so a missing ActualDate or EndDate never excludes a
        /// record.
        /// </summary>
        private DateTime nvl(DateTime? date, DateTime def)
        {
            if (!date.HasValue)
            {
                return def;
            }

            return date.Value;
        }

		public RTypicalLegalPaymentTemplate GetTemplateForDate(DateTime? p_date)
		{
			var date = p_date.HasValue ? p_date.Value : REnvironment.Current.SystemPreferences.DBSysdate;
			// The time of day is dropped so the filter compares calendar days. Example: for day D,
			// a record starting on D with no EndDate matches, because nvl turns the missing end
			// into D and D >= D.
			date = new DateTime(date.Year, date.Month, date.Day);
			// The first match in list order is returned, so overlapping ranges resolve by order.
			// The result is null if nothing matches or if the match is not an
			// RTypicalLegalPaymentTemplate.
			return this.Where(i => nvl(i.ActualDate, date) <= date && nvl(i.EndDate, date) >= date).FirstOrDefault() as RTypicalLegalPaymentTemplate;
		}

        [RServiceProperty("p_nTEMP")]
        public decimal TemplateId { get; set; }

		/// <summary>
		/// AllTemplates calls this with a template's TemplateID, and BudgetTemplates calls it with
		/// -1.
		/// </summary>
		public RTypicalLegalPaymentTemplateCollection(decimal templateId)
		{
			TemplateId = templateId;
		}

		public RTypicalLegalPaymentTemplateCollection()
		{
		}

		public RTypicalLegalPaymentTemplateCollection(IEnumerable<ITypicalLegalPaymentTemplate> cols)
			: base(cols)
		{
		}

		#endregion

		ITypicalLegalPaymentTemplate ITypicalLegalPaymentTemplateCollection.GetTemplateForDate(DateTime? p_date)
		{
			return GetTemplateForDate(p_date);
		}
	}
}
