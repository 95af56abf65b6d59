/*
 * Represents an activity limit stored against a card number (PAN) and a variant. It is loaded and
 * saved through the rcard_net procedures, and deleting calls the same save procedure. The item's
 * state reaches that procedure as decimal flags: IsNew and IsDeleted are sent as 1 or 0. Just
 * before saving, an item whose values equal the empty template is flagged as deleted.
 */
using System;
using System.Linq.Expressions;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Card;

namespace QUARATOR.Card.Model.Implementation
{
    [RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = QUARATOR.Common.DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("", "Deleted", "IsDeleted", SavedOraType = QUARATOR.Common.DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]

    [RSavedClassProperty("CardNumber", "PAN", "PAN", LoadOraType = QUARATOR.Common.DbParameterType.Varchar2, LoadDirection = ParameterDirection.Input, SavedOraType = QUARATOR.Common.DbParameterType.Varchar2, SavedDirection = ParameterDirection.Input)]
    [RLoadProcedure("rcard_net.Load_CardLimitActivity", ThisOnly = true)]
    [RSavedProcedure("rcard_net.Save_CardLimitActivity", ThisOnly = true)]
    [RDeleteProcedure("rcard_net.Save_CardLimitActivity", ThisOnly = true)]

    public class RCardLimitActivity : RCardLimitActivityBase, ICardLimitActivity
    {
        private String pAN;

        [RSavedProperty("B21P002", "PAN")]
        public String PAN
        {
            get
            {
                CheckLoad();
                return pAN;
            }
            set
            {
                pAN = value;
                // Besides this property, the "Changed" notification is raised, as every saved
                // setter in the base class does.
                NotifyPropertyChanged(() => this.PAN);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("", "IsNew")]
        public Decimal IsNew { get { return (Decimal)(New ? 1 : 0); } }

        [RSavedProperty("", "Deleted")]
        public Decimal IsDeleted { get { return (Decimal)(Deleted ? 1 : 0); } }

        public RCardLimitActivity()
        {

        }

        /// <summary>
        /// Writes the PAN field directly, so building an item this way raises no PAN or "Changed"
        /// notification. The variant arrives as a decimal and is cast to the enum.
        /// </summary>
        public RCardLimitActivity(String CardNumber, Decimal limitActivityVariant, Boolean IsNew)
        {
            this.pAN = CardNumber;
            this.ActivityVariant = (LimitActivityVariants)limitActivityVariant;
            this.New = IsNew;
        }

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider provider)
        {
            // An item that has been reset to the empty template is sent with IsDeleted = 1, so
            // saving an emptied limit marks it for deletion instead of storing the empty values.
            Deleted = IsEmpty;
            base.VirtSave(provider);
        }
    }
}
