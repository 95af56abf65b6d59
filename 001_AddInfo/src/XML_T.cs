/*
 * Holds one editable item: identifying codes, a type string, the value strings in Values, and
 * widths and flags used for display. SetValue joins Values into value, reformats it through the
 * input mask in INTM for pattern types, and derives the display string Value, which is cut to
 * ValueMaxLen with an ellipsis and flagged by isCut. SetBounds walks the same mask to collect
 * character positions into bounds, bounds_D and bounds_W. The SetValue overloads replace Values
 * before recomputing, so value and Value stay in step with them.
 */
using System;

namespace AddInfo
{
    /// <summary>
    /// Хранит XML-данные
    /// </summary>
    public class XML_T 
    {
        /// <summary>
        /// Copies every field except id, binary, ValueMaxLen, ValueMaxLine, isCut, CN1 and
        /// CN2, which keep their defaults, so id stays null. Arrays are shared, not cloned, so
        /// changing Values of the copy changes the source.
        /// </summary>
        public XML_T(XML_T xml_t)
        {
            incd = xml_t.incd;
            crnt = xml_t.crnt;
            prnt = xml_t.prnt;
            type = xml_t.type;
            inds = xml_t.inds;
            imic = xml_t.imic;
            INTM = xml_t.INTM;
            parretn = xml_t.parretn;

            sh_type = xml_t.sh_type;
            DEVL = xml_t.DEVL;
            isRed= xml_t.isRed;
            Requred = xml_t.Requred;
            MaxLen = xml_t.MaxLen;
            Values = xml_t.Values;

            B88RECN = xml_t.B88RECN;
            B88PRCN = xml_t.B88PRCN;
            shemaValues = xml_t.shemaValues;
            shemaText = xml_t.shemaText;
            FildNames = xml_t.FildNames;
            value = xml_t.value;

            HeadWidth = xml_t.HeadWidth;
            TextWidth = xml_t.TextWidth;
            Value = xml_t.Value;
            bounds = xml_t.bounds;
            bounds_D = xml_t.bounds_D;
            bounds_W = xml_t.bounds_W;
            haveLow = xml_t.haveLow;
            haveDaughter = xml_t.haveDaughter;
            Level = xml_t.Level;
            DublLevel = xml_t.DublLevel;
        }
        public XML_T(String incd, String crnt, String prnt, String type, String inds, int imic, string INTM, string parretn, string sh_type, string DEVL, bool isRed, bool Requred, int MaxLen, String[] Values, String[] shemaValues, String[] shemaText, int B88RECN, int B88PRCN)
        {
            // id joins incd and both counters with underscores; for example, incd "A1", B88RECN 3
            // and B88PRCN 0 give "A1_3_0".
            this.id = incd + "_" + B88RECN + "_" + B88PRCN;
            this.incd = incd;
            this.crnt = crnt;
            this.prnt = prnt;
            this.type = type;
            this.inds = inds;
            this.imic = imic;
            this.INTM = INTM;
            this.parretn = parretn;

            this.sh_type = sh_type;
            this.DEVL = DEVL;

            this.B88RECN = B88RECN;
            this.B88PRCN = B88PRCN;

            this.isRed = isRed;
            this.Requred = Requred;
            this.MaxLen = MaxLen;
            this.Values = Values;
            this.shemaValues = shemaValues;
            this.shemaText = shemaText;


        }

        public string id;
        public string incd;
        public string crnt;
        public string prnt;
        public string type;
        public string inds;
        public int imic;
        public string INTM;
        public string parretn;


        public string sh_type;
        public string DEVL;

        public Byte[] binary;

        public bool isRed;
        public bool Requred = false;
        /// <summary>
        /// 2000 survives only through the parameterless constructor, because the other two
        /// constructors overwrite it.
        /// </summary>
        public int MaxLen = 2000;
        public String[] Values;

        public int B88RECN = 0;
        public int B88PRCN = 0;
        public String[] shemaValues = new String[0];
        public String[] shemaText = new String[0];
        public String[] FildNames = new String[0];
        public string value = "";
        public string Value = "";


