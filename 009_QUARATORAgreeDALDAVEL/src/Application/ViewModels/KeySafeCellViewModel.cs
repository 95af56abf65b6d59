/*
 * Views, edits or deletes a safe-cell key, with behaviour chosen by the numeric Mode read from the
 * activity. Mode decides whether OK is shown, what the OK and cancel buttons say, and whether OK
 * becomes a confirmed delete (Mode 4). The key object is built lazily and, when not new, takes its
 * ID and type from the script state's first operation document. Validation checks the key type and
 * name, then runs a scalar database query through RCheckUniqueC31NAME_C31TYPEAdapter for name
 * uniqueness within the type. Saving stores the key in edit mode, and in Mode 4 it runs
 * RCheckSafeCellKeyDeleteService first and deletes only when that returns no error text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Scalar read whose three properties are bound to the p_sNAME, p_nOBID and p_nTYPE parameters.
    /// CheckUniqueC31NAME_C31TYPE passes the key's own ID along with its name and type.
    /// </summary>
    [RReadCollection("SAFE_CELL2.CheckUniqueC31NAME_C31TYPE", Method = RReadMethod.ScalarValue)]
    public class RCheckUniqueC31NAME_C31TYPEAdapter : RCollectionServiceAdapter
    {
        public RCheckUniqueC31NAME_C31TYPEAdapter(decimal ID, string Name, decimal type)
        {
            this.ID = ID;
            this.Name = Name;
            this.type = type;
        }

        [RServiceProperty("p_sNAME")]
        public string Name { get; set; }
        [RServiceProperty("p_nOBID")]
        public decimal ID { get; set; }
        [RServiceProperty("p_nTYPE")]
        public decimal type { get; set; }
    }

    /// <summary>
    /// AutoAddErrorParam is off, so the error text and its parameters are declared explicitly as
    /// in/out string parameters of up to 32000 characters. VirtOnSave reads them after Execute to
    /// decide whether the delete goes ahead.
    /// </summary>
    [RServiceName("SAFE_CELL.CheckSafeCellKeyDelete", AutoAddErrorParam = false)]
    class RCheckSafeCellKeyDeleteService : RExecServiceAdapter
    {
        [RServiceProperty("p_OBID")]
        public decimal ID { get; set; }

        [RServiceProperty("P_ERROR", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.String, Size = 32000)]
        public string Errors { get; set; }

        [RServiceProperty("P_ERRORPARAM", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.String, Size = 32000)]
        public string ErrorParameters { get; set; }
    }

    class KeySafeCellViewModel : RBaseEditablePhaseViewModel
    {
        public KeySafeCellViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            base.ConfirmQuestionOnOk = false;
            KeySafeCellActivity act = (KeySafeCellActivity)activity;
            // Mode is fixed here. ShowOkCommand, OkCommandCaption, CancelButtonText, OnOkCommand
            // and VirtOnSave all branch on it.
            Mode = act.Mode.Value.Value;
        }

        private RKeySafeCell _KeySafeCell = null;
        /// <summary>
        /// Static lookup caches, filled on first read and shared by all instances.
        /// </summary>
        private static KeySafeCellStatuses _KeyStatuses = null;
        private static KeySafeCellTypes _KeyTypes = null;
        /// <summary>
        /// Both flags start false, so unless they are set before KeySafeCell is first read, the key
        /// is built as existing and disabled.
        /// </summary>
        private bool bIsNew = false;
        private bool bIsEditMode = false;

        private decimal Mode { get; set; }

        public bool ShowOkCommand
        {
            get
            {
                // OK is visible only in modes 2, 3 and 4. Mode 4 labels it as delete, and every
                // other mode labels it as save.
                return Mode == 2 || Mode == 3 || Mode == 4;
            }
        }

        public string OkCommandCaption
        {
            get
            {
                if (Mode == 4)
                {
                    return "Удалить";
                }
                return "Сохранить";
            }
        }

        public RKeySafeCell KeySafeCell
        {
            get
            {
                if (_KeySafeCell == null)
                {
                    // IsNew and IsEnabled are passed as their values at the moment of first
                    // access. For an existing key, the first operation document must be a draft
                    // document, since the cast on the next line requires it.
                    _KeySafeCell = new RKeySafeCell(IsNew, IsEnabled);
                    if (!IsNew)
                    {
                        _KeySafeCell.ID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        _KeySafeCell.TypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    }
                }
                return _KeySafeCell;
            }
        }

        public KeySafeCellStatuses KeyStatuses
        {
            get
            {
                if (_KeyStatuses == null)
                {
                    _KeyStatuses = new KeySafeCellStatuses();
                }
                return _KeyStatuses;
            }
        }

        public KeySafeCellTypes KeyTypes
        {
            get
            {
                if (_KeyTypes == null)
                {
                    _KeyTypes = new KeySafeCellTypes();
                }
                return _KeyTypes;
            }
        }

        public bool IsNew
        {
            get { return bIsNew; }
            set
            {
                bIsNew = value;
                base.RaisePropertyChanged("IsNew");
            }
        }

        public bool NotIsNew
        {
            get
            {
                return !IsNew;
            }
        }

        public bool IsEditMode
        {
            get { return bIsEditMode; }
            set
            {
                bIsEditMode = value;
                base.RaisePropertyChanged("IsEditMode");
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // IsEnabled is the double negation of IsEditMode, so both derived flags follow
                // bIsEditMode. They raise no change notification of their own.
                return !IsEditMode;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return !IsReadOnly;
            }
        }

        public bool IsDebugMode
        {
            get
            {
                return REnvironment.Current.IsDebug;
            }
        }

        public string CancelButtonText
        {
            get
            {
                // Mode 1 gets the close caption and every other mode the cancel caption.
                if (Mode == 1)
                {
                    return "Закрыть";
                }
                return "Отменить";
            }
        }

        public string SelectedField { get; set; }

        bool CheckUniqueC31NAME_C31TYPE()
        {
            // With no key type the query is skipped and true is returned. OnValidate reports the
            // missing type separately, so no uniqueness error is added on top of it.
            if (!KeySafeCell.KeyType.HasValue)
            {
                return true;
            }
            RCheckUniqueC31NAME_C31TYPEAdapter checkScriptAdapter = new RCheckUniqueC31NAME_C31TYPEAdapter(KeySafeCell.ID, KeySafeCell.Name, KeySafeCell.KeyType.Value);
            bool result;
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            using (IRDataReader reader = checkScriptAdapter.GetDataReader(provider))
            {
                reader.Read();
                // The first column of the single row is unboxed as a double. The name counts as
                // unique only when it equals 0.
                double value = (double)reader[0];
                result = value == 0;
            }
            return result;
        }

        protected override void OnValidate()
        {
            base.OnValidate();


            // The three checks are independent, so one validation pass can collect several errors.
            // The uniqueness query still runs when the name is empty, as long as a type is set.
            if (!KeySafeCell.KeyType.HasValue)
                SetError("", "Не задан тип ключа");
            if (KeySafeCell.Name == null || KeySafeCell.Name == "")
                SetError("", "Не заполнено наименование ключа");
            if (!CheckUniqueC31NAME_C31TYPE())
                SetError("", "Необходимо ввести уникальное наименование ключа в рамках типа");
        }


        protected override void OnCloseCommand()
        {
            // With a null state or no errors nothing changes. A warnings-only collection is
            // cleared, and any real error is replaced by USER_CANCEL alone.
            if (ScriptState != null && ScriptState.ErrorCollection.Count > 0)
            {
                if (ScriptState.ErrorCollection.ContainsOnlyWarnings)
                {
                    ScriptState.ErrorCollection.Clear();
                }
                else
                {
                    ScriptState.ErrorCollection.Clear();
                    ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                }
            }
            base.OnCloseCommand();
        }

        protected override void OnOkCommand()
        {
            if (Mode == 4)
            {
                // No is the default button. Any answer other than Yes returns without calling the
                // base OK handling, so nothing is saved or deleted.
                MessageBoxResult result = MessageBox.Show("Удалить выбранный ключ?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    base.OnOkCommand();
                }
            }
            else
            {
                base.OnOkCommand();
            }

        }
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The key is saved first in edit mode. In Mode 4, error text returned by the delete
            // check is turned into an error collection and appended to ScriptState.ErrorCollection
            // instead of being thrown, and Delete is skipped. The base save runs in every branch.
            if (IsEditMode)
            {
                KeySafeCell.Save(provider);
            }
            if (Mode == 4)
            {
                RCheckSafeCellKeyDeleteService deleteKey = new RCheckSafeCellKeyDeleteService();
                deleteKey.ID = KeySafeCell.ID;
                deleteKey.Execute(provider);

                if (!String.IsNullOrEmpty(deleteKey.Errors))
                {
                    RErrorCollection errors = new RErrorCollection(deleteKey.Errors, deleteKey.ErrorParameters);
                    ScriptState.ErrorCollection.AddRange(errors);
                }
                else
                {
                    KeySafeCell.Delete(provider);
                }
            }
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
