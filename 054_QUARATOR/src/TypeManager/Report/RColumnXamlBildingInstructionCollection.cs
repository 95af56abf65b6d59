/*
 * Holds report-column XAML building instructions and writes their XML with the root renamed to
 * ArrayOfRXamlBildingInstructionOfRReportColumn, which carries the direction value as an
 * attribute.
 */
namespace QUARATOR.TypeManager.Report
{
    public class RColumnXamlBildingInstructionCollection : RXamlBildingInstructionCollection<global::QUARATOR.Business.TypeManager.Report.RReportColumn>
    {
        /// <summary>
        /// Read only by GetXML, which writes it into the root element.
        /// </summary>
        private global::QUARATOR.Business.TypeManager.Report.DirectionMode _directionAdditionalPropery;

        public RColumnXamlBildingInstructionCollection()
            : base()
        { }

        [System.Xml.Serialization.XmlAnyAttribute()]
        public global::QUARATOR.Business.TypeManager.Report.DirectionMode DirectionAdditionalPropery
        {
            get
            {
                return this._directionAdditionalPropery;
            }
            set
            {
                this._directionAdditionalPropery = value;
            }
        }

        public override string GetXML()
        {
            string xml = base.GetXML();

            // Plain text replacement on the base output, so every occurrence of either tag text is
            // renamed. The opening tag gains DirectionAdditionalPropery, formatted as the enum's
            // name, followed by a space ahead of its existing attributes.
            return xml.Replace("/RColumnXamlBildingInstructionCollection>", "/ArrayOfRXamlBildingInstructionOfRReportColumn>")
                      .Replace("<RColumnXamlBildingInstructionCollection", string.Format("<ArrayOfRXamlBildingInstructionOfRReportColumn DirectionAdditionalPropery=\"{0}\" ", DirectionAdditionalPropery));
        }
    }
}
