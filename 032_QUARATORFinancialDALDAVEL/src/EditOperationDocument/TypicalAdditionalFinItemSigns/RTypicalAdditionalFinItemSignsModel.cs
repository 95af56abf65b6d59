using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial.OperationDocuments;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument.TypicalAdditionalFinItemSigns
{
    /// <summary>
    /// Редактор аналитических признаков внутренних документов: the signs of the document the step
    /// names are listed, added, changed and deleted, and saved on OK.
    /// </summary>
    public class RTypicalAdditionalFinItemSignsModel : RBaseEditablePhaseViewModel
    {
        private RTypicalAdditionalFinItemSignList _signs;
        private RTypicalAdditionalFinItemSign _selectedSign;
        private ICommand _addSignCommand;
        private ICommand _deleteSignCommand;

        public RTypicalAdditionalFinItemSignsModel(IActivity activity, decimal operationDocumentID)
            : base(activity)
        {
            OperationDocumentID = operationDocumentID;
            UseStandardUserConfirmFramework = true;
        }

        public decimal OperationDocumentID { get; private set; }

        /// <summary>
        /// Признаки документа, read for editing on first access.
        /// </summary>
        private RTypicalAdditionalFinItemSignList Signs
        {
            get
            {
                if (_signs == null)
                {
                    _signs = new RTypicalAdditionalFinItemSignList(OperationDocumentID) { ForEdit = true };
                    _signs.Load();
                }
                return _signs;
            }
        }

        /// <summary>Признаки, кроме удаленных</summary>
        public List<RTypicalAdditionalFinItemSign> SignList
        {
            get { return Signs.Where(sign => !sign.Deleted).ToList(); }
        }

        public RTypicalAdditionalFinItemSign SelectedSign
        {
            get { return _selectedSign; }
            set
            {
                _selectedSign = value;
                RaisePropertyChanged(() => SelectedSign);
            }
        }

        /// <summary>Типы признаков с их текстами</summary>
        public IDictionary<TypicalAdditionalFinItemSignType, string> SygnTypes
        {
            get { return EnumUtility.GetDictionary<TypicalAdditionalFinItemSignType>(); }
        }

        public ICommand AddSignCommand
        {
            get { return _addSignCommand ?? (_addSignCommand = new RDelegateCommand(obj => AddSign())); }
        }

        private void AddSign()
        {
            RTypicalAdditionalFinItemSign sign = Signs.AddgNew();
            // A new sign is checked as the read ones are; setting its name runs the name's check,
            // which marks the empty name.
            sign.ForEdit = Signs.ForEdit;
            sign.Name = sign.Name;
            RaisePropertyChanged(() => SignList);
            SelectedSign = sign;
        }

        public ICommand DeleteSignCommand
        {
            get { return _deleteSignCommand ?? (_deleteSignCommand = new RDelegateCommand(obj => DeleteSign(), obj => SelectedSign != null)); }
        }

        private void DeleteSign()
        {
            // A deleted sign stays in the list until the save; a new one is then simply not saved.
            SelectedSign.Deleted = true;
            // The other names are checked again: a name the deleted sign shared is unique now.
            foreach (RTypicalAdditionalFinItemSign sign in SignList)
            {
                sign.Name = sign.Name;
            }
            SelectedSign = null;
            RaisePropertyChanged(() => SignList);
        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && Signs.Changed;
        }

        protected override void OnValidate()
        {
            if (!Signs.Validate())
            {
                ErrorCollection.Add(new RError("TEXT", "Признаки заполнены с ошибками"));
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            foreach (RTypicalAdditionalFinItemSign sign in Signs.Where(sign => sign.NeedToSave).ToList())
            {
                sign.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
