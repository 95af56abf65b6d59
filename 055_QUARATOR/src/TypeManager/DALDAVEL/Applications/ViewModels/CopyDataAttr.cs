namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс - для того что бы скопировать данные с атрибута, и что бы потом при необходимости можно было поменять
    /// </summary>
    public class CopyDataAttr
    {
        /// <summary>
        /// Plain snapshot with no change notification; it is filled by ForCopy and read back by
        /// BackCopy.
        /// </summary>
        public CopyDataAttr()
        {

        }

        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Weight { get; set; }
        public string MaxValue { get; set; }
        public string MinValue { get; set; }
        public int Scale { get; set; }
        public string MaskValue { get; set; }
        public bool IsAccrualCopy { get; set; }
    }
}
