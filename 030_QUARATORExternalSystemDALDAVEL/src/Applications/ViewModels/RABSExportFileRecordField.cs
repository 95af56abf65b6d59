/*
 * Holds one parsed field of an export-file record as three strings: short name, name and value,
 * tagged with the saved-property names ATTR, CODE and TEXT. Each getter calls CheckLoad before
 * reading and returns an empty string in place of null. Each setter raises a change notification.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;


namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("DUMMY", AutoAddErrorParam = false)]
    public  class RABSExportFileRecordField : RBaseObject
    {
        #region Fields
        private string shortName;
        private string name;
        private string value;

        #endregion
        #region Properties

        [RSavedProperty("ATTR")]
        public string ShortName
        {
            get
            {
                // CheckLoad runs before every read, so the value comes from the loaded state; an
                // unset value is then normalised to an empty string.
                CheckLoad();
                if (string.IsNullOrEmpty(shortName))
                {
                    shortName = string.Empty;
                }
                return shortName;
            }
            set
            {
                shortName = value;
                RaisePropertyChanged(() => ShortName);
            }
        }
        [RSavedProperty("CODE")]
        public string Name
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(name))
                {
                    name = string.Empty;
                }
                return name;
            }
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        [RSavedProperty("TEXT")]
        public string Value
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(value))
                {
                    value = string.Empty;
                }
                return value;
            }
            set
            {
                // The setter parameter hides the field of the same name, so the field has to be
                // written through this.
                this.value = value;
                RaisePropertyChanged(() => Value);
            }
        }
        #endregion
    }
}
