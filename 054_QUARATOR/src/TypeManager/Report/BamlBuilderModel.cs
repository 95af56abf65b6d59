/*
 * Turns a list of report parameters into XAML markup for a parameter input form. The collection
 * wraps each usable parameter in an instruction and keeps only the first parameter for each pair
 * base name. It hands the instructions to a root group created on first use. That group splits
 * them recursively into nested groups by group name per level and picks a container (tab control,
 * tab item, group box, grid or none) for each node. Rendering runs depth-first: each group writes
 * its children's markup into its own builder, applies its container and appends the result to its
 * parent's, after which the collection adds the styles its instructions ask for and the header
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.PublicServices;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.DataContract.Common;
using QUARATOR.DataContract.Utils;
using QUARATOR.Interfaces.ContractInterfaces.Common;
using QUARATOR.Interfaces.ContractInterfaces.Data;
using QUARATOR.PublicClient;
using QUARATOR.Registry;

namespace QUARATOR.TypeManager.Report
{
    #region XamlBildingInstruction

    /// <summary>
    /// Collection of per-parameter instructions that also owns the root of the group tree used for
    /// rendering.
    /// </summary>
    public class RParameterXamlBildingInstructionCollection : RXamlBildingInstructionCollection<IReportParameter>
    {
        /// <summary>
        /// Last parameter seen with the Created role; it keeps its instruction but skips the group
        /// and save-setting steps in the constructor.
        /// </summary>
        private IReportParameter parameterCr;

        /// <summary>
        /// Root node, made on first access with no name, level 0 and no parent; an empty root
        /// renders as empty markup.
        /// </summary>
        private RXamlGroupInstruction _parentGroup = null;
        public RXamlGroupInstruction ParentInstruction
        {
            get
            {
                if (_parentGroup == null)
                    _parentGroup = new RXamlGroupInstruction(null, 0, null);
                return _parentGroup;
            }
        }

        /// <summary>
        /// Save-setting value of the first checked parameter; null until one is seen.
        /// </summary>
        private bool? enableSaveUserSettings = null;
        /// <summary>
        /// Stays true only while every checked parameter has the same CanSaveUserSetting; the first
        /// mismatch turns it false and nothing turns it back.
        /// </summary>
        private bool enableSaveUserSettingsTogether = true;
        public RParameterXamlBildingInstructionCollection()
        {

        }
        /// <summary>
        /// Builds one instruction per kept parameter in input order, then passes all of them to the
        /// root group in a single call.
        /// </summary>
        public RParameterXamlBildingInstructionCollection(IEnumerable<IReportParameter> parameters, bool addCheckBox = true)
        {
            // Base names of pair parameters that already produced an instruction.
            var existPairParam = new List<string>();
            var instrList = new List<RParameterXamlBildingInstruction>();
            foreach (IReportParameter parameter in parameters)
            {
                // Null parameters and blank names produce no instruction at all.
                if (parameter == null || string.IsNullOrWhiteSpace(parameter.Name)) continue;

                // Spaces are stripped before matching. Each stored base name is compared with this
                // one, ignoring case, and a hit skips the parameter, so only the
                // first parameter of a pair gets an instruction.
                Match pairParamMatch = XamlBuilder.PairParameterRegex.Match(parameter.Name.Replace(" ", ""));
                if (pairParamMatch.Success)
                {
                    var val = pairParamMatch.Groups[1].Value;
                    var exist = false;
                    foreach (var param in existPairParam)
                    {
                        if (string.Equals(param, val, StringComparison.OrdinalIgnoreCase))
                        {
                            exist = true;
                            break;
                        }
                    }
                    if (exist) continue;
                    existPairParam.Add(val);
                }

                var instr = new RParameterXamlBildingInstruction(parameter)
                {
                    AllReportParameters = parameters,
                    PairParamBaseNames = new List<string>()
                };
                instr.AddCheckBox = addCheckBox;

                this.Add(instr);
                instrList.Add(instr);

                var reportParameter = parameter as RReportParameter;
                // Created-role parameters are still added to the collection and the group tree,
                // but never become a group owner and take no part in the save-setting check.
                if (parameter.Role == CydaLixParameterRole.Created)
                {
                    parameterCr = parameter;
                    continue;
                }

                // Must run before ParentInstruction.Add, which reads ParameterGroup to bucket the
                // instructions; only RReportParameter instances can take their own name as group.
                if (reportParameter != null && parameter.ChildParameters != null && parameter.ChildParameters.Count > 0)
                {
                    reportParameter.ParameterGroup = reportParameter.Name;
                }

                // Example: CanSaveUserSetting true, true, false; the first fixes the expected
                // value true, the third differs, so the flag becomes false. Instructions without a
                // ReportParameter are ignored.
                if (enableSaveUserSettingsTogether)
                {
                    var param = instr.ReportParameter;
                    if (param != null)
                    {
                        if (!this.enableSaveUserSettings.HasValue)
                            enableSaveUserSettings = param.CanSaveUserSetting;

                        if (param.CanSaveUserSetting != this.enableSaveUserSettings.GetValueOrDefault() ||
                            !this.enableSaveUserSettings.HasValue)
                            enableSaveUserSettingsTogether = false;
                    }
                }
            }

            // Done after the loop because a mismatch can show up late, after earlier instructions
            // were already created.
            if (!this.enableSaveUserSettingsTogether)
            {
                foreach (var instruction in instrList)
                {
                    instruction.EnableSaveSettingTogether = false;
                }
            }

            // Parameters skipped above never reach the group tree.
            ParentInstruction.Add(instrList);
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive comparison; returns the first match or null, so
        /// the name of a skipped pair parameter is not found.
        /// </summary>
        public RParameterXamlBildingInstruction FindByParameterName(string name)
        {
            foreach (RParameterXamlBildingInstruction xamlBildingInstruction in this)
            {
                if (xamlBildingInstruction.Parametr.Name == name)
                    return xamlBildingInstruction;
            }
            return null;
        }
        /// <summary>
        /// The tree is rendered first; the loop then ORs each instruction's flags, so a style is
        /// requested when at least one instruction needs it, and the header grid gets the shared
        /// save-setting flag.
        /// </summary>
        public override void GetXaml(StringBuilder stringBuilder)
        {
            ParentInstruction.GetXaml(stringBuilder);
            bool addParamCheckBox = false;
            bool addParamTextBox = false;
            bool addParamMasked = false;
            bool addParamListBoxStyle = false;
            bool addParamCompboBox = false;
            bool addAutoCompleteBox = false;
            bool addParamDatePicker = false;
            bool addSign = false;
            bool mayBeColor = false;
            foreach (RParameterXamlBildingInstruction xamlParameterBildingInstruction in this)
            {
                if (xamlParameterBildingInstruction.AddParamCheckBox)
                    addParamCheckBox = true;

                if (xamlParameterBildingInstruction.AddParamTextBox)
                    addParamTextBox = true;

                if (xamlParameterBildingInstruction.AddParamMasked)
                    addParamMasked = true;
                if (xamlParameterBildingInstruction.AddParamListBoxStyle)
                    addParamListBoxStyle = true;

                if (xamlParameterBildingInstruction.AddParamCompboBox)
                    addParamCompboBox = true;

                if (xamlParameterBildingInstruction.AddAutoCompleteBox)
                    addAutoCompleteBox = true;

                if (xamlParameterBildingInstruction.AddParamDatePicker)
                    addParamDatePicker = true;
                if (xamlParameterBildingInstruction.AddSign)
                    addSign = true;
                if (xamlParameterBildingInstruction.MayBeColor)
                    mayBeColor = true;

            }

            var style = XamlBuilder.AddListStyle(addParamCheckBox, addParamTextBox, addParamMasked,
                addParamListBoxStyle, addParamCompboBox, addAutoCompleteBox, addParamDatePicker, addSign, mayBeColor);
            XamlBuilder.AppendHeaderGrid(stringBuilder, this.enableSaveUserSettingsTogether, style);
        }
    }

    /// <summary>
    /// Node of the group tree: its children are parameter instructions and nested groups, rendered
    /// inside the container named by GroupControlName.
    /// </summary>
    [DebuggerDisplay("RXamlGroupInstruction {GroupControlName}  {Level} ")]
    public class RXamlGroupInstruction : RBaseObject, IXamlInstruction
    {
        /// <summary>
        /// Row this node takes in its parent's layout; the parent's GetXaml sets it just before
        /// this node renders.
        /// </summary>
        public int CurrRow { get; set; }

        private bool _using = true;
        /// <summary>
        /// When false, GetXaml writes nothing for this node or any of its descendants.
        /// </summary>
        [RSavedProperty("Using")]
        public bool Using
        {
            get
            {
                return _using;
            }
            set
            {
                _using = value;
                NotifyPropertyChanged(() => this.Using);
            }
        }

        /// <summary>
        /// Set only through the constructor; null for the root.
        /// </summary>
        private RXamlGroupInstruction _parent;
        public RXamlGroupInstruction Parent
        {
            get
            {
                return _parent;
            }
        }
        /// <summary>
        /// Null until setGroupControlNames runs at the end of Add; a null value matches no branch
        /// in GetXaml, so no container is added.
        /// </summary>
        private GroupControlName? _groupControlName;
        public GroupControlName? GroupControlName
        {
            get
            {
                return _groupControlName;
            }
            set
            {
                _groupControlName = value;
                RaisePropertyChanged(() => GroupControlName);
            }
        }

        /// <summary>
        /// True when at least one direct child is a parameter instruction rather than a group.
        /// </summary>
        private bool isSimple()
        {
            bool isSimple = false;
            foreach (var item in ChaildItems)
            {
                if (item as RParameterXamlBildingInstruction != null)
                {
                    isSimple = true;
                    break;
                }
            }
            return isSimple;
        }

        private int _order;
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
                RaisePropertyChanged(() => Order);
            }
        }

        /// <summary>
        /// Depth in the tree: 0 for the root, one more for each group Add creates below it; also
        /// the level passed to the group-name lookups.
        /// </summary>
        public int Level { get; private set; }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<IXamlInstruction> _chaildItems;
        public System.Collections.ObjectModel.ObservableCollection<IXamlInstruction> ChaildItems
        {
            get
            {
                if (_chaildItems == null)
                    _chaildItems = new System.Collections.ObjectModel.ObservableCollection<IXamlInstruction>();
                return _chaildItems;
            }
        }

        public RXamlGroupInstruction(string name, int level, RXamlGroupInstruction parent)
        {
            _name = name;
            Level = level;
            _parent = parent;
        }

        public void GetXaml(StringBuilder stringBuilder)
        {
            if (!Using)
                return;

            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (var item in ChaildItems.OrderBy(e => e.Order))
            {
                // A single child inherits this node's row; otherwise rows follow position after
                // sorting, so Orders 5, 1, 3 give the children with 1, 3, 5 rows 0, 1, 2.
                if (ChaildItems.Count == 1)
                {
                    item.CurrRow = CurrRow;
                }
                else
                    item.CurrRow = i;

                // Children write into a local builder, so the container calls below act on this
                // node's markup only.
                item.GetXaml(sb);

                i++;
            }



            if (this.GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.TabItem && this.GroupControlName != null)
            {
                if (ChaildItems.Count > 1)
                {
                    XamlBuilder.AppendGrid(sb, ChaildItems.Count, ChaildItems.Count);
                }
                XamlBuilder.AppendScrollViewer(sb);
                string name = this.Name;

                // An unnamed tab gets the fixed caption.
                if (string.IsNullOrWhiteSpace(Name))
                    name = "Основные";
                bool existNext = false;

                // A tab whose only child is a parameter with child parameters gets an extra scroll
                // viewer and the extended tab item built from that parameter; any other tab gets
                // the plain tab item.
                if (ChaildItems.Count == 1)
                {
                    var rParameterXamlBildingInstruction = ChaildItems[0] as RParameterXamlBildingInstruction;
                    if (rParameterXamlBildingInstruction != null && rParameterXamlBildingInstruction.Parametr != null
                        && rParameterXamlBildingInstruction.Parametr.ChildParameters != null
                        && rParameterXamlBildingInstruction.Parametr.ChildParameters.Count > 0)
                    {
                        XamlBuilder.AppendScrollViewer(sb);
                        XamlBuilder.AppendTabItemExt(sb, name,
                            rParameterXamlBildingInstruction.Parametr as RReportParameter);
                        existNext = true;
                    }
                }

                if (!existNext)
                {
                    XamlBuilder.AppendTabItem(sb, name);
                }

            }
            else if (this.GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.GroupBox && this.GroupControlName != null)
            {
                XamlBuilder.AppendGrid(sb, ChaildItems.Count, 2);
                XamlBuilder.AppendGroupBox(sb, Name, CurrRow);
            }
            else if (this.GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.Grid && this.GroupControlName != null)
            {
                XamlBuilder.AppendGrid(sb, ChaildItems.Count, 2);
            }


            // Only the root adds this scroll viewer, and only for Grid, GroupBox or None; tab
            // layouts get theirs per tab item above.
            if (Level == 0 && (GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.Grid || GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.GroupBox || GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.None))
            {
                XamlBuilder.AppendScrollViewer(sb);
            }


            if (this.GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.TabControl && this.GroupControlName != null)
                XamlBuilder.AppendTabControl(sb);

            // A None node adds no container, so its children's row-0 attributes are moved to this
            // node's own row in the parent.
            if (this.GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.None)
            {
                string s = sb.ToString();
                sb = SetRow(s, this.CurrRow);
            }
            stringBuilder.Append(sb);
        }

        //Обновляет свойство Grid.Row="currRow" в xaml коде.
        private StringBuilder SetRow(string s, int currRow)
        {
            // Every Grid.Row="0" in the text is rewritten, nested ones included, while other rows
            // stay; with currRow 2 each becomes Grid.Row="2".
            s = Regex.Replace(s, "Grid.Row=\"0\"", "Grid.Row=\"" + currRow + "\"");
            return new StringBuilder(s);
        }

        /// <summary>
        /// Returns the first direct child group with exactly this name, or null.
        /// </summary>
        private RXamlGroupInstruction GetChaildGroup(string name)
        {
            foreach (var x in ChaildItems)
            {
                var w = x as RXamlGroupInstruction;
                if (w != null && w.Name == name)
                    return w;
            }
            return null;
        }

        /// <summary>
        /// When every bucket name is empty, instructions with no deeper group become direct
        /// children; all others go, bucket by bucket, into a child group one level down that is
        /// filled by a recursive Add.
        /// </summary>
        public void Add(List<RParameterXamlBildingInstruction> instrList)
        {
            var dict = CreateGroup(instrList, Level);
            bool onlyNullGroup = true;
            foreach (var row in dict)
            {
                if (!string.IsNullOrEmpty(row.Key))
                {
                    onlyNullGroup = false;
                }
            }
            foreach (var kvp in dict)
            {
                var list = new List<RParameterXamlBildingInstruction>();
                foreach (RParameterXamlBildingInstruction xamlParameterBildingInstruction in kvp.Value)
                {
                    // Checked one level below this node, so an unnamed bucket still nests when a
                    // parameter has a deeper group.
                    var innerGroup = XamlBuilder.ExistInnerGroup(xamlParameterBildingInstruction.Parametr.ParameterGroup, Level + 1);
                    if (onlyNullGroup && !innerGroup)
                        ChaildItems.Add(xamlParameterBildingInstruction);
                    else
                    {
                        list.Add(xamlParameterBildingInstruction);
                    }
                }

                if (list.Count > 0)
                {
                    // The bucket key becomes the child's name; an empty key gives an unnamed
                    // group.
                    var insr = new RXamlGroupInstruction(kvp.Key, Level + 1, this);
                    insr.Add(list);
                    ChaildItems.Add(insr);
                }
            }

            // Runs after the child groups chose their containers inside their own Add, so it can
            // overwrite them, as the root's TabControl branch does.
            setGroupControlNames(onlyNullGroup);
        }

        /// <summary>
        /// Exactly one child means no container; a root with at least one named bucket is a tab
        /// control whose child groups become tab items; otherwise a named node is a group box, an
        /// unnamed root a grid and an unnamed inner node has no container.
        /// </summary>
        private void setGroupControlNames(bool allGroupNamesEmpty)
        {
            if (ChaildItems.Count == 1)
            {
                this.GroupControlName = QUARATOR.TypeManager.Report.GroupControlName.None;
            }
            else if (Level == 0 && !allGroupNamesEmpty)
            {
                this.GroupControlName = QUARATOR.TypeManager.Report.GroupControlName.TabControl;
                foreach (var item in ChaildItems)
                {
                    var grIns = item as RXamlGroupInstruction;
                    if (grIns != null)
                    {
                        grIns.GroupControlName = QUARATOR.TypeManager.Report.GroupControlName.TabItem;
                    }
                }
            }
            else if (Level == 1 && Parent.GroupControlName == QUARATOR.TypeManager.Report.GroupControlName.TabControl)
            {
                // Taken only if the parent is already a tab control when this runs; in a fresh Add
                // the parent is named after its children, so the root branch sets TabItem instead.
                this.GroupControlName = QUARATOR.TypeManager.Report.GroupControlName.TabItem;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(Name))
                {
                    if (Level == 0)
                    {
                        this.GroupControlName = QUARATOR.TypeManager.Report.GroupControlName.Grid;
                    }
                    else
                    {
                        this.GroupControlName = QUARATOR.TypeManager.Report.GroupControlName.None;
                    }
                }
                else
                {
                    this.GroupControlName = QUARATOR.TypeManager.Report.GroupControlName.GroupBox;
                }
            }

        }

        /// <summary>
        /// Buckets instructions by XamlBuilder.GetGroup of their ParameterGroup at the given level,
        /// keeping input order within each bucket; keys compare ordinally, so names differing only
        /// in case form separate buckets.
        /// </summary>
        private static Dictionary<string, List<RParameterXamlBildingInstruction>> CreateGroup(IEnumerable<RParameterXamlBildingInstruction> parameters, int level)
        {
            Dictionary<string, List<RParameterXamlBildingInstruction>> dict = new Dictionary<string, List<RParameterXamlBildingInstruction>>();
            foreach (RParameterXamlBildingInstruction xamlParameterBildingInstruction in parameters)
            {
                var parameter = xamlParameterBildingInstruction.Parametr;

                var groupName = XamlBuilder.GetGroup(parameter.ParameterGroup, level);

                if (dict.ContainsKey(groupName))
                {
                    dict[groupName].Add(xamlParameterBildingInstruction);
                }
                else
                {
                    var list = new List<RParameterXamlBildingInstruction>();
                    list.Add(xamlParameterBildingInstruction);
                    dict.Add(groupName, list);
                }
            }
            return dict;
        }

    }

    #endregion
}
