/*
 * Reads FILE_SLUICE.GetY05_CRS directly as a collection, with no parameters declared and no error
 * parameter added.
 */
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.Services
{
    [RReadCollection("FILE_SLUICE.GetY05_CRS", AutoAddErrorParam = false, Method = RReadMethod.Direct)]
    internal class RLoadFileSluiceVariablesService : RCollectionServiceAdapter
    {
        public RLoadFileSluiceVariablesService() { }
    }
}
