using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.DataExport
{
    /// <summary>
    /// User's rule for SWIFT messages: for a typical message, on the typical phases given, the
    /// typical fields given are checked and the errors given are raised. The phases, fields and
    /// errors are stored as their IDs joined with '|'.
    /// </summary>
    [RLoadProcedure("SWIFT_DATA_EXCHANGE.GetUserMessageRule", ThisOnly = true)]
    [RSavedProcedure("SWIFT_DATA_EXCHANGE.SaveUserMessageRule", ThisOnly = true)]
    public class RSWIFTRule : RObject
    {
        private const char IDSeparator = '|';

        private decimal? m_TypicalMessageID;
        private string m_TypicalPhasesIDs;
        private string m_TypicalFieldsIDs;
        private string m_SWIFTErrorsIDs;
        private List<ITypicalPhase> m_TypicalPhases;
        private List<RSWIFTMessageTypicalField> m_TypicalFields;
        private List<RStandardCollectionItem> m_SWIFTErrorsCollection;

        public RSWIFTRule()
            : base()
        {
            SetTypeID(RObjectStandardTypes.RSWIFTUserMessageRule);
        }

        public RSWIFTRule(decimal id)
            : base(id)
        {
            SetTypeID(RObjectStandardTypes.RSWIFTUserMessageRule);
        }

        /// <summary>
        /// Идентификатор типового сообщения
        /// </summary>
        [RSavedProperty("B54TMID", "p_nTypicalMessageID")]
        public decimal? TypicalMessageID
        {
            get { CheckLoad(); return m_TypicalMessageID; }
            set { m_TypicalMessageID = value; }
        }

        /// <summary>
        /// Идентификаторы типовых фаз через '|'
        /// </summary>
        [RSavedProperty("B54PHSS", "p_sTypicalPhases")]
        public string TypicalPhasesIDs
        {
            get { CheckLoad(); return JoinIDs(m_TypicalPhases, phase => phase.ID.ToString(), m_TypicalPhasesIDs); }
            set { m_TypicalPhasesIDs = value; m_TypicalPhases = null; }
        }

        /// <summary>
        /// Идентификаторы типовых полей через '|'
        /// </summary>
        [RSavedProperty("B54FLDS", "p_sTypicalFields")]
        public string TypicalFieldsIDs
        {
            get { CheckLoad(); return JoinIDs(m_TypicalFields, field => field.ID.ToString(), m_TypicalFieldsIDs); }
            set { m_TypicalFieldsIDs = value; m_TypicalFields = null; }
        }

        /// <summary>
        /// Идентификаторы ошибок через '|'
        /// </summary>
        [RSavedProperty("B54ERRS", "p_sErrors")]
        public string SWIFTErrorsIDs
        {
            get { CheckLoad(); return JoinIDs(m_SWIFTErrorsCollection, error => error.ID.ToString(), m_SWIFTErrorsIDs); }
            set { m_SWIFTErrorsIDs = value; m_SWIFTErrorsCollection = null; }
        }

        /// <summary>
        /// Типовое сообщение
        /// </summary>
        public RStandardCollectionItem TypicalMessage
        {
            get
            {
                return TypicalMessageID.HasValue
                    ? RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTTYPICALMESSAGE).FindByID((int)TypicalMessageID.Value) as RStandardCollectionItem
                    : null;
            }
            set { TypicalMessageID = value != null ? value.ID : (decimal?)null; }
        }

        /// <summary>
        /// Типовые фазы, на которых проверяется правило
        /// </summary>
        public List<ITypicalPhase> TypicalPhases
        {
            get
            {
                if (m_TypicalPhases == null)
                {
                    m_TypicalPhases = SplitIDs(TypicalPhasesIDs).Select(id => (ITypicalPhase)RTypicalPhase.GetTypicalPhase((long)id)).ToList();
                }
                return m_TypicalPhases;
            }
        }

        /// <summary>
        /// Проверяемые типовые поля
        /// </summary>
        public List<RSWIFTMessageTypicalField> TypicalFields
        {
            get
            {
                if (m_TypicalFields == null)
                {
                    m_TypicalFields = SplitIDs(TypicalFieldsIDs)
                        .Select(id => RBusinessObjectFactory.Current.GetObject(id, RObjectStandardTypes.RSWIFTMessageTypicalField) as RSWIFTMessageTypicalField)
                        .ToList();
                }
                return m_TypicalFields;
            }
        }

        /// <summary>
        /// Ошибки, которые выдаёт правило
        /// </summary>
        public List<RStandardCollectionItem> SWIFTErrorsCollection
        {
            get
            {
                if (m_SWIFTErrorsCollection == null)
                {
                    List<decimal> ids = SplitIDs(SWIFTErrorsIDs);
                    m_SWIFTErrorsCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTErrorCodes)
                        .Where(error => ids.Contains(error.ID)).OfType<RStandardCollectionItem>().ToList();
                }
                return m_SWIFTErrorsCollection;
            }
        }

        private static List<decimal> SplitIDs(string ids)
        {
            return (ids ?? string.Empty).Split(new[] { IDSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => decimal.Parse(id, System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// The IDs of the items as the list holds them now, or the stored text when the list was
        /// not read.
        /// </summary>
        private static string JoinIDs<T>(List<T> items, Func<T, string> id, string stored)
        {
            return items == null ? stored : string.Join(IDSeparator.ToString(), items.Where(item => item != null).Select(id));
        }
    }
}
