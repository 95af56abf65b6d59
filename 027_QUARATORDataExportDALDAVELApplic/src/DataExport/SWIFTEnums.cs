using System;

namespace QUARATOR.DataExport
{
    /// <summary>
    /// Option letter of a SWIFT message field (the letter after the field number, as in 32A or
    /// 50K). The screens use the bare letters and the Option... names for the same options.
    /// </summary>
    public enum RSWIFTOptions
    {
        /// <summary>
        /// The field is not put in the message at all.
        /// </summary>
        OptionNotNeed = -2,
        /// <summary>
        /// The field is put in the message without an option letter.
        /// </summary>
        No = 0,
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        F = 6,
        K = 11,

        NOOPTION = No,
        OptionWithoutOption = No,
        OptionA = A,
        OptionB = B,
        OptionC = C,
        OptionD = D,
        OptionF = F,
        OptionK = K,
    }

    /// <summary>
    /// Who pays the charges of a transfer (field 71A).
    /// </summary>
    public enum RSWIFTCommisionWay
    {
        /// <summary>
        /// Not read from the message yet.
        /// </summary>
        NotDefined = 0,
        OUR = 1,
        BEN = 2,
        SHA = 3,
    }

    /// <summary>
    /// Purpose code of an additional instruction in field 72 (/ACC/, /INT/, /INS/, /REC/).
    /// </summary>
    public enum RSWIFTAdditionalInstructionsPurposes
    {
        None = 0,
        ACC = 1,
        INT = 2,
        INS = 3,
        REC = 4,

        NoInstructions = None,
        Account = ACC,
        Intermediary = INT,
        Instruction = INS,
        Recipient = REC,
    }

    /// <summary>
    /// State of a SWIFT message. A message that is being formed has no state yet (0); the codes
    /// of the other states are not given in the code.
    /// </summary>
    public enum SWIFTMTStatuses
    {
        StatusNOTDEFINED = 0,
        NEW = -22501,
        BodyReformed = -22502,
        NotProcessed = -22503,
        Processed = -22504,
    }

    /// <summary>
    /// The numbers that the SWIFT screens give for a message's system fields (header values the bank
    /// keeps with it) as the last argument of CreateNewSWIFTMessageSystemField, which finds the
    /// field by its name and does not use them. The unique reference's is a placeholder.
    /// </summary>
    public enum RSWIFTMessageSystemFields
    {
        Priority = 2,
        DeliveryMonitoring = 4,
        UMID = -22505,
    }

    /// <summary>
    /// The option letters and charge codes as they stand in the message text.
    /// </summary>
    public static class RSWIFTOptionsExtensions
    {
        /// <summary>
        /// The letter of the option: empty for a field without an option or one that is not needed.
        /// </summary>
        public static string ToStr(this RSWIFTOptions option)
        {
            string name = option.ToString();
            return option > RSWIFTOptions.No ? name.Substring(name.Length - 1) : string.Empty;
        }

        /// <summary>
        /// The option that the letter names; an empty or unknown letter gives a field without an
        /// option.
        /// </summary>
        public static RSWIFTOptions GetEnum(this RSWIFTOptions option, string letter)
        {
            RSWIFTOptions result;
            if (string.IsNullOrEmpty(letter) || letter.Length != 1 || !char.IsLetter(letter[0])
                || !Enum.TryParse(letter.ToUpperInvariant(), out result))
            {
                return RSWIFTOptions.No;
            }
            return result;
        }

        public static string ToStr(this RSWIFTCommisionWay way)
        {
            return way == RSWIFTCommisionWay.NotDefined ? string.Empty : way.ToString();
        }

        /// <summary>
        /// The charge code of field 71A; any other text gives NotDefined.
        /// </summary>
        public static RSWIFTCommisionWay GetEnum(this RSWIFTCommisionWay way, string code)
        {
            RSWIFTCommisionWay result;
            if (string.IsNullOrEmpty(code) || !Enum.TryParse(code.Trim().ToUpperInvariant(), out result)
                || !Enum.IsDefined(typeof(RSWIFTCommisionWay), result) || result == RSWIFTCommisionWay.NotDefined
                || code.Trim().ToUpperInvariant() != result.ToString())
            {
                return RSWIFTCommisionWay.NotDefined;
            }
            return result;
        }
    }
}
