using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Шаблоны назначений проводок одного типового документа
    /// </summary>
    public class RAssignmentCollection : RBaseObjectCollection<IAssignmentTemplate>, IAssignmentCollection
    {
        /// <summary>
        /// Читает шаблоны назначений проводок (T64, тип 1) типового документа по приоритету
        /// </summary>
        public void Load(decimal p_nIDTP)
        {
            Clear();
            RBaseCommand command = new RBaseCommand(
                "SELECT * FROM t64 where t64type=1 and t64fhtp=:nIDTP  order  by t64prio,t64fdtt");
            command.Parameters.Add("nIDTP", p_nIDTP);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            using (IRDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    RAssignmentTemplate template = new RAssignmentTemplate();
                    template.Load(reader);
                    Add(template);
                }
            }
            IsLoad = true;
        }

        /// <summary>
        /// Шаблон с заданным идентификатором; null, если его нет
        /// </summary>
        public IAssignmentTemplate Find(decimal p_nID)
        {
            return this.FirstOrDefault(t => t.ID == p_nID);
        }

        /// <summary>
        /// Интерпретирует каждый шаблон коллекции
        /// </summary>
        public List<IAssignment> Interpret(DateTime p_dtOper, Dictionary<string, string> p_hashAnalyticTokens)
        {
            return this.Select(t => t.Interpret(p_dtOper, p_hashAnalyticTokens)).ToList();
        }
    }
}
