/*
 * View model for an individual-service agreement. It lists every legal unit of the agreement's
 * owning legal entity, each wrapped with flags that record whether the unit is already linked to
 * the agreement and whether the user wants it linked. The list is built lazily from the owner, and
 * it is reset when the owner changes while StateID is 0. On save, the agreement's link collection
 * is cleared and refilled with only the changes, new links and existing links flagged Deleted,
 * before the base save runs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using QUARATOR.UIFactory;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.Properties.Agree;
using QUARATOR.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Legal;
using QUARATOR.WPF.Controls.Metrics;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    public class RServiceIndividualAgreeViewModel : LegalAgree_VM
    {
        /// <summary>
        /// One row per legal unit. DeleteFromN44 tracks the opposite of ShouldExist from the moment
        /// ShouldExist is set.
        /// </summary>
        public class _LegalUnitWrapper : RBaseObject
        {
            public _LegalUnitWrapper(decimal legalUnit, bool eddedFromInterface, bool existInN44)
            {
                // Loads the unit through the business object factory; the "as" cast gives null if
                // the object is not an RLegalUnit.
                LegalUnit = RBusinessObjectFactory.Current.GetObject(legalUnit, RObjectStandardTypes.LegalUnit) as RLegalUnit;
                EddedFromInterface = eddedFromInterface;
                ExistInN44 = existInN44;
                ShouldExist = ExistInN44;
                // This overrides the value the ShouldExist setter just wrote. An unlinked unit
                // therefore starts with both ShouldExist and DeleteFromN44 false, so saving adds
                // nothing for it until it is checked.
                DeleteFromN44 = false;
            }

            public RLegalUnit LegalUnit { get; private set; }

            private bool b_existInN44;
            public bool ExistInN44 
            {
                get
                {
                    return b_existInN44;
                }
                private set
                {
                    b_existInN44 = value;
                    RaisePropertyChanged(() => ExistInN44);
                }
            }

            public bool EddedFromInterface { get; private set; }

            public bool DeleteFromN44 { get; set; }

            private bool b_ShoulsExist;
            public bool ShouldExist 
            {
                get
                {
                    return b_ShoulsExist;
                }
                set
                {
                    b_ShoulsExist = value;
                    // For example, unchecking an already-linked unit sets DeleteFromN44 to true,
                    // which SaveAgree turns into a deleted link.
                    DeleteFromN44 = !value;
                    RaisePropertyChanged(() => ShouldExist);
                }
            }

            protected override void VirtLoad(IRSaveProvider pConnection)
            {
            }

        }


        public RServiceIndividualAgreeViewModel(IActivity activity, RServiceIndividualAgree agree)
            : base(activity, agree)
        { }


        protected RServiceIndividualAgree _ServiceAgree
        {
            get
            {
                return (AgreeVM as RServiceIndividualAgree);
            }
        }



        private ObservableCollection<_LegalUnitWrapper> col_legalUnitsCollection;
        public ObservableCollection<_LegalUnitWrapper> LegalUnits
        {
            get
            {
                if (this.col_legalUnitsCollection == null)
                {
                    // When the owner is not an RLegal, the list stays null and is tried again on
                    // the next read.
                    var legal = AgreeVM.Owner as RLegal;
                    if (legal != null)
                    {
                        var collLegalUnits = new RLegalUnitCollection(legal.ID);
                        col_legalUnitsCollection = new ObservableCollection<_LegalUnitWrapper>();
                        foreach (var legalUnit in collLegalUnits)
                        {
                            // The unit's Value is converted to a decimal id for the link lookup
                            // and the wrapper.
                            decimal legalUnitId = Convert.ToDecimal(legalUnit.Value);
                            // A linked unit gets EddedFromInterface false and ExistInN44 true, and
                            // an unlinked unit gets the reverse, so the two flags are always
                            // opposite.
                            if (pr_existLinkInN44(legalUnitId))
                                col_legalUnitsCollection.Add(new _LegalUnitWrapper(legalUnitId, false, true));
                            else
                                col_legalUnitsCollection.Add(new _LegalUnitWrapper(legalUnitId, true, false));
                        }
                    }
                }
                return this.col_legalUnitsCollection;
            }
        }


        private bool pr_existLinkInN44(decimal legalUnit)
        {
            // An agreement with an ID of 0 or less is treated as having no links.
            if (_ServiceAgree.ID <= 0)
                return false;
            bool result = false;
            // Linear scan of the agreement's links, matching on Mbid.
            foreach (var linkLegalUnit in _ServiceAgree.LegalUnits)
            {
                if (linkLegalUnit.Mbid == legalUnit)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }



        protected override void _agree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case("Owner"):
                    if (this.AgreeVM.Owner != null)
                        //Не перезагружаем список клиентов для активных и закрытых соглашений
                        if (_ServiceAgree.StateID == 0)
                        {
                            // Dropping the cache and notifying rebuilds the list for the new
                            // owner.
                            this.col_legalUnitsCollection = null;
                            this.RaisePropertyChanged(() => this.LegalUnits);
                        }
                    break;
            }
            // The base handler runs after this one for every property name.
            base._agree_PropertyChanged(sender, e);
        }


        /// <summary>
        /// Сохранить изменения в соглашении
        /// </summary>
        public override void SaveAgree(IRSaveProvider provider)
        {

            // The collection holds only the changes to save, so unchanged links are not added
            // back.
            _ServiceAgree.LegalUnits.Clear();

            // A null list is treated as empty, so the save still runs with the collection cleared.
            foreach (var status in LegalUnits ?? new ObservableCollection<_LegalUnitWrapper>())
            {
                // A unit that is not yet linked and is checked becomes a new link.
                if (status.EddedFromInterface && !status.DeleteFromN44 && status.ShouldExist)
                {
                    _ServiceAgree.LegalUnits.Add(new RAgreeLegalUnitLink(_ServiceAgree.ID, status.LegalUnit.ID));
                }
                else if (status.ExistInN44 && status.DeleteFromN44)
                {
                    // A linked unit that was unchecked is sent as an existing link with Deleted
                    // set. A linked unit that is still checked adds nothing.
                    RAgreeLegalUnitLink deletedLeleUnitLink;
                    deletedLeleUnitLink = new RAgreeLegalUnitLink(_ServiceAgree.ID, status.LegalUnit.ID);
                    deletedLeleUnitLink.New = false;
                    deletedLeleUnitLink.Deleted = true;
                    _ServiceAgree.LegalUnits.Add(deletedLeleUnitLink);
                }
            }
            // The base save runs only after the link collection has been rebuilt.
            base.SaveAgree(provider);
        }
    }
}
