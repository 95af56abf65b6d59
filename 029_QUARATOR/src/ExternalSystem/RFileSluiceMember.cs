/*
 * Ties one member object to a file sluice setting and holds that member's input and response
 * directories, input file-name mask and a last-number value, loaded through FILE_SLUICE.GetY01_CRS
 * with the sluice and member IDs as inputs. Each related object is stored twice: as a raw decimal
 * ID (Stfl, Cmpc) mapped to a y01 column, and as an object built from that ID on first read. The
 * wildcard mask is turned into an anchored, case-insensitive Regex that is cached until the mask
 * changes, and FileNameIsMatch tests incoming names against it.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using QUARATOR.Common;
using QUARATOR.Interfaces.Payment;
using QUARATOR.LegalPayment.Common;

namespace QUARATOR.ExternalSystem
{
    [RDeleteProcedure("DUMMY", AutoAddErrorParam = false)]
    [RLoadProcedure("FILE_SLUICE.GetY01_CRS", AutoAddErrorParam = false)]
    [RSavedProcedure("DUMMY")]
    public class RFileSluiceMember : RBaseObject
    {
        /// <summary>
        /// _Member and _Sluice cache objects resolved from _Cmpc and _Stfl; the object setters also
        /// rewrite the matching ID field.
        /// </summary>
        RObject _Member;
        RFileSluiceSetting _Sluice;
        decimal? _Stfl;
        decimal? _Cmpc;
        string _Sffl;
        /// <summary>
        /// Compiled form of _Sffl; null means not built yet or dropped by the InputFileNameTemplate
        /// setter.
        /// </summary>
        Regex _InputFileNameTemplateForRegex = null;
        string _Sdir;
        string _Sofl;
        string _Sodr;
        decimal? _Flsn;

        public RFileSluiceMember()
        {
        }

        public RFileSluiceMember(RFileSluiceSetting sluice, RObject member)
        {
            this.Sluice = sluice;
            this.Member = member;
        }

        /// <summary>
        /// Saved to y01cmpc and passed as the p_nCMPC input when loading. The setter also raises a
        /// change for Member, because Member is derived from this ID.
        /// </summary>
        [RSavedProperty("y01cmpc")]
        [RSavedProperty("p_nCMPC", LoadDirection = System.Data.ParameterDirection.Input)]
        private decimal? Cmpc
        {
            get
            {
                CheckLoad();
                return _Cmpc;
            }
            set
            {
                _Cmpc = value;
                RaisePropertyChanged<decimal?>(() => Cmpc);
                RaisePropertyChanged<RObject>(() => Member);
            }
        }

        public RObject Member
        {
            get
            {
                CheckLoad();
                // A null Cmpc makes the lifted comparison false, so nothing is built and null is
                // returned. For Cmpc 42 the stub gets ID 42 and, as TypeID, the ContragentTypeID
                // of the sluice's standard file, or 0 when no sluice is set.
                if ((_Member == null) && (Cmpc > 0))
                {
                    _Member = new RObject(true);
                    _Member.ID = Cmpc.Value;
                    _Member.TypeID = Sluice == null ? 0 : (long)Sluice.StandardFile.ContragentTypeID;
                }

                return _Member;
            }
            set
            {
                // The setter writes _Cmpc directly rather than through Cmpc, so only the Member
                // change is raised.
                _Member = value;
                _Cmpc = _Member == null ? null : (decimal?)_Member.ID;
                RaisePropertyChanged<RObject>(() => Member);
            }
        }

        [RSavedProperty("p_nSTFL", LoadDirection = System.Data.ParameterDirection.Input)]
        [RSavedProperty("y01stfl")]
        private decimal? Stfl
        {
            get
            {
                CheckLoad();
                return _Stfl;
            }
            set
            {
                _Stfl = value;
                RaisePropertyChanged<decimal?>(() => Stfl);
                RaisePropertyChanged<RFileSluiceSetting>(() => Sluice);
            }
        }

        public RFileSluiceSetting Sluice
        {
            get
            {
                CheckLoad();
                // Resolved once through RFileSluiceSettingCollectionPull.GetByID. A null or
                // non-positive Stfl leaves the sluice null.
                if ((_Sluice == null) && (Stfl > 0))
                {
                    _Sluice = RFileSluiceSettingCollectionPull.GetByID(Stfl.Value);
                }
                return _Sluice;
            }
            set
            {
                _Sluice = value;
                _Stfl = _Sluice == null ? null : (decimal?)_Sluice.ID;
                RaisePropertyChanged<RFileSluiceSetting>(() => Sluice);
            }
        }


        [RSavedProperty("y01sffl")]
        public string InputFileNameTemplate
        {
            get
            {
                CheckLoad();
                // Null is replaced with an empty string and stored, so callers never get null. The
                // other string properties below follow the same pattern.
                if (String.IsNullOrEmpty(_Sffl))
                {
                    _Sffl = String.Empty;
                }

                return _Sffl;
            }
            set
            {
                _Sffl = value;
                RaisePropertyChanged<string>(() => InputFileNameTemplate);
                // Dropping the cached Regex makes the next read of InputFileNameTemplateForRegex
                // compile the new mask.
                _InputFileNameTemplateForRegex = null;
                RaisePropertyChanged<Regex>(() => InputFileNameTemplateForRegex);
            }
        }

        protected Regex InputFileNameTemplateForRegex
        {
            get
            {
                CheckLoad();
                // An empty mask yields null rather than a regex, and FileNameIsMatch then returns
                // false.
                if ((_InputFileNameTemplateForRegex == null) && (!String.IsNullOrEmpty(InputFileNameTemplate)))
                {
                    try
                    {
                        _InputFileNameTemplateForRegex = new Regex(GetFileNameTemplatesForRegexScan(InputFileNameTemplate), RegexOptions.IgnoreCase);

                    }
                    catch (ArgumentException)
                    {
                        // Regex throws ArgumentException for a pattern it cannot parse, for
                        // example a mask with an unbalanced '(', which the translation copies
                        // unchanged. The rethrown message names the sluice ID, the member ID and
                        // the mask.
                        throw new RGeneralException("Для шлюза ИД=" + Stfl + " и участника ИД=" + Cmpc + " задано некорректное выражение в маске имени файла: " + InputFileNameTemplate);
                    }
                }

                return _InputFileNameTemplateForRegex;
            }
        }


        [RSavedProperty("y01sdir")]
        public string InputFileDirectory
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(_Sdir))
                {
                    _Sdir = String.Empty;
                }

                return _Sdir;
            }
            set
            {
                _Sdir = value;
                RaisePropertyChanged<string>(() => InputFileDirectory);
            }
        }

        [RSavedProperty("y01sofl")]
        public string ResponseFileNameTemplate
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(_Sofl))
                {
                    _Sofl = String.Empty;
                }

                return _Sofl;
            }
            set
            {
                _Sofl = value;
                RaisePropertyChanged<string>(() => ResponseFileNameTemplate);
            }
        }


        [RSavedProperty("y01sodr")]
        public string ResponseFileDirectory
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(_Sodr))
                {
                    _Sodr = String.Empty;
                }

                return _Sodr;
            }
            set
            {
                _Sodr = value;
                RaisePropertyChanged<string>(() => ResponseFileDirectory);
            }
        }


        [RSavedProperty("y01flsn")]
        public decimal? StandardFileLastNumber
        {
            get
            {
                CheckLoad();
                return _Flsn;
            }
            set
            {
                _Flsn = value;
                RaisePropertyChanged<decimal?>(() => StandardFileLastNumber);
            }
        }


        /// <summary>
        /// Converts a wildcard mask into a regex pattern one character at a time. '.' and '+' are
        /// wrapped in character classes so they match literally, '?' becomes '.', '*' becomes '.*',
        /// and every other character is copied, so other regex metacharacters keep their regex
        /// meaning. The ^…$ anchors force a whole-name match; e.g. "pay*.t?t" becomes
        /// "^pay.*[.]t.t$". An empty mask returns an empty string with no anchors.
        /// </summary>
        private string GetFileNameTemplatesForRegexScan(string template)
        {
            StringBuilder res = new StringBuilder();
            string tmpSt;

            for (int i = 0; i < template.Length; i++)
            {
                tmpSt = template.Substring(i, 1);
                if (tmpSt == "." || tmpSt == "+")
                {
                    res.Append("[" + tmpSt + "]");
                }
                else if (tmpSt == "?")
                {
                    res.Append(".");
                }
                else if (tmpSt == "*")
                {
                    res.Append(".*");
                }
                else
                {
                    res.Append(tmpSt);
                }
            }

            if (res.Length > 0)
            {
                res.Insert(0, "^");
                res.Append("$");
            }

            return res.ToString();
        }

        public bool FileNameIsMatch(string fileName)
        {
            bool isMatch = false;
            // Returns false when no mask is set or no input directory is configured. Otherwise the
            // whole name must match the mask, ignoring case.
            if (InputFileNameTemplateForRegex != null && !String.IsNullOrEmpty(InputFileDirectory))
            {
                Match m = InputFileNameTemplateForRegex.Match(fileName);
                isMatch = m.Success;
            }

            return isMatch;
        }

        public string GetReceiveFileDirectory(RExchangeFileMemberPathSettingCollection userPathSetting)
        {
            // Delegates to the sluice's standard file with the member ID, the Receive direction,
            // the In directory type and the user's path settings. Neither Sluice nor Member is
            // checked for null here.
            return Sluice.StandardFile.GetWorkingDirectory(Member.ID, RExchangeFileDirectionTypes.Receive, RExchangeFileDirectoryTypes.In, userPathSetting);

        }

        public string InputCorrectFileDirectory
        {
            get
            {
                // The Correct sub-directory name is concatenated straight onto InputFileDirectory
                // with no separator inserted, so InputFileDirectory must already end with any
                // separator that is needed.
                return InputFileDirectory + RExchangeFileDirSettingPull.GetDirectoryForDirectionType(RExchangeFileDirectoryTypes.Correct);
            }
        }

        public string InputInCorrectFileDirectory
        {
            get
            {
                return InputFileDirectory + RExchangeFileDirSettingPull.GetDirectoryForDirectionType(RExchangeFileDirectoryTypes.InCorrect);
            }
        }

        public string InputWorkingFileDirectory
        {
            get
            {
                // Appends the literal "Working" rather than a name from
                // RExchangeFileDirSettingPull, again with no separator added.
                return InputFileDirectory + "Working";
            }
        }
        
    }
}
