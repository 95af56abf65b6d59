/*
 * Support types for testing address templates against the database. OwnerTypeList gives a
 * selectable owner-type list that starts with a -1 placeholder. TestAddressTemplate checks a
 * template string through a service call. TestTemplateAddress loads sample results for a template,
 * owner status and address type as AddressTemplateResult rows. In edit mode the unsaved template
 * is written inside a transaction that is always rolled back, so the test sees the edits without
 * keeping them.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Interface.SQLBuilder;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    public class OwnerTypeList : RObjectCollection<OwnerType>
    {
        public OwnerTypeList()
        {
            // The placeholder has ID -1 and auto-load turned off, and it is placed first, before
            // the real owner types.
            OwnerType TempOwnerType = new OwnerType();
            TempOwnerType.DisableAutoLoad = true;
            TempOwnerType.ID = -1;
            TempOwnerType.Name = "<не задано>";
            this.Add(TempOwnerType);
            this.AddRange(OwnerTypes.GetOwnerTypes());
        }
    }

    /// <summary>
    /// Sends the template string as p_sATEM. After Execute, P_ERROR and P_ERROR_PARAM carry error
    /// text and p_sMask carries a mask, each up to 32000 characters.
    /// </summary>
    [RServiceName("ADRESS.Test_T73ATEM", AutoAddErrorParam = false)]
    public class TestAddressTemplate : RExecServiceAdapter
    {
        public TestAddressTemplate(string AddressTemplate)
        {
            this.AddressTemplate = AddressTemplate;
        }
        [RServicePropertyAttribute("p_sATEM", Direction = System.Data.ParameterDirection.Input)]
        public string AddressTemplate { get; set; }

        [RServicePropertyAttribute("P_ERROR", Direction = System.Data.ParameterDirection.Output, 
            OutDbType = DbParameterType.String, Size = 32000)]
        public string P_ERROR { get; set; }
        [RServicePropertyAttribute("P_ERROR_PARAM", Direction = System.Data.ParameterDirection.Output,
            OutDbType = DbParameterType.String, Size = 32000)]
        public string P_ERROR_PARAM { get; set; }
        [RServicePropertyAttribute("p_sMask", OutDbType = DbParameterType.String, Direction = System.Data.ParameterDirection.Output, Size = 32000)]
        public string Mask { get; set; }
    }

    /// <summary>
    /// Класс для создания поля в гриде
    /// </summary>
    [RSavedClassProperty("CODE", "ID")]
    [RSavedClassProperty("TemplateText", "Name")]
    public class AddressTemplateResult : RObject
    {
        public AddressTemplateResult() { }
    }
    
    /// <summary>
    /// Rows come from ADRESS.TEST_TEMPLATE_ADDRESS keyed by CODE. Each row becomes an
    /// AddressTemplateResult whose ID is CODE and whose Name is TemplateText. TemplateID,
    /// MemberStatus and AddressType are passed as p_nATID, p_nMBST and p_nADRT.
    /// </summary>
    [RReadCollection("ADRESS.TEST_TEMPLATE_ADDRESS", ColID = "CODE")]
    public class TestTemplateAddress : RObjectCollection<AddressTemplateResult>


    {
        #region Private Methods

        /// <summary>
        /// Метод вызываемый из конструктора
        /// </summary>
        /// <param name="template">Шаблон</param>
        /// <param name="IsEditMode">Режим редактирования (или просмотра)</param>
        private void m_Load(RAddressTemplate template, bool IsEditMode)
        {
            // In view mode the stored template is read as it is.
            if (!IsEditMode)
            {
                this.Load();
            }
            else
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // In edit mode the current edits are saved and read back through the same
                    // provider, so the query runs inside the transaction and sees them. The
                    // finally block rolls back even when Save or Load throws, so the test never
                    // persists anything.
                    provider.BeginTransaction(null);
                    try
                    {
                        template.Save(provider);
                        this.Load(provider);
                    }
                    finally
                    {
                        provider.Rollback();
                    }
                }
            }
        }
       
        #endregion Private Methods

        public TestTemplateAddress(RAddressTemplate template,bool IsEditMode)
        {
            // The parameter properties are set before m_Load because loading reads them.
            this.TemplateID = template.ID;
            this.MemberStatus = template.MemberStatus;
            this.AddressType = template.AddressType;
            m_Load(template,IsEditMode);
        }
        public TestTemplateAddress(RAddressTemplate template, decimal MemberStatus, decimal AddressType, bool IsEditMode)
        {
            this.TemplateID = template.ID;
            this.MemberStatus = MemberStatus;
            this.AddressType = AddressType;
            m_Load(template, IsEditMode);
        }
        [RServiceProperty("p_nATID")]
        public decimal TemplateID { get; set; }

        [RServiceProperty("p_nMBST")]
        public decimal MemberStatus { get; set; }

        [RServiceProperty("p_nADRT")]
        public decimal AddressType { get; set; }
    }
}
