/*
 * Stores a type's history realization whose Description packs two procedure names as
 * "save;restore". The two name properties split Description on ';' when read and rebuild it when
 * written, so both names are persisted through the base realization's single description value. A
 * realization with both names blank counts as deleted. Merging copies the pair, the Name property
 * skips value checks, and the display name is the description cut to 30 characters.
 */
using System;
using System.ComponentModel;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Сохраняемое свойство "Описание" класса реализации типа
    /// </summary>
    [RSavedClassProperty("P13NAME", "Name")]
    [RSavedProcedure("DUMMY")]
    class RTypeHistoryRealization : RTypeRealization, ITypeHistoryRealization
    {
        #region конструкторы 

        /// <summary>
        /// Конструктор класса реализации типа
        /// </summary>
        /// <param name="typeDecl"></param>
        public RTypeHistoryRealization(RMetadataType typeDecl, bool editMode)
            : base(typeDecl, editMode)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.RTypeHistoryRealization);
        }

        protected override bool IsDeleted()
        {
            // Both names blank also counts as deletion: for Description "" or ";" the object is
            // treated as deleted even when the base says otherwise.
            return base.IsDeleted() || (string.IsNullOrWhiteSpace(SaveProcedureName) && string.IsNullOrWhiteSpace(RestoreProcedureName));
        }
        #endregion

        #region свойства RTypeHistoryRealization

        public string SaveProcedureName
        {
            get
            {
                string Result = String.Empty;
                if (String.IsNullOrWhiteSpace(Description) == false)
                {
                    // Takes the text before the first ';': "P_SAVE;P_REST" gives "P_SAVE", and a
                    // description without ';' is returned whole.
                    string[] splitted = Description.Split(';');
                    Result = splitted[0];
                }
                return Result;
            }
            set
            {
                // Rebuilds the pair around the current restore name; null becomes empty, so
                // setting "A" over ";R" yields "A;R".
                Description = (value ?? String.Empty) + ";" + RestoreProcedureName;
                NotifyPropertyChanged(() => SaveProcedureName);
            }
        }

        public string RestoreProcedureName
        {
            get
            {
                string Result = String.Empty;
                if (String.IsNullOrWhiteSpace(Description) == false)
                {
                    string[] Splitted = Description.Split(';');
                    // The second segment, or empty when there is no ';': "P_SAVE" gives "".
                    Result = Splitted.Length > 1 ? (Splitted[1] ?? String.Empty) : String.Empty;
                }
                return Result;
            }
            set
            {
                Description = SaveProcedureName + ";" + (value ?? String.Empty);
                NotifyPropertyChanged(() => RestoreProcedureName);
            }
        }


        #endregion

        #region методы RTypeHistoryRealization

        /// <summary>
        /// Считать состояние объекта из потока reader.
        /// </summary>
        /// <param name="reader">поток, из которого считываются данные</param>
        protected override void VirtLoad(IDataRecord reader)
        {
            base.VirtLoad(reader);

            if (IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        /// <summary>
        /// <b>Слияние</b> с другим объектом. На вход нельзя подать null, <b>или</b> объект 
        /// другого типа.
        /// </summary>
        /// <param name="RSavedObject">объект для слияния</param>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            base.VirtMerge(source, mode);

            RTypeHistoryRealization source2 = (RTypeHistoryRealization)source;
            // Order matters: the save setter keeps this object's old restore name, then the
            // restore setter keeps the just-copied save name, so Description ends up with the
            // source's pair.
            SaveProcedureName = source2.SaveProcedureName;
            RestoreProcedureName = source2.RestoreProcedureName;
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = new RErrorCollection();
            // Case-insensitive match on the Name property: for Name an empty error collection is
            // returned, and every other property goes through the base check.
            if (String.Compare(propName, GetPropertyName(() => Name), true) != 0)
            {
                errors = base.VirtCheckValue(propName, propValue);
            }
            return errors;
        }

        /// <summary>
        /// Создать текстовое уникальное представление объекта, по которому может быть произведен поиск. 
        /// </summary>
        protected override string VirtGetName()
        {
            string sName = Description;
            // A 45-character description yields its first 30 characters; shorter ones are returned
            // as they are.
            if (sName.Length > 30)
            {
                sName = sName.Substring(0, 30);
            }

            return sName;
        }

        #endregion
    }
}
