using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Описание кода обработки
    /// </summary>
    public class ProcessingCode : RObject
    {
        /// <summary>
        /// Название кода обработки
        /// </summary>
        private string procCodeDescription;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ProcessingCode() { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="processCode">код обработки</param>
        public ProcessingCode(decimal processCode) 
            : base(processCode) 
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="processCode">код обработки</param>
        /// <param name="procDescrpt">наименование кода обработки</param>
        public ProcessingCode(decimal processCode, string procDescrpt) : this(processCode) 
        {
            // Goes through the property so a change notification is raised.
            ProcCodeDescription = procDescrpt;
        }

        /// <summary>
        /// Название кода обработки
        /// </summary>
        [RSavedProperty("B79PCDS", "")]
        public string ProcCodeDescription 
        {
            get { return procCodeDescription; }
            set
            {
                procCodeDescription = value;
                NotifyPropertyChanged(() => ProcCodeDescription);
            }
        }

        /// <summary>
        /// Название кода обработки в формате "код обработки - название"
        /// </summary>
        public string StringName
        {
            // Display text for bindings; for ID 1 and description "Purchase" this is "(1)
            // Purchase".
            get { return ToString(); }
        }

        /// <summary>
        /// Equality is by ID only, so codes with the same ID but different descriptions compare
        /// equal. GetHashCode is not overridden here.
        /// </summary>
        public override bool Equals(object obj)
        {
            ProcessingCode pc = obj as ProcessingCode;
            if (pc == null) { return false; }
            return ID == pc.ID;
        }

        public override string ToString()
        {
            // A null description gives "(ID) " with a trailing space.
            return string.Format("({0}) {1}", ID, ProcCodeDescription);
        }
    }
}
