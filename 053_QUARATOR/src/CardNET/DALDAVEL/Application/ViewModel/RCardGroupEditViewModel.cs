/*
 * Exposes a card group's editable values to a form. The constructor loads the group's designs and
 * BIN ranges once, selecting the items that match the codes already in the group. Each selection
 * setter does the reverse: it stores the chosen item, copies its ID into DesignCode or
 * IssBINRangCode as an int, and raises a change. The script state is used only for its OWID, which
 * filters ranges when an existing group is edited. Name, expiry month and online parameters read
 * and write the group directly.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Error;
using QUARATOR.Business.Core;
using QUARATOR.Business.Card;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    public class RCardGroupEditViewModel : BaseViewModel
    {

        /// <summary>
        /// Текущее состояние транзакции
        /// </summary>
        private IScriptState _scriptState;

        /// <summary>
        /// Группа карт
        /// </summary>
        private ICardGroup _cardGroup;

        /// <summary>
        /// Диапазоны карточек
        /// </summary>
        private ICardDataRangeCollection ranges;

        /// <summary>
        /// Выранный диапазон карт
        /// </summary>
        private ICardRange selectedCardDataRange;

        /// <summary>
        /// Дизайны карт группы
        /// </summary>
        protected ICardDisingCollection disings;

        /// <summary>
        /// Дизайн карт при создании группы
        /// </summary>
        private ICardDising selectedDising;

        /// <summary>
        /// Конструктор класса RCardGroupEditViewModel
        /// </summary>
        /// <param name="cardGroup">Группа карт</param>
        /// <param name="scriptState">Состояние транзакции</param>
        public RCardGroupEditViewModel(ICardGroup cardGroup, IScriptState scriptState)
        {
            // _scriptState and _cardGroup must be assigned before the loaders run, because
            // getCardDataRanges reads both.
            _scriptState = scriptState;
            _cardGroup = cardGroup;
            getCardDisingList();
            getCardDataRanges();
        }

        /// <summary>
        /// Событие изменения диапазонов карточки
        /// </summary>
        public ObservableCollection<ICardRange> CardDateRanges
        {
            get 
            {
                if (ranges != null)
                {
                    // A new collection is built on every read, so changes to it do not reach
                    // ranges. It is null only when ranges is null.
                    return new ObservableCollection<ICardRange>(ranges);
                }
                return null;
            }
        }

        /// <summary>
        /// Текущий диапазон карт
        /// </summary>
        public ICardRange SelectedCardDataRange
        {
            get { return selectedCardDataRange; }
            set 
            {
                selectedCardDataRange = value;
                // This throws if value is null, because ID is read without a check. The explicit
                // cast to int drops any fraction, so an ID of 42.7m becomes 42. A value outside
                // the int range throws OverflowException.
                _cardGroup.IssBINRangCode = (int)selectedCardDataRange.ID;
                RaisePropertyChanged(() => SelectedCardDataRange);
            }
        }

        /// <summary>
        /// Наименование группы
        /// </summary>
        public string GroupName
        {
            get { return _cardGroup.Name; }
          
            set 
            { 
                _cardGroup.Name = value;
                RaisePropertyChanged(() => GroupName);
            }
        }

        /// <summary>
        /// Событие изменений дизайнов карт
        /// </summary>
        public ObservableCollection<ICardDising> CardDisings
        {
            get 
            {
                if (disings != null)
                {
                    return new ObservableCollection<ICardDising>(disings);
                }
                return null;
            }
        }

        /// <summary>
        /// Текущий дизайн карт
        /// </summary>
        public ICardDising SelectedDising
        {
            get
            { 
                return selectedDising; 
            }
            set 
            { 
                selectedDising = value;
                _cardGroup.DesignCode = (int)selectedDising.ID;
                // This raises with a string name where the other setters use an expression, so the
                // string must change if the property is renamed.
                RaisePropertyChanged("SelectedDising");
            }
        }

        /// <summary>
        /// Месяц окончания действия
        /// </summary>
        public decimal? ExpiredMonth
        {
            get { return _cardGroup.ExpiryMonth; }
            set 
            { 
                _cardGroup.ExpiryMonth = value;
                RaisePropertyChanged(() => ExpiredMonth);
            }
        }

        /// <summary>
        /// Доп. данные о групее
        /// </summary>
        public RObject AdditionalInfo
        {
            get
            {
                // This returns the group itself cast to RObject. The cast throws
                // InvalidCastException if the group's runtime type is not an RObject.
                return (RObject)_cardGroup;
            }
            set
            {
                // The assigned value is discarded. The setter only raises a change so that
                // bindings reread the getter.
                RaisePropertyChanged(() => AdditionalInfo);
            }
        }

      
        /// <summary>
        /// онлайновые параметры группы
        /// </summary>
        public ICardOnlineParameters OnlineParameters
        {
            get
            {
                return _cardGroup.OnlineParameters;
            }
        }


        /// <summary>
        /// Получение дизайнов карт
        /// </summary>
        private void getCardDisingList()
        {
            try
            {
                // The current design is looked up by the group's DesignCode converted to decimal.
                // Assigning the field rather than the property leaves DesignCode unchanged during
                // loading.
                disings = _cardGroup.getGroupDisigns();
                selectedDising = disings.getDisgn((decimal)_cardGroup.DesignCode);
                RaisePropertyChanged(() => SelectedDising);
                RaisePropertyChanged(() => CardDisings);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Получение диапазонов карт
        /// </summary>
        private void getCardDataRanges()
        {
            // An existing group filters ranges by the script state's OWID, and a new group uses
            // FilterCreate. The filter runs before the lookup below.
            ranges = _cardGroup.getRanges();
            if (!_cardGroup.New)
            {
                ranges.FilterEdit(_scriptState.OWID);
            }
            else
            {
                ranges.FilterCreate();
            }
            // As with designs, the field is set directly, so IssBINRangCode is not rewritten while
            // loading. The two notifications then refresh both the list and the selection.
            selectedCardDataRange = ranges.getDataRange((decimal)_cardGroup.IssBINRangCode);
            RaisePropertyChanged(() => CardDateRanges);
            RaisePropertyChanged(() => SelectedCardDataRange);
        }
    }
}
