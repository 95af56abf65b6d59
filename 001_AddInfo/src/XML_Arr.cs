/*
 * Holds a flat list of XML_T records that form a tree through their prnt and crnt fields, each
 * keyed by an id joining incd, B88RECN and B88PRCN with underscores. The list is an array rebuilt
 * on every insert or delete, and lookups are linear scans by id. Level queries return one parent's
 * children, some sorted numerically by crnt, and recursive walks collect subtrees. Set_CN fills
 * the CN1, CN2 and DublLevel fields that the duplication code reads, so SetDubl and Dubl run it
 * first and then add renumbered copies of subtrees.
 */
using System;
using System.Windows.Forms;

namespace AddInfo {
	public class XML_Arr
	{
        /// <summary>
        /// Add and Delete assign a new array here rather than changing the old one, so a reference
        /// to the array taken earlier keeps the earlier contents.
        /// </summary>
        public XML_T[] xml_types;
        /// <summary>
        /// Copies gathered during a duplication walk; SetDubl resets it to an empty array before
        /// the walk, because in_Arr scans it, and appends it to the list afterwards.
        /// </summary>
        XML_T[] Dop_xml_Arr;
        #region css
        public string mbst = "";
        public string mbid = "";
        public string ObjectName = "";
        public string ObjectType = "";

        public bool isRed = true;
        /// <summary>
        /// Deepest level reached by any GetDepth call on this object; it starts at -1 and is only
        /// ever raised.
        /// </summary>
        private int Depth = -1;
        #endregion css
        
        /// <summary>
        /// Starts empty rather than null, so Length and CopyTo in the Add overloads work on the
        /// first insert.
        /// </summary>
        public XML_Arr()
        {
            xml_types = new XML_T[0];
        }
        
        public void Add(string incd, string crnt, string prnt, string type, string inds, int imic, string INTM, string parretn, string sh_type, string DEVL
                                                                            , bool isRed, bool Requred, int MaxLen, string[] Values, string[] shemaValues, string[] shemaText, int B88RECN, int B88PRCN)
        {
            XML_T t = new XML_T(incd,crnt,prnt,type,inds,imic, INTM, parretn, sh_type, DEVL, isRed, Requred, MaxLen, Values, shemaValues, shemaText, B88RECN,B88PRCN);            
            Add(t);
        }
        public void Add(XML_T xml_t)
        {
            // The id is rebuilt here, overwriting any id the record carried: incd "A1" with
            // B88RECN 3 and B88PRCN 0 gives "A1_3_0". Get, Delete and the duplication code look
            // records up by this form.
            xml_t.id = xml_t.incd + "_" + xml_t.B88RECN.ToString() + "_" + xml_t.B88PRCN.ToString();
            int L = xml_types.Length;
            XML_T[] tmp = new XML_T[L + 1];
            this.xml_types.CopyTo(tmp, 0);
            tmp[L] = xml_t;
            this.xml_types = tmp;
        }
        public void Add(XML_T[] xml_t_Arr)
        {
            // Unlike the single-record Add, records appended here keep whatever id they already
            // carry; a null array leaves the list unchanged.
            if (xml_t_Arr == null) return; 
            int L = xml_types.Length + xml_t_Arr.Length;
            XML_T[] tmp = new XML_T[L];
            this.xml_types.CopyTo(tmp, 0);            
            xml_t_Arr.CopyTo(tmp, xml_types.Length);            
            this.xml_types = tmp;
        }

        public static XML_T[] Add_(XML_T[] xml_t_Arr1, XML_T[] xml_t_Arr2)
        {
            // When one side is null, the other array is returned as the same instance rather than
            // a new one; two nulls give null.
            if (xml_t_Arr1 == null) return xml_t_Arr2;
            if (xml_t_Arr2 == null) return xml_t_Arr1;
            int L = xml_t_Arr1.Length + xml_t_Arr2.Length;
            XML_T[] tmp = new XML_T[L];
            xml_t_Arr1.CopyTo(tmp, 0);
            xml_t_Arr2.CopyTo(tmp, xml_t_Arr1.Length);
            return tmp;
        }

