#region Usings

using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.StorageMetadataModel.BankOperation;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Осуществляет подготовку сторнировочной и корректироующей копий документа
    /// </summary>
    /// <remarks>
    /// Предназначена для формирования сторнировочной и корректирующей операции.
    /// При сторнировании платежных документов запускается фаза [PutОпер6], которая вызывает [PutОперШ].
    /// Пакет [PutОперШ] отвечает за создание сторнировочной и корректирующей операций банка в зависимости от значения параметра SHORW. 
    /// И если создается сторнировочная операция, то пакет[PutОперШ] вызывает [PutОпер2] для ввода новой операции. 
    /// Пакет [PutОпер2] вызывает[PutДолСтр], где и запускается фаза [PutОпер6].Тем самым замыкается цикл.
    /// </remarks>
    internal class DoubleCorresctionDocumentActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Создает Активити
        /// </summary>
        /// <param name="scriptState">контейнер данных сценария<see cref="IScriptState"/></param>
        public DoubleCorresctionDocumentActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            // Returns a new view each time it is called; no instance is cached here.
            return new DoubleCorrectionDocumentView();
        }
        
        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new  DoubleCorrectionDocumentViewModel(this);
        }

        #region Properties

        // флаг стронирования документа,входвой параметр
        // 0 -корректировка
        // 1 - сторнирование
        private NumberWrapper objIsStorno;

        /// <summary>
        /// Признак сторнирования документа
        /// </summary>
        private NumberWrapper IsStorno
        {
            get
            {
                // Created lazily with 0, so a storno flag that was never passed in reads as 0
                // (correction), not null.
                if (objIsStorno == null)
                {
                    objIsStorno = new NumberWrapper(0);
                }

                return objIsStorno;
            }

            set { objIsStorno = value; }
        }

        /// <summary>
        /// 0 means correction and 1 means storno, as the field comment says; it is never null
        /// unless the wrapper itself was set to an empty one.
        /// </summary>
        public decimal? IsStornoValue
        {
            get { return IsStorno.Value; }
        }

        // флаг корректировки документа, исходящий параметр
        private NumberWrapper objIsCorrection;

        /// <summary>
        /// Признак корректирующей проводки
        /// </summary>
        private NumberWrapper IsCorrection
        {
            get
            {
                // Defaults to 0 in the same way as the storno flag, so an unset correction flag
                // reads as "no correction".
                if (objIsCorrection == null)
                {
                    objIsCorrection = new NumberWrapper(0);
                }

                return objIsCorrection;
            }

            set { objIsCorrection = value; }
        }

        public decimal? IsCorrectionValue
        {
            get { return IsCorrection.Value; }
        }

        // ид первого документа-,входвой параметр
        private NumberWrapper objFDID;

        /// <summary>
        /// Первый ид документа,который фигурирует в сторнировании | корректировке
        /// </summary>
        private NumberWrapper FDID
        {
            get
            {
                if (objFDID == null)
                {
                    // An id that was not passed in reads as 0, not null.
                    objFDID = new NumberWrapper(0);
                }

                return objFDID;
            }

            set { objFDID = value; }
        }

        public decimal? FDIDValue
        {
            get { return FDID.Value; }
        }

        // ид первого документа-,входвой параметр
        public decimal? SEID
        {
            get
            {
                // With no operation documents there is nothing to index, so null is returned
                // instead of reading an empty list.
                if (ScriptState.BankOperation.OperationDocuments.Count < 1)
                {
                    return null;
                }

                // Only the first operation document is used; any further documents are ignored
                // here.
                return ScriptState.BankOperation.OperationDocuments[0].ID;
            }
        }

        private StringWrapper objDocFlag;

        /// <summary>
        /// Флаг документа
        /// </summary>
        private StringWrapper DocFlag
        {
            get
            {
                if (objDocFlag == null)
                {
                    objDocFlag = new StringWrapper();
                }

                return objDocFlag;
            }

            set { objDocFlag = value; }
        }

        public string DocFlagValue
        {
            get { return DocFlag.Value; }
        }

        // Исходящие параметры:
        private NumberWrapper objStornoID;
        private NumberWrapper objCorrID;

        /// <summary>
        /// Идентификатор сторнируемого документа
        /// </summary>
        private NumberWrapper StornoID
        {
            get
            {
                if (objStornoID == null)
                {
                    // Unlike the flags, this is created without a value, so StornoIDValue stays
                    // null until something sets it.
                    objStornoID = new NumberWrapper();
                }

                return objStornoID;
            }

            set { objStornoID = value; }
        }

        public decimal? StornoIDValue
        {
            get { return StornoID.Value; }
        }

        private NumberWrapper CorrID
        {
            get
            {
                if (objCorrID == null)
                {
                    // Also starts empty, so CorrIDValue is null until it is set.
                    objCorrID = new NumberWrapper();
                }

                return objCorrID;
            }

            set { objCorrID = value; }
        }

        public decimal? CorrIDValue
        {
            get { return CorrID.Value; }
        }

        // Идентификаторы ТГП (тразакций)в которых формируется документ
        // идтрт
        private NumberWrapper objStornoFHTP;
        private NumberWrapper objCorrFHTP;

        private NumberWrapper StornoFHTP
        {
            get
            {
                if (objStornoFHTP == null)
                {
                    // When not passed in, this defaults to 3, not 0.
                    objStornoFHTP = new NumberWrapper(3);
                }

                return objStornoFHTP;
            }

            set { objStornoFHTP = value; }
        }

        public decimal? StornoFHTPValue
        {
            get { return StornoFHTP.Value; }
        }

        private NumberWrapper CorrFHTP
        {
            get
            {
                if (objCorrFHTP == null)
                {
                    // Same default of 3 as StornoFHTP.
                    objCorrFHTP = new NumberWrapper(3);
                }

                return objCorrFHTP;
            }

            set { objCorrFHTP = value; }
        }

        public decimal? CorrFHTPValue
        {
            get { return CorrFHTP.Value; }
        }

        // Идентификаторы Событий
        // идсвтп $i'..'
        private NumberWrapper objStornoSVTP;
        private NumberWrapper objCorrSVTP;

        /// <summary>
        /// Сторнировочный мемордер
        /// </summary>
        private NumberWrapper StornoSVTP
        {
            get
            {
                if (objStornoSVTP == null)
                {
                    // Defaults to 0 when not passed in.
                    objStornoSVTP = new NumberWrapper(0);
                }

                return objStornoSVTP;
            }

            set { objStornoSVTP = value; }
        }

        /// <summary>
        /// Ид сторнировочного мемордера
        /// </summary>
        public decimal STORNOTypeID
        {
            // A null value collapses to 0, so callers always get a plain decimal. Here 0 means no
            // storno memorial order type was given.
            get {return StornoSVTP.Value ?? 0;}
        }

        /// <summary>
        /// Корректирующий мемордер
        /// </summary>
        private NumberWrapper CorrSVTP
        {
            get
            {
                if (objCorrSVTP == null)
                {
                    objCorrSVTP = new NumberWrapper(0);
                }

                return objCorrSVTP;
            }

            set { objCorrSVTP = value; }
        }

        /// <summary>
        /// Ид Корректирующего мемордера
        /// </summary>
        public decimal CorrectingMemorialTypeID
        {
            // Same null-to-0 rule as STORNOTypeID.
            get { return CorrSVTP.Value ?? 0; }
        }

        #endregion
    }
}
