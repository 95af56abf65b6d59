/*
 * Caches, for the whole process, the legal agreement records returned by one fixed database query.
 * The static constructor loads the list once; if that throws, a flag makes each read of
 * PortfolioList retry Reload until one succeeds. Reload refills the same list instance in place.
 */
#region Using

using System;
using System.Collections.Generic;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Common;

#endregion

namespace QUARATOR.Agree.DALDAVEL
{
    public static class RPortfolioList
    {
        static RPortfolioList()
        {
            // Created before loading so that a failed load still leaves an empty, non-null list.
            cutPortfel = new List<RLegalAgreeBase>();
            try
            {
                Reload();
            }
            catch (Exception)
            {
                _isPortfelChanded = true;
            }
        }

        private static bool _isPortfelChanded = false;

        private static List<RLegalAgreeBase> cutPortfel;

        public static List<RLegalAgreeBase> PortfolioList
        {
            get
            {
                // The flag is cleared only by a successful reload, so while set every read reloads.
                if (_isPortfelChanded)
                    Reload();

                return cutPortfel;
            }


            private set
            {
                cutPortfel = value;
            }
        }

        public static void Reload()
        {

            using (var s = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                string sql = "Select  n30.* from N30,T31 Where n30agtp=t31agrc aND n30mbst=109   and T31.t31bacp=9";

                RBaseCommand command = new RBaseCommand(sql);

                using (var r = s.ExecuteReader(command.SQL, command.Parameters))
                {
                    // Cleared only once the reader has opened, so a failed query keeps the
                    // previous rows.
                    cutPortfel.Clear();
                    while (r.Read())
                    {
                        var mo = new RLegalAgreeBase();

                        // If loading a row throws, the list keeps the rows added before it and the
                        // flag is not cleared.
                        mo.Load(r);
                        cutPortfel.Add(mo);

                    }
                    _isPortfelChanded = false;
                }
            }
        }
    }
}
