/*
 * Loads the stored limit activity of one card into an existing RCardLimitActivity object. The
 * constructor keeps the card number and limit variant. ExecuteProcedure then takes a provider from
 * the current environment's pool, opens a reader from it and hands each row to the object's Load.
 */
using System;
using QUARATOR.Common;
using System.Data.Common;

namespace QUARATOR.Card.Model.Implementation
{
    // Класс предназначен для загрузки лимитов активности карты
    [RReadCollection("rcard_net.Load_CardLimitActivity", Method=RReadMethod.CollectionProcedure)]
    internal class RGetCardLimitActivity: RCollectionServiceAdapter
    {
        private string cardNumber;
        public string CardNumber
        {
            get { return cardNumber; }
        }
        public decimal Variant_ { get; private set; }

        public RGetCardLimitActivity(string cardNumber_, decimal limitVariant)
        {
            cardNumber = cardNumber_;
            Variant_ = limitVariant;
        }

        public void ExecuteProcedure(RCardLimitActivity limitActivity)
        {
            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader reader = GetDataReader(provider))
                    {
                        // Every row is passed to Load on the same object, in reader order; with no
                        // rows Load is never called and the object keeps its prior state.
                        while (reader.Read())
                        {
                            limitActivity.Load(reader);
                        }
                    }
                }
            }
            catch (RDBSavedException)
            {
                // Если запрос выполняется сервером, выбрасываем исключение еще раз, чтобы не перехватили "общие исключения"
                throw;
            }
            catch (Exception ex)
            {
                // В случае возникновения исключения пробрасываем его выше.
                throw ex;
            }

        }
    }
}
