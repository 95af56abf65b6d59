/*
 * Represents one T41 row as an editable object. VirtLoad(IRSaveProvider) queries the row by ID and
 * passes the reader to Load, VirtLoad(IDataRecord) copies the columns into the properties, and
 * VirtSave sends the current values to SaveInterestMethodAdapter. Every getter calls CheckLoad
 * before returning its field. Every setter raises a notification for itself and for "Changed".
 * RInterestShema creates instances of this class from its stored method code.
 */
using System;
using System.Linq;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Financial.Account
{
    /// <summary>
    /// Loading and saving are supplied by the VirtLoad and VirtSave overrides in this class.
    /// </summary>
    [RSavedProcedure("Dummy")]
    [RLoadProcedure("Dummy")]
    public class RInterestMethod : QUARATOR.Business.TypeManager.Report.RBaseViewObject
    {
        /// <summary>
        /// _IsLoad takes the IsNew value, so a new object starts flagged as loaded and an existing
        /// one does not. The getters call CheckLoad before every read.
        /// </summary>
        public RInterestMethod(decimal ID, bool IsNew)
        {
            this.ID = ID;
            this.New = IsNew;
            _IsLoad = IsNew;
        }

        /// <summary>
        /// Selects all T41 columns for the row whose T41INMC equals the bound ID.
        /// </summary>
        private static string sSQL =
            @"Select * from T41 where T41INMC=:ID";

        /// <summary>
        /// Binds this.ID to :ID and reads at most one row. The reader is disposed when the using
        /// block ends, whether Load succeeds or throws.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            RBaseCommand BaseCommand = new RBaseCommand(sSQL);
            BaseCommand.Parameters.Add("ID", this.ID);

            using (IDataReader R = pConnection.ExecuteReader(BaseCommand.SQL, BaseCommand.Parameters))
            {
                // Only the first row is passed to Load. When no row comes back, a plain Exception
                // is thrown whose message carries the ID.
                if (R.Read())
                    Load(R);
                else
                    throw new Exception(string.Format("Ошибка загрузки  {0}", this.ID));
            }
        }

        /// <summary>
        /// Builds a new adapter from the current property values on each save. Unlike
        /// RInterestShema.VirtSave, it does not read the ID back afterwards.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            var service = new SaveInterestMethodAdapter(this);
            service.Execute(pConnection);
        }

        /// <summary>
        /// Backing fields for the properties below; Name is kept in the base class instead.
        /// </summary>
        private string descr;
        private decimal terms;
        private decimal treshSum;
        private decimal treshPeriod;
        private string compSum;
        private string interestSum;
        private decimal interestPeriod;

        /// <summary>
        /// The getter and setter go through base.Name, so this property shares its storage with the
        /// base class.
        /// </summary>
        [RSavedPropertyAttribute("", "Name")]
        public string Name
        {
            get
            {
                this.CheckLoad();
                return base.Name;
            }
            // Raising "Changed" after the specific property lets listeners react to any edit
            // through one name.
            set
            {
                base.Name = value;
                this.NotifyPropertyChanged(() => this.Name);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "Descr")]
        public string Descr
        {
            get
            {
                this.CheckLoad();
                return this.descr;
            }
            set
            {
                this.descr = value;
                this.NotifyPropertyChanged(() => this.Descr);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "Terms")]
        public decimal Terms
        {
            get
            {
                this.CheckLoad();
                return this.terms;
            }
            set
            {
                this.terms = value;
                this.NotifyPropertyChanged(() => this.Terms);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "TreshSum")]
        public decimal TreshSum
        {
            get
            {
                this.CheckLoad();
                return this.treshSum;
            }
            set
            {
                this.treshSum = value;
                this.NotifyPropertyChanged(() => this.TreshSum);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "TreshPeriod")]
        public decimal TreshPeriod
        {
            get
            {
                this.CheckLoad();
                return this.treshPeriod;
            }
            set
            {
                this.treshPeriod = value;
                this.NotifyPropertyChanged(() => this.TreshPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "CompSum")]
        public string CompSum
        {
            get
            {
                this.CheckLoad();
                return this.compSum;
            }
            set
            {
                this.compSum = value;
                this.NotifyPropertyChanged(() => this.CompSum);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "InterestSum")]
        public string InterestSum
        {
            get
            {
                this.CheckLoad();
                return this.interestSum;
            }
            set
            {
                this.interestSum = value;
                this.NotifyPropertyChanged(() => this.InterestSum);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedPropertyAttribute("", "InterestPeriod")]
        public decimal InterestPeriod
        {
            get
            {
                this.CheckLoad();
                return this.interestPeriod;
            }
            set
            {
                this.interestPeriod = value;
                this.NotifyPropertyChanged(() => this.InterestPeriod);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Copies each T41 column into its property through the setter, so loading raises the same
        /// notifications as an edit. A DBNull column is skipped and the property keeps its previous
        /// value. For example, a null T41INMD leaves Descr null on a fresh object.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            object obj;
            obj = row["T41INMC"];
            if (obj != DBNull.Value)
            {
                // The ID read from the row replaces the one given to the constructor.
                this.ID = Convert.ToDecimal(obj);
            }
            obj = row["T41INMN"];
            if (obj != DBNull.Value)
            {
                this.Name = obj.ToString();
            }
            obj = row["T41INMD"];
            if (obj != DBNull.Value)
            {
                this.Descr = obj.ToString();
            }
            obj = row["T41INMT"];
            if (obj != DBNull.Value)
            {
                // Numeric columns go through Convert.ToDecimal and text columns through ToString.
                this.Terms = Convert.ToDecimal(obj);
            }
            obj = row["T41IMTS"];
            if (obj != DBNull.Value)
            {
                this.TreshSum = Convert.ToDecimal(obj);
            }
            obj = row["T41IMTP"];
            if (obj != DBNull.Value)
            {
                this.TreshPeriod = Convert.ToDecimal(obj);
            }
            obj = row["T41IMCS"];
            if (obj != DBNull.Value)
            {
                this.CompSum = obj.ToString();
            }
            obj = row["T41IMIS"];
            if (obj != DBNull.Value)
            {
                this.InterestSum = obj.ToString();
            }
            obj = row["T41IMIP"];
            if (obj != DBNull.Value)
            {
                this.InterestPeriod = Convert.ToDecimal(obj);
            }
            // Runs after every column has been assigned, so SetDinProp sees the loaded values.
            this.SavedPropColl.SetDinProp(this);
        }
    }
}
