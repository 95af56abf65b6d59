/*
 * Adapts agreement liabilities for an editable grid. Each wrapper exposes its liability, its
 * deleted mark and its time-unit code with change notification. The collection wraps every
 * liability already on an agreement and marks each one as not added from the interface.
 * _unitOFTime pairs a shown text with the code stored on the liability.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using QUARATOR.Agree;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.Agree;
using QUARATOR.Business.TypeManager;
using QUARATOR.Controls;
using QUARATOR.TypeManager;

using QUARATOR.Core.RBOLogger;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{  
    public class _rAgreeLiablilituWrapper : RBaseObject
    {
        // основное свойство
        private RAgreeLiability u_agreeLiability;

        // коллекция типов
        private List<_unitOFTime> _unitOfTimeMeasureValueCollection;

        // размер тонкой границы содержимого строки
        private decimal d_MinSumBorderThikness;

     

        /// <summary>
        /// All other members read through this liability, so it must be non-null before they are
        /// used.
        /// </summary>
        public RAgreeLiability AgreeLiability
        {
            get
            {
                return u_agreeLiability;
            }
            set
            {
                u_agreeLiability = value;
                RaisePropertyChanged(() => AgreeLiability);
            }
        }
        /// <summary>
        /// This is false for wrappers built from existing liabilities; only the constructor
        /// argument sets it.
        /// </summary>
        public bool AddedFromInterface
        {
            get;
            set;
        }
        public bool IsDelete
        {
            get
            {
                // This writes through to the liability's Deleted mark rather than removing
                // anything from a collection.
                return AgreeLiability.Deleted;
            }
            set
            {
                AgreeLiability.Deleted = value;
                RaisePropertyChanged(() => IsDelete);
            }
        }

        /// <summary>
        /// Возвращает или устанавливает размер тонкой границы содержимого строки
        /// </summary>
        public decimal MinSumBorderThikness
        {
            get
            {
                return d_MinSumBorderThikness;
            }
            set
            {
                d_MinSumBorderThikness = value;
                RaisePropertyChanged(()=>MinSumBorderThikness);
            }
        }


        /// <summary>
        /// Возвращает коллекцию типов, доступных для ввода
        /// </summary>
        public ObservableCollection<_unitOFTime> UnitOfTimeMeasureValueCollection
        {
            get
            {
                // The option list is built once and cached. The first entry's empty code stands
                // for an unset unit.
                if(_unitOfTimeMeasureValueCollection == null)
                {
                    _unitOfTimeMeasureValueCollection = new List<_unitOFTime>();
                    _unitOfTimeMeasureValueCollection.AddRange(new _unitOFTime[]
                    {
                        new _unitOFTime("<не задано>", ""),
                        new _unitOFTime("день", "D"),
                        new _unitOFTime("неделя", "W"),
                        new _unitOFTime("декада", "T"),
                        new _unitOFTime("полумесяц", "H"),
                        new _unitOFTime("месяц", "M"),
                        new _unitOFTime("квартал", "Q"),
                        new _unitOFTime("год", "Y"),
                    });
                }
                // A new ObservableCollection is returned on every read, so changes made to the
                // returned collection are not kept in the cache.
                return new ObservableCollection<_unitOFTime>(_unitOfTimeMeasureValueCollection);
            }
        }
        /// <summary>
        /// Возвращает или задает значение единицы измерения
        /// </summary>
        public string SelectedUnitOfTimeMeasure
        {
            get
            {
                // This holds the code, such as "M" for month, that matches an option's
                // SelectedValuePath.
                return AgreeLiability.UnitOfTimeMeasureValue;
            }
            set
            {
                AgreeLiability.UnitOfTimeMeasureValue = value;
                RaisePropertyChanged(() => SelectedUnitOfTimeMeasure);
            }
        }

        public _rAgreeLiablilituWrapper(RAgreeLiability agreeLiability, bool addedFromInterface)
        {
            AgreeLiability = agreeLiability;
            AddedFromInterface = addedFromInterface;
        }
        /// <summary>
        /// Two wrappers are equal when their liabilities compare equal, whatever their
        /// AddedFromInterface or border values.
        /// </summary>
        public override bool Equals(object obj)
        {
            _rAgreeLiablilituWrapper other= obj as _rAgreeLiablilituWrapper;
            if(other == null)
            {
                return false;
            }
            else
            {
                return this.AgreeLiability.Equals(other.AgreeLiability);
            }
        }
    }

    public class _rAgreeLiablilituWrapperCollection : RBaseObjectCollection<_rAgreeLiablilituWrapper>
    {
        public _rAgreeLiablilituWrapperCollection(RCreditAgreeBase creditAgree)
        {
            // Wrappers are added in the agreement's liability order, all with addedFromInterface
            // false.
            foreach(RAgreeLiability al in creditAgree.AgreeLiabilities)
            {
                Add(new _rAgreeLiablilituWrapper(al, false));
            }
        }
    }

    public class _unitOFTime
    {
        /// <summary>
        /// This holds the text shown in the list, while SelectedValuePath holds the code written to
        /// the liability.
        /// </summary>
        public string DisplayMemberPath { get; set; }
        public string SelectedValuePath { get; set; }

        public _unitOFTime(string displayPath, string selectedPath)
        {
            DisplayMemberPath = displayPath;
            SelectedValuePath = selectedPath;
        }


    }
}
