/*
 * Adds three number-domain variables to the ones the environment condition data provider already
 * offers. Each variable is created on first access and kept in a static field, so every instance
 * and every call returns the same object. All three have the same GroupName value and IDs 5, 6 and
 * 7. VirtGetAvailableVariables takes the base result and appends them.
 */
using System.Collections.Generic;
using QUARATOR.Core.Metadata.ValidationRule;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.TypeManager
{
    public class OperationConditionBuilderDataProviderHelper : EnvironmentConditionBuilderDataProviderHelper
    {
        /// <summary>
        /// The static caches behind the lazy properties; each one stays null until its property is
        /// first read.
        /// </summary>
        static VariableDescription g_OPTP;
        static VariableDescription g_PHTP;
        static VariableDescription g_OPID;

        static VariableDescription OPTP
        {
            get
            {
                if (g_OPTP == null)
                {
                    g_OPTP = new VariableDescription();
                    // IDs 5, 6 and 7 go to OPTP, PHTP and OPID, and all three share one GroupName
                    // string.
                    g_OPTP.ID = 5;
                    g_OPTP.Name = "OPTP";
                    g_OPTP.GroupName = "Операция";
                    g_OPTP.Description = "Идентификатор типовой операции";
                    g_OPTP.Domain = RDomainPull.NumberDomain;
                }
                return g_OPTP;
            }
        }

        static VariableDescription PHTP
        {
            get
            {
                if (g_PHTP == null)
                {
                    g_PHTP = new VariableDescription();
                    g_PHTP.ID = 6;
                    g_PHTP.Name = "PHTP";
                    g_PHTP.GroupName = "Операция";
                    g_PHTP.Description = "Идентификатор типового этапа";
                    g_PHTP.Domain = RDomainPull.NumberDomain;
                }
                return g_PHTP;
            }
        }
        static VariableDescription OPID
        {
            get
            {
                if (g_OPID == null)
                {
                    g_OPID = new VariableDescription();
                    g_OPID.ID = 7;
                    g_OPID.Name = "OPID";
                    g_OPID.GroupName = "Операция";
                    g_OPID.Description = "Идентификатор операции";
                    g_OPID.Domain = RDomainPull.NumberDomain;
                }
                return g_OPID;
            }
        }

        protected override ICollection<IVariableDescription> VirtGetAvailableVariables()
        {
            // Appends to the collection that the base method returns, so the base entries come
            // first, followed by OPTP, PHTP and OPID in that order.
            ICollection<IVariableDescription> coll = base.VirtGetAvailableVariables();
            coll.Add(OPTP);
            coll.Add(PHTP);
            coll.Add(OPID);
            return coll;
        }
    }
}
