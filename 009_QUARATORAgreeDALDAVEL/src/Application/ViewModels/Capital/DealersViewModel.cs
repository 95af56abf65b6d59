/*
 * View model for editing the dealers of one agreement. The agreement is loaded from AgreeId when
 * first needed, and the dealer collection is built from that agreement. Saving writes the
 * collection through the save provider before the base save runs. OK is enabled only when the base
 * allows it and at least one dealer is new or changed.
 */
namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.Capital
{
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.Client;
    using QUARATOR.Common;

    using QUARATOR.ViewModel.Core;
    using QUARATOR.Activity.Core;
    using System.Windows;

    /// <summary>
    /// Логика взаимодействия для добавления схемы Дилеров по договору
    /// </summary>
    public class DealersViewModel : RBaseEditablePhaseViewModel
    {
        private RBaseAgree _agree;

        private ROwnerDealerCollection _dealers;

        public DealersViewModel(IActivity activity)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
        }

        public decimal AgreeId { get; set; }

        public RBaseAgree Agree
        {
            get
            {
                // Reloads whenever AgreeId differs from the loaded agreement's ID, for example a
                // cached ID 5 with AgreeId 7. With no cached agreement and AgreeId 0, it returns
                // null.
                if ((this._agree == null && this.AgreeId > 0) || (this._agree != null && this._agree.ID != this.AgreeId))
                {
                    this._agree = new RBaseAgree(this.AgreeId);
                }

                return this._agree;
            }
        }

        public ROwnerDealerCollection Dealers
        {
            get
            {
                // Built once from the agreement current at first read and not rebuilt if AgreeId
                // changes later, so AgreeId should be set before Dealers is read.
                if (this._dealers == null)
                {
                    this._dealers = new ROwnerDealerCollection(this.Agree);
                }

                return this._dealers;
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            this.Dealers.Save(provider);            
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override bool OnCanOkCommand()
        {
            bool z = base.OnCanOkCommand();
            if (z == true)
            {
                foreach (RDealer item in this.Dealers)
                {
                    // One new or changed dealer is enough to enable OK; an empty list, or one with
                    // nothing changed, keeps OK disabled.
                    if (item.NeedToSave || item.New)
                        return true;
                }

                return false;
            }

            return z;
        }

        protected override void OnOkCommand()
        {
            base.OnOkCommand();
            // Errors are cleared only after the base OK handling has run.
            this.ErrorCollection.Clear();
        }
    }
}
