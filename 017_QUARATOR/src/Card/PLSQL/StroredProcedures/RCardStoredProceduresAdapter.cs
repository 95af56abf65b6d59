/*
 * Wraps two stored procedures whose rows are read one by one: one returns a month count for a
 * group id, the other returns a name for a card status code. Each call takes a provider from the
 * shared pool, reads through GetDataReader, disposes both in using blocks, and rethrows any
 * exception.
 */
using System;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Exceptions;
using QUARATOR.Normalized;

namespace QUARATOR.Card.PLSQL.StroredProcedures
{
    [RReadCollection("rcard_net.GET_CARD_DATERANGE", Method = RReadMethod.Static)]
    class RGetCardDateRange : RCollectionServiceAdapter
    {
        private decimal groupId;

        public decimal GroupND
        {
            get { return groupId; }
        }

        public RGetCardDateRange(decimal id)
        {
            groupId = id;
        }

        public void ExecuteProcedure(out int monthCount)
        {
            // The result stays -1 when no row arrives or every MONTHS value is null or DBNull;
            // when there are several rows, the last non-null value wins.
            monthCount = -1;

            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader dr = this.GetDataReader(provider))
                    {
                        while (dr.Read())
                        {
                            object countDate = dr["MONTHS"];
                            if (countDate != null && countDate != DBNull.Value)
                            {
                                // Convert.ToInt32 throws when the value cannot be converted to an
                                // int, and the catch blocks below rethrow that exception.
                                monthCount = Convert.ToInt32(countDate);
                            }
                        }
                    }
                }
            }
            catch (RDBSavedException rex)
            {
                throw rex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    [RReadCollection("rcard_net.GET_CARD_STATUS_CODE_NAME", Method = RReadMethod.Static)]
    class RGetCardStatusCodeName : RCollectionServiceAdapter
    {
        private string cardstatusCodeid;

        public string statusCode
        {
            get { return cardstatusCodeid; }
        }

        public RGetCardStatusCodeName(string code)
        {
            cardstatusCodeid = code;
        }

        public void ExucuteProcedure(out string cardStatusCodeName)
        {
            // The result stays an empty string when no row arrives; when there are several rows,
            // the last one wins, and a DBNull value becomes "" through ToString.
            cardStatusCodeName = "";
            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader dr = this.GetDataReader(provider))
                    {
                        while (dr.Read())
                        {
                            object codeName = dr["B77DEXI"];
                            if (codeName != null)
                            {
                                cardStatusCodeName = codeName.ToString();
                            }
                        }
                    }
                }
            }
            catch (RDBSavedException rex)
            {
                throw rex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
