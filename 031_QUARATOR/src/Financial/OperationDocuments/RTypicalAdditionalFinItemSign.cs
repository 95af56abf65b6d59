/*
 * Holds one row of table C89, an additional analytical sign of an operation document, as an
 * editable view object. Every property getter calls CheckLoad before returning its field, and
 * every setter raises a property change. The id constructor marks the object as existing and not
 * loaded; VirtLoad(IRSaveProvider) then fetches the row by ID and throws when there is none.
 * Saving and deleting both hand the object to SaveTypicalAdditionalFinItemSignAdapter, which
 * copies its fields, including the one-letter type code kept in _sygnTypeStr, for a single service
 * call.
 */
using System;
using System.Linq;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Linq.Expressions;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Редактор аналитических признаков внутренних документов 
    /// Окно "Редактор аналитических признаков внутренних документов"
    /// </summary>
    public class RTypicalAdditionalFinItemSign : RBaseViewObject
    {
        /// <summary>
        /// Selects by C89obid, the object's ID; VirtLoad reads only the first row returned.
        /// </summary>
        private static string sSQL = "Select * from C89 where C89obid=:ID";

        #region Properties
        /// <summary>
        /// Backing field of OperDocID, zero until set or loaded.
        /// </summary>
        decimal _documentID = 0;
        /// <summary>
        /// Ссылка на операционный документ
        /// </summary>
        [RSavedProperty("", "OperDocID")]
        public decimal OperDocID
        {
            get { CheckLoad(); return _documentID; }
            set
            {
                _documentID = value;
                NotifyPropertyChanged(() => this.OperDocID);
                NotifyPropertyChanged("Changed");
            }
        }

        decimal _templateNum = 0;
        /// <summary>
        /// Номер шаблона
        /// </summary>
        [RSavedProperty("", "TemplateNum")]
        public decimal TemplateNum
        {
            get { CheckLoad(); return _templateNum; }
            set
            {
                _templateNum = value;
                NotifyPropertyChanged(() => this.TemplateNum);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Имя доп. аналит. признака
        /// </summary>
        [RSavedProperty("", "Name")]
        public new string Name
        {
            get
            {
                CheckLoad();
                return base.Name;
            }
            set
            {
                // A null name is stored as an empty string.
                if (value != null)
                    base.Name = value;
                else
                    base.Name = string.Empty;
                NotifyPropertyChanged(() => this.Name);
                NotifyPropertyChanged("Changed");
                TestField<RTypicalAdditionalFinItemSign>("Name", BaseCollection, true, 30);
            }
        }

        /// <summary>
        /// Комментарий к аналит. признаку
        /// </summary>
        string _comment = string.Empty;
        [RSavedProperty("", "Comment")]
        public string Comment
        {
            get { CheckLoad(); return _comment; }
            set
            {
                _comment = value;
                NotifyPropertyChanged(() => this.Comment);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Параметр, определяющий тип аналит. признака
        /// </summary>
        internal string _sygnTypeStr;
        /// <summary>
        /// Kept in step with _sygnTypeStr by the SygnType setter; the adapter sends the letter, not
        /// the enum.
        /// </summary>
        TypicalAdditionalFinItemSignType _sygnType;
        [RSavedProperty("", "SygnType")]
        public TypicalAdditionalFinItemSignType SygnType
        {
            get { CheckLoad(); return _sygnType; }
            set
            {
                // Changing the type also clears Name, and through the Name setter this raises
                // Changed, which this setter does not raise itself. Example: setting RefSumm
                // stores "S" in _sygnTypeStr and leaves Name empty.
                _sygnType = value;
                _sygnTypeStr = convertType(value);
                this.Name = string.Empty;
                NotifyPropertyChanged(() => this.SygnType);
            }
        }

        /// <summary>
        /// Аналитический признак в виде формулы
        /// </summary>
        string _content = string.Empty;
        [RSavedProperty("", "Formula")]
        public string Formula
        {
            get { CheckLoad(); return _content; }
            set
            {
                _content = value;
                NotifyPropertyChanged(() => this.Formula);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Поле маски при форматировании
        /// </summary>
        string _mask = string.Empty;
        [RSavedProperty("", "Mask")]
        public string Mask
        {
         get { CheckLoad(); return _mask; }
            set
            {
                _mask = value;
                NotifyPropertyChanged(() => this.Mask);
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion

        /// <summary>
        /// The owning list, passed to TestField whenever Name changes; null until something sets
        /// it.
        /// </summary>
        internal RTypicalAdditionalFinItemSignList BaseCollection { get; set; }

        /// <summary>
        /// A new object starts as a reference to an analytical sign: the SygnType setter stores "P"
        /// and resets Name to empty.
        /// </summary>
        public RTypicalAdditionalFinItemSign()
        {
            New = true;
            _IsLoad = false;
            SygnType = TypicalAdditionalFinItemSignType.RefAnaliticalSign;
        }

        /// <summary>
        /// For an existing row: the id selects the row in VirtLoad, and New false is what the
        /// adapter will send.
        /// </summary>
        public RTypicalAdditionalFinItemSign(decimal id)
        {
            this.ID = id;
            _IsLoad = false;
            New = false;
        }

        /// <summary>
        /// Загрузка объекта из БД
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            RBaseCommand command = new RBaseCommand(sSQL);
            command.Parameters.Add("ID", this.ID);

            using (IDataReader reader = pConnection.ExecuteReader(command.SQL, command.Parameters))
            {
                // Only the first row is read; no row at all raises RReportNotFoundException
                // carrying this ID.
                if (reader.Read())
                    Load(reader);
                else
                    throw new RReportNotFoundException(this.ID);
            }
        }

        /// <summary>
        /// Инициализация свойств объекта из IDataRecord
        /// </summary>
        /// <param name="row"></param>
        protected override void VirtLoad(IDataRecord row)
        {
            // Values go through the public setters, so loading raises change notifications; DBNull
            // columns are skipped and the property keeps its current value.
            object val = row["C89IDTP"];
            if (val != DBNull.Value)
            {
                OperDocID = Convert.ToDecimal(val);
            }

            val = row["C89UNUM"];
            if (val != DBNull.Value)
            {
                TemplateNum = Convert.ToDecimal(val);
            }

            // The type has to be set before the name: the SygnType setter clears Name, so reading
            // C89NAME first would lose it. An unknown type letter makes convertType throw and
            // stops the load.
            val = row["C89TYPE"];
            if (val != DBNull.Value)
            {
                SygnType = convertType(val.ToString());
            }

            val = row["C89NAME"];
            if (val != DBNull.Value)
            {
                Name = val.ToString();
            }

            val = row["C89COMM"];
            if (val != DBNull.Value)
            {
                Comment = val.ToString();
            }

            val = row["C89FORM"];
            if (val != DBNull.Value)
            {
                Formula = val.ToString();
            }

            val = row["C89MASK"];
            if (val != DBNull.Value)
            {
                Mask = val.ToString();
            }

            SavedPropColl.SetDinProp(this);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The adapter copies the fields when built, so changes made after this line are not
            // sent.
            SaveTypicalAdditionalFinItemSignAdapter svc = new SaveTypicalAdditionalFinItemSignAdapter(this);
            svc.Execute(pConnection);

            // ID is an input-output parameter; after Execute the adapter holds the value the
            // service wrote back, and it becomes this object's ID.
            this.ID = svc.ID;
            // Clearing New makes a later save send New as false for the same row.
            New = false;
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Deletion uses the same adapter and service; the Deleted flag it carries alongside
            // New is what tells the two calls apart.
            SaveTypicalAdditionalFinItemSignAdapter svc = new SaveTypicalAdditionalFinItemSignAdapter(this);
            svc.Execute(pConnection);
        }

        /// <summary>
        /// Parses the stored letter after trimming spaces, so "S " maps to RefSumm; any other
        /// letter throws with the raw value in the message.
        /// </summary>
        TypicalAdditionalFinItemSignType convertType(string val)
        {
            switch (val.Trim())
            {
                case "P": return TypicalAdditionalFinItemSignType.RefAnaliticalSign;
                case "S": return TypicalAdditionalFinItemSignType.RefSumm;
                case "A": return TypicalAdditionalFinItemSignType.RefAccount;
                case "F": return TypicalAdditionalFinItemSignType.Function;
                default: throw new Exception(string.Format("Невозможно разобрать тип \"{0}\"", val));
            }
        }

        /// <summary>
        /// The inverse of the parser: P, S, A and F round-trip with the four enum members, and any
        /// other value gives an empty string.
        /// </summary>
        string convertType(TypicalAdditionalFinItemSignType value)
        {
            string result = string.Empty;
            switch (value)
            {
                case TypicalAdditionalFinItemSignType.RefAnaliticalSign: result = "P"; break;
                case TypicalAdditionalFinItemSignType.RefSumm: result = "S"; break;
                case TypicalAdditionalFinItemSignType.RefAccount: result = "A"; break;
                case TypicalAdditionalFinItemSignType.Function: result = "F"; break;
            }
            return result;
        }
    }
}
