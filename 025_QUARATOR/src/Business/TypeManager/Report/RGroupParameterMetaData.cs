/*
 * Defines a report field that is also declared as a parameter, a name holder and a source of
 * possible values. Its Initialize override runs the base setup and then marks the field loaded.
 * Its Role always reports Function.
 */
using QUARATOR.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Descrição resumida de RGroupParameterMetaData
    /// </summary>
    internal class RGroupParameterMetaData : RField, IParameterMetaData, IName, IHavePossibleValues
    {
        #region Public methods
        public RGroupParameterMetaData(IMetadataType typeDecl)
            :
            base(typeDecl, false)
        {
        }
        #endregion

        #region Protected methods
        protected override void Initialize()
        {
            base.Initialize();

            // This is set after base.Initialize, so this value wins over anything the base
            // assigns.
            _IsLoad = true;
        }
        #endregion

        #region IParameterMetaData interface implementation
        /// <summary>
        /// Because this is an explicit implementation, Role is reachable only through an
        /// IParameterMetaData reference.
        /// </summary>
        CydaLixParameterRole IParameterMetaData.Role
        {
            get { return CydaLixParameterRole.Function; }
        }
        #endregion

    }
}
