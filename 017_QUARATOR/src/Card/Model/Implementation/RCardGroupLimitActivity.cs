/*
 * Holds the limit-activity settings of one card group and moves them to and from the database.
 * Loading runs RGetCardGroupLimitActivity with the group, product and variant keys, and each
 * returned row is fed through this object's Load to the column mapper VirtLoad(IDataRecord).
 * Saving and deleting both build SaveCardGroupLimitActivityAdapter from the current property
 * values; deletion differs only in forcing the Deleted flag. The keys are set only by the
 * parameterised constructors, so an instance made with the empty constructor loads with zero keys.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Card;

namespace QUARATOR.Card.Model.Implementation
{
    public class RCardGroupLimitActivity : RCardLimitActivityBase,ICardGroupLimitActivity
    {
        /// <summary>
        /// Keys for the load procedure; they are not passed to the save adapter and change only
        /// through the constructors.
        /// </summary>
        private decimal groupID;
        private decimal productID;
        private decimal limitVariant;

        [RSavedPropertyAttribute("", "AgreementCode")]
        public decimal AgreementCode
        {
            get { CheckLoad(); return agreementCode; }
            // Each set raises one notification for the property itself and a general "Changed"
            // one, so listeners for either are told.
            set { agreementCode = value; NotifyPropertyChanged(() => this.AgreementCode); NotifyPropertyChanged("Changed"); }
        }

        private decimal agreementCode;

        [RSavedPropertyAttribute("", "CardGroupeTypeCode")]
        public decimal CardGroupeTypeCode
        {
            get { CheckLoad(); return cardGroupeTypeCode; }
            set { cardGroupeTypeCode = value; NotifyPropertyChanged(() => this.CardGroupeTypeCode); NotifyPropertyChanged("Changed"); }
        }
        private decimal cardGroupeTypeCode;


        /// <summary>
        /// New instance with zero keys, used when a limit is built in memory and filled in before
        /// saving.
        /// </summary>
        public RCardGroupLimitActivity()
        {
            this.New = true;
        }
        
        /// <summary>
        /// Defaults to New = true; use the four-argument form with false for a record that already
        /// exists.
        /// </summary>
        public RCardGroupLimitActivity(decimal GroupID, decimal ProductID, decimal limitActivityVariant)
            : this(GroupID, ProductID, limitActivityVariant, true) { }

        public RCardGroupLimitActivity(decimal GroupID, decimal ProductID, decimal limitActivityVariant, bool IsNew)
        {
            this.groupID = GroupID;
            this.productID = ProductID;
            this.limitVariant = limitActivityVariant;
            this.New = IsNew;
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            try
            {

                RGetCardGroupLimitActivity proc = new RGetCardGroupLimitActivity(groupID, productID, limitVariant);
                // When the procedure returns several rows, each one overwrites the properties in
                // turn and the last row wins; with no rows the object keeps its current values.
                proc.ExecuteProcedure(this);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            try
            {
                // An empty limit is saved with the Deleted flag. It is set before the adapter is
                // built, because the constructor copies the flag at that moment.
                this.Deleted = this.IsEmpty;
                SaveCardGroupLimitActivityAdapter proc = new SaveCardGroupLimitActivityAdapter(this);
                proc.Execute(pConnection);
            }
            catch (RDBSavedException rdg)
            {
                throw rdg;
            }
            catch (RGeneralException rge)
            {
                throw rge;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            try
            {
                // Deletion is a save with Deleted forced to true, so the same procedure handles
                // both cases.
                this.Deleted = true;
                SaveCardGroupLimitActivityAdapter proc = new SaveCardGroupLimitActivityAdapter(this);
                proc.Execute(pConnection);
            }
            catch (RDBSavedException rdg)
            {
                throw rdg;
            }
            catch (RGeneralException rge)
            {
                throw rge;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected override void VirtLoad(IDataRecord row)
        {
            // Each column is applied only when it is not DBNull, so a null column leaves the
            // property at its current value instead of resetting it.
            Object val = row["B29AGRC"];
            if (val != DBNull.Value)
                this.AgreementCode = (Convert.ToDecimal(val));

            val = row["B29ACVR"];
            if (val != DBNull.Value)
                this.ActivityVariant = (LimitActivityVariants)(int)Convert.ToDecimal(val);

            val = row["B29ACMT"];
            if (val != DBNull.Value)
                this.LimitActivationMethodType = (LimitActivationMethodType)(int)Convert.ToDecimal(val);

            val = row["B29ACRS"];
            // Only the value 1 means true; 0 or any other number gives false, which matches the 1
            // or 0 the save adapter writes.
            if (val != DBNull.Value)
                this.ActivityControlPeriodReset = (Convert.ToDecimal(val) == 1);

            val = row["B29ACUN"];
            if (val != DBNull.Value)
                this.LimitTimeUnitType = (LimitTimeUnitType)(int)Convert.ToDecimal(val);

            val = row["B29ACPO"];
            if (val != DBNull.Value)
                this.ActivityPeriodPoint = Convert.ToDecimal(val);

            val = row["B29ACLN"];
            if (val != DBNull.Value)
                this.ActivityLengthPeriod = (Convert.ToDecimal(val));

            val = row["B29ACCA"];
            if (val != DBNull.Value)
                this.ActivityCountAllPeriod = (Convert.ToDecimal(val));

            val = row["B29ACCC"];
            if (val != DBNull.Value)
                this.ActualConstantCurrency = (Convert.ToDecimal(val));

            val = row["B29ACCR"];
            if (val != DBNull.Value)
                this.ActivityCountRetailPeriod = (Convert.ToDecimal(val));

            val = row["B29ACLF"];
            if (val != DBNull.Value)
                this.ActivityLimitValidateType = (ActivityLimitValidateType)(int)Convert.ToDecimal(val);
            
            val = row["B29CGCD"];
            if (val != DBNull.Value)
                this.CardGroupeTypeCode = (Convert.ToDecimal(val));

            // Суммообразующие поля

            val = row["B29ACCT"];
            if (val != DBNull.Value)
                this.ActualCashConstant = (Convert.ToDecimal(val));

            val = row["B29ACAA"];
            if (val != DBNull.Value)
                this.ActivityAmountAllPeriod = (Convert.ToDecimal(val));

            val = row["B29ACAC"];
            if (val != DBNull.Value)
                this.ActivityAmountCashPeriod = (Convert.ToDecimal(val));

            val = row["B29ACAR"];
            if (val != DBNull.Value)
                this.ActivityAmountRetailPeriod = (Convert.ToDecimal(val));

            val = row["B29ACAT"];
            if (val != DBNull.Value)
                this.ActivityAmountTransferPeriod = (Convert.ToDecimal(val));
            
            // Runs after all the setters, so the saved-property collection sees the final values
            // of the row.
            this.SavedPropColl.SetDinProp(this);

            // The object is marked as loaded and existing only after the whole row has been
            // applied.
            this._IsLoad = true;
            this.New = false;
        }
    }
}
