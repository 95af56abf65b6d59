/*
 * Wraps one payment-rating indicator attribute of a type for editing in a form. Alongside it the
 * class keeps its owning type, an accrual flag, a saved flag, an origin code and per-field
 * highlight flags, all raising change notifications for binding. One constructor wraps an existing
 * child attribute, and the other builds a new Indikator from the type's Неав_атрибут attribute.
 * Edits go straight into the Indikator, so ForCopy must run first to snapshot its fields and the
 * accrual flag into CopyAttr. BackCopy later writes that snapshot back to undo the edits, and the
 * collection's Save reads Accrual and AddedItem when writing the attribute out.
 */
using System;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;



namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel для отображения атрибута типа(Показатель платежного рейтинга) двух типов: (Расчетный счет(CTYP=767), Банк(CTYP=769)). 
    /// </summary>
    public class IndikatorPayRaitingKorrAccount : ObservableObject
    {
        /// <summary>
        /// Backing field of Attr; BackCopy and ForCopy cast it to Indikator to reach the editable
        /// fields.
        /// </summary>
        IAttribute m_Attr;
        /// <summary>
        /// Set only by the attribute constructor; the type constructor leaves it null and works
        /// through Attr instead.
        /// </summary>
        QUARATOR.Core.Metadata.Indikator m_Ind;
        /// <summary>
        /// Пустой атрибут - поэтому создаем новый объект CopyAttr
        /// </summary>
        public IndikatorPayRaitingKorrAccount(IAttribute attr)
        {
            this.Attr = attr;
            this.TypeObj = attr.TypeDeclaration;
            this.m_Ind = attr as QUARATOR.Core.Metadata.Indikator;

            //По умолчанию
            //Для атрибутов из таблицы Показатели платежного рейтинга Поле Начислять всегда равно истина
            if (!string.IsNullOrEmpty(this.m_Ind.Accrual))
            {
                // Any non-empty stored value other than "0" counts as accrual on: "0" gives false,
                // while "1" or any other text gives true.
                this.Accrual = this.m_Ind.Accrual == "0" ? false : true;
            }
            else
            {
                // A null or empty stored value defaults to accrual on.
                this.Accrual = true;
            }

            // Marks the row as loaded from the type manager; the type constructor leaves this
            // false.
            this.IsSaved = true;
        }

        /// <summary>
        /// Новый атрибут - поэтому создаем новый объект Ind и CopyAttr заполнен данными
        /// </summary>
        /// <param name="type"></param>
        public IndikatorPayRaitingKorrAccount(IType type)
        {
            // Finds the type's Неав_атрибут attribute, the same attribute whose children the
            // collection's Load wraps as rows; the cast requires the type to be an IMetadataType.
            IAttribute md = ((IMetadataType)type).Attributes.FindBySystemName(AttributeSystemName.Неав_атрибут);
            QUARATOR.Core.Metadata.Indikator ind = new QUARATOR.Core.Metadata.Indikator(md, true);

            // The collection's Save adds this new indicator to the type's child attributes when
            // AddedItem is 2.
            this.Attr = ind;
            this.TypeObj = type;
            // New rows start with accrual on, matching the default for an empty stored value.
            this.Accrual = true;
        }

        /// <summary>
        /// 
        /// </summary>
        public IAttribute Attr
        {
            get { return m_Attr; }
            set
            {
                m_Attr = value;
                this.RaisePropertyChanged("Attr");
            }
        }

        /// <summary>
        /// Snapshot used to undo edits: filled by ForCopy and read back by BackCopy.
        /// </summary>
        CopyDataAttr m_CopyAttr;
        /// <summary>
        /// 
        /// </summary>
        public CopyDataAttr CopyAttr
        {
            get
            {
                // Created on first read, so CopyAttr is never null; before any ForCopy it holds
                // defaults (null strings, zero Weight and Scale, false IsAccrualCopy).
                if (m_CopyAttr == null)
                {
                    m_CopyAttr = new CopyDataAttr();
                }
                return m_CopyAttr;
            }
            set
            {
                m_CopyAttr = value;
                this.RaisePropertyChanged("CopyAttr");
            }
        }

        IType m_TypeObj;
        /// <summary>
        /// 
        /// </summary>
        public IType TypeObj
        {
            get { return m_TypeObj; }
            set
            {
                m_TypeObj = value;
                this.RaisePropertyChanged("TypeObj");
            }
        }

        /// <summary>
        /// Read by the collection's Save: 1 marks the attribute deleted, and 2 adds it as a new
        /// attribute of type 767 or 769; BackCopy and ForCopy reset it to 0.
        /// </summary>
        byte m_AddedItem;
        /// <summary>
        /// 0 - если Атрибут нельзя удалять, т.к. он добавляется по умолчанию
        /// 1 - если добавляем их TM
        /// 2 - если добавляем из формы для редактирования Показателей платежного рейтинга счета
        /// </summary>
        public byte AddedItem
        {
            get { return m_AddedItem; }
            set
            {
                m_AddedItem = value;
                this.RaisePropertyChanged("AddedItem");
            }
        }

        decimal m_MassKof;
        /// <summary>
        /// - Поле Вес
        /// </summary>
        public decimal MassKof
        {
            get { return m_MassKof; }
            set
            {
                m_MassKof = value;
                this.RaisePropertyChanged("MassKof");
            }
        }

        bool m_IsSaved;
        /// <summary>
        /// Поле Сохранен - Да, если до этого этот объект ИИ был загружен с ТМ
        /// Если из формы добавили Нет
        /// </summary>
        public bool IsSaved
        {
            get { return m_IsSaved; }
            set
            {
                m_IsSaved = value;
                this.RaisePropertyChanged("IsSaved");
            }
        }

        /// <summary>
        /// Kept apart from Indikator.Accrual; the collection's Save writes it there as "1" or "0".
        /// </summary>
        bool m_Accrual;
        /// <summary>
        /// - Поле Начислять
        /// </summary>
        public bool Accrual
        {
            get { return m_Accrual; }
            set
            {
                m_Accrual = value;
                this.RaisePropertyChanged("Accrual");
            }
        }



        //1 - если изменили параметр, признак подсветки, нужно что-бы потом к первоначальному состоянию вернулось
        byte m_BackgroundName;
        /// <summary>
        /// Per-field highlight flag; ForCopy and BackCopy clear this and the other Background flags
        /// to 0, except BackgroundStatus.
        /// </summary>
        public byte BackgroundName
        {
            get { return m_BackgroundName; }
            set
            {
                m_BackgroundName = value;
                this.RaisePropertyChanged("BackgroundName");
            }
        }

        byte m_BackgroundDisc;
        public byte BackgroundDisc
        {
            get { return m_BackgroundDisc; }
            set
            {
                m_BackgroundDisc = value;
                this.RaisePropertyChanged("BackgroundDisc");
            }
        }

        byte m_BackgroundMass;
        public byte BackgroundMass
        {
            get { return m_BackgroundMass; }
            set
            {
                m_BackgroundMass = value;
                this.RaisePropertyChanged("BackgroundMass");
            }
        }

        /// <summary>
        /// Unlike the other highlight flags, neither ForCopy nor BackCopy resets this one.
        /// </summary>
        byte m_BackgroundStatus;
        public byte BackgroundStatus
        {
            get { return m_BackgroundStatus; }
            set
            {
                m_BackgroundStatus = value;
                this.RaisePropertyChanged("BackgroundStatus");
            }
        }

        byte m_BackgroundProp;
        public byte BackgroundProp
        {
            get { return m_BackgroundProp; }
            set
            {
                m_BackgroundProp = value;
                this.RaisePropertyChanged("BackgroundProp");
            }
        }

        byte m_BackgroundMin;
        public byte BackgroundMin
        {
            get { return m_BackgroundMin; }
            set
            {
                m_BackgroundMin = value;
                this.RaisePropertyChanged("BackgroundMin");
            }
        }

        byte m_BackgroundMax;
        public byte BackgroundMax
        {
            get { return m_BackgroundMax; }
            set
            {
                m_BackgroundMax = value;
                this.RaisePropertyChanged("BackgroundMax");
            }
        }

        byte m_BackgroundGrad;
        public byte BackgroundGrad
        {
            get { return m_BackgroundGrad; }
            set
            {
                m_BackgroundGrad = value;
                this.RaisePropertyChanged("BackgroundGrad");
            }
        }

        byte m_BackgroundFrmt;
        public byte BackgroundFrmt
        {
            get { return m_BackgroundFrmt; }
            set
            {
                m_BackgroundFrmt = value;
                this.RaisePropertyChanged("BackgroundFrmt");
            }
        }


        /// <summary>
        /// Слохранить изменения в объекте IAttribute, которые были сделаны после выхода из БП
        /// </summary>
        public void BackCopy()
        {
            QUARATOR.Core.Metadata.Indikator ind = this.Attr as QUARATOR.Core.Metadata.Indikator;

            // Name and Description are restored only from non-empty snapshot values, so an empty
            // snapshot leaves the current text in place.
            if (!string.IsNullOrEmpty(this.CopyAttr.Name))
            {
                ind.Name = this.CopyAttr.Name;
            }

            if (!String.IsNullOrEmpty(this.CopyAttr.Description))
            {
                ind.Description = this.CopyAttr.Description;
            }

            // Max, Min and Mask behave differently: an empty or null snapshot clears the field to
            // "", so a BackCopy with no prior ForCopy blanks all three.
            if (!String.IsNullOrEmpty(this.CopyAttr.MaxValue))
            {
                ind.MaxValue = this.CopyAttr.MaxValue;
            }
            else
            {
                ind.MaxValue = "";
            }

            if (!String.IsNullOrEmpty(this.CopyAttr.MinValue))
            {
                ind.MinValue = this.CopyAttr.MinValue;
            }
            else
            {
                ind.MinValue = "";
            }

            if (!String.IsNullOrEmpty(this.CopyAttr.MaskValue))
            {
                ind.MaskValue = this.CopyAttr.MaskValue;
            }
            else
            {
                ind.MaskValue = "";
            }

            // Weight and Scale are copied unconditionally; with a never-filled snapshot both
            // become 0.
            ind.Weight = this.CopyAttr.Weight;
            ind.Scale = this.CopyAttr.Scale;

            // Accrual is restored through the property so bound views are notified.
            this.Accrual = CopyAttr.IsAccrualCopy;

            // Clearing AddedItem along with the highlights also drops a pending delete (1) or add
            // (2) that the collection's Save would otherwise act on.
            this.BackgroundName = 0;
            this.BackgroundDisc = 0;
            this.BackgroundMass = 0;
            this.BackgroundProp = 0;
            this.BackgroundMin = 0;
            this.BackgroundMax = 0;
            this.BackgroundGrad = 0;
            this.BackgroundFrmt = 0;
            this.AddedItem = 0;
        }


        /// <summary>
        /// Скопировать поля из объекта IAttribute Показателя ав. платежа для того, чтобы внесенные изменения
        /// можно было отменить - отмена добавления Показателя ав. платежа
        /// </summary>
        public void ForCopy()
        {
            QUARATOR.Core.Metadata.Indikator ind = this.Attr as QUARATOR.Core.Metadata.Indikator;

            // Call before the form starts editing so that BackCopy has values to restore.
            this.CopyAttr.Name = ind.Name;
            this.CopyAttr.Description = ind.Description;
            this.CopyAttr.Weight = ind.Weight;
            this.CopyAttr.MaxValue = ind.MaxValue;
            this.CopyAttr.MinValue = ind.MinValue;
            this.CopyAttr.Scale = ind.Scale;
            this.CopyAttr.MaskValue = ind.MaskValue;

            // The accrual flag lives on this view model, not on the indicator, so it is
            // snapshotted from Accrual.
            this.CopyAttr.IsAccrualCopy = this.Accrual;

            // Taking a snapshot also resets the highlights and AddedItem to 0, so a row marked for
            // delete or add loses that mark.
            this.BackgroundName = 0;
            this.BackgroundDisc = 0;
            this.BackgroundMass = 0;
            this.BackgroundProp = 0;
            this.BackgroundMin = 0;
            this.BackgroundMax = 0;
            this.BackgroundGrad = 0;
            this.BackgroundFrmt = 0;
            this.AddedItem = 0;
        }

    }

}
