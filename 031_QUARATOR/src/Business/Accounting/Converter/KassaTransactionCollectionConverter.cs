/*
 * Turns a bound document ID and a flag into the accounting transactions of that document that
 * touch a cash account, for WPF multi-bindings. Convert reads value[0] as the ID and value[1] as
 * the flag, loads every transaction whose OperationDocumentID matches, and keeps those whose debit
 * or credit account is a cash account. ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Business.Accounting.Converter
{
    public class KassaTransactionCollectionConverter : IMultiValueConverter
    {

        public Object Convert(Object[] value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Object rReturn = null;

            String tParameter = parameter as String;
            decimal tObjectID = 0;
            bool tIsBuch = false;

            if (value.Length > 0)
            {
                Object tValue = value[0];

                // A null or DBNull ID, or one that Convert.ToDecimal rejects, leaves the ID at 0,
                // so Convert returns null.
                if ((tValue != null) && (tValue != DBNull.Value))
                {
                    try
                    {
                        tObjectID = System.Convert.ToDecimal(tValue);
                    }
                    catch
                    {
                        ;
                    }
                }

                // If the flag binding is missing or cannot be converted, tIsBuch stays false,
                // which also gives null.
                if (value.Length > 1)
                {
                    tValue = value[1];

                    if ((tValue != null) && (tValue != DBNull.Value))
                    {
                        try
                        {
                            tIsBuch = System.Convert.ToBoolean(tValue);
                        }
                        catch
                        {
                            ;
                        }
                    }
                }
            }

            if (String.IsNullOrEmpty(tParameter))
            {
                tParameter = String.Empty;
            }
            else
            {
                tParameter = tParameter.ToUpper();
            }

            // A collection is returned only when the ID is nonzero and the flag is true. For
            // example, ID 42 with flag false returns null.
            if (tObjectID != 0)
            {
                if (tIsBuch)
                {
                    RAccountingTransactionCollection tTrans = new RAccountingTransactionCollection();
                    tTrans.OperationDocumentID = tObjectID;
                    tTrans.Load();
                    RAccountingTransactionCollection tKTrans = new RAccountingTransactionCollection();

                    foreach (RAccountingTransaction aTrans in tTrans)
                    {
                        try
                        {
                            // The credit side is checked only in the else branch, so a transaction
                            // with cash on both sides is added once.
                            if (aTrans.DebitAccount.IsCashAccount)
                            {
                                tKTrans.Add(aTrans);
                            }
                            else
                            {
                                if (aTrans.CreditAccount.IsCashAccount)
                                {
                                    tKTrans.Add(aTrans);
                                }
                            }
                        }
                        catch (RDBSavedException dbEx)
                        {
                            REnvironment.Current.Protocol.PutExceptionMessage(dbEx);
                        }
                    }

                    rReturn = tKTrans;
                }
            }
            
            return rReturn;
        }

        /// <summary>
        /// Returning null gives the binding no values to write back to its sources.
        /// </summary>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
