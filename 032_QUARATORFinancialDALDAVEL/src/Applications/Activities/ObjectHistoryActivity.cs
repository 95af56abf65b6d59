using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class ObjectHistoryActivity : DataGridActivity
    {
        #region Activity Parameters

        /// <summary>
        /// Тип объекта
        /// </summary>
        /// <value> Any value is valid.</value>
        /// <remarks> Returned value: OBTP (ObjectType). </remarks>
        [ActivityParameter(AlternativeName = "ТипОбъекта")]
        public StringWrapper ObjectType { get; set; }

        /// <summary>
        /// Код или идентификатор операции
        /// </summary>
        /// <value> Any value is valid.</value>
        /// <remarks> Returned value: OPID (Operation ID).</remarks>
        [ActivityParameter(AlternativeName = "ИдентификаторОперации")]
        public StringWrapper OPID { get; set; }

        /// <summary>
        /// Ключ (ИД) операциониста
        /// </summary>
        /// <value> Any value is valid.</value>
        /// <remarks> Returned value: EMID (EMployee ID).</remarks>
        [ActivityParameter(AlternativeName = "ИдентификаторОперациониста")]
        public StringWrapper EMID { get; set; }

        /// <summary>
        /// Ключ (ИД) объекта
        /// </summary>
        /// <value> Any value is valid.</value>
        /// <remarks> Returned value: OBID (OBject ID).</remarks>
        [ActivityParameter(AlternativeName = "ИдентификаторОбъекта")]
        public StringWrapper ObjectID { get; set; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scriptState"></param>
        public ObjectHistoryActivity(IScriptState scriptState)
            : base(scriptState) { }


        protected override void OnStarting(IActivityParameters parameters)
        {
            // Задаем имя отчета.
            if (ReportName == null) ReportName = new StringWrapper();
            // Always overwritten, so any report name passed in by the caller is ignored.
            ReportName.Value = "ObjectHistory_682";
            // SS_OPID (Scripting State Operation ID).
            string ReportParams = string.Format("SS_OPID={0}", ScriptState.OPID);
            // Если количество уже отбитых документов операции в текущем ключе больше нуля, то...
            if (ScriptState.BankOperation.OpDocumentCount > 0)
            {
                // ..задаем параметр количества документов операции в текущем ключе. 
                ReportParams += string.Format(";OBJECTS_IN_N02={0}", ScriptState.BankOperation.OpDocumentCount);
            }
            // Each optional filter is appended only when given. Example: OPID 7 in the script
            // state, 3 documents and ObjectType X give "SS_OPID=7;OBJECTS_IN_N02=3;OBTP=X".
            if (!ObjectType.IsNull)
                ReportParams += string.Format(";OBTP={0}", ObjectType.Value);
            if (!OPID.IsNull)
                ReportParams += string.Format(";OPID={0}", OPID.Value);
            if (!EMID.IsNull)
                ReportParams += string.Format(";EMID={0}", EMID.Value);
            if (!ObjectID.IsNull)
                ReportParams += string.Format(";OBID={0}", ObjectID.Value);

            // Задаем строку с параметрами отчета.
            ReportParameters.Value = ReportParams;
            // Задаем опцию автоматического поиска.
            // В случае если задан ИД объекта, ТИП объекта, ИДЕНТИФИКАТОР ОПЕРАЦИИ или ИДЕНТИФИКАТОР ОПЕРАЦИОНИСТА , 
           // или определено значение активного ключа (ИД операции и номер документа в ИД операции) 
            // - автоматический поиск по указанным параметрам (Задаем значение '0')
            // - иначе  просмотр документа без автоматического поиска (Задаем значение '1').
            if (FilterBehavior == null) FilterBehavior = new NumberWrapper();
            // The same conditions that add filter parameters above switch on automatic search, so
            // search runs only when there is something to search by.
            if (!this.ObjectID.IsNull || !this.ObjectType.IsNull || !this.OPID.IsNull || !this.EMID.IsNull 
                        || ScriptState.BankOperation.OpDocumentCount > 0)
                FilterBehavior.Value = 0;
            else
                FilterBehavior.Value = 1;
            base.OnStarting(parameters);
        }
    }
}
