/*
 * Loads the schemas of a tariff in two steps. The constructor builds a private reading adapter
 * from the tariff, and Load runs that adapter and adds each returned RAccountShema to this
 * collection. The adapter sends the account code, tariff ID, base account ID and agreement ID to
 * tariff.GETN38SHEMAS_FORTARIFF. It opens a provider from the pool, creates one schema per row
 * keyed by N38INSC, and lets each schema read the rest of its row. Load does not empty the
 * collection first, so every call appends to what is already there.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RReadCollection("Dummy")]
    public class RAccountShemaCollection : RBaseObjectCollection<RAccountShema>
    {
        #region Поля
        private rAccountShemaCollectionAdapter m_shemaAdapter;
        #endregion
        
        #region Конструктор

        /// <summary>
        /// Construction only prepares the query; nothing is read until Load is called.
        /// </summary>
        public RAccountShemaCollection(RTarif tarif)
        {
            m_shemaAdapter = new rAccountShemaCollectionAdapter(tarif);
        }

        #endregion

        public override void Load()
        {
            try
            {
                // Rows are read into a temporary list first, so a failure during reading leaves
                // this collection unchanged.
                List<RAccountShema> collection = m_shemaAdapter.ExeсuteProcedure();

                foreach (RAccountShema shema in collection)
                {
                    Add(shema);
                }
                // Clearing the temporary list does not affect the schemas already added to this
                // collection.
                collection.Clear();
            }
            catch (RGeneralException e)
            {
                
                throw e;
            }
            catch (Exception m)
            {
                
                throw m;
            }
        }


        [RReadCollection("tariff.GETN38SHEMAS_FORTARIFF", Method = RReadMethod.Immediate)]
        private class rAccountShemaCollectionAdapter : RCollectionServiceAdapter
        {
            #region Конструктор
            public rAccountShemaCollectionAdapter(RTarif tariff)
            {
                // An account code of 0 is sent as null. For example, a base account with no number
                // passes ACC_ID = null.
                ACC_ID = tariff.BaseAccount.AccountNumberCode;

                if (ACC_ID == 0) ACC_ID = null;
                
                this.TARIF_ID = tariff.ID;
                // The tariff is kept outside the service parameters so that every schema built
                // from a row can refer back to it.
                this.Tarif = tariff;
                APTR = tariff.BaseAccount.ID;
                AGID = tariff.BaseAccount.Agree.ID;
            }
            #endregion

            #region свойства

            [RServiceProperty("ACC_ID")]
            public decimal? ACC_ID { get; private set; }

            [RServiceProperty("TARIF_ID")]
            public decimal? TARIF_ID { get; private set; }
            
            [RServiceProperty("APTR")]
            public decimal APTR { get; private set; }

            [RServiceProperty("AGID")]
            public decimal AGID { get; private set; }

            [RNonServiceProperty]
            public RTarif Tarif { get; private set; }

            #endregion

            public List<RAccountShema> ExeсuteProcedure()
            {
                List<RAccountShema> collection = new List<RAccountShema>();
                // The reader is disposed before the provider, and both are disposed even if
                // reading throws.
                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader reader = GetDataReader(pConnection))
                    {
                        while (reader.Read())
                        {
                            // N38INSC is converted without a null check, so a DBNull value there
                            // throws InvalidCastException.
                            decimal insc = Convert.ToDecimal(reader["N38INSC"]); 
                            RAccountShema shema = new RAccountShema(Tarif, insc);
                            // The schema reads its remaining fields from the current row before
                            // the reader moves on.
                            shema.Load(reader);
                            collection.Add(shema);
                        }
                    }
                }
                return collection;
            }
        }
    }

}
