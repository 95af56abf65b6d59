/*
 * Describes an exchange file format that is read from the FileExchangeFormatTypes standard
 * collection instead of the database, which is why VirtLoad is overridden. Loading finds the
 * collection item by ID and takes the item's name and an application object built from its string
 * ID. Reading Application calls CheckLoad, so the first read triggers this lookup.
 */
using System.Xml.Serialization;

using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Core;

namespace QUARATOR.ExternalSystem
{
    [RLoadProcedureAttribute("DUMMY", AutoAddErrorParam = false)]
    [RSavedProcedureAttribute("DUMMY")]
    [RDeleteProcedureAttribute("DUMMY", AutoAddErrorParam = false)]
    public class RExchangeFileFormat: RObject
    {
        public RExchangeFileFormat(decimal iD): base(iD)
        {
        }

        private RExchangeFileTypeApplicattion application;
        public RExchangeFileTypeApplicattion Application 
        {
            get 
            {
                CheckLoad();
                return application;
            }
            private set 
            {
                application = value;
                RaisePropertyChanged(() => Application);
            }
        }
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // The decimal ID is cast to int for the lookup; if no item matches, Name and
            // Application are left unset.
            var type = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.FileExchangeFormatTypes).FindByID((int) ID);
            if (type != null)
            {
                Name = ((IName)type).Name;
                Application = new RExchangeFileTypeApplicattion(type.StringID);
            }
        }
    }
}
