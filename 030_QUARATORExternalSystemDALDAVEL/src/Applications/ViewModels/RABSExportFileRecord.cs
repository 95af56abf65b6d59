/*
 * Models one line of an export file. The constructor keeps the raw text and its 1-based line
 * number, marks the line as an error when it contains "???", and takes an integer record ID from
 * the text before the first '^'. Fields parses the text into a field collection for display.
 * GetAmountAndCount splits the line on '^' and, chosen by record ID, extracts a sum and a count,
 * so a caller can compare a total record with the payment records.
 */
using System;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class RABSExportFileRecord : RBaseObject
    {
        #region Fields
        private int lineNumber;
        private string message;
        private bool isError;
        private RABSExportFileRecordFieldCollection fields;
        private int? iD = null;
        #endregion
        #region Constructors
        public RABSExportFileRecord(string message, int lineNumber)
        {
            Message = message;
            LineNumber = lineNumber;
            // Checks the backing field, which may still be null here; a null or empty message is
            // never marked as an error.
            IsError = !string.IsNullOrEmpty(this.message) && Message.IndexOf("???") != -1;
            if (!string.IsNullOrEmpty(this.message) && this.message.IndexOf("^") != -1)
            {
                // The ID is the text before the first '^': "110^A^B" gives 110. A non-integer
                // prefix leaves ID null, and so does a line with no '^'.
                string id = message.Substring(0, message.IndexOf("^"));
                int vId;
                if (int.TryParse(id, out vId))
                {
                    ID = vId;
                }
            }
        }

        #endregion

        #region Properties
        public int? ID
        {
            get
            {
                return iD;
            }
            set
            {
                iD = value;
                RaisePropertyChanged(() => ID);
            }
        }
        public int LineNumber
        {
            get
            {
                return lineNumber;
            }
            set
            {
                lineNumber = value;
                RaisePropertyChanged(() => LineNumber);
            }
        }
        public string Message
        {
            get
            {
                // Null is replaced by an empty string, so readers of Message never get null.
                if (string.IsNullOrEmpty(message))
                {
                    message = string.Empty;
                }
                return message;
            }
            set
            {
                message = value;

                RaisePropertyChanged(() => Message);
            }
        }
        public bool IsError
        {
            get
            {
                return isError;
            }
            set
            {
                isError = value;
                RaisePropertyChanged(() => IsError);
            }
        }
        public RABSExportFileRecordFieldCollection Fields
        {
            get
            {
                // Built on the first read and cached after that; Load runs at that moment. It
                // stays null for an empty line.
                if (fields == null && !string.IsNullOrEmpty(message))
                {
                    fields = new RABSExportFileRecordFieldCollection(message);
                    fields.Load();
                }
                return fields;
            }
        }
        #endregion
        /// <summary>
        /// Sums the values at amountIndexes, parsed with the invariant culture, and sets count to
        /// 1, or to the integer at countIndex when one is given. If any index is past the end of
        /// arr or any value fails to parse, both outputs are 0. If the count cell is missing or
        /// unparsable, the amount stays summed but count stays 0.
        /// </summary>
        private void GetAmount(string[] arr, int[] amountIndexes, out decimal amount, out int count, int? countIndex = null)
        {
            amount = 0;
            count = 0;
            bool hasError = false;
            foreach (int i in amountIndexes)
            {
                if (arr.Length > i)
                {
                    decimal vAmount;
                    if (decimal.TryParse(arr[i], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out vAmount))
                    {
                        amount += vAmount;
                    }
                    else
                    {
                        hasError = true;
                        break;
                    }
                }
                else
                {
                    hasError = true;
                    break;
                }
            }
            if (hasError)
            {
                amount = 0;
                count = 0;
            }
            else 
            {
                if (countIndex == null)
                {
                    count = 1;
                }
                else
                {
                    int vCount;
                    if (arr.Length > countIndex.Value && int.TryParse(arr[countIndex.Value], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out vCount))
                    {
                        count = vCount;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only for ID 2, where count comes from field 1 and amount from field 2:
        /// "2^3^150.50" gives count 3 and amount 150.50. ID 110 uses field 5, ID 120 sums fields 6,
        /// 10 and 14, and ID 130 uses field 18, each with count 1. Any other or missing ID leaves
        /// both outputs at 0.
        /// </summary>
        public bool GetAmountAndCount(out decimal amount, out int count)
        {
            amount = 0;
            count = 0;
            bool isTotal = false;

            if (ID != null)
            {
                string[] mesArray = message.Split('^');
                switch (ID)
                {
                    case 2:
                        isTotal = true;
                        GetAmount(mesArray, new int[1] { 2 }, out amount, out count, 1);
                        break;
                    case 110:
                        GetAmount(mesArray, new int[1] { 5 }, out amount, out count);
                        break;
                    case 120:
                        GetAmount(mesArray, new int[3] { 6, 10, 14 }, out amount, out count);
                        break;
                    case 130:
                        GetAmount(mesArray, new int[1] { 18 }, out amount, out count);
                        break;
                    default:
                        break;
                }
            }           
            return isTotal;
        }
    }
}
