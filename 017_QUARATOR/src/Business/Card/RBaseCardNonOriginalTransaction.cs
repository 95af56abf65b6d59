/*
 * Lazily supplies two companion records for a card transaction that is not an original one: a
 * not-original extension record and a clearing-cycle record. Each getter builds a blank record
 * when the transaction is new or has ID 0. Otherwise it creates a record keyed by the transaction
 * ID and loads it, and falls back to a blank record if the database reports no row. Setters
 * replace the cached record and raise a change notification. Derived classes such as the reversal
 * transaction read these records through the properties and save them.
 */
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;

using QUARATOR.Common.DBProvider.SQL;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Базовый класс для неоригинальных транзакций
    /// </summary>
    public abstract class RBaseCardNonOriginalTransaction : RBaseCardTransaction
    {
        /// <summary>
        /// Базовый класс сообщение.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="name">Имя объекта.</param>
        public RBaseCardNonOriginalTransaction(decimal id, string name)
            : base(id, name)
        {
            // Конструиктор для идентификатора и имени объекта
        }

        /// <summary>
        /// Базовый класс сообщение.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        public RBaseCardNonOriginalTransaction(decimal id)
            : base(id)
        {
            // Коснструктор для идентификатора
        }

        /// <summary>
        /// Базовый класс сообщение.
        /// </summary>
        public RBaseCardNonOriginalTransaction()
            : base(false)
        {
            // Конструктор 
        }

        /// <summary>
        /// Базовый класс сообщение.
        /// </summary>
        /// <param name="bNew">Новый.</param>
        public RBaseCardNonOriginalTransaction(bool bNew)
            : base(bNew)
        {
            // Конструктор для новго объекта
        }

        /// <summary>
        /// Cached extension record; null means it has not been built yet, so the next read of the
        /// property builds or loads it.
        /// </summary>
        [RValidateProperty]
        private RCardTransactionNotOriginal _notOriginalExtensionObject = null;
        protected RCardTransactionNotOriginal NotOriginalExtensionObject
        {
            get
            {
                if (_notOriginalExtensionObject == null)
                {
                    // A new or unsaved transaction has no stored row to load, so it gets a fresh
                    // record without a database call.
                    if (New || ID == 0)
                    {
                        _notOriginalExtensionObject = new RCardTransactionNotOriginal(true);
                    }
                    else
                    {
                        _notOriginalExtensionObject = new RCardTransactionNotOriginal(ID, false);
                        try
                        {
                            // Load can throw RDBNotFoundException when no row exists for this ID;
                            // the catch below handles that case.
                            _notOriginalExtensionObject.Load();
                        }
                        catch (QUARATOR.Common.RDBNotFoundException)
                        {
                            // A missing row yields a blank record, so the getter never returns
                            // null; other exceptions from Load still propagate.
                            _notOriginalExtensionObject = new RCardTransactionNotOriginal(true);
                        }
                    }
                }
                return _notOriginalExtensionObject;
            }
            set
            {
                // Assigning null clears the cache, and the next read builds or loads the record
                // again.
                _notOriginalExtensionObject = value;
                NotifyPropertyChanged(() => NotOriginalExtensionObject);
            }
        }

        // Дополнительная информация для неоригинальной операции
        public ICardTransactionNotOriginal NotOriginalExtension
        {
            get
            {
                return NotOriginalExtensionObject;
            }
            set
            {
                // The cast means a value of any other ICardTransactionNotOriginal implementation
                // throws InvalidCastException; null passes through and resets the cache.
                NotOriginalExtensionObject = (RCardTransactionNotOriginal)value;
            }
        }

        /// <summary>
        /// Starts as true; the setter raises a change notification on every assignment.
        /// </summary>
        private bool _isChangedNotOriginalExtension = true;
        protected bool IsChangedNotOriginalExtension
        {
            get
            {
                return _isChangedNotOriginalExtension;
            }
            set
            {
                _isChangedNotOriginalExtension = value;
                NotifyPropertyChanged(() => IsChangedNotOriginalExtension);
            }
        }

        [RValidateProperty]
        private RCardTransactionClearinngCycle _clearinngCycleRecordObject = null;
        public RCardTransactionClearinngCycle ClearinngCycleRecordObject
        {
            get
            {
                if (_clearinngCycleRecordObject == null)
                {
                    if (New || ID == 0)
                    {
                        _clearinngCycleRecordObject = new RCardTransactionClearinngCycle(true);
                    }
                    else
                    {
                        // Keyed by this transaction's own ID, the same key used for the extension
                        // record.
                        _clearinngCycleRecordObject = new RCardTransactionClearinngCycle(this.ID, false);
                        try
                        {
                            _clearinngCycleRecordObject.Load();
                        }
                        catch (QUARATOR.Common.RDBNotFoundException)
                        {
                            _clearinngCycleRecordObject = new RCardTransactionClearinngCycle(true);
                        }
                    }
                }
                return _clearinngCycleRecordObject;
            }
            set
            {
                // As with the extension, setting null resets the cache so the next read rebuilds
                // or reloads the record.
                _clearinngCycleRecordObject = value;
                NotifyPropertyChanged(() => ClearinngCycleRecordObject);
            }
        }

    }
}
