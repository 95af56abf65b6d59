/*
 * Packs one RCardLimitActivity into the flat set of values sent to the save procedure named in the
 * attribute. The constructor copies every field once, turning enums into their numeric codes and
 * flags into 1 or 0. The private setters keep the values fixed after that.
 */
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RServiceName("rcard_net.Save_CardLimitActivity", AutoAddErrorParam = true)]
    internal class SaveRCardLimitActivityAdapter : RExecServiceAdapter
    {
        [RServiceProperty("PAN")]
        public string PAN { get; private set; }
        [RServiceProperty("ActivityVariant")]
        public decimal ActivityVariant { get; private set; }
        [RServiceProperty("ActivizationMethodPeriod")]
        public decimal ActivizationMethodPeriod { get; private set; }
        [RServiceProperty("ActivityControlPeriodReset")]
        public decimal ActivityControlPeriodReset { get; private set; }
        [RServiceProperty("ActivityUnitPeriod")]
        public decimal ActivityUnitPeriod { get; private set; }
        /// <summary>
        /// ActivityPeriodPoint is the only nullable value, so a missing period point is passed on
        /// as null rather than as zero.
        /// </summary>
        [RServiceProperty("ActivityPeriodPoint")]
        public decimal? ActivityPeriodPoint { get; private set; }
        [RServiceProperty("ActivityLengthPeriod")]
        public decimal ActivityLengthPeriod { get; private set; }
        [RServiceProperty("ActivityCountAllPeriod")]
        public decimal ActivityCountAllPeriod { get; private set; }
        [RServiceProperty("ActivityCountRetailPeriod")]
        public decimal ActivityCountRetailPeriod { get; private set; }
        [RServiceProperty("ActivityAmountAllPeriod")]
        public decimal ActivityAmountAllPeriod { get; private set; }
        [RServiceProperty("ActivityAmountCashPeriod")]
        public decimal ActivityAmountCashPeriod { get; private set; }
        [RServiceProperty("ActivityAmountRetailPeriod")]
        public decimal ActivityAmountRetailPeriod { get; private set; }
        [RServiceProperty("ActivityAmountTransferPeriod")]
        public decimal ActivityAmountTransferPeriod { get; private set; }
        [RServiceProperty("ActivityLimitsFlag")]
        public decimal ActivityLimitsFlag { get; private set; }
        [RServiceProperty("ActualConstantCurrency")]
        public decimal ActualConstantCurrency { get; private set; }
        [RServiceProperty("ActualCashConstant")]
        public decimal ActualCashConstant { get; private set; }
        [RServiceProperty("IsNew")]
        public int IsNew { get; private set; }
        [RServiceProperty("Deleted")]
        public int Deleted { get; private set; } 

        public SaveRCardLimitActivityAdapter(RCardLimitActivity limitActivity)
        {
            // PAN is sent as text, whatever type the activity stores it in.
            PAN = limitActivity.PAN.ToString();
            // Enum members go through an int cast and then widen to decimal, so the parameter
            // carries the enum's underlying number, not its name; the same holds for the
            // activation method, time unit and limit validation type below.
            ActivityVariant = (int)limitActivity.ActivityVariant;
            ActivizationMethodPeriod = (int)limitActivity.LimitActivationMethodType;
            // A true ActivityControlPeriodReset is sent as 1 and false as 0.
            ActivityControlPeriodReset = (limitActivity.ActivityControlPeriodReset)?1:0;
            ActivityUnitPeriod = (int)limitActivity.LimitTimeUnitType;
            ActivityPeriodPoint = limitActivity.ActivityPeriodPoint;
            // Lengths, counts, amounts and the two constants are assigned without a cast, since
            // they already convert to the adapter's numeric types.
            ActivityLengthPeriod = limitActivity.ActivityLengthPeriod;
            ActivityCountAllPeriod = limitActivity.ActivityCountAllPeriod;
            ActivityCountRetailPeriod = limitActivity.ActivityCountRetailPeriod;
            ActivityAmountAllPeriod = limitActivity.ActivityAmountAllPeriod;
            ActivityAmountCashPeriod = limitActivity.ActivityAmountCashPeriod;
            ActivityAmountRetailPeriod = limitActivity.ActivityAmountRetailPeriod;
            ActivityAmountTransferPeriod = limitActivity.ActivityAmountTransferPeriod;
            ActivityLimitsFlag = (int)limitActivity.ActivityLimitValidateType;
            ActualConstantCurrency = limitActivity.ActualConstantCurrency;
            ActualCashConstant = limitActivity.ActualCashConstant;
            // New entries go out with IsNew 1 so the service can insert instead of update; Deleted
            // goes out as 1 for entries marked as deleted.
            IsNew = limitActivity.New ? 1 : 0;
            // IsNew and Deleted are set independently, so an entry that is both new and deleted is
            // sent with both set to 1.
            Deleted = limitActivity.Deleted ? 1 : 0;
        }
    }
}
