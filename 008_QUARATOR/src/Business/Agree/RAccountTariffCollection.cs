/*
 * Holds the tariffs of one agreement account. The constructor only prepares a private reading
 * adapter, and Load runs it against tariff.GETN38_FORACCOUT, turning each row into an RTarif built
 * from N38TSPC, N38OBID and the account, then appending the results. Save passes one provider to
 * each tariff's Save in enumeration order. ContainsCode and GetTarif scan linearly by tariff ID
 * and stop at the first match, so if IDs repeat, only the earliest tariff is ever found.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Agree
{
    [RReadCollection("Dummy")]
    public class RAccountTariffCollection : RBaseObjectCollection<RTarif>
    {
        #region Поля
        private rAccountTariffsCollectionAdapter m_adapter;
        #endregion

        #region Конструктор
        /// <summary>
        /// Nothing is read here; the caller must call Load to fill the collection.
        /// </summary>
        public RAccountTariffCollection(RAgreeAccount Account)
        {
            m_adapter = new rAccountTariffsCollectionAdapter(Account);
        }
        #endregion

        public override void Load()
        {
            try
            {
                // The adapter returns a fresh list, and its items are copied in; existing items
                // are kept, so a repeated Load appends duplicates.
                List<RTarif> collection = m_adapter.ExecuteProcedure();

                foreach (RTarif tariff in collection)
                {
                    Add(tariff);
                }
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

        /// <summary>
        /// The first exception ends the loop, so the tariffs after the failing one are not saved
        /// with this provider.
        /// </summary>
        public override void Save(IRSaveProvider provider)
        {
            try
            {
                // Every tariff is saved through the caller's provider, so all the saves share that
                // provider's connection and script state.
                foreach (RTarif tarif in this)
                {
                    tarif.Save(provider);
                }
            }
            catch (RDBSavedException e)
            {
                throw e;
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

        /// <summary>
        /// An empty collection returns false without any lookup.
        /// </summary>
        public bool ContainsCode(decimal code)
        {
            foreach (RTarif tarif in this)
            {
                if (tarif.ID == code) return true; 
            }
            return false;
        }

        public bool ContainsCode(decimal code, out RTarif tarif)
        {
            // tarif is set to null first, so it is null whenever the method returns false.
            tarif = null;
            foreach (RTarif emptyTarif in this)
            {
                if (emptyTarif.ID == code)
                {
                    tarif = emptyTarif;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Returns null when no tariff has that ID, so callers must check the result.
        /// </summary>
        public RTarif GetTarif(decimal TarifCode)
        {
            foreach (RTarif tarif in this)
            {
                if (tarif.ID == TarifCode)
                {
                    return tarif;
                }
            }
            return null;
        }

        
        [RReadCollection("tariff.GETN38_FORACCOUT", Method = RReadMethod.Immediate)]
        private class rAccountTariffsCollectionAdapter : RCollectionServiceAdapter
        {
            #region Конструктор
            public rAccountTariffsCollectionAdapter(RAgreeAccount account)
            {
                this.ACC_ID = account.AccountNumberCode;
                
                // An account without a number, where AccountNumberCode is 0, is queried with
                // ACC_ID = null instead of 0.
                if(ACC_ID == 0) ACC_ID = null;
                
                this.AgreeAcount = account;
                this.APTR = account.ID;
                AGID = account.Agree.ID;
            }
            #endregion

            #region свойства
            /// <summary> Связанный счет договоренности </summary>
            [RNonServiceProperty]
            public RAgreeAccount AgreeAcount { get; private set; }

            /// <summary> Номер счета </summary>
            [RServiceProperty("ACC_ID")]
            public decimal? ACC_ID { get; private set; }

            /// <summary> Код аналитики расчетного счета </summary>
            [RServiceProperty("APTR")]
            public decimal APTR { get; private set; }

            /// <summary> Код договоренности, которой принадлежит тариф </summary>
            [RServiceProperty("AGID")]
            public decimal AGID { get; private set; }
            #endregion

            public List<RTarif> ExecuteProcedure()
            {
                List<RTarif> collection = new List<RTarif>();
                // An account with neither a number nor an ID, such as an unsaved one, yields an
                // empty list and opens no provider. The check reads the account itself, not the
                // already converted ACC_ID.
                if (AgreeAcount.AccountNumberCode == 0 && AgreeAcount.ID == 0)
                {
                    return collection;
                }
                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader reader = this.GetDataReader(pConnection))
                    {
                        while (reader.Read())
                        {
                            // A null N38TSPC leaves the tariff code at 0, and a null N38OBID
                            // leaves the graph ID null. For example, a row with both null builds
                            // RTarif(0, account, null).
                            decimal tspc = 0;
                            decimal? obid = null;
                            object temp = reader["N38TSPC"];

                            if (temp != DBNull.Value)
                                tspc = Convert.ToDecimal(temp);

                            temp = reader["N38OBID"];

                            if (temp != DBNull.Value)
                                obid = Convert.ToDecimal(temp);
                            
                            //загрузка тарифа
                            RTarif tarif = new RTarif(tspc, AgreeAcount, obid);
                            // One tariff is added per row, with no duplicate check on its code.
                            collection.Add(tarif);
                        }
                    }
                }
                return collection;
            }
        }
    }
}
