using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.Metadata;
using QUARATOR.ViewModel.Application;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    /// <summary>
    /// Результат выполнения запроса дерева условий.
    /// </summary>
    [RReadCollection("CONDITIONTREE.ExecuteReportTreeRefCursor", Method = RReadMethod.Procedure)]
    internal class RExecuteTreeConditionReportBasedService : RCollectionServiceAdapter
    {
        #region Конструктор
        /// <summary>
        /// obj must not be null: its ID and TypeID are read at once and become the procedure's
        /// object parameters.
        /// </summary>
        public RExecuteTreeConditionReportBasedService(decimal treeID, IObjectReference obj, String reportShortName)
        {
            this.TreeID = treeID;
            this.ObjectID = obj.ID;
            this.ObjectTypeID = obj.TypeID;
            // Report short name is stored as given; a null value reaches the procedure unchanged.
            this.ReportShortName = reportShortName;
        }
        #endregion


        #region Входне Параметры Процедуры
        /// <summary>
        /// Код условия в дереве
        /// </summary>
        [RServiceProperty("p_nTreeID", OutDbType = DbParameterType.Decimal)]
        public decimal TreeID
        {
            get;
            set;
        }

        /// <summary>
        /// ID объекта (персоны, заявки), для которого необходимо обработать условие
        /// </summary>
        [RServiceProperty("p_nObjectID", OutDbType = DbParameterType.Decimal)]
        public decimal ObjectID
        {
            get;
            set;
        }

        /// <summary>
        /// Код типа объекта (персоны, заявки), для которого необходимо обработать условие
        /// </summary>
        [RServiceProperty("p_nObjectTypeID", OutDbType = DbParameterType.Decimal)]
        public decimal ObjectTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// Short name of the report whose result the condition tree is evaluated against.
        /// </summary>
        [RServiceProperty("p_sReportShortName", OutDbType = DbParameterType.String)]
        public String ReportShortName
        {
            get;
            set;
        }
        #endregion
    }
}
