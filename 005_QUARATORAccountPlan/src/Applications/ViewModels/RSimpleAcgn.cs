/*
 * Holds one account-group record for WPF binding, with identifiers, a type description, several
 * behaviour flags and category and parent-type names. An instance is filled either from explicit
 * values or from one data-reader row, where numeric flag columns become booleans. Each setter
 * raises PropertyChanged for its own name. Name and Comment also raise FullName, the read-only
 * text that combines the two.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using QUARATOR.Collection;
using QUARATOR.AccountPlan.Models;
using QUARATOR.AccountPlan.Interface;
using QUARATOR.Common;
namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    public class RSimpleAcgn : INotifyPropertyChanged
    {
        #region PrivateMember

        private decimal _id;
        private string _name;
        /// <summary>
        /// Filled from the Sost column by the reader constructor.
        /// </summary>
        private decimal _sostId;
        private string _comment;
        /// <summary>
        /// Filled from the Type column; TypeDescription comes from the TypeName column.
        /// </summary>
        private decimal _memberType;
        private string _typeDescription;
        private bool _isKeepBilling;
        private bool _isSaldo;
        private bool _isValidateResidues;
        private bool _openAuto;
        private bool _openAlter;
        private bool _isTech;
        private bool _isCashAccount;
        private string _nameCategory;
        private string _nameParentAccountType;

        #endregion

        #region Constructors

        public RSimpleAcgn()
        {
            
        }

        /// <summary>
        /// Values go through the property setters, so each one raises PropertyChanged. No handler
        /// is attached during construction, so nothing is notified.
        /// </summary>
        public RSimpleAcgn(
            decimal ID,
            string Name,
            decimal SostId, 
            string Comment,
            decimal MemberType,
            string TypeDescription,
            bool IsKeepBilling,
            bool IsSaldo,
            bool IsValidateResidues,
            bool OpenAuto,
            bool OpenAlter,
            bool IsTech, 
            bool IsCashAccount,
            string NameCategory,
            string NameParentAccountType)
	{
		 this.ID = ID;
            this.Name = Name;
            this.SostId = SostId;
            this.Comment = Comment;
            this.MemberType = MemberType;
            this.TypeDescription = TypeDescription;
            this.IsKeepBilling = IsKeepBilling;
            this.IsSaldo = IsSaldo;
            this.IsValidateResidues = IsValidateResidues;
            this.OpenAuto = OpenAuto;
            this.OpenAlter = OpenAlter;
            this.IsTech = IsTech;
            this.IsCashAccount = IsCashAccount;
            this.NameCategory = NameCategory;
            this.NameParentAccountType = NameParentAccountType;
	}

        /// <summary>
        /// Several column names differ from the property names: Sost gives SostId, Type gives
        /// MemberType, TypeName gives TypeDescription, CategoryName gives NameCategory and
        /// ParentName gives NameParentAccountType. Convert.ToDecimal throws InvalidCastException on
        /// DBNull, while ToString on DBNull gives an empty string.
        /// </summary>
        public RSimpleAcgn(IRDataReader reader)
        {
            ID = Convert.ToDecimal(reader["ID"]);
            Name = reader["Name"].ToString();
            SostId = Convert.ToDecimal(reader["Sost"]);
            Comment = reader["Comment"].ToString();
            MemberType = Convert.ToDecimal(reader["Type"]);
            TypeDescription = reader["TypeName"].ToString();
        
            // Each flag is true only when the column converts to exactly 1. For example, 0 or 2
            // gives false. A text value is parsed first, so "1" also gives true.
            IsKeepBilling = Convert.ToDecimal(reader["IsKeepBilling"]) == 1;
            IsSaldo = Convert.ToDecimal(reader["IsSaldo"]) == 1;
            IsValidateResidues = Convert.ToDecimal(reader["IsValidateResidues"]) == 1;
            OpenAuto = Convert.ToDecimal(reader["OpenAuto"]) == 1;
            OpenAlter = Convert.ToDecimal(reader["OpenAlter"]) == 1;
            IsTech = Convert.ToDecimal(reader["IsTech"]) == 1;

            IsCashAccount = Convert.ToDecimal(reader["IsCashAccount"]) == 1;

            // Both name columns are read as text, so DBNull here becomes an empty string rather
            // than null.
            NameCategory = reader["CategoryName"].ToString();
            NameParentAccountType = reader["ParentName"].ToString();
        }

        #endregion

        #region Properties

        public decimal ID
        {
            get { return _id; }
            set 
            { 
                _id = value;
                NotifyPropertyChanged("ID");
            }
        }

        public string Name
        {
            get { return _name; }
            set 
            { 
                _name = value;
                NotifyPropertyChanged("Name");
                // FullName depends on Name, so bound displays of FullName are refreshed too.
                NotifyPropertyChanged("FullName");
            }
        }

        public decimal SostId
        {
            get { return _sostId; }
            set 
            { 
                _sostId = value;
                NotifyPropertyChanged("SostId");
            }
        }

        public string Comment
        {
            get { return _comment; }
            set 
            {
                _comment = value; 
                NotifyPropertyChanged("Comment");
                // FullName also depends on Comment and is announced here for the same reason.
                NotifyPropertyChanged("FullName");
            }
        }

        public decimal MemberType
        {
            get { return _memberType; }
            set 
            { 
                _memberType = value;
                NotifyPropertyChanged("MemberType");
            }
        }

        public string TypeDescription
        {
            get { return _typeDescription; }
            set 
            { 
                _typeDescription = value;
                NotifyPropertyChanged("TypeDescription");
            }
        }

        public bool IsKeepBilling
        {
            get { return _isKeepBilling; }
            set 
            { 
                _isKeepBilling = value;
                NotifyPropertyChanged("IsKeepBilling");
            }
        }

        public bool IsSaldo
        {
            get { return _isSaldo; }
            set 
            { 
                _isSaldo = value;
                NotifyPropertyChanged("IsSaldo");
            }
        }

        public bool IsValidateResidues
        {
            get { return _isValidateResidues; }
            set 
            { 
                _isValidateResidues = value;
                NotifyPropertyChanged("IsValidateResidues");
            }
        }

        public bool OpenAuto
        {
            get { return _openAuto; }
            set 
            { 
                _openAuto = value;
                NotifyPropertyChanged("OpenAuto");
            }
        }

        public bool OpenAlter
        {
            get { return _openAlter; }
            set 
            { 
                _openAlter = value;
                NotifyPropertyChanged("OpenAlter");
            }
        }

        public bool IsTech
        {
            get { return _isTech; }
            set 
            { 
                _isTech = value;
                NotifyPropertyChanged("IsTech");
            }
        }

        public bool IsCashAccount
        {
            get { return _isCashAccount; }
            set 
            { 
                _isCashAccount = value;
                NotifyPropertyChanged("IsCashAccount");
            }
        }

        public string NameCategory
        {
            get { return _nameCategory; }
            set 
            { 
                _nameCategory = value;
                NotifyPropertyChanged("NameCategory");
            }
        }

        public string NameParentAccountType
        {
            get { return _nameParentAccountType; }
            set 
            { 
                _nameParentAccountType = value;
                NotifyPropertyChanged("NameParentAccountType");
            }
        }

        #region Read-only Properties

       /// <summary>
       /// Treats empty and null alike. Name "A1" with Comment "Main" gives "A1 - Main", Name "A1"
       /// alone gives "A1", Comment alone gives the comment, and both empty give String.Empty.
       /// </summary>
       public string FullName
        {
            get
            {
                string strRes = String.Empty;

                if (!String.IsNullOrEmpty(Name) || !String.IsNullOrEmpty(Comment) )
                {
                    if (String.IsNullOrEmpty(Comment))
                    {
                        strRes = Name;
                    }
                    else
                        if (String.IsNullOrEmpty(Name))
                    {   
                        strRes = Comment;
                    }
                    else
                    {
                        strRes = String.Format("{0} - {1}", Name, Comment); 
                    }
                }

                return strRes; 
            }
        }

        #endregion


        #endregion

        /*Propertychanged*/
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached. The Name and Comment setters call it
        /// twice, once for their own name and once for FullName.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
