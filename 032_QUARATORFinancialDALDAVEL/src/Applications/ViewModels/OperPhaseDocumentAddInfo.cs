namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.Business.Core.Service;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.FinancialMonitoring.Oes;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// ViewModel для дополнительной информации платежного документа фазы
    /// </summary>
    public class OperPhaseDocumentAddInfo: RObject
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="od">Платежный документ фазы</param>
        public OperPhaseDocumentAddInfo(QUARATOR.Business.BankOperation.IOperationDocument od)
            : base(od.ID, 200)
        {
        }

        /// <summary>
        /// Чтение с сервера
        /// </summary>
        /// <param name="pConnection">Провайдер соединения</param>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // Загрузка уже не происходит
            // Происходит в виде заполнения из сервиса 
        }

        /// <summary>
        /// Проверка наличия кода 6001 при заполненных признаках подозрительности.
        /// </summary>
        /// <param name="provider">Провайдер соединения</param>
        /// <returns></returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // The base result collects any earlier errors; the 6001 check only adds to it and
            // never clears it.
            var result = base.VirtValidateBeforeSaving(provider);

            // The three attributes are looked up by system name; each is cast to a
            // single-value attribute and its Value to List<string>, so a missing attribute or a
            // value of another type ends in a NullReferenceException below.
            var codeThree = this[AttributeSystemName.SUSPECT_OPERATION_CODES] as IAttributeSingleValue;
            var flagsSuspicious = this[AttributeSystemName.UNUSUAL_OPERATION_CODES] as IAttributeSingleValue;
            var codesSuspicious = this[AttributeSystemName.SUSPECT_OPERATION_CRITERIA] as IAttributeSingleValue;

            var codeThreeList = codeThree.Value as List<string>;
            var flagsSuspiciousList = flagsSuspicious.Value as List<string>;
            var codesSuspiciousList = codesSuspicious.Value as List<string>;

            // The check only applies when at least one suspicion flag or suspicion code is set;
            // with both lists empty, nothing is added.
            if (flagsSuspiciousList.Count > 0 || codesSuspiciousList.Count > 0)
            {
                // Counting matches against zero means that code 6001 anywhere in the list, even
                // more than once, satisfies the rule.
                if (codeThreeList.Count(v => v == SuspectOperationCodesReference.Code_6001.Code) == 0)
                {
                    // The severity comes from the functionality settings; when none is configured
                    // for this key, a missing 6001 is let through silently.
                    var functionality = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.ValidationFinMonPhases, "CODE_6001_ABSENCE");
                    if (functionality != null)
                    {
                        // Any other error level adds nothing, so the rule can be switched off by
                        // configuration.
                        if (functionality.ErrorLevel == RFunctionalityErrorLevels.Error)
                        {
                            result.Add(new RError(
                                "TEXT", functionality.GetErrorMessage(string.Empty)));
                        }
                        else if (functionality.ErrorLevel == RFunctionalityErrorLevels.Warning)
                        {
                            result.Add(new RWarning(
                                "TEXT", functionality.GetErrorMessage(string.Empty)));
                        }
                    }
                }
            }

            return result;
        }
    }
}
