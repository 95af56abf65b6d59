/*
 * Persists a named set of element styles for a form, scoped by FOID, PHTP, OPTP, PHID and
 * employee, with a flag word whose bit 0 marks the default. The style rows load lazily by the
 * setting's ID. Saving first refreshes each row from the live element found by name in the form's
 * logical tree, then the object save writes the setting and its style collection. Rows whose
 * element is gone from the form, or whose style is null or empty, are marked deleted. Applying
 * works the other way: each row's style is set on its element after the element's current values
 * for the same properties are captured as the row's old style.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Common;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml.Settings
{
    /// <summary>
    /// The attributes bind the class to its load, save and delete procedures and map Name and ID to
    /// parameters. ID is input-output on both load and save, so a save can hand a key back into ID.
    /// </summary>
    [RSavedClassProperty("P23SNAM", "SNAM", "Name")]
    [RDeleteProcedure("Setting.Delete_Setting")]
    [RLoadProcedure("Setting.Get_Setting")]
    [RSavedProcedure("Setting.Save_Setting")]
    [RSavedClassProperty("SGID", "SGID", "ID", LoadDirection = System.Data.ParameterDirection.InputOutput, LoadOraType = DbParameterType.DB_NUMBER, SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.DB_NUMBER)]
    public class RSetting : RObject
    {
        /// <summary>
        /// Created on first read: a setting with a nonzero ID builds its collection from that ID,
        /// while an unsaved setting (ID 0) gets an empty one. Assigning replaces the collection and
        /// raises a change notice.
        /// </summary>
        public RStyleCollection StyleList
        {
            get
            {
                if (styleList == null)
                {
                    if (ID != 0)
                        styleList = new RStyleCollection(ID);
                    else styleList = new RStyleCollection();
                }
                return styleList;
            }
            set
            {
                styleList = value;
                NotifyPropertyChanged("StyleList");
            }
        }

        [RSavedProperty("P23FOID", "FOID")]
        public string FOID
        {
            get
            {
                return foid;
            }
            set
            {
                foid = value;
                NotifyPropertyChanged("FOID");
            }
        }
        [RSavedProperty("P23PHTP", "PHTP")]
        public decimal? PHTP
        {
            get
            {
                return phtp;
            }
            set
            {
                phtp = value;
                NotifyPropertyChanged("PHTP");
            }
        }
        [RSavedProperty("P23OPTP", "OPTP")]
        public decimal? OPTP
        {
            get
            {
                return optp;
            }
            set
            {
                optp = value;
                NotifyPropertyChanged("OPTP");
            }
        }
        [RSavedProperty("P23PHID", "PHID")]
        public int? PHID
        {
            get
            {
                return hpid;
            }
            set
            {
                hpid = value;
                NotifyPropertyChanged("PHID");
            }
        }
        [RSavedProperty("P23EMID", "EMID")]
        public decimal? EMID
        {
            get
            {
                return emid;
            }
            set
            {
                emid = value;
                NotifyPropertyChanged("EMID");
            }
        }
        [RSavedProperty("P23FLAG", "FLAG")]
        public int FLAG
        {
            get
            {
                return flag;
            }
            set
            {
                flag = value;
                NotifyPropertyChanged("FLAG");
            }
        }

        /// <summary>
        /// Reads and writes only bit 0 of FLAG through Helper, leaving the other bits as they are.
        /// For example, FLAG 1 reads as default, and clearing it writes back FLAG with that bit
        /// off.
        /// </summary>
        public bool IsDefault
        {
            get { return (Helper.GetBit(FLAG, 0)) == 1 ? true : false; }
            set
            {
                int flg = FLAG;
                Helper.SetBit(ref flg, 0, value);
                FLAG = flg;
                NotifyPropertyChanged("IsDefault");
            }
        }

           [RSavedProperty("P23COMM", "COMM")]
        public string COMM
        {
            get
            {
                return comm;
            }
            set
            {
                comm = value;
                NotifyPropertyChanged("COMM");
            }
        }

        decimal? emid = 0;
        string comm = string.Empty;
        /// <summary>
        /// Sets the key first, because Load reads this object through the load procedure using ID.
        /// </summary>
        public RSetting(decimal ID)
        {
            this.ID = ID;
            Load();
        }
        public RSetting()
        {

        }
        /// <summary>
        /// Enforces the nesting PHTP, then OPTP, then PHID: a deeper level may be set only when the
        /// level above it is set. For example, OPTP 3 with PHTP null throws the second exception.
        /// Any object built here, clones included, starts marked New.
        /// </summary>
        public RSetting(decimal Id, string Name, string Foid, decimal? PHTP, decimal? OPTP, int? PHID, decimal? EMID, int FLAG, string Comment)
        {
            if (OPTP == null && PHID != null)
                throw new Exception("Не может быть установлен номер этапа в операции если операция Null");
            if (PHTP == null && OPTP != null)
                throw new Exception("Не может быть установлен номер операции если типовой этап Null");
            this.ID = Id;
            FOID = Foid;
            this.Name = Name;

            this.PHID = PHID;
            this.OPTP = OPTP;
            this.PHTP = PHTP;
            this.EMID = EMID;
            this.FLAG = FLAG;
            COMM = Comment;
            New = true;
        }
        RStyleCollection styleList;
        string foid;
        decimal? phtp;
        decimal? optp;
        int? hpid;
        int flag;
        /// <summary>
        /// A lookup failure is swallowed and treated like a missing element, so that row is marked
        /// deleted. A found element gives its style through IRSaveSetting.GetStyle when it
        /// implements it; otherwise the row reads the element through SetStyleForSave. Only after
        /// every row is refreshed does the object save run.
        /// </summary>
        public void SaveAllSetting(IRSaveProvider Conn, FrameworkElement Form)
        {

            foreach (RStyle Style in StyleList)
            {
                FrameworkElement Element = null;

                try
                {
                    Element = LogicalTreeHelper.FindLogicalNode(Form, Style.Name) as FrameworkElement;
                }
                catch
                {
                }
                if (Element == null)
                    Style.Deleted = true;
                else
                {
                    IRSaveSetting RStyle = Element as IRSaveSetting;

                    if (RStyle != null)
                    {
                        Style.NewStyle = RStyle.GetStyle();
                    }
                    else Style.SetStyleForSave(Element);
                }
            }
            Save(Conn);
        }

        /// <summary>
        /// Only an element that already has a row is saved; for any other element the method
        /// returns without writing anything.
        /// </summary>
        public void SaveSetting(IRSaveProvider Conn, FrameworkElement Elem)
        {

            RStyle Style = StyleList.Find(Elem.Name);
            if (Style == null) return;

            IRSaveSetting RSaveSetting = Elem as IRSaveSetting;
            if (RSaveSetting != null)
            {
                Style.NewStyle = RSaveSetting.GetStyle();
            }
            else Style.SetStyleForSave(Elem);
            NotifyPropertyChanged("StyleList");
            Save(Conn);
        }

        /// <summary>
        /// Style rows whose name matches no element in the form's logical tree, or whose lookup
        /// throws, are skipped without error.
        /// </summary>
        public void ApplySetting(FrameworkElement Form)
        {
            foreach (RStyle Style in StyleList)
            {
                FrameworkElement Element = null;
                try
                {
                    Element = LogicalTreeHelper.FindLogicalNode(Form, Style.Name) as FrameworkElement;
                }
                catch
                {
                }
                if (Element != null)
                    ApplyStyle(Element, Style);
            }
        }

        /// <summary>
        /// A first call for an element only adds a row seeded from a new Style based on the
        /// element's current Style, and ChandedStyle is not read. On later calls, each setter of
        /// ChandedStyle is matched to a static field of the element's type holding a
        /// DependencyProperty. The property's current value is read through its CLR getter, and
        /// where it differs from the setter's value, the row's setter for that property is replaced
        /// by one holding the current value.
        /// </summary>
        public Style GetStyleForSave(FrameworkElement Element, RStyle ChandedStyle)
        {
            Type type = Element.GetType();
            RStyle CurrentSetting = StyleList.Find(Element.Name);
            if (CurrentSetting == null)
            {
                CurrentSetting = new RStyle(Element.Name, new Style(type, Element.Style));
                StyleList.Add(CurrentSetting);
            }
            else
            {
                List<System.Reflection.FieldInfo> fileds = Helper.getAllStaticFields(type);
                foreach (Setter seter in ChandedStyle.NewStyle.Setters)
                {
                    System.Reflection.FieldInfo field = Helper.FindInFieldList(fileds, seter.Property.Name);
                    // Setters whose property has no matching static field on the element's type
                    // are left out of the comparison.
                    if (field == null) continue;
                    System.Windows.DependencyProperty dp = field.GetValue(null) as DependencyProperty;
                    Setter bridgeterOld = new Setter(dp, type.GetProperty(dp.Name).GetGetMethod().Invoke(Element, new object[] { }));
                    if (!seter.Value.Equals(bridgeterOld.Value))
                    {
                        Setter bridgeterForRemove = Helper.FindSetter(CurrentSetting.NewStyle, dp.Name);
                        CurrentSetting.NewStyle.Setters.Remove(bridgeterForRemove);
                        CurrentSetting.NewStyle.Setters.Add(bridgeterOld);
                    }
                }
            }

            return CurrentSetting.NewStyle;
        }

        /// <summary>
        /// The old style falls back from the stored one, to the element's own old style, to an
        /// empty Style. The element is reset to that baseline, and the old style is then rebuilt
        /// from the element's current values for just the properties the new style sets, so a later
        /// apply can restore them. Errors while reading or applying are shown in a message box and
        /// are not rethrown.
        /// </summary>
        public static void ApplyStyle(FrameworkElement Elem, RStyle _style)
        {
            if (_style.OldStyle == null)
            {
                IRSaveSetting RStyle = Elem as IRSaveSetting;
                if (RStyle != null)
                    _style.OldStyle = RStyle.OldStyle;
                if (_style.OldStyle == null)
                {
                    _style.OldStyle = new Style();
                }
            }
            Helper.SetStyle(Elem,_style.OldStyle);
            _style.OldStyle.Setters.Clear();
            try
            {
                    foreach (Setter seter in _style.NewStyle.Setters)
                    {
                        Setter oldSetter = Helper.ReadSeter(Elem, seter.Property.Name);
                        if (oldSetter != null)
                            _style.OldStyle.Setters.Add(oldSetter);
                    }
                IRSaveSetting RStyle = Elem as IRSaveSetting;
                if (RStyle != null)
                {
                    RStyle.SetStyle(_style.NewStyle);
                }
                else Helper.SetStyle(Elem, _style.NewStyle);
            }
            catch (Exception ex)
            {
                MessageBox.Show("   \n" + ex.ToString());
            }
        }
        /// <summary>
        /// The base save runs first so ID can carry the setting's key before it is copied to each
        /// row's SettingID. Reading StyleList in the loop also creates the backing field used by
        /// the final collection save. Rows with a null or setter-less style are marked deleted
        /// rather than saved empty.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            foreach (RStyle style in StyleList)
            {
                style.SettingID = ID;
                if(style.NewStyle==null)
                    style.Deleted=true;
                else if (style.NewStyle.Setters.Count == 0)
                    style.Deleted = true;
            }
            styleList.Save(pConnection);
        }

        /// <summary>
        /// Builds a one-line description of the key, name, context fields, flag and comment for
        /// display.
        /// </summary>
        public override string ToString()
        {
            return ID.ToString() + ")     Name=\"" + Name + "\"      EMID=\"" + EMID.ToString() + "\"        PHID=\"" + PHID.ToString() + "\"        OPTP=\"" + OPTP.ToString() + "\"        PHTP=\"" + PHTP.ToString() + "\"        FLAG=\"" + FLAG.ToString() + "\"        комментарий=\"" + COMM + "\"";
        }

        /// <summary>
        /// The copy keeps the same ID and passes the constructor checks again, and its style rows
        /// come from StyleList.Clone. Callers creating a separate stored setting must reset the IDs
        /// themselves.
        /// </summary>
        public RSetting Clone()
        {
            RSetting set = new RSetting(ID, Name, FOID, PHTP, OPTP, PHID, EMID, FLAG, COMM);
                set.StyleList = StyleList.Clone();
            return set;
        }

        /// <summary>
        /// A style collection that was never created cannot hold changes, so only a created
        /// collection is asked whether it changed.
        /// </summary>
        protected override bool IsChanged()
        {
            if (base.IsChanged()) return true;
            if (styleList != null && styleList.Changed) return true;
            
            return false;
        }

        ~RSetting()
        {
        }
    }
}
