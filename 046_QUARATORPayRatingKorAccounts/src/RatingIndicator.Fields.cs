namespace QUARATOR.PayRatingKorAccounts
{
    /// <summary>
    /// The fields behind the properties of RatingIndicator.
    /// </summary>
    public partial class RatingIndicator
    {
        private string m_Discription;
        private decimal m_Status;
        private decimal m_Mass;
        private string m_Prop;
        private string m_Unit;
        private decimal m_UnitID;
        private string m_MaxMinGradMask;
    }
}
