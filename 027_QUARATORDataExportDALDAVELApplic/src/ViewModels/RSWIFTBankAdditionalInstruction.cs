/*
 * Holds a code and a text as a change-notifying object and joins them into one slash-delimited
 * instruction string.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    public class RSWIFTBankAdditionalInstruction : RBaseObject
    {
        private String m_Code;
        private String m_Text;

        /// <summary>
        /// Starts both values as empty strings, so GetAdditionalInstructionText returns "//" on a
        /// fresh instance.
        /// </summary>
        public RSWIFTBankAdditionalInstruction()
        {
            m_Code = String.Empty;
            m_Text = String.Empty;
        }

        /// <summary>
        /// Assigns the fields directly, so no change notification is raised during construction.
        /// </summary>
        public RSWIFTBankAdditionalInstruction(String code, String text)
        {
            m_Code = code;
            m_Text = text;
        }

        public String Code
        {
            get
            {
                return m_Code;
            }

            set
            {
                m_Code = value;
                RaisePropertyChanged(() => Code);
            }
        }

        public String Text
        {
            get
            {
                return m_Text;
            }

            set
            {
                m_Text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        /// <summary>
        /// Reads through the properties, so Code "ABC" and Text "xyz" give "/ABC/xyz".
        /// </summary>
        public String  GetAdditionalInstructionText()
        {
            return "/" + Code + "/" + Text;
        }
    }
}
