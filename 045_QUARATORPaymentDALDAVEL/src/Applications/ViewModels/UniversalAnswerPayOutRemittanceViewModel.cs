/*
 * Lets the user answer a remittance's control question before the remittance is paid out. The
 * constructor takes the single operation document and loads the remittance object behind it. It
 * then requires that object to support IRemittanceWithControlAsk and reads the attempt limit and
 * the show-answer flag from the phase activity. Typing an answer only clears the old error,
 * because the Answer setter resets IsTryOk before calling CheckAsk. TryCommand sets IsTryOk,
 * validates, counts wrong non-empty answers against the limit and confirms the phase when the
 * answer matches.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Клаcc вьювмодели выдачи перевода с использованием контрольного вопроса
    /// </summary>
    class UniversalAnswerPayOutRemittanceViewModel: RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// isOk is written by CheckAsk and read by Try right after it; realWrongAttemptCount counts
        /// only failed non-empty answers.
        /// </summary>
        private IRemittanceWithControlAsk controlAsk;
        private string answer;
        private long? wrongAttemptCount;
        private int realWrongAttemptCount = 0;
        private bool wrongResult = false;
        private bool isOk;
        private bool showRightAnswer;
        private bool isTryOk = false;

        public bool WrongResult
        {
            get { return this.wrongResult; }
            set 
            {
                this.wrongResult = value;
                this.RaisePropertyChanged(() => WrongResult);
            }
        }

        public bool IsTryOk
        {
            get { return isTryOk; }
            set 
            {
                this.isTryOk = value;
                this.RaisePropertyChanged(() => IsTryOk);
            }
        }
        protected override void OnCloseCommand()
        {
            // Records USER_CANCEL in the script state before the base close runs, so later steps
            // can see the phase was cancelled.
            this.ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }
        protected override bool OnCanOkCommand()
        {
           return base.OnCanOkCommand();
        }

        /// <summary>
        /// Always clears the Answer error and sets isOk to false first; further checks run only
        /// when IsTryOk is true, so edits made between attempts show no error.
        /// </summary>
        private void CheckAsk()
        {
            RemoveError("Answer");
            this.isOk = false;
            if (IsTryOk)
            {
                this.isOk = true;
                
                // Once WrongResult is set, every later attempt fails with the exhausted message,
                // whatever the answer.
                if (!WrongResult)
                {
                    if (String.IsNullOrEmpty(Answer))
                    {
                        AddError("Answer", "Не задан ответ на контрольный вопрос");
                        this.isOk = false;
                        return;
                    }
                    // The comparison ignores case under the invariant culture, so "Moscow" matches
                    // "MOSCOW".
                    if (!RightAnswer.Equals(Answer, StringComparison.InvariantCultureIgnoreCase))
                    {
                        AddError("Answer", "Указан неверный ответ");
                        this.isOk = false;
                        return;
                    }
                }
                else
                {
                    AddError("Answer", "Число попыток истекло");
                    this.isOk = false;
                    return;
                }
            }
        }

        private void Try()
        {
            IsTryOk = true;
            CheckAsk();
            // An empty answer is not counted as an attempt. Example: with a limit of 3, the third
            // wrong non-empty answer sets WrongResult.
            if (!String.IsNullOrEmpty(Answer) && !this.isOk)
            {
                this.RealWrongAttemptCount += 1;

                // A null WrongAttemptCount means no limit, so wrong answers are counted but never
                // block further tries.
                if (this.WrongAttemptCount.HasValue)
                {
                    if ((this.RealWrongAttemptCount >= this.WrongAttemptCount) && this.WrongAttemptCount.HasValue)
                        this.WrongResult = true;
                }
           }

            if (this.isOk)
            {
                // Confirms the phase only after validation passed within this same attempt.
                OnOkCommand();
            }
        }

        /// <summary>
        /// Колиество попыток дачи ответа на контрольный вопрос
        /// </summary>
        public long? WrongAttemptCount {
            get { return this.wrongAttemptCount; }
            private set
            {
                this.wrongAttemptCount = value;
                RaisePropertyChanged(() => WrongAttemptCount);
            }
        }

        /// <summary>
        /// Отображать правильный ответ
        /// </summary>
        public bool ShowRightAnswer
        {
            get { return showRightAnswer; }
            set 
            {
                this.showRightAnswer = value;
                RaisePropertyChanged(() => ShowRightAnswer);
            }
        }

        /// <summary>
        /// Текущее число нерпавильных попыток ввода ответа на контрольный вопрос
        /// </summary>
        public int RealWrongAttemptCount {
            get { return this.realWrongAttemptCount; }
            set
            {
                this.realWrongAttemptCount = value;
                RaisePropertyChanged(() => RealWrongAttemptCount);
            }
        }

        /// <summary>
        /// Перевод с подержкой функциональности ответа на контрольный вопрос
        /// </summary>
        public IRemittanceWithControlAsk ControlAsk {
            get { return this.controlAsk; }
            private set 
            {
                this.controlAsk = value;
                this.RaisePropertyChanged(() => ControlAsk);
            }
        }
        /// <summary>
        /// Текст контрольного вопроса
        /// </summary>
        public string Ask
        {
            // Ask and RightAnswer read through ControlAsk, which the constructor must have set.
            get { return ControlAsk.Ask; }
        }
        /// <summary>
        /// Ответ получателя на контрольный вопрос
        /// </summary>
        public string Answer
        {
            get { return answer; }
            set 
            { 
                this.answer = value;
                this.RaisePropertyChanged(() => Answer);
                // Resetting IsTryOk makes the following CheckAsk only clear the previous error;
                // the answer is judged again on the next Try.
                this.IsTryOk = false;
                CheckAsk();
            }
        }

        /// <summary>
        /// Правильный ответ на контрольный вопрос
        /// </summary>
        public string RightAnswer
        {
            get { return ControlAsk.Answer; }
        }
        public UniversalAnswerPayOutRemittanceViewModel(IActivity activity)
            : base(activity)
        {
            try
            {
                // Exactly one operation document is required; any other count throws and ends in
                // the catch below.
                if (ScriptState.OperationDocuments.Count == 1)
                {
                    //Получение объекта перевода которео выдают
                    decimal objectID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    long objectTypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    // For primary object type 200 the remittance is first loaded as
                    // RBaseRemittance to read its actual TypeID, which then drives the factory
                    // lookup.
                    if (objectTypeID == 200)
                    {
                        RBaseRemittance remittance = new RBaseRemittance(objectID);
                        remittance.Load();
                        objectTypeID = remittance.TypeID;
                    }
                    RBaseOnlineRemittance obj = RBusinessObjectFactory.Current.GetObject(objectID, objectTypeID) as RBaseOnlineRemittance;
                    obj.Load();
                    ControlAsk = obj as IRemittanceWithControlAsk;
                    // The loaded remittance must implement IRemittanceWithControlAsk; otherwise
                    // the error names the object type.
                    if (ControlAsk == null)
                        throw new RGeneralException("Перевод типа " + objectTypeID + " не поддерживает функциональность ответа на контрольный вопрос");
                    UniversalAnswerPayOutRemittanceActivity phaseActivity = activity as UniversalAnswerPayOutRemittanceActivity;

                    // A null limit in the activity becomes a null WrongAttemptCount, meaning
                    // unlimited attempts.
                    this.WrongAttemptCount = phaseActivity.WrongAttemptCount.IsNull ? null : (long?)Convert.ToInt64(phaseActivity.WrongAttemptCount.Value.Value);
                    this.ShowRightAnswer = phaseActivity.ShowRightAnswer.IsNull ? false : phaseActivity.ShowRightAnswer.Value.Value;
                    // Ask and RightAnswer are computed from ControlAsk, so the view is told to
                    // refresh them explicitly.
                    RaisePropertyChanged(() => Ask);
                    RaisePropertyChanged(() => RightAnswer);
                    CheckAsk();
                }
                else
                    throw new RGeneralException("Количество операционных документов по операции не равно одному");
            }
            catch(RGeneralException e)
            {
                // Shows the errors, copies them into the script state and terminates the activity,
                // so the phase cannot continue.
                ShowErrors(e.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Команда попытке ответ на контрольный вопрос
        /// </summary>
        public ICommand TryCommand
        {
            get
            {
                // A new command wrapping Try is created on each read of the property.
                return new RDelegateCommand(Try);
            }
        }
    }
}
