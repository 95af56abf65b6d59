using System;
using System.Collections.ObjectModel;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Коллекция атрибутов для каждого типа (Расчетный счет(CTYP=767), Банк(CTYP=769)).
    /// </summary>
    public class IndikatorPayRaitingKorrAccountCollection : ObservableCollection<IndikatorPayRaitingKorrAccount>
    {

        public IndikatorPayRaitingKorrAccountCollection()
        {

        }

        /// <summary>
        /// Загрузка коллекции всех строк - Показатели платежного рейтинга для двух типов: Расчетный счет(CTYP=767) и Банк(CTYP=769)
        /// из таблицы Показатели платежного рейтинга(BOJTYPE=7)
        /// </summary>
        public void Load()
        {
            //Расчетный счет
            RType dbType = (RType)RTypePull.CreateMetadataType(RObjectStandardTypes.AnalyticalAccount);
            // attrKorAccount and attrBank are set only here; Save uses them, so Load must run
            // before Save.
            attrKorAccount = dbType.Attributes.FindBySystemName(QUARATOR.Business.TypeManager.AttributeSystemName.Неав_атрибут);

            //Банк
            RType dbTypeBank = (RType)RTypePull.CreateMetadataType(RObjectStandardTypes.Bank);
            attrBank = dbTypeBank.Attributes.FindBySystemName(QUARATOR.Business.TypeManager.AttributeSystemName.Неав_атрибут);

            //НЕ РЕЙТИНГ!!!
            //Расчетный счет
            foreach (QUARATOR.Business.TypeManager.IAttribute indOI in attrKorAccount.ChildrenAttributes)
            {
                // Children named "rating" are skipped for the settlement-account type only; all
                // bank children are kept.
                if (indOI.Name != "rating")
                {
                    IndikatorPayRaitingKorrAccount ind = new IndikatorPayRaitingKorrAccount(indOI);
                    this.Add(ind);
                }
            }
            //Банк
            foreach (QUARATOR.Business.TypeManager.IAttribute indOI in attrBank.ChildrenAttributes)
            {
                IndikatorPayRaitingKorrAccount ind = new IndikatorPayRaitingKorrAccount(indOI);
                this.Add(ind);
            }

        }

        /// <summary>
        /// Сохранить все измениния из формы по Показателям платежного 
        /// </summary>
        /// <param name="objIscript"></param>
        public void Save(QUARATOR.Core.OperationEngine.IScriptState objIscript)
        {
            foreach (IndikatorPayRaitingKorrAccount item in this)
            {//Выбираем каждую строку Ставка с вида
                var attr = item.Attr;

                //Для того, чтобы добавить признак начислять если не начислять. 
                QUARATOR.Core.Metadata.Indikator ind = attr as QUARATOR.Core.Metadata.Indikator;
                // Accrual is stored as the string "1" or "0", the same form the item constructor
                // reads back.
                ind.Accrual = item.Accrual ? "1" : "0";

                // AddedItem 1 marks the attribute as deleted; value 2 registers it as a new child
                // of its type. Value 0 leaves it unchanged apart from Accrual.
                if (item.AddedItem == 1)
                {
                    item.Attr.Deleted = true;
                }
                else if (item.AddedItem == 2)
                {
                    QUARATOR.TypeManager.RAttributeDopInfoRealization adinfo =
                    new QUARATOR.TypeManager.RAttributeDopInfoRealization(item.Attr, true);
                    adinfo.New = true;
                    adinfo.IsStandard = item.Attr.IsStandard;
                    item.Attr.Realizations.Add(adinfo);
                    item.Attr.New = true;
                    ind.Domain = QUARATOR.TypeManager.RDomainPull.NumberDomain;


                    // Добавляем в коллекцию атрибутов каждого типа измененные данные (Расчетный счет(CTYP=767), Банк(CTYP=769)),
                    // чтобы потом выполнить сохранение всех атрибутов в базу данных в методе Save
                    //Расчетный счет
                    if (((QUARATOR.Business.Core.IBDObjectReference)item.TypeObj).ID == 767)
                    {
                        attrKorAccount.ChildrenAttributes.Add(item.Attr);
                    }
                    //Банк
                    else if (((QUARATOR.Business.Core.IBDObjectReference)item.TypeObj).ID == 769)
                    {
                        attrBank.ChildrenAttributes.Add(item.Attr);
                    }

                }
            }

            // Сохранение Показателей платежного рейтинга каждого типа (Расчетный счет(CTYP=767), Банк(CTYP=769),
            IRSaveProvider objProvider = null;
            try
            {
                objProvider = REnvironment.Current.SaveProviderPool.GetProvider();
                // Both parent attributes are saved in one transaction, so the bank changes commit
                // or roll back together with the account changes.
                objProvider.BeginTransaction(objIscript);

                attrKorAccount.Save(objProvider);

                // Сохранение атрибутов типа Банк
                attrBank.Save(objProvider);

                objProvider.Commit();
            }
            catch (Exception e)
            {
                // If GetProvider itself throws, objProvider is still null when this line runs.
                objProvider.Rollback();
                throw new RGeneralException("Ошибка сохранения коллекции Показателей платежного рейтинга", e);
            }
        }


        QUARATOR.Business.TypeManager.IAttribute attrKorAccount;
        QUARATOR.Business.TypeManager.IAttribute attrBank;



        /// <summary>
        /// Скопировать поля из объекта IAttribute Показателя ав. платежа, для того, чтобы в случае отмена копирования данных
        /// данные можно было вернуть в первоначальное состояние
        /// </summary>
        public void CopyData()
        {
            foreach (IndikatorPayRaitingKorrAccount item in this)
            {
                item.ForCopy();
            }
        }


        /// <summary>
        /// Вернуть данные в IAttribute Показателя ав. платежа,  
        /// </summary>
        public void BackCopyData()
        {
            foreach (IndikatorPayRaitingKorrAccount item in this)
            {
                item.BackCopy();
            }
        }

    }

}
