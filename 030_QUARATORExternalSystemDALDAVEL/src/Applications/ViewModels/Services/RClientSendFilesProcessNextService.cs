/*
 * Adapter for FILE_SEND.Client_SendNext: it sends the current file ID and a working directory. It
 * gets back the next file ID, error text with its parameters, and a list of SEID values packed
 * into one string. SEIDList turns that string into numbers for callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_SEND.Client_SendNext", AutoAddErrorParam = false)]
    class RClientSendFilesProcessNextService : RExecServiceAdapter
    {
        string errors;
        string errorParameters;
        string seidList;

        public RClientSendFilesProcessNextService(decimal? nextFileID, string workingDirectory)
        {
            NextFileID = nextFileID;
            WorkingDirectory = workingDirectory;
        }

        /// <summary>
        /// Input-output, so after the call it holds the ID the service returned.
        /// </summary>
        [RServiceProperty("p_nNextFileID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? NextFileID { get; set; }

        [RServiceProperty("p_sWorkingDir")]
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Returned text of up to 32000 characters; null is turned into an empty string and stored,
        /// so readers never see null.
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar2, Size = 32000)]
        public string Errors
        {
            get
            {
                if (string.IsNullOrEmpty(errors))
                {
                    errors = string.Empty;
                }
                return errors;
            }
            set
            {
                errors = value;
            }
        }

        [RServiceProperty("p_sErrorParameters", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar2, Size = 32000)]
        public string ErrorParameters
        {
            get
            {
                if (string.IsNullOrEmpty(errorParameters))
                {
                    errorParameters = string.Empty;
                }
                return errorParameters;
            }
            set
            {
                errorParameters = value;
            }
        }

        /// <summary>
        /// Raw output string, kept private so callers use SEIDList; it follows the same
        /// null-to-empty rule.
        /// </summary>
        [RServiceProperty("p_sSEIDList", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar2, Size = 32000)]
        string sEIDList
        {
            get
            {
                if (string.IsNullOrEmpty(seidList))
                {
                    seidList = string.Empty;
                }
                return seidList;
            }
            set
            {
                seidList = value;
            }
        }

        [RNonServiceProperty]
        public List<decimal> SEIDList
        {
            get
            {
                // A new list is built on each read, so changes made to a returned list are not
                // kept.
                List<decimal> lst = new List<decimal>();
                if (!string.IsNullOrEmpty(sEIDList))
                {
                    // Entries are separated by semicolons and empty entries are dropped; e.g.
                    // "12;;34;" gives 12 and 34, and an empty string gives an empty list.
                    string[] arr = sEIDList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // Each entry is parsed as a long before widening to decimal, so a
                        // non-numeric or fractional entry throws FormatException.
                        lst.Add((decimal)long.Parse(arr[i]));
                    }
                }
                return lst;
            }
        }
    }
}
