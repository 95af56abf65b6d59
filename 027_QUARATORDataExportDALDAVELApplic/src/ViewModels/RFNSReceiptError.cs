/*
 * Represents one error shown for a receipt, with a code in TypeName and its text in Name. Both are
 * marked with RSavedProperty, and both raise a property-changed notification whenever their
 * setters run.
 */
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    #region публичные классы
	[RLoadProcedure("EMPTY")]
	public class RFNSReceiptError : RBaseObject
    {
        public RFNSReceiptError()
        {
        }

        /// <summary>
        /// Takes the code first and the name second, and writes the fields directly, so no change
        /// notification is raised here.
        /// </summary>
        public RFNSReceiptError(string typeName, string name)
        {
            m_TypeName = typeName;
            m_Name = name;
        }

        #region "Наименование ошибки"

        private string m_Name;

        /// <summary>
        /// Наименование ошибки
        /// </summary>
        [RSavedProperty("Name")]
        public string Name
        {
            get { return m_Name; }
            // The setter assigns first and notifies afterwards, so listeners read the new value.
            set
            {
                m_Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        #endregion

        #region "Код ошибки"

        private string m_TypeName;

        /// <summary>
        /// Код ошибки
        /// </summary>
        [RSavedProperty("TypeName")]
        public string TypeName
        {
            get { return m_TypeName; }
            set
            {
                m_TypeName = value;
                RaisePropertyChanged(() => TypeName);
            }
        }
        #endregion
    }
    #endregion
}
