/*
 * Converts an embossing rule between a comma-separated text code and typed settings.
 * EmbossingAlgorithm holds a language ban and a list of EmbossingNameAlgorithm entries. ToString
 * writes "A", one ban digit, then a comma and four digits for each entry, and ParseString reads
 * that layout back, so "A1,1021" comes out of a parse and print unchanged. Each entry maps its
 * four digits to two flags and two name modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    public class EmbossingNameAlgorithm : RBaseObject
    {
        /// <summary>
        /// Matches the code "0000": both flags off and both name modes NoneEmbossing.
        /// </summary>
        public EmbossingNameAlgorithm()
            : base(true)
        {
            this.IsTreatmentUsed = false;
            this.IsFranchTranslationRequired = false;
            this.FirstNameAlgorithm = EmbossingNameAlgorithms.NoneEmbossing;
            this.MiddleNameAlgorithm = EmbossingNameAlgorithms.NoneEmbossing;
        }

        /// <summary>
        /// Reads only positions 0 to 3, so a shorter string throws IndexOutOfRangeException and any
        /// extra characters are ignored. Flags are true only for '1'. Name modes map '1' to
        /// ShortName, '2' to FullName and anything else to NoneEmbossing. Example: "1021" gives
        /// IsTreatmentUsed true, IsFranchTranslationRequired false, FirstNameAlgorithm FullName and
        /// MiddleNameAlgorithm ShortName.
        /// </summary>
        public EmbossingNameAlgorithm(string embosAlgorithm)
            : base(true)
        {
            this.IsTreatmentUsed = embosAlgorithm[0].Equals('1');
            this.IsFranchTranslationRequired = embosAlgorithm[1].Equals('1');
            this.FirstNameAlgorithm = embosAlgorithm[2].Equals('1') ? EmbossingNameAlgorithms.ShortName : embosAlgorithm[2].Equals('2') ? EmbossingNameAlgorithms.FullName : EmbossingNameAlgorithms.NoneEmbossing;
            this.MiddleNameAlgorithm = embosAlgorithm[3].Equals('1') ? EmbossingNameAlgorithms.ShortName : embosAlgorithm[3].Equals('2') ? EmbossingNameAlgorithms.FullName : EmbossingNameAlgorithms.NoneEmbossing;
        }

        private bool isTreatmentUsed;

        public bool IsTreatmentUsed
        {
            get { return isTreatmentUsed; }
            set 
            {
                this.isTreatmentUsed = value;
                this.RaisePropertyChanged(()=>this.IsTreatmentUsed);
            }
        }

        private bool isFranchTranslationRequired;

        public bool IsFranchTranslationRequired
        {
            get { return isFranchTranslationRequired; }
            set 
            {
                this.isFranchTranslationRequired = value;
                this.RaisePropertyChanged(()=>this.IsFranchTranslationRequired);
            }
        }

        private EmbossingNameAlgorithms firstNameAlgorithm;

        public EmbossingNameAlgorithms FirstNameAlgorithm
        {
            get { return firstNameAlgorithm; }
            set 
            {
                this.firstNameAlgorithm = value;
                this.RaisePropertyChanged(()=>this.FirstNameAlgorithm);
            }
        }

        private EmbossingNameAlgorithms middleNameAlgorithm;

        public EmbossingNameAlgorithms MiddleNameAlgorithm
        {
            get { return middleNameAlgorithm; }
            set 
            {
                this.middleNameAlgorithm = value;
                this.RaisePropertyChanged(()=>this.MiddleNameAlgorithm);
            }
        }

        /// <summary>
        /// Writes the four positions in the same order the string constructor reads them, so any
        /// code made of the digits 0 to 2 prints back unchanged; other characters come back as '0'.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(this.IsTreatmentUsed ? "1" : "0");
            sb.Append(this.IsFranchTranslationRequired ? "1" : "0");
            sb.Append(this.FirstNameAlgorithm == EmbossingNameAlgorithms.FullName ? "2" : (this.FirstNameAlgorithm == EmbossingNameAlgorithms.ShortName ? "1" : "0"));
            sb.Append(this.MiddleNameAlgorithm == EmbossingNameAlgorithms.FullName ? "2" : (this.MiddleNameAlgorithm == EmbossingNameAlgorithms.ShortName ? "1" : "0"));
            return sb.ToString(); 
        }
    }

    public class EmbossingNameAlgorithmCollection : RBaseObjectCollection<EmbossingNameAlgorithm>
    {
        public EmbossingNameAlgorithmCollection()
        {

        }

        public EmbossingNameAlgorithmCollection(IEnumerable<EmbossingNameAlgorithm> coll)
            : base(coll)
        {

        }
    }


    public class EmbossingAlgorithm : RBaseObject
    {

        public EmbossingAlgorithm()
            : base(true)
        {
            this.LanguageBan = EmbossingNameLanguageBans.None;
        }

        public EmbossingAlgorithm(string algorithm)
            : base(true)
        {
            this.ParseString(algorithm);
        }

        private EmbossingNameLanguageBans languageBan;

        public EmbossingNameLanguageBans LanguageBan
        {
            get { return languageBan; }
            set 
            {
                this.languageBan = value;
                this.RaisePropertyChanged(()=>this.LanguageBan);
            }
        }

        /// <summary>
        /// Created on first read of NameAlgorithms, so that getter never returns null.
        /// </summary>
        private EmbossingNameAlgorithmCollection  nameAlgorithms;

        public EmbossingNameAlgorithmCollection  NameAlgorithms
        {
            get 
            {
                if (this.nameAlgorithms == null)
                {
                    this.nameAlgorithms = new EmbossingNameAlgorithmCollection();
                }

                return nameAlgorithms; 
            }
        }

        /// <summary>
        /// Ban NoRussian writes '1', NoEnglish '2' and anything else '0'. For example, NoEnglish
        /// with one entry "1021" gives "A2,1021", and with no entries just "A2".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder("A");
            sb.Append(this.LanguageBan == EmbossingNameLanguageBans.NoRussian ? "1" : (this.LanguageBan == EmbossingNameLanguageBans.NoEnglish ? "2" : "0"));
            foreach (var algorithm in this.NameAlgorithms)
            {
                sb.Append(",");
                sb.Append(algorithm.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// The first comma part is the ban. Its first character is not checked, and its second is
        /// read only when the part is exactly two characters long, so "A1" gives NoRussian while
        /// "1" or "A12" leave None. Later parts become entries only when exactly four characters
        /// long; others are skipped. Entries are appended to whatever NameAlgorithms already holds.
        /// Null or empty input only resets the ban.
        /// </summary>
        public void ParseString(string algorithm)
        {
            this.LanguageBan = EmbossingNameLanguageBans.None;
            if (!string.IsNullOrEmpty(algorithm))
            {
                var algorithmParts = algorithm.Split(',');
                // Cleared after the first part, whether or not that part set a ban.
                bool isLanguageBann = true;
                foreach (var part in algorithmParts)
                {
                    if (isLanguageBann)
                    {
                        if (part.Length == 2)
                        {
                            this.LanguageBan = part[1].Equals('1') ? EmbossingNameLanguageBans.NoRussian : (part[1].Equals('2') ? EmbossingNameLanguageBans.NoEnglish : EmbossingNameLanguageBans.None);
                        }
                        isLanguageBann = false;
                    }
                    else
                    {
                        if (part.Length == 4)
                        {
                            this.NameAlgorithms.Add(new EmbossingNameAlgorithm(part));
                        }
                    }
                }
            }  
        }
    }
}
