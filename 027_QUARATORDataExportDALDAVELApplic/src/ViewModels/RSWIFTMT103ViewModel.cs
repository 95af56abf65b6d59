/*
 * Backs the editing form for one SWIFT MT103 message. It loads the message by the ID on the
 * activity, splits the stored fields into editable parts, and writes them back when the user
 * reforms or saves. Initialize runs once from the constructor and copies each tag from the
 * message's field collection into backing fields, option flags and bound lists. Most field
 * properties create a missing field on first access, mark it New and add it to that same
 * collection, so the collection is the state every part edits. On reform or save,
 * formValuesForFields rebuilds the party fields from their parts and saveAllMessageFields writes
 * the collection and the DeletedFields list inside one provider transaction.
 * reformSWIFTMessageBodyText then builds the body text. A reform rolls the transaction back; a
 * save commits it and may start an MT202 operation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;

using QUARATOR.DataExport.DALDAVEL.Applications.Activities;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Relies on the base class for Activity, ScriptState, the validation helpers
    /// (checkForSWIFTFormat, AddError, RemoveError, OnValidate, GetTemporaryErrors) and the close
    /// and bank-operation calls. The constructor requires the activity to be an
    /// RSWIFTMT103Activity.
    /// </summary>
    public class RSWIFTMT103ViewModel : RSWIFTMessagesBaseViewModel
    {
        /// <summary>
        /// Message ID taken from the activity, or -1 when the activity carries none. CurrentMessage
        /// loads by this ID, and every field created here is tied to it.
        /// </summary>
        private decimal m_CurrentMessageID;
        /// <summary>
        /// Work mode from the activity, or -1 when absent. Only IsNotViewMode reads it.
        /// </summary>
        private decimal m_DecWorkMode;

        public RSWIFTMT103ViewModel(QUARATOR.Activity.Core.IActivity activity)
            :base(activity)
		{
			// The ID and work mode live on the concrete activity type, so this cast is required.
			// Any other activity type throws InvalidCastException here, before any field is read.
			RSWIFTMT103Activity activ = (RSWIFTMT103Activity)this.Activity;
			// Both the wrapper and its nullable Value are checked, so a missing wrapper and an
			// empty value both fall back to -1. For example, a MessageID holding 1523 gives 1523M.
			m_CurrentMessageID = activ.MessageID == null || !activ.MessageID.Value.HasValue
				? -1M : activ.MessageID.Value.Value;
            m_DecWorkMode = activ.WorkMode == null || !activ.WorkMode.Value.HasValue
                ? -1M : activ.WorkMode.Value.Value;
            // Must run after m_CurrentMessageID is set, because Initialize reads CurrentMessage
            // and CurrentMessage is loaded lazily by that ID.
            Initialize();
			// The title comes from the name of the typical operation on the script state's bank
			// operation, reached through the ITypicalOperation cast.
			Title = ((QUARATOR.Business.TypeManager.ITypicalOperation)(ScriptState.BankOperation.TypicalOperation)).Name;
			// The decimal ID is truncated to int for display. ID 1523 gives a title such as "Name
			// (1523)", and a missing ID shows "(-1)".
			Title += " (" + (int)m_CurrentMessageID + ")";
		}

        /// <summary>
        /// Copies the loaded message into the view model once. Single fields are found by exact
        /// NameAndOption or by TypicalField.Code, and party fields are split on line breaks into
        /// account, identifier and name parts. Repeatable tags fill their lists. The option flags
        /// and parts are set through their public setters, so the option letter is written back to
        /// each field and each part is validated as it loads.
        /// </summary>
        private void Initialize()
        {
            // FirstOrDefault takes the first match and leaves the backing field null when the tag
            // is absent. The getters of fields 20, 13C, 23B, 32 and 33 do not create a field, so
            // code that reads them needs the message to contain them.
            m_Field20 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "20");

            m_Field13C = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "13C");

            m_Field23B = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "23B");

            m_Fields23ECollection = CurrentMessage.FieldsCollection.Where(cur => cur.NameAndOption == "23E") as ObservableCollection<RSWIFTMessageField>;

            // From here most tags are matched by TypicalField.Code, which covers every option
            // letter of the tag. NameAndOption matches one exact tag-and-option string.
            m_Field26T = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "26T");

            m_Field32 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "32");
            // A 32A value is read as six date characters (YYMMDD), then a three-letter currency at
            // positions 6 to 8, then the amount from position 9 onwards. The value must be at
            // least nine characters long.
            if (m_Field32 != null && m_Field32.Value != null)
            {
                // For a value such as "YYMMDDUSD1000,00" this gives "USD". If no currency has that
                // short name, the lookup yields null and the Field32ACurrency setter then keeps
                // the stored code.
                string curCode32 = m_Field32.Value.Substring(6, 3);
                Field32ACurrency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(cur => cur.ShortName == curCode32);
                // The two-digit year is read as 20YY. int.Parse throws on non-digit characters,
                // and the DateTime constructor throws on an impossible month or day; either one
                // aborts the constructor.
                int yearInt = int.Parse("20" + m_Field32.Value.Substring(0, 2));
                int monthInt = int.Parse(m_Field32.Value.Substring(2, 2));
                int dayInt = int.Parse(m_Field32.Value.Substring(4, 2));
                // This goes through the Field32ADate setter, which writes the same six date
                // characters back into the value and runs the format check.
                Field32ADate = new DateTime(yearInt, monthInt, dayInt);
            }

            m_Field33 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "33");
            // 33B is read as a three-letter currency followed by the amount, with no date part. As
            // with 32A, the amount is not copied into a backing field, because Field33BSumm reads
            // it straight from the value.
            if (m_Field33 != null && m_Field33.Value != null)
            {
                string curCode33 = m_Field33.Value.Substring(0, 3);
                Field33BCurrency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(cur => cur.ShortName == curCode33);
            }

            m_Field36 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "36");

            // 1. 50a
            m_Field50 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "50");
            // Party field 50 is split into lines, and the parts kept depend on the option letter
            // stored on the field. An option other than A, F or K leaves every part unset, and the
            // value is then kept as loaded.
            if (m_Field50 != null)
            {
                // RemoveEmptyEntries drops blank lines, so "ACC\n\nBEI" still puts the BEI at
                // index 1. Only '\n' separates lines.
                String[] arr = m_Field50.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                switch (m_Field50.Option)
			    {
                    case "A":
                        // Setting the flag also writes option A back to field 50 through
                        // Field50Option and refreshes the BEI and name-address enabled flags.
                        IsField50OptionAEnabled = true;
                        // The account setter runs the format check, the 20-character length check
                        // and the account lookup, so errors can be recorded while the message
                        // loads.
                        Field50AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field50BEI = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    case "F":
                        IsField50OptionFEnabled = true;
                        Field50AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        // Option F keeps everything after the account as name and address, not
                        // just the second line. For "ACC\nL1\nL2" the substring starts after the
                        // three account characters, and Trim strips the leading break, giving
                        // "L1\nL2".
                        Field50NameAndAddress = m_Field50.Value.Substring(Field50AccountNumber.Length, m_Field50.Value.Length - Field50AccountNumber.Length).Trim();
                        break;
                    case "K":
                        IsField50OptionKEnabled = true;
                        Field50AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        // Option K keeps only the second line as name and address. Any further
                        // lines are not carried into the editable parts.
                        Field50NameAndAddress = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    default:
                        break;
			    }
            }

            // 2. 51A
            m_Field51 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "51");
            if (m_Field51 != null)
            {
                // Field 51 sets option A regardless of the option stored on the field, and its
                // account and BEI are the first two non-empty lines.
                String[] arr = m_Field51.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                IsField51OptionAEnabled = true;
                // Unlike the other party fields, the first line is kept here without Trim.
                Field51AccountNumber = arr.Count() > 0 ? arr[0] : string.Empty;
                Field51BEI = arr.Count() > 1 ? arr[1] : string.Empty;
            }

            // 3. 52a
            m_Field52 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "52");
            if (m_Field52 != null)
            {
                String[] arr = m_Field52.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Options A and D are read. A gives account and SWIFT code, D gives account and
                // name and address. Any other letter leaves the parts of field 52 unset.
                switch (m_Field52.Option)
                {
                    case "A":
                        IsField52OptionAEnabled = true;
                        Field52AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field52SWIFT = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    case "D":
                        IsField52OptionDEnabled = true;
                        Field52AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field52NameAndAddress = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    default:
                        break;
                }
            }

            // 4. 53a
            m_Field53 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "53");
            if (m_Field53 != null)
            {
                String[] arr = m_Field53.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Field 53 accepts options A, B and D. B keeps only the first line, as the
                // account.
                switch (m_Field53.Option)
                {
                    case "A":
                        IsField53OptionAEnabled = true;
                        Field53AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field53SWIFT = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    case "B":
                        IsField53OptionBEnabled = true;
                        Field53AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        break;
                    case "D":
                        IsField53OptionDEnabled = true;
                        Field53AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field53NameAndAddress = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    default:
                        break;
                }
            }

            // 4. 54a
            m_Field54 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "54");
            if (m_Field54 != null)
            {
                String[] arr = m_Field54.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Field 54 follows the same three options as field 53, with the same line
                // positions for account, SWIFT code and name and address.
                switch (m_Field54.Option)
                {
                    case "A":
                        IsField54OptionAEnabled = true;
                        Field54AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field54SWIFT = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    case "B":
                        IsField54OptionBEnabled = true;
                        Field54AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        break;
                    case "D":
                        IsField54OptionDEnabled = true;
                        Field54AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field54NameAndAddress = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    default:
                        break;
                }
            }

            // 5. 55a
            m_Field55 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "55");
            if (m_Field55 != null)
            {
                String[] arr = m_Field55.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Field 55 follows the same three options as fields 53 and 54.
                switch (m_Field55.Option)
                {
                    case "A":
                        IsField55OptionAEnabled = true;
                        Field55AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field55SWIFT = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    case "B":
                        IsField55OptionBEnabled = true;
                        Field55AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        break;
                    case "D":
                        IsField55OptionDEnabled = true;
                        Field55AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field55NameAndAddress = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    default:
                        break;
                }
            }

            // 6. 56a
            m_Field56 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "56");
            if (m_Field56 != null)
            {
                String[] arr = m_Field56.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Field 56 accepts options A, C and D. C holds a clearing system and code on its
                // first line instead of an account.
                switch (m_Field56.Option)
                {
                    case "A":
                        IsField56OptionAEnabled = true;
                        Field56AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field56SWIFT = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    case "C":
                        IsField56OptionCEnabled = true;
                        // Option C's first line is "//", a two-letter clearing system, then the
                        // code. "//XX12345" gives code "12345" from position 4 and system "XX"
                        // from positions 2 and 3. The length guards give empty strings for shorter
                        // lines, and formValuesForFields rebuilds this same layout.
                        Field56ClearingSystemCode = arr.Count() > 0 && arr[0].Length > 4 ? arr[0].Substring(4, arr[0].Length-4) : string.Empty;
                        // The system is assigned after the code, so the last clearing-format check
                        // runs with both parts set. The check run by the code setter still sees
                        // the old system.
                        Field56ClearingSystem = arr.Count() > 0 && arr[0].Length > 3 ? arr[0].Substring(2, 2) : string.Empty;
                        break;
                    case "D":
                        IsField56OptionDEnabled = true;
                        Field56AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field56NameAndAddress = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    default:
                        break;
                }
            }

            // 7. 57a
            m_Field57 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "57");
            if (m_Field57 != null)
            {
                String[] arr = m_Field57.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Field 57 is the one party field with all four options A, B, C and D. Its option
                // C layout matches field 56.
                switch (m_Field57.Option)
                {
                    case "A":
                        IsField57OptionAEnabled = true;
                        Field57AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field57SWIFT = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    case "B":
                        IsField57OptionBEnabled = true;
                        Field57AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        break;
                    case "C":
                        IsField57OptionCEnabled = true;
                        Field57ClearingSystemCode = arr.Count() > 0 && arr[0].Length > 4 ? arr[0].Substring(4, arr[0].Length - 4) : string.Empty;
                        Field57ClearingSystem = arr.Count() > 0 && arr[0].Length > 3 ? arr[0].Substring(2, 2) : string.Empty;
                        break;
                    case "D":
                        IsField57OptionDEnabled = true;
                        Field57AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field57NameAndAddress = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    default:
                        break;
                }
            }

            // 8. 59a
            m_Field59 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "59");
            if (m_Field59 != null)
            {
                String[] arr = m_Field59.Value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Field 59 accepts option A or no option letter at all.
                switch (m_Field59.Option)
                {
                    case "A":
                        IsField59OptionAEnabled = true;
                        Field59AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field59BEI = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    // An empty option string is field 59 with no option letter. The account is the
                    // first line, and only the second line is kept as name and address.
                    case "":
                        IsField59NoOptionEnabled = true;
                        Field59AccountNumber = arr.Count() > 0 ? arr[0].Trim() : string.Empty;
                        Field59NameAndAddress = arr.Count() > 1 ? arr[1] : string.Empty;
                        break;
                    default:
                        break;
                }
            }

            // 9. 70
            m_Field70 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "70");

            // 10. 71A
            m_Field71A = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "71A");

            // 11. 71G
            m_Field71G = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "71G");
            if (m_Field71G != null && m_Field71G.Value != null)
            {
                // 71G is read with the currency at the start, followed by the amount, the same
                // layout the 71G currency setter writes.
                string curCode71G = m_Field71G.Value.Substring(0, 3);
                // The amount after the three currency characters is parsed with the current
                // culture. If parsing fails, the amount stays at its default of 0.
                decimal summ71G;
                if (decimal.TryParse(m_Field71G.Value.Substring(3), out summ71G))
                {
                    // The amount is stored before the currency is set, because the
                    // Field71GCurrency setter below rebuilds the value as currency short name plus
                    // Field71GSumm. If the currency came first, the value would be rebuilt with 0.
                    m_Field71GSumm = summ71G;
                }
                // An unknown code yields null, and the setter then leaves the stored value as it
                // was.
                Field71GCurrency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(cur => cur.ShortName == curCode71G);
            }

            // 12. 72
            m_Field72 = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "72");
            if (m_Field72 != null && m_Field72.Value != null)
            {
                // Field 72 is split with empty lines kept. A line becomes an instruction only when
                // splitting it on '/' gives exactly three parts. "/ACC/TEXT" gives code "ACC" and
                // text "TEXT"; "TEXT" alone or "/ACC/A/B" is skipped; "//MORE" also gives three
                // parts, with an empty code.
                String[] arrField72 = m_Field72.Value.Split(new string[] { "\n" }, StringSplitOptions.None);
                if (arrField72.Count() > 0)
                {
                    for (int i = 0; i < arrField72.Count(); i++)
                    {
                        String[] arrInstruction = arrField72[i].Split(new string[] { "/" }, StringSplitOptions.None);
                        if (arrInstruction.Count() == 3)
                        {
                            // Instructions are added straight to the list. Field 72's value is not
                            // rewritten here; the instruction commands and editors rebuild it
                            // later.
                            AdditionalBankInstructions.Add(new RSWIFTBankAdditionalInstruction(arrInstruction[1], arrInstruction[2]));
                        }
                    }
                }
            }

            // 13. 77B
            m_Field77B = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "77B");

            // 14. 77T
            m_Field77T = CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.NameAndOption == "77T");

            // The 23E fields are copied into the bound list in their Order. The
            // Fields23ECollection getter creates the list on first use.
            var fields23ECollectionTemp = CurrentMessage.FieldsCollection.Where(cur => cur.NameAndOption == "23E").OrderBy(cur => cur.Order);
            if (fields23ECollectionTemp != null && fields23ECollectionTemp.Count() > 0)
            {
                foreach (var item in fields23ECollectionTemp)
                {
                    Fields23ECollection.Add(item);
                }
            }

            // The 71F fields are gathered the same way, and SenderCommisions is built from this
            // list.
            var fields71FCollectionTemp = CurrentMessage.FieldsCollection.Where(cur => cur.NameAndOption == "71F").OrderBy(cur => cur.Order);
            if (fields71FCollectionTemp != null && fields71FCollectionTemp.Count() > 0)
            {
                foreach (var item in fields71FCollectionTemp)
                {
                    Fields71FCollection.Add(item);
                }
            }
            // SenderCommisions is computed on every get and has no setter. Bindings learn of the
            // loaded 71F values only through this notification.
            RaisePropertyChanged(() => SenderCommisions);
        }

        #region Private Methods

		private RSWIFTMessageField m_FieldPriority;
		/// <summary>
		/// Header priority field. The first access creates it with value "N", marks it New and adds
		/// it to the message's field collection, so the priority flags always have a field to read.
		/// </summary>
		private RSWIFTMessageField FieldPriority
		{
			get
			{
				if (m_FieldPriority == null)
				{
					m_FieldPriority = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("0", "HEADER_PRIORITY", "N", "MT103", m_CurrentMessageID, this.ScriptState, 2);
					m_FieldPriority.New = true;
					this.CurrentMessage.FieldsCollection.AddWithOrder(m_FieldPriority);
				}
				return m_FieldPriority;
			}
			set
			{
				if (m_FieldPriority == null)
				{
					m_FieldPriority = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("0", "HEADER_PRIORITY", "N", "MT103", m_CurrentMessageID, this.ScriptState, 2);
					m_FieldPriority.New = true;
					this.CurrentMessage.FieldsCollection.AddWithOrder(m_FieldPriority);
				}
				m_FieldPriority = value;

				RaisePropertyChanged(() => FieldPriority);
			}
		}

        /// <summary>
        /// True while the priority value is "N". Setting true writes "N"; setting false leaves the
        /// value unchanged, so the priority only switches when the other flag is set true.
        /// </summary>
        public bool IsSimplePriority
		{
			get
			{
				return this.FieldPriority.Value == "N";
			}
			set
			{
				this.FieldPriority.Value = value ? "N" : this.FieldPriority.Value;
				RaisePropertyChanged(() => IsSimplePriority);
			}
		}

        /// <summary>
        /// Counterpart of IsSimplePriority for "S". A value other than "N" or "S" makes both flags
        /// false.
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
				RaisePropertyChanged(() => IsImmediatePriority);
			}
		}

        private RSWIFTMessageField m_FieldDeliveryControl;
		/// <summary>
		/// Delivery-monitoring field 105. The first access creates it with value "0", marks it New
		/// and adds it to the message. formValuesForFields later decides whether it is saved or
		/// deleted.
		/// </summary>
		private RSWIFTMessageField FieldDeliveryControl
		{
			get
			{
				if (m_FieldDeliveryControl == null)
				{
					m_FieldDeliveryControl = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("105", "<delivery-monitoring>", "0", "MT103", m_CurrentMessageID, this.ScriptState, 4);
					m_FieldDeliveryControl.New = true;
					this.CurrentMessage.FieldsCollection.AddWithOrder(m_FieldDeliveryControl);
				}
				return m_FieldDeliveryControl;
			}
			set
			{
				if (m_FieldDeliveryControl == null)
				{
					m_FieldDeliveryControl = RSWIFTMessageField.CreateNewSWIFTMessageSystemField("105", "<delivery-monitoring>", "0", "MT103", m_CurrentMessageID, this.ScriptState, 4);
					m_FieldDeliveryControl.New = true;
					this.CurrentMessage.FieldsCollection.AddWithOrder(m_FieldDeliveryControl);
				}
				m_FieldDeliveryControl = value;

				RaisePropertyChanged(() => FieldDeliveryControl);
			}
		}

        /// <summary>
        /// The field value packs two flags into one character: "1" means delivered only, "2"
        /// not-delivered only, "3" both and "0" neither. This getter is true for "1" or "3".
        /// </summary>
        public bool IsDeliveredMessageEnabled
		{
			get
			{
				return this.FieldDeliveryControl.Value == "1"
                        || this.FieldDeliveryControl.Value == "3";
			}
			set
			{
                // Each setter combines its new state with the other flag's current state. With the
                // value at "2", setting this true gives "3"; with "3", setting it false gives "2";
                // with "1", setting it false gives "0".
                if (value && IsNotDeliveredMessageEnabled)
                    this.FieldDeliveryControl.Value = "3";
                else if (!value && IsNotDeliveredMessageEnabled)
                    this.FieldDeliveryControl.Value = "2";
                else if (value && !IsNotDeliveredMessageEnabled)
                    this.FieldDeliveryControl.Value = "1";
                else
                    this.FieldDeliveryControl.Value = "0";
			}
		}

		public bool IsNotDeliveredMessageEnabled
		{
			get
			{
                // True for "2" or "3", the not-delivered half of the same encoding.
                return this.FieldDeliveryControl.Value == "2"
                        || this.FieldDeliveryControl.Value == "3";
			}
			set
			{
				// Mirror of the setter above. With "1", setting this true gives "3"; with "3",
				// setting it false gives "1".
				if (value && IsDeliveredMessageEnabled)
                    this.FieldDeliveryControl.Value = "3";
                else if (!value && IsDeliveredMessageEnabled)
                    this.FieldDeliveryControl.Value = "1";
                else if (value && !IsDeliveredMessageEnabled)
                    this.FieldDeliveryControl.Value = "2";
                else
                    this.FieldDeliveryControl.Value = "0";
			}
		}

        /// <summary>
        /// Reading Field50 creates the field if needed. Its option letter is then converted to the
        /// enum by RSWIFTOptionsExtensions.GetEnum, which is given a seed value cast from -1. The
        /// setter writes the enum back as its ToStr string.
        /// </summary>
        public RSWIFTOptions Field50Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field50.Option);
            }
            set
            {
                Field50.Option = value.ToStr();
                RaisePropertyChanged(() => Field50Option);
            }
        }

        /// <summary>
        /// Same conversion for field 51. The IsField51OptionAEnabled setter is what normally calls
        /// this setter.
        /// </summary>
        public RSWIFTOptions Field51Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field51.Option);
            }
            set
            {
                Field51.Option = value.ToStr();
                RaisePropertyChanged(() => Field51Option);
            }
        }

        /// <summary>
        /// Same conversion for field 52. Each of the following option properties is set by its
        /// field's option-flag setters.
        /// </summary>
        public RSWIFTOptions Field52Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field52.Option);
            }
            set
            {
                Field52.Option = value.ToStr();
                RaisePropertyChanged(() => Field52Option);
            }
        }

        public RSWIFTOptions Field53Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field53.Option);
            }
            set
            {
                Field53.Option = value.ToStr();
                RaisePropertyChanged(() => Field53Option);
            }
        }

        public RSWIFTOptions Field54Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field54.Option);
            }
            set
            {
                Field54.Option = value.ToStr();
                RaisePropertyChanged(() => Field54Option);
            }
        }

        public RSWIFTOptions Field55Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field55.Option);
            }
            set
            {
                Field55.Option = value.ToStr();
                RaisePropertyChanged(() => Field55Option);
            }
        }

        public RSWIFTOptions Field56Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field56.Option);
            }
            set
            {
                Field56.Option = value.ToStr();
                RaisePropertyChanged(() => Field56Option);
            }
        }

        public RSWIFTOptions Field57Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field57.Option);
            }
            set
            {
                Field57.Option = value.ToStr();
                RaisePropertyChanged(() => Field57Option);
            }
        }

        public RSWIFTOptions Field59Option
        {
            get
            {
                var swiftOption = (RSWIFTOptions)(-1);
                return RSWIFTOptionsExtensions.GetEnum(swiftOption, Field59.Option);
            }
            set
            {
                Field59.Option = value.ToStr();
                RaisePropertyChanged(() => Field59Option);
            }
        }

        /// <summary>
        /// True when the field's State is anything other than 0. Fields 20, 13C, 23B, 32 and 33 are
        /// read through getters that do not create a field, so these five checks need the field to
        /// have been loaded.
        /// </summary>
        public bool IsField20NotBlocked
        {
            get
            {
                return Field20.State != 0;
            }
        }

        public bool IsField13CNotBlocked
        {
            get
            {
                return Field13C.State != 0;
            }
        }

        public bool IsField23BNotBlocked
        {
            get
            {
                return Field23B.State != 0;
            }
        }

        /// <summary>
        /// Field26T and the later fields are read through creating getters, so asking whether one
        /// is blocked adds it to the message if it was missing.
        /// </summary>
        public bool IsField26TNotBlocked
        {
            get
            {
                return Field26T.State != 0;
            }
        }

        public bool IsField32ANotBlocked
        {
            get
            {
                return Field32.State != 0;
            }
        }

        public bool IsField33NotBlocked
        {
            get
            {
                return Field33.State != 0;
            }
        }
        public bool IsField36NotBlocked
        {
            get
            {
                return Field36.State != 0;
            }
        }

        public bool IsField50NotBlocked
        {
            get
            {
                return Field50.State != 0;
            }
        }

        public bool IsField51NotBlocked
        {
            get
            {
                return Field51.State != 0;
            }
        }

        public bool IsField52NotBlocked
        {
            get
            {
                return Field52.State != 0;
            }
        }

        public bool IsField53NotBlocked
        {
            get
            {
                return Field53.State != 0;
            }
        }

        public bool IsField54NotBlocked
        {
            get
            {
                return Field54.State != 0;
            }
        }

        public bool IsField55NotBlocked
        {
            get
            {
                return Field55.State != 0;
            }
        }

        public bool IsField56NotBlocked
        {
            get
            {
                return Field56.State != 0;
            }
        }

        public bool IsField57NotBlocked
        {
            get
            {
                return Field57.State != 0;
            }
        }

        public bool IsField59NotBlocked
        {
            get
            {
                return Field59.State != 0;
            }
        }

        public bool IsField70NotBlocked
        {
            get
            {
                return Field70.State != 0;
            }
        }

        public bool IsField71ANotBlocked
        {
            get
            {
                return Field71A.State != 0;
            }
        }

        public bool IsField71GNotBlocked
        {
            get
            {
                return Field71G.State != 0;
            }
        }

        public bool IsField72NotBlocked
        {
            get
            {
                return Field72.State != 0;
            }
        }

        public bool IsField77BNotBlocked
        {
            get
            {
                return Field77B.State != 0;
            }
        }

        public bool IsField77TNotBlocked
        {
            get
            {
                return Field77T.State != 0;
            }
        }

        /// <summary>
        /// With no 23E field selected this is true, so the instruction editors stay enabled.
        /// </summary>
        public bool IsCurrentField23ENotBlocked
        {
            get
            {
                return CurrentField23E == null || CurrentField23E.State != 0;
            }
        }

        /// <summary>
        /// Same rule for the selected 71F field: no selection counts as not blocked.
        /// </summary>
        public bool IsCurrentField71FNotBlocked
        {
            get
            {
                return CurrentField71F == null || CurrentField71F.State != 0;
            }
        }
        #endregion

        #region Public Properties for binding SWIFT fields

        /// <summary>
        /// Loaded on first access from the business object factory by m_CurrentMessageID. The 'as'
        /// cast gives null when the object is not an RSWIFTMessageMT. The constructor's call to
        /// Initialize triggers this load.
        /// </summary>
        public RSWIFTMessageMT CurrentMessage
        {
            get
            {
                if (m_CurrentMessage == null)
                {
                    m_CurrentMessage = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(m_CurrentMessageID, RObjectStandardTypes.RSWIFTMessage) as RSWIFTMessageMT;
                }
                return m_CurrentMessage;
            }
            set
            {
                m_CurrentMessage = value;
            }
        }
        private RSWIFTMessageMT m_CurrentMessage;

        /// <summary>
        /// Joins the 71F values, each one preceded by '\n'. "USD10" and "EUR5" give
        /// "\nUSD10\nEUR5", and an empty list gives an empty string.
        /// </summary>
        public string SenderCommisions
        {
            get
            {
                string text = string.Empty;
                foreach (var item in Fields71FCollection)
                {
                    text = text + "\n" + item.Value;
                }
                return text;
            }
        }

		/// <summary>
		/// Fields removed in the form. saveAllMessageFields saves each one with Deleted set, and
		/// formValuesForFields adds the delivery-control field to this list or takes it off.
		/// </summary>
		public List<RSWIFTMessageField> DeletedFields
		{
			get
			{
				if (m_DeletedFields == null)
				{
					m_DeletedFields = new List<RSWIFTMessageField>();
				}
				return m_DeletedFields;
			}
		}
		private List<RSWIFTMessageField> m_DeletedFields;

        /// <summary>
        /// Текущий формат поля, который отображается в окне. Формат - это строка содержащая tag:value поля SWIFT сообщения
        /// </summary>
        public string CurrentFieldFormat
        {
            get { return m_CurrentFieldFormat; }
            set
            {
                m_CurrentFieldFormat = value;
                RaisePropertyChanged(() => CurrentFieldFormat);
            }
        }
        private string m_CurrentFieldFormat;

        /// <summary>
        /// Unlike most field properties, the getter does not create the field and returns null when
        /// the message has no field 20.
        /// </summary>
        public RSWIFTMessageField Field20
        {
            get { return m_Field20; }
            set
            {
                if (m_Field20 == null)
                {
                    m_Field20 = RSWIFTMessageField.CreateNewSWIFTMessageField("20", "REF", "CRED", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field20.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field20);
                }
                m_Field20 = value;
                RaisePropertyChanged(() => Field20);
            }
        }
        private RSWIFTMessageField m_Field20;

        /// <summary>
        /// The edit is written straight into the field's Value and then checked. The first argument
        /// names the property the check result is recorded under.
        /// </summary>
        public string Field20Value
        {
            get
            {
                return Field20.Value;
            }
            set
            {
                Field20.Value = value;
                checkForSWIFTFormat("Field20Value", Field20.Value);
                RaisePropertyChanged(() => Field20Value);
            }
        }

        public RSWIFTMessageField Field13C
        {
            get { return m_Field13C; }
            set
            {
                if (m_Field13C == null)
                {
                    // /CLSTIME/0733+0200
                    m_Field13C = RSWIFTMessageField.CreateNewSWIFTMessageField("13", "C", "/CLSTIME/" + DateTime.Now.TimeOfDay.Hours + DateTime.Now.TimeOfDay.Minutes + "+" + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now), "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field13C.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field13C);
                }
                m_Field13C = value;
                RaisePropertyChanged(() => Field13C);
            }
        }
        private RSWIFTMessageField m_Field13C;

        public string Field13CValue
        {
            get
            {
                return Field13C.Value;
            }
            set
            {
                Field13C.Value = value;
                checkForSWIFTFormat("Field13CValue", Field13C.Value);
                RaisePropertyChanged(() => Field13CValue);
            }
        }

        public RSWIFTMessageField Field23B
        {
            get { return m_Field23B; }
            set
            {
                if (m_Field23B == null)
                {
                    m_Field23B = RSWIFTMessageField.CreateNewSWIFTMessageField("23", "B", "CRED", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field23B.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field23B);
                }
                m_Field23B = value;
                RaisePropertyChanged(() => Field23B);
            }
        }
        private RSWIFTMessageField m_Field23B;

        public string Field23BValue
        {
            get
            {
                return Field23B.Value;
            }
            set
            {
                Field23B.Value = value;
                checkForSWIFTFormat("Field23BValue", Field23B.Value);
                RaisePropertyChanged(() => Field23BValue);
            }
        }

        /// <summary>
        /// Bound list of 23E fields, created empty on first access. addBankInsctruction and
        /// removeBankInsctruction keep it in step with the message's field collection.
        /// </summary>
        public ObservableCollection<RSWIFTMessageField> Fields23ECollection
        {
            get { 
                    if(m_Fields23ECollection == null)
                    {
                        m_Fields23ECollection = new ObservableCollection<RSWIFTMessageField>();
                    }
                return m_Fields23ECollection; 
                    }
            set
            {
                m_Fields23ECollection = value;
                RaisePropertyChanged(() => Fields23ECollection);
            }
        }
        private ObservableCollection<RSWIFTMessageField> m_Fields23ECollection;

        /// <summary>
        /// Rewrites the selected 23E field as instruction code, '/', then this text. Code "CODE"
        /// with text "TEXT" gives "CODE/TEXT", and an empty text gives "CODE/". CurrentInstruction
        /// must be set while a field is selected.
        /// </summary>
        public string AddTextCurrentBankInstruction
        {
            get { return m_AddTextCurrentBankInstruction; }
            set
            {
                m_AddTextCurrentBankInstruction = value;
                if (CurrentField23E != null)
                {
                    CurrentField23E.Value = CurrentInstruction.StringID + "/" + AddTextCurrentBankInstruction;
                }
                checkForSWIFTFormat("AddTextCurrentBankInstruction", AddTextCurrentBankInstruction);
                RaisePropertyChanged(() => AddTextCurrentBankInstruction);
            }
        }
        private string m_AddTextCurrentBankInstruction;

        /// <summary>
        /// Instruction codes from the IntraBankOperationsCode standard collection, sorted by
        /// StringID and copied once into a new collection that later gets reuse.
        /// </summary>
        public QUARATOR.Collection.RStandardCollection BankInstructions
        {
            get
            {
                if (m_BankInstructions == null)
                {
                    var standartBankInstructionscollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.IntraBankOperationsCode).OrderBy(cur => cur.StringID);
                    m_BankInstructions = new RStandardCollection();
                    foreach (var item in standartBankInstructionscollection)
                    {
                        m_BankInstructions.Add(item);
                    }
                }
                return m_BankInstructions;
            }
        }
        private RStandardCollection m_BankInstructions;

        /// <summary>
        /// Selecting an instruction rewrites the selected 23E field with the new code and the
        /// current additional text, in the same "code/text" layout.
        /// </summary>
        public RStandardCollectionItem CurrentInstruction
        {
            get { return m_CurrentInstruction; }
            set
            {
                m_CurrentInstruction = value;
                if (CurrentField23E != null)
                {
                    CurrentField23E.Value = m_CurrentInstruction.StringID + "/" + AddTextCurrentBankInstruction;
                }
                RaisePropertyChanged(() => IsCurrentField23ENotBlocked);
                RaisePropertyChanged(() => CurrentInstruction);
            }
        }
        private QUARATOR.Collection.RStandardCollectionItem m_CurrentInstruction;

        /// <summary>
        /// Selecting a 23E field parses its value back into the instruction and text editors.
        /// </summary>
        public RSWIFTMessageField CurrentField23E
        {
            get { return m_CurrentField23E; }
            set
            {
                m_CurrentField23E = value;
                if (value != null)
                {
                    // "CODE/TEXT" splits into code "CODE" and text "TEXT". A value without '/'
                    // gives an empty text, parts after a second '/' are dropped, and a code with
                    // no matching instruction leaves m_CurrentInstruction null.
                    string[] mas = value.Value.Split(new string[] { "/" }, StringSplitOptions.None);
                    // Backing fields are written instead of the setters. The setters would rebuild
                    // the field value from a half-parsed state and change the text of the field
                    // just selected.
                    m_CurrentInstruction = BankInstructions.FirstOrDefault(cur => cur.StringID == mas[0]) as RStandardCollectionItem;
                    m_AddTextCurrentBankInstruction = mas.Count() > 1 ? mas[1] : string.Empty;
                }
                // With a null selection, the previous instruction and text stay in place and are
                // only announced again.
                RaisePropertyChanged(() => CurrentInstruction);
                RaisePropertyChanged(() => AddTextCurrentBankInstruction);
            }
        }
        private RSWIFTMessageField m_CurrentField23E;

        private RSWIFTMessageField m_Field26T;
        /// <summary>
        /// Created with an empty value on first access if the message has none, marked New and
        /// added to the message's field collection. Fields 36, 70, 71A, 71G, 72, 77B and 77T follow
        /// the same pattern.
        /// </summary>
        public RSWIFTMessageField Field26T
        {
            get
            {
                if (m_Field26T == null)
                {
                    m_Field26T = RSWIFTMessageField.CreateNewSWIFTMessageField("26", "T", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field26T.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field26T);
                }
                return m_Field26T;
            }
            set
            {
                if (m_Field26T == null)
                {
                    m_Field26T = RSWIFTMessageField.CreateNewSWIFTMessageField("26", "T", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field26T.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field26T);
                }
                m_Field26T = value;
                RaisePropertyChanged(() => Field26T);
            }
        }

        public string Field26TValue
        {
            get
            {
                return Field26T.Value;
            }
            set
            {
                Field26T.Value = value;
                checkForSWIFTFormat("Field26TValue", Field26T.Value);
                RaisePropertyChanged(() => Field26TValue);
            }
        }

        /// <summary>
        /// Field 32A's value is six date characters, three currency characters and the amount. The
        /// currency, amount and date properties each rewrite only their own slice of it.
        /// </summary>
        private RSWIFTMessageField m_Field32;
        /// <summary>
        /// The getter does not create the field. The currency, amount and date setters create it
        /// with "000000RUR0" when it is missing.
        /// </summary>
        public RSWIFTMessageField Field32
        {
            get
            {
                return m_Field32;
            }
            set
            {
                if (m_Field32 == null)
                {
                    m_Field32 = RSWIFTMessageField.CreateNewSWIFTMessageField("32", "A", "000000RUR0", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field32.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field32);
                }
                m_Field32 = value;
                RaisePropertyChanged(() => Field32);
            }
        }
        
        private ICurrency m_Field32ACurrency;
        public ICurrency Field32ACurrency
        {
            get
            {
                return m_Field32ACurrency;
            }
            set
            {
                // A missing field is created first, so the slicing below works on a value of at
                // least nine characters.
                if (m_Field32 == null)
                {
                    m_Field32 = RSWIFTMessageField.CreateNewSWIFTMessageField("32", "A", "000000RUR0", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field32.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field32);
                }
                m_Field32ACurrency = value;
                // Splices the currency into positions 6–8 and keeps date and amount. The currency's
                // short name is used, and a null currency keeps the stored code. The stored value
                // must be at least 9 characters long.
                Field32.Value = Field32.Value.Substring(0, 6) + (value != null ? value.ShortName : Field32.Value.Substring(6, 3)) + Field32.Value.Substring(9, Field32.Value.Length - 9);
                checkForSWIFTFormat("Field32ACurrency", Field32.Value);
                RaisePropertyChanged(() => Field32ACurrency);
            }
        }

        /// <summary>
        /// Everything from position 9 onwards. For "YYMMDDUSD1000,00" this is "1000,00", and a
        /// missing field or value gives an empty string.
        /// </summary>
        public string Field32ASumm
        {
            get
            {
                if (Field32 == null || Field32.Value == null) return string.Empty;
                return Field32.Value.Substring(9, Field32.Value.Length - 9);
            }
            set
            {
                if (m_Field32 == null)
                {
                    m_Field32 = RSWIFTMessageField.CreateNewSWIFTMessageField("32", "A", "000000RUR0", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field32.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field32);
                }
                // Keeps the date and currency and replaces the amount. A value ending "USD1000,00"
                // set to "250" ends "USD250".
                Field32.Value = Field32.Value.Substring(0, 9) + value;
                checkForSWIFTFormat("Field32ASumm", Field32.Value);
                RaisePropertyChanged(() => Field32ASumm);
            }
        }

        private DateTime m_Field32ADate;
        public DateTime Field32ADate
        {
            get
            {
                return m_Field32ADate;
            }
            set
            {
                if (m_Field32 == null)
                {
                    m_Field32 = RSWIFTMessageField.CreateNewSWIFTMessageField("32", "A", "000000RUR0", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field32.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field32);
                }
                m_Field32ADate = value;
                // Writes the last two digits of the four-digit year, then month and day padded to
                // two digits, then keeps the currency and amount from position 6. Month 3 and day
                // 7 give "03" and "07".
                Field32.Value = value.Year.ToString().Substring(2, 2)
                                + value.Month.ToString().PadLeft(2, '0')
                                + value.Day.ToString().PadLeft(2, '0')
                                + Field32.Value.Substring(6, Field32.Value.Length - 6);
                checkForSWIFTFormat("Field32ADate", Field32.Value);
                RaisePropertyChanged(() => Field32ADate);
            }
        }

        private RSWIFTMessageField m_Field33;
        /// <summary>
        /// Field 33B holds a three-letter currency and an amount. Like 32A, the field is created
        /// only by its part setters, here with "RUR0".
        /// </summary>
        public RSWIFTMessageField Field33
        {
            get
            {
                return m_Field33;
            }
            set
            {
                if (m_Field33 == null)
                {
                    m_Field33 = RSWIFTMessageField.CreateNewSWIFTMessageField("33", "B", "RUR0", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field33.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field33);
                }
                m_Field33 = value;
                RaisePropertyChanged(() => Field33);
            }
        }

        private ICurrency m_Field33BCurrency;
        public ICurrency Field33BCurrency
        {
            get
            {
                return m_Field33BCurrency;
            }
            set
            {
                if (m_Field33 == null)
                {
                    m_Field33 = RSWIFTMessageField.CreateNewSWIFTMessageField("33", "B", "RUR0", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field33.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field33);
                }
                m_Field33BCurrency = value;
                // Replaces the first three characters with the currency's short name, or keeps
                // them when the currency is null. The amount from position 3 onwards is kept.
                Field33.Value = (value != null ? value.ShortName : Field33.Value.Substring(0, 3)) + Field33.Value.Substring(3, Field33.Value.Length - 3);
                checkForSWIFTFormat("Field33BCurrency", Field33.Value);
                RaisePropertyChanged(() => Field33BCurrency);
            }
        }

        public string Field33BSumm
        {
            get
            {
                if (Field33 == null || Field33.Value == null) return string.Empty;
                // The amount after the three currency characters, so "USD500" gives "500".
                return Field33.Value.Substring(3, Field33.Value.Length - 3);
            }
            set
            {
                if (m_Field33 == null)
                {
                    m_Field33 = RSWIFTMessageField.CreateNewSWIFTMessageField("33", "B", "RUR0", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field33.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field33);
                }
                // Keeps the three currency characters and replaces the rest with the new amount.
                Field33.Value = Field33.Value.Substring(0, 3) + value;
                checkForSWIFTFormat("Field33BSumm", Field33.Value);
                RaisePropertyChanged(() => Field33BSumm);
            }
        }

        private RSWIFTMessageField m_Field36;
        public RSWIFTMessageField Field36
        {
            get
            {
                if (m_Field36 == null)
                {
                    m_Field36 = RSWIFTMessageField.CreateNewSWIFTMessageField("36", "", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field36.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field36);
                }
                return m_Field36;
            }
            set
            {
                if (m_Field36 == null)
                {
                    m_Field36 = RSWIFTMessageField.CreateNewSWIFTMessageField("36", "", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field36.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field36);
                }
                m_Field36 = value;
                checkForSWIFTFormat("Field36", Field33.Value);
                RaisePropertyChanged(() => Field36);
            }
        }

        public string Field36Value
        {
            get
            {
                return Field36.Value;
            }
            set
            {
                Field36.Value = value;
                checkForSWIFTFormat("Field36Value", Field36.Value);
                RaisePropertyChanged(() => Field36Value);
            }
        }

        #region 50

        /// <summary>
        /// Field 50 is created on first access through InitialiseField50, so Field50Option and the
        /// enabled checks never see a null field.
        /// </summary>
        public RSWIFTMessageField Field50
        {
            get
            {
                if (m_Field50 == null) InitialiseField50();
                return m_Field50;
            }
            set
            {
                if (m_Field50 == null) InitialiseField50();
                m_Field50 = value;
                RaisePropertyChanged(() => Field50);
            }
        }
        private RSWIFTMessageField m_Field50;
        /// <summary>
        /// Creates field 50 with option A and an empty value, marks it New, and adds it to the
        /// message's field collection with AddWithOrder.
        /// </summary>
        private void InitialiseField50()
        {
            m_Field50 = RSWIFTMessageField.CreateNewSWIFTMessageField("50", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);
            m_Field50.New = true;
            this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field50);
        }

        /// <summary>
        /// The account is held apart from the field. When saving, formValuesForFields joins it with
        /// the BEI or with name and address into Field50.Value.
        /// </summary>
        public string Field50AccountNumber
        {
            get
            {
                return m_Field50AccountNumber;
            }
            set
            {
                if (m_Field50 == null) InitialiseField50();
                m_Field50AccountNumber = value;
                // The length check runs only when the format check passes, and the account lookup
                // only when the cleaned number is 20 characters long.
                bool isNormalSWIFT = checkForSWIFTFormatBool("SenderAccountNumber", Field50AccountNumber);
                if (isNormalSWIFT && checkSenderAccountLength())
                {
                    checkSenderAccountExists();
                }
                RaisePropertyChanged(() => Field50AccountNumber);
            }
        }
        private string m_Field50AccountNumber;

        /// <summary>
        /// Checked with checkForSWIFTCode and written into the field only under option A.
        /// </summary>
        public string Field50BEI
        {
            get
            {
                return m_Field50BEI;
            }
            set
            {
                if (m_Field50 == null) InitialiseField50();
                m_Field50BEI = value;
                checkForSWIFTCode("Field50BEI", Field50BEI);
                RaisePropertyChanged(() => Field50BEI);
            }
        }
        private string m_Field50BEI;

        /// <summary>
        /// Written into the field under options F and K, after the account and a line break.
        /// </summary>
        public string Field50NameAndAddress
        {
            get
            {
                return m_Field50NameAndAddress;
            }
            set
            {
                if (m_Field50 == null) InitialiseField50();
                m_Field50NameAndAddress = value;
                checkForSWIFTFormat("Field50NameAndAddress", Field50NameAndAddress);
                RaisePropertyChanged(() => Field50NameAndAddress);
            }
        }
        private string m_Field50NameAndAddress;

        /// <summary>
        /// Setting true writes option A into field 50; setting false leaves the stored option. The
        /// other option flags are not cleared here.
        /// </summary>
        public bool IsField50OptionAEnabled
        {
            get
            {
                return m_IsField50OptionAEnabled;
            }
            set
            {
                m_IsField50OptionAEnabled = value;
                if (value)
                {
                    Field50Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField50OptionAEnabled);
                RaisePropertyChanged(() => IsField50BEIEnabled);
                RaisePropertyChanged(() => IsField50NameAddressEnabled);
            }
        }
        private bool m_IsField50OptionAEnabled;

        public bool IsField50OptionFEnabled
        {
            get
            {
                return m_IsField50OptionFEnabled;
            }
            set
            {
                m_IsField50OptionFEnabled = value;
                if (value)
                {
                    Field50Option = RSWIFTOptions.F;
                }
                RaisePropertyChanged(() => IsField50OptionFEnabled);
                RaisePropertyChanged(() => IsField50BEIEnabled);
                RaisePropertyChanged(() => IsField50NameAddressEnabled);
            }
        }
        private bool m_IsField50OptionFEnabled;

        public bool IsField50OptionKEnabled
        {
            get
            {
                return m_IsField50OptionKEnabled;
            }
            set
            {
                m_IsField50OptionKEnabled = value;
                if (value)
                {
                    Field50Option = RSWIFTOptions.K;
                }
                RaisePropertyChanged(() => IsField50OptionKEnabled);
                RaisePropertyChanged(() => IsField50BEIEnabled);
                RaisePropertyChanged(() => IsField50NameAddressEnabled);
            }
        }
        private bool m_IsField50OptionKEnabled;

        /// <summary>
        /// BEI editing follows option A, and name-and-address editing follows options F or K.
        /// </summary>
        public bool IsField50BEIEnabled
        {
            get
            {
                return IsField50OptionAEnabled;
            }
        }

        public bool IsField50NameAddressEnabled
        {
            get
            {
                return IsField50OptionKEnabled || IsField50OptionFEnabled;
            }
        }

        #endregion 50

        #region 51

        /// <summary>
        /// Creates field 51 with option A only when none is held, so repeated calls create nothing
        /// further.
        /// </summary>
        private void InitialiseField51()
        {
            if (m_Field51 == null)
            {
                m_Field51 = RSWIFTMessageField.CreateNewSWIFTMessageField("51", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);

                m_Field51.New = true;
                this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field51);
            }
        }

        public RSWIFTMessageField Field51
        {
            get
            {
                if (m_Field51 == null) InitialiseField51();
                return m_Field51;
            }
            set
            {
                if (m_Field51 == null) InitialiseField51();
                m_Field51 = value;
                RaisePropertyChanged(() => Field51);
            }
        }
        private RSWIFTMessageField m_Field51;

        /// <summary>
        /// The account and BEI of field 51 are joined with a line break by formValuesForFields
        /// whenever option A is set.
        /// </summary>
        public string Field51AccountNumber
        {
            get
            {
                return m_Field51AccountNumber;
            }
            set
            {
                if (m_Field51 == null) InitialiseField51();
                m_Field51AccountNumber = value;
                checkForSWIFTFormat("Field51AccountNumber", Field51AccountNumber);
                RaisePropertyChanged(() => Field51AccountNumber);
            }
        }
        private string m_Field51AccountNumber;

        public string Field51BEI
        {
            get
            {
                return m_Field51BEI;
            }
            set
            {
                if (m_Field51 == null) InitialiseField51();
                m_Field51BEI = value;
                checkForSWIFTCode("Field51BEI", Field51BEI);
                RaisePropertyChanged(() => Field51BEI);
            }
        }
        private string m_Field51BEI;

        /// <summary>
        /// Setting true writes option A into field 51 and refreshes the BEI enabled flag.
        /// </summary>
        public bool IsField51OptionAEnabled
        {
            get
            {
                return m_IsField51OptionAEnabled;
            }
            set
            {
                m_IsField51OptionAEnabled = value;
                if (value)
                {
                    Field51Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField51OptionAEnabled);
                RaisePropertyChanged(() => IsField51BEIEnabled);
            }
        }
        private bool m_IsField51OptionAEnabled;

        public bool IsField51BEIEnabled
        {
            get
            {
                return IsField51OptionAEnabled;
            }
        }


        #endregion 51

        #region 52

        /// <summary>
        /// Same creation as InitialiseField51, for field 52. The initialisers for fields 53 to 59
        /// follow it.
        /// </summary>
        private void InitialiseField52()
        {
            if (m_Field52 == null)
            {
                m_Field52 = RSWIFTMessageField.CreateNewSWIFTMessageField("52", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);

                m_Field52.New = true;
                this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field52);
            }
        }

        public RSWIFTMessageField Field52
        {
            get
            {
                if (m_Field52 == null) InitialiseField52();
                return m_Field52;
            }
            set
            {
                if (m_Field52 == null) InitialiseField52();
                m_Field52 = value;
                RaisePropertyChanged(() => Field52);
            }
        }
        private RSWIFTMessageField m_Field52;

        /// <summary>
        /// Under option A this account is joined with the SWIFT code. Under option D it is not
        /// written into the field.
        /// </summary>
        public string Field52AccountNumber
        {
            get
            {
                return m_Field52AccountNumber;
            }
            set
            {
                if (m_Field52 == null) InitialiseField52();
                m_Field52AccountNumber = value;
                checkForSWIFTFormat("Field52AccountNumber", Field52AccountNumber);
                RaisePropertyChanged(() => Field52AccountNumber);
            }
        }
        private string m_Field52AccountNumber;

        public string Field52SWIFT
        {
            get
            {
                return m_Field52SWIFT;
            }
            set
            {
                if (m_Field52 == null) InitialiseField52();
                m_Field52SWIFT = value;
                checkForSWIFTCode("Field52SWIFT", Field52SWIFT);
                RaisePropertyChanged(() => Field52SWIFT);
            }
        }
        private string m_Field52SWIFT;

        public string Field52NameAndAddress
        {
            get
            {
                return m_Field52NameAndAddress;
            }
            set
            {
                if (m_Field52 == null) InitialiseField52();
                m_Field52NameAndAddress = value;
                checkForSWIFTFormat("Field52NameAndAddress", Field52NameAndAddress);
                RaisePropertyChanged(() => Field52NameAndAddress);
            }
        }
        private string m_Field52NameAndAddress;

        /// <summary>
        /// Setting true writes option A into field 52 and refreshes all three enabled flags, since
        /// one option change can switch any of them.
        /// </summary>
        public bool IsField52OptionAEnabled
        {
            get
            {
                return m_IsField52OptionAEnabled;
            }
            set
            {
                m_IsField52OptionAEnabled = value;
                if (value)
                {
                    Field52Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField52OptionAEnabled);
                RaisePropertyChanged(() => IsField52AccountEnabled);
                RaisePropertyChanged(() => IsField52SWIFTEnabled);
                RaisePropertyChanged(() => IsField52NameAddressEnabled);
            }
        }
        private bool m_IsField52OptionAEnabled;

        /// <summary>
        /// Setting true writes option D into field 52. Option A's flag is not cleared here.
        /// </summary>
        public bool IsField52OptionDEnabled
        {
            get
            {
                return m_IsField52OptionDEnabled;
            }
            set
            {
                m_IsField52OptionDEnabled = value;
                if (value)
                {
                    Field52Option = RSWIFTOptions.D;
                }
                RaisePropertyChanged(() => IsField52OptionDEnabled);
                RaisePropertyChanged(() => IsField52AccountEnabled);
                RaisePropertyChanged(() => IsField52SWIFTEnabled);
                RaisePropertyChanged(() => IsField52NameAddressEnabled);
            }
        }
        private bool m_IsField52OptionDEnabled;

        /// <summary>
        /// With option A the account and SWIFT code are editable; with option D only name and
        /// address.
        /// </summary>
        public bool IsField52AccountEnabled
        {
            get
            {
                return IsField52OptionAEnabled;
            }
        }

        public bool IsField52SWIFTEnabled
        {
            get
            {
                return IsField52OptionAEnabled;
            }
        }

        public bool IsField52NameAddressEnabled
        {
            get
            {
                return IsField52OptionDEnabled;
            }
        }

        #endregion 52

        #region 53

        private void InitialiseField53()
        {
            if (m_Field53 == null)
            {
                m_Field53 = RSWIFTMessageField.CreateNewSWIFTMessageField("53", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                m_Field53.New = true;
                this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field53);
            }
        }

        public RSWIFTMessageField Field53
        {
            get
            {
                if (m_Field53 == null) InitialiseField53();
                return m_Field53;
            }
            set
            {
                if (m_Field53 == null) InitialiseField53();
                m_Field53 = value;
                RaisePropertyChanged(() => Field53);
            }
        }
        private RSWIFTMessageField m_Field53;

        /// <summary>
        /// Unlike the other account getters, this getter also creates field 53 if it is missing.
        /// </summary>
        public string Field53AccountNumber
        {
            get
            {
                if (m_Field53 == null) InitialiseField53();
                return m_Field53AccountNumber;
            }
            set
            {
                if (m_Field53 == null) InitialiseField53();
                m_Field53AccountNumber = value;
                checkForSWIFTFormat("Field53AccountNumber", Field53AccountNumber);
                RaisePropertyChanged(() => Field53AccountNumber);
            }
        }
        private string m_Field53AccountNumber;

        public string Field53SWIFT
        {
            get
            {
                return m_Field53SWIFT;
            }
            set
            {
                if (m_Field53 == null) InitialiseField53();
                m_Field53SWIFT = value;
                checkForSWIFTCode("Field53SWIFT", Field53SWIFT);
                RaisePropertyChanged(() => Field53SWIFT);
            }
        }
        private string m_Field53SWIFT;

        public string Field53NameAndAddress
        {
            get
            {
                return m_Field53NameAndAddress;
            }
            set
            {
                if (m_Field53 == null) InitialiseField53();
                m_Field53NameAndAddress = value;
                checkForSWIFTFormat("Field53NameAndAddress", Field53NameAndAddress);
                RaisePropertyChanged(() => Field53NameAndAddress);
            }
        }
        private string m_Field53NameAndAddress;

        /// <summary>
        /// Each option flag of field 53 writes its letter into the field when set true and
        /// refreshes the three enabled flags.
        /// </summary>
        public bool IsField53OptionAEnabled
        {
            get
            {
                return m_IsField53OptionAEnabled;
            }
            set
            {
                m_IsField53OptionAEnabled = value;
                if (value)
                {
                    Field53Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField53OptionAEnabled);
                RaisePropertyChanged(() => IsField53AccountEnabled);
                RaisePropertyChanged(() => IsField53SWIFTEnabled);
                RaisePropertyChanged(() => IsField53NameAddressEnabled);
            }
        }
        private bool m_IsField53OptionAEnabled;

        /// <summary>
        /// Option B carries only the account line for field 53.
        /// </summary>
        public bool IsField53OptionBEnabled
        {
            get
            {
                return m_IsField53OptionBEnabled;
            }
            set
            {
                m_IsField53OptionBEnabled = value;
                if (value)
                {
                    Field53Option = RSWIFTOptions.B;
                }
                RaisePropertyChanged(() => IsField53OptionBEnabled);
                RaisePropertyChanged(() => IsField53AccountEnabled);
                RaisePropertyChanged(() => IsField53SWIFTEnabled);
                RaisePropertyChanged(() => IsField53NameAddressEnabled);
            }
        }
        private bool m_IsField53OptionBEnabled;

        public bool IsField53OptionDEnabled
        {
            get
            {
                return m_IsField53OptionDEnabled;
            }
            set
            {
                m_IsField53OptionDEnabled = value;
                if (value)
                {
                    Field53Option = RSWIFTOptions.D;
                }
                RaisePropertyChanged(() => IsField53OptionDEnabled);
                RaisePropertyChanged(() => IsField53AccountEnabled);
                RaisePropertyChanged(() => IsField53SWIFTEnabled);
                RaisePropertyChanged(() => IsField53NameAddressEnabled);
            }
        }
        private bool m_IsField53OptionDEnabled;

        /// <summary>
        /// Account editing is on for options A and B, the SWIFT code only for A, and name and
        /// address only for D.
        /// </summary>
        public bool IsField53AccountEnabled
        {
            get
            {
                return IsField53OptionAEnabled || IsField53OptionBEnabled;
            }
        }

        public bool IsField53SWIFTEnabled
        {
            get
            {
                return IsField53OptionAEnabled;
            }
        }

        public bool IsField53NameAddressEnabled
        {
            get
            {
                return IsField53OptionDEnabled;
            }
        }

        #endregion 53

        #region 54

        private void InitialiseField54()
        {
            if (m_Field54 == null)
            {
                m_Field54 = RSWIFTMessageField.CreateNewSWIFTMessageField("54", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                m_Field54.New = true;
                this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field54);
            }
        }

        public RSWIFTMessageField Field54
        {
            get
            {
                if (m_Field54 == null) InitialiseField54();
                return m_Field54;
            }
            set
            {
                if (m_Field54 == null) InitialiseField54();
                m_Field54 = value;
                RaisePropertyChanged(() => Field54);
            }
        }
        private RSWIFTMessageField m_Field54;

        public string Field54AccountNumber
        {
            get
            {
                return m_Field54AccountNumber;
            }
            set
            {
                if (m_Field54 == null) InitialiseField54();
                m_Field54AccountNumber = value;
                checkForSWIFTFormat("Field54AccountNumber", Field54AccountNumber);
                RaisePropertyChanged(() => Field54AccountNumber);
            }
        }
        private string m_Field54AccountNumber;

        public string Field54SWIFT
        {
            get
            {
                return m_Field54SWIFT;
            }
            set
            {
                if (m_Field54 == null) InitialiseField54();
                m_Field54SWIFT = value;
                checkForSWIFTCode("Field54SWIFT", Field54SWIFT);
                RaisePropertyChanged(() => Field54SWIFT);
            }
        }
        private string m_Field54SWIFT;

        public string Field54NameAndAddress
        {
            get
            {
                return m_Field54NameAndAddress;
            }
            set
            {
                if (m_Field54 == null) InitialiseField54();
                m_Field54NameAndAddress = value;
                checkForSWIFTFormat("Field54NameAndAddress", Field54NameAndAddress);
                RaisePropertyChanged(() => Field54NameAndAddress);
            }
        }
        private string m_Field54NameAndAddress;

        /// <summary>
        /// Field 54 repeats field 53's options and enabled rules.
        /// </summary>
        public bool IsField54OptionAEnabled
        {
            get
            {
                return m_IsField54OptionAEnabled;
            }
            set
            {
                m_IsField54OptionAEnabled = value;
                if (value)
                {
                    Field54Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField54OptionAEnabled);
                RaisePropertyChanged(() => IsField54AccountEnabled);
                RaisePropertyChanged(() => IsField54SWIFTEnabled);
                RaisePropertyChanged(() => IsField54NameAddressEnabled);
            }
        }
        private bool m_IsField54OptionAEnabled;

        public bool IsField54OptionBEnabled
        {
            get
            {
                return m_IsField54OptionBEnabled;
            }
            set
            {
                m_IsField54OptionBEnabled = value;
                if (value)
                {
                    Field54Option = RSWIFTOptions.B;
                }
                RaisePropertyChanged(() => IsField54OptionBEnabled);
                RaisePropertyChanged(() => IsField54AccountEnabled);
                RaisePropertyChanged(() => IsField54SWIFTEnabled);
                RaisePropertyChanged(() => IsField54NameAddressEnabled);
            }
        }
        private bool m_IsField54OptionBEnabled;

        public bool IsField54OptionDEnabled
        {
            get
            {
                return m_IsField54OptionDEnabled;
            }
            set
            {
                m_IsField54OptionDEnabled = value;
                if (value)
                {
                    Field54Option = RSWIFTOptions.D;
                }
                RaisePropertyChanged(() => IsField54OptionDEnabled);
                RaisePropertyChanged(() => IsField54AccountEnabled);
                RaisePropertyChanged(() => IsField54SWIFTEnabled);
                RaisePropertyChanged(() => IsField54NameAddressEnabled);
            }
        }
        private bool m_IsField54OptionDEnabled;

        /// <summary>
        /// Same rule as field 53: account editing for options A or B.
        /// </summary>
        public bool IsField54AccountEnabled
        {
            get
            {
                return IsField54OptionAEnabled || IsField54OptionBEnabled;
            }
        }

        public bool IsField54SWIFTEnabled
        {
            get
            {
                return IsField54OptionAEnabled;
            }
        }

        public bool IsField54NameAddressEnabled
        {
            get
            {
                return IsField54OptionDEnabled;
            }
        }

        #endregion 54

        #region 55

        private void InitialiseField55()
        {
            if (m_Field55 == null)
            {
                m_Field55 = RSWIFTMessageField.CreateNewSWIFTMessageField("55", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                m_Field55.New = true;
                this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field55);
            }
        }

        public RSWIFTMessageField Field55
        {
            get
            {
                if (m_Field55 == null) InitialiseField55();
                return m_Field55;
            }
            set
            {
                if (m_Field55 == null) InitialiseField55();
                m_Field55 = value;
                RaisePropertyChanged(() => Field55);
            }
        }
        private RSWIFTMessageField m_Field55;

        public string Field55AccountNumber
        {
            get
            {
                return m_Field55AccountNumber;
            }
            set
            {
                if (m_Field55 == null) InitialiseField55();
                m_Field55AccountNumber = value;
                checkForSWIFTFormat("Field55AccountNumber", Field55AccountNumber);
                RaisePropertyChanged(() => Field55AccountNumber);
            }
        }
        private string m_Field55AccountNumber;

        public string Field55SWIFT
        {
            get
            {
                return m_Field55SWIFT;
            }
            set
            {
                if (m_Field55 == null) InitialiseField55();
                m_Field55SWIFT = value;
                checkForSWIFTCode("Field55SWIFT", Field55SWIFT);
                RaisePropertyChanged(() => Field55SWIFT);
            }
        }
        private string m_Field55SWIFT;

        public string Field55NameAndAddress
        {
            get
            {
                return m_Field55NameAndAddress;
            }
            set
            {
                if (m_Field55 == null) InitialiseField55();
                m_Field55NameAndAddress = value;
                checkForSWIFTFormat("Field55NameAndAddress", Field55NameAndAddress);
                RaisePropertyChanged(() => Field55NameAndAddress);
            }
        }
        private string m_Field55NameAndAddress;

        /// <summary>
        /// Field 55 repeats field 53's options and enabled rules.
        /// </summary>
        public bool IsField55OptionAEnabled
        {
            get
            {
                return m_IsField55OptionAEnabled;
            }
            set
            {
                m_IsField55OptionAEnabled = value;
                if (value)
                {
                    Field55Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField55OptionAEnabled);
                RaisePropertyChanged(() => IsField55AccountEnabled);
                RaisePropertyChanged(() => IsField55SWIFTEnabled);
                RaisePropertyChanged(() => IsField55NameAddressEnabled);
            }
        }
        private bool m_IsField55OptionAEnabled;

        public bool IsField55OptionBEnabled
        {
            get
            {
                return m_IsField55OptionBEnabled;
            }
            set
            {
                m_IsField55OptionBEnabled = value;
                if (value)
                {
                    Field55Option = RSWIFTOptions.B;
                }
                RaisePropertyChanged(() => IsField55OptionBEnabled);
                RaisePropertyChanged(() => IsField55AccountEnabled);
                RaisePropertyChanged(() => IsField55SWIFTEnabled);
                RaisePropertyChanged(() => IsField55NameAddressEnabled);
            }
        }
        private bool m_IsField55OptionBEnabled;

        public bool IsField55OptionDEnabled
        {
            get
            {
                return m_IsField55OptionDEnabled;
            }
            set
            {
                m_IsField55OptionDEnabled = value;
                if (value)
                {
                    Field55Option = RSWIFTOptions.D;
                }
                RaisePropertyChanged(() => IsField55OptionDEnabled);
                RaisePropertyChanged(() => IsField55AccountEnabled);
                RaisePropertyChanged(() => IsField55SWIFTEnabled);
                RaisePropertyChanged(() => IsField55NameAddressEnabled);
            }
        }
        private bool m_IsField55OptionDEnabled;

        /// <summary>
        /// Same rule as fields 53 and 54: account editing for options A or B.
        /// </summary>
        public bool IsField55AccountEnabled
        {
            get
            {
                return IsField55OptionAEnabled || IsField55OptionBEnabled;
            }
        }

        public bool IsField55SWIFTEnabled
        {
            get
            {
                return IsField55OptionAEnabled;
            }
        }

        public bool IsField55NameAddressEnabled
        {
            get
            {
                return IsField55OptionDEnabled;
            }
        }

        #endregion 55

        #region 56

        private void InitialiseField56()
        {
            if (m_Field56 == null)
            {
                m_Field56 = RSWIFTMessageField.CreateNewSWIFTMessageField("56", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                m_Field56.New = true;
                this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field56);
            }
        }

        public RSWIFTMessageField Field56
        {
            get
            {
                if (m_Field56 == null) InitialiseField56();
                return m_Field56;
            }
            set
            {
                if (m_Field56 == null) InitialiseField56();
                m_Field56 = value;
                RaisePropertyChanged(() => Field56);
            }
        }
        private RSWIFTMessageField m_Field56;

        public string Field56AccountNumber
        {
            get
            {
                return m_Field56AccountNumber;
            }
            set
            {
                if (m_Field56 == null) InitialiseField56();
                m_Field56AccountNumber = value;
                checkForSWIFTFormat("Field56AccountNumber", Field56AccountNumber);
                RaisePropertyChanged(() => Field56AccountNumber);
            }
        }
        private string m_Field56AccountNumber;

        public string Field56SWIFT
        {
            get
            {
                return m_Field56SWIFT;
            }
            set
            {
                if (m_Field56 == null) InitialiseField56();
                m_Field56SWIFT = value;
                checkForSWIFTCode("Field56SWIFT", Field56SWIFT);
                RaisePropertyChanged(() => Field56SWIFT);
            }
        }
        private string m_Field56SWIFT;

        public string Field56NameAndAddress
        {
            get
            {
                return m_Field56NameAndAddress;
            }
            set
            {
                if (m_Field56 == null) InitialiseField56();
                m_Field56NameAndAddress = value;
                checkForSWIFTFormat("Field56NameAndAddress", Field56NameAndAddress);
                RaisePropertyChanged(() => Field56NameAndAddress);
            }
        }
        private string m_Field56NameAndAddress;

        /// <summary>
        /// Clearing systems offered for field 56, loaded once from the SWIFTClearingSystems
        /// standard collection.
        /// </summary>
        public RStandardCollection ClearingSystemsDictionaryField56
        {
            get
            {
                if (m_ClearingSystemsDictionaryField56 == null)
                {
                    m_ClearingSystemsDictionaryField56 = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTClearingSystems);
                    // The entries whose StringID is "PL" or "ZA" are removed, so they are absent
                    // from field 56's list and CurrentField56ClearingSystem resolves to null for
                    // them. Field 57's dictionary keeps them.
                    m_ClearingSystemsDictionaryField56.Remove(m_ClearingSystemsDictionaryField56.FirstOrDefault(cur => cur.StringID == "PL"));
                    m_ClearingSystemsDictionaryField56.Remove(m_ClearingSystemsDictionaryField56.FirstOrDefault(cur => cur.StringID == "ZA"));
                }
                return m_ClearingSystemsDictionaryField56;
            }
        }
        private RStandardCollection m_ClearingSystemsDictionaryField56;

        /// <summary>
        /// Resolves the selected two-letter code to its dictionary entry. When no entry has that
        /// StringID the result is null, and checkForClearingSystemCodeFormat then reports a missing
        /// clearing system.
        /// </summary>
        public RStandardCollectionItem CurrentField56ClearingSystem
        {
            get
            {
                return ClearingSystemsDictionaryField56.FirstOrDefault(cur => cur.StringID == Field56ClearingSystem) as RStandardCollectionItem;
            }
        }

        /// <summary>
        /// Every change re-runs the code check against the newly selected system, so switching
        /// systems can set or clear the error on the code field.
        /// </summary>
        public string Field56ClearingSystem
        {
            get
            {
                return m_Field56ClearingSystem;
            }
            set
            {
                if (m_Field56 == null) InitialiseField56();
                m_Field56ClearingSystem = value;
                checkForSWIFTFormat("Field56ClearingSystem", Field56ClearingSystem);
                checkForClearingSystemCodeFormat("Field56ClearingSystem", "Field56ClearingSystemCode", Field56ClearingSystemCode, CurrentField56ClearingSystem);
                RaisePropertyChanged(() => Field56ClearingSystem);
            }
        }
        private string m_Field56ClearingSystem;

        /// <summary>
        /// Checked against the format rule of the clearing system selected at that moment.
        /// </summary>
        public string Field56ClearingSystemCode
        {
            get
            {
                return m_Field56ClearingSystemCode;
            }
            set
            {
                if (m_Field56 == null) InitialiseField56();
                m_Field56ClearingSystemCode = value;
                checkForSWIFTFormat("Field56ClearingSystemCode", Field56ClearingSystemCode);
                checkForClearingSystemCodeFormat("Field56ClearingSystem", "Field56ClearingSystemCode", Field56ClearingSystemCode, CurrentField56ClearingSystem);
                RaisePropertyChanged(() => Field56ClearingSystemCode);
            }
        }
        private string m_Field56ClearingSystemCode;

        /// <summary>
        /// Each option flag of field 56 refreshes all four dependent enabled flags, since one
        /// option change can alter any of them.
        /// </summary>
        public bool IsField56OptionAEnabled
        {
            get
            {
                return m_IsField56OptionAEnabled;
            }
            set
            {
                m_IsField56OptionAEnabled = value;
                if (value)
                {
                    Field56Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField56OptionAEnabled);
                RaisePropertyChanged(() => IsField56AccountEnabled);
                RaisePropertyChanged(() => IsField56SWIFTEnabled);
                RaisePropertyChanged(() => IsField56NameAddressEnabled);
                RaisePropertyChanged(() => IsField56ClearingSystemCodeEnabled);
            }
        }
        private bool m_IsField56OptionAEnabled;

        /// <summary>
        /// Setting true writes option C, which enables only the clearing system and code editors.
        /// </summary>
        public bool IsField56OptionCEnabled
        {
            get
            {
                return m_IsField56OptionCEnabled;
            }
            set
            {
                m_IsField56OptionCEnabled = value;
                if (value)
                {
                    Field56Option = RSWIFTOptions.C;
                }
                RaisePropertyChanged(() => IsField56OptionCEnabled);
                RaisePropertyChanged(() => IsField56AccountEnabled);
                RaisePropertyChanged(() => IsField56SWIFTEnabled);
                RaisePropertyChanged(() => IsField56NameAddressEnabled);
                RaisePropertyChanged(() => IsField56ClearingSystemCodeEnabled);
            }
        }
        private bool m_IsField56OptionCEnabled;

        public bool IsField56OptionDEnabled
        {
            get
            {
                return m_IsField56OptionDEnabled;
            }
            set
            {
                m_IsField56OptionDEnabled = value;
                if (value)
                {
                    Field56Option = RSWIFTOptions.D;
                }
                RaisePropertyChanged(() => IsField56OptionDEnabled);
                RaisePropertyChanged(() => IsField56AccountEnabled);
                RaisePropertyChanged(() => IsField56SWIFTEnabled);
                RaisePropertyChanged(() => IsField56NameAddressEnabled);
                RaisePropertyChanged(() => IsField56ClearingSystemCodeEnabled);
            }
        }
        private bool m_IsField56OptionDEnabled;

        public bool IsField56AccountEnabled
        {
            get
            {
                return IsField56OptionAEnabled;
            }
        }

        public bool IsField56SWIFTEnabled
        {
            get
            {
                return IsField56OptionAEnabled;
            }
        }

        public bool IsField56NameAddressEnabled
        {
            get
            {
                return IsField56OptionDEnabled;
            }
        }

        /// <summary>
        /// The clearing system and code are editable only with option C.
        /// </summary>
        public bool IsField56ClearingSystemCodeEnabled
        {
            get
            {
                return IsField56OptionCEnabled;
            }
        }

        #endregion 56

        #region 57

        private void InitialiseField57()
        {
            if (m_Field57 == null)
            {
                m_Field57 = RSWIFTMessageField.CreateNewSWIFTMessageField("57", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                m_Field57.New = true;
                this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field57);
            }
        }

        public RSWIFTMessageField Field57
        {
            get
            {
                if (m_Field57 == null) InitialiseField57();
                return m_Field57;
            }
            set
            {
                if (m_Field57 == null) InitialiseField57();
                m_Field57 = value;
                RaisePropertyChanged(() => Field57);
            }
        }
        private RSWIFTMessageField m_Field57;

        public string Field57AccountNumber
        {
            get
            {
                return m_Field57AccountNumber;
            }
            set
            {
                if (m_Field57 == null) InitialiseField57();
                m_Field57AccountNumber = value;
                checkForSWIFTFormat("Field57AccountNumber", Field57AccountNumber);
                RaisePropertyChanged(() => Field57AccountNumber);
            }
        }
        private string m_Field57AccountNumber;

        public string Field57SWIFT
        {
            get
            {
                return m_Field57SWIFT;
            }
            set
            {
                if (m_Field57 == null) InitialiseField57();
                m_Field57SWIFT = value;
                checkForSWIFTCode("Field57SWIFT", Field57SWIFT);
                RaisePropertyChanged(() => Field57SWIFT);
            }
        }
        private string m_Field57SWIFT;

        public string Field57NameAndAddress
        {
            get
            {
                return m_Field57NameAndAddress;
            }
            set
            {
                if (m_Field57 == null) InitialiseField57();
                m_Field57NameAndAddress = value;
                checkForSWIFTFormat("Field57NameAndAddress", Field57NameAndAddress);
                RaisePropertyChanged(() => Field57NameAndAddress);
            }
        }
        private string m_Field57NameAndAddress;

        public string Field57ClearingSystem
        {
            get
            {
                return m_Field57ClearingSystem;
            }
            set
            {
                if (m_Field57 == null) InitialiseField57();
                m_Field57ClearingSystem = value;
                checkForSWIFTFormat("Field57ClearingSystem", Field57ClearingSystem);
                checkForClearingSystemCodeFormat("Field57ClearingSystem", "Field57ClearingSystemCode", Field57ClearingSystemCode, CurrentField57ClearingSystem);
                RaisePropertyChanged(() => Field57ClearingSystem);
            }
        }
        private string m_Field57ClearingSystem;

        /// <summary>
        /// Field 57 uses the SWIFTClearingSystems collection as loaded, with no entries removed.
        /// </summary>
        public RStandardCollection ClearingSystemsDictionaryField57
        {
            get
            {
                if (m_ClearingSystemsDictionaryField57 == null)
                {
                    m_ClearingSystemsDictionaryField57 = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTClearingSystems);
                }
                return m_ClearingSystemsDictionaryField57;
            }
        }
        private RStandardCollection m_ClearingSystemsDictionaryField57;

        public RStandardCollectionItem CurrentField57ClearingSystem
        {
            get
            {
                return ClearingSystemsDictionaryField57.FirstOrDefault(cur => cur.StringID == Field57ClearingSystem) as RStandardCollectionItem;
            }
        }

        public string Field57ClearingSystemCode
        {
            get
            {
                return m_Field57ClearingSystemCode;
            }
            set
            {
                if (m_Field57 == null) InitialiseField57();
                m_Field57ClearingSystemCode = value;
                checkForSWIFTFormat("Field57ClearingSystemCode", Field57ClearingSystemCode);
                checkForClearingSystemCodeFormat("Field57ClearingSystem", "Field57ClearingSystemCode", Field57ClearingSystemCode, CurrentField57ClearingSystem);
                RaisePropertyChanged(() => Field57ClearingSystemCode);
            }
        }
        private string m_Field57ClearingSystemCode;

        public bool IsField57OptionAEnabled
        {
            get
            {
                return m_IsField57OptionAEnabled;
            }
            set
            {
                m_IsField57OptionAEnabled = value;
                if (value)
                {
                    Field57Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField57OptionAEnabled);
                RaisePropertyChanged(() => IsField57AccountEnabled);
                RaisePropertyChanged(() => IsField57SWIFTEnabled);
                RaisePropertyChanged(() => IsField57NameAddressEnabled);
                RaisePropertyChanged(() => IsField57ClearingSystemCodeEnabled);
            }
        }
        private bool m_IsField57OptionAEnabled;

        public bool IsField57OptionBEnabled
        {
            get
            {
                return m_IsField57OptionBEnabled;
            }
            set
            {
                m_IsField57OptionBEnabled = value;
                if (value)
                {
                    Field57Option = RSWIFTOptions.B;
                }
                RaisePropertyChanged(() => IsField57OptionBEnabled);
                RaisePropertyChanged(() => IsField57AccountEnabled);
                RaisePropertyChanged(() => IsField57SWIFTEnabled);
                RaisePropertyChanged(() => IsField57NameAddressEnabled);
                RaisePropertyChanged(() => IsField57ClearingSystemCodeEnabled);
            }
        }
        private bool m_IsField57OptionBEnabled;

        /// <summary>
        /// Option C of field 57 works like field 56's, with its own dictionary and error keys.
        /// </summary>
        public bool IsField57OptionCEnabled
        {
            get
            {
                return m_IsField57OptionCEnabled;
            }
            set
            {
                m_IsField57OptionCEnabled = value;
                if (value)
                {
                    Field57Option = RSWIFTOptions.C;
                }
                RaisePropertyChanged(() => IsField57OptionCEnabled);
                RaisePropertyChanged(() => IsField57AccountEnabled);
                RaisePropertyChanged(() => IsField57SWIFTEnabled);
                RaisePropertyChanged(() => IsField57NameAddressEnabled);
                RaisePropertyChanged(() => IsField57ClearingSystemCodeEnabled);
            }
        }
        private bool m_IsField57OptionCEnabled;

        public bool IsField57OptionDEnabled
        {
            get
            {
                return m_IsField57OptionDEnabled;
            }
            set
            {
                m_IsField57OptionDEnabled = value;
                if (value)
                {
                    Field57Option = RSWIFTOptions.D;
                }
                RaisePropertyChanged(() => IsField57OptionDEnabled);
                RaisePropertyChanged(() => IsField57AccountEnabled);
                RaisePropertyChanged(() => IsField57SWIFTEnabled);
                RaisePropertyChanged(() => IsField57NameAddressEnabled);
                RaisePropertyChanged(() => IsField57ClearingSystemCodeEnabled);
            }
        }
        private bool m_IsField57OptionDEnabled;

        /// <summary>
        /// Account editing with option A or B, the SWIFT code with A, the clearing system with C,
        /// and name and address with D.
        /// </summary>
        public bool IsField57AccountEnabled
        {
            get
            {
                return IsField57OptionAEnabled || IsField57OptionBEnabled;
            }
        }

        public bool IsField57SWIFTEnabled
        {
            get
            {
                return IsField57OptionAEnabled;
            }
        }

        public bool IsField57NameAddressEnabled
        {
            get
            {
                return IsField57OptionDEnabled;
            }
        }

        public bool IsField57ClearingSystemCodeEnabled
        {
            get
            {
                return IsField57OptionCEnabled;
            }
        }

        #endregion 57

        #region 59

        private void InitialiseField59()
        {
            if (m_Field59 == null)
            {
                m_Field59 = RSWIFTMessageField.CreateNewSWIFTMessageField("59", RSWIFTOptions.A, "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                m_Field59.New = true;
                this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field59);
            }
        }

        public RSWIFTMessageField Field59
        {
            get
            {
                if (m_Field59 == null) InitialiseField59();
                return m_Field59;
            }
            set
            {
                if (m_Field59 == null) InitialiseField59();
                m_Field59 = value;
                RaisePropertyChanged(() => Field59);
            }
        }
        private RSWIFTMessageField m_Field59;

        public string Field59AccountNumber
        {
            get
            {
                return m_Field59AccountNumber;
            }
            set
            {
                if (m_Field59 == null) InitialiseField59();
                m_Field59AccountNumber = value;
                // Uses the not-empty variant of the format check, so the beneficiary account must
                // be filled in. The second argument is the label used in the error text.
                checkForNotEmptyAndSWIFTFormat("Field59AccountNumber", "Номер счета бенефициара", Field59AccountNumber);
                RaisePropertyChanged(() => Field59AccountNumber);
            }
        }
        private string m_Field59AccountNumber;

        public string Field59BEI
        {
            get
            {
                return m_Field59BEI;
            }
            set
            {
                if (m_Field59 == null) InitialiseField59();
                m_Field59BEI = value;
                checkForSWIFTCode("Field59BEI", Field59BEI);
                RaisePropertyChanged(() => Field59BEI);
            }
        }
        private string m_Field59BEI;


        public string Field59NameAndAddress
        {
            get
            {
                return m_Field59NameAndAddress;
            }
            set
            {
                if (m_Field59 == null) InitialiseField59();
                m_Field59NameAndAddress = value;
                checkForSWIFTFormat("Field59NameAndAddress", Field59NameAndAddress);
                RaisePropertyChanged(() => Field59NameAndAddress);
            }
        }
        private string m_Field59NameAndAddress;

        /// <summary>
        /// Setting true writes option A into field 59 and refreshes the account, BEI and
        /// name-address enabled flags.
        /// </summary>
        public bool IsField59OptionAEnabled
        {
            get
            {
                return m_IsField59OptionAEnabled;
            }
            set
            {
                m_IsField59OptionAEnabled = value;
                if (value)
                {
                    Field59Option = RSWIFTOptions.A;
                }
                RaisePropertyChanged(() => IsField59OptionAEnabled);
                RaisePropertyChanged(() => IsField59AccountEnabled);
                RaisePropertyChanged(() => IsField59BEIEnabled);
                RaisePropertyChanged(() => IsField59NameAddressEnabled);
            }
        }
        private bool m_IsField59OptionAEnabled;

        /// <summary>
        /// Setting true writes the no-option value into field 59, which Initialize reads back as an
        /// empty option string.
        /// </summary>
        public bool IsField59NoOptionEnabled
        {
            get
            {
                return m_IsField59NoOptionEnabled;
            }
            set
            {
                m_IsField59NoOptionEnabled = value;
                if (value)
                {
                    Field59Option = RSWIFTOptions.NOOPTION;
                }
                RaisePropertyChanged(() => IsField59NoOptionEnabled);
                RaisePropertyChanged(() => IsField59AccountEnabled);
                RaisePropertyChanged(() => IsField59BEIEnabled);
                RaisePropertyChanged(() => IsField59NameAddressEnabled);
            }
        }
        private bool m_IsField59NoOptionEnabled;

        /// <summary>
        /// Account editing with option A or with no option, BEI with option A, and name and address
        /// only with no option.
        /// </summary>
        public bool IsField59AccountEnabled
        {
            get
            {
                return IsField59OptionAEnabled || IsField59NoOptionEnabled;
            }
        }

        public bool IsField59BEIEnabled
        {
            get
            {
                return IsField59OptionAEnabled;
            }
        }

        public bool IsField59NameAddressEnabled
        {
            get
            {
                return IsField59NoOptionEnabled;
            }
        }

        #endregion 59

        // 70
        private RSWIFTMessageField m_Field70;
        /// <summary>
        /// Free-text field 70 is created with an empty value and no option letter when the message
        /// lacks it.
        /// </summary>
        public RSWIFTMessageField Field70
        {
            get
            {
                if (m_Field70 == null)
                {
                    m_Field70 = RSWIFTMessageField.CreateNewSWIFTMessageField("70", "", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field70.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field70);
                }
                return m_Field70;
            }
            set
            {
                if (m_Field70 == null)
                {
                    m_Field70 = RSWIFTMessageField.CreateNewSWIFTMessageField("70", "", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field70.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field70);
                }
                m_Field70 = value;
                RaisePropertyChanged(() => Field70);
            }
        }

        /// <summary>
        /// Its text is written straight into field 70. reformSWIFTMessageBodyText emits it only
        /// when non-empty, unless the typical field is marked required.
        /// </summary>
        public string Field70Value
        {
            get
            {
                return Field70.Value;
            }
            set
            {
                Field70.Value = value;
                checkForSWIFTFormat("Field70Value", Field70Value);
                RaisePropertyChanged(() => Field70Value);
            }
        }


        // 71A
        private RSWIFTMessageField m_Field71A;
        /// <summary>
        /// Field 71A is created with "BEN" when the message has none, so CurrentSWIFTCommisionWay
        /// always has a value to parse.
        /// </summary>
        public RSWIFTMessageField Field71A
        {
            get
            {
                if (m_Field71A == null)
                {
                    m_Field71A = RSWIFTMessageField.CreateNewSWIFTMessageField("71", "A", "BEN", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field71A.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field71A);
                }
                return m_Field71A;
            }
            set
            {
                if (m_Field71A == null)
                {
                    m_Field71A = RSWIFTMessageField.CreateNewSWIFTMessageField("71", "A", "BEN", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field71A.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field71A);
                }
                m_Field71A = value;
                RaisePropertyChanged(() => Field71A);
            }
        }

        /// <summary>
        /// A cached value of 0 is treated as not yet read from field 71A.
        /// </summary>
        private RSWIFTCommisionWay m_CurrentSWIFTCommisionWay;
        /// <summary>
        /// Read from field 71A on first get and cached. While the cached value is still 0, each get
        /// parses Field71A.Value again, which also creates 71A with "BEN" if the message has none.
        /// </summary>
        public RSWIFTCommisionWay CurrentSWIFTCommisionWay
        {
            get
            {
                if (m_CurrentSWIFTCommisionWay == 0)
                { 
                    m_CurrentSWIFTCommisionWay = m_CurrentSWIFTCommisionWay.GetEnum(Field71A.Value);
                }
                return m_CurrentSWIFTCommisionWay;
            }
            set
            {
                m_CurrentSWIFTCommisionWay = value;
                // Writes through the backing field, so field 71A must already exist, either loaded
                // by Initialize or created by an earlier get.
                m_Field71A.Value = value.ToStr();
                RaisePropertyChanged(() => CurrentSWIFTCommisionWay);
            }
        }


        // 71F
        public ObservableCollection<RSWIFTMessageField> Fields71FCollection
        {
            get { 
                    if(m_Fields71FCollection == null)
                    {
                        m_Fields71FCollection = new ObservableCollection<RSWIFTMessageField>();
                    }
                return m_Fields71FCollection; 
                    }
            set
            {
                m_Fields71FCollection = value;
                RaisePropertyChanged(() => Fields71FCollection);
            }
        }
        private ObservableCollection<RSWIFTMessageField> m_Fields71FCollection;

        /// <summary>
        /// Selecting a 71F field splits its value into currency and amount for the two editors,
        /// then announces both along with the blocked flag.
        /// </summary>
        public RSWIFTMessageField CurrentField71F
        {
            get { return m_CurrentField71F; }
            set
            {
                m_CurrentField71F = value;
                if (value != null)
                {
                    // The first three characters select a currency from the filtered
                    // CurrencyCollection, and the rest is parsed with decimal.Parse. "USD150"
                    // gives USD and 150; a non-numeric amount throws FormatException.
                    m_CurrentField71FCurrency = CurrencyCollection.FirstOrDefault(cur => cur.ShortName == value.Value.Substring(0, 3));
                    // Backing fields are written directly so the currency and amount setters do
                    // not rewrite the field while it is being read.
                    m_CurrentField71FSumm = decimal.Parse(value.Value.Substring(3, value.Value.Length - 3));
                }
                RaisePropertyChanged(() => IsCurrentField71FNotBlocked);
                RaisePropertyChanged(() => CurrentField71F);
                RaisePropertyChanged(() => CurrentField71FCurrency);
                RaisePropertyChanged(() => CurrentField71FSumm);
            }
        }
        private RSWIFTMessageField m_CurrentField71F;

        /// <summary>
        /// Rebuilds the selected 71F value as currency short name plus amount. A currency must be
        /// chosen while a field is selected.
        /// </summary>
        public ICurrency CurrentField71FCurrency
        {
            get { return m_CurrentField71FCurrency; }
            set
            {
                m_CurrentField71FCurrency = value;
                if (CurrentField71F != null)
                {
                    CurrentField71F.Value = CurrentField71FCurrency.ShortName + CurrentField71FSumm;
                }
                RaisePropertyChanged(() => CurrentField71FCurrency);
            }
        }
        private ICurrency m_CurrentField71FCurrency;

        /// <summary>
        /// Same rebuild as the currency setter. The amount goes through decimal.ToString with the
        /// current culture, so 150.5 is written with that culture's decimal separator.
        /// </summary>
        public decimal CurrentField71FSumm
        {
            get { return m_CurrentField71FSumm; }
            set
            {
                m_CurrentField71FSumm = value;
                if (CurrentField71F != null)
                {
                    CurrentField71F.Value = CurrentField71FCurrency.ShortName + CurrentField71FSumm;
                }
                checkForSWIFTFormat("CurrentField71FSumm", CurrentField71FSumm.ToString());
                RaisePropertyChanged(() => CurrentField71FSumm);
            }
        }
        private decimal m_CurrentField71FSumm;

        /// <summary>
        /// Builds a new list on every get. Currencies whose ShortName contains any digit are
        /// dropped, because the pattern's letter parts may be empty and IsMatch searches the whole
        /// name. The rest are sorted by ShortName, so "USD" stays and "A1B" is dropped.
        /// </summary>
        public ICurrencyCollection CurrencyCollection
        {
            get
            {
                System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[a-zA-Z]*[0-9]+[a-zA-Z]*");
                var tmpColl = RCurrencyCollection.CurrencyCollection.Where(cur => !rgx.IsMatch(cur.ShortName)).OrderBy(cur => cur.ShortName);
                RCurrencyCollection retCollection = new RCurrencyCollection();
                retCollection.Clear();
                retCollection.AddRange(tmpColl);
                return retCollection;
            }
        }

        // 71G
        RSWIFTMessageField m_Field71G;
        /// <summary>
        /// Field 71G is created with an empty value and option G when the message lacks it. Its
        /// value is currency short name followed by amount.
        /// </summary>
        public RSWIFTMessageField Field71G
        {
            get
            {
                if (m_Field71G == null)
                {
                    m_Field71G = RSWIFTMessageField.CreateNewSWIFTMessageField("71", "G", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field71G.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field71G);
                }
                return m_Field71G;
            }
            set
            {
                if (m_Field71G == null)
                {
                    m_Field71G = RSWIFTMessageField.CreateNewSWIFTMessageField("71", "G", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field71G.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field71G);
                }
                m_Field71G = value;
                RaisePropertyChanged(() => Field71G);
            }
        }
        private ICurrency m_Field71GCurrency;
        public ICurrency Field71GCurrency
        {
            get
            {
                return m_Field71GCurrency;
            }
            set
            {
                if (m_Field71G == null)
                {
                    m_Field71G = RSWIFTMessageField.CreateNewSWIFTMessageField("71", "G", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field71G.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field71G);
                }
                m_Field71GCurrency = value;
                // 71G is rebuilt as currency + amount; a null currency keeps the stored value.
                if (Field71GCurrency != null)
                {
                    Field71G.Value = Field71GCurrency.ShortName + Field71GSumm;
                }
                // The whole rebuilt value is checked, not just the currency part.
                checkForSWIFTFormat("Field71GCurrency", Field71G.Value);
                RaisePropertyChanged(() => Field71GCurrency);
            }
        }

        private decimal m_Field71GSumm;
        /// <summary>
        /// Stores the amount and rebuilds 71G only when a currency is set. With no currency the new
        /// amount is kept here but not written into the field.
        /// </summary>
        public decimal Field71GSumm
        {
            get
            {
                return m_Field71GSumm;
            }
            set
            {
                if (m_Field71G == null)
                {
                    m_Field71G = RSWIFTMessageField.CreateNewSWIFTMessageField("71", "G", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field71G.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field71G);
                }
                m_Field71GSumm = value;
                if (Field71GCurrency != null)
                {
                    Field71G.Value = Field71GCurrency.ShortName + Field71GSumm;
                }
                checkForSWIFTFormat("Field71GSumm", Field71G.Value);
                RaisePropertyChanged(() => Field71GSumm);
            }
        }

        // 72
        RSWIFTMessageField m_Field72;
        public RSWIFTMessageField Field72
        {
            get
            {
                if (m_Field72 == null)
                {
                    m_Field72 = RSWIFTMessageField.CreateNewSWIFTMessageField("72", "", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field72.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field72);
                }
                return m_Field72;
            }
            set
            {
                if (m_Field72 == null)
                {
                    m_Field72 = RSWIFTMessageField.CreateNewSWIFTMessageField("72", "", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field72.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field72);
                }
                m_Field72 = value;
                RaisePropertyChanged(() => Field72);
            }
        }

        /// <summary>
        /// Joins the instructions' texts with '\n' between them and no trailing break. Two
        /// instructions give "first\nsecond", and an empty list gives "". The instruction editors
        /// and commands rewrite field 72 with this whole text.
        /// </summary>
        private string getField72Text()
        {
            string text = string.Empty;
            foreach (var item in AdditionalBankInstructions)
            {
                text += item.GetAdditionalInstructionText();
                if (AdditionalBankInstructions.Last() != item) text += "\n";
            }
            return text;
        }

        /// <summary>
        /// Maps a purpose to its three-letter code, and None or any other value to an empty string.
        /// transformFromAdditionalInstructionCodeString is the inverse mapping.
        /// </summary>
        private string transformToAdditionalInstructionCodeString(RSWIFTAdditionalInstructionsPurposes purpose)
        {
            string purposeString = string.Empty;
            switch (purpose)
            {
                case RSWIFTAdditionalInstructionsPurposes.Account:
                    purposeString = "ACC";
                break;
                case RSWIFTAdditionalInstructionsPurposes.Intermediary:
                    purposeString = "INT";
                break;
                case RSWIFTAdditionalInstructionsPurposes.Instruction:
                    purposeString = "INS";
                break;
                case RSWIFTAdditionalInstructionsPurposes.Recipient:
                    purposeString = "REC";
                break;
                default:
                break;
            }
            return purposeString;
	    }

        /// <summary>
        /// An unknown or empty code maps to None, so an instruction loaded from a "//MORE" line
        /// reads back as None.
        /// </summary>
        private RSWIFTAdditionalInstructionsPurposes transformFromAdditionalInstructionCodeString(string purpose)
        {
            RSWIFTAdditionalInstructionsPurposes purposeMT = RSWIFTAdditionalInstructionsPurposes.None;
            switch (purpose)
            {
                case "ACC":
                    purposeMT = RSWIFTAdditionalInstructionsPurposes.Account;
                break;
                case "INT":
                    purposeMT = RSWIFTAdditionalInstructionsPurposes.Intermediary;
                break;
                case "INS":
                    purposeMT = RSWIFTAdditionalInstructionsPurposes.Instruction;
                break;
                case "REC":
                    purposeMT = RSWIFTAdditionalInstructionsPurposes.Recipient;
                break;
                default:
                break;
            }
            return purposeMT;
        }

        /// <summary>
        /// Reads and writes the purpose of the instruction being edited, then rebuilds field 72
        /// from the list. The edit reaches field 72 only when that instruction is in
        /// AdditionalBankInstructions.
        /// </summary>
        public RSWIFTAdditionalInstructionsPurposes CurrentAdditionalInstructionsPurpose
        {
            get
            {
                return transformFromAdditionalInstructionCodeString(CurrentAdditionalBankInstruction.Code);
            }
            set
            {
                CurrentAdditionalBankInstruction.Code = transformToAdditionalInstructionCodeString(value);
                Field72.Value = getField72Text();
                RaisePropertyChanged(() => CurrentAdditionalInstructionsPurpose);
            }

        }

        /// <summary>
        /// Same pattern for the instruction text. The check runs on the text alone, not on the
        /// rebuilt field 72.
        /// </summary>
        public string CurrentAdditionalInstructionText
        {
            get
            {
                return CurrentAdditionalBankInstruction.Text;
            }
            set
            {
                CurrentAdditionalBankInstruction.Text = value;
                Field72.Value = getField72Text();
                checkForSWIFTFormat("CurrentAdditionalInstructionText", CurrentAdditionalInstructionText);
                RaisePropertyChanged(() => CurrentAdditionalInstructionText);
            }
        }

        private ObservableCollection<RSWIFTBankAdditionalInstruction> m_AdditionalBankInstructions;
        /// <summary>
        /// Instructions shown for field 72, filled by Initialize from its lines and changed by the
        /// add and delete commands.
        /// </summary>
        public ObservableCollection<RSWIFTBankAdditionalInstruction> AdditionalBankInstructions
        {
            get
            {
                if (m_AdditionalBankInstructions == null)
                {
                    m_AdditionalBankInstructions = new ObservableCollection<RSWIFTBankAdditionalInstruction>();
                }
                return m_AdditionalBankInstructions;
            }
            set
            {
                m_AdditionalBankInstructions = value;
                RaisePropertyChanged(() => AdditionalBankInstructions);
            }
        }

        private RSWIFTBankAdditionalInstruction m_CurrentAdditionalBankInstruction;
        /// <summary>
        /// When nothing is selected, the first get creates an empty instruction. That instance is
        /// not in the list until addAdditionalInstruction adds it.
        /// </summary>
        public RSWIFTBankAdditionalInstruction CurrentAdditionalBankInstruction
        {
            get
            {
                if (m_CurrentAdditionalBankInstruction == null)
                {
                    m_CurrentAdditionalBankInstruction = new RSWIFTBankAdditionalInstruction();
                }
                return m_CurrentAdditionalBankInstruction;
            }
            set
            {
                // The purpose and text properties read through this selection, so both are
                // announced again with it.
                m_CurrentAdditionalBankInstruction = value;
                RaisePropertyChanged(() => CurrentAdditionalInstructionsPurpose);
                RaisePropertyChanged(() => CurrentAdditionalInstructionText);
                RaisePropertyChanged(() => CurrentAdditionalBankInstruction);
            }
        }


        // 77B
        RSWIFTMessageField m_Field77B;
        public RSWIFTMessageField Field77B
        {
            get
            {
                if (m_Field77B == null)
                {
                    m_Field77B = RSWIFTMessageField.CreateNewSWIFTMessageField("77", "B", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field77B.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field77B);
                }
                return m_Field77B;
            }
            set
            {
                if (m_Field77B == null)
                {
                    m_Field77B = RSWIFTMessageField.CreateNewSWIFTMessageField("77", "B", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field77B.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field77B);
                }
                m_Field77B = value;
                RaisePropertyChanged(() => Field77B);
            }
        }

        public string Field77BValue
        {
            get
            {
                return Field77B.Value;
            }
            set
            {
                Field77B.Value = value;
                checkForSWIFTFormat("Field77BValue", Field77B.Value);
                RaisePropertyChanged(() => Field77BValue);
            }
        }

        // 77T
        RSWIFTMessageField m_Field77T;
        public RSWIFTMessageField Field77T
        {
            get
            {
                if (m_Field77T == null)
                {
                    m_Field77T = RSWIFTMessageField.CreateNewSWIFTMessageField("77", "T", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field77T.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field77T);
                }
                return m_Field77T;
            }
            set
            {
                if (m_Field77T == null)
                {
                    m_Field77T = RSWIFTMessageField.CreateNewSWIFTMessageField("77", "T", "", "MT103", this.m_CurrentMessageID, this.ScriptState);
                    m_Field77T.New = true;
                    this.CurrentMessage.FieldsCollection.AddWithOrder(m_Field77T);
                }
                m_Field77T = value;
                RaisePropertyChanged(() => Field77T);
            }
        }

        public string Field77TValue
        {
            get
            {
                return Field77T.Value;
            }
            set
            {
                Field77T.Value = value;
                checkForSWIFTFormat("Field77TValue", Field77T.Value);
                RaisePropertyChanged(() => Field77TValue);
            }
        }

        // текст сообщения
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
        private string m_MessageText;

		/// <summary>
		/// True when the message has no child message named "MT202". A committed save starts an
		/// MT202 operation only in that case.
		/// </summary>
		public bool IsNotExistsMT202
		{
			get
			{
				return this.CurrentMessage.ChildMessages.FirstOrDefault(cur => cur.Name == "MT202") == null;
			}
		}

        /// <summary>
        /// The user's choice to create an MT202, read only after a committed save together with
        /// IsNotExistsMT202.
        /// </summary>
        public bool IsNeedCreateMT202
        {
            get
            {
                return m_IsNeedCreateMT202;
            }
            set
            {
                m_IsNeedCreateMT202 = value;
                RaisePropertyChanged(() => IsNeedCreateMT202);
            }
        }
        private bool m_IsNeedCreateMT202;

        /// <summary>
        /// False only when the activity's work mode is 4. A missing work mode (-1) counts as not
        /// view mode.
        /// </summary>
        public bool IsNotViewMode
        {
            get
            {
                return m_DecWorkMode != 4;
            }
        }



        #endregion Public Properties for binding SWIFT fields

        #region Commands

        /// <summary>
        /// Every command property returns a new RDelegateCommand on each get, wrapping one private
        /// method.
        /// </summary>
        public ICommand AddBankInsctructionCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addBankInsctruction();
                });
            }
        }

        public ICommand RemoveBankInsctructionCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    removeBankInsctruction();
                });
            }
        }

        public ICommand AddAdditionalInstructionCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addAdditionalInstruction();
                });
            }
        }

        public ICommand DeleteAdditionalInstructionCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    deleteAdditionalInstruction();
                });
            }
        }

        public ICommand AddSenderChargesDetailCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addSenderChargesDetail();
                });
            }
        }

        public ICommand DeleteSenderChargesDetailCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    deleteSenderChargesDetail();
                });
            }
        }

        public ICommand ReformSWIFTMessageBodyCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    getSWIFTMessageBodyText();
                });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    save();
                });
            }
        }

        public ICommand ExitCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    closeForm();
                });
            }
        }

        #endregion Commands

        #region Code for Commands public methods

        /// <summary>
        /// Adds a 23E field built from the selected instruction and text, defaulting to the first
        /// entry of BankInstructions, which must not be empty.
        /// </summary>
        private void addBankInsctruction()
        {
            if (CurrentInstruction == null)
            {
                CurrentInstruction = BankInstructions[0] as RStandardCollectionItem;
            }
            // Code "CODE" with text "TEXT" gives "CODE/TEXT", and with no text just "CODE",
            // without the trailing '/' the text setter would add.
            RSWIFTMessageField swiftMessageField = RSWIFTMessageField.CreateNewSWIFTMessageField("23", "E",
                CurrentInstruction.StringID + ((AddTextCurrentBankInstruction == null || AddTextCurrentBankInstruction == string.Empty) ? string.Empty : "/" + AddTextCurrentBankInstruction),
                "MT103", this.m_CurrentMessageID, this.ScriptState);
            swiftMessageField.New = true;
            this.CurrentMessage.FieldsCollection.AddWithOrder(swiftMessageField);
            Fields23ECollection.Add(swiftMessageField);
            // Selecting the new field runs the CurrentField23E setter, which parses the value back
            // into the editors.
            CurrentField23E = swiftMessageField;
        }

        /// <summary>
        /// Puts the selected 23E field on DeletedFields so saving writes it with Deleted set. It
        /// then removes the field from both lists and selects the first remaining field, or none.
        /// </summary>
        private void removeBankInsctruction()
        {
            if (CurrentField23E != null)
            {
                DeletedFields.Add(CurrentField23E);
                Fields23ECollection.Remove(CurrentField23E);
                CurrentMessage.FieldsCollection.RemoveWithOrder(CurrentField23E);
                CurrentField23E = Fields23ECollection.Count > 0 ? Fields23ECollection[0] : null;
            }
        }

        /// <summary>
        /// If the edited instruction is already in the list, a fresh empty one is created and added
        /// instead, so each add gives a new entry. Otherwise the instruction being edited is added.
        /// Field 72 is then rebuilt.
        /// </summary>
        private void addAdditionalInstruction()
        {
            if (AdditionalBankInstructions.Contains(CurrentAdditionalBankInstruction))
            {
                CurrentAdditionalBankInstruction = new RSWIFTBankAdditionalInstruction(string.Empty, string.Empty);
            }
            AdditionalBankInstructions.Add(CurrentAdditionalBankInstruction);
            Field72.Value = getField72Text();
        }

        /// <summary>
        /// Removes the selected instruction, selects the first remaining one or none, and rebuilds
        /// field 72. An instruction created by the getter and not yet in the list leaves the list
        /// unchanged.
        /// </summary>
        private void deleteAdditionalInstruction()
        {
            if (CurrentAdditionalBankInstruction != null)
            {
                AdditionalBankInstructions.Remove(CurrentAdditionalBankInstruction);
                CurrentAdditionalBankInstruction = AdditionalBankInstructions.Count > 0 ? AdditionalBankInstructions[0] : null;
                Field72.Value = getField72Text();
            }
        }

        /// <summary>
        /// Adds a 71F field from the chosen currency and amount. The currency defaults to the first
        /// filtered currency whose short name is "RUR" or "RUB", and one must be found. With amount
        /// 0 and currency "RUB" the value is "RUB0".
        /// </summary>
        private void addSenderChargesDetail()
        {
            if (CurrentField71FCurrency == null)
            {
                CurrentField71FCurrency = CurrencyCollection.FirstOrDefault(cur => cur.ShortName == "RUR" || cur.ShortName == "RUB");
            }
            RSWIFTMessageField swiftMessageField = RSWIFTMessageField.CreateNewSWIFTMessageField("71", "F",
                CurrentField71FCurrency.ShortName + CurrentField71FSumm,
                "MT103", this.m_CurrentMessageID, this.ScriptState);
            swiftMessageField.New = true;
            this.CurrentMessage.FieldsCollection.AddWithOrder(swiftMessageField);
            Fields71FCollection.Add(swiftMessageField);
            // Selecting the new field parses its value back into the currency and amount editors.
            CurrentField71F = swiftMessageField;
        }


        /// <summary>
        /// Puts the selected 71F field on DeletedFields, removes it from the message and the list,
        /// and selects the first remaining one or none.
        /// </summary>
        private void deleteSenderChargesDetail()
        {
            if (CurrentField71F != null)
            {
                DeletedFields.Add(CurrentField71F);
                CurrentMessage.FieldsCollection.RemoveWithOrder(CurrentField71F);
                Fields71FCollection.Remove(CurrentField71F);
                CurrentField71F = Fields71FCollection.Count > 0 ? Fields71FCollection[0] : null;
            }
        }

        /// <summary>
        /// Counts the characters after trimming and removing every '/'. "/12345678901234567890"
        /// counts 20 and passes. Sets or clears the error on Field50AccountNumber and returns
        /// whether the length was right.
        /// </summary>
        private bool checkSenderAccountLength()
        {
            bool isCorrectLength = false;
            if (Field50AccountNumber.Trim().Replace("/", "").Length != 20)
            {
                AddError("Field50AccountNumber", "Некорректная длина расчетного счета перевододателя");
            }
            else
            {
                isCorrectLength = true;
                RemoveError("Field50AccountNumber");
            }
            return isCorrectLength;
        }

        /// <summary>
        /// Looks up the cleaned number with RAccount.GetAccount and sets or clears the error on
        /// Field50AccountNumber by the result.
        /// </summary>
        private void checkSenderAccountExists()
        {
            QUARATOR.Business.Financial.RAccount account = QUARATOR.Business.Financial.RAccount.GetAccount(Field50AccountNumber.Trim().Replace("/", ""));
            if (account == null)
            {
                AddError("Field50AccountNumber", "Счёт с таким номером не найден");
            }
            else
            {
                RemoveError("Field50AccountNumber");
            }
        }

        #region Check FORMAT

        /// <summary>
        /// Turns the clearing system's ShortName into a POSIX regular expression with the adapter
        /// and matches the code against it. A null system passes an empty string to the adapter. An
        /// empty expression sets "not found" errors on both fields. Otherwise the system error is
        /// cleared and the code error is set or cleared by the match; its text shows the expression
        /// without '^' and '$'.
        /// </summary>
        protected void checkForClearingSystemCodeFormat(string systemFieldName, string systemCodeFieldName, string clearingSystemCodeIn, RStandardCollectionItem clearingSystem)
        {

            var rule = new RTransformSWIFTRegularExpressionToPOSIXAdapter(clearingSystem == null ? string.Empty : clearingSystem.ShortName);
            rule.Execute();
            if (!string.IsNullOrEmpty(rule.POSIXRegExpString))
            {
                RemoveError(systemFieldName);
                // A null code counts as a mismatch.
                if (clearingSystemCodeIn == null || !System.Text.RegularExpressions.Regex.IsMatch(clearingSystemCodeIn, rule.POSIXRegExpString))
                {
                    AddError(systemCodeFieldName, "Несоотвествие формату кодов в клиринговой системе " + clearingSystem.Name + "(" + rule.POSIXRegExpString.Replace("^", "").Replace("$", "") + ")");
                }
                else
                {
                    RemoveError(systemCodeFieldName);
                }
            }
            else
            {
                AddError(systemFieldName, "Не найдена клиринговая система");
                AddError(systemCodeFieldName, "Не найдена клиринговая система");
            }
        }
        #endregion Check FORMAT

        /// <summary>
        /// Shared by the reform and save commands. It validates, formats and saves all fields in
        /// one provider transaction, builds the body text, and then rolls back for a reform or
        /// commits for a save.
        /// </summary>
        private void reformOrSaveAllMessageFields(bool isReformMessageBody)
        {
            // OnValidate runs first so the base class's temporary errors cover every bound
            // property before anything is written.
            this.OnValidate();
            var errCollection = base.GetTemporaryErrors;
            // Cleared up front so a failed run does not leave the previous body text on screen.
            MessageText = string.Empty;

            // доп. проверки
            foreach (var item in Fields23ECollection)
            {
                // The loop stops at the first 23E value that fails, so the values after it are not
                // checked.
                if (!checkForSWIFTFormatBool("Fields23ECollection", item.Value))
                {
                    break;
                }
            }

            // Same check for the 71F values, also stopping at the first failure.
            foreach (var item in Fields71FCollection)
            {
                if (!checkForSWIFTFormatBool("Fields71FCollection", item.Value))
                {
                    break;
                }
            }

            // Any error ends the run before the transaction starts, and the current temporary
            // errors are shown.
            if (errCollection.Count > 0)
            {
                ShowErrors(GetTemporaryErrors);
                return;
            }

            // One provider from the pool carries the whole transaction: the field saves, the rule
            // checks and the message save.
            var provider = Common.REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(this.ScriptState);
                saveAllMessageFields(provider);

                // Runs after the field saves, in the same transaction. Any exception it throws
                // reaches the handlers below, which roll back.
                RSWIFTMessageMT.checkSWIFTFieldsOnPhaseOnExistence(CurrentMessage, provider, this.ScriptState, "1111");


                // The body is built from the in-memory field collection before the status change
                // is saved.
                MessageText = reformSWIFTMessageBodyText();

                CurrentMessage.Status = SWIFTMTStatuses.BodyReformed;
                CurrentMessage.Save(provider);

                // A reform rolls back, so the database keeps its previous state. MessageText, the
                // new status and the field objects changed in memory stay as they are.
                if (isReformMessageBody)
                {
                    provider.Rollback();
                }
                else
                {
                    provider.Commit();
					// After a commit, an MT202 operation starts only when the message has no MT202
					// child and the user asked for one; that operation's callback closes the form.
					// Otherwise the form closes now.
					if (IsNotExistsMT202 && IsNeedCreateMT202)
					{
                        CreateMT202();
					}
					else
					{
						this.CloseCommand.Execute(null);
					}
                }
            }
            catch (Common.RGeneralException ex)
            {
                // A general exception keeps its own message in the errors shown.
                provider.Rollback();
                ShowErrors(new Common.RGeneralException(ex.Message, ex).ErrorCollection);
                return;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped with a generic message about reforming the MT103,
                // after the rollback.
                provider.Rollback();
                ShowErrors(new Common.RGeneralException("Ошибка переформирования сообщения MT103", ex).ErrorCollection);
                return;
            }
        }

        /// <summary>
        /// Starts the MT202 typical operation with one draft document pointing at this message. The
        /// document carries the message ID and base type 10066, and the callback runs when the new
        /// activity ends.
        /// </summary>
        private void CreateMT202()
        {
            ICollection<IDraftOperationDocument> list = new List<IDraftOperationDocument>();
            IDraftOperationDocument document = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
            document.PrimaryObjectID = this.CurrentMessage.ID;
            document.PrimaryObjectBaseTypeID = 10066L;
            list.Add(document);
            var operation = RTypicalOperation.GetOperation(TypicalOperationSystemName.MsgMT202);
            this.CreateBankOperation(operation, selectCommissionAccount_Terminated, null, list);
        }

        /// <summary>
        /// Closes this form once the MT202 activity terminates.
        /// </summary>
        private void selectCommissionAccount_Terminated(QUARATOR.Activity.Core.IActivity sender)
        {
            this.CloseCommand.Execute(null);
        }

        /// <summary>
        /// Reform only: runs the full save path with a rollback at the end, producing MessageText
        /// without keeping any change in the database.
        /// </summary>
        private void getSWIFTMessageBodyText()
        {
            reformOrSaveAllMessageFields(true);
        }

        /// <summary>
        /// Rebuilds each party field's value from its edited parts, choosing the layout from the
        /// first option flag that is set. A field with no option flag set keeps its loaded value.
        /// It then decides whether the delivery-control field is saved or deleted.
        /// </summary>
        private void formValuesForFields()
        {
            #region Форматирование Field50
            if (IsField50OptionAEnabled)
            {
                // Option A is account, line break, then identifier. Account "/123" and BEI "ABCD"
                // give "/123\nABCD".
                Field50.Value = Field50AccountNumber + "\n" + Field50BEI;
            }
            else if (IsField50OptionFEnabled)
            {
                // Options F and K share the layout of account, line break, then name and address.
                Field50.Value = Field50AccountNumber + "\n" + Field50NameAndAddress;
            }
            else if (IsField50OptionKEnabled)
            {
                Field50.Value = Field50AccountNumber + "\n" + Field50NameAndAddress;
            }
            #endregion Форматирование Field50

            #region Форматирование Field51A
            if (IsField51OptionAEnabled)
            {
                Field51.Value = Field51AccountNumber + "\n" + Field51BEI;
            }
            #endregion Форматирование Field51A

            #region Форматирование Field52A
            if (IsField52OptionAEnabled)
            {
                Field52.Value = Field52AccountNumber + "\n" + Field52SWIFT;
            }
            else if (IsField52OptionDEnabled)
            {
                // Option D writes only name and address; any account entered is left out of the
                // value.
                Field52.Value = Field52NameAndAddress;
            }
            #endregion Форматирование Field52A

            #region Форматирование Field53A
            if (IsField53OptionAEnabled)
            {
                Field53.Value = Field53AccountNumber + "\n" + Field53SWIFT;
            }
            else if (IsField53OptionBEnabled)
            {
                // Option B writes only the account.
                Field53.Value = Field53AccountNumber;
            }
            else if (IsField53OptionDEnabled)
            {
                Field53.Value = Field53NameAndAddress;
            }
            #endregion Форматирование Field53A

            #region Форматирование Field54A
            if (IsField54OptionAEnabled)
            {
                Field54.Value = Field54AccountNumber + "\n" + Field54SWIFT;
            }
            else if (IsField54OptionBEnabled)
            {
                Field54.Value = Field54AccountNumber;
            }
            else if (IsField54OptionDEnabled)
            {
                Field54.Value = Field54NameAndAddress;
            }
            #endregion Форматирование Field54A

            #region Форматирование Field55A
            if (IsField55OptionAEnabled)
            {
                Field55.Value = Field55AccountNumber + "\n" + Field55SWIFT;
            }
            else if (IsField55OptionBEnabled)
            {
                Field55.Value = Field55AccountNumber;
            }
            else if (IsField55OptionDEnabled)
            {
                Field55.Value = Field55NameAndAddress;
            }
            #endregion Форматирование Field55A

            #region Форматирование Field56A
            if (IsField56OptionAEnabled)
            {
                Field56.Value = Field56AccountNumber + "\n" + Field56SWIFT;
            }
            else if (IsField56OptionCEnabled)
            {
                // Option C rebuilds "//", the two-letter system, then the code, the layout
                // Initialize splits. System "XX" and code "12345" give "//XX12345".
                Field56.Value = "//" + Field56ClearingSystem + Field56ClearingSystemCode;
            }
            else if (IsField56OptionDEnabled)
            {
                Field56.Value = Field56NameAndAddress;
            }
            #endregion Форматирование Field56A

            #region Форматирование Field57A
            if (IsField57OptionAEnabled)
            {
                Field57.Value = Field57AccountNumber + "\n" + Field57SWIFT;
            }
            else if (IsField57OptionBEnabled)
            {
                Field57.Value = Field57AccountNumber;
            }
            else if (IsField57OptionCEnabled)
            {
                Field57.Value = "//" + Field57ClearingSystem + Field57ClearingSystemCode;
            }
            else if (IsField57OptionDEnabled)
            {
                Field57.Value = Field57NameAndAddress;
            }
            #endregion Форматирование Field57A

            #region Форматирование Field59
            if (IsField59OptionAEnabled)
            {
                Field59.Value = Field59AccountNumber + "\n" + Field59BEI;
            }
            else if (IsField59NoOptionEnabled)
            {
                Field59.Value = Field59AccountNumber + "\n" + Field59NameAndAddress;
            }
            #endregion Форматирование Field59


            // Reading FieldDeliveryControl creates it with "0" if the message had none. A "0"
            // value puts it on DeletedFields once, so it is saved as deleted. Any other value
            // takes it off that list and clears its Deleted flag.
            if (FieldDeliveryControl.Value == "0")
            {
                if (!DeletedFields.Contains(FieldDeliveryControl))
                {
                    DeletedFields.Add(FieldDeliveryControl);
                }
            }
            else
            {
                DeletedFields.Remove(FieldDeliveryControl);
                FieldDeliveryControl.Deleted = false;
            }
        }

        /// <summary>
        /// formValuesForFields must run first, so the rebuilt values and the delivery-control
        /// decision are in place before anything is written.
        /// </summary>
        private void saveAllMessageFields(QUARATOR.Common.IRSaveProvider provider)
        {
            formValuesForFields();

            foreach (var item in DeletedFields)
            {
                // Each removed field is saved with Deleted set, through the same provider as
                // everything else.
                item.Deleted = true;
                item.Save(provider);
            }

            // Saves the whole collection, including fields created on first access and marked New,
            // then runs the SWIFT rule check in the same transaction.
            CurrentMessage.FieldsCollection.Save(provider);
            RSWIFTMessageMT.checkSWIFTRules(CurrentMessage, provider, this.ScriptState);
        }

        /// <summary>
        /// Builds the body as one line per field in Order. Fields whose TypicalFieldType is 10079
        /// are left out. The rest appear when the typical field is required or the value is
        /// non-empty, so an empty optional field 70 is skipped while an empty required field still
        /// gets a line.
        /// </summary>
        private string reformSWIFTMessageBodyText()
        {
            string bodyText = string.Empty;
            var fieldsCollectionOrdered = CurrentMessage.FieldsCollection.OrderBy(cur => cur.Order);
            foreach (var item in fieldsCollectionOrdered)
            {
                if (item.TypicalFieldType != 10079)
                {
                    if (item.TypicalField.IsRequired || !string.IsNullOrEmpty(item.Value))
                    {
                        // ToString supplies the field's text, and the break after it means the
                        // body ends with '\n' whenever any field is included.
                        bodyText += item.ToString() + "\n";
                    }
                }
            }
            return bodyText;
        }

        /// <summary>
        /// Save path: the same steps as a reform, but it commits and then closes the form or starts
        /// an MT202.
        /// </summary>
        private void save()
        {
            reformOrSaveAllMessageFields(false);
        }

        /// <summary>
        /// Closes through the base class, then records USER_CANCEL in ErrorCollection.
        /// </summary>
        protected void closeForm()
        {
            base.OnCloseCommand();
            ErrorCollection.Add(Common.RError.USER_CANCEL);
        }
        #endregion Code for Commands public methods
    }
}
