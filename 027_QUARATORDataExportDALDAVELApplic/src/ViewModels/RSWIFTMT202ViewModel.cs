/*
 * Backs an editing form for an MT202 SWIFT message that hangs under a source message, keeping each
 * message field as an RSWIFTMessageField in CurrentMessage.FieldsCollection and exposing its parts
 * as bindable properties. The constructor reads the message ID, source ID and work mode from the
 * activity, then calls Initialize. In mode 0, Initialize creates and commits a new MT202 with its
 * field set, copying party-field options from the source; modes 1 and 4 load the existing message.
 * InitializeProperties then splits each stored value into account, SWIFT, name-and-address or
 * clearing-system parts and sets option flags, whose setters write the option back to the field.
 * Edits stay in separate string buffers, checked as they arrive, until formValuesForFields joins
 * them back at save or reform time. reformOrSaveAllMessageFields saves and rebuilds the body in
 * one transaction, committing on save and rolling back on reform, while ExitCommand in mode 0
 * deletes the message created at start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.Presenter;
using QUARATOR.Validation;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.XamlData;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Builds on RSWIFTMessagesBaseViewModel and uses its ScriptState, Activity,
    /// RaisePropertyChanged, AddError, RemoveError, the checkForSWIFT... validators, OnValidate,
    /// GetTemporaryErrors and ShowErrors. Validation errors are keyed by property name, so every
    /// AddError or RemoveError key must match the bound property for the view to show it.
    /// </summary>
    public class RSWIFTMT202ViewModel : RSWIFTMessagesBaseViewModel
    {
        /// <summary>
        /// ID of the MT202 being edited, or -1 when the activity gives none. In mode 0, Initialize
        /// replaces it with the ID of the newly saved message, and every field created afterwards
        /// is stamped with it.
        /// </summary>
        private decimal m_CurrentMessageID;
        /// <summary>
        /// Work mode from the activity, or -1 when absent. Mode 0 creates a new MT202; modes 1 and
        /// 4 load an existing one, and mode 4 also turns IsNotViewMode off. Any other value leaves
        /// every field reference unset.
        /// </summary>
        private decimal m_DecWorkMode;
        /// <summary>
        /// ID of the parent message that the MT202 is built from. It is used as DocumentID and
        /// ParentFileID of a new message and as the key for loading SourceMessage.
        /// </summary>
        private decimal m_SourceMessageID;

        /// <summary>
        /// Cached current message, loaded lazily by ID on first read of CurrentMessage.
        /// </summary>
        private RSWIFTMessageMT m_CurrentMessage;
        /// <summary>
        /// Cached source message, loaded lazily by m_SourceMessageID; Initialize reads its child
        /// messages and its fields.
        /// </summary>
        private RSWIFTMessageMT m_SourceMessage;

        private string m_CurrentFieldFormat;
        /// <summary>
        /// Body text produced by the last reform or save run, shown through MessageText.
        /// </summary>
        private string m_MessageText;

        /// <summary>
        /// Fields queued for deletion at save, in practice the delivery-control and MUR system
        /// fields when they are empty; see formValuesForFields.
        /// </summary>
        private List<RSWIFTMessageField> m_DeletedFields;

        /// <summary>
        /// Fields named ...A... are looked up with sequence "1" and those named ...B... with
        /// sequence "2", so the same code, for example 52 or 72, can exist once in each group.
        /// </summary>
        private RSWIFTMessageField m_FieldA20;
        private RSWIFTMessageField m_FieldA21;
        private RSWIFTMessageField m_FieldA13C;
        private RSWIFTMessageField m_FieldA32;
        /// <summary>
        /// Values derived from field 32A at load. Their setters write back into the 32A string, so
        /// these two and FieldA32.Value stay in step only through those setters.
        /// </summary>
        private ICurrency m_FieldA32ACurrency;
        private DateTime m_FieldA32ADate;

        private RSWIFTMessageField m_FieldA52;
        /// <summary>
        /// Edit buffers for the parts of field 52. They are not written into m_FieldA52.Value until
        /// formValuesForFields runs, so a field's stored value and its buffers can differ while the
        /// form is open.
        /// </summary>
        private string m_FieldA52AccountNumber;
        private string m_FieldA52SWIFT;
        private string m_FieldA52NameAndAddress;

        private RSWIFTMessageField m_FieldA53;
        private string m_FieldA53AccountNumber;
        private string m_FieldA53SWIFT;
        private string m_FieldA53NameAndAddress;

        private RSWIFTMessageField m_FieldA54;
        private string m_FieldA54AccountNumber;
        private string m_FieldA54SWIFT;
        private string m_FieldA54NameAndAddress;

        private RSWIFTMessageField m_FieldA56;
        private string m_FieldA56AccountNumber;
        private string m_FieldA56SWIFT;
        /// <summary>
        /// Clearing-system list for field 56 in the A group, loaded once with two entries removed;
        /// see ClearingSystemsDictionaryFieldA56.
        /// </summary>
        private RStandardCollection m_ClearingSystemsDictionaryFieldA56;
        private string m_FieldA56ClearingSystem;
        private string m_FieldA56ClearingSystemCode;
        private string m_FieldA56NameAndAddress;

        private RSWIFTMessageField m_FieldA57;
        private string m_FieldA57AccountNumber;
        private string m_FieldA57SWIFT;
        /// <summary>
        /// Clearing-system list for field 57 in the A group, loaded once with no entries removed.
        /// </summary>
        private RStandardCollection m_ClearingSystemsDictionaryFieldA57;
        private string m_FieldA57ClearingSystem;
        private string m_FieldA57ClearingSystemCode;
        private string m_FieldA57NameAndAddress;

        private RSWIFTMessageField m_FieldA58;
        private string m_FieldA58AccountNumber;
        private string m_FieldA58SWIFT;
        private string m_FieldA58NameAndAddress;

        private RSWIFTMessageField m_FieldA72;
        /// <summary>
        /// Parsed lines of field 72 in the A group. getFieldA72Text turns the list back into the
        /// field's text after each edit.
        /// </summary>
        private ObservableCollection<RSWIFTBankAdditionalInstruction> m_AdditionalBankInstructionsA;
        /// <summary>
        /// Instruction currently selected in the A-group editor; it may not be in the list yet, see
        /// addAdditionalInstructionA.
        /// </summary>
        private RSWIFTBankAdditionalInstruction m_CurrentAdditionalBankInstructionA;

        private RSWIFTMessageField m_FieldB50;
        private string m_FieldB50AccountNumber;
        private string m_FieldB50BEI;
        private string m_FieldB50NameAndAddress;

        private RSWIFTMessageField m_FieldB52;
        private string m_FieldB52AccountNumber;
        private string m_FieldB52SWIFT;
        private string m_FieldB52NameAndAddress;

        private RSWIFTMessageField m_FieldB56;
        private string m_FieldB56AccountNumber;
        private string m_FieldB56SWIFT;
        private RStandardCollection m_ClearingSystemsDictionaryFieldB56;
        private string m_FieldB56ClearingSystem;
        private string m_FieldB56ClearingSystemCode;
        private string m_FieldB56NameAndAddress;

        private RSWIFTMessageField m_FieldB57;
        private string m_FieldB57AccountNumber;
        private string m_FieldB57SWIFT;
        private RStandardCollection m_ClearingSystemsDictionaryFieldB57;
        private string m_FieldB57ClearingSystem;
        private string m_FieldB57ClearingSystemCode;
        private string m_FieldB57NameAndAddress;

        private RSWIFTMessageField m_FieldB59;
        private string m_FieldB59AccountNumber;
        private string m_FieldB59BEI;
        private string m_FieldB59NameAndAddress;

        private RSWIFTMessageField m_FieldB70;
        private RSWIFTMessageField m_FieldB72;

        /// <summary>
        /// B-group counterpart of the instruction list, serialised into field 72 with sequence 2.
        /// </summary>
        private ObservableCollection<RSWIFTBankAdditionalInstruction> m_AdditionalBankInstructionsB;
        private RSWIFTBankAdditionalInstruction m_CurrentAdditionalBankInstructionB;

        /// <summary>
        /// Currency derived from the first three characters of 33B and written back by its setter.
        /// </summary>
        private ICurrency m_FieldB33BCurrency;
        private RSWIFTMessageField m_FieldB33;

        /// <summary>
        /// One flag per allowed option of each party field. InitializeProperties sets the flag that
        /// matches the stored option. When a setter receives true, it writes that option into the
        /// field and clears errors on the parts that option does not use. No setter resets the
        /// other flags of the same field.
        /// </summary>
        private bool m_IsFieldA52OptionAEnabled;
        private bool m_IsFieldA52OptionDEnabled;

        private bool m_IsFieldA53OptionAEnabled;
        private bool m_IsFieldA53OptionBEnabled;
        private bool m_IsFieldA53OptionDEnabled;

        private bool m_IsFieldA54OptionAEnabled;
        private bool m_IsFieldA54OptionBEnabled;
        private bool m_IsFieldA54OptionDEnabled;

        private bool m_IsFieldA56OptionAEnabled;
        private bool m_IsFieldA56OptionCEnabled;
        private bool m_IsFieldA56OptionDEnabled;

        private bool m_IsFieldA57OptionAEnabled;
        private bool m_IsFieldA57OptionBEnabled;
        private bool m_IsFieldA57OptionCEnabled;
        private bool m_IsFieldA57OptionDEnabled;

        private bool m_IsFieldA58OptionAEnabled;
        private bool m_IsFieldA58OptionDEnabled;

        private bool m_IsFieldB50OptionAEnabled;
        private bool m_IsFieldB50OptionFEnabled;
        private bool m_IsFieldB50OptionKEnabled;

        private bool m_IsFieldB52OptionAEnabled;
        private bool m_IsFieldB52OptionDEnabled;

        private bool m_IsFieldB56OptionAEnabled;
        private bool m_IsFieldB56OptionCEnabled;
        private bool m_IsFieldB56OptionDEnabled;

        private bool m_IsFieldB57OptionAEnabled;
        private bool m_IsFieldB57OptionBEnabled;
        private bool m_IsFieldB57OptionCEnabled;
        private bool m_IsFieldB57OptionDEnabled;

        private bool m_IsFieldB59OptionAEnabled;
        /// <summary>
        /// Field 59 has a no-letter variant instead of a second lettered option, stored as an empty
        /// option string.
        /// </summary>
        private bool m_IsFieldB59NoOptionEnabled;

        /// <summary>
        /// System fields, not message body fields. They are created on first use with defaults and
        /// skipped when the body text is built.
        /// </summary>
        private RSWIFTMessageField m_FieldPriority;
        private RSWIFTMessageField m_FieldDeliveryControl;
        private RSWIFTMessageField m_FieldMUR;

        /// <summary>
        /// The IDs and the mode must be read before Initialize, because Initialize branches on the
        /// mode and uses both IDs to load or create the messages.
        /// </summary>
        public RSWIFTMT202ViewModel(IActivity activity) : base(activity)
        {
            // A direct cast, so an activity of any other type throws InvalidCastException here.
            var act = (RSWIFTMT202Activity)Activity;

            // The outer null test covers a missing parameter object and HasValue covers a
            // parameter present but empty; either case gives -1.
            m_CurrentMessageID = act.MessageID == null || !act.MessageID.Value.HasValue ? -1 : act.MessageID.Value.Value;
            m_SourceMessageID = act.SourceMessageID == null || !act.SourceMessageID.Value.HasValue ? -1 : act.SourceMessageID.Value.Value;
            m_DecWorkMode = act.WorkMode == null || !act.WorkMode.Value.HasValue ? -1 : act.WorkMode.Value.Value;

            // Title is set after Initialize, so in mode 0 it shows the ID of the message just
            // created rather than the activity's ID.
            this.Initialize();

            // The operation name with the message ID cast to int appended, for example ID 1234
            // gives "Name (1234)"; any fractional part of the decimal ID is dropped.
            Title = ScriptState.BankOperation.TypicalOperation.Name;
            Title += " (" + (int)m_CurrentMessageID + ")";
        }

        /// <summary>
        /// Sets up CurrentMessage by the work mode. Mode 0 creates and persists a new message with
        /// a default field set, then parses it; modes 1 and 4 parse the message already stored.
        /// </summary>
        private void Initialize()
        {
            // Creation path. Everything from BeginTransaction to Commit succeeds or is rolled back
            // together, including the field parsing in InitializeProperties.
            if (m_DecWorkMode == 0)
            {
                // The source may hold at most one child named MT202. The check throws before any
                // transaction opens, so there is nothing to roll back.
                if (this.SourceMessage.ChildMessages.FirstOrDefault(cur => cur.Name == "MT202") != null)
                    throw new RGeneralException("SWIFT", "Невозможно создать второе сообщение покрытия MT202 для сообщения MT103");

                // Provider from the environment's pool; the same provider carries every save and
                // delete in this transaction.
                var provider = REnvironment.Current.SaveProviderPool.GetProvider();

                try
                {
                    // The transaction is bound to the script state that also supplies OPID and
                    // PHID below.
                    provider.BeginTransaction(ScriptState);

                    // The new message points at the source through both DocumentID and
                    // ParentFileID, starts with status 0, and records the exporting operation's
                    // OPID.
                    var newMessage = new RSWIFTMessageMT202();

                    newMessage.New = true;
                    newMessage.DocumentID = m_SourceMessageID;
                    newMessage.Status = 0;
                    newMessage.TypeSymbol = ";";
                    newMessage.Name = "MT202";
                    newMessage.ParentFileID = m_SourceMessageID;
                    newMessage.ExportOPID = ScriptState.OPID;
                    // After Save the message's ID is read and kept as m_CurrentMessageID.
                    newMessage.Save(provider);

                    // This must happen before CurrentMessage is first read, because that getter
                    // loads the message by this ID; the first read happens in the cleanup loop
                    // below.
                    this.m_CurrentMessageID = newMessage.ID;

                    // One adapter creates every field of the new message, stamped with the
                    // operation's PHID and OPID and with the first operation document's ID, or
                    // null when there is none. The third CreateField argument, 1 or 2, matches the
                    // sequence IDs "1" and "2" that InitializeProperties filters on.
                    var curOrderCounter = new RCreateFieldByMessageAndOptionAdapter(newMessage.ID, ScriptState.PHID, ScriptState.OperationDocuments.Count > 0 ? ScriptState.OperationDocuments[0].ID : (decimal?)null, ScriptState.OPID);
                    // Fields 20, 21, 13C and 32A of the A group are created with fixed options and
                    // no value taken from the source.
                    curOrderCounter.CreateField("20", string.Empty, 1, provider);
                    curOrderCounter.CreateField("21", string.Empty, 1, provider);
                    curOrderCounter.CreateField("13", "C", 1, provider);
                    curOrderCounter.CreateField("32", "A", 1, provider);

                    // Each party field takes its option from the first source field with the same
                    // code, or A when the source has none. The lookup ignores the source field's
                    // sequence.
                    var field52 = this.SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "52");
                    curOrderCounter.CreateField("52", (field52 != null ? field52.Option : "A"), 1, provider);

                    var field53 = this.SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "53");
                    curOrderCounter.CreateField("53", (field53 != null ? field53.Option : "A"), 1, provider);

                    var field54 = this.SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "54");
                    curOrderCounter.CreateField("54", (field54 != null ? field54.Option : "A"), 1, provider);

                    var field56 = this.SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "56");
                    curOrderCounter.CreateField("56", (field56 != null ? field56.Option : "A"), 1, provider);

                    var field57 = this.SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "57");
                    curOrderCounter.CreateField("57", (field57 != null ? field57.Option : "A"), 1, provider);

                    curOrderCounter.CreateField("58", (field57 != null ? field57.Option : "A"), 1, provider);

                    curOrderCounter.CreateField("72", string.Empty, 1, provider);

                    var field50 = this.SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "50");
                    // B-group fields start here with sequence 2; field 50 copies the source option
                    // the same way, defaulting to A.
                    curOrderCounter.CreateField("50", (field50 != null ? field50.Option : "A"), 2, provider);

                    // This repeats the field52 lookup, so both copies of 52 start with the same
                    // option; 56 and 57 below repeat their lookups in the same way.
                    var field52_1 = SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "52");
                    curOrderCounter.CreateField("52", (field52_1 != null ? field52_1.Option : "A"), 2, provider);

                    var field56_1 = SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "56");
                    curOrderCounter.CreateField("56", (field56_1 != null ? field56_1.Option : "A"), 2, provider);

                    var field57_1 = SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "57");
                    curOrderCounter.CreateField("57", (field57_1 != null ? field57_1.Option : "A"), 2, provider);

                    var field59 = SourceMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "59");
                    curOrderCounter.CreateField("59", (field59 != null ? field59.Option : "A"), 2, provider);

                    // Fields 70, 72 and 33B of the B group get fixed options; 33 is always created
                    // with option B.
                    curOrderCounter.CreateField("70", string.Empty, 2, provider);
                    curOrderCounter.CreateField("72", string.Empty, 2, provider);

                    // After this call the message holds one created field for each CreateField
                    // call above.
                    curOrderCounter.CreateField("33", "B", 2, provider);

                    // Drops every created field that is empty and not required, deleting it in the
                    // open transaction and removing it from the collection. The i-- keeps the
                    // index on the element that slid into the freed slot: with fields [20, 21, 72]
                    // and 21 removed at i=1, i returns to 1 after the loop step, so 72 is still
                    // checked.
                    for (var i = 0; i < this.CurrentMessage.FieldsCollection.Count; i++)
                    {
                        var field = this.CurrentMessage.FieldsCollection[i];
                        // Required fields stay even when empty, so InitializeProperties finds
                        // them; optional ones are re-created on demand by the lazy getters.
                        if (string.IsNullOrEmpty(field.Value) && !field.TypicalField.IsRequired)
                        {
                            field.Delete(provider);
                            this.CurrentMessage.FieldsCollection.Remove(field);
                            // Without this decrement the field following each removed one would be
                            // skipped.
                            i--;
                        }
                    }

                    // Parsing runs inside the transaction, so a malformed field value also rolls
                    // back the new message.
                    this.InitializeProperties();

                    // Committed here, so the new MT202 exists in storage while the form is open;
                    // OnCloseCommand deletes it again if the user exits in mode 0.
                    provider.Commit();
                }
                catch (RGeneralException genExp)
                {
                    // RGeneralException passes through after the rollback. Any other exception is
                    // wrapped with a fixed message. Either way the exception leaves the
                    // constructor and the view model is not built.
                    provider.Rollback();
                    throw genExp;
                }
                catch (Exception exp)
                {
                    provider.Rollback();
                    throw new RGeneralException("Ошибка создания MT202 на основе MT103", exp);
                }
            }
            // Edit mode 1 and view mode 4 share the same loading; only IsNotViewMode tells them
            // apart.
            if (m_DecWorkMode == 1 || m_DecWorkMode == 4) 
            {
                // Reading CurrentMessage on the right forces the lazy load by m_CurrentMessageID;
                // assigning it back also raises PropertyChanged for it.
                this.CurrentMessage = CurrentMessage;
                this.InitializeProperties();
            }
        }

        /// <summary>
        /// Finds each field by code and sequence and splits its stored value into the edit buffers.
        /// Buffers and flags are assigned through their property setters, so format checks run at
        /// load and errors in the stored data show immediately.
        /// </summary>
        private void InitializeProperties()
        {
            // Any exception in parsing, such as Substring on a short value or int.Parse on
            // non-digits, is rethrown as one RGeneralException with a fixed message.
            try
            {
                #region Field 20
                // Fields 20, 21 and 13C are matched on NameAndOption exactly, while the later
                // fields are matched on TypicalField.Code so that any option is found. A typical
                // field that is not an RSWIFTMessageTypicalField makes the as cast give null, and
                // the Sequence access then throws, which the catch wraps.
                m_FieldA20 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "20" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");
                #endregion

                #region Field 21
                m_FieldA21 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "21" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");
                #endregion

                #region Field 13C
                m_FieldA13C = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "13C" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");
                #endregion

                #region Field 32A

                #region Field 32A

                // Looked up by code only, so 32 with any option in sequence 1 is taken as 32A.
                m_FieldA32 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "32" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");

                #region Currency
                // The 32A value is read as six characters of date in YYMMDD, three of currency,
                // then the amount. The default value "000000RUR0" gives currency RUR and amount
                // "0".
                if (m_FieldA32 != null && m_FieldA32.Value != null)
                {
                    // The currency code is the three characters at index 6, for example "RUR" in
                    // "000000RUR0".
                    var curCode32 = m_FieldA32.Value.Substring(6, 3);

                    // Assigned through the property, so its setter also runs. The setter rewrites
                    // FieldA32.Value with the matched currency's short name, or with the same
                    // stored code when nothing matched, and validates the result.
                    FieldA32ACurrency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(cur => (cur).ShortName == curCode32);

                    // The year is read as "20" plus the two stored digits, so a stored "99"
                    // becomes 2099.
                    var year32 = int.Parse("20" + m_FieldA32.Value.Substring(0, 2));
                    var month32 = int.Parse(m_FieldA32.Value.Substring(2, 2));
                    var day32 = int.Parse(m_FieldA32.Value.Substring(4, 2));

                    // Also goes through the setter, which writes the same six date characters back
                    // and validates the value.
                    FieldA32ADate = new DateTime(year32, month32, day32);
                }
                #endregion
                #endregion

                #endregion

                #region Field 52
                // Party fields are looked up by code and sequence; a missing one stays null here,
                // and the lazy getter creates an empty option-A field when it is next read.
                m_FieldA52 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "52" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");

                if (m_FieldA52 != null)
                {
                    // Splitting on '\n' with empty entries removed drops blank lines, so index 0
                    // is the first non-empty line and index 1 the second. Lines after the second
                    // are not read.
                    var val52 = FieldA52.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    // Assigning the flag property runs its setter, which writes the same option
                    // back to the field and clears errors for the parts that option does not use.
                    // An option not listed in the switch leaves every flag of this field false.
                    switch (m_FieldA52.Option)
                    {
                        case "A":
                            this.IsFieldA52OptionAEnabled = true;

                            // Only the account line is trimmed; the second line is taken as it
                            // stands, so a trailing '\r' or spaces stay in it.
                            FieldA52AccountNumber = val52.Count() > 0 ? val52[0].Trim() : string.Empty;
                            FieldA52SWIFT = val52.Count() > 1 ? val52[1] : string.Empty;
                            break;
                        case "D":
                            this.IsFieldA52OptionDEnabled = true;

                            FieldA52AccountNumber = val52.Count() > 0 ? val52[0].Trim() : string.Empty;
                            // For option D the first line goes to the account buffer and the
                            // second to the name-and-address buffer.
                            FieldA52NameAndAddress = val52.Count() > 1 ? val52[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 53
                // Field 53 has an extra option B, which carries only the account.
                m_FieldA53 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "53" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");

                if (m_FieldA53 != null)
                {
                    var val53 = FieldA53.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldA53.Option)
                    {
                        case "A":
                            this.IsFieldA53OptionAEnabled = true;

                            FieldA53AccountNumber = val53.Count() > 0 ? val53[0].Trim() : string.Empty;
                            FieldA53SWIFT = val53.Count() > 1 ? val53[1] : string.Empty;
                            break;
                        // Option B reads only the first line into the account buffer.
                        case "B":
                            this.IsFieldA53OptionBEnabled = true;

                            FieldA53AccountNumber = val53.Count() > 0 ? val53[0].Trim() : string.Empty;
                            break;
                        case "D":
                            this.IsFieldA53OptionDEnabled = true;

                            FieldA53AccountNumber = val53.Count() > 0 ? val53[0].Trim() : string.Empty;
                            FieldA53NameAndAddress = val53.Count() > 1 ? val53[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 54
                // Field 54 is parsed exactly like 53, with options A, B and D.
                m_FieldA54 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "54" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");

                if (m_FieldA54 != null)
                {
                    var val54 = FieldA54.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldA54.Option)
                    {
                        case "A":
                            this.IsFieldA54OptionAEnabled = true;

                            FieldA54AccountNumber = val54.Count() > 0 ? val54[0].Trim() : string.Empty;
                            FieldA54SWIFT = val54.Count() > 1 ? val54[1] : string.Empty;
                            break;
                        case "B":
                            this.IsFieldA54OptionBEnabled = true;

                            FieldA54AccountNumber = val54.Count() > 0 ? val54[0].Trim() : string.Empty;
                            break;
                        case "D":
                            this.IsFieldA54OptionDEnabled = true;

                            FieldA54AccountNumber = val54.Count() > 0 ? val54[0].Trim() : string.Empty;
                            FieldA54NameAndAddress = val54.Count() > 1 ? val54[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 56
                // Field 56 adds option C, a clearing-system line, in place of 53's option B.
                m_FieldA56 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "56" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");

                if (m_FieldA56 != null)
                {
                    var val56 = FieldA56.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldA56.Option)
                    {
                        case "A":
                            this.IsFieldA56OptionAEnabled = true;

                            FieldA56AccountNumber = val56.Count() > 0 ? val56[0].Trim() : string.Empty;
                            FieldA56SWIFT = val56.Count() > 1 ? val56[1] : string.Empty;
                            break;
                        // Option C reads its clearing system and code from the first line alone.
                        case "C":
                            this.IsFieldA56OptionCEnabled = true;

                            // Option C holds one line of "//", a two-letter system and the code.
                            // For "//XX12345" the code is "12345" and the system "XX". The guards
                            // differ: "//XX" alone has length 4, so it yields system "XX" and an
                            // empty code. The code setter runs its combined check before the
                            // system is known; the system setter's check then runs with both and
                            // decides the final errors.
                            FieldA56ClearingSystemCode = val56.Count() > 0 && val56[0].Length > 4 ? val56[0].Substring(4, val56[0].Length - 4) : string.Empty;
                            FieldA56ClearingSystem = val56.Count() > 0 && val56[0].Length > 3 ? val56[0].Substring(2, 2) : string.Empty;
                            break;
                        case "D":
                            this.IsFieldA56OptionDEnabled = true;

                            FieldA56AccountNumber = val56.Count() > 0 ? val56[0].Trim() : string.Empty;
                            FieldA56NameAndAddress = val56.Count() > 1 ? val56[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 57
                // Field 57 accepts all four options A, B, C and D.
                m_FieldA57 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "57" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");

                if (m_FieldA57 != null)
                {
                    var val57 = FieldA57.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldA57.Option)
                    {
                        case "A":
                            this.IsFieldA57OptionAEnabled = true;

                            FieldA57AccountNumber = val57.Count() > 0 ? val57[0].Trim() : string.Empty;
                            FieldA57SWIFT = val57.Count() > 1 ? val57[1] : string.Empty;
                            break;
                        case "B":
                            this.IsFieldA57OptionBEnabled = true;

                            FieldA57AccountNumber = val57.Count() > 0 ? val57[0].Trim() : string.Empty;
                            break;
                        // Same "//" layout and guards as option C of field 56.
                        case "C":
                            this.IsFieldA57OptionCEnabled = true;

                            FieldA57ClearingSystemCode = val57.Count() > 0 && val57[0].Length > 4 ? val57[0].Substring(4, val57[0].Length - 4) : string.Empty;
                            FieldA57ClearingSystem = val57.Count() > 0 && val57[0].Length > 3 ? val57[0].Substring(2, 2) : string.Empty;
                            break;
                        case "D":
                            this.IsFieldA57OptionDEnabled = true;

                            FieldA57AccountNumber = val57.Count() > 0 ? val57[0].Trim() : string.Empty;
                            FieldA57NameAndAddress = val57.Count() > 1 ? val57[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 58
                // Field 58 accepts options A and D only.
                m_FieldA58 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "58" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");

                if (m_FieldA58 != null)
                {
                    var val58 = FieldA58.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldA58.Option)
                    {
                        case "A":
                            this.IsFieldA58OptionAEnabled = true;

                            FieldA58AccountNumber = val58.Count() > 0 ? val58[0].Trim() : string.Empty;
                            FieldA58SWIFT = val58.Count() > 1 ? val58[1] : string.Empty;
                            break;
                        case "D":
                            this.IsFieldA58OptionDEnabled = true;

                            FieldA58AccountNumber = val58.Count() > 0 ? val58[0].Trim() : string.Empty;
                            FieldA58NameAndAddress = val58.Count() > 1 ? val58[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 72
                // Unlike the party fields, 72 is created on the spot when absent, before the
                // split, so m_FieldA72 is never null afterwards and the instruction editors always
                // have a field to write into.
                m_FieldA72 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "72" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "1");
                if (m_FieldA72 == null)
                {
                    // Created with an empty value, so the Split below gets a non-null string.
                    m_FieldA72 = RSWIFTMessageField.CreateNewSWIFTMessageField("72", string.Empty, string.Empty, "MT202", m_CurrentMessageID, ScriptState, 1);
                    m_FieldA72.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA72);
                }

                // Empty entries are kept here. Each line is split on '/', and only lines with
                // exactly three parts become instructions: "/ACC/SOME TEXT" gives "", "ACC" and
                // "SOME TEXT", and becomes code ACC with that text. "/ACC/A/B" has four parts and
                // is skipped, as is a continuation line with no slash.
                var val72 = m_FieldA72.Value.Split(new char[] { '\n' }, StringSplitOptions.None);

                if (val72.Count() > 0)
                {
                    for (int i = 0; i < val72.Count(); i++)
                    {
                        // The first part, before the leading slash, is empty and is not used.
                        var values = val72[i].Split(new char[] { '/' }, StringSplitOptions.None);
                        if (values.Count() == 3)
                        {
                            // Parsed instructions are appended to whatever the list already holds.
                            this.AdditionalBankInstructionsA.Add(new RSWIFTBankAdditionalInstruction(values[1], values[2]));
                        }
                        continue;
                    }
                }
                #endregion

                #region Field 50
                // B-group fields use sequence "2". Field 50 has options A, F and K, and its
                // account buffer feeds the sender-account checks.
                m_FieldB50 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "50" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "2");

                if (m_FieldB50 != null)
                {
                    // Goes through the FieldB50 property, which is non-null here because
                    // m_FieldB50 was just found.
                    var val50 = FieldB50.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldB50.Option)
                    {
                        case "A":
                            this.IsFieldB50OptionAEnabled = true;

                            FieldB50AccountNumber = val50.Count() > 0 ? val50[0].Trim() : string.Empty;
                            FieldB50BEI = val50.Count() > 1 ? val50[1] : string.Empty;
                            break;
                        // Option F keeps every line after the account, unlike the other options,
                        // which keep only the second line.
                        case "F":
                            this.IsFieldB50OptionFEnabled = true;

                            FieldB50AccountNumber = val50.Count() > 0 ? val50[0].Trim() : string.Empty;
                            // The name and address is everything after the account text, trimmed.
                            // For "/12345\nNAME\nTOWN" the account is "/12345" and the name and
                            // address is "NAME\nTOWN". The offset equals the trimmed account's
                            // length, so it fits only when the value begins with that account
                            // text.
                            FieldB50NameAndAddress = FieldB50.Value.Substring(FieldB50AccountNumber.Length, FieldB50.Value.Length - FieldB50AccountNumber.Length).Trim();

                            break;
                        // Option K keeps only the second line as name and address, like option D
                        // elsewhere.
                        case "K":
                            this.IsFieldB50OptionKEnabled = true;

                            FieldB50AccountNumber = val50.Count() > 0 ? val50[0].Trim() : string.Empty;
                            FieldB50NameAndAddress = val50.Count() > 1 ? val50[1] : string.Empty;

                            break;
                    }
                }
                #endregion

                #region Field 52B
                // B-group copy of field 52, parsed exactly like the A-group one.
                m_FieldB52 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "52" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "2");

                if (m_FieldB52 != null)
                {
                    var val52 = FieldB52.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldB52.Option)
                    {
                        case "A":
                            this.IsFieldB52OptionAEnabled = true;

                            FieldB52AccountNumber = val52.Count() > 0 ? val52[0].Trim() : string.Empty;
                            FieldB52SWIFT = val52.Count() > 1 ? val52[1] : string.Empty;
                            break;
                        case "D":
                            this.IsFieldB52OptionDEnabled = true;

                            FieldB52AccountNumber = val52.Count() > 0 ? val52[0].Trim() : string.Empty;
                            FieldB52NameAndAddress = val52.Count() > 1 ? val52[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 56B
                // B-group copy of field 56, with its own clearing-system list and the same "//"
                // layout for option C.
                m_FieldB56 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "56" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "2");

                if (m_FieldB56 != null)
                {
                    var val56 = FieldB56.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldB56.Option)
                    {
                        case "A":
                            this.IsFieldB56OptionAEnabled = true;

                            FieldB56AccountNumber = val56.Count() > 0 ? val56[0].Trim() : string.Empty;
                            FieldB56SWIFT = val56.Count() > 1 ? val56[1] : string.Empty;
                            break;
                        // Same length guards as option C of the A-group field 56.
                        case "C":
                            this.IsFieldB56OptionCEnabled = true;

                            FieldB56ClearingSystemCode = val56.Count() > 0 && val56[0].Length > 4 ? val56[0].Substring(4, val56[0].Length - 4) : string.Empty;
                            FieldB56ClearingSystem = val56.Count() > 0 && val56[0].Length > 3 ? val56[0].Substring(2, 2) : string.Empty;
                            break;
                        case "D":
                            this.IsFieldB56OptionDEnabled = true;

                            FieldB56AccountNumber = val56.Count() > 0 ? val56[0].Trim() : string.Empty;
                            FieldB56NameAndAddress = val56.Count() > 1 ? val56[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 57B
                // B-group copy of field 57 with options A, B, C and D.
                m_FieldB57 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "57" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "2");

                if (m_FieldB57 != null)
                {
                    var val57 = FieldB57.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldB57.Option)
                    {
                        case "A":
                            this.IsFieldB57OptionAEnabled = true;

                            FieldB57AccountNumber = val57.Count() > 0 ? val57[0].Trim() : string.Empty;
                            FieldB57SWIFT = val57.Count() > 1 ? val57[1] : string.Empty;
                            break;
                        case "B":
                            this.IsFieldB57OptionBEnabled = true;

                            FieldB57AccountNumber = val57.Count() > 0 ? val57[0].Trim() : string.Empty;
                            break;
                        case "C":
                            this.IsFieldB57OptionCEnabled = true;

                            FieldB57ClearingSystemCode = val57.Count() > 0 && val57[0].Length > 4 ? val57[0].Substring(4, val57[0].Length - 4) : string.Empty;
                            FieldB57ClearingSystem = val57.Count() > 0 && val57[0].Length > 3 ? val57[0].Substring(2, 2) : string.Empty;
                            break;
                        case "D":
                            this.IsFieldB57OptionDEnabled = true;

                            FieldB57AccountNumber = val57.Count() > 0 ? val57[0].Trim() : string.Empty;
                            FieldB57NameAndAddress = val57.Count() > 1 ? val57[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 59
                // Field 59 uses option A, or no letter at all.
                m_FieldB59 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "59" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "2");

                if (m_FieldB59 != null)
                {
                    var val59 = FieldB59.Value.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    switch (m_FieldB59.Option)
                    {
                        case "A":
                            this.IsFieldB59OptionAEnabled = true;

                            FieldB59AccountNumber = val59.Count() > 0 ? val59[0].Trim() : string.Empty;
                            FieldB59BEI = val59.Count() > 1 ? val59[1] : string.Empty;
                            break;
                        // The no-letter variant of 59 has an empty option string, matched by case
                        // ""; its flag writes RSWIFTOptions.No back.
                        case "":
                            this.IsFieldB59NoOptionEnabled = true;

                            FieldB59AccountNumber = val59.Count() > 0 ? val59[0].Trim() : string.Empty;
                            FieldB59NameAndAddress = val59.Count() > 1 ? val59[1] : string.Empty;
                            break;
                    }
                }
                #endregion

                #region Field 70

                // Field 70 is not split. Its text is edited as a whole through FieldB70Value, and
                // it stays null when the message has none.
                m_FieldB70 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "70" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "2");
                #endregion

                #region Field 72
                // The null test reads the FieldB72 property, which returns m_FieldB72 as it is, so
                // a missing field is created here with sequence 2.
                m_FieldB72 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "72" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "2");
                if (FieldB72 == null)
                {
                    m_FieldB72 = RSWIFTMessageField.CreateNewSWIFTMessageField("72", string.Empty, string.Empty, "MT202", m_CurrentMessageID, ScriptState, 2);
                    m_FieldB72.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldB72);
                }

                // Same three-part rule as the A-group field 72; matching lines fill
                // AdditionalBankInstructionsB.
                var valB72 = m_FieldB72.Value.Split(new char[] { '\n' }, StringSplitOptions.None);

                if (valB72.Count() > 0)
                {
                    for (int i = 0; i < valB72.Count(); i++)
                    {
                        var values = valB72[i].Split(new char[] { '/' }, StringSplitOptions.None);
                        if (values.Count() == 3)
                        {
                            this.AdditionalBankInstructionsB.Add(new RSWIFTBankAdditionalInstruction(values[1], values[2]));
                        }
                        continue;
                    }
                }

                #endregion

                #region Field 33
                // 33B has no date part: three currency characters, then the amount.
                m_FieldB33 = this.CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "33" && (cur.TypicalField as RSWIFTMessageTypicalField).Sequence.StringID == "2");
         
                if (m_FieldB33 != null && m_FieldB33.Value != null)
                {
                    // The first three characters name the currency; for the default "RUR0" that is
                    // "RUR".
                    var curCode33 = m_FieldB33.Value.Substring(0, 3);
                    // The setter splices the matched short name back, or the same stored code when
                    // nothing matched, and validates the value.
                    FieldB33BCurrency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(cur => (cur).ShortName == curCode33);
                }

                #endregion
            }
            catch (Exception exp)
            {
                // The message text says that the fields of the source message have the wrong
                // format, whichever field failed.
                throw new RGeneralException("Невозможно создать сообщение MT202. Поля исходного сообщения MT103 имеют неверный формат.", exp);
            }
        }

        #region Collections
        /// <summary>
        /// Builds a new sorted collection on every read. It keeps only short names without a digit:
        /// the unanchored pattern matches any name holding at least one digit, so "USD" stays and
        /// "A1B" is dropped. A binding gets a different instance on each read.
        /// </summary>
        public ICurrencyCollection CurrencyCollection
        {
            get
            {
                // Unanchored, so IsMatch is true as soon as one digit appears anywhere in the
                // name.
                Regex rgx = new Regex("[a-zA-Z]*[0-9]+[a-zA-Z]*");

                var newCollection = from cur in RCurrencyCollection.CurrencyCollection
                                    where rgx.IsMatch(cur.ShortName) == false
                                    orderby cur.ShortName
                                    select cur;

                var currencyCollection = new RCurrencyCollection();

                currencyCollection.Clear();
                currencyCollection.AddRange(newCollection);

                return currencyCollection;
            }
        }
        #endregion

        #region CurrentMessage, SourceMessage 
        /// <summary>
        /// Loads the message by m_CurrentMessageID on first read through factory type
        /// MESSAGE_MT_AS103 and sets ParentFileID on the loaded object to the source ID. A read
        /// before Initialize assigns the new ID in mode 0 would load by the activity's ID instead.
        /// </summary>
        public RSWIFTMessageMT CurrentMessage
        {
            get
            {
                if (m_CurrentMessage == null)
                {
                    // The as cast gives null for an object of another type.
                    m_CurrentMessage = RBusinessObjectFactory.Current.GetObject(m_CurrentMessageID, RSWIFTFactoryTypes.MESSAGE_MT_AS103) as RSWIFTMessageMT;
                    // ParentFileID is set in memory only; it reaches storage when the message is
                    // next saved.
                    m_CurrentMessage.ParentFileID = m_SourceMessageID;
                }
                return m_CurrentMessage;
            }
            set
            {
                m_CurrentMessage = value;
                RaisePropertyChanged(() => CurrentMessage);
            }
        }

        /// <summary>
        /// Loaded lazily by m_SourceMessageID; Initialize reads its child messages and fields only
        /// in mode 0.
        /// </summary>
        public RSWIFTMessageMT SourceMessage
        {
            get
            {
                if (m_SourceMessage == null)
                {
                    m_SourceMessage = RBusinessObjectFactory.Current.GetObject(m_SourceMessageID, RSWIFTFactoryTypes.MESSAGE_MT_AS103) as RSWIFTMessageMT;
                }
                return m_SourceMessage;
            }
            set
            {
                m_SourceMessage = value;
                RaisePropertyChanged(() => SourceMessage);
            }
        }
        #endregion

        /// <summary>
        /// Created empty on first read; formValuesForFields adds and removes entries, and
        /// saveAllMessageFields flags each one as deleted.
        /// </summary>
        public List<RSWIFTMessageField> DeletedFields
        {
            get
            {
                if (m_DeletedFields == null)
                    m_DeletedFields = new List<RSWIFTMessageField>();
                return m_DeletedFields;
            }
        }

        #region Input messages fields
        #region Сообщение для ГРС
        /// <summary>
        /// The getter returns the cached field as it is, null when the message has none. The setter
        /// first creates and adds a new field "20" when none is cached, then stores the assigned
        /// value in its place.
        /// </summary>
        public RSWIFTMessageField FieldA20
        {
            get
            {
                return m_FieldA20;
            }
            set
            {
                // The created field gets the value "CRED" and is added to the collection even
                // though the reference is replaced on the next line.
                if (m_FieldA20 == null)
                {
                    m_FieldA20 = RSWIFTMessageField.CreateNewSWIFTMessageField("20", "REF", "CRED", "MT202", m_CurrentMessageID, this.ScriptState, 1);
                    m_FieldA20.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA20);
                }
                m_FieldA20 = value;
                RaisePropertyChanged(() => FieldA20);
            }
        }

        /// <summary>
        /// Writes straight into the field's Value, unlike the party fields, which keep their parts
        /// in buffers. The check validates the stored value under this property's name so the view
        /// shows the error on this box.
        /// </summary>
        public string FieldA20Value
        {
            get
            {
                return FieldA20.Value;
            }
            set
            {
                FieldA20.Value = value;
                // The format check runs after the write, so an invalid text is stored and then
                // flagged, not rejected.
                checkForSWIFTFormat("FieldA20Value", FieldA20.Value);
                RaisePropertyChanged(() => FieldA20Value);
            }
        }

        /// <summary>
        /// Same pattern as FieldA20 for field 21, whose value also seeds the MUR system field when
        /// that field is first created.
        /// </summary>
        public RSWIFTMessageField FieldA21
        {
            get
            {
                return m_FieldA21;
            }
            set
            {
                if (m_FieldA21 == null)
                {
                    m_FieldA21 = RSWIFTMessageField.CreateNewSWIFTMessageField("21", "REF", "CRED", "MT202", m_CurrentMessageID, this.ScriptState, 1);
                    m_FieldA21.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA21);
                }
                m_FieldA21 = value;
                RaisePropertyChanged(() => FieldA21);
            }
        }

        public string FieldA21Value
        {
            get
            {
                return FieldA21.Value;
            }
            set
            {
                FieldA21.Value = value;
                checkForSWIFTFormat("FieldA21Value", FieldA21.Value);
                RaisePropertyChanged(() => FieldA21Value);
            }
        }

        /// <summary>
        /// Same pattern as FieldA20 for field 13C, with a default built from the current time.
        /// </summary>
        public RSWIFTMessageField FieldA13C
        {
            get
            {
                return m_FieldA13C;
            }
            set
            {
                if (m_FieldA13C == null)
                {
                    // The default value joins the hour and minute as unpadded numbers, then "+"
                    // and the UTC offset as a TimeSpan string. At 9:05 with a three-hour offset
                    // this gives "/CLSTIME/95+03:00:00".
                    m_FieldA13C = RSWIFTMessageField.CreateNewSWIFTMessageField("13", "C", "/CLSTIME/" + DateTime.Now.TimeOfDay.Hours + DateTime.Now.TimeOfDay.Minutes + "+" + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now), "MT202", m_CurrentMessageID, this.ScriptState, 1);
                    m_FieldA13C.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA13C);
                }
                m_FieldA13C = value;
                RaisePropertyChanged(() => m_FieldA13C);
            }
        }

        public string FieldA13CValue
        {
            get
            {
                return FieldA13C.Value;
            }
            set
            {
                FieldA13C.Value = value;
                checkForSWIFTFormat("FieldA13CValue", FieldA13C.Value);
                RaisePropertyChanged(() => FieldA13CValue);
            }
        }

        /// <summary>
        /// The getter may return null. The setters of the three derived 32A properties below create
        /// a default "000000RUR0" field first, so their splices have enough characters to cut.
        /// </summary>
        public RSWIFTMessageField FieldA32
        {
            get
            {
                return m_FieldA32;
            }
            set
            {
                if (m_FieldA32 == null)
                {
                    m_FieldA32 = RSWIFTMessageField.CreateNewSWIFTMessageField("32", "A", "000000RUR0", "MT202", m_CurrentMessageID, this.ScriptState, 1);
                    m_FieldA32.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA32);
                }
                m_FieldA32 = value;
                RaisePropertyChanged(() => FieldA32);
            }
        }

        /// <summary>
        /// The cached currency is kept separately from the 32A string; the setter updates both.
        /// </summary>
        public ICurrency FieldA32ACurrency
        {
            get
            {
                return m_FieldA32ACurrency;
            }
            set
            {
                // Creating the default first means the splice below always has at least ten
                // characters to work on.
                if (m_FieldA32 == null)
                {
                    m_FieldA32 = RSWIFTMessageField.CreateNewSWIFTMessageField("32", "A", "000000RUR0", "MT202", m_CurrentMessageID, this.ScriptState, 1);
                    m_FieldA32.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA32);
                }
                // Example: with the value "000000RUR0" and a currency whose short name is USD, the
                // splice below gives "000000USD0".
                m_FieldA32ACurrency = value;
                // Characters 6 to 8 of field 32A are replaced by the currency's short name, and the
                // date before them and the amount after them are kept. A null currency keeps the
                // stored code.
                FieldA32.Value = FieldA32.Value.Substring(0, 6) + (value != null ? value.ShortName : FieldA32.Value.Substring(6, 3)) + FieldA32.Value.Substring(9, FieldA32.Value.Length - 9);
                // The whole 32A value is validated, but the error is filed under the currency
                // property's name.
                checkForSWIFTFormat("FieldA32ACurrency", FieldA32.Value);
                RaisePropertyChanged(() => FieldA32ACurrency);
            }
        }

        /// <summary>
        /// The getter returns everything from index 9, so "000000RUR0" gives "0". The setter keeps
        /// the first nine characters, date and currency, and appends the new amount as typed, with
        /// no formatting: setting "150,5" on "000000RUR0" gives "000000RUR150,5".
        /// </summary>
        public string FieldA32ASumm
        {
            get
            {
                if (FieldA32 == null || FieldA32.Value == null)
                    return string.Empty;

                // The empty-string result covers both a missing field and a null value.
                return FieldA32.Value.Substring(9, FieldA32.Value.Length - 9);
            }
            set
            {
                if (m_FieldA32 == null)
                {
                    m_FieldA32 = RSWIFTMessageField.CreateNewSWIFTMessageField("32", "A", "000000RUR0", "MT202", m_CurrentMessageID, this.ScriptState, 1);
                    m_FieldA32.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA32);
                }
                // The amount replaces everything after index 9, whatever its previous length.
                FieldA32.Value = FieldA32.Value.Substring(0, 9) + value;
                checkForSWIFTFormat("FieldA32ASumm", FieldA32.Value);
                RaisePropertyChanged(() => FieldA32ASumm);
            }
        }

        /// <summary>
        /// The getter returns the cached date. The setter rebuilds the first six characters from
        /// the date and keeps everything from index 6.
        /// </summary>
        public DateTime FieldA32ADate
        {
            get
            {
                return m_FieldA32ADate;
            }
            set
            {
                if (m_FieldA32 == null)
                {
                    m_FieldA32 = RSWIFTMessageField.CreateNewSWIFTMessageField("32", "A", "000000RUR0", "MT103", m_CurrentMessageID, this.ScriptState, 1);
                    m_FieldA32.New = true;
                    CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA32);
                }
                m_FieldA32ADate = value;
                // The year contributes its last two digits, and the month and day are zero-padded,
                // so month 3 and day 7 give "0307" after the two year digits.
                FieldA32.Value = (value.Year.ToString()).Substring(2, 2) + value.Month.ToString().PadLeft(2, '0') + value.Day.ToString().PadLeft(2, '0') + FieldA32.Value.Substring(6, FieldA32.Value.Length - 6);
                checkForSWIFTFormat("FieldA32ADate", FieldA32.Value);
                RaisePropertyChanged(() => FieldA32ADate);
            }
        }

        /// <summary>
        /// Creates an empty option-A field 52 in sequence 1 and adds it with AddWithOrder. The
        /// getter and every part setter call this, so a field exists before an option or value is
        /// written to it.
        /// </summary>
        private void InitialiseFieldA52()
        {
            this.m_FieldA52 = RSWIFTMessageField.CreateNewSWIFTMessageField("52", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 1);
            m_FieldA52.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA52);
        }

        /// <summary>
        /// Unlike FieldA20, this getter creates the field when missing, so the option and state
        /// properties that read it never see null.
        /// </summary>
        public RSWIFTMessageField FieldA52
        {
            get 
            {
                if (m_FieldA52 == null)
                    InitialiseFieldA52();
                return m_FieldA52; 
            }
            set 
            { 
                if (m_FieldA52 == null)
                    InitialiseFieldA52();
                m_FieldA52 = value;
                RaisePropertyChanged(() => FieldA52);
            }
        }

        /// <summary>
        /// The setter stores the part only. FieldA52.Value is rebuilt from the parts in
        /// formValuesForFields, and the Initialise call makes sure a field exists to receive it
        /// then.
        /// </summary>
        public string FieldA52AccountNumber
        {
            get { return m_FieldA52AccountNumber; }
            set
            {
                if (m_FieldA52 == null)
                    InitialiseFieldA52();
                
                m_FieldA52AccountNumber = value;
                checkForSWIFTFormat("FieldA52AccountNumber", FieldA52AccountNumber);
            
                RaisePropertyChanged(() => FieldA52AccountNumber);
            }
        }

        /// <summary>
        /// SWIFT parts use checkForSWIFTCode instead of the generic format check.
        /// </summary>
        public string FieldA52SWIFT
        {
            get { return m_FieldA52SWIFT; }
            set
            {
                if (m_FieldA52 == null)
                    InitialiseFieldA52();
                
                m_FieldA52SWIFT = value;
                
                // The check runs on the stored buffer, after the assignment above.
                checkForSWIFTCode("FieldA52SWIFT", FieldA52SWIFT);
            
                RaisePropertyChanged(() => FieldA52SWIFT);
            }
        }

        public string FieldA52NameAndAddress
        {
            get { return m_FieldA52NameAndAddress; }
            set
            {
                if (m_FieldA52 == null)
                    InitialiseFieldA52();
                
                m_FieldA52NameAndAddress = value;
                
                checkForSWIFTFormat("FieldA52NameAndAddress", FieldA52NameAndAddress);
            
                RaisePropertyChanged(() => FieldA52NameAndAddress);
            }
        }

        /// <summary>
        /// Setting true writes option A into the field through FieldA52Option and clears any error
        /// left on the name-and-address box, which option A does not use. Setting false only
        /// changes the flag. The derived enable flags are re-raised so the view updates which boxes
        /// are editable.
        /// </summary>
        public bool IsFieldA52OptionAEnabled
        {
            get { return m_IsFieldA52OptionAEnabled; }
            set
            {
                m_IsFieldA52OptionAEnabled = value;
                if (value)
                {
                    // Writing the option touches FieldA52, which creates the field when it is
                    // missing.
                    this.FieldA52Option = RSWIFTOptions.A;
                    RemoveError("FieldA52NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldA52OptionAEnabled);
                RaisePropertyChanged(() => IsFieldA52AccountEnabled);
                RaisePropertyChanged(() => IsFieldA52SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA52NameAddressEnabled);
            }
        }

        /// <summary>
        /// Option D edits only the name and address, so errors on the account and SWIFT boxes are
        /// cleared.
        /// </summary>
        public bool IsFieldA52OptionDEnabled
        {
            get { return m_IsFieldA52OptionDEnabled; }
            set
            {
                m_IsFieldA52OptionDEnabled = value;
                if (value)
                {
                    this.FieldA52Option = RSWIFTOptions.D;

                    RemoveError("FieldA52AccountNumber");
                    RemoveError("FieldA52SWIFT");
                }
                RaisePropertyChanged(() => IsFieldA52OptionDEnabled);
                RaisePropertyChanged(() => IsFieldA52AccountEnabled);
                RaisePropertyChanged(() => IsFieldA52SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA52NameAddressEnabled);
            }
        }

        /// <summary>
        /// Account and SWIFT are editable only under option A.
        /// </summary>
        public bool IsFieldA52AccountEnabled
        {
            get { return this.IsFieldA52OptionAEnabled; }
        }
        public bool IsFieldA52SWIFTEnabled
        {
            get { return this.IsFieldA52OptionAEnabled; }
        }
        /// <summary>
        /// Name and address are editable only under option D.
        /// </summary>
        public bool IsFieldA52NameAddressEnabled
        {
            get { return this.IsFieldA52OptionDEnabled; }
        }

        /// <summary>
        /// Same creation pattern as InitialiseFieldA52, for field 53 in sequence 1.
        /// </summary>
        private void InitialiseFieldA53()
        {
            this.m_FieldA53 = RSWIFTMessageField.CreateNewSWIFTMessageField("53", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 1);
            m_FieldA53.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA53);
        }

        public RSWIFTMessageField FieldA53
        {
            get 
            {
                if (m_FieldA53 == null)
                    InitialiseFieldA53();
                return m_FieldA53; 
            }
            set 
            {
                if (m_FieldA53 == null)
                    InitialiseFieldA53();
                m_FieldA53 = value;
                RaisePropertyChanged(() => FieldA53);
            }
        }

        /// <summary>
        /// Unlike the other part getters, this getter also creates the field when it is missing, so
        /// binding to it alone adds field 53 to the collection.
        /// </summary>
        public string FieldA53AccountNumber
        {
            get 
            {
                if (m_FieldA53 == null)
                    InitialiseFieldA53();
                return m_FieldA53AccountNumber; 
            }
            set 
            {
                if (m_FieldA53 == null)
                    InitialiseFieldA53();
                m_FieldA53AccountNumber = value;
                checkForSWIFTFormat("FieldA53AccountNumber", FieldA53AccountNumber);
                RaisePropertyChanged(() => FieldA53AccountNumber);
            }
        }

        public string FieldA53SWIFT
        {
            get { return m_FieldA53SWIFT; }
            set
            {
                if (m_FieldA53 == null)
                    InitialiseFieldA53();
                    
                m_FieldA53SWIFT = value;
                checkForSWIFTCode("FieldA53SWIFT", FieldA53SWIFT);
                RaisePropertyChanged(() => FieldA53SWIFT);
            }
        }

        public string FieldA53NameAndAddress
        {
            get { return m_FieldA53NameAndAddress; }
            set
            {
                if (m_FieldA53 == null)
                    InitialiseFieldA53();
                
                m_FieldA53NameAndAddress = value;
                checkForSWIFTFormat("FieldA53NameAndAddress", FieldA53NameAndAddress);
                RaisePropertyChanged(() => FieldA53NameAndAddress);
            }
        }

        /// <summary>
        /// Option B uses only the account, so errors on both the SWIFT and the name-and-address
        /// boxes are cleared.
        /// </summary>
        public bool IsFieldA53OptionBEnabled
        {
            get { return m_IsFieldA53OptionBEnabled; }
            set
            {
                m_IsFieldA53OptionBEnabled = value;
                if (value)
                {
                    this.FieldA53Option = RSWIFTOptions.B;
                    RemoveError("FieldA53NameAndAddress");
                    RemoveError("FieldA53SWIFT");
                }
                RaisePropertyChanged(() => IsFieldA53OptionBEnabled);
                RaisePropertyChanged(() => IsFieldA53AccountEnabled);
                RaisePropertyChanged(() => IsFieldA53SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA53NameAddressEnabled);
            }
        }

        public bool IsFieldA53OptionAEnabled
        {
            get { return m_IsFieldA53OptionAEnabled; }
            set
            {
                m_IsFieldA53OptionAEnabled = value;
                if (value)
                {
                    this.FieldA53Option = RSWIFTOptions.A;
                    RemoveError("FieldA53NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldA53OptionAEnabled);
                RaisePropertyChanged(() => IsFieldA53AccountEnabled);
                RaisePropertyChanged(() => IsFieldA53SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA53NameAddressEnabled);
            }
        }

        public bool IsFieldA53OptionDEnabled
        {
            get { return m_IsFieldA53OptionDEnabled; }
            set
            {
                m_IsFieldA53OptionDEnabled = value;
                if (value)
                {

                    this.FieldA53Option = RSWIFTOptions.D;

                    RemoveError("FieldA53AccountNumber");
                    RemoveError("FieldA53SWIFT");
                }
                RaisePropertyChanged(() => IsFieldA53OptionDEnabled);
                RaisePropertyChanged(() => IsFieldA53AccountEnabled);
                RaisePropertyChanged(() => IsFieldA53SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA53NameAddressEnabled);
            }
        }

        /// <summary>
        /// The account is editable under A or B; SWIFT only under A; name and address only under D.
        /// </summary>
        public bool IsFieldA53AccountEnabled
        {
            get { return this.IsFieldA53OptionAEnabled || this.IsFieldA53OptionBEnabled; }
        }
        public bool IsFieldA53SWIFTEnabled
        {
            get { return this.IsFieldA53OptionAEnabled; }
        }
        public bool IsFieldA53NameAddressEnabled
        {
            get { return this.IsFieldA53OptionDEnabled; }
        }

        /// <summary>
        /// Same creation pattern for field 54 in sequence 1.
        /// </summary>
        private void InitialiseFieldA54()
        {
            this.m_FieldA54 = RSWIFTMessageField.CreateNewSWIFTMessageField("54", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 1);
            m_FieldA54.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA54);
        }

        public RSWIFTMessageField FieldA54
        {
            get 
            {
                if (m_FieldA54 == null)
                    InitialiseFieldA54();
                return m_FieldA54; 
            }
            set 
            {
                if (m_FieldA54 == null)
                    InitialiseFieldA54();
                m_FieldA54 = value;
                RaisePropertyChanged(() => FieldA54);
            }
        }

        public string FieldA54AccountNumber
        {
            get { return m_FieldA54AccountNumber; }
            set
            {
                if (m_FieldA54 == null)
                    InitialiseFieldA54();
                m_FieldA54AccountNumber = value;
                
                checkForSWIFTFormat("FieldA54AccountNumber", FieldA54AccountNumber);
            
                RaisePropertyChanged(() => FieldA54AccountNumber);
            }
        }

        public string FieldA54SWIFT
        {
            get { return m_FieldA54SWIFT; }
            set
            {
                if (m_FieldA54 == null)
                    InitialiseFieldA54();
                
                m_FieldA54SWIFT = value;
            
                checkForSWIFTCode("FieldA54SWIFT", FieldA54SWIFT);
            
                RaisePropertyChanged(() => FieldA54SWIFT);
            }
        }

        public string FieldA54NameAndAddress
        {
            get { return m_FieldA54NameAndAddress; }
            set
            {
                if (m_FieldA54 == null)
                    InitialiseFieldA54();

                m_FieldA54NameAndAddress = value;
                checkForSWIFTFormat("FieldA54NameAndAddress", FieldA54NameAndAddress);
            
                RaisePropertyChanged(() => FieldA54NameAndAddress);
            }
        }

        /// <summary>
        /// The three option setters of field 54 follow the same rules as those of field 53.
        /// </summary>
        public bool IsFieldA54OptionAEnabled
        {
            get { return m_IsFieldA54OptionAEnabled; }
            set
            {
                m_IsFieldA54OptionAEnabled = value;
                if (value)
                {
                    this.FieldA54Option = RSWIFTOptions.A;
                    RemoveError("FieldA54NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldA54OptionAEnabled);
                RaisePropertyChanged(() => IsFieldA54AccountEnabled);
                RaisePropertyChanged(() => IsFieldA54SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA54NameAddressEnabled);
            }
        }

        /// <summary>
        /// Option B of field 54 keeps only the account, so the SWIFT and name-and-address errors
        /// are cleared.
        /// </summary>
        public bool IsFieldA54OptionBEnabled
        {
            get { return m_IsFieldA54OptionBEnabled; }
            set
            {
                m_IsFieldA54OptionBEnabled = value;
                if (value)
                {
                    this.FieldA54Option = RSWIFTOptions.B;

                    RemoveError("FieldA54NameAndAddress");
                    RemoveError("FieldA54SWIFT");
                }
                RaisePropertyChanged(() => IsFieldA54OptionBEnabled);
                RaisePropertyChanged(() => IsFieldA54AccountEnabled);
                RaisePropertyChanged(() => IsFieldA54SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA54NameAddressEnabled);
            }
        }

        public bool IsFieldA54OptionDEnabled
        {
            get { return m_IsFieldA54OptionDEnabled; }
            set
            {
                m_IsFieldA54OptionDEnabled = value;
                if (value)
                {
                    this.FieldA54Option = RSWIFTOptions.D;

                    RemoveError("FieldA54AccountNumber");
                    RemoveError("FieldA54SWIFT");
                }
                RaisePropertyChanged(() => IsFieldA54OptionDEnabled);
                RaisePropertyChanged(() => IsFieldA54AccountEnabled);
                RaisePropertyChanged(() => IsFieldA54SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA54NameAddressEnabled);
            }
        }

        /// <summary>
        /// Same enable rules as field 53: the account is editable under A or B.
        /// </summary>
        public bool IsFieldA54AccountEnabled
        {
            get { return this.IsFieldA54OptionAEnabled || this.IsFieldA54OptionBEnabled; }
        }
        public bool IsFieldA54SWIFTEnabled
        {
            get { return this.IsFieldA54OptionAEnabled; }
        }
        public bool IsFieldA54NameAddressEnabled
        {
            get { return this.IsFieldA54OptionDEnabled; }
        }

        /// <summary>
        /// Same creation pattern for field 56 in sequence 1.
        /// </summary>
        private void InitialiseFieldA56()
        {
            this.m_FieldA56 = RSWIFTMessageField.CreateNewSWIFTMessageField("56", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 1);
            m_FieldA56.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA56);
        }

        public RSWIFTMessageField FieldA56
        {
            get 
            {
                if (m_FieldA56 == null)
                    InitialiseFieldA56();
                return m_FieldA56; 
            }
            set 
            {
                if (m_FieldA56 == null)
                    InitialiseFieldA56();
                m_FieldA56 = value;
                RaisePropertyChanged(() => FieldA56);
            }
        }

        public string FieldA56AccountNumber
        {
            get { return m_FieldA56AccountNumber; }
            set
            {
                if (m_FieldA56 == null)
                    InitialiseFieldA56();
                m_FieldA56AccountNumber = value;
                checkForSWIFTFormat("FieldA56AccountNumber", FieldA56AccountNumber);
                RaisePropertyChanged(() => FieldA56AccountNumber);
            }
        }

        public string FieldA56SWIFT
        {
            get { return m_FieldA56SWIFT; }
            set
            {
                if (m_FieldA56 == null)
                    InitialiseFieldA56();
                m_FieldA56SWIFT = value;
                checkForSWIFTCode("FieldA56SWIFT", FieldA56SWIFT);
                RaisePropertyChanged(() => FieldA56SWIFT);
            }
        }

        public string FieldA56NameAndAddress
        {
            get { return m_FieldA56NameAndAddress; }
            set
            {
                if (m_FieldA56 == null)
                    InitialiseFieldA56();
                m_FieldA56NameAndAddress = value;
                checkForSWIFTFormat("FieldA56NameAndAddress", FieldA56NameAndAddress);
             
                RaisePropertyChanged(() => FieldA56NameAndAddress);
            }
        }

        /// <summary>
        /// Runs the generic format check on the system code, then checkForClearingSystemCodeFormat
        /// with the code already typed. Changing the system therefore also re-checks the code
        /// against the new system's pattern.
        /// </summary>
        public string FieldA56ClearingSystem
        {
            get { return m_FieldA56ClearingSystem; }
            set
            {
                if (m_FieldA56 == null)
                    InitialiseFieldA56();
                
                m_FieldA56ClearingSystem = value;
                
                checkForSWIFTFormat("FieldA56ClearingSystem", FieldA56ClearingSystem);
                // The current item is looked up again from the value just stored, so the check
                // uses the new system.
                checkForClearingSystemCodeFormat("FieldA56ClearingSystem", "FieldA56ClearingSystemCode", FieldA56ClearingSystemCode, CurrentFieldA56ClearingSystem);
            
                RaisePropertyChanged(() => FieldA56ClearingSystem);
            }
        }

        /// <summary>
        /// Loads the SWIFT clearing-system list once and removes the entries with StringID "PL" and
        /// "ZA", so field 56 cannot use those two systems, while field 57's list keeps them.
        /// </summary>
        public RStandardCollection ClearingSystemsDictionaryFieldA56
        {
            get
            {
                if (m_ClearingSystemsDictionaryFieldA56 == null)
                {
                    m_ClearingSystemsDictionaryFieldA56 = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTClearingSystems);
                    // FirstOrDefault gives null when the entry is not in the list, and that null
                    // is what Remove receives.
                    m_ClearingSystemsDictionaryFieldA56.Remove(m_ClearingSystemsDictionaryFieldA56.FirstOrDefault(cur => cur.StringID == "PL"));
                    m_ClearingSystemsDictionaryFieldA56.Remove(m_ClearingSystemsDictionaryFieldA56.FirstOrDefault(cur => cur.StringID == "ZA"));
                }
                return m_ClearingSystemsDictionaryFieldA56;
            }
        }

        /// <summary>
        /// The item whose StringID equals the typed system, or null when none matches;
        /// checkForClearingSystemCodeFormat turns null into "system not found" errors on both
        /// boxes.
        /// </summary>
        public RStandardCollectionItem CurrentFieldA56ClearingSystem
        {
            get
            {
                return ClearingSystemsDictionaryFieldA56.FirstOrDefault(cur => cur.StringID == FieldA56ClearingSystem) as RStandardCollectionItem;
            }
        }

        /// <summary>
        /// The mirror of the system setter: the new code is checked both for format and against the
        /// pattern of the system currently chosen.
        /// </summary>
        public string FieldA56ClearingSystemCode
        {
            get { return this.m_FieldA56ClearingSystemCode; }
            set
            {
                if (m_FieldA56 == null)
                    InitialiseFieldA56();
                
                this.m_FieldA56ClearingSystemCode = value;
                
                checkForSWIFTFormat("FieldA56ClearingSystemCode", FieldA56ClearingSystemCode);
                checkForClearingSystemCodeFormat("FieldA56ClearingSystem", "FieldA56ClearingSystemCode", FieldA56ClearingSystemCode, CurrentFieldA56ClearingSystem);
            
                RaisePropertyChanged(() => FieldA56ClearingSystemCode);
            }
        }

        /// <summary>
        /// Option A clears errors on the name-and-address box and on both clearing-system boxes.
        /// </summary>
        public bool IsFieldA56OptionAEnabled
        {
            get { return m_IsFieldA56OptionAEnabled; }
            set
            {
                m_IsFieldA56OptionAEnabled = value;
                if (value)
                {
                    this.FieldA56Option = RSWIFTOptions.A;

                    RemoveError("FieldA56NameAndAddress");
                    RemoveError("FieldA56ClearingSystem");
                    RemoveError("FieldA56ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldA56OptionAEnabled);
                RaisePropertyChanged(() => IsFieldA56AccountEnabled);
                RaisePropertyChanged(() => IsFieldA56SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA56NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldA56ClearingSystemCodeEnabled);
            }
        }

        /// <summary>
        /// Option C uses only the clearing-system boxes, so account, SWIFT and name-and-address
        /// errors are cleared.
        /// </summary>
        public bool IsFieldA56OptionCEnabled
        {
            get { return m_IsFieldA56OptionCEnabled; }
            set
            {
                m_IsFieldA56OptionCEnabled = value;
                if (value)
                {
                    this.FieldA56Option = RSWIFTOptions.C;

                    RemoveError("FieldA56AccountNumber");
                    RemoveError("FieldA56SWIFT");
                    RemoveError("FieldA56NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldA56OptionCEnabled);
                RaisePropertyChanged(() => IsFieldA56AccountEnabled);
                RaisePropertyChanged(() => IsFieldA56SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA56NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldA56ClearingSystemCodeEnabled);
            }
        }

        /// <summary>
        /// Option D clears every box except name and address.
        /// </summary>
        public bool IsFieldA56OptionDEnabled
        {
            get { return m_IsFieldA56OptionDEnabled; }
            set
            {
                m_IsFieldA56OptionDEnabled = value;
                if (value)
                {
                    this.FieldA56Option = RSWIFTOptions.D;

                    RemoveError("FieldA56AccountNumber");
                    RemoveError("FieldA56SWIFT");

                    RemoveError("FieldA56ClearingSystem");
                    RemoveError("FieldA56ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldA56OptionDEnabled);
                RaisePropertyChanged(() => IsFieldA56AccountEnabled);
                RaisePropertyChanged(() => IsFieldA56SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA56NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldA56ClearingSystemCodeEnabled);
            }
        }

        public bool IsFieldA56AccountEnabled
        {
            get { return this.IsFieldA56OptionAEnabled; }
        }
        public bool IsFieldA56SWIFTEnabled
        {
            get { return this.IsFieldA56OptionAEnabled; }
        }
        public bool IsFieldA56NameAddressEnabled
        {
            get { return this.IsFieldA56OptionDEnabled; }
        }
        /// <summary>
        /// The clearing-system boxes are editable only under option C.
        /// </summary>
        public bool IsFieldA56ClearingSystemCodeEnabled
        {
            get { return this.IsFieldA56OptionCEnabled; }
        }

        /// <summary>
        /// Same creation pattern for field 57 in sequence 1.
        /// </summary>
        private void InitialiseFieldA57()
        {
            this.m_FieldA57 = RSWIFTMessageField.CreateNewSWIFTMessageField("57", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 1);
            m_FieldA57.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA57);
        }

        public RSWIFTMessageField FieldA57
        {
            get 
            {
                if (m_FieldA57 == null)
                    InitialiseFieldA57();
                return m_FieldA57; 
            }
            set 
            {
                if (m_FieldA57 == null)
                    InitialiseFieldA57();
                m_FieldA57 = value;
                RaisePropertyChanged(() => FieldA57);
            }
        }

        public string FieldA57AccountNumber
        {
            get { return m_FieldA57AccountNumber; }
            set
            {
                if (m_FieldA57 == null)
                    InitialiseFieldA57();
                m_FieldA57AccountNumber = value;
                checkForSWIFTFormat("FieldA57AccountNumber", FieldA57AccountNumber);
                 RaisePropertyChanged(() => FieldA57AccountNumber);
            }
        }

        public string FieldA57SWIFT
        {
            get { return m_FieldA57SWIFT; }
            set
            {
                if (m_FieldA57 == null)
                    InitialiseFieldA57();
                
                m_FieldA57SWIFT = value;
                
                checkForSWIFTCode("FieldA57SWIFT", FieldA57SWIFT);
                
                RaisePropertyChanged(() => FieldA57SWIFT);
            }
        }

        public string FieldA57NameAndAddress
        {
            get { return m_FieldA57NameAndAddress; }
            set
            {
                if (m_FieldA57 == null)
                    InitialiseFieldA57();
                m_FieldA57NameAndAddress = value;
                checkForSWIFTFormat("FieldA57NameAndAddress", FieldA57NameAndAddress);
                
                RaisePropertyChanged(() => FieldA57NameAndAddress);
            }
        }

        public string FieldA57ClearingSystem
        {
            get { return m_FieldA57ClearingSystem; }
            set
            {
                if (m_FieldA57 == null)
                    InitialiseFieldA57();
                
                m_FieldA57ClearingSystem = value;
                
                checkForSWIFTFormat("FieldA57ClearingSystem", FieldA57ClearingSystem);
                checkForClearingSystemCodeFormat("FieldA57ClearingSystem", "FieldA57ClearingSystemCode", FieldA57ClearingSystemCode, CurrentFieldA57ClearingSystem);
                
                RaisePropertyChanged(() => FieldA57ClearingSystem);
            }
        }

        /// <summary>
        /// Same lazy load as for field 56, but without removing any entry.
        /// </summary>
        public RStandardCollection ClearingSystemsDictionaryFieldA57
        {
            get
            {
                if (m_ClearingSystemsDictionaryFieldA57 == null)
                {
                    // Loaded once per view model and then reused for every lookup of
                    // CurrentFieldA57ClearingSystem.
                    m_ClearingSystemsDictionaryFieldA57 = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTClearingSystems);
                }
                return m_ClearingSystemsDictionaryFieldA57;
            }
        }

        public RStandardCollectionItem CurrentFieldA57ClearingSystem
        {
            get
            {
                return ClearingSystemsDictionaryFieldA57.FirstOrDefault(cur => cur.StringID == FieldA57ClearingSystem) as RStandardCollectionItem;
            }
        }

        public string FieldA57ClearingSystemCode
        {
            get { return this.m_FieldA57ClearingSystemCode; }
            set
            {
                if (m_FieldA57 == null)
                    InitialiseFieldA57();
                
                this.m_FieldA57ClearingSystemCode = value;
               
                checkForSWIFTFormat("FieldA57ClearingSystemCode", FieldA57ClearingSystemCode);
                checkForClearingSystemCodeFormat("FieldA57ClearingSystem", "FieldA57ClearingSystemCode", FieldA57ClearingSystemCode, CurrentFieldA57ClearingSystem);
                
                RaisePropertyChanged(() => FieldA57ClearingSystemCode);
            }
        }

        /// <summary>
        /// Option A of field 57 clears the name-and-address and clearing-system errors.
        /// </summary>
        public bool IsFieldA57OptionAEnabled
        {
            get { return m_IsFieldA57OptionAEnabled; }
            set
            {
                m_IsFieldA57OptionAEnabled = value;
                if (value)
                {
                    this.FieldA57Option = RSWIFTOptions.A;

                    RemoveError("FieldA57NameAndAddress");
                    RemoveError("FieldA57ClearingSystem");
                    RemoveError("FieldA57ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldA57OptionAEnabled);
                RaisePropertyChanged(() => IsFieldA57AccountEnabled);
                RaisePropertyChanged(() => IsFieldA57SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA57NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldA57ClearingSystemCodeEnabled);
            }
        }

        /// <summary>
        /// Option B of field 57 keeps only the account, so all other box errors are cleared.
        /// </summary>
        public bool IsFieldA57OptionBEnabled
        {
            get { return m_IsFieldA57OptionBEnabled; }
            set
            {
                m_IsFieldA57OptionBEnabled = value;
                if (value)
                {
                    this.FieldA57Option = RSWIFTOptions.B;

                    RemoveError("FieldA57SWIFT");
                    RemoveError("FieldA57NameAndAddress");
                    RemoveError("FieldA57ClearingSystem");
                    RemoveError("FieldA57ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldA57OptionBEnabled);
                RaisePropertyChanged(() => IsFieldA57AccountEnabled);
                RaisePropertyChanged(() => IsFieldA57SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA57NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldA57ClearingSystemCodeEnabled);
            }
        }

        /// <summary>
        /// Option C of field 57 clears the account, SWIFT and name-and-address errors.
        /// </summary>
        public bool IsFieldA57OptionCEnabled
        {
            get { return m_IsFieldA57OptionCEnabled; }
            set
            {
                m_IsFieldA57OptionCEnabled = value;
                if (value)
                {
                    this.FieldA57Option = RSWIFTOptions.C;

                    RemoveError("FieldA57SWIFT");
                    RemoveError("FieldA57NameAndAddress");
                    RemoveError("FieldA57AccountNumber");
                }
                RaisePropertyChanged(() => IsFieldA57OptionCEnabled);
                RaisePropertyChanged(() => IsFieldA57AccountEnabled);
                RaisePropertyChanged(() => IsFieldA57SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA57NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldA57ClearingSystemCodeEnabled);
            }
        }

        /// <summary>
        /// Option D of field 57 clears every box except name and address.
        /// </summary>
        public bool IsFieldA57OptionDEnabled
        {
            get { return m_IsFieldA57OptionDEnabled; }
            set
            {
                m_IsFieldA57OptionDEnabled = value;
                if (value)
                {
                    this.FieldA57Option = RSWIFTOptions.D;

                    RemoveError("FieldA57SWIFT");
                    RemoveError("FieldA57AccountNumber");

                    RemoveError("FieldA57ClearingSystem");
                    RemoveError("FieldA57ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldA57OptionDEnabled);
                RaisePropertyChanged(() => IsFieldA57AccountEnabled);
                RaisePropertyChanged(() => IsFieldA57SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA57NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldA57ClearingSystemCodeEnabled);
            }
        }

        /// <summary>
        /// Enable rules as for field 53, plus the clearing-system boxes under option C.
        /// </summary>
        public bool IsFieldA57AccountEnabled
        {
            get { return this.IsFieldA57OptionAEnabled || this.IsFieldA57OptionBEnabled; }
        }
        public bool IsFieldA57SWIFTEnabled
        {
            get { return this.IsFieldA57OptionAEnabled; }
        }
        public bool IsFieldA57NameAddressEnabled
        {
            get { return this.IsFieldA57OptionDEnabled; }
        }
        public bool IsFieldA57ClearingSystemCodeEnabled
        {
            get { return this.IsFieldA57OptionCEnabled; }
        }

        /// <summary>
        /// Same creation pattern for field 58 in sequence 1.
        /// </summary>
        private void InitialiseFieldA58()
        {
            this.m_FieldA58 = RSWIFTMessageField.CreateNewSWIFTMessageField("58", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 1);
            m_FieldA58.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldA58);
        }

        public RSWIFTMessageField FieldA58
        {
            get 
            {
                if (m_FieldA58 == null)
                    InitialiseFieldA58();
                return m_FieldA58; 
            }
            set 
            {
                if (m_FieldA58 == null)
                    InitialiseFieldA58();
                m_FieldA58 = value;
                RaisePropertyChanged(() => FieldA58);
            }
        }

        public string FieldA58AccountNumber
        {
            get { return m_FieldA58AccountNumber; }
            set
            {
                if (m_FieldA58 == null)
                    InitialiseFieldA58();
                m_FieldA58AccountNumber = value;
                checkForSWIFTFormat("FieldA58AccountNumber", FieldA58AccountNumber);
                RaisePropertyChanged(() => FieldA58AccountNumber);
            }
        }

        public string FieldA58SWIFT
        {
            get { return m_FieldA58SWIFT; }
            set
            {
                if (m_FieldA58 == null)
                    InitialiseFieldA58();
                
                m_FieldA58SWIFT = value;
                
                checkForSWIFTCode("FieldA58SWIFT", FieldA58SWIFT);
                
                RaisePropertyChanged(() => FieldA58SWIFT);
            }
        }

        public string FieldA58NameAndAddress
        {
            get { return m_FieldA58NameAndAddress; }
            set
            {
                if (m_FieldA58 == null)
                    InitialiseFieldA58();
                
                m_FieldA58NameAndAddress = value;
                
                checkForSWIFTFormat("FieldA58NameAndAddress", FieldA58NameAndAddress);
                
                RaisePropertyChanged(() => FieldA58NameAndAddress);
            }
        }

        /// <summary>
        /// Field 58 has only options A and D, with the same error clearing as field 52.
        /// </summary>
        public bool IsFieldA58OptionAEnabled
        {
            get { return m_IsFieldA58OptionAEnabled; }
            set
            {
                m_IsFieldA58OptionAEnabled = value;
                if (value)
                {
                    this.FieldA58Option = RSWIFTOptions.A;
                    RemoveError("FieldA58NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldA58OptionAEnabled);
                RaisePropertyChanged(() => IsFieldA58AccountEnabled);
                RaisePropertyChanged(() => IsFieldA58SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA58NameAddressEnabled);

            }
        }

        public bool IsFieldA58OptionDEnabled
        {
            get { return m_IsFieldA58OptionDEnabled; }
            set
            {
                m_IsFieldA58OptionDEnabled = value;
                if (value)
                {

                    this.FieldA58Option = RSWIFTOptions.D;

                    RemoveError("FieldA58AccountNumber");
                    RemoveError("FieldA58SWIFT");
                }
                RaisePropertyChanged(() => IsFieldA58OptionDEnabled);
                RaisePropertyChanged(() => IsFieldA58AccountEnabled);
                RaisePropertyChanged(() => IsFieldA58SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldA58NameAddressEnabled);

            }
        }

        /// <summary>
        /// Account and SWIFT are editable under A, name and address under D.
        /// </summary>
        public bool IsFieldA58AccountEnabled
        {
            get { return this.IsFieldA58OptionAEnabled; }
        }
        public bool IsFieldA58SWIFTEnabled
        {
            get { return this.IsFieldA58OptionAEnabled; }
        }
        public bool IsFieldA58NameAddressEnabled
        {
            get { return this.IsFieldA58OptionDEnabled; }
        }

        /// <summary>
        /// Same create-then-replace setter as FieldA20. The getter does not create the field, but
        /// InitializeProperties has already done so in both load paths.
        /// </summary>
        public RSWIFTMessageField FieldA72
        {
            get 
            {
                return m_FieldA72; 
            }
            set 
            {
                if (m_FieldA72 == null)
                {
                    m_FieldA72 = RSWIFTMessageField.CreateNewSWIFTMessageField("72", string.Empty, string.Empty, "MT202", this.m_CurrentMessageID, this.ScriptState, 1);
                    m_FieldA72.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldA72);
                }
                this.m_FieldA72 = value;
                
                RaisePropertyChanged(() => FieldA72);
            }
        }

        /// <summary>
        /// Joins each instruction's text in list order with '\n' between entries and none after the
        /// last. Texts T1 and T2 give "T1\nT2", and an empty list gives an empty string, which
        /// clears field 72.
        /// </summary>
        private string getFieldA72Text()
        {
            var text = string.Empty;

            foreach (var instr in this.AdditionalBankInstructionsA)
            {
                text += instr.GetAdditionalInstructionText();
                // Last() compares by reference, so the separator is left out only after the final
                // list object.
                if (this.AdditionalBankInstructionsA.Last() != instr)
                    text += "\n";
            }
            return text;
        }

        /// <summary>
        /// Maps a purpose to its three-letter code. Any value not listed, such as NoInstructions,
        /// gives an empty string.
        /// </summary>
        private string transformToAdditionalInstructionCodeString(RSWIFTAdditionalInstructionsPurposes purpose)
        {
            var val = string.Empty;

            switch (purpose)
            {
                case RSWIFTAdditionalInstructionsPurposes.Account:
                    val = "ACC";
                    break;
                case RSWIFTAdditionalInstructionsPurposes.Intermediary:
                    val = "INT";
                    break;
                case RSWIFTAdditionalInstructionsPurposes.Instruction:
                    val = "INS";
                    break;
                case RSWIFTAdditionalInstructionsPurposes.Recipient:
                    val = "REC";
                    break;
            }
            return val;
        }

        /// <summary>
        /// The inverse of the method above. Any unknown or empty code gives NoInstructions, so the
        /// two maps round-trip only for the four listed purposes.
        /// </summary>
        private RSWIFTAdditionalInstructionsPurposes transformFromAdditionalInstructionCodeString(string purpose)
        {
            var val = RSWIFTAdditionalInstructionsPurposes.NoInstructions;

            switch (purpose)
            {
                case "ACC":
                    val = RSWIFTAdditionalInstructionsPurposes.Account;
                    break;
                case "INT":
                    val = RSWIFTAdditionalInstructionsPurposes.Intermediary;
                    break;
                case "INS":
                    val = RSWIFTAdditionalInstructionsPurposes.Instruction;
                    break;
                case "REC":
                    val = RSWIFTAdditionalInstructionsPurposes.Recipient;
                    break;
            }
            return val;
        }

        /// <summary>
        /// The getter reports the selected instruction's code as a purpose. The setter edits that
        /// instruction in place and then rebuilds the whole field 72 text from the list.
        /// </summary>
        public RSWIFTAdditionalInstructionsPurposes CurrentAdditionalInstructionsPurposeA
        {
            get
            {
                return transformFromAdditionalInstructionCodeString(this.CurrentAdditionalBankInstructionA.Code);
            }
            set
            {
                // The selected instruction is edited in place; the change reaches the text below
                // only when that instruction is already in the list.
                this.CurrentAdditionalBankInstructionA.Code = transformToAdditionalInstructionCodeString(value);
                // The text is rebuilt in full on every edit, so field 72 and the list cannot drift
                // apart.
                this.FieldA72.Value = getFieldA72Text();
                this.RaisePropertyChanged(() => CurrentAdditionalInstructionsPurposeA);
            }
        }

        /// <summary>
        /// Same flow as the purpose property, for the instruction's free text.
        /// </summary>
        public string CurrentAdditionalInstructionTextA
        {
            get
            {
                return this.CurrentAdditionalBankInstructionA.Text;
            }
            set
            {
                this.CurrentAdditionalBankInstructionA.Text = value;
                this.FieldA72.Value = getFieldA72Text();
                // The text is validated after it has been written into field 72.
                checkForSWIFTFormat("CurrentAdditionalInstructionTextA", CurrentAdditionalInstructionTextA);
                this.RaisePropertyChanged(() => CurrentAdditionalInstructionTextA);
            }
        }

        /// <summary>
        /// Created empty on first read; InitializeProperties fills it from field 72 at load.
        /// </summary>
        public ObservableCollection<RSWIFTBankAdditionalInstruction> AdditionalBankInstructionsA
        {
            get
            {
                if (this.m_AdditionalBankInstructionsA == null)
                    this.m_AdditionalBankInstructionsA = new ObservableCollection<RSWIFTBankAdditionalInstruction>();
                return this.m_AdditionalBankInstructionsA;
            }
            set
            {
                this.m_AdditionalBankInstructionsA = value;
                this.RaisePropertyChanged(() => AdditionalBankInstructionsA);
            }
        }

        /// <summary>
        /// Created empty on first read when nothing is selected, so the purpose and text bindings
        /// always have an object. Setting null is allowed, and the next read creates a fresh empty
        /// instruction. The setter re-raises the purpose and text so the editors show the new
        /// selection.
        /// </summary>
        public RSWIFTBankAdditionalInstruction CurrentAdditionalBankInstructionA
        {
            get
            {
                if (this.m_CurrentAdditionalBankInstructionA == null)
                    this.m_CurrentAdditionalBankInstructionA = new RSWIFTBankAdditionalInstruction();
                return this.m_CurrentAdditionalBankInstructionA;
            }
            set
            {
                this.m_CurrentAdditionalBankInstructionA = value;
                this.RaisePropertyChanged(() => CurrentAdditionalInstructionsPurposeA);
                this.RaisePropertyChanged(() => CurrentAdditionalInstructionTextA);
                this.RaisePropertyChanged(() => CurrentAdditionalBankInstructionA);
            }
        }
        #endregion
        #endregion

        #region Output message fields
        #region Сообщение покрытия
        /// <summary>
        /// Same creation pattern for field 50 in sequence 2, defaulting to option A.
        /// </summary>
        private void InitialiseFieldB50()
        {
            this.m_FieldB50 = RSWIFTMessageField.CreateNewSWIFTMessageField("50", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 2);
            m_FieldB50.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldB50);
        }

        public RSWIFTMessageField FieldB50
        {
            get 
            {
                if (m_FieldB50 == null)
                    InitialiseFieldB50();
                return m_FieldB50; 
            }
            set 
            {
                if (m_FieldB50 == null)
                    InitialiseFieldB50();
                m_FieldB50 = value;
                RaisePropertyChanged(() => FieldB50);
            }
        }

        /// <summary>
        /// Runs three checks in order and stops at the first failure: format, then length, then
        /// whether an account with that number exists. The account lookup therefore runs only for a
        /// well-formed number of the right length.
        /// </summary>
        public string FieldB50AccountNumber
        {
            get { return m_FieldB50AccountNumber; }
            set
            {
                if (m_FieldB50 == null)
                    InitialiseFieldB50();
                m_FieldB50AccountNumber = value;

                // The format result is filed under "SenderAccountNumber", while the length and
                // existence results are filed under "FieldB50AccountNumber".
                if (checkForSWIFTFormatBool("SenderAccountNumber", FieldB50AccountNumber))
                    if (this.checkSenderAccountLength())
                        this.checkSenderAccountExists();
                RaisePropertyChanged(() => FieldB50AccountNumber);
            }
        }

        /// <summary>
        /// The BEI part of option A is validated as a SWIFT code.
        /// </summary>
        public string FieldB50BEI
        {
            get { return m_FieldB50BEI; }
            set
            {
                if (m_FieldB50 == null)
                    InitialiseFieldB50();
                m_FieldB50BEI = value;
                checkForSWIFTCode("FieldB50BEI", FieldB50BEI);
                RaisePropertyChanged(() => FieldB50BEI);
            }
        }

        public string FieldB50NameAndAddress
        {
            get { return m_FieldB50NameAndAddress; }
            set
            {
                if (m_FieldB50 == null)
                    InitialiseFieldB50();
                m_FieldB50NameAndAddress = value;
                checkForSWIFTFormat("FieldB50NameAndAddress", FieldB50NameAndAddress);

                RaisePropertyChanged(() => FieldB50NameAndAddress);
            }
        }

        /// <summary>
        /// Option A uses the BEI, so the name-and-address error is cleared.
        /// </summary>
        public bool IsFieldB50OptionAEnabled
        {
            get { return m_IsFieldB50OptionAEnabled; }
            set
            {
                m_IsFieldB50OptionAEnabled = value;
                
                if (value)
                {
                    this.FieldB50Option = RSWIFTOptions.A;
                    RemoveError("FieldB50NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldB50OptionAEnabled);
                RaisePropertyChanged(() => IsFieldB50BEIEnabled);
                RaisePropertyChanged(() => IsFieldB50NameAddressEnabled);
            }
        }

        /// <summary>
        /// Options F and K both use name and address instead of the BEI, so each clears the BEI
        /// error.
        /// </summary>
        public bool IsFieldB50OptionFEnabled
        {
            get { return m_IsFieldB50OptionFEnabled; }
            set
            {
                m_IsFieldB50OptionFEnabled = value;
                
                if (value)
                {
                    this.FieldB50Option = RSWIFTOptions.F;
                    RemoveError("FieldB50BEI");
                }
                RaisePropertyChanged(() => IsFieldB50OptionFEnabled);
                RaisePropertyChanged(() => IsFieldB50BEIEnabled);
                RaisePropertyChanged(() => IsFieldB50NameAddressEnabled);
            }
        }

        public bool IsFieldB50OptionKEnabled
        {
            get { return m_IsFieldB50OptionKEnabled; }
            set
            {
                m_IsFieldB50OptionKEnabled = value;
                if (value)
                {
                    this.FieldB50Option = RSWIFTOptions.K;
                    RemoveError("FieldB50BEI");
                }
                RaisePropertyChanged(() => IsFieldB50OptionKEnabled);
                RaisePropertyChanged(() => IsFieldB50BEIEnabled);
                RaisePropertyChanged(() => IsFieldB50NameAddressEnabled);
            }
        }

        /// <summary>
        /// The BEI box is editable only under option A. Field 50 has no account enable flag of its
        /// own.
        /// </summary>
        public bool IsFieldB50BEIEnabled
        {
            get { return IsFieldB50OptionAEnabled; }
        }
        /// <summary>
        /// Name and address are editable under F or K.
        /// </summary>
        public bool IsFieldB50NameAddressEnabled
        {
            get { return IsFieldB50OptionKEnabled || IsFieldB50OptionFEnabled; }
        }

        /// <summary>
        /// Same creation pattern for field 52 in sequence 2.
        /// </summary>
        private void InitialiseFieldB52()
        {
            this.m_FieldB52 = RSWIFTMessageField.CreateNewSWIFTMessageField("52", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 2);
            m_FieldB52.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldB52);
        }

        public RSWIFTMessageField FieldB52
        {
            get 
            {
                if (m_FieldB52 == null)
                    InitialiseFieldB52();
                return m_FieldB52; 
            }
            set 
            {
                if (m_FieldB52 == null)
                    InitialiseFieldB52();
                m_FieldB52 = value;
                RaisePropertyChanged(() => FieldB52);
            }
        }

        public string FieldB52AccountNumber
        {
            get { return m_FieldB52AccountNumber; }
            set
            {
                if (m_FieldB52 == null)
                    InitialiseFieldB52();
                m_FieldB52AccountNumber = value;
                checkForSWIFTFormat("FieldB52AccountNumber", FieldB52AccountNumber);
                RaisePropertyChanged(() => FieldB52AccountNumber);
            }
        }

        public string FieldB52SWIFT
        {
            get { return m_FieldB52SWIFT; }
            set
            {
                if (m_FieldB52 == null)
                    InitialiseFieldB52();
                
                m_FieldB52SWIFT = value;
                
                checkForSWIFTCode("FieldB52SWIFT", FieldB52SWIFT);
                
                RaisePropertyChanged(() => FieldB52SWIFT);
            }
        }

        public string FieldB52NameAndAddress
        {
            get { return m_FieldB52NameAndAddress; }
            set
            {
                if (m_FieldB52 == null)
                    InitialiseFieldB52();
                
                m_FieldB52NameAndAddress = value;
                
                checkForSWIFTFormat("FieldB52NameAndAddress", FieldB52NameAndAddress);
            
                RaisePropertyChanged(() => FieldB52NameAndAddress);
            }
        }

        /// <summary>
        /// Field 52 of the B group has the same option rules as the A-group field 52.
        /// </summary>
        public bool IsFieldB52OptionAEnabled
        {
            get { return m_IsFieldB52OptionAEnabled; }
            set
            {
                m_IsFieldB52OptionAEnabled = value;
                
                if (value)
                {
                    this.FieldB52Option = RSWIFTOptions.A;
                    RemoveError("FieldB52NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldB52OptionAEnabled);
                RaisePropertyChanged(() => IsFieldB52AccountEnabled);
                RaisePropertyChanged(() => IsFieldB52SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB52NameAddressEnabled);
            }
        }

        public bool IsFieldB52OptionDEnabled
        {
            get { return m_IsFieldB52OptionDEnabled; }
            set
            {
                m_IsFieldB52OptionDEnabled = value;
           
                if (value)
                {
                    this.FieldB52Option = RSWIFTOptions.D;

                    RemoveError("FieldB52AccountNumber");
                    RemoveError("FieldB52SWIFT");
                }
                RaisePropertyChanged(() => IsFieldB52OptionDEnabled);
                RaisePropertyChanged(() => IsFieldB52AccountEnabled);
                RaisePropertyChanged(() => IsFieldB52SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB52NameAddressEnabled);
            }
        }

        public bool IsFieldB52AccountEnabled
        {
            get { return this.IsFieldB52OptionAEnabled; }
        }
        public bool IsFieldB52SWIFTEnabled
        {
            get { return this.IsFieldB52OptionAEnabled; }
        }
        public bool IsFieldB52NameAddressEnabled
        {
            get { return this.IsFieldB52OptionDEnabled; }
        }

        /// <summary>
        /// Same creation pattern for field 56 in sequence 2.
        /// </summary>
        private void InitialiseFieldB56()
        {
            this.m_FieldB56 = RSWIFTMessageField.CreateNewSWIFTMessageField("56", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 2);
            m_FieldB56.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldB56);
        }

        public RSWIFTMessageField FieldB56
        {
            get 
            {
                if (m_FieldB56 == null)
                    InitialiseFieldB56();
                return m_FieldB56;
            }
            set 
            {
                if (m_FieldB56 == null)
                    InitialiseFieldB56();
                m_FieldB56 = value;
                RaisePropertyChanged(() => FieldB56);
            }
        }

        public string FieldB56AccountNumber
        {
            get { return m_FieldB56AccountNumber; }
            set
            {
                if (m_FieldB56 == null)
                    InitialiseFieldB56();
                m_FieldB56AccountNumber = value;
                checkForSWIFTFormat("FieldB56AccountNumber", FieldB56AccountNumber);

                RaisePropertyChanged(() => FieldB56AccountNumber);
            }
        }

        public string FieldB56SWIFT
        {
            get { return m_FieldB56SWIFT; }
            set
            {
                if (m_FieldB56 == null)
                    InitialiseFieldB56();
                
                m_FieldB56SWIFT = value;
                
                checkForSWIFTCode("FieldB56SWIFT", FieldB56SWIFT);
               
                RaisePropertyChanged(() => FieldB56SWIFT);
            }
        }

        public string FieldB56NameAndAddress
        {
            get { return m_FieldB56NameAndAddress; }
            set
            {
                if (m_FieldB56 == null)
                    InitialiseFieldB56(); 
                m_FieldB56NameAndAddress = value;
                
                checkForSWIFTFormat("FieldB56NameAndAddress", FieldB56NameAndAddress);
              
                RaisePropertyChanged(() => FieldB56NameAndAddress);
            }
        }

        public string FieldB56ClearingSystem
        {
            get { return m_FieldB56ClearingSystem; }
            set
            {
                if (m_FieldB56 == null)
                    InitialiseFieldB56();
                
                m_FieldB56ClearingSystem = value;
            
                checkForSWIFTFormat("FieldB56ClearingSystem", FieldB56ClearingSystem);
                checkForClearingSystemCodeFormat("FieldB56ClearingSystem", "FieldB56ClearingSystemCode", FieldB56ClearingSystemCode, CurrentFieldB56ClearingSystem);
              
                RaisePropertyChanged(() => FieldB56ClearingSystem);
            }
        }

        /// <summary>
        /// Like the A-group list for field 56, this list drops the "PL" and "ZA" entries; the
        /// B-group list for field 57 keeps them.
        /// </summary>
        public RStandardCollection ClearingSystemsDictionaryFieldB56
        {
            get
            {
                if (m_ClearingSystemsDictionaryFieldB56 == null)
                {
                    m_ClearingSystemsDictionaryFieldB56 = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTClearingSystems);
                    m_ClearingSystemsDictionaryFieldB56.Remove(m_ClearingSystemsDictionaryFieldB56.FirstOrDefault(cur => cur.StringID == "PL"));
                    m_ClearingSystemsDictionaryFieldB56.Remove(m_ClearingSystemsDictionaryFieldB56.FirstOrDefault(cur => cur.StringID == "ZA"));
                }
                return m_ClearingSystemsDictionaryFieldB56;
            }
        }

        public RStandardCollectionItem CurrentFieldB56ClearingSystem
        {
            get
            {
                return ClearingSystemsDictionaryFieldB56.FirstOrDefault(cur => cur.StringID == FieldB56ClearingSystem) as RStandardCollectionItem;
            }
        }

        public string FieldB56ClearingSystemCode
        {
            get { return this.m_FieldB56ClearingSystemCode; }
            set
            {
                if (m_FieldB56 == null)
                    InitialiseFieldB56();
                
                this.m_FieldB56ClearingSystemCode = value;
                
                checkForSWIFTFormat("FieldB56ClearingSystemCode", FieldB56ClearingSystemCode);
                checkForClearingSystemCodeFormat("FieldB56ClearingSystem", "FieldB56ClearingSystemCode", FieldB56ClearingSystemCode, CurrentFieldB56ClearingSystem);
                
                RaisePropertyChanged(() => FieldB56ClearingSystemCode);
            }
        }

        /// <summary>
        /// Option rules match the A-group field 56: A clears the name-and-address and
        /// clearing-system errors.
        /// </summary>
        public bool IsFieldB56OptionAEnabled
        {
            get { return m_IsFieldB56OptionAEnabled; }
            set
            {
                m_IsFieldB56OptionAEnabled = value;
                if (value)
                {
                    this.FieldB56Option = RSWIFTOptions.A;

                    RemoveError("FieldB56NameAndAddress");
                    RemoveError("FieldB56ClearingSystem");
                    RemoveError("FieldB56ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldB56OptionAEnabled);
                RaisePropertyChanged(() => IsFieldB56AccountEnabled);
                RaisePropertyChanged(() => IsFieldB56SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB56NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldB56ClearingSystemCodeEnabled);
            }
        }

        /// <summary>
        /// Option C clears the account, SWIFT and name-and-address errors.
        /// </summary>
        public bool IsFieldB56OptionCEnabled
        {
            get { return m_IsFieldB56OptionCEnabled; }
            set
            {
                m_IsFieldB56OptionCEnabled = value;
                if (value)
                {
                    this.FieldB56Option = RSWIFTOptions.C;

                    RemoveError("FieldB56NameAndAddress");
                    RemoveError("FieldB56AccountNumber");
                    RemoveError("FieldB56SWIFT");
                }
                RaisePropertyChanged(() => IsFieldB56OptionCEnabled);
                RaisePropertyChanged(() => IsFieldB56AccountEnabled);
                RaisePropertyChanged(() => IsFieldB56SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB56NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldB56ClearingSystemCodeEnabled);
            }
        }

        public bool IsFieldB56OptionDEnabled
        {
            get { return m_IsFieldB56OptionDEnabled; }
            set
            {
                m_IsFieldB56OptionDEnabled = value;
                if (value)
                {
                    this.FieldB56Option = RSWIFTOptions.D;
                   
                    RemoveError("FieldB56AccountNumber");
                    RemoveError("FieldB56SWIFT");

                    RemoveError("FieldB56ClearingSystem");
                    RemoveError("FieldB56ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldB56OptionDEnabled);
                RaisePropertyChanged(() => IsFieldB56AccountEnabled);
                RaisePropertyChanged(() => IsFieldB56SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB56NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldB56ClearingSystemCodeEnabled);
            }
        }

        public bool IsFieldB56AccountEnabled
        {
            get { return this.IsFieldB56OptionAEnabled; }
        }
        public bool IsFieldB56SWIFTEnabled
        {
            get { return this.IsFieldB56OptionAEnabled; }
        }
        public bool IsFieldB56NameAddressEnabled
        {
            get { return this.IsFieldB56OptionDEnabled; }
        }
        public bool IsFieldB56ClearingSystemCodeEnabled
        {
            get { return this.IsFieldB56OptionCEnabled; }
        }

        /// <summary>
        /// Same creation pattern for field 57 in sequence 2.
        /// </summary>
        private void InitialiseFieldB57()
        {
            this.m_FieldB57 = RSWIFTMessageField.CreateNewSWIFTMessageField("57", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 2);
            m_FieldB57.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldB57);
        }

        public RSWIFTMessageField FieldB57
        {
            get 
            {
                if (m_FieldB57 == null)
                    InitialiseFieldB57();
                return m_FieldB57; 
            }
            set 
            {
                if (m_FieldB57 == null)
                    InitialiseFieldB57();
                m_FieldB57 = value;
                RaisePropertyChanged(() => FieldB57);
            }
        }

        public string FieldB57AccountNumber
        {
            get { return m_FieldB57AccountNumber; }
            set
            {
                if (m_FieldB57 == null)
                    InitialiseFieldB57();
                m_FieldB57AccountNumber = value;
                checkForSWIFTFormat("FieldB57AccountNumber", FieldB57AccountNumber);

                RaisePropertyChanged(() => FieldB57AccountNumber);
            }
        }

        public string FieldB57SWIFT
        {
            get { return m_FieldB57SWIFT; }
            set
            {
                if (m_FieldB57 == null)
                    InitialiseFieldB57();
                
                m_FieldB57SWIFT = value;

                checkForSWIFTCode("FieldB57SWIFT", FieldB57SWIFT);

                RaisePropertyChanged(() => FieldB57SWIFT);
            }
        }

        public string FieldB57NameAndAddress
        {
            get { return m_FieldB57NameAndAddress; }
            set
            {
                if (m_FieldB57 == null)
                    InitialiseFieldB57();
                
                m_FieldB57NameAndAddress = value;
                
                checkForSWIFTFormat("FieldB57NameAndAddress", FieldB57NameAndAddress);
                
                RaisePropertyChanged(() => FieldB57NameAndAddress);
            }
        }

        public string FieldB57ClearingSystem
        {
            get { return m_FieldB57ClearingSystem; }
            set
            {
                if (m_FieldB57 == null)
                    InitialiseFieldB57();
                
                m_FieldB57ClearingSystem = value;
                
                checkForSWIFTFormat("FieldB57ClearingSystem", FieldB57ClearingSystem);
                checkForClearingSystemCodeFormat("FieldB57ClearingSystem", "FieldB57ClearingSystemCode", FieldB57ClearingSystemCode, CurrentFieldB57ClearingSystem);
               
                RaisePropertyChanged(() => FieldB57ClearingSystem);
            }
        }

        /// <summary>
        /// Full clearing-system list, as for field 57 in the A group.
        /// </summary>
        public RStandardCollection ClearingSystemsDictionaryFieldB57
        {
            get
            {
                if (m_ClearingSystemsDictionaryFieldB57 == null)
                {
                    m_ClearingSystemsDictionaryFieldB57 = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTClearingSystems);
                }
                return m_ClearingSystemsDictionaryFieldB57;
            }
        }

        public RStandardCollectionItem CurrentFieldB57ClearingSystem
        {
            get
            {
                return ClearingSystemsDictionaryFieldB57.FirstOrDefault(cur => cur.StringID == FieldB57ClearingSystem) as RStandardCollectionItem;
            }
        }

        public string FieldB57ClearingSystemCode
        {
            get { return this.m_FieldB57ClearingSystemCode; }
            set
            {
                if (m_FieldB57 == null)
                    InitialiseFieldB57();
                
                this.m_FieldB57ClearingSystemCode = value;
                
                checkForSWIFTFormat("FieldB57ClearingSystemCode", FieldB57ClearingSystemCode);
                checkForClearingSystemCodeFormat("FieldB57ClearingSystem", "FieldB57ClearingSystemCode", FieldB57ClearingSystemCode, CurrentFieldB57ClearingSystem);
                
                RaisePropertyChanged(() => FieldB57ClearingSystemCode);
            }
        }

        /// <summary>
        /// Option rules match the A-group field 57.
        /// </summary>
        public bool IsFieldB57OptionAEnabled
        {
            get { return m_IsFieldB57OptionAEnabled; }
            set
            {
                m_IsFieldB57OptionAEnabled = value;
                if (value)
                {
                    this.FieldB57Option = RSWIFTOptions.A;

                    RemoveError("FieldB57NameAndAddress");
                    RemoveError("FieldB57ClearingSystem");
                    RemoveError("FieldB57ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldB57OptionAEnabled);
                RaisePropertyChanged(() => IsFieldB57AccountEnabled);
                RaisePropertyChanged(() => IsFieldB57SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB57NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldB57ClearingSystemCodeEnabled);
            }
        }

        public bool IsFieldB57OptionBEnabled
        {
            get { return m_IsFieldB57OptionBEnabled; }
            set
            {
                m_IsFieldB57OptionBEnabled = value;
                if (value)
                {
                    this.FieldB57Option = RSWIFTOptions.B;

                    RemoveError("FieldB57SWIFT");
                    RemoveError("FieldB57NameAndAddress");
                    RemoveError("FieldB57ClearingSystem");
                    RemoveError("FieldB57ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldB57OptionBEnabled);
                RaisePropertyChanged(() => IsFieldB57AccountEnabled);
                RaisePropertyChanged(() => IsFieldB57SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB57NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldB57ClearingSystemCodeEnabled);
            }
        }

        public bool IsFieldB57OptionCEnabled
        {
            get { return m_IsFieldB57OptionCEnabled; }
            set
            {
                m_IsFieldB57OptionCEnabled = value;
                if (value)
                {
                    this.FieldB57Option = RSWIFTOptions.C;

                    RemoveError("FieldB57AccountNumber");
                    RemoveError("FieldB57SWIFT");
                    RemoveError("FieldB57NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldB57OptionCEnabled);
                RaisePropertyChanged(() => IsFieldB57AccountEnabled);
                RaisePropertyChanged(() => IsFieldB57SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB57NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldB57ClearingSystemCodeEnabled);
            }
        }

        public bool IsFieldB57OptionDEnabled
        {
            get { return m_IsFieldB57OptionDEnabled; }
            set
            {
                m_IsFieldB57OptionDEnabled = value;

                if (value)
                {
                    this.FieldB57Option = RSWIFTOptions.D;

                    RemoveError("FieldB57AccountNumber");
                    RemoveError("FieldB57SWIFT");

                    RemoveError("FieldB57ClearingSystem");
                    RemoveError("FieldB57ClearingSystemCode");
                }
                RaisePropertyChanged(() => IsFieldB57OptionDEnabled);
                RaisePropertyChanged(() => IsFieldB57AccountEnabled);
                RaisePropertyChanged(() => IsFieldB57SWIFTEnabled);
                RaisePropertyChanged(() => IsFieldB57NameAddressEnabled);
                RaisePropertyChanged(() => IsFieldB57ClearingSystemCodeEnabled);
            }
        }

        public bool IsFieldB57AccountEnabled
        {
            get { return this.IsFieldB57OptionAEnabled || this.IsFieldB57OptionBEnabled; }
        }
        public bool IsFieldB57SWIFTEnabled
        {
            get { return this.IsFieldB57OptionAEnabled; }
        }
        public bool IsFieldB57NameAddressEnabled
        {
            get { return this.IsFieldB57OptionDEnabled; }
        }
        public bool IsFieldB57ClearingSystemCodeEnabled
        {
            get { return this.IsFieldB57OptionCEnabled; }
        }

        /// <summary>
        /// Same creation pattern for field 59 in sequence 2, defaulting to option A.
        /// </summary>
        private void InitialiseFieldB59()
        {
            this.m_FieldB59 = RSWIFTMessageField.CreateNewSWIFTMessageField("59", RSWIFTOptions.A, "", "MT202", m_CurrentMessageID, this.ScriptState, 2);
            m_FieldB59.New = true;
            CurrentMessage.FieldsCollection.AddWithOrder(m_FieldB59);
        }

        public RSWIFTMessageField FieldB59
        {
            get 
            {
                if (m_FieldB59 == null)
                    InitialiseFieldB59();
                return m_FieldB59; 
            }
            set 
            {
                if (m_FieldB59 == null)
                    InitialiseFieldB59();
                m_FieldB59 = value;
                RaisePropertyChanged(() => FieldB59);
            }
        }

        /// <summary>
        /// Unlike the other account setters, this one also rejects an empty value.
        /// </summary>
        public string FieldB59AccountNumber
        {
            get { return m_FieldB59AccountNumber; }
            set
            {
                if (m_FieldB59 == null)
                    InitialiseFieldB59();
                m_FieldB59AccountNumber = value;

                // The second argument is the label used in the error text; the first is the key
                // the error is filed under.
                checkForNotEmptyAndSWIFTFormat("FieldB59AccountNumber", "Номер счета бенефициара", FieldB59AccountNumber);

                RaisePropertyChanged(() => FieldB59AccountNumber);
            }
        }

        public string FieldB59BEI
        {
            get { return m_FieldB59BEI; }
            set
            {
                if (m_FieldB59 == null)
                    InitialiseFieldB59();
                m_FieldB59BEI = value;
                checkForSWIFTCode("FieldB59BEI", FieldB59BEI);
                RaisePropertyChanged(() => FieldB59BEI);
            }
        }

        public string FieldB59NameAndAddress
        {
            get { return m_FieldB59NameAndAddress; }
            set
            {
                if (m_FieldB59 == null)
                    InitialiseFieldB59();
                m_FieldB59NameAndAddress = value;
                checkForSWIFTFormat("FieldB59NameAndAddress", FieldB59NameAndAddress);

                RaisePropertyChanged(() => FieldB59NameAndAddress);
            }
        }

        /// <summary>
        /// Option A uses account and BEI, so the name-and-address error is cleared.
        /// </summary>
        public bool IsFieldB59OptionAEnabled
        {
            get { return m_IsFieldB59OptionAEnabled; }
            set
            {
                m_IsFieldB59OptionAEnabled = value;
                if (value)
                {
                    this.FieldB59Option = RSWIFTOptions.A;
                    RemoveError("FieldB59NameAndAddress");
                }
                RaisePropertyChanged(() => IsFieldB59OptionAEnabled);
                RaisePropertyChanged(() => IsFieldB59AccountEnabled);
                RaisePropertyChanged(() => IsFieldB59BEIEnabled);
                RaisePropertyChanged(() => IsFieldB59NameAddressEnabled);
            }
        }

        /// <summary>
        /// The no-letter variant writes RSWIFTOptions.No as the option and clears the BEI error.
        /// </summary>
        public bool IsFieldB59NoOptionEnabled
        {
            get { return m_IsFieldB59NoOptionEnabled; }
            set
            {
                m_IsFieldB59NoOptionEnabled = value;
                if (value)
                {
                    this.FieldB59Option = RSWIFTOptions.No;
                    RemoveError("FieldB59BEI");
                }
                RaisePropertyChanged(() => IsFieldB59NoOptionEnabled);
                RaisePropertyChanged(() => IsFieldB59AccountEnabled);
                RaisePropertyChanged(() => IsFieldB59BEIEnabled);
                RaisePropertyChanged(() => IsFieldB59NameAddressEnabled);
            }
        }

        /// <summary>
        /// The account is editable under either variant; the BEI only under A; name and address
        /// only under the no-letter variant.
        /// </summary>
        public bool IsFieldB59AccountEnabled
        {
            get { return this.IsFieldB59OptionAEnabled || this.IsFieldB59NoOptionEnabled; }
        }
        public bool IsFieldB59BEIEnabled
        {
            get { return this.IsFieldB59OptionAEnabled; }
        }
        public bool IsFieldB59NameAddressEnabled
        {
            get { return this.IsFieldB59NoOptionEnabled; }
        }

        /// <summary>
        /// Same create-then-replace setter as FieldA20. The getter returns null when the message
        /// has no field 70.
        /// </summary>
        public RSWIFTMessageField FieldB70
        {
            get 
            {
                return m_FieldB70; 
            }
            set 
            {
                if (m_FieldB70 == null)
                {
                    m_FieldB70 = RSWIFTMessageField.CreateNewSWIFTMessageField("70", string.Empty, string.Empty, "MT202", this.m_CurrentMessageID, this.ScriptState, 2);
                    m_FieldB70.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldB70);
                }
                this.m_FieldB70 = value;
                
                RaisePropertyChanged(() => FieldB70);
            }
        }

        /// <summary>
        /// Reads and writes the field's Value directly, with no buffer, and validates the stored
        /// text under this property's name.
        /// </summary>
        public string FieldB70Value
        {
            get
            {
                return FieldB70.Value;
            }
            set
            {
                FieldB70.Value = value;
                checkForSWIFTFormat("FieldB70Value", FieldB70Value);

                RaisePropertyChanged(() => FieldB70Value);
            }
        }

        /// <summary>
        /// B-group field 72. InitializeProperties creates it when missing, so the getter's plain
        /// return is non-null after load.
        /// </summary>
        public RSWIFTMessageField FieldB72
        {
            get 
            {
                return m_FieldB72; 
            }
            set 
            {
                if (m_FieldB72 == null)
                {
                    m_FieldB72 = RSWIFTMessageField.CreateNewSWIFTMessageField("72", string.Empty, string.Empty, "MT202", this.m_CurrentMessageID, this.ScriptState, 2);
                    m_FieldB72.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldB72);
                }
                this.m_FieldB72 = value;

                RaisePropertyChanged(() => FieldB72);
            }
        }

        /// <summary>
        /// Same joining rule as getFieldA72Text, over the B-group list.
        /// </summary>
        private string getFieldB72Text()
        {
            var text = string.Empty;

            foreach (var instr in this.AdditionalBankInstructionsB)
            {
                text += instr.GetAdditionalInstructionText();
                if (this.AdditionalBankInstructionsB.Last() != instr)
                    text += "\n";
            }
            return text;
        }

        /// <summary>
        /// B-group copy of the purpose property; every edit rebuilds the text of field 72 in
        /// sequence 2.
        /// </summary>
        public RSWIFTAdditionalInstructionsPurposes CurrentAdditionalInstructionsPurposeB
        {
            get
            {
                return transformFromAdditionalInstructionCodeString(this.CurrentAdditionalBankInstructionB.Code);
            }
            set
            {
                this.CurrentAdditionalBankInstructionB.Code = transformToAdditionalInstructionCodeString(value);
                this.FieldB72.Value = getFieldB72Text();
                this.RaisePropertyChanged(() => CurrentAdditionalInstructionsPurposeB);
            }
        }

        /// <summary>
        /// B-group copy of the instruction-text property.
        /// </summary>
        public string CurrentAdditionalInstructionTextB
        {
            get
            {
                return this.CurrentAdditionalBankInstructionB.Text;
            }
            set
            {
                this.CurrentAdditionalBankInstructionB.Text = value;
                this.FieldB72.Value = getFieldB72Text();

                checkForSWIFTFormat("CurrentAdditionalInstructionTextB", CurrentAdditionalInstructionTextB);

                this.RaisePropertyChanged(() => CurrentAdditionalInstructionTextB);
            }
        }

        /// <summary>
        /// Created empty on first read and filled from field 72 of sequence 2 at load.
        /// </summary>
        public ObservableCollection<RSWIFTBankAdditionalInstruction> AdditionalBankInstructionsB
        {
            get
            {
                if (this.m_AdditionalBankInstructionsB == null)
                    this.m_AdditionalBankInstructionsB = new ObservableCollection<RSWIFTBankAdditionalInstruction>();
                return this.m_AdditionalBankInstructionsB;
            }
            set
            {
                this.m_AdditionalBankInstructionsB = value;
                this.RaisePropertyChanged(() => AdditionalBankInstructionsB);
            }
        }

        /// <summary>
        /// Same lazy creation and change notifications as the A-group selection.
        /// </summary>
        public RSWIFTBankAdditionalInstruction CurrentAdditionalBankInstructionB
        {
            get
            {
                if (this.m_CurrentAdditionalBankInstructionB == null)
                    this.m_CurrentAdditionalBankInstructionB = new RSWIFTBankAdditionalInstruction();
                return this.m_CurrentAdditionalBankInstructionB;
            }
            set
            {
                this.m_CurrentAdditionalBankInstructionB = value;
                this.RaisePropertyChanged(() => CurrentAdditionalInstructionsPurposeB);
                this.RaisePropertyChanged(() => CurrentAdditionalInstructionTextB);
                this.RaisePropertyChanged(() => CurrentAdditionalBankInstructionB);
            }
        }

        /// <summary>
        /// Unlike FieldA32, this getter creates a default "RUR0" field when missing, so the derived
        /// 33B properties always find a field.
        /// </summary>
        public RSWIFTMessageField FieldB33
        {
            get 
            {
                if (m_FieldB33 == null)
                {
                    m_FieldB33 = RSWIFTMessageField.CreateNewSWIFTMessageField("33", "B", "RUR0", "MT202", this.m_CurrentMessageID, this.ScriptState, 2);
                    m_FieldB33.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldB33);
                }
                return m_FieldB33; 
            }
            set 
            {
                if (m_FieldB33 == null)
                {
                    m_FieldB33 = RSWIFTMessageField.CreateNewSWIFTMessageField("33", "B", "RUR0", "MT202", this.m_CurrentMessageID, this.ScriptState, 2);
                    m_FieldB33.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldB33);
                }
                this.m_FieldB33 = value;

                RaisePropertyChanged(() => FieldB33);
            }
        }

        /// <summary>
        /// Returns the cached currency. The setter creates the default field when needed, then
        /// splices the currency into the stored value.
        /// </summary>
        public ICurrency FieldB33BCurrency
        {
            get
            {
                return m_FieldB33BCurrency;
            }
            set
            {
                if (m_FieldB33 == null)
                {
                    m_FieldB33 = RSWIFTMessageField.CreateNewSWIFTMessageField("33", "B", "RUR0", "MT202", this.m_CurrentMessageID, this.ScriptState, 2);
                    m_FieldB33.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldB33);
                }

                // Example: on the default "RUR0", a currency whose short name is USD gives "USD0".
                m_FieldB33BCurrency = value;
                // The first three characters are replaced by the currency's short name, and the
                // amount after them is kept. A null currency keeps the stored code.
                FieldB33.Value = (value != null ? value.ShortName : FieldB33.Value.Substring(0, 3)) + FieldB33.Value.Substring(3, FieldB33.Value.Length - 3);
                checkForSWIFTFormat("FieldB33BCurrency", FieldB33.Value);

                RaisePropertyChanged(() => FieldB33BCurrency);
            }
        }

        /// <summary>
        /// The getter returns the amount after the three currency characters. The setter keeps
        /// those three characters and appends the new amount as typed.
        /// </summary>
        public string FieldB33BSumm
        {
            get
            {
                if (FieldB33 == null || FieldB33.Value == null)
                    return string.Empty;

                // For the default "RUR0" this gives "0".
                return FieldB33.Value.Substring(3, FieldB33.Value.Length - 3);
            }
            set
            {
                if (m_FieldB33 == null)
                {
                    m_FieldB33 = RSWIFTMessageField.CreateNewSWIFTMessageField("33", "B", "RUR0", "MT202", this.m_CurrentMessageID, this.ScriptState, 2);
                    m_FieldB33.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldB33);
                }
                // Setting "250" on "USD0" gives "USD250".
                FieldB33.Value = FieldB33.Value.Substring(0, 3) + value;
                checkForSWIFTFormat("FieldB33BSumm", FieldB33.Value);

                RaisePropertyChanged(() => FieldB33BSumm);
            }
        }

        #endregion
        #region Общие поля
        /// <summary>
        /// Private system field for message priority, created on first use with the value "N".
        /// Merely reading IsSimplePriority or IsImmediatePriority is enough to create it and add it
        /// to the collection.
        /// </summary>
        private RSWIFTMessageField FieldPriority
        {
            get
            {
                if (this.m_FieldPriority == null)
                {
                    // The last argument casts RSWIFTMessageSystemFields.Priority to decimal; it
                    // identifies which system field this is.
                    this.m_FieldPriority = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("0", "HEADER_PRIORITY", "N", "MT103", this.m_CurrentMessageID, this.ScriptState, (decimal)RSWIFTMessageSystemFields.Priority);
                    m_FieldPriority.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldPriority);
                }
                return this.m_FieldPriority;
            }
            set
            {
                if (this.m_FieldPriority == null)
                {
                    this.m_FieldPriority = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("0", "HEADER_PRIORITY", "N", "MT103", this.m_CurrentMessageID, this.ScriptState, (decimal)RSWIFTMessageSystemFields.Priority);
                    m_FieldPriority.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldPriority);
                }
                this.m_FieldPriority = value;
                this.RaisePropertyChanged(() => FieldPriority);
            }
        }

        /// <summary>
        /// True when the priority is "N". Setting true writes "N"; setting false leaves the value
        /// as it is, so the value changes only through whichever priority property is set to true.
        /// </summary>
        public bool IsSimplePriority
        {
            get
            {
                return this.FieldPriority.Value == "N";
            }
            set
            {
                // Example: with the value "S", setting this to false keeps "S", and setting it to
                // true gives "N".
                this.FieldPriority.Value = value ? "N" : this.FieldPriority.Value;
                this.RaisePropertyChanged(() => IsSimplePriority);
            }
        }

        /// <summary>
        /// Mirror of IsSimplePriority for the value "S".
        /// </summary>
        public bool IsImmediatePriority
        {
            get
            {
                return this.FieldPriority.Value == "S";
            }
            set
            {
                this.FieldPriority.Value = value ? "S" : this.FieldPriority.Value;
                this.RaisePropertyChanged(() => IsImmediatePriority);
            }
        }

        /// <summary>
        /// Private system field for the MUR, created on first use with the current field 21 value
        /// as its default. After creation it no longer follows field 21.
        /// </summary>
        private RSWIFTMessageField FieldMUR
        {
            get
            {
                if (this.m_FieldMUR == null)
                {
                    // Reading FieldA21Value here needs field 21 to exist; the MUR is seeded from
                    // that reference.
                    m_FieldMUR = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("108", "<mur>", this.FieldA21Value, "MT202", this.m_CurrentMessageID, this.ScriptState, (decimal)RSWIFTMessageSystemFields.UMID);
                    m_FieldMUR.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldMUR);
                }
                return this.m_FieldMUR;
            }
            set
            {
                if (this.m_FieldMUR == null)
                {
                    m_FieldMUR = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("108", "<mur>", FieldA21Value, "MT202", this.m_CurrentMessageID, this.ScriptState, (decimal)RSWIFTMessageSystemFields.UMID);
                    m_FieldMUR.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldMUR);
                }
                this.m_FieldMUR = value;
                this.RaisePropertyChanged(() => FieldMUR);
            }
        }

        /// <summary>
        /// Reads and writes the MUR system field; an empty value queues the field for deletion at
        /// save.
        /// </summary>
        public string MUR
        {
            get
            {
                return this.FieldMUR.Value;
            }
            set
            {
                this.FieldMUR.Value = value;
                this.RaisePropertyChanged(() => MUR);
            }
        }

        /// <summary>
        /// Private system field for delivery monitoring, created on first use with the value "0".
        /// </summary>
        private RSWIFTMessageField FieldDeliveryControl
        {
            get
            {
                if (this.m_FieldDeliveryControl == null)
                {
                    // The default "0" means neither notification is requested, and
                    // formValuesForFields queues a field holding "0" for deletion.
                    m_FieldDeliveryControl = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("105", "<delivery-monitoring>", "0", "MT103", this.m_CurrentMessageID, this.ScriptState, (decimal)RSWIFTMessageSystemFields.DeliveryMonitoring);
                    m_FieldDeliveryControl.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldDeliveryControl);
                }
                return this.m_FieldDeliveryControl;
            }
            set
            {
                if (this.m_FieldDeliveryControl == null)
                {
                    m_FieldDeliveryControl = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("105", "<delivery-monitoring>", "0", "MT103", this.m_CurrentMessageID, this.ScriptState, (decimal)RSWIFTMessageSystemFields.DeliveryMonitoring);
                    m_FieldDeliveryControl.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(this.m_FieldDeliveryControl);
                }
                this.m_FieldDeliveryControl = value;

                this.RaisePropertyChanged(() => FieldDeliveryControl);
            }
        }

        /// <summary>
        /// The value encodes two flags as one digit: "1" is delivered only, "2" not delivered only,
        /// "3" both and "0" neither. Each setter reads the other flag and writes the combined
        /// digit. From "2", setting this to true gives "3", and setting it back to false gives "2"
        /// again.
        /// </summary>
        public bool IsDeliveredMessageEnabled
        {
            get
            {
                return this.FieldDeliveryControl.Value == "1" || this.FieldDeliveryControl.Value == "3";
            }
            set
            {
                if (value && IsNotDeliveredMessageEnabled)
                {
                    FieldDeliveryControl.Value = "3";
                    return;
                }
                if (!value && IsNotDeliveredMessageEnabled)
                {
                    FieldDeliveryControl.Value = "2";
                    return;
                }
                if (value && !IsNotDeliveredMessageEnabled)
                {
                    FieldDeliveryControl.Value = "1";
                    return;
                }
                FieldDeliveryControl.Value = "0";
            }
        }

        /// <summary>
        /// Mirror of IsDeliveredMessageEnabled. From "1", setting this to true gives "3"; from "3",
        /// setting it to false gives "1".
        /// </summary>
        public bool IsNotDeliveredMessageEnabled
        {
            get
            {
                return this.FieldDeliveryControl.Value == "2" || this.FieldDeliveryControl.Value == "3";
            }
            set
            {
                if (value && IsDeliveredMessageEnabled)
                {
                    FieldDeliveryControl.Value = "3";
                    return;
                }
                if (!value && IsDeliveredMessageEnabled)
                {
                    FieldDeliveryControl.Value = "1";
                    return;
                }
                if (value && !IsDeliveredMessageEnabled)
                {
                    FieldDeliveryControl.Value = "2";
                    return;
                }
                FieldDeliveryControl.Value = "0";
            }
        }
        #endregion
        #endregion

        #region Options extensions
        /// <summary>
        /// Converts between the field's option string and RSWIFTOptions. GetEnum is an
        /// extension-style call, and the (-1) cast only supplies a value to call it on. Reading or
        /// writing touches FieldA52, which creates the field when missing.
        /// </summary>
        public RSWIFTOptions FieldA52Option
        {
            get
            {
                // The result is whatever GetEnum makes of the stored option string.
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldA52.Option);
            }
            set
            {
                this.FieldA52.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldA52Option);
            }
        }

        public RSWIFTOptions FieldA53Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldA53.Option);
            }
            set
            {
                this.FieldA53.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldA53Option);
            }
        }

        public RSWIFTOptions FieldA54Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldA54.Option);
            }
            set
            {
                this.FieldA54.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldA54Option);
            }
        }

        public RSWIFTOptions FieldA56Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldA56.Option);
            }
            set
            {
                this.FieldA56.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldA56Option);
            }
        }

        public RSWIFTOptions FieldA57Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldA57.Option);
            }
            set
            {
                this.FieldA57.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldA57Option);
            }
        }

        public RSWIFTOptions FieldA58Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldA58.Option);
            }
            set
            {
                this.FieldA58.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldA58Option);
            }
        }


        /// <summary>
        /// The B-group option properties follow the same conversion as the A-group ones.
        /// </summary>
        public RSWIFTOptions FieldB50Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldB50.Option);
            }
            set
            {
                this.FieldB50.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldB50Option);
            }
        }

        public RSWIFTOptions FieldB52Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldB52.Option);
            }
            set
            {
                this.FieldB52.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldB52Option);
            }
        }

        public RSWIFTOptions FieldB56Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldB56.Option);
            }
            set
            {
                this.FieldB56.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldB56Option);
            }
        }

        public RSWIFTOptions FieldB57Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldB57.Option);
            }
            set
            {
                this.FieldB57.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldB57Option);
            }
        }

        /// <summary>
        /// For field 59, the no-letter variant is RSWIFTOptions.No, stored as whatever ToStr gives
        /// for it.
        /// </summary>
        public RSWIFTOptions FieldB59Option
        {
            get
            {
                return ((RSWIFTOptions)(-1)).GetEnum(this.FieldB59.Option);
            }
            set
            {
                this.FieldB59.Option = ((RSWIFTOptions)(value)).ToStr();
                this.RaisePropertyChanged(() => FieldB59Option);
            }
        }
        #endregion

        #region Check for unblocking by phase's step
        /// <summary>
        /// Each field's input is unlocked when its State is non-zero. The party-field getters
        /// create a missing field, while FieldA20, A21, A13C, A32, A72, B70 and B72 return their
        /// cached references as they are.
        /// </summary>
        public bool IsFieldA20NotBlocked
        {
            get
            {
                // A State of 0 marks the field as locked for this phase step.
                return FieldA20.State != 0; 
            }
        }
        public bool IsFieldA21NotBlocked
        {
            get
            {
                return FieldA21.State != 0;

            }
        }
        public bool IsFieldA13CNotBlocked
        {
            get
            {
                return FieldA13C.State != 0;

            }
        }
        public bool IsFieldA32ANotBlocked
        {
            get
            {
                return FieldA32.State != 0;

            }
        }
        public bool IsFieldA52NotBlocked
        {
            get
            {
                return FieldA52.State != 0;

            }
        }
        public bool IsFieldA53NotBlocked
        {
            get
            {
                return FieldA53.State != 0;

            }
        }
        public bool IsFieldA54NotBlocked
        {
            get
            {
                return FieldA54.State != 0;

            }
        }
        public bool IsFieldA56NotBlocked
        {
            get
            {
                return FieldA56.State != 0;

            }
        }
        public bool IsFieldA57NotBlocked
        {
            get
            {
                return FieldA57.State != 0;

            }
        }
        public bool IsFieldA58NotBlocked
        {
            get
            {
                return FieldA58.State != 0;

            }
        }
        public bool IsFieldA72NotBlocked
        {
            get
            {
                return FieldA72.State != 0;

            }
        }
        public bool IsFieldB50NotBlocked
        {
            get
            {
                return FieldB50.State != 0;

            }
        }
        public bool IsFieldB52NotBlocked
        {
            get
            {
                return FieldB52.State != 0;

            }
        }
        public bool IsFieldB56NotBlocked
        {
            get
            {
                return FieldB56.State != 0;

            }
        }
        public bool IsFieldB57NotBlocked
        {
            get
            {
                return FieldB57.State != 0;

            }
        }
        public bool IsFieldB59NotBlocked
        {
            get
            {
                return FieldB59.State != 0;

            }
        }
        public bool IsFieldB70NotBlocked
        {
            get
            {
                return FieldB70.State != 0;

            }
        }
        public bool IsFieldB72NotBlocked
        {
            get
            {
                return FieldB72.State != 0;

            }
        }
        public bool IsFieldB33NotBlocked
        {
            get
            {
                return FieldB33.State != 0;

            }
        }
        #endregion
        
        #region Extra
        /// <summary>
        /// Format hint for the field in focus; it is stored and raised without any further
        /// processing.
        /// </summary>
        public string CurrentFieldFormat
        {
            get
            {
                return m_CurrentFieldFormat;
            }
            set
            {
                m_CurrentFieldFormat = value;
                RaisePropertyChanged(() => CurrentFieldFormat);
            }
        }

        /// <summary>
        /// Body text built by reformSWIFTMessageBodyText. It is cleared at the start of each reform
        /// or save run, so a failed run leaves it empty.
        /// </summary>
        public string MessageText
        {
            get
            {
                return m_MessageText;
            }
            set
            {
                m_MessageText = value;
                RaisePropertyChanged(() => MessageText);
            }
        }

        /// <summary>
        /// False only in view mode 4; modes 0 and 1 allow edits.
        /// </summary>
        public bool IsNotViewMode
        {
            get
            {
                return m_DecWorkMode != 4;
            }
        }
        #endregion
        
        #region Commands
        /// <summary>
        /// Each command getter returns a new RDelegateCommand wrapping a private method; only an
        /// action is passed, with no condition on when it may run.
        /// </summary>
        public ICommand AddAdditionalInstructionACommand
        {
            get
            {
                return new RDelegateCommand(()=> addAdditionalInstructionA());
            }
        }

        public ICommand DeleteAdditionalInstructionACommand
        {
            get
            {
                return new RDelegateCommand(()=> deleteAdditionalInstructionA());
            }
        }

        public ICommand AddAdditionalInstructionBCommand
        {
            get
            {
                return new RDelegateCommand(()=> addAdditionalInstructionB());
            }
        }

        public ICommand DeleteAdditionalInstructionBCommand
        {
            get
            {
                return new RDelegateCommand(() => deleteAdditionalInstructionB());
            }
        }

        /// <summary>
        /// Runs the reform path, which saves and validates inside a transaction and then rolls it
        /// back, leaving only MessageText filled.
        /// </summary>
        public ICommand ReformSWIFTMessageBodyCommand
        {
            get
            {
                return new RDelegateCommand(() => getSWIFTMessageBodyText());
            }
        }

        /// <summary>
        /// Runs the save path, which commits and closes the form.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new RDelegateCommand(() => save());
            }
        }

        /// <summary>
        /// Goes through the override of OnCloseCommand, so exiting in mode 0 deletes the message
        /// created at start.
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                return new RDelegateCommand(() => closeForm());
            }
        }
        #endregion

        #region Methods
        #region Add/Delete additional instructions

        /// <summary>
        /// Appends the selected instruction to the A-group list and rebuilds field 72.
        /// </summary>
        private void addAdditionalInstructionA()
        {
            // If the selected instruction is already listed, a new empty one is selected first, so
            // each add appends a distinct object. Otherwise the selected instruction, possibly
            // already edited, is itself appended.
            if (this.AdditionalBankInstructionsA.Contains(this.CurrentAdditionalBankInstructionA))
                this.CurrentAdditionalBankInstructionA = new RSWIFTBankAdditionalInstruction(string.Empty, string.Empty);
            // The list change raises CollectionChanged on its own; the selection setter above has
            // already refreshed the editors.
            this.AdditionalBankInstructionsA.Add(this.CurrentAdditionalBankInstructionA);

            // Field 72 is rebuilt after the add so the new entry's text is included.
            this.FieldA72.Value = getFieldA72Text();
        }

        private void deleteAdditionalInstructionA()
        {
            if (CurrentAdditionalBankInstructionB != null)
            {
                // Removes the selected instruction, then selects the first remaining one, or null
                // when the list is empty; a later read of the selection then creates a new empty
                // instruction.
                AdditionalBankInstructionsA.Remove(CurrentAdditionalBankInstructionA);
                // Assigned through the property, so the purpose and text editors refresh to the
                // new selection.
                CurrentAdditionalBankInstructionA = AdditionalBankInstructionsA.Count > 0 ? AdditionalBankInstructionsA[0] : null;

                this.FieldA72.Value = getFieldA72Text();
            }
        }

        /// <summary>
        /// Same add rule as addAdditionalInstructionA, for the B-group list and field 72 in
        /// sequence 2.
        /// </summary>
        private void addAdditionalInstructionB()
        {
            if (this.AdditionalBankInstructionsB.Contains(this.CurrentAdditionalBankInstructionB))
                this.CurrentAdditionalBankInstructionB = new RSWIFTBankAdditionalInstruction(string.Empty, string.Empty);
            this.AdditionalBankInstructionsB.Add(this.CurrentAdditionalBankInstructionB);

            this.FieldB72.Value = getFieldB72Text();
        }

        private void deleteAdditionalInstructionB()
        {
            if (CurrentAdditionalBankInstructionB != null)
            {
                // Removes the selected B instruction, selects the first remaining one or null, and
                // rebuilds the B-group field 72.
                AdditionalBankInstructionsB.Remove(CurrentAdditionalBankInstructionB);
                this.CurrentAdditionalBankInstructionB = AdditionalBankInstructionsB.Count > 0 ? AdditionalBankInstructionsB[0] : null;

                this.FieldB72.Value = getFieldB72Text();
            }
        }
        #endregion

        #region Additional checking methods
        /// <summary>
        /// Counts characters after removing every '/', so "/" followed by 20 digits passes and 19
        /// digits fail. The error is filed under FieldB50AccountNumber, and the result tells the
        /// caller whether to go on to the existence lookup.
        /// </summary>
        private bool checkSenderAccountLength()
        {
            bool isCheckPassed = false;

            // The required length is exactly 20 characters once the slashes are removed.
            if (FieldB50AccountNumber.Replace("/", "").Length != 20)
                AddError("FieldB50AccountNumber", "Некорректная длина расчетного счета перевододателя");
            else
            {
                isCheckPassed = true;
                RemoveError("FieldB50AccountNumber");
            }
            return isCheckPassed;
        }

        /// <summary>
        /// Looks up the account by the slash-free number. It runs only after the length check has
        /// passed and cleared the same key, so its result decides the final error on that box.
        /// </summary>
        private void checkSenderAccountExists()
        {
            // Uses the same slash-stripped form as the length check.
            RAccount sendAcc = RAccount.GetAccount(FieldB50AccountNumber.Replace("/", ""));

            if (sendAcc == null)
                AddError("FieldB50AccountNumber", "Счёт с таким номером не найден");
            else
                RemoveError("FieldB50AccountNumber");
        }
        
        /// <summary>
        /// Validates a clearing-system code against its system. The adapter is given the system
        /// item's ShortName, or an empty string when no system matched, and yields
        /// POSIXRegExpString, which is used as a regular expression.
        /// </summary>
        protected void checkForClearingSystemCodeFormat(string systemFieldName, string systemCodeFieldName, string clearingSystemCodeIn, RStandardCollectionItem clearingSystem)
        {
            // A null system becomes an empty string, so no pattern is built from it.
            var swiftRuleAdapter = new RTransformSWIFTRegularExpressionToPOSIXAdapter(clearingSystem == null ? string.Empty : clearingSystem.ShortName);
            swiftRuleAdapter.Execute();

            // An empty pattern is the only sign of an unknown system; both boxes then get the "not
            // found" error.
            if (!string.IsNullOrEmpty(swiftRuleAdapter.POSIXRegExpString))
            {
                RemoveError(systemFieldName);

                // A null code counts as a mismatch. The error text shows the system's name and the
                // pattern with its ^ and $ anchors stripped.
                if (clearingSystemCodeIn == null || !Regex.IsMatch(clearingSystemCodeIn, swiftRuleAdapter.POSIXRegExpString, RegexOptions.None))
                    AddError(systemCodeFieldName, "Несоотвествие формату кодов в клиринговой системе " + clearingSystem.Name + "(" + swiftRuleAdapter.POSIXRegExpString.Replace("^", "").Replace("$", "") + ")");

                else RemoveError(systemCodeFieldName);
            }
            else
            {
                // Both boxes get the same error text, so both are marked until a known system is
                // chosen.
                AddError(systemFieldName, "Не найдена клиринговая система");
                AddError(systemCodeFieldName, "Не найдена клиринговая система");
            }
        }

        /// <summary>
        /// Shared by save and reform. A save commits and closes the form; a reform rolls back and
        /// only shows the text. Validation runs first, and the method stops with the errors shown
        /// before any transaction opens.
        /// </summary>
        private void reformOrSaveAllMessageFields(bool isReformMessageBody)
        {
            // OnValidate fills the temporary error list that is read on the next line.
            this.OnValidate();

            var errors = this.GetTemporaryErrors;

            // Cleared before the error check, so a run that stops on errors leaves no stale body
            // on screen.
            this.MessageText = string.Empty;

            // Any error at all blocks both saving and reforming.
            if (errors.Count > 0)
            {
                this.ShowErrors(this.GetTemporaryErrors);
                return;
            }

            // A new provider and transaction are used for each run.
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();
            
            try
            {
                provider.BeginTransaction(ScriptState);

                saveAllMessageFields(provider);

                // Runs after the fields are saved, inside the same transaction, so any exception
                // it throws rolls back the field saves too. The last argument "1111" is passed as
                // it stands.
                RSWIFTMessageMT.checkSWIFTFieldsOnPhaseOnExistence(this.CurrentMessage, provider, this.ScriptState, "1111");

                // The body is built from the in-memory fields, which formValuesForFields has just
                // rebuilt.
                MessageText = reformSWIFTMessageBodyText();

                // The status is set and saved even for a reform, and the rollback below then
                // discards that save along with the field saves.
                CurrentMessage.Status = SWIFTMTStatuses.BodyReformed;
                CurrentMessage.Save(provider);

                // A reform keeps MessageText but discards every write made above.
                if (isReformMessageBody)
                {
                    provider.Rollback();
                }
                else
                {
                    provider.Commit();
                    // Calls the base close directly, bypassing this class's override, so a
                    // successful save in mode 0 does not delete the message.
                    base.OnCloseCommand();
                }
            }
            catch (RGeneralException exp)
            {
                // Errors are shown rather than thrown, and the form stays open with the
                // transaction rolled back.
                provider.Rollback();
                this.ShowErrors(new RGeneralException(exp.Message, exp).ErrorCollection);
            }
            catch (Exception exp)
            {
                // Any other exception is wrapped with a fixed message before being shown.
                provider.Rollback();
                this.ShowErrors(new RGeneralException("Ошибка переформирования сообщения MT202", exp).ErrorCollection);
            }
        }

        /// <summary>
        /// Handler behind ReformSWIFTMessageBodyCommand; the true argument selects the rollback
        /// path.
        /// </summary>
        private void getSWIFTMessageBodyText()
        {
            this.reformOrSaveAllMessageFields(true);
        }
        #endregion

        #region Save and close
        /// <summary>
        /// Rebuilds each party field's Value from its buffers, using the first enabled option flag
        /// in a fixed order; a field with no flag set keeps its stored value. Option A joins
        /// account and SWIFT with '\n', B is the account alone, C is "//" plus system plus code,
        /// and D is the name and address alone.
        /// </summary>
        private void formValuesForFields()
        {
            #region Field 52
            // Example: account "/123" and SWIFT "ABCDEFGH" give "/123\nABCDEFGH". A null buffer
            // counts as empty in the concatenation, so empty option A gives just "\n".
            if (IsFieldA52OptionAEnabled)
                FieldA52.Value = FieldA52AccountNumber + "\n" + FieldA52SWIFT;
            else if (IsFieldA52OptionDEnabled)
                FieldA52.Value = FieldA52NameAndAddress;
            #endregion

            #region Field 53
            if (IsFieldA53OptionAEnabled)
                FieldA53.Value = FieldA53AccountNumber + "\n" + FieldA53SWIFT;
            else if (IsFieldA53OptionBEnabled)
                FieldA53.Value = FieldA53AccountNumber;
            else if (IsFieldA53OptionDEnabled)
                FieldA53.Value = FieldA53NameAndAddress;
            #endregion

            #region Field54
            if (IsFieldA54OptionAEnabled)
                FieldA54.Value = FieldA54AccountNumber + "\n" + FieldA54SWIFT;
            else if (IsFieldA54OptionBEnabled)
                FieldA54.Value = FieldA54AccountNumber;
            else if (IsFieldA54OptionDEnabled)
                FieldA54.Value = FieldA54NameAndAddress;
            #endregion

            #region Field 56
            // Option C writes the same "//" layout the parser reads: system "XX" with code "12345"
            // gives "//XX12345".
            if (IsFieldA56OptionAEnabled)
                FieldA56.Value = FieldA56AccountNumber + "\n" + FieldA56SWIFT;
            else if (IsFieldA56OptionCEnabled)
                FieldA56.Value = "//" + FieldA56ClearingSystem + FieldA56ClearingSystemCode;
            else if (IsFieldA56OptionDEnabled)
                FieldA56.Value = FieldA56NameAndAddress;
            #endregion

            #region Field 57
            if (IsFieldA57OptionAEnabled)
                FieldA57.Value = FieldA57AccountNumber + "\n" + FieldA57SWIFT;
            else if (IsFieldA57OptionBEnabled)
                FieldA57.Value = FieldA57AccountNumber;
            else if (IsFieldA57OptionCEnabled)
                FieldA57.Value = "//" + FieldA57ClearingSystem + FieldA57ClearingSystemCode;
            else if (IsFieldA57OptionDEnabled)
                FieldA57.Value = FieldA57NameAndAddress;

            #endregion

            #region Field 58
            if (IsFieldA58OptionAEnabled)
                FieldA58.Value = FieldA58AccountNumber + "\n" + FieldA58SWIFT;
            else if (IsFieldA58OptionDEnabled)
                FieldA58.Value = FieldA58NameAndAddress;
            #endregion

            #region Field 50
            // Options F and K give the same account-then-name layout, and option A puts the BEI in
            // place of the name.
            if (IsFieldB50OptionAEnabled)
                FieldB50.Value = FieldB50AccountNumber + "\n" + FieldB50BEI;
            else if (IsFieldB50OptionFEnabled)
                FieldB50.Value = FieldB50AccountNumber + "\n" + FieldB50NameAndAddress;
            else if (IsFieldB50OptionKEnabled)
                FieldB50.Value = FieldB50AccountNumber + "\n" + FieldB50NameAndAddress;
            #endregion

            #region Field 52B
            if (IsFieldB52OptionAEnabled)
                FieldB52.Value = FieldB52AccountNumber + "\n" + FieldB52SWIFT;
            else if (IsFieldB52OptionDEnabled)
                FieldB52.Value = FieldB52NameAndAddress;
            #endregion

            #region Field 56
            if (IsFieldB56OptionAEnabled)
                FieldB56.Value = FieldB56AccountNumber + "\n" + FieldB56SWIFT;
            else if (IsFieldB56OptionCEnabled)
                FieldB56.Value = "//" + FieldB56ClearingSystem + FieldB56ClearingSystemCode;
            else if (IsFieldB56OptionDEnabled)
                FieldB56.Value = FieldB56NameAndAddress;
            #endregion

            #region Field 57B
            if (IsFieldB57OptionAEnabled)
                FieldB57.Value = FieldB57AccountNumber + "\n" + FieldB57SWIFT;
            else if (IsFieldB57OptionBEnabled)
                FieldB57.Value = FieldB57AccountNumber;
            else if (IsFieldB57OptionCEnabled)
                FieldB57.Value = "//" + FieldB57ClearingSystem + FieldB57ClearingSystemCode;
            else if (IsFieldB57OptionDEnabled)
                FieldB57.Value = FieldB57NameAndAddress;
            #endregion

            #region Field 59
            // Both variants of field 59 start with the account line.
            if (IsFieldB59OptionAEnabled)
                FieldB59.Value = FieldB59AccountNumber + "\n" + FieldB59BEI;
            else if (IsFieldB59NoOptionEnabled)
                FieldB59.Value = FieldB59AccountNumber + "\n" + FieldB59NameAndAddress;
            #endregion

            // Delivery control "0" means no monitoring was requested, and an empty MUR means
            // nothing to send. Both system fields are therefore marked for deletion instead of
            // being saved empty. A field filled again is taken off the list.
            if (this.FieldDeliveryControl.Value == "0")
            {
                // The Contains test keeps a field from being listed twice across repeated reform
                // or save runs.
                if (!this.DeletedFields.Contains(this.FieldDeliveryControl))
                    this.DeletedFields.Add(this.FieldDeliveryControl);
            }
            else
            {
                // Deleted is reset on the object itself, because an earlier reform run, rolled
                // back, may already have set it to true when the field was listed.
                this.DeletedFields.Remove(this.FieldDeliveryControl);
                this.FieldDeliveryControl.Deleted = false;
            }

            // Reading FieldMUR here creates it with field 21's value when it does not exist yet,
            // so an empty field 21 leads straight to this branch.
            if (string.IsNullOrEmpty(this.FieldMUR.Value))
            {
                if (!this.DeletedFields.Contains(this.FieldMUR))
                    this.DeletedFields.Add(this.FieldMUR);
            }
            else
            {
                // A MUR that has a value again is taken off the list and unflagged, as for
                // delivery control.
                this.DeletedFields.Remove(this.FieldMUR);
                this.FieldMUR.Deleted = false;
            }
        }

        /// <summary>
        /// Values must be built before the deletions and the collection save, so the rule check
        /// sees the final values.
        /// </summary>
        private void saveAllMessageFields(IRSaveProvider provider)
        {
            // Flags each queued field as deleted and saves it, then saves the whole field
            // collection and checks the SWIFT rules, all through the caller's provider.
            this.formValuesForFields();

            // Queued fields are flagged and saved one by one but stay in FieldsCollection.
            foreach (var field in this.DeletedFields)
            {
                field.Deleted = true;
                field.Save(provider);
            }

            // The collection save comes after the deletions and writes every remaining field,
            // including the ones just rebuilt from the buffers.
            this.CurrentMessage.FieldsCollection.Save(provider);
            // The rule check runs on the saved state within the caller's transaction, so an
            // exception from it rolls back everything above.
            RSWIFTMessageMT.checkSWIFTRules(this.CurrentMessage, provider, this.ScriptState);
        }

        /// <summary>
        /// Walks the fields by Order, skips system fields, and writes each field that is required
        /// or has a value as its ToString() followed by '\n', so the text ends with a newline.
        /// </summary>
        private string reformSWIFTMessageBodyText()
        {
            string finalMessageBodyText = string.Empty;

            // Ordering by Order makes the body follow the message layout rather than the
            // collection's insertion order.
            var orderedFields = this.CurrentMessage.FieldsCollection.OrderBy(cur => cur.Order);

            foreach (var fieldOrd in orderedFields)
            {
                // System fields such as priority, MUR and delivery control never appear in the
                // body.
                if (fieldOrd.TypicalFieldType == (decimal)RObjectStandardTypes.RSWIFTMessageSystemTypicalField)
                    continue;

                // Empty optional fields are left out of the text but stay in the collection.
                if (fieldOrd.TypicalField.IsRequired || !string.IsNullOrEmpty(fieldOrd.Value))
                    finalMessageBodyText += fieldOrd.ToString() + "\n";
            }

            return finalMessageBodyText;
        }
        
        /// <summary>
        /// Handler behind SaveCommand; false selects the commit-and-close path.
        /// </summary>
        private void save()
        {
            this.reformOrSaveAllMessageFields(false);
        }

        /// <summary>
        /// Routes ExitCommand through the override below.
        /// </summary>
        protected void closeForm()
        {
            this.OnCloseCommand();
        }

        /// <summary>
        /// In mode 0, deletes the MT202 created and committed by Initialize in a transaction of its
        /// own. A failed delete is shown, but closing goes on. The base close then runs, and
        /// USER_CANCEL is added to ErrorCollection after it.
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Only the creation mode deletes on exit; modes 1 and 4 leave the stored message as it
            // is.
            if (this.m_DecWorkMode == 0)
            {
                var provider = REnvironment.Current.SaveProviderPool.GetProvider();

                try
                {
                    provider.BeginTransaction(ScriptState);

                    // Deletes the current message through the same kind of provider transaction
                    // used for creation.
                    CurrentMessage.Delete(provider);

                    provider.Commit();
                }
                catch (RGeneralException exp)
                {
                    provider.Rollback();
                    this.ShowErrors(new RGeneralException(exp.Message, exp).ErrorCollection);
                }
                catch (Exception exp)
                {
                    provider.Rollback();
                    this.ShowErrors(new RGeneralException("Ошибка создания MT202 на основе MT103", exp).ErrorCollection);
                }
            }
            // The base close runs whether or not the delete succeeded.
            base.OnCloseCommand();
            // The cancel marker is added after the base close, so exiting is recorded as a user
            // cancel.
            this.ErrorCollection.Add(RError.USER_CANCEL);
        }
        #endregion
        #endregion
    }
}
