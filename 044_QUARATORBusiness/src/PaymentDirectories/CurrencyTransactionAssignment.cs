/*
 * Models a directory of VO/assignment codes and the assignment text that carries one of them. A
 * directory record's Code is its ID padded to five digits. RCurrencyTransactionAssignment parses
 * its text once, in the constructor. It takes a code from the part after a '\x01' delimiter or,
 * failing that, from the first "{VO<digits>}" marker, and keeps templates so that MakeAssignment
 * can later write a different record's code into the same place. The directory collection is
 * loaded once into a static cache and searched linearly by ID or by padded Code.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.PaymentDirectories
{
    /// <summary>
    /// Запись справочника ВО/назначений
    /// </summary>
    [RLoadProcedure("PAY_TEMPLATE.T18_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("EMPTY", AutoAddErrorParam = false)]
    [RSavedProcedure("EMPTY", CallLoad = false)]
    [RSavedClassProperty("t18vopn", "", "Name")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1506:AvoidExcessiveClassCoupling", Justification = "Код, сгенерированный конструктором RClassBuilder 2.3.2554.28902.")]
    public class RCurrencyTransactionDirectoryRecord : RObject
    {
        /// <summary>
        /// Текст ВО/назначений
        /// </summary>
        private string sVOPA;

        /// <summary>
        /// RCurrencyTransactionDirectoryRecord
        /// </summary>
        /// <param name="id">ID объекта типа RCurrencyTransactionDirectoryRecord</param>

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1506:AvoidExcessiveClassCoupling", Justification = "Код, сгенерированный конструктором RClassBuilder 2.3.2554.28902.")]
        public RCurrencyTransactionDirectoryRecord(decimal id)
            : base(id)
        {
            Initialization();
            
        }

        /// <summary>
        /// RCurrencyTransactionDirectoryRecord
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1506:AvoidExcessiveClassCoupling", Justification = "Код, сгенерированный конструктором RClassBuilder 2.3.2554.28902.")]
        public RCurrencyTransactionDirectoryRecord()
            : base(false)
        {
            Initialization();
            
        }

        /// <summary>
        /// RCurrencyTransactionDirectoryRecord
        /// </summary>
        /// <param name="bNew">Создаётся новый объект</param>

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1506:AvoidExcessiveClassCoupling", Justification = "Код, сгенерированный конструктором RClassBuilder 2.3.2554.28902.")]
        public RCurrencyTransactionDirectoryRecord(bool bNew)
            : base(bNew)
        {
            Initialization();
            
        }

        /// <summary>
        /// Every constructor calls this, so each instance carries the same TypeID whichever base
        /// constructor ran.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1506:AvoidExcessiveClassCoupling", Justification = "Код, сгенерированный конструктором RClassBuilder 2.3.2554.28902.")]
        private void Initialization()
        {
            TypeID = 789;
            
        }

        /// <summary>
        /// Текст ВО/назначений
        /// </summary>
        [RSavedProperty("t18vopa", "")]
        public string VOPA
        {
            get
            {                
                // CheckLoad runs before the field is read, so the value comes from the base
                // object's load step rather than an unfilled field.
                CheckLoad();
                // A null field is replaced once by an empty string, so callers never receive null.
                if (sVOPA == null)
                {
                    sVOPA = string.Empty;
                }

                return sVOPA;
            }
            set 
            {                
                sVOPA = value;
                
                NotifyPropertyChanged("VOPA");
            }
        }

        /// <summary>
        /// Код ВО/назначений
        /// </summary>
        [RSavedProperty("p_nVOPC", "", LoadOraType = DbParameterType.Numeric, LoadDirection = System.Data.ParameterDirection.Input)]
        private decimal nId
        {
            get
            {   
                return ID;
            }
            // Bound to the load parameter p_nVOPC, so a loaded code becomes the object's ID. ID
            // and Code are both announced because Code is derived from ID.
            set
            {
                SetID(value);
                NotifyPropertyChanged("ID");
                NotifyPropertyChanged("Code");
            }
        }

        public string Code
        {
            get { return GetCodeByID(ID); }
        }

        /// <summary>
        /// Pads the number's text to five characters and never truncates: 42 gives "00042", 123456
        /// stays "123456". decimal.ToString keeps the value's scale, so 42.0m gives "042.0".
        /// </summary>
        public static string GetCodeByID(decimal iD)
        {
            return iD.ToString().PadLeft(5,'0');
        }
    }    

    /// <summary>
    /// Holds free assignment text together with the VO code parsed from it. ID stays null when no
    /// code is found.
    /// </summary>
    public class RCurrencyTransactionAssignment
    {       

        private string sCode;
        public string Code
        {
            get 
            {
                if (sCode == null)
                {
                    sCode = string.Empty;
                }

                return sCode; 
            }
            private set { sCode = value; }
        }

        public decimal? ID { get; private set; }
        
        private string sAssignment;
        public string Assignment
        {
            get
            {
                if (sAssignment == null)
                {
                    sAssignment = string.Empty;
                }

                return sAssignment;
            }
            set { sAssignment = value; }
        }

        /// <summary>
        /// Parsing happens only here; setting Assignment later does not re-run ParseAssignment.
        /// </summary>
        public RCurrencyTransactionAssignment(string assignment)
        {
            Assignment = assignment;
            ParseAssignment();
        }

        /// <summary>
        /// Разбор назначения, определение кода из архива
        /// </summary>
        private void ParseAssignment()
        {
            // All parsed state is cleared first, so text without a code leaves ID null, Code empty
            // and both templates empty.
            ID = default(decimal?);
            Code = string.Empty;
            sAssignmentTemplate = String.Empty;
            sCodeTemplate = String.Empty;

            if (!String.IsNullOrEmpty(Assignment))
            {
                char archiveDelimiter = '\x01';

                decimal? vopc = default(decimal?);

                // Example: "rent\x01123" splits into "rent" and "123". Assignment becomes "rent",
                // ID becomes 123 and Code becomes "00123". If the second part is not a number, the
                // delimiter part is still dropped and the "{VO" scan runs on the first part.
                if (Assignment.IndexOf(archiveDelimiter) >= 0)
                {
                    String[] str = Assignment.Split(archiveDelimiter);
                    Assignment = str[0];

                    if (str.Length > 1)
                    {
                        decimal id;

                        if (decimal.TryParse(str[1], out id))
                        {
                            vopc = id;                            
                        }
                    }
                }                

                if (vopc.HasValue)
                {
                    ID = vopc;
                    Code = RCurrencyTransactionDirectoryRecord.GetCodeByID(ID.Value);                  
                    // An archived code wins, so any "{VO" marker in the text is not examined and
                    // IsUseVOInAssignment stays false.
                    return;
                }

                int voPosition = Assignment.IndexOf("{VO");
                if (voPosition >= 0)
                {
                    // The closing brace is searched from the marker onward; without one nothing is
                    // parsed.
                    int voPositionE = Assignment.IndexOf("}", voPosition);

                    if (voPositionE >= 0)
                    {
                        // Example: "Pay {VO12345} rent" gives voPosition 4 and voPositionE 12. The
                        // template becomes "Pay #VOPC# rent" and code becomes "{VO12345}".
                        sAssignmentTemplate = Assignment.Substring(0, voPosition) + "#VOPC#" + Assignment.Substring(voPositionE + 1);                        
                        string code = Assignment.Substring(voPosition, voPositionE - voPosition + 1);

                        System.Text.StringBuilder sbTemplate = new System.Text.StringBuilder();
                        System.Text.StringBuilder sbCode = new System.Text.StringBuilder();

                        bool findCode = false;

                        // For "{VO12345}" the loop copies "{VO", appends "#VOPN#" at index 3,
                        // collects 12345 and copies the '}', so sbTemplate is "{VO#VOPN#}". Once a
                        // non-digit stops collection it never resumes: "{VO12a3}" gives Code "12"
                        // and template "{VO#VOPN#a3}".
                        for (int i = 0; i < code.Length; i++)
                        {
                            if (i == 3)//после метки "{VO" идёт код
                            {
                                findCode = true;
                                sbTemplate.Append("#VOPN#");
                            }

                            if (findCode)
                            {
                                if (Char.IsDigit(code[i]))
                                {
                                    sbCode.Append(code[i]);
                                }
                                else
                                {
                                    findCode = false;
                                }                                
                            }

                            if (!findCode)
                            {
                                sbTemplate.Append(code[i]);
                            }
                        }

                        if (!String.IsNullOrEmpty(sbCode.ToString()))
                        {
                            sCodeTemplate = sbTemplate.ToString();

                            // Code keeps the digits as written, so "{VO42}" gives Code "42", not
                            // the padded "00042", while ID is 42. A run of digits beyond decimal's
                            // range makes Convert.ToDecimal throw OverflowException.
                            Code = sbCode.ToString();
                            ID = Convert.ToDecimal(Code);
                            
                            return;
                        }
                        else
                        {
                            // A marker with no digits clears the assignment template, so the text
                            // is treated as not using VO.
                            sAssignmentTemplate = String.Empty;
                        }
                    }
                }
            }
        }

        //шаблон для назначения
        private string sAssignmentTemplate = String.Empty;
        //использует ли назначение ВО
        public bool IsUseVOInAssignment
        {
            get
            {
                // True only after a "{VO<digits>}" marker was parsed.
                return !String.IsNullOrEmpty(sAssignmentTemplate);
            }
        }
        //шаблон для кода назначения
        private string sCodeTemplate = String.Empty;        

        /// <summary>
        /// Сбор назначения
        /// </summary>
        /// <param name="currentCode">Код ВО/назначения</param>
        /// <returns></returns>
        public string MakeAssignment(RCurrencyTransactionDirectoryRecord currentCode)
        {
            // With a template, the marker slot is filled: "Pay #VOPC# rent" with record code
            // "00077" gives "Pay {VO00077} rent", and with null gives "Pay  rent". Without a
            // template, a given record is prefixed as "{VO00077}" to the text. A null record
            // leaves the text unchanged.
            string assignment = Assignment;

            if (IsUseVOInAssignment)
            {
                if (currentCode == null)
                {
                    assignment = sAssignmentTemplate.Replace("#VOPC#", "");//указано, что можно ставить назначение без ВО
                }
                else
                {
                    assignment = sAssignmentTemplate.Replace("#VOPC#", sCodeTemplate.Replace("#VOPN#", currentCode.Code));
                }
            }
            else if (currentCode != null)
            {
                assignment = "{VO" + currentCode.Code + "}" + assignment;
            }
            
            return assignment;
        }
    }
    
    /// <summary>
    /// Коллекция записей справочника ВО/назначений
    /// </summary>
    [RReadCollection("PAY_TEMPLATE.T18_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.NotDefined, ColID = "t18vopc")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Код, сгенерированный конструктором RClassBuilder 2.3.2554.28902.")]
    public class RCurrencyTransactionDirectoryCollection : RObjectCollection<RCurrencyTransactionDirectoryRecord>
    {
        /// <summary>
        /// RCurrencyTransactionDirectoryCollection
        /// </summary>
        public RCurrencyTransactionDirectoryCollection()
            : base()
        {
        }

        /// <summary>
        /// RCurrencyTransactionDirectoryCollection
        /// </summary>
        /// <param name="coll">Инициализирующая коллекция</param>
        public RCurrencyTransactionDirectoryCollection(System.Collections.Generic.IEnumerable<RCurrencyTransactionDirectoryRecord> coll)
            : base(coll)
        {
        }

        /// <summary>
        /// Linear scan returning the first record with this ID, or null when none matches.
        /// </summary>
        public RCurrencyTransactionDirectoryRecord Find(decimal vopc)
        {
            RCurrencyTransactionDirectoryRecord record = null;

            foreach (RCurrencyTransactionDirectoryRecord rec in this)
            {
                if (rec.ID == vopc)
                {
                    record = rec;
                    break;
                }
            }

            return record;
        }

        /// <summary>
        /// Compares with the padded Code, so "00042" finds record 42 but "42" does not.
        /// </summary>
        public RCurrencyTransactionDirectoryRecord Find(string code)
        {
            RCurrencyTransactionDirectoryRecord record = null;

            foreach (RCurrencyTransactionDirectoryRecord rec in this)
            {
                if (rec.Code == code)
                {
                    record = rec;
                    break;
                }
            }

            return record;
        }                
    }

    /// <summary>
    /// Process-wide cache of the directory shared by all callers.
    /// </summary>
    public class RCurrencyTransactionDirectoryCollectionPull
    {
        private static RCurrencyTransactionDirectoryCollection coll;

        public static RCurrencyTransactionDirectoryCollection GetDirectory
        {
            get
            {
                // Loaded on first access only; later calls return the same instance without
                // reloading.
                if(coll == null)
                {
                    coll = new RCurrencyTransactionDirectoryCollection();
                    coll.Load();
                }

                return coll;
            }
        }
    }
}