        public string GetValue()
        {
           return  TextTools.implode(Values);
        }
        /// <summary>
        /// type must have at least two characters, since its first two are taken with Substring,
        /// and pattern types also need INTM to be set.
        /// </summary>
        public  String SetValue()
        {
            value= GetValue();
            if (type.Substring(0, 2) == "sh" && sh_type == "pattern")
            {


                // Walks the mask INTM with j as the index into value. Text inside {} or [] is
                // copied literally and still uses up one position of value. '_' and 'X' copy any
                // character, 'N' keeps only a non-letter, and 'A' keeps only a non-digit; a
                // rejected character is dropped while j still moves on. Past the end of value, '_'
                // and 'X' emit themselves, 'N' emits '0' and 'A' emits 'A'. Example: INTM "{+}NN"
                // with value "+1" gives "+1", then "0" for the missing third character, so "+10".
                string b = "";
                bool YREGOST = false;
                bool NREGOST = false;
                int j = 0;
                for (int i = 0; i < INTM.Length; i++)
                {

                    if (INTM[i] == '{') { YREGOST = true; }
                    else if (YREGOST && INTM[i] == '}') { YREGOST = false; }
                    else if (YREGOST) { b += INTM[i]; j++; }
                    else if (INTM[i] == '[') { NREGOST = true; }
                    else if (NREGOST && INTM[i] == ']') { NREGOST = false; }
                    else if (NREGOST) { b += INTM[i]; j++; }
                    else
                    {
                        // Any other mask character adds nothing but still advances j, which skips
                        // one character of value.
                        switch (INTM[i])
                        {
                            case '_':
                                if (value.Length > j)
                                    b += value[j];
                                else b += '_';
                                break;
                            case 'N':
                                if (value.Length > j)
                                {
                                    if (TextTools.isReg("[^a-zA-ZА-Яа-я]", value[j] + ""))
                                    { b += value[j]; }
                                }
                                else b += '0';
                                break;
                            case 'A':
                                if (value.Length > j)
                                {
                                    if (TextTools.isReg(@"\D", value[j] + ""))
                                    { b += value[j]; }
                                }
                                else b += 'A';
                                break;
                            case 'X':
                                if (value.Length > j)
                                    b += value[j];
                                else b += 'X';
                                break;
                        }
                        j++;
                    }
                }
                value = b;
            }
            Value= value;
            // For B_ and l_ types, value is rebuilt with ';' after Value was taken, so value uses
            // ';' while Value keeps the GetValue join.
            if (type.Substring(0, 2) == "B_" || type.Substring(0, 2) == "l_")
            {
                value = TextTools.implode(Values,';');

            }
            // Example with ValueMaxLen 155: a 200-character text has newlines turned into spaces
            // and carriage returns removed, then keeps 152 characters plus "..." for 155 in all.
            // Math.Min covers text that the carriage-return removal made shorter than 152. Values
            // that fit keep their line breaks.
            if (Value.Length > ValueMaxLen)
            {
                Value = Value.Replace("\n", " ").Replace("\r","");
                Value = Value.Substring(0, Math.Min(Value.Length, ValueMaxLen - 3)) + "...";
                isCut = true;
            }
            return Value;
        }

       

        public int ValueMaxLen = 155;
        
        public int ValueMaxLine = 1;        
        public bool isCut = false;


        public int[] bounds = new int[0];
        public int[] bounds_D= new int[0];
        public int[] bounds_W= new int[0];

        public bool haveLow = true;
        public bool haveDaughter = false;
        public int Level = 0;
        public int DublLevel = 0;

        /// <summary>
        /// Uses the same mask walk as SetValue but hands j-1, one less than the position in value,
        /// to TextTools.ADD. Literal and '_' positions go to bounds, 'N' positions to bounds_D and
        /// 'A' positions to bounds_W, while 'X' is recorded nowhere. Example: INTM "{+}NN" passes
        /// -1 for bounds, and 0 and 1 for bounds_D.
        /// </summary>
        public void SetBounds()
        {
            bool YREGOST = false;
            bool NREGOST = false;
            int j = 0;
            for (int i = 0; i < INTM.Length; i++)
            {

                if (INTM[i] == '{') { YREGOST = true; }
                else if (YREGOST && INTM[i] == '}') { YREGOST = false; }
                else if (YREGOST) { bounds = TextTools.ADD(bounds, j-1); j++; }
                else if (INTM[i] == '[') { NREGOST = true; }
                else if (NREGOST && INTM[i] == ']') { NREGOST = false; }
                else if (NREGOST) { bounds = TextTools.ADD(bounds, j-1); j++; }
                else
                {
                    switch (INTM[i])
                    {
                        case '_':
                            bounds = TextTools.ADD(bounds,j-1);
                            break;
                        case 'N':
                            bounds_D = TextTools.ADD(bounds_D, j-1);
                            break;
                        case 'A':
                            bounds_W = TextTools.ADD(bounds_W, j-1);
                            break;
                        case 'X':
                            break;
                    }
                    j++;
                }
            }
        }


        public String SetValue(String rezult)
        {
            // An empty array gets one slot; otherwise only element 0 is overwritten in place, so
            // later elements stay and any copy sharing this array sees the change.
            if (Values.Length == 0) Values = new String[1];
            Values[0] = rezult;
            return SetValue();
        }
        public String SetValue(String[] rezult)
        {
            // The array is stored by reference, not copied.
            Values  = rezult;
            return SetValue();
        }



        public int HeadWidth;
        public int TextWidth;


       /// <summary>
       /// Leaves type, INTM and Values null, so they must be set before SetValue or SetBounds is
       /// called.
       /// </summary>
       public XML_T()   { }

       public override string ToString()
        {
            return "in=" + id + " TextWidth=" + this.TextWidth + " Name=" +  inds + " Value=" + TextTools.implode(Values,',') + "    low=" + haveLow.ToString() + " Level="+ Level;
        }

       public int CN1 = 0;
       public int CN2 = 0;

    }

}
