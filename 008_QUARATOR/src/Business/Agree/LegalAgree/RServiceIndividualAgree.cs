/*
 * Extends the legal agreement with a lazily created collection of unit links and keeps it in step
 * on both save paths. VirtSave saves the link collection before the base agreement when it has
 * changed. SaveVirtualTables, only for a loaded agreement, clears the N44 virtual data and writes
 * one entry per link from its Agid and Mbid.
 */
using System.ComponentModel.DataAnnotations;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BankProduct;
using QUARATOR.BankProduct.Product;
using QUARATOR.Legal;
using QUARATOR.Agree.Services;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Договор на предоставление частных и публичных сервисов
    /// </summary>
    public class RServiceIndividualAgree : RLegalAgreeBase, IClientOrganizationAgree
    {
        #region Поля + конструкторы

        /// <summary>
        /// Created on the first read of LegalUnits and kept afterwards.
        /// </summary>
        private RAgreeLegalUnitLinkCollection col_legalUnits;

        /// <summary>
        /// Конструктор 
        /// </summary>
        public RServiceIndividualAgree(bool isNew = true) : base(isNew) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">ключ договора</param>
        public RServiceIndividualAgree(decimal id) : base(id) { }

        public RServiceIndividualAgree() {}

        #endregion

        #region Методы
        /// <summary>
        /// Коллекция Юридических лиц
        /// </summary>
        public RAgreeLegalUnitLinkCollection LegalUnits
        {
            get
            { 
                // The collection is built with the current ID. For a new agreement with ID 0 it
                // stays empty and is cached, so it is not reloaded once the agreement later gets
                // an ID.
                if (col_legalUnits == null)
                {
                    col_legalUnits = new RAgreeLegalUnitLinkCollection(this.ID);
                }
                return col_legalUnits;
            }
        }

        public override void SaveVirtualTables(IScriptState scriptState)
        {
            // When the agreement is not loaded nothing is written, not even the base tables.
            if (IsLoaded)
            {
                base.SaveVirtualTables(scriptState);
                N44ClearVirtualService clearAdapter = new N44ClearVirtualService();
                clearAdapter.Execute();
                foreach (var unit in LegalUnits)
                {
                    // Mbst is not passed, so only the agreement and unit IDs reach the virtual
                    // table.
                    var saveAdapter = new N44SaveVirtualService(unit.Agid, unit.Mbid);
                    saveAdapter.Execute();
                }
            }
        }
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // LegalUnits creates its collection when it is null, so the check that decides the
            // save is Changed.
            if (LegalUnits != null && LegalUnits.Changed)
            {
                LegalUnits.Save(pConnection);
            }
            base.VirtSave(pConnection);
        }
        #endregion



    }
}
