/*
 * Builds the "Отчеты" node. It reads report rows from table R04, wraps each row in an
 * RReportComponent, and returns the reports grouped under RReportGroupNameGroup nodes by each
 * report's group name. Children cannot be added through this node.
 */
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Отчеты
    /// </summary>
    internal class RReportGroup : RTypicalSystemComponentGroup
    {
        internal RReportGroup()
            : base(false) { }

        protected override void Initialize()
        {
            base.Initialize();

            this.SetTypeID(RObjectStandardTypes.Report);
            this.Name = "Отчеты";
        }

        public override bool IsCanAddChild { get { return false; } }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            RTypicalSystemComponentCollection col_ret = new RTypicalSystemComponentCollection();

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Only rows where the database function SERV.Bit_Get reports bit 0 of R04FLAG as 1
                // are read. Each report's Load then reads the selected columns from the reader.
                string sSQL = "SELECT R04RTCD,R04NAME,R04RNSM,R04TAGO,R04RTYP,R04LMDF,R04MBID,R04CRET,R04QURY,R04FLAG,R04FNCN,R04TYPE FROM R04 WHERE SERV.Bit_Get(R04FLAG, 0) = 1";
                var cmd = new RBaseCommand(sSQL);
                using (IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
                {
                    while (reader.Read())
                    {
                        IReport child = new QUARATOR.Business.TypeManager.Report.CydaLixReport();
                        child.Load(reader);
                        var systemChild = new RReportComponent(child);
                        col_ret.Add(systemChild);
                    }
                }
            }

            //Формирование групп компонентов по значению свойства "Группа компонентов"
            var group = new RTypicalSystemComponentCollection();
            // Maps each group name to its node using the default ordinal, case-sensitive comparer,
            // so "Sales" and "sales" become separate groups.
            Dictionary<string, RReportGroupNameGroup> pairs = new Dictionary<string, RReportGroupNameGroup>();
            // Group IDs start at 1 and follow first appearance. For example, names "A", blank,
            // "A", "B" get IDs 1, 2 ("<Нет>"), 1 again, and 3.
            decimal gid = 1;

            foreach (RReportComponent component in col_ret)
            {
                RReportGroupNameGroup gr = null;
                string groupname = component.Report.GroupName;
                // Null, empty and whitespace-only names all go to the "<Нет>" group.
                if (string.IsNullOrWhiteSpace(groupname))
                { groupname = "<Нет>"; }

                if (!pairs.TryGetValue(groupname, out gr))
                {
                    gr = new RReportGroupNameGroup(groupname);
                    gr.ID = gid;
                    pairs.Add(groupname, gr); group.Add(gr);
                    gid++;
                }
                gr.SubComponents.Add(component);
            }

            // Only the group nodes are returned; the flat list serves just to fill them.
            return group;
        }
    }
}
