/*
 * Holds the additional financial item signs that belong to one typical operational document type,
 * identified by the OperDocId fixed at construction. Load reads the matching rows from table C89
 * and builds one item per row. Each loaded item copies the list's ForEdit flag and is linked back
 * to the list. AddgNew appends a blank item bound to the same document type. ForEdit must be set
 * before Load for the loaded items to receive it.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Financial.OperationDocuments
{
    public class RTypicalAdditionalFinItemSignList : RBaseViewObjCollection<RTypicalAdditionalFinItemSign>
    {
        private bool _forEdit;
        /// <summary>
        /// Признак: для редактирования
        /// </summary>
        public bool ForEdit
        {
            get
            {
                return _forEdit;
            }
            set
            {
                _forEdit = value;
            }
        }
        private decimal _operDocId;
        /// <summary>
        /// Ид. типового вида операционного документа
        /// </summary>
        public decimal OperDocId
        {
            get
            {
                return _operDocId;
            }
            private set
            {
                _operDocId = value;
            }
        }

        /// <summary>
        /// Коструктор
        /// </summary>
        /// <param name="operDocId">Ид. типового вида операционного документа</param>
        public RTypicalAdditionalFinItemSignList(decimal operDocId)
        {
            this.OperDocId = operDocId;
        }

        /// <summary>
        /// Загрузка объектов коллекции
        /// </summary>
        public void Load()
        {
            // The document type id is bound as the IDTP parameter rather than concatenated into
            // the SQL text.
            RBaseCommand command = new RBaseCommand(sSQL);
            command.Parameters.Add("IDTP", OperDocId);

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // IsLoading is raised around the read loop and cleared after it, so the Add calls
                // below happen while the collection reports that it is loading.
                IsLoading = true;

                using (System.Data.IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (reader.Read())
                    {
                        // The item is keyed by the row's C89OBID and then reads the rest of its
                        // values from the same reader position.
                        decimal oBID = Convert.ToDecimal(reader["C89OBID"]);
                        RTypicalAdditionalFinItemSign additionalFinItemSign = new RTypicalAdditionalFinItemSign(oBID) { ForEdit = ForEdit };
                        additionalFinItemSign.Load(reader);
                        Add(additionalFinItemSign);
                        additionalFinItemSign.BaseCollection = this;
                    }
                }
                IsLoading = false;
            }
        }

        /// <summary>
        /// Метод для создания нового нового признака и добавления его к колекции
        /// </summary>
        /// <returns>Новый признак дополнительной финансовой позиции</returns>
        public RTypicalAdditionalFinItemSign AddgNew()
        {
            // New items get the document type id here, while loaded items take it from their row.
            // ForEdit is not copied onto items created this way.
            RTypicalAdditionalFinItemSign additionalFinItemSign = new RTypicalAdditionalFinItemSign();
            Add(additionalFinItemSign);
            additionalFinItemSign.BaseCollection = this;
            additionalFinItemSign.OperDocID = OperDocId;

            return additionalFinItemSign;
        }
        /// <summary>
        /// SQL запрос
        /// </summary>
        private static string sSQL = "Select * from C89 where C89IDTP=:IDTP";
    }
}
