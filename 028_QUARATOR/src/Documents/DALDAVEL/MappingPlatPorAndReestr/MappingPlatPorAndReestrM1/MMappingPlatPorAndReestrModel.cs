/*
 * A view model for matching payment-order rows to registry rows through clips. It decides which
 * commands are enabled from the selected report rows and clips. It loads the clips that those rows
 * reference, links rows to or unlinks them from the selected manual clip, and starts typical
 * operations on registries and clips. It saves every clip in one transaction and writes history
 * afterwards. Change events for objects of type 604 keep HandClipCollection and the ready-clip
 * report in step. A dictionary of recently swapped clip IDs is shared between successive events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankOperation.QueryModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Document.Sp;
using QUARATOR.Business.KernelManager;
using System.Collections.Generic;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Collection.Core;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.Tools;
using QUARATOR.Interfaces.XamlControl.V10.Cards;
using QUARATOR.Legal;
using QUARATOR.ReportGeneration;
using QUARATOR.ReportGeneration.Engine.Export;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.MappingPlatPorAndReestrM1
{
    /// <summary>
    /// Extends RMappingPlatPorAndReestrModel and overrides its command checks and actions. The
    /// collections, selections and report contexts used here are inherited, not declared in this
    /// class.
    /// </summary>
    public class MMappingPlatPorAndReestrModel : RMappingPlatPorAndReestrModel
    {
        public override string FindClipParametrsString
        {
            get
            {

                // Only the getter adds the suffix; the setter stores the value it is given
                // unchanged. The decimal is cast to int, so fractions are dropped and values
                // beyond int range throw OverflowException. N0 applies the current culture's group
                // separator, so 15 gives ";ClipProcessedAddInfoNum=15", but 1234 may come out with
                // a separator such as "1,234".
                return base.FindClipParametrsString + string.Format(";ClipProcessedAddInfoNum={0:N0}", (int)ClipAddInfoNum);
            }

            set
            {
                base.FindClipParametrsString = value;
            }
        }


        /// <summary>
        /// идентификатор доп информации говорящей что папка препоставлена
        /// </summary>
        public decimal ClipAddInfoNum { get; set; }

        /// <summary>
        /// имя функции значений для автоматической папки - различия по комиссиям
        /// </summary>
        private string _differentSummComFunction;
        /// <summary>
        /// The getter returns only this model's field. The setter also pushes the value to
        /// RClip.DifferentSummComFunction. Until the setter runs, RClip keeps whatever value it
        /// already had, because the field starts as null.
        /// </summary>
        public string DifferentSummComFunction
        {
            get { return _differentSummComFunction; }
            set
            {
                this._differentSummComFunction = value;
                RClip.DifferentSummComFunction = this._differentSummComFunction;
            }
        }

        /// <summary>
        /// Имя функции значений для автоматической папки - различия по ПП
        /// </summary>
        private string _differentSummPlFunction = "SourceDoc.GetPPSum";
        /// <summary>
        /// The field starts as "SourceDoc.GetPPSum", but that default reaches
        /// RClip.DifferentSummPlFunction only when the setter is called.
        /// </summary>
        public string DifferentSummPlFunction
        {
            get { return _differentSummPlFunction; }
            set
            {
                _differentSummPlFunction = value;
                RClip.DifferentSummPlFunction = DifferentSummPlFunction;
            }
        }

        /// <summary>
        /// идентифкатор назначения расчетного реестра без создания ПП
        /// </summary>
        public decimal AppointRegistryForCalculationWithoutPp { get; set; }

        /// <summary>
        /// Идентифкатор операции отклонения реестра
        /// </summary>
        public decimal RejectReestrOperationId { get; set; }
        /// <summary>
        /// Идентификатор операции запускающей реестр
        /// </summary>
        public decimal RunOperationId { get; set; }

        private string _clipVisualReportName = "ClipVisual";

        /// <summary>
        /// The name is read only when ClipVisualReportContext is first built. Changing it after the
        /// context exists does not rebuild the context.
        /// </summary>
        public string ClipVisualReportName
        {
            get { return _clipVisualReportName; }
            set { this._clipVisualReportName = value; }
        }

        private RReportContext _clipForAontext = null;
        /// <summary>
        /// Built lazily and then cached. If the name is blank, the getter returns null and tries
        /// again on the next get. The context shows HandClips and refreshes only on its own events.
        /// </summary>
        public RReportContext ClipVisualReportContext
        {
            get
            {
                if (_clipForAontext == null)
                {
                    if (!string.IsNullOrWhiteSpace(ClipVisualReportName))
                    {
                        _clipForAontext = new RReportContext(ClipVisualReportName)
                           {
                               DataGridItemsSource = HandClips,
                               RefreshOnlyByMyEvents = true
                           };
                        // Without this subscription, selecting rows in the visual report would not
                        // update SelectedHandClips, which MakeDeleted, MakeRedy and BreakOutClip
                        // rely on.
                        _clipForAontext.SelectedChanged += new System.Windows.Controls.SelectionChangedEventHandler(_clipForAontext_SelectedChanged);
                    }
                }
                return _clipForAontext;
            }
        }

        private void _clipForAontext_SelectedChanged(object sender, EventArgs e)
        {
            // Copies the report's current selection into the model, so command checks see the same
            // clips as the user.
            SelectedHandClips = _clipForAontext.SelectedItems;
        }

        /// <summary>
        /// Maps a clip ID to the moment OnEvent replaced that clip after an event from another
        /// workstation. Further events for the same ID within a minute of that moment are ignored.
        /// </summary>
        private Dictionary<decimal, DateTime> dict = new Dictionary<decimal, DateTime>();

        /// <summary>
        /// Всмомогательный класс - описывающий диалоговое окно открытия расчета
        /// </summary>
        public MMappingPlatPorAndReestrModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Инициализация формы вносимых сведений
        /// </summary>
        public void InitNew(decimal clientOrgID)
        {
            // SelectedHandClip must already be set, or this line throws NullReferenceException.
            this.SelectedHandClip.Owner = new RLegalUnit(clientOrgID);
        }

        /// <summary>
        /// The command is chosen by the ToString text of the parameter. A null parameter, an
        /// unknown name, or a case that falls through to break all give false.
        /// </summary>
        protected override bool CanAction(object obj)
        {
            if (obj != null)
            {
                switch (obj.ToString())
                {
                    // Needs at least one selected payment row and a selected manual clip.
                    // canFindClip is negated with state 6. Its scan stops at the first row whose
                    // N52STAT formats as "6", which allows adding. It also stops at the first row
                    // with a non-empty N42DOID, which blocks adding.
                    case "AddPlatPor":
                        if (SelectedNotMappedPlatPor != null && SelectedNotMappedPlatPor.Count > 0
                                && SelectedHandClip != null && SelectedHandClip.ClipSource == ClipSource.Manual)
                        {
                           return !canFindClip(SelectedNotMappedPlatPor
                                , this.PlatPorReportName, 6);
                        }

                        break;
                    case "RemovePlatPor":
                        if (SelectedMappedPlatPor != null && SelectedMappedPlatPor.Count > 0
                                && SelectedHandClip != null)
                        {
                            return true;
                        }

                        break;
                    // Allowed for exactly one registry row, and only while the selected clip holds
                    // no registry. A row that already lists clip IDs in N42DOID blocks it.
                    case "AddReestr":
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count == 1
                 && SelectedHandClip != null && SelectedHandClip.ReestrCollection.Count == 0)
                        {
                            return !canFindClip(SelectedNotMappedReestrs
                                , this.ReestrReportName);
                        }

                        break;
                    case "RejectReestr":
                        // RejectReestr itself reads the last selected row's type, so limiting this
                        // to one row makes that type the row being rejected.
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count == 1)
                        {
                            return true;
                        }

                        break;
                    case "FindClipByReestr":
                    case "FindClipByReestrAndAdd":
                        // Enabled when any selected row carries a non-empty N42DOID, that is, when
                        // some clip can be loaded for it.
                        return canFindClip(SelectedNotMappedReestrs, this.ReestrReportName);
                    case "FindClipByPlatPor":
                    case "FindClipByPlatPorAndAdd":
                        return canFindClip(SelectedNotMappedPlatPor, this.PlatPorReportName);
                    case "RemoveReestr":
                        if (SelectedMappedReestrs != null && SelectedMappedReestrs.Count > 0
                                && SelectedHandClip != null)
                        {
                            return true;
                        }
                        break;
                    case "FindPlatPorByReestrs":
                        if (!string.IsNullOrWhiteSpace(SelectedNotMappedReestrIDList))
                        {
                            return true;
                        }
                        break;
                    case "FindPP":
                        return true;
                    case "FindReestrs":
                        return true;
                    case "ExecSelClip":
                        if (SelectedRedyClips != null && SelectedRedyClips.Count > 0)
                        {
                            return true;
                        }
                        break;
                    // Enabled when the ready-clip report has at least one row, whatever is
                    // selected.
                    case "ExecAllClip":
                        if (ClipReportContext != null && ClipReportContext.SqlCollection != null
                            && ClipReportContext.SqlCollection.Count > 0)
                        {
                            return true;
                        }

                        break;
                    case "BreakOutClip":
                        if (SelectedHandClips != null && SelectedHandClips.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case "CreateClip":
                        // Both unmatched reports must be loaded; at least one of them must have
                        // rows.
                        if (NotMappedPlatPorReportContext != null && NotMappedReestrReportContext != null
                            && NotMappedPlatPorReportContext.SqlCollection != null
                            && NotMappedReestrReportContext.SqlCollection != null)
                        {
                            if (NotMappedPlatPorReportContext.SqlCollection.Count > 0
                                || NotMappedReestrReportContext.SqlCollection.Count > 0)
                            {
                                return true;
                            }
                        }
                        break;
                    case "MakeDeleted":
                        if (SelectedHandClips != null && SelectedHandClips.Count > 0)
                        {
                            // Every selected clip must be empty; one clip holding a registry or a
                            // payment disables deletion for the whole selection.
                            foreach (RClip item in SelectedHandClips)
                            {
                                if (item.ReestrCollection.Count == 0 && item.PlatPorCollection.Count == 0)
                                {
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                        break;
                    case "MakeRedy":
                        if (SelectedHandClips != null && SelectedHandClips.Count > 0)
                        {
                            // A single invalid clip in the selection disables the command.
                            foreach (RClip item in SelectedHandClips)
                            {
                                if (item.IsValid)
                                {
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                        break;
                    case "MakeHend":
                        if (SelectedRedyClips != null && SelectedRedyClips.Count > 0)
                        {
                            return true;
                        }
                        break;
                    case "AssignToCalculation":
                        if (SelectedNotMappedReestrs != null && SelectedNotMappedReestrs.Count > 0)
                        {
                            // Selecting registries is not enough; the base check
                            // ExsistClipInSelected decides.
                            return ExsistClipInSelected();
                        }
                        break;
                    case "FindRedyClips":
                    case "FindRedyClipsAndAdd":
                        return true;
                    default:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the rows in order and returns at the first decisive one. When state is given, a
        /// row whose N52STAT formats (N0) to the same text gives false. A row whose N42DOID is
        /// neither null nor DBNull and has non-empty text gives true. A null list, or no decisive
        /// row, gives false. A failed column lookup is logged and also gives false.
        /// </summary>
        private bool canFindClip(IList selected, string repName, int? state = null)
        {
            if (selected != null)
            {
                foreach (CYDALIXDataRowWrapper item in selected)
                {
                    try
                    {
                        if (state != null)
                        {
                            object x = item["N52STAT"];
                            if (x != DBNull.Value)
                            {
                                if ((string.Format("{0:N0}", x).Equals(((int?)state).ToString())))
                                {
                                    return false;
                                }
                            }
                        }

                        object doids = item.Row["N42DOID"];
                        if (doids != DBNull.Value && doids != null)
                        {
                            if (!string.IsNullOrEmpty(doids.ToString()))
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        REnvironment.Current.Protocol.PutDebugMessage("В отчете " + repName + " не найдена колонка N42DOID");
                        return false;
                    }
                }
            }
            return false;
        }

        protected override void MakeRedy()
        {
            // Only a positive ClipAddInfoNum marks the clips; with 0 the base runs without
            // marking. SelectedHandClips must be non-null when marking happens.
            if (ClipAddInfoNum > 0)
            {
                foreach (RClip item in SelectedHandClips)
                {
                    // Sets the additional-info value under ClipAddInfoNum to 1 on each selected
                    // clip before the base changes their state.
                    item.AddInfo.SetValue(ClipAddInfoNum, 1);
                }
            }
            base.MakeRedy();
        }

        /// <summary>
        /// Loads into HandClipCollection every clip listed in the selected rows' N42DOID. Clips
        /// already present are kept as they are. When clear is true, the collection is emptied
        /// first.
        /// </summary>
        protected override void FindClip(bool clear, IList selectedList, string repName)
        {
            if (clear == true)
            {
                HandClipCollection.Clear();
            }

            if (selectedList != null)
            {

                if (selectedList.Count > 0)
                {
                    foreach (CYDALIXDataRowWrapper item in selectedList)
                    {
                        try
                        {
                            object doids = item.Row["N42DOID"];
                            if (doids != DBNull.Value)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("Ищем папкуb " + doids + " в коллекции папок (верхний правый угол)");
                                // N42DOID may hold several IDs separated by commas. "12,15" yields
                                // 12 and 15. In "12,,x", the empty part is skipped and "x" fails
                                // TryParse, so only 12 is loaded.
                                string[] ss = doids.ToString().Split(new char[] { ',' });
                                foreach (string s in ss)
                                {
                                    decimal d;
                                    if (!string.IsNullOrWhiteSpace(s) && decimal.TryParse(s, out d))
                                    {
                                        // Looking the ID up first avoids a second RClip for the
                                        // same ID and keeps any unsaved edits in the existing one.
                                        RClip cl = FindClipInHandClips(d);
                                        if (cl == null)
                                        {
                                            REnvironment.Current.Protocol.PutDebugMessage(@"Не  нашли ");
                                            RClip c = new RClip(d);
                                            HandClipCollection.Add(c);
                                            REnvironment.Current.Protocol.PutDebugMessage("Загрузили по идентификатору " + d + " папку в статусе " + c.RState + @" IsBlocked=" + c.IsBlocked);
                                        }
                                        else
                                        {
                                            REnvironment.Current.Protocol.PutDebugMessage("Нашли  она в статусе " + cl.RState);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("В отчете " + repName + " не найдена колонка N42DOID");
                            // Exits before the refresh below, so clips added for earlier rows stay
                            // in the collection but the view is not refreshed.
                            return;
                        }
                    }
                }
            }
            // Refreshes the view once, after all rows, instead of once per added clip.
            base.HandClips.Refresh();
        }

        protected override void AssignToCalculation()
        {
            // The value list stays empty; all data for the operation travels in the draft
            // documents.
            RNamedNullableValueList valueList = new RNamedNullableValueList();

            List<IDraftOperationDocument> docList = new List<IDraftOperationDocument>();
            foreach (object o in SelectedNotMappedReestrs)
            {
                var createInputObject = new RDraftOperationDocument();
                // Each selected registry becomes one draft document: N12REID and N12OBTP identify
                // the primary object.
                createInputObject.PrimaryObjectID = Convert.ToDecimal(ObjectHelper.GetSubItem(o, "N12REID"));
                createInputObject.PrimaryObjectBaseTypeID = Convert.ToInt64(ObjectHelper.GetSubItem(o, "N12OBTP"));
                try
                {
                    // If N42DOID cannot be converted (for example DBNull), the exception is
                    // swallowed. Both secondary fields then stay unset, and the draft is still
                    // added with only its primary object.
                    createInputObject.SecondaryObjectID = Convert.ToDecimal(ObjectHelper.GetSubItem(o, "N42DOID"));
                    createInputObject.SecondaryObjectBaseTypeID = 604;
                }
                catch
                {
                }
                docList.Add(createInputObject);
            }

            ITypicalOperation operation = null;
            try
            {
                TypicalObjectsManager typicalObjectsManager = new TypicalObjectsManager();
                // The decimal ID is cast to long, dropping any fraction. If no operation with that
                // ID is found, the message is shown and nothing is started.
                operation = typicalObjectsManager.GetTypicalOperation((long) AppointRegistryForCalculationWithoutPp);
            }
            catch (RTypicalOperationNotFoundException ex)
            {
                REnvironment.Current.ShowExceptionMessage(ex.Message, null);
                return;
            }

            OperationEngineHelper.StartServiceBankOperation(this, operation, valueList, docList);

        }

        protected override void RunExec(IEnumerable items, int expState)
        {
            // Always uses operation RunOperationId and object type 604. The expected state comes
            // from the caller.
            this.RunOperation(items, this.RunOperationId, 604, expState);
        }

        protected override void FindPlatPor()
        {

            // Resetting parameters and nulling REID drop any registry filter left by
            // FindPlatPorByReestrs before the saved filter string is applied.
            NotMappedPlatPorReportContext.SqlCollection.Parameters.Reset(false);
            NotMappedPlatPorReportContext.SqlCollection.Parameters["REID"].ValuesToNull();
            NotMappedPlatPorReportContext.SqlCollection.ParseParametersString(_platPorFilterReportParametrsString);       
            NotMappedPlatPorReportContext.SqlCollection.Fill();
            // Records that the last payment search came from the filter, not from registries.
            FindPPByFilterExec = true;
        }

        protected override void FindPlatPorByReestrs()
        {
            // Applies the saved filter first so the loop below works on its parameters.
            NotMappedPlatPorReportContext.SqlCollection.ParseParametersString(_platPorFilterReportParametrsString);

            foreach (CydaLixParameter item in NotMappedPlatPorReportContext.SqlCollection.Parameters)
            {
                // Only user-editable parameters are touched: not read-only, not hidden, not a sign
                // and enabled. Optional ones lose all values; mandatory ones are set to null
                // values.
                if (item.ReadOnly == false && item.Hidden == false && item.IsSign == false && item.IsEnabled == true)
                {
                    if (item.ParameterMetaData.Mandatory == false)
                    {
                        item.Values.Clear();
                        continue;
                    }
                    item.ValuesToNull();
                    object value = item.Values;
                }
            }
            // REID is set after the clearing loop, so the loop cannot wipe it. The payment search
            // ends up filtered by the selected registry IDs and mandatory parameters.
            NotMappedPlatPorReportContext.SqlCollection.ParseParametersString("REID=  " + SelectedNotMappedReestrIDList);
            NotMappedPlatPorReportContext.SqlCollection.Fill();
            FindPPByReestrExec = true;
        }

        protected override void RejectReestr()
        {
            StringBuilder sb = new StringBuilder();
            // 206 is used only if the selection is empty. Otherwise the last row's N12OBTP
            // replaces it, which with one row (as CanAction demands) is that row's type.
            decimal op = 206;
            try
            {
                foreach (CYDALIXDataRowWrapper item in this.SelectedNotMappedReestrs)
                {
                    object canReject = item.Row["CAN_REJECT"];
                    // Each non-blank CAN_REJECT text is a reason the row cannot be rejected. One
                    // such reason is enough to show them all and abort.
                    if (canReject != DBNull.Value && !string.IsNullOrWhiteSpace(canReject.ToString()))
                    {
                        sb.AppendLine(canReject.ToString());
                    }
                    op = Convert.ToDecimal(ObjectHelper.GetSubItem(item, "N12OBTP"));
                }
                if (sb.Length > 0)
                {
                    MessageBox.Show(sb.ToString(), "Нельзя отклонять ", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            catch (Exception)
            {
                // A missing CAN_REJECT column aborts the rejection, unlike canAddAdv, which allows
                // the add in that case.
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("в отчете " + ReestrReportName + " отсутствует колонка CAN_REJECT"));
                return;
            }

            // Runs RejectReestrOperationId on the selection with expected state -1.
            RunOperation(this.SelectedNotMappedReestrs, this.RejectReestrOperationId, op, -1);
        }

        protected override void AddReestr()
        {
            try
            {
                // Iterating over a copy keeps the loop independent of any change to
                // SelectedNotMappedReestrs while links are being added.
                List<CYDALIXDataRowWrapper> list = new List<CYDALIXDataRowWrapper>(0);

                foreach (CYDALIXDataRowWrapper item in this.SelectedNotMappedReestrs)
                {
                    list.Add(item);
                }

                foreach (CYDALIXDataRowWrapper item in list)
                {
                    decimal reid;
                    // When a field cannot be read, the method returns at once. Links added for
                    // earlier rows stay on the clip, but the state change and save below are
                    // skipped.
                    if (!GetRowField(item, "N12REID", out reid))
                        return;

                    decimal obtp;
                    if (!GetRowField(item, "N12OBTP", out obtp))
                        return;
                    SelectedHandClip.AddLinkN12(reid, obtp);
                }

                // Adding a registry puts the clip back into manual state before it is saved and
                // its errors are recomputed.
                this.SelectedHandClip.SetState(RClipStates.Manual);
                SaveAndSetClipErrors(SelectedHandClip);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        protected override void AddPlatPor()
        {
            // canAddAdv may show a message and stop the whole add before any link is made.
            if (canAddAdv())
            {
                try
                {
                    List<CYDALIXDataRowWrapper> list = new List<CYDALIXDataRowWrapper>(0);

                    foreach (CYDALIXDataRowWrapper item in this.SelectedNotMappedPlatPor)
                    {
                        list.Add(item);
                    }

                    foreach (CYDALIXDataRowWrapper item in list)
                    {
                        decimal seid;
                        // Same early-return rule as AddReestr: a failed field read leaves earlier
                        // links unsaved and skips the state change.
                        if (!GetRowField(item, "N52SEID", out seid))
                            return;

                        decimal obtp;
                        if (!GetRowField(item, "N52OBTP", out obtp))
                            return;
                        SelectedHandClip.AddLinkn52(seid, obtp);
                    }

                    SelectedHandClip.SetState(RClipStates.Manual);
                    SaveAndSetClipErrors(SelectedHandClip);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Collects the non-blank CAN_ADD_TO_CLIP texts of the selected payment rows. If there are
        /// any, it shows them and returns false. A missing column is logged and treated as allowed.
        /// </summary>
        private bool canAddAdv()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (CYDALIXDataRowWrapper item in this.SelectedNotMappedPlatPor)
                {
                    object canReject = item.Row["CAN_ADD_TO_CLIP"];
                    if (canReject != DBNull.Value && !string.IsNullOrWhiteSpace(canReject.ToString()))
                    {
                        sb.AppendLine(canReject.ToString());
                    }
                }
                if (sb.Length > 0)
                {
                    MessageBox.Show(sb.ToString(), "Нельзя добавить в папку !", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
            catch (Exception)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("В отчете " + PlatPorReportName + " отсутствует колонка CAN_ADD_TO_CLIP"));
                return true;
            }

            return true;
        }

        /// <summary>
        /// Unlinks each selected mapped payment from the selected clip, then saves the clip once. A
        /// snapshot list is used so that marking links deleted does not disturb the loop over the
        /// selection.
        /// </summary>
        protected override void RemovePlatPor()
        {
            List<IBaseRemittance> list = new List<IBaseRemittance>();
            foreach (IBaseRemittance item in SelectedMappedPlatPor)
            {
                list.Add(item);
            }

            foreach (IBaseRemittance item in list)
            {
                // Every selected item must be an RBusinessObject; otherwise the cast throws, and
                // nothing is caught here.
                RBusinessObject bo = (RBusinessObject) item;
                var dif =  Math.Abs( RClip.GetPaymentDifSumm(bo.ID, 0));
                // The state is reset to application state 0 only when the absolute difference
                // equals the payment's full sum in minimal units and that sum is not null. For
                // example, a sum of 150000 with a difference of -150000 matches; a difference of
                // -50000 does not.
                if (dif == (((bo) as IBaseRemittance).Sum.AmountInMinimalUnit ?? 0m)
                    && ((bo) as IBaseRemittance).Sum.AmountInMinimalUnit != null)
                {
                    bo.State = bo.MetadataObject.ApplicationStates.FindByApplicationStateID(0);
                }

                SelectedHandClip.MakeDeleted52(bo.ID);
            }
            SaveAndSetClipErrors(SelectedHandClip);
        }

        /// <summary>
        /// Saving is allowed when at least one clip in HandClipCollection has no error and needs
        /// saving, and the model itself reports no IDataErrorInfo error. An empty or null
        /// collection gives false.
        /// </summary>
        protected override bool OnCanOkCommand(object par)
        {
            bool canSave = false;
            if (HandClipCollection != null)
            {
                foreach (RClip clip in HandClipCollection)
                {
                    canSave = string.IsNullOrWhiteSpace(clip.Error)
                        && string.IsNullOrWhiteSpace(((IDataErrorInfo)this).Error)
                        && clip.NeedToSave;
                    if (canSave)
                    {
                        break;
                    }
                }
            }

            if (SelectedHandClip != null)
            {
                var need = SelectedHandClip.NeedToSave;
            }

            return canSave;
        }

        /// <summary>
        /// Сохраняет изменения
        /// </summary>
        protected override void OnOkCommand()
        {
            // Saves every clip in HandClipCollection through one provider transaction. History is
            // written only after commit, and all errors are gathered and shown together.
            RErrorCollection errorCollection = new RErrorCollection();
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(this.ScriptState);
                    List<CutObject> objects = new List<CutObject>();
                    // Save is called for every clip. Only clips with NeedToSave, together with
                    // their registries and payments, are added to the history list.
                    foreach (RClip item in HandClipCollection)
                    {
                        if (item.NeedToSave)
                        {
                            CutObject cutObject = new CutObject
                                {
                                    ID = item.ID,
                                    TypeID = item.TypeID,
                                    TagObject = item
                                };
                            objects.Add(cutObject);
                            foreach (RPayRoll reest in item.ReestrCollection)
                            {
                                CutObject cutReestr = new CutObject
                                    {
                                        ID = reest.ID,
                                        TypeID = reest.TypeID
                                    };

                                objects.Add(cutReestr);
                            }

                            foreach (IBaseRemittance pp in item.PlatPorCollection)
                            {
                                CutObject cutPp = new CutObject
                                    {
                                        ID = pp.ID,
                                        TypeID = pp.TypeID
                                    };
                                objects.Add(cutPp);
                            }
                        }

                        item.Save(provider);
                    }

                    // Commit comes before clearing the selection and writing history, so a failed
                    // save leaves the selection as it was and records no history.
                    provider.Commit();

                    SelectedHandClip = null;
                    SaveHistory(objects);
                }
                catch (RGeneralException gex)
                {
                    // Rollback only if the transaction is still open. A failure after commit, for
                    // example inside SaveHistory, also ends up here.
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }

                    foreach (RError error in gex.ErrorCollection)
                    {
                        errorCollection.Add(error);
                    }
                }
                catch (Exception ex)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    // Errors other than RGeneralException are reduced to their message under the
                    // code SYS_ERROR.
                    errorCollection.Add(new RError("SYS_ERROR", ex.Message));
                }

                if (!errorCollection.IsEmpty)
                {
                    this.ShowErrors(errorCollection);
                }
            }

        }

        /// <summary>
        /// Загрузка формы
        /// </summary>
        /// <param name="e">Событие срабатывающее при загрузке формы</param>
        protected override void OnEvent(IEvent e)
        {
            // Only events for object type 604 are handled; each event object's ID is treated as a
            // clip ID.
            if ((long)e.ObjectType == 604)
            {
                // Events raised from another workstation are logged at this point and then
                // handled like local ones.
                if (e.SourceWorkstationID != REnvironment.Current.Workstation.ID)
                {
                    REnvironment.Current.Protocol.PutDebugMessage("Так как обновление было с рабочего места ="
                        + e.SourceWorkstationID + " а наше " + REnvironment.Current.Workstation.ID);
                }
                RClip cl = null;
                bool load = true;

                // load is reset for every object. It stays true when the clip was already in
                // HandClipCollection, and becomes false when it has just been loaded from storage.
                foreach (IEventObject eo in e.Objects)
                {
                    load = true;
                    // For example, a clip swapped at 10:00:00 skips an event at 10:00:30 (0.5
                    // minutes). An event at 10:01:10 is past one minute, so the ID is removed and
                    // that event is processed.
                    if (dict.ContainsKey((decimal)eo.ObjectID))
                    {
                        // The time passed since the folder was swapped in. The ID is removed once
                        // it is over a minute; otherwise the event for that ID is skipped.
                        TimeSpan t = DateTime.Now - dict[(decimal)eo.ObjectID];
                        if (t.TotalMinutes > 1)
                        {
                            dict.Remove((decimal)eo.ObjectID);
                            REnvironment.Current.Protocol.PutDebugMessage("удаляю сообщение по" + eo.ObjectID + "по времени " + t);
                        }
                        else
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("не обрабатываю сообщение по" + eo.ObjectID + "по времени " + t);
                            continue;
                        }
                    }

                    // Clips for which IsMyClip is false are ignored completely, including their
                    // report rows.
                    bool my = IsMyClip((decimal)eo.ObjectID);
                    if (my)
                    {
                        RClip clfromCollection = FindClipInHandClips((decimal)eo.ObjectID);

                        if (clfromCollection == null)
                        {
                            if (!my)
                            {
                                continue;
                            }
                            REnvironment.Current.Protocol.PutDebugMessage("В коллекции ручного сопоставления папку " + eo.ObjectID + " не нашли значит загрузим");

                            load = false;
                            try
                            {
                                // If loading fails, the folder is logged as deleted and
                                // the rest of its handling is skipped.
                                clfromCollection = new RClip((decimal)eo.ObjectID);//только для загрузки 
                            }
                            catch (Exception)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage(eo.ObjectID + "удален  ");
                                continue;
                            }

                        }
                        else
                        {
                            if (!my)
                            {
                                HandClipCollection.Remove(clfromCollection);
                                continue;
                            }

                            // The old instance is kept in cl so it can later be replaced at its
                            // index or removed.
                            cl = clfromCollection;
                            try
                            {
                                clfromCollection = new RClip((decimal)eo.ObjectID);
                            }
                            catch (Exception)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("Папка " + eo.ObjectID + "удалена  ");
                                HandClipCollection.Remove(cl);
                                // Returns instead of continuing, so the remaining objects of this
                                // event are not processed.
                                return;
                            }
                        }

                        REnvironment.Current.Protocol.PutDebugMessage("Папка " + eo.ObjectID + " имеет статус " + clfromCollection.RState);

                        // A manual clip that was just loaded is appended. One already present is
                        // replaced in place, at the same index, only when the event came from
                        // another workstation. Local events leave the existing instance, and any
                        // edits in it, as they are.
                        if (clfromCollection.RState == RClipStates.Manual)// в ручную
                        {
                            if (!load)// нет в колекции - добавим
                            {
                                HandClipCollection.Add(clfromCollection);
                                REnvironment.Current.Protocol.PutDebugMessage("добавили папку в коллекцию ручного сопоставления");
                            }
                            else if (e.SourceWorkstationID != REnvironment.Current.Workstation.ID)
                            {
                                REnvironment.Current.Protocol.PutDebugMessage("Так как обновление было с рабочего места =" + e.SourceWorkstationID
    + " а наше " + REnvironment.Current.Workstation.ID + ", то заменим Папку " + eo.ObjectID);

                                // Recording the swap time starts the one-minute window in which
                                // further events for this ID are skipped.
                                dict.Add((decimal)eo.ObjectID, DateTime.Now);
                                int indx = HandClipCollection.IndexOf(cl);
                                HandClipCollection.Remove(cl);
                                HandClipCollection.Insert(indx, clfromCollection);
                            }
                        }
                        else
                        {
                            // A clip that is no longer manual is removed only if it was in the
                            // collection; a freshly loaded one is simply not added.
                            if (load)
                            {
                                HandClipCollection.Remove(cl);
                                REnvironment.Current.Protocol.PutDebugMessage("Удалили папку из коллекции ручного сопоставления");
                            }
                        }

                        RedyCydalixCollection.Parameters.Reset(false);
                        // Requests the report row for this single clip. The status filter is left
                        // empty so the row is returned whatever the clip's state.
                        RedyCydalixCollection.ParseParametersString(InitialFindClipParametrsString + ";Status=;ClipID=" + eo.ObjectID);
                        RedyCydalixCollection.Fill();

                        if (RedyCydalixCollection.Count > 0)
                        {
                            REnvironment.Current.Protocol.PutDebugMessage("Начитали папку отчетом ");
                            CYDALIXDataRowWrapper mc = null;
                            // The first report row's Value is taken as the clip ID and compared
                            // with the Value of each row already in the ready-clip report.
                            decimal reedyClipId = Convert.ToDecimal(RedyCydalixCollection[0].Value);
                            bool exis = false;
                            foreach(CYDALIXDataRowWrapper row in ClipReportContext.SqlCollection)
                            {
                                decimal clipId = Convert.ToDecimal(row.Value);

                                if (reedyClipId == clipId)
                                {
                                    mc = row;
                                    exis = true;
                                    REnvironment.Current.Protocol.PutDebugMessage("папка уже была начитана");
                                    break;
                                }
                            }


                            // A ready clip's row is imported only if it is missing. In any other
                            // state its row is removed if present, so the ready report holds only
                            // ready clips.
                            if (clfromCollection.RState == RClipStates.Ready)//  в статусе Подготовленные к расчетам
                            {
                                if (!exis)
                                {
                                    REnvironment.Current.Protocol.PutDebugMessage("Так папка в статусе .ПодготовленКРасчетам то добавим ее в коллецию готовых к рассчету ");
                                    // надо добавить в начитанные
                                    ClipReportContext.SqlCollection.ImportRow(RedyCydalixCollection[0].Row.Table.Rows[0]);
                                }
                            }
                            else// любой другой статус
                            {
                                if (exis)
                                {
                                    ClipReportContext.SqlCollection.Remove(mc);
                                    REnvironment.Current.Protocol.PutDebugMessage("Так папка в статусе " + (clfromCollection.RState)
                                        + "то удалим  ее из коллеции готовых к рассчету");
                                }
                            }

                        }
                        else
                        {
                            // If the report returns no row for the clip, the ready-clip report is
                            // left unchanged and only a warning is logged.
                            REnvironment.Current.Protocol.PutDebugMessage("!!! ВНИМАНИЕ папка " + clfromCollection.ID + " должна начитваться отчетом !!!! Проверьте SQL ");
                        }
                    }

                }
            }
        }
    }
}