        public static void Add_(ref XML_T[] XML_arr, XML_T xml_t)
        {
            // A null array is treated as empty, so callers can start from null, as GetBy_incd
            // does.
            if (XML_arr == null)XML_arr = new XML_T[0];
            int L = XML_arr.Length;
            XML_T[] tmp = new XML_T[L + 1];            
            XML_arr.CopyTo(tmp, 0);
            tmp[L] = xml_t;
            XML_arr = tmp;
        }
        public static bool in_Arr(XML_T[] XML_arr, string id)
        {
            // Stops at the first match; a null array makes the foreach throw
            // NullReferenceException.
            foreach (XML_T t in XML_arr) if (t.id == id) return true;           
            return false;
        }
      
        public XML_T[] GetBy_incd(string incd)
        {
            // Starts from null, so an incd with no records gives null rather than an empty array.
            XML_T[] XML_arr = null;
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].incd == incd) Add_(ref XML_arr, xml_types[i]);
            return XML_arr;
        }
        /// <summary>
        /// Mode 1 collects the B88RECN of records with this incd whose B88PRCN equals CN. Mode 2
        /// collects the B88PRCN of those whose B88RECN equals CN. Any other mode gives an empty
        /// array. Example: X_1_0, X_2_0 and X_2_5 with CN 0 in mode 1 give the values 1 and 2.
        /// </summary>
        public int[] Get_CN_By_incd(string incd, int CN, int mode)
        {
            int[] res = new int[0];
            for (int i = 0; i < this.xml_types.Length; i++)
                switch (mode)
                {
                    case 1: if (xml_types[i].incd == incd && xml_types[i].B88PRCN == CN) res = TextTools.ADD(res, xml_types[i].B88RECN);
                        break;
                    case 2 : if (xml_types[i].incd == incd && xml_types[i].B88RECN == CN) res = TextTools.ADD(res, xml_types[i].B88PRCN);
                        break;
                }
            return res;
        }
        /// <summary>
        /// Returns the first record with this id, or null; many callers dereference the result at
        /// once, so they need the id to be present.
        /// </summary>
        public XML_T Get(string id)
        {
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].id == id)
                    return xml_types[i];
            return null;
        }
        public void Delete(string id)
        {
            // The records kept are counted while they are copied, and the list is cut to them, so an
            // id that is not present leaves the list as it was.
            XML_T[] tmp = new XML_T[this.xml_types.Length];
            int n = 0;
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].id == id) {}
                else
                { tmp[n] = xml_types[i]; n++; }
            Array.Resize(ref tmp, n);
            this.xml_types = tmp;
        }
        public void Delete(string[] id)
        {
            // As with one id, the list is cut to the records kept, whichever of the ids are present.
            XML_T[] tmp = new XML_T[this.xml_types.Length];
            int n = 0;
            for (int i = 0; i < this.xml_types.Length; i++)
                if (TextTools.inArray(id,xml_types[i].id)) { }
                else
                { tmp[n] = xml_types[i]; n++; }
            Array.Resize(ref tmp, n);
            this.xml_types = tmp;
        }
        /// <summary>
        /// Every record with a matching id is replaced, but the new record's own id is not changed,
        /// so later lookups find it under its own id, not the key.
        /// </summary>
        public void Set(XML_T xml_t, string id)
        {
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].id == id)
                    xml_types[i] = xml_t;
        }
        /// <summary>
        /// Children of prnt within one copy, chosen by its B88RECN and B88PRCN, returned as ids
        /// ordered by SortLevel.
        /// </summary>
        public string[] GetLevel(string prnt, int B88RECN, int B88PRCN)
        {
            string[] newid = new string[0];
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == prnt && xml_types[i].B88RECN == B88RECN && xml_types[i].B88PRCN == B88PRCN)
                {
                    newid = TextTools.ADD(newid, xml_types[i].id);
                }
            return SortLevel(newid);
        }
        /// <summary>
        /// Like GetLevel, but matches CN1 and CN2 instead of the B88 numbers and returns ids in
        /// list order without sorting.
        /// </summary>
        public string[] Get_Level(string prnt, int CN1, int CN2)
        {
            string[] newid = new string[0];
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == prnt && xml_types[i].CN1 == CN1 && xml_types[i].CN2 == CN2)
                {
                    newid = TextTools.ADD(newid, xml_types[i].id);
                }
            return newid;
        }
        public XML_T[] GetLevel_(string prnt, int B88RECN, int B88PRCN)
        {
            XML_T[] newid = new XML_T[0];
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == prnt && xml_types[i].B88RECN == B88RECN && xml_types[i].B88PRCN == B88PRCN)
                {                    
                    Add_(ref newid, xml_types[i]);      
                }
            return newid;
        }
        /// <summary>
        /// Every child of prnt across all copies, as records in list order.
        /// </summary>
        public XML_T[] GetLevel_(string prnt)
        {
            XML_T[] newid = new XML_T[0];
            for (int i = 0; i < xml_types.Length; i++)
                if (xml_types[i].prnt == prnt)
                {
                    Add_(ref newid, xml_types[i]);
                }
            return newid;
        }
                
        /// <summary>
        /// Post-order walk within one copy: each matching child's whole subtree is added before the
        /// child itself, so a chain A→B→C under prnt gives C, B, A. Every level is matched against
        /// the same B88RECN and B88PRCN.
        /// </summary>
        public XML_T[] GetAllChildLevels_(string prnt, int B88RECN, int B88PRCN)
        {
            XML_T[] newid = new XML_T[0];
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == prnt && xml_types[i].B88RECN == B88RECN && xml_types[i].B88PRCN == B88PRCN)
                {
                    newid = Add_(newid, GetAllChildLevels_(xml_types[i].crnt, B88RECN, B88PRCN));//должна идти первой
                    Add_(ref newid, xml_types[i]);      
                }
            return newid;
        }
        /// <summary>
        /// Children of prnt in every copy, sorted by SortLevel; GetDepth uses it to tell whether a
        /// record has children.
        /// </summary>
        public string[] GetLevel(string prnt)
        {
            string[] newid = new string[0];
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == prnt)
                {
                    newid = TextTools.ADD(newid, xml_types[i].id);
                }
            return SortLevel(newid);
        }
        /// <summary>
        /// Bubble sort in place on the passed array, which is also returned, ordered by crnt read
        /// as a 16-bit number: crnt "10" and "2" end up as "2", "10". Every id must exist and every
        /// crnt must parse as Int16, or the null from Get or Convert.ToInt16 throws. Each
        /// comparison runs two linear Get scans.
        /// </summary>
        public string[] SortLevel(string[] incd)
        {
            int L = incd.Length;            
            for (int j = 0; j < L - 1; j++)
                for (int z = 0; z <= L - 2 - j; z++)
                {
                    if (Convert.ToInt16(Get(incd[z]).crnt) > Convert.ToInt16(Get(incd[z + 1]).crnt))
                    {
                        string tmp = incd[z];
                        incd[z] = incd[z + 1];
                        incd[z + 1] = tmp;
                    }
                }
            return incd;
        }        

        /// <summary>
        /// Collects the direct children of id's record and then, through GetChildLevels, the
        /// children of each, so the result reaches two levels down. The id must exist, since its
        /// record is dereferenced.
        /// </summary>
        public string[] GetAllChildLevels(string id)
        {
            string[] name = new string[0];
            XML_T xt = Get(id);
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == xt.crnt)
                {
                    name = TextTools.ADD(name, xml_types[i].id);
                }
            string[] tmp = name;
            // The loop walks tmp, which is never reassigned, so only the first-level ids are
            // expanded.
            for (int i = 0; i < tmp.Length; i++)
                name = TextTools.ADD(name, GetChildLevels(tmp[i]));
            return name;
        }
        /// <summary>
        /// Only the direct children are filtered by RECN and PRCN; the second level comes from
        /// GetChildLevels, which matches on prnt alone.
        /// </summary>
        public string[] GetAllChildLevels(string id, int RECN, int PRCN)
        {
            string[] name = new string[0];
            XML_T xt = Get(id);
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == xt.crnt && xml_types[i].B88RECN == RECN && xml_types[i].B88PRCN == PRCN)
                {
                    name = TextTools.ADD(name, xml_types[i].id);
                }
            string[] tmp = name;
            for (int i = 0; i < tmp.Length; i++)
                name = TextTools.ADD(name, GetChildLevels(tmp[i]));
            return name;
        }
        /// <summary>
        /// Direct children of id's record in every copy, unsorted.
        /// </summary>
        public string[] GetChildLevels(string id)
        {
            string[] name = new string[0];
            XML_T xt = Get(id);                       
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == xt.crnt)
                {
                    name = TextTools.ADD(name, xml_types[i].id);
                }
            return name;
        }

        /// <summary>
        /// Recursive walk from prnt. For each child it sets Level to the current depth and sets
        /// haveDaughter when the child has children of its own, then clears haveLow on the record
        /// whose id ends the collected list s. Recursion stops once depth exceeds 10, which also
        /// ends walks through cyclic prnt/crnt links. It returns the Depth field, the deepest level
        /// this object has reached so far.
        /// </summary>
        private int GetDepth(string prnt, int depth, string[] dubl)
        {
            if (depth > 10) return depth;
            else
            {                
                if (depth > Depth) Depth = depth;
                string[] s = new string[0];
                string[] sd = new string[0];
                for (int i = 0; i < this.xml_types.Length; i++)
                    if (xml_types[i].prnt == prnt)
                    {                        
                        // The child's subtree is walked before the child's own fields are set; the
                        // returned value is not used here, and only the Depth field carries it
                        // out.
                        GetDepth(xml_types[i].crnt, depth + 1, sd);
                        if (xml_types[i].B88RECN > 0)
                        {
                            sd = TextTools.ADD(sd, xml_types[i].id);
                        }
                        if (GetLevel(xml_types[i].crnt).Length > 0)
                        {
                           xml_types[i].haveDaughter = true;
                        }
                        xml_types[i].Level = depth;                             
                        s = TextTools.ADD(s, xml_types[i].id);                        
                    }
                if (s.Length > 0)
                {                    
                    Get(s[s.Length-1]).haveLow = false;                    
                }
                return Depth;
            }
        }
        /// <summary>
        /// For each child of prnt with a nonzero B88RECN or B88PRCN, copies each template child
        /// under it (numbers 0 and 0) into Dop_xml_Arr, renamed to carry that child's numbers,
        /// unless that name is already there. It does not recurse.
        /// </summary>
        private void SetDothe_dubl_old(string prnt)
        {
            string[] s = new string[0];
            string[] sd = new string[0];
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == prnt)
                {
                    if (xml_types[i].B88RECN > 0 || xml_types[i].B88PRCN > 0)
                    {
                        s = GetLevel(xml_types[i].crnt, 0, 0);
                        for (int j = 0; j < s.Length; j++)
                        {
                            // The part of the id before the first underscore is the incd for ids
                            // built by Add, and an id without one makes Substring throw. Template
                            // "B7_0_0" under a child numbered 2 and 0 becomes "B7_2_0".
                            string name = s[j].Substring(0, s[j].IndexOf('_')) + "_" + xml_types[i].B88RECN.ToString() + "_" + xml_types[i].B88PRCN.ToString();
                            if (!TextTools.inArray(sd, s[j]) && !in_Arr(Dop_xml_Arr, name))
                            {
                                XML_T t = new XML_T(Get(s[j]));
                                t.id = name;
                                t.Values = new string[0];                                
                                t.B88RECN = xml_types[i].B88RECN;
                                t.B88PRCN = xml_types[i].B88PRCN;
                                Add_(ref Dop_xml_Arr, t);
                            }
                        }
                    }
                }
        }
        
        /// <summary>
        /// For every child with nonzero B88 numbers, copies into Dop_xml_Arr, under that child's
        /// numbers, each template child (CN 0, 0) whose id is not among the children matching the
        /// child's CN1 and CN2. The walk then descends into every child, whatever its numbers.
        /// </summary>
        private void SetDothe_Dubl(string prnt)
        {
            string[] s = new string[0];
            string[] sd = new string[0];
            for (int i = 0; i < this.xml_types.Length; i++)
                if (xml_types[i].prnt == prnt)
                {
                    if (xml_types[i].B88RECN > 0 || xml_types[i].B88PRCN > 0)
                    {                        
                        s = Get_Level(xml_types[i].crnt, 0, 0);
                        sd = Get_Level(xml_types[i].crnt
                                      , xml_types[i].CN1
                                      , xml_types[i].CN2);
                        for (int j = 0; j < s.Length; j++)
                        {

                            string name = s[j].Substring(0, s[j].IndexOf('_')) + "_" + xml_types[i].B88RECN.ToString() + "_" + xml_types[i].B88PRCN.ToString();
                            if (!TextTools.inArray(sd, s[j]) && !in_Arr(Dop_xml_Arr, name))
                            {
                                XML_T t = new XML_T(Get(s[j]));
                                
                                t.id = name;
                                t.Values = new string[0];
                                // For a level-2 template, the parent's two numbers are stored
                                // crosswise, matching the swap Set_CN makes at level 2.
                                if (!(t.DublLevel == 2))
                                {
                                    t.B88RECN = xml_types[i].B88RECN;
                                    t.B88PRCN = xml_types[i].B88PRCN;
                                }
                                else
                                {
                                    t.B88RECN = xml_types[i].B88PRCN;
                                    t.B88PRCN = xml_types[i].B88RECN;
                                }
                                t.CN1 = xml_types[i].CN1;
                                t.CN2 = xml_types[i].CN2;
                                Add_(ref Dop_xml_Arr, t);
                            }
                        }                        
                    }

                    SetDothe_Dubl(xml_types[i].crnt);
                }
        }
        /// <summary>
        /// Looks only at the direct children of prnt. For each child with a nonzero CN1 or CN2,
        /// every record in the template subtree below it (numbers 0 and 0, from GetAllChildLevels_)
        /// gets a copy numbered like that child. Copies are only gathered here; SetDubl appends
        /// them.
        /// </summary>
        private void SetDothe_dubl(string prnt)
        {
            string[] s = GetLevel(prnt);
            for (int i = 0; i < s.Length; i++)
            {
                XML_T xt = Get(s[i]);                
                if (xt.CN1 != 0 || xt.CN2 != 0)            
                {                    
                    XML_T[] xtt = GetAllChildLevels_(xt.crnt, 0, 0);
                    for (int j = 0; j < xtt.Length; j++)
                    {
                        string name = xtt[j].incd + "_" + xt.B88RECN.ToString() + "_" + xt.B88PRCN.ToString();
                        // Checking both arrays skips an id that already exists in the list or was
                        // gathered earlier in this walk, so no id is added twice.
                        if (!in_Arr(xml_types, name) && !in_Arr(Dop_xml_Arr, name))
                        {
                            XML_T t = new XML_T(xtt[j]);
                            t.id = name;
                            t.Values = new string[0];
                            // Values is emptied before SetValue, and the B88 and CN numbers are
                            // changed only after it, so SetValue runs with the numbers the copy
                            // had before renumbering.
                            t.SetValue();
                            t.B88RECN = xt.B88RECN;
                            t.B88PRCN = xt.B88PRCN;
                            t.CN1 = xt.CN1;
                            t.CN2 = xt.CN2;                            
                            Add_(ref Dop_xml_Arr, t);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same walk as SetDothe_dubl, gathering the same copies into Dop_xml_Arr.
        /// </summary>
        private void SetDothe_dubl2(string prnt)
        {
            string[] s = GetLevel(prnt);
            for (int i = 0; i < s.Length; i++)
            {
                XML_T xt = Get(s[i]);
                if (xt.CN1 != 0 || xt.CN2 != 0)
                {                    
                        XML_T[] xtt = GetAllChildLevels_(xt.crnt, 0, 0);
                        for (int j = 0; j < xtt.Length; j++)
                        {
                            string name = xtt[j].incd + "_" + xt.B88RECN.ToString() + "_" + xt.B88PRCN.ToString();
                            if (!in_Arr(xml_types, name) && !in_Arr(Dop_xml_Arr, name))
                            {
                                XML_T t = new XML_T(xtt[j]);
                                t.id = name;
                                t.Values = new string[0];
                                t.SetValue();
                                
                                t.B88RECN = xt.B88RECN;
                                t.B88PRCN = xt.B88PRCN;
                                t.CN1 = xt.CN1;
                                t.CN2 = xt.CN2;
                                Add_(ref Dop_xml_Arr, t);
                            }
                        }                    
                }
            }
        }

        /// <summary>
        /// Walks the tree below prnt depth-first and gives each record its DublLevel: the parent's
        /// level, raised by one when TextTools.GetBit reports bit 4 of imic set. At level 2, CN1
        /// and CN2 take B88PRCN and B88RECN crosswise; at any other level they take them straight.
        /// Example: from the root at 0, a flagged child gets level 1 with CN1 = B88RECN, and a
        /// flagged grandchild gets level 2 with CN1 = B88PRCN.
        /// </summary>
        public int Set_CN(string prnt, int d)
        {
            string[] names = GetLevel(prnt);
            for (int i = 0; i < names.Length; i++)
            {
                XML_T xt = Get(names[i]);
                // A record that is its own parent would make the recursion endless, so this call
                // stops with a message and -1. The recursive call ignores that result, so the
                // levels above carry on with their siblings.
                if(xt.prnt == xt.crnt)
                {
                    MessageBox.Show("Ошибочная запись в n87  prnt" + xt.prnt + " =  crnt" + xt.crnt + "  для параметра" + xt.inds);
                    return -1;
                }
                string o = xt.incd;
                int cn = d;
                if (TextTools.GetBit(xt.imic, 4)) cn = d + 1; 
                if (cn == 2)
                {
                    xt.CN1 = xt.B88PRCN;
                    xt.CN2 = xt.B88RECN;
                }
                else
                {
                    xt.CN1 = xt.B88RECN;
                    xt.CN2 = xt.B88PRCN;
                }
                xt.DublLevel = cn;
                Set_CN(xt.crnt,cn);
            }
            return 0;
        }
        /// <summary>
        /// Order matters: Dop_xml_Arr is reset so in_Arr has an array to scan and earlier copies
        /// are dropped, Set_CN from root "0" fills the CN fields SetDothe_dubl tests, and the
        /// copies are appended in one step after the walk, so its lookups run over the list as it
        /// was.
        /// </summary>
        public void SetDubl(string prnt)
        {
            Dop_xml_Arr = new XML_T[0];            
            Set_CN("0", 0);
            SetDothe_dubl(prnt);
            Add(Dop_xml_Arr);
        }
        /// <summary>
        /// Makes one renumbered copy of record name and of the records below it (template children
        /// with numbers 0 and 0, two levels down). It returns the numbers used as {B88RECN,
        /// B88PRCN, level}.
        /// </summary>
        public int[] Dubl(string name)
        {            
            Set_CN("0", 0);
            XML_T _t = new XML_T(Get(name));
            string[] n = GetAllChildLevels(name, 0, 0);
            n = TextTools.ADD(n, name);
            int B88PRCN = 0;
            int B88RECN = 0;
            // At level 1, the numbers already used are those of copies with B88PRCN 0. At level 2,
            // the source's own numbers are kept and the new number goes into B88PRCN.
            if (_t.DublLevel == 1) 
            {                
                B88PRCN = 0;
            }
            else
            {                
                B88PRCN = _t.B88PRCN;
                B88RECN = _t.B88RECN;
            }
            int[] t_dict = Get_CN_By_incd(_t.incd, B88PRCN, _t.DublLevel);            
            // The new number is one more than what TextTools.ArrayMax gives for the numbers this
            // incd already uses.
            int B88RECN_PRCN = TextTools.ArrayMax(t_dict) + 1;
            for (int i = 0; i < n.Length; i++)
            {                        
                XML_T xt_new = new XML_T(Get(n[i]));
                // In a level-1 copy, level-1 records take the new number as B88RECN and CN1, while
                // deeper records get B88RECN 0 and the new number as B88PRCN; in a level-2 copy
                // only B88PRCN and CN2 change.
                if (_t.DublLevel == 1)
                {
                    if (xt_new.DublLevel == 1)
                    {
                        xt_new.B88RECN = xt_new.CN1 = B88RECN_PRCN;
                    }
                    else
                    {
                        xt_new.B88RECN = xt_new.CN1 = 0;
                        xt_new.B88PRCN = xt_new.CN2 = B88RECN_PRCN;
                    }
                }
                else
                {                    
                    xt_new.B88PRCN = xt_new.CN2 = B88RECN_PRCN;
                }                
                xt_new.Values = new string[0];
                xt_new.SetValue();
                // A copy whose id is already taken is skipped rather than added again; Add then
                // builds the stored id from the new numbers.
                if (Get(xt_new.incd + "_" + xt_new.B88RECN.ToString() + "_" + xt_new.B88PRCN.ToString()) == null)
                    Add(xt_new);
            }            
            int[] rm = new int[3];
            // Example: a level-1 copy numbered 3 returns {3, 0, 1}, and a level-2 copy numbered 4
            // of a record with B88RECN 2 returns {2, 4, 2}.
            if (_t.DublLevel == 1) 
            {
                rm[0] = B88RECN_PRCN;
                rm[1] = 0;
                rm[2] = 1;
            }
            else
            {
                rm[0] = B88RECN;
                rm[1] = B88RECN_PRCN;
                rm[2] = 2;
            }
            return rm;
        }
        /// <summary>
        /// Starts at depth 0 below prnt; because the Depth field keeps its value between calls, the
        /// result is the deepest level reached by any call so far.
        /// </summary>
        public int GetDepth(string prnt)
        {
            string[] dubl = new string[0];
            return GetDepth(prnt, 0, dubl);
        }
        /// <summary>
        /// Applies XML_T.SetBounds to each record in list order.
        /// </summary>
        public void SetBounds()
        {
            for (int i = 0; i < xml_types.Length; i++)
            {                
                xml_types[i].SetBounds();
            }
        }
    }
}
