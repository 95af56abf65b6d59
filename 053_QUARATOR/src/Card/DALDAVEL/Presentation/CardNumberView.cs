/*
 * A WPF control for entering or generating a card number that is split into a fixed BIN prefix, an
 * editable middle part and an optional Luhn check digit. Assigning CardNumberContext starts the
 * flow: CardNumberContextUpdated picks a starting number (preset, generated by the card manager,
 * or empty for prepared ranges), and ParsePAN splits it into BINPart, NumPart and LuhnPart and
 * builds the input mask. Edits to the middle part come back through the NumPart setter or
 * tbNumPart_TextChanged into CreateLuhnAndFixCardNumber, which recomputes the check digit and
 * rebuilds CardNumber. For prepared ranges, FindPreparedCard looks up an existing card instead.
 * numPartLength is assigned only by ParsePAN, and every later step depends on it.
 */
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Card;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.XamlTypes;
using QUARATOR.Dictionaries.CurrencyManager;
using QUARATOR.ActivityViewManager;
using QUARATOR.Business.TechnologicalProcess;
using QUARATOR.Common;
using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Presentation
{
    ///  Компонент для ввода номера карты
    public partial class CardNumberView : RObservableContentControl
    {
        /// <summary>
        /// Признак доступности карточки для назначения (редактирования)
        /// </summary>
        public static readonly DependencyProperty CardIsEnabledProperty = DependencyProperty.Register("CardIsEnabled", typeof(bool), typeof(CardNumberView), new PropertyMetadata(new PropertyChangedCallback(CardIsEnabledtUpdated)));
        /// <summary>
        /// Each change runs CardIsEnabledtUpdated, which raises a change for ShowFullCardNumber so
        /// bindings on that computed property refresh.
        /// </summary>
        public bool CardIsEnabled
        {
            set { SetValue(CardIsEnabledProperty, value); }
            get { return (bool)GetValue(CardIsEnabledProperty); }
        }

        /// <summary>
        /// Assigning a context runs CardNumberContextUpdated, which seeds CardNumber and splits it.
        /// Assigning null does nothing there, so the previous parts stay.
        /// </summary>
        public static readonly DependencyProperty CardNumberContextProperty = DependencyProperty.Register("CardNumberContext", typeof(RCardNumberViewContext), typeof(CardNumberView), new PropertyMetadata(new PropertyChangedCallback(CardNumberContextUpdated)));
        public RCardNumberViewContext CardNumberContext
        {
            set { SetValue(CardNumberContextProperty, value); }
            get { return (RCardNumberViewContext)GetValue(CardNumberContextProperty); }
        }

        /// <summary>
        /// There is no change callback here, so setting CardNumber directly does not re-split it;
        /// ParsePAN has to be called afterwards.
        /// </summary>
        public static readonly DependencyProperty CardNumberProperty = DependencyProperty.Register("CardNumber", typeof(string), typeof(CardNumberView));
        public string CardNumber
        {
            set { SetValue(CardNumberProperty, value); }
            get { return (string)GetValue(CardNumberProperty); }
        }

        /// <summary>
        /// Also true when no context is set yet, so reads made before a context arrives return
        /// true.
        /// </summary>
        public bool ExternalCardNumberGeneration
        {
            get
            {
                //Для карт не из предподготовленного диапазона внешняя генерация всегда
                return CardNumberContext == null ||
                       CardNumberContext.CardRange == null ||
                       CardNumberContext.CardRange.CreateCardNumber == 1; //Номер карты создаётся внешней системой
            }
        }

        /// <summary>
        /// The order of the terms matters. IsPreparedCard and CardManager are reached only when
        /// ExternalCardNumberGeneration is false, which implies both the context and its range are
        /// non-null.
        /// </summary>
        public bool ShowFullCardNumber
        {
            get
            {
                return
                    //Полный номер карты отображается всегда для заблокированной карты или если операция недоступна
                    !CardIsEnabled ||

                    //или если внешняя генерация

                    ExternalCardNumberGeneration ||
                    
                    //или нет прав на отображения для всех остальных
                    (
                        !CardManager.IsVisibleFullCardNumberAccess && !IsPreparedCard
                    );
            }
        }

        /// <summary>
        /// Needs a non-null CardNumberContext; a null range gives false.
        /// </summary>
        public bool IsPreparedCard
        {
            get { return CardNumberContext.CardRange != null && CardNumberContext.CardRange.IsPreparedCardRange; }
        }

        #region Properties

        private string bINPart;
        public string BINPart
        {
            get { return bINPart; }
            set
            {
                bINPart = value;
                RaisePropertyChanged(() => BINPart);
            }
        }

        /// <summary>
        /// Часть номера, соответствующая указанному пользователем
        /// </summary>
        private string numPart;
        /// <summary>
        /// The setter raises a change, pads the middle part, rebuilds CardNumber and, for prepared
        /// ranges, checks the entered card. It requires a context with a non-null range, because
        /// CreateLuhnAndFixCardNumber reads CardRange.
        /// </summary>
        public string NumPart
        {
            get { return numPart; }
            set
            {
                numPart = value;
                RaisePropertyChanged(() => NumPart);

                // The text box content, with mask underscores and spaces removed, is used rather
                // than value. If it is shorter than numPartLength it is left-padded with zeros:
                // with length 9, "123" becomes "000000123". The result is stored in the field, so
                // this setter does not run again.
                string s = GetNumPartText();
                if (s.Length < numPartLength)
                {
                    s = s.PadLeft(numPartLength, '0');
                    numPart = s;
                    RaisePropertyChanged(() => NumPart);
                }

                // This runs even when no padding was needed, so CardNumber and LuhnPart always
                // follow the current NumPart.
                CreateLuhnAndFixCardNumber();
                if (IsPreparedCard)
                {
                    FindPreparedCard();
                }
            }
        }

        /// <summary>
        /// Mask для части указанной пользователем
        /// </summary>

        private string numPartMask;
        public string NumPartMask
        {
            get { return numPartMask; }
            set
            {
                numPartMask = value;
                RaisePropertyChanged(() => NumPartMask);
            }
        }

        /// <summary>
        /// The count of digits the user types between the BIN and the check digit. It stays zero
        /// until ParsePAN has run.
        /// </summary>
        private int numPartLength;

        private string luhnPart;
        public string LuhnPart
        {
            get { return luhnPart; }
            set
            {
                luhnPart = value;
                RaisePropertyChanged(() => LuhnPart);
            }
        }

        private ICardManager cardManager;
        /// <summary>
        /// The card manager is fetched from REnvironment on first use and cached for the life of
        /// the control.
        /// </summary>
        private ICardManager CardManager
        {
            get
            {
                if (cardManager == null)
                {
                    cardManager = REnvironment.Current.SystemPreferences.CardManager;
                }
                return cardManager;
            }
        }
        #endregion

        public CardNumberView()
        {
            InitializeComponent();
        }

        #region CardIsEnabled
        /// <summary>
        /// Обработчик изменения признака доступности карточки на редактирование и назначение
        /// </summary>
        private static void CardIsEnabledtUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CardNumberView cardNumberView = d as CardNumberView;
            if (cardNumberView != null)
            {
                //Обновляем видимость полного номера карты
                cardNumberView.RaisePropertyChanged("ShowFullCardNumber");
            }
        }
        #endregion

        #region CardNumberContext

        private static void CardNumberContextUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CardNumberView cardNumberView = d as CardNumberView;
            // A null context leaves the current parts and CardNumber untouched.
            if (cardNumberView != null && cardNumberView.CardNumberContext != null)
            {
                if (cardNumberView.CardNumberContext.CardRange != null)
                {
                    if (!string.IsNullOrEmpty(cardNumberView.CardNumberContext.PresetCardNumber))
                    {
                        // A preset number wins over generation; it is used as given and then split
                        // by ParsePAN.
                        cardNumberView.CardNumber = cardNumberView.CardNumberContext.PresetCardNumber;
                    }
                    else
                    {
                        // Ordinary ranges get a fresh number from the card manager. Prepared
                        // ranges start empty, because the user must type the number of an existing
                        // card.
                        if (!cardNumberView.CardNumberContext.CardRange.IsPreparedCardRange)
                        {
                            cardNumberView.CardNumber = cardNumberView.GetNewCardNumber();
                        }
                        else
                        {
                            cardNumberView.CardNumber = string.Empty;
                        }
                    }

                    // ParsePAN must follow the CardNumber assignment because it cuts the parts out
                    // of CardNumber. The two computed properties are raised again because they
                    // depend on the new range.
                    cardNumberView.ParsePAN();
                    cardNumberView.RaisePropertyChanged("ShowFullCardNumber");
                    cardNumberView.RaisePropertyChanged("ExternalCardNumberGeneration");
                }
                else
                {
                    // Without a range the parts are cleared through their fields, not the NumPart
                    // setter, because that setter would call CreateLuhnAndFixCardNumber and read
                    // the missing range.
                    cardNumberView.bINPart = string.Empty;
                    cardNumberView.RaisePropertyChanged("BINPart");

                    cardNumberView.luhnPart = string.Empty;
                    cardNumberView.RaisePropertyChanged("LuhnPart");

                    cardNumberView.numPart = string.Empty;
                    cardNumberView.RaisePropertyChanged("NumPart");

                    cardNumberView.CardNumber = string.Empty;
                }
            }
        }
        #endregion

        /// <summary>
        /// Разбор номера карты на компоненты (BIN, номер, контрольная цифра)
        /// </summary>
        private void ParsePAN()
        {
            //BIN-часть
            StringBuilder binPartStringBulder = new StringBuilder();
            // The BIN is the longest common prefix of the range's start and end, stopping at the
            // shorter string. For example, "427600" and "427699" give "4276".
            for (int i = 0; i < CardNumberContext.CardRange.IssBINRangBegin.Length; i++)
            {
                char startDigit = CardNumberContext.CardRange.IssBINRangBegin[i];
                if (i >= CardNumberContext.CardRange.IssBINRangEnd.Length)
                {
                    break;
                }
                char endDigit = CardNumberContext.CardRange.IssBINRangEnd[i];
                if (startDigit != endDigit)
                {
                    break;
                }

                binPartStringBulder.Append(startDigit);
            }

            BINPart = binPartStringBulder.ToString();

            //Проверочное число Luhn
            if (CardNumberContext.CardRange.IsGenerateLuhn)
            {
                // The check digit is the last character of CardNumber; an empty number gives an
                // empty part.
                LuhnPart = !string.IsNullOrEmpty(CardNumber) ? CardNumber.Substring(CardNumber.Length - 1, 1) : string.Empty;
            }
            else
            {
                LuhnPart = string.Empty;
            }

            //Количество цифр в номере контроллера
            int binPartLength = BINPart.Length;

            // For example, PANLength 16 with a 6-digit BIN and a Luhn digit leaves 9 editable
            // digits. The middle part is then cut from CardNumber right after the BIN, so a
            // non-empty CardNumber must be at least BIN length plus this count long.
            this.numPartLength = (int)CardNumberContext.CardRange.PANLength.Value - binPartLength - (CardNumberContext.CardRange.IsGenerateLuhn ? 1 : 0);

            //Прочее(номер контроллера, счета, и т.п.)
            numPart = !string.IsNullOrEmpty(CardNumber) ? CardNumber.Substring(binPartLength, numPartLength) : string.Empty;

            // The mask is built from numPartLength, so it must be computed after the line above.
            NumPartMask = GetPartNumPartMask();

            //Вызов данного метода по обновлении NumPart может привести к очистке поля ввода, именно поэтому явно вызывается RaisePropertyChanged
             RaisePropertyChanged(() => NumPart);
        }

        /// <summary>
        /// Формирует по значению длины части номера карты строку с маской,разделяющую четвёрками цифр части номера.
        /// </summary>
        private string GetPartNumPartMask()
        {
            // Builds an input mask with one N per editable digit, read in order from the template
            // below, with each literal "[ ]" run copied in where it falls. For example,
            // numPartLength 5 gives "NNNN[ ]N".
            string maskStr = string.Empty;
            string slashStr = "NNNN[ ]NNNN[ ]NNNN[ ]NNNN[ ]NNN";
            StringBuilder resMask = new StringBuilder();
            char currentChar;
            for (int i = 0, numInd = 0; i < numPartLength; i++)
            {
                // The outer loop also stops once i reaches the template length.
                if (i == slashStr.Length)
                    break;
                currentChar = slashStr[numInd];
                if (currentChar != 'N')
                {
                    while (true)
                    {
                        // On a literal, this copies characters up to and including the next N,
                        // which counts as this iteration's digit. It then steps numInd back one,
                        // so the next outer pass reads from that N.
                        if (currentChar == 'N' || numInd == slashStr.Length)
                        {
                            numInd -= 1;
                            break;
                        }
                        currentChar = slashStr[numInd];
                        resMask.Append(currentChar);
                        numInd += 1;
                    }
                }
                else
                {
                    resMask.Append(currentChar);
                    numInd += 1;
                }
            }
            maskStr = resMask.ToString();
            return maskStr;
        }
        /// <summary>
        /// Генерация нового номера карты через бизнесс объекты
        /// </summary>
        private string GetNewCardNumber()
        {
            // Every field of the context is passed to the card manager, so a context must be set.
            return CardManager.GenerateCardNumber(CardNumberContext.CardRange, CardNumberContext.Agree, CardNumberContext.CardOperationDocumentID, CardNumberContext.ScriptState);
        }

        /// <summary>
        /// Run by GenerateCardNumberCommand. Ordinary ranges get a new number that is then
        /// re-split; prepared ranges re-check the number currently entered.
        /// </summary>
        private void GenerateCardNumber()
        {
            if (!IsPreparedCard)
            {
                CardNumber = GetNewCardNumber();
                ParsePAN();
            }
            else
            {
                FindPreparedCard();
            }
        }

        private string GetNumPartText()
        {
            // Removes the mask's underscore placeholders and separator spaces, so the length
            // counts only typed characters.
            return tbNumPart.Text.Replace("_", "").Replace(" ", "");
        }

        private void tbNumPart_TextChanged(object sender, TextChangedEventArgs e)
        {
            string s = GetNumPartText();
            // The number is rebuilt only when the full length has been typed; partial input leaves
            // CardNumber unchanged.
            if (s.Length == numPartLength)
            {
                // Writing the field skips the NumPart setter, so no padding, no change
                // notification and no prepared-card lookup happen here.
                numPart = s;
                try
                {
                    CreateLuhnAndFixCardNumber();
                }
                catch (RGeneralException rGException)
                {
                    // An RGeneralException raised while rebuilding the number is shown in a
                    // message box instead of escaping the event handler.
                    MessageBox.Show(rGException.Message,"Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        private void CreateLuhnAndFixCardNumber()
        {
            // GetCardLuhn receives the BIN plus the middle digits and the full PAN length, and its
            // integer result becomes LuhnPart as text. When Luhn generation is off, LuhnPart keeps
            // the empty value ParsePAN gave it.
            if (CardNumberContext.CardRange.IsGenerateLuhn)
            {
                int luhn = CardManager.GetCardLuhn(this.BINPart + this.NumPart,
                                                   (int)CardNumberContext.CardRange.PANLength);
                LuhnPart = luhn.ToString();
            }
            // For prepared ranges CardNumber is not rebuilt here; FindPreparedCard sets it only
            // after a successful lookup.
            if (!IsPreparedCard)
            {
                CardNumber = BINPart + NumPart + LuhnPart;
            }
        }

        private void FindPreparedCard()
        {
            ICard prepaidcard;
            string pan = BINPart + NumPart + LuhnPart;
            try
            {
                // A not-found exception becomes null, which leads to the "not found" message
                // below.
                prepaidcard = CardManager.GetCard(pan);
            }
            catch (RDBNotFoundException)
            {
                prepaidcard = null;
            }
            string error = string.Empty;
            
            //Карта из правильной карточки + не персонифицирована + доступна
            if (prepaidcard != null && prepaidcard.CardDateRange.ID == CardNumberContext.CardRange.ID &&
                prepaidcard.State.ApplicationStateID == (int)RApplicationState.Deposit &&
                prepaidcard.ClientID == -1 /*UncertainSubject ID*/ )
            {
                // The number is accepted only if the card belongs to this range, is in the Deposit
                // state and has ClientID -1. Otherwise CardNumber keeps its previous value and an
                // error dialog is shown.
                CardNumber = pan;
            }
            else
            {
                if (prepaidcard == null)
                {
                    error = "Карта с номером " + CardManager.VisibleCardNumber(pan) + " не найдена";
                }
                else
                {
                    error = "Карта с номером " + CardManager.VisibleCardNumber(pan) + " не может быть указана";
                }
            }

            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(error, "Ошибка в указании номера неперсонифицированной карты", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Each read of this property creates a new command object.
        /// </summary>
        public ICommand GenerateCardNumberCommand
        {
            get
            {
                return new RDelegateCommand(() => GenerateCardNumber()
                );
            }
        }

    }
}
