/*
 * Defines a hidden report field: its Initialize override runs the base setup, then marks the field
 * loaded, gives it the number domain and limits it to a single value.
 */
using QUARATOR.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Descrição resumida de RGroupCountParameterMetaData
    /// </summary>
    internal class RGroupCountParameterMetaData : RField
    {
        #region Public methods
        public RGroupCountParameterMetaData(IMetadataType typeDecl)
            :
            base(typeDecl, false)
        {
        }
        #endregion

        #region Protected methods
        protected override void Initialize()
        {
            // The base setup runs first, so the four assignments below replace whatever it sets
            // for these members.
            base.Initialize();

            _IsLoad = true;
            Domain = RDomainPull.NumberDomain;
            IsVisible = false;
            IsOnlyOneValue = true;
        }
        #endregion
    }
}
