/*
 * Reader adapter that fetches a card group's limit-activity rows and pushes them into an
 * RCardGroupLimitActivity. ExecuteProcedure takes a provider from the pool, opens a reader with
 * this adapter's settings and hands each row to the target's Load, so the target ends up holding
 * the last row read.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollectionAttribute("rcard_net.Load_CardGroupLimitActivity", Method = RReadMethod.Proc)]
    class RGetCardGroupLimitActivity : RCollectionServiceAdapter
    {
        private decimal groupID;
        private decimal productID;
        public decimal GroupID
        {
            get { return groupID; }
        }

        public decimal ProductID
        {
            get { return productID; }
        }

        public decimal Variant_ { get; private set; }

        public RGetCardGroupLimitActivity(decimal groupID_, decimal productID_, decimal limitActivitiVariant)
        {
            this.groupID = groupID_;
            this.productID = productID_;
            this.Variant_ = limitActivitiVariant;
        }



        public void ExecuteProcedure(RCardGroupLimitActivity groupLimitActivity)
        {
            try
            {
                // The using blocks dispose both the provider and the reader, even when loading a
                // row throws.
                using (IRSaveProvider conn = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader reader = this.GetDataReader(conn))
                    {
                        while (reader.Read())
                        {
                            groupLimitActivity.Load(reader);
                        }
                    }                    
                }
            }
            catch(RDBSavedException rdg)
            {
                throw rdg;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
