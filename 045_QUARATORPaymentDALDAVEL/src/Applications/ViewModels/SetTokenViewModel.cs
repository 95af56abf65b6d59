using System.Windows.Input;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Business.Money;
    using QUARATOR.Activity.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Core;

    /// <summary>
    /// Модель данных ввода токена
    /// </summary>
    public class SetTokenViewModel : RBaseEditableViewModel
    {

        private string token;

        /// <summary>
        /// Конструктор 
        /// </summary>
        public SetTokenViewModel(IActivity activity, string token)
            : base(activity)
        {
            this.Token = token;

        }

        /// <summary>
        /// Токен
        /// </summary>
        public string Token
        {
            get
            {
                // Null is stored as an empty string, so the getter never returns null.
                if (string.IsNullOrEmpty(token))
                {
                    token = string.Empty;
                }

                return this.token;
            }
            set
            {
                this.token = value;
                RaisePropertyChanged(() => this.Token);
            }
        }

        /// <summary>
        /// ОБработать кнопку ОК.
        /// </summary>
        protected override void OnOkCommand()
        {
            IActivityResult activityResult = new RActivityResult(ActivityResultStatus.Ok, this.Token);


            this.SetResult(activityResult);

            base.OnOkCommand();
        }

        /// <summary>
        /// Обработать кнопку Закрыть.
        /// </summary>
        protected override void OnCloseCommand()
        {
            IActivityResult activityResult = new RActivityResult(ActivityResultStatus.Cancel, null);

            this.SetResult(activityResult);

            base.OnCloseCommand();
        }

        /// <summary>
        /// Обработать кнопку ОК
        /// </summary>
        /// <returns>True - если возможно закрыть диалог по кнопке ОК.</returns>
        protected override bool OnCanOkCommand()
        {
            // OK needs a non-empty token; "token not used" sets an empty one and calls OnOkCommand
            // directly, bypassing this check.
            return base.OnCanOkCommand() && !string.IsNullOrEmpty(this.Token);
        }

        /// <summary>
        /// Токен не используется
        /// </summary>
        private void TokenNotUsed()
        {
            // An empty token returned with status Ok means the token is not used, which differs
            // from Cancel.
            this.Token = string.Empty;
            OnOkCommand();
        }

        /// <summary>
        /// Команда на нажатие кнопки Токен не используется
        /// </summary>
        public ICommand TokenNotUsedCommand
        {
            get
            {
                // A new command object is created on each read of the property.
                return new RDelegateCommand(() =>
                {
                    TokenNotUsed();
                });
            }
        }
    }
}
