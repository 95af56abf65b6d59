/*
 * Declares the update service for validation rules: it inherits everything from
 * RValidationRule_InsertService and differs only in the procedure named by its attribute and in
 * AutoAddErrorParam being true.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.Core.Metadata;
using QUARATOR.ViewModel.Application;
using QUARATOR.Core.Metadata.ValidationRule;


namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RServiceNameAttribute("TYPE_MANAGER.ValidationRule_Update", AutoAddErrorParam = true)]
    internal class RValidationRule_UpdateService : RValidationRule_InsertService
    {
        #region Конструктор

        public RValidationRule_UpdateService() { }

        #endregion
    }
}
