using System.Windows;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System;

using QUARATOR.Core;
using QUARATOR.View.Controls;
using QUARATOR.XamlControls;
using QUARATOR.View.Core;

using QUARATORResources = QUARATOR.Payment.DALDAVEL;
using QUARATORControls = QUARATOR.Controls;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Client;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Представление контрола для работы с квитанциями ГИС ГМП
    /// </summary>
    public partial class GISPaymentControl : RObservableContentControl
    {
        #region Инициализация контрола
        /// <summary>
        /// Конструктор контрола
        /// </summary>
        public GISPaymentControl()
        {
            InitializeComponent();
            // The menu is detached so right-click does not open it; it is attached only while the
            // button opens it and removed again on close.
            this.xOpenContextMenuButton.ContextMenu = null;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Платеж RGISPayment
        /// </summary>
        public static readonly DependencyProperty BudgetProperty = DependencyProperty.Register(
            "Budget", typeof(RGISPayment), typeof(GISPaymentControl),
            new PropertyMetadata(new PropertyChangedCallback(BudgetPropertyUpdated)));

        /// <summary>
        /// Setting a new payment runs BudgetPropertyUpdated, which resets the cached register
        /// client and remembers the new payer ID.
        /// </summary>
        public RGISPayment Budget
        {
            get { return (RGISPayment)GetValue(BudgetProperty); }
            set { SetValue(BudgetProperty, value); }
        }

        /// <summary>
        /// Признак формы только для чтения
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(GISPaymentControl));

        /// <summary>
        /// Возвращает или задает значение, указывающее, что доступен режим только для чтения.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Клиент
        /// </summary>
        public static readonly DependencyProperty ClientProperty = DependencyProperty.Register(
            "Client", typeof(RHistoricalClient), typeof(GISPaymentControl),
                new PropertyMetadata(new PropertyChangedCallback(BudgetPropertyUpdated)));

        /// <summary>
        /// Shares the payment's change callback, so a new client also rebuilds the register client.
        /// </summary>
        public RHistoricalClient Client
        {
            get { return (RHistoricalClient)GetValue(ClientProperty); }
            set { SetValue(ClientProperty, value); }
        }

        /// <summary>
        /// Признак "Не задан"
        /// </summary>
        private string prevSupplierBillID = string.Empty;
        private string prevSupplierPayerID;
        /// <summary>
        /// A supplier bill ID of "0" means the bill is unknown; any other value, including empty,
        /// counts as known.
        /// </summary>
        public bool UnKnownSupplierBillID
        {
            get
            {
                if (this.Budget == null)
                    return false;
                else
                    return this.Budget.SupplierBillID == "0";
            }
            set
            {
                if (this.Budget != null)
                {
                    if (value)
                    {
                        // A previous "0" is stored as empty, so unchecking never restores "0" and
                        // leaves the flag set.
                        this.prevSupplierBillID = this.Budget.SupplierBillID == "0" ? string.Empty : this.Budget.SupplierBillID;
                        this.Budget.SupplierBillID = "0";
                    }
                    else
                        this.Budget.SupplierBillID = this.prevSupplierBillID;

                    this.RaisePropertyChanged<bool>(() => this.UnKnownSupplierBillID);
                }
            }
        }
        #endregion

        #region Регистрирующий клиент
        /// <summary>
        /// Регистрирующий клиент
        /// </summary>
        private RClient registerClient = null;
        public RClient RegisterClient
        {
            get
            {
                // Built lazily, only for a client with a positive ID, and cached until the payment
                // or client changes.
                if (registerClient == null && this.Client != null && this.Client.ClientId > 0)
                {
                    registerClient = new QUARATOR.Business.Client.RClient(true);
                    registerClient.ID = this.Client.ClientId;
                }
                return registerClient;
            }
        }

        /// <summary>
        /// Признак наличия регистрирующего клиента
        /// </summary>
        public bool HasRegisterClient
        {
            get
            {
                return this.RegisterClient != null;
            }
        }
        #endregion

        #region Определение кода плательщика по телефону клиелнта

        /// <summary>
        /// Признак открытия окна ввода мобильного телефона клиента
        /// </summary>
        private bool isOpenPayerIDByPhone = false;
        public bool IsOpenPayerIDByPhone
        {
            get
            {
                return isOpenPayerIDByPhone;
            }
            set
            {
                isOpenPayerIDByPhone = value;
                this.RaisePropertyChanged<bool>(() => this.IsOpenPayerIDByPhone);
            }
        }

        /// <summary>
        /// Мобильный телефон клиента
        /// </summary>
        private string mobilePhone = null;
        public string MobilePhone
        {
            get
            {
                // The getter never returns null, so the phone helpers can loop over it directly.
                if (string.IsNullOrEmpty(mobilePhone))
                    mobilePhone = string.Empty;

                return mobilePhone;
            }
            set
            {
                mobilePhone = value;
                this.RaisePropertyChanged<string>(() => this.MobilePhone);
            }
        }

        #endregion
        #region Обработка ивентов
        /// <summary>
        /// Обработчик события подписки на изменения полей объекта, с момента установления подписки
        /// </summary>
        private void Signed_Budget_PropertyChanged()
        {
            if (this.Budget != null)
                this.Budget.PropertyChanged += Budget_PropertyChanged;
        }

        /// <summary>
        /// Обработчик события отписки на изменения полей объекта
        /// </summary>
        private void Unsigned_Budget_PropertyChanged()
        {
            if (this.Budget != null)
                this.Budget.PropertyChanged -= Budget_PropertyChanged;
        }

        /// <summary>
        /// Обработчик события изменения свойств у RGISPayment
        /// </summary>
        private void Budget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clearing the bill ID clears the payer ID. Entering it again with an empty payer ID
            // restores the last one remembered.
            if (e.PropertyName == "SupplierBillID")
            {
                if (string.IsNullOrEmpty(this.Budget.SupplierBillID))
                    this.Budget.PayerID = string.Empty;
                else if (string.IsNullOrEmpty(this.Budget.PayerID))
                    this.Budget.PayerID = prevSupplierPayerID;

                this.RaisePropertyChanged<bool>(() => this.UnKnownSupplierBillID);
            }
        }

        /// <summary>
        /// Событие, возникающее, когда обновляется значение RGISPayment
        /// </summary>
        private static void BudgetPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GISPaymentControl gisPaymentControl = d as GISPaymentControl;
            if (gisPaymentControl != null)
            {
                gisPaymentControl.RaisePropertyChanged<bool>(() => gisPaymentControl.UnKnownSupplierBillID);
                // The cache is dropped before the change is raised, so bindings read a register
                // client built for the new client.
                gisPaymentControl.registerClient = null;
                gisPaymentControl.RaisePropertyChanged<RClient>(() => gisPaymentControl.RegisterClient);
                // The new payment's own payer ID becomes the value that Budget_PropertyChanged
                // restores.
                gisPaymentControl.prevSupplierPayerID = gisPaymentControl.Budget != null ? gisPaymentControl.Budget.PayerID : string.Empty;
                // Removing before adding keeps exactly one handler on the current payment when
                // this callback runs again for the same payment, as on a client change.
                RGISPayment oldBudget = e.OldValue as RGISPayment;
                if (oldBudget != null)
                    oldBudget.PropertyChanged -= gisPaymentControl.Budget_PropertyChanged;
                gisPaymentControl.Unsigned_Budget_PropertyChanged();
                gisPaymentControl.Signed_Budget_PropertyChanged();
                gisPaymentControl.RaisePropertyChanged<bool>(() => gisPaymentControl.HasRegisterClient);
            }
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку контекстного меню быстрого выбора способа определения кода плательщика
        /// </summary>
        private void OnContextMenuButton_Click(object sender, RoutedEventArgs e)
        {
            this.xOpenContextMenuButton.ContextMenu = this.xContextMenu;
            this.xContextMenu.PlacementTarget = this.xOpenContextMenuButton;
            this.xContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            this.xContextMenu.IsOpen = true;
            this.xContextMenu.StaysOpen = false;
        }

        /// <summary>
        /// Обработчик события закрытия контекстного меню быстрого выбора способа определения кода плательщика
        /// </summary>
        private void OnContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            this.xOpenContextMenuButton.ContextMenu = null;
        }

        /// <summary>
        /// Установка кода плательщика по заданной проверке
        /// </summary>
        /// <param name="metod">проверка</param>
        private void GetPayerID(RGetBudgetPayerIDMetods metod)
        {            
            // Does nothing unless there is both a payment and a register client.
            if (this.Budget != null && this.RegisterClient != null)
            {                
                this.Budget.CalculatePayerID(this.RegisterClient, metod);
                // Remembered so that clearing and re-entering the bill ID brings this payer ID
                // back.
                prevSupplierPayerID = this.Budget.PayerID;
            }
        }
        #region Обработчики событий для контекстных меню

        /// <summary>
        /// Обработчик события определения кода плательщика по ИНН
        /// </summary>
        private void GetPayerIDByINN_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.GetPayerID(RGetBudgetPayerIDMetods.ByINN);
        }

        /// <summary>
        /// Обработчик события определения кода плательщика по документу
        /// </summary>
        private void GetPayerIDByDocuments_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.GetPayerID(RGetBudgetPayerIDMetods.ByDocuments);
        }

        /// <summary>
        /// Обработчик события определения кода плательщика по СНИЛС
        /// </summary>
        private void GetPayerIDBySNILS_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.GetPayerID(RGetBudgetPayerIDMetods.BySNILS);
        }

        /// <summary>
        /// Обработчик события определения кода плательщика
        /// </summary>
        private void GetPayerIDByAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.GetPayerID(RGetBudgetPayerIDMetods.ByAll);
        }

        /// <summary>
        /// Обработчик события определения кода плательщика по телефону
        /// </summary>
        private void GetPayerIDByPhone_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.GetPayerID(RGetBudgetPayerIDMetods.ByMobilePhone);
        }

        /// <summary>
        /// Убрать незначащие символы номера телефона
        /// </summary>
        /// <param name="phone">неформатированный номер телефона</param>
        /// <returns>отформатированный номер телефона</returns>
        private string GetPhone(string phone)
        {
            // Drops only leading zeros and keeps everything after the first non-zero char.
            // "00000000079161234567" gives "79161234567". All zeros give an empty string.
            bool firstSymb = false;
            string res = string.Empty;
            foreach (char c in phone)
            {
                if (!firstSymb && c != '0') firstSymb = true;
                if (firstSymb) res += c;
            }
            return res;
        }

        /// <summary>
        /// Убрать любые символы (кроме 1234567890) из телефона
        /// </summary>
        /// <param name="phone">номер телефона</param>
        /// <returns>обработанный номер телефона</returns>
        private string TrimPhone(string phone)
        {
            // Keeps digits only. "+7 (916) 123-45-67" gives "79161234567".
            string resVal = string.Empty;
            string mask = "0123456789";
            foreach (char c in phone)
            {
                if (mask.IndexOf(c) != -1)
                    resVal += c;
            }
            return resVal;
        }

        /// <summary>
        /// Обработчик события ввода телефона пользователя
        /// </summary>
        /// <param name="sender">источник события</param>
        /// <param name="e">параметры события</param>
        private void GetManualPayerIDByPhone_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The dialog opens empty unless the current payer ID was built from a phone.
            this.mobilePhone = string.Empty;

            //Устранение некорректного при обновлении кода плательщика через телефон
            string payerID = (this.Budget != null ? this.Budget.PayerID : null) ?? string.Empty;
            // A phone payer ID is "27", then the phone padded to 20 digits, then a 3-digit
            // citizenship code. Chars 2 to 21 hold the padded phone.
            if (payerID.Length >= 22 && payerID.Substring(0, 2).Equals("27"))
            {
                this.mobilePhone = GetPhone(payerID.Substring(2, 20));
            }

            // The field was set directly, so the change has to be raised by hand.
            this.RaisePropertyChanged<string>(() => this.MobilePhone);
            this.IsOpenPayerIDByPhone = true;
        }
        #endregion

        /// <summary>
        /// Закрыть ввод телефона по обработчиков кода плательщика пользователя
        /// </summary>
        private void ClosePayerIDByPhone()
        {
            this.IsOpenPayerIDByPhone = false;
        }

        /// <summary>
        /// Получить гражданство резидентозависимости
        /// </summary>
        /// <returns>код резидентозависимости</returns> 
        private string GetCountryResidentCode()
        {
            
            string CountryResident = string.Empty;
            decimal CitizenID = 0;

            //Запрос гражданства клиента
            if (this.Client != null)
            {
                CitizenID = this.Client.Citizenship != null ? this.Client.Citizenship.ID : 0;
            }

            //В случае если гражданства нет
            if (CitizenID == 0)
            {
                // A client with no citizenship, or no client, gets code 999.
                CitizenID = 999;
            }

            CountryResident = Convert.ToString(CitizenID);


            // Pads to three digits: ID 51 gives "051".
            return CountryResident.PadLeft(3, '0');
        }
        /// <summary>
        /// Принятие кода плательщика введенного по телефону клиента
        /// </summary>
        private void AcceptPayerIDByPhone()
        {
            // Phone "+7 916 123-45-67" with no citizenship gives "27" + "00000000079161234567" +
            // "999", 25 chars in all. Over 20 digits, only the first 20 are kept.
            string payerID = "27" + this.TrimPhone(this.MobilePhone).PadLeft(20, '0').Substring(0, 20) + GetCountryResidentCode();

            if (this.Budget != null)
            {
                this.Budget.PayerID = payerID;
                prevSupplierPayerID = this.Budget.PayerID;
            }

            this.IsOpenPayerIDByPhone = false;
        }

        /// <summary>
        /// Проверка доуступности выполнения события принятия кода плательщика введенного по телефону клиента
        /// </summary>
        private bool CanAcceptPayerIDByPhone ()
        {
            // Accept stays disabled until the typed phone has at least one digit.
            return !string.IsNullOrEmpty(this.TrimPhone(this.MobilePhone));
        }
        #endregion
        /// <summary>
        /// Команда принятия кода плательщика введенного по телефону клиента
        /// </summary>
        public ICommand AcceptPayerIDByPhoneCommand
        {
            get
            {
                // A new command object is returned on every read.
                return new RDelegateCommand(() => { this.AcceptPayerIDByPhone(); }, () => { return this.CanAcceptPayerIDByPhone(); });
            } 
        }

        /// <summary>
        /// Команда закрытия видимости окна ввода кода плательщика по телефону
        /// </summary>
        public ICommand ClosePayerIDByPhoneCommand
        {
            get
            {
                return new RDelegateCommand(() => { this.ClosePayerIDByPhone(); });
            }
        }
    }
}
