using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Oes;
using LANVOVO.Payment.DALDAVEL.Service;
using QUARATOR.TypeManager;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Дополнение фазы документа операции 
    /// </summary>
    public class OperPhaseDocumentAddInfo : RObject
    {
        /// <summary>
        /// Добавить список документов доп. информации <see cref="od">Документ операции</see> 
        /// </summary>
        /// <param name="od"></param>
        public OperPhaseDocumentAddInfo(IOperationDocument od)
            : base(((IDraftOperationDocument)od).ID, 200)
        {
        }

        /// <summary>
        /// Загрузить документы доп. информации с <see cref="pConnection">вирутальных таблиц B88</see> 
        /// </summary>
        /// <param name="pConnection"><see cref="IRSaveProvider"/></param>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
        }

        /// <summary>
        /// Валидация фазы ОД
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // When either additional info list has entries, code 6001 must be among the suspect
            // operation codes; the configured level decides whether its absence is an error, a
            // warning or nothing.
            IErrorCollection result;
            const AttributeSystemName codeAttributeSystemName = AttributeSystemName.SUSPECT_OPERATION_CODES; //Коды признаков подозрительной операции ДИ
            const AttributeSystemName additionInfo1AttributeSystemName = AttributeSystemName.AdditionalInfo1; //Дополнительная информация (1)
            const AttributeSystemName additionInfo2AttributeSystemName = AttributeSystemName.AdditionalInfo2; //Дополнительная информация (2)
            result = base.VirtValidateBeforeSaving(provider);
            var codes = this[codeAttributeSystemName] as IAttributeSingleValue;
            var add1 = this[additionInfo1AttributeSystemName] as IAttributeSingleValue;
            var add2 = this[additionInfo2AttributeSystemName] as IAttributeSingleValue;
            // Each attribute is expected to hold a List<string>; a missing attribute or a value of
            // another type is treated as an empty list.
            var cv = (codes != null ? codes.Value as List<string> : null) ?? new List<string>();
            var av1 = (add1 != null ? add1.Value as List<string> : null) ?? new List<string>();
            var av2 = (add2 != null ? add2.Value as List<string> : null) ?? new List<string>();
            if (av1.Count > 0 || av2.Count > 0)
            {
                if (cv.Count(v => v == SuspectOperationCodesReference.Code_6001.Code) == 0)
                {
                    // With no level configured for CODE_6001_ABSENCE the check adds nothing, and a
                    // level other than Error or Warning adds nothing either.
                    var errorLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.FinancialMonitoring, "CODE_6001_ABSENCE");
                    if (errorLevel != null)
                    {
                        if (errorLevel.ErrorLevel == RFunctionalityErrorLevels.Error)
                        {
                            result.Add(new RError("TEXT", errorLevel.GetErrorMessage(string.Empty)));
                        }
                        else if (errorLevel.ErrorLevel == RFunctionalityErrorLevels.Warning)
                        {
                            result.Add(new RWarning("TEXT", errorLevel.GetErrorMessage(string.Empty)));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Сохранить документы доп. информации в <see cref="pConnection">вирутальных таблиц B88</see> 
        /// </summary>
        /// <param name="pConnection"><see cref="IRSaveProvider"/></param>
        public void SaveInVirtualTables(IRSaveProvider pConnection)
        {
            // All virtual rows are cleared before any are added, so a second save does not leave
            // rows behind from attributes that are now empty.
            var vsClear = new OperPhaseDocumentAddInfoClearVirtualService();
            vsClear.Execute(pConnection);
            var vs = new OperPhaseDocumentAddInfoSaveVirtualService(this);
            var type = TypeManager.RTypePull.GetTypeDeclaration(
                    TypeID //OD
                );
            // Only attributes with an additional info realization are written; ToList takes a
            // snapshot of them before the loop.
            IEnumerable<IAttribute> attrs = type.AllAttributes.Where(p => p.IsHasDopInfoRealization).ToList();
            IAttributeValue attrValue;
            foreach (var attr in attrs)
            {
                if (TryGetValue(attr, out attrValue))
                {
                    // Empty values are skipped, so an attribute cleared on screen is simply absent
                    // after the clear step above.
                    if (attrValue.IsEmpty) continue;
                    // One service instance is reused, and Attr is replaced before each Execute, so
                    // each call sends one attribute.
                    vs.Attr = attrValue;
                    vs.Execute(pConnection);
                }
            }
        }
    }
}
