/*
 * One-way WPF value converter that turns a typical phase into a comma-separated list of the script
 * languages of its realizations. The converter parameter can narrow this to forward-only or
 * rollback-only realizations. Each language appears at most once. Input that is not a typical
 * phase, or a phase with no matching realizations, yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.View.Converter
{
    public class TypicalPhaseRealizationsConverter : IValueConverter
    {
        #region Enums

        /// <summary>
        /// Chooses which realizations are counted; All applies unless the parameter text names
        /// Forward or Rollback.
        /// </summary>
        private enum TypicalPhaseRealizationsConverterParameter
        {
            Forward,
            Rollback,
            All
        }

        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            TypicalPhaseRealizationsConverterParameter param = TypicalPhaseRealizationsConverterParameter.All;

            // Null, WPF's unset placeholder and any object not implementing ITypicalPhase all
            // leave the result null.
            if ((value != null) && (value != System.Windows.DependencyProperty.UnsetValue))
            {
                ITypicalPhase typicalPhase = value as ITypicalPhase;

                if (typicalPhase != null)
                {
                    #region Параметр конвертора

                    // Matching ignores case, so "rollback" selects Rollback; any other text keeps
                    // All.
                    if (parameter != null)
                    {
                        string paramString = parameter.ToString();

                        if (string.Compare(paramString, "Forward", true) == 0)
                        {
                            param = TypicalPhaseRealizationsConverterParameter.Forward;
                        }
                        else if (string.Compare(paramString, "Rollback", true) == 0)
                        {
                            param = TypicalPhaseRealizationsConverterParameter.Rollback;
                        }
                    }

                    #endregion

                    // A set, so a language shared by several realizations is listed only once.
                    HashSet<LanguagesOfScript> languages = new HashSet<LanguagesOfScript>();

                    // All takes every realization; Forward keeps only those with IsRollback false,
                    // and Rollback only those with IsRollback true.
                    foreach (ITypicalPhaseBody realization in typicalPhase.Realizations)
                    {
                        if (param == TypicalPhaseRealizationsConverterParameter.All)
                        {
                            languages.Add(realization.Language);
                        }
                        else if ((param == TypicalPhaseRealizationsConverterParameter.Forward) && (realization.IsRollback == false))
                        {
                            languages.Add(realization.Language);
                        }
                        else if ((param == TypicalPhaseRealizationsConverterParameter.Rollback) && (realization.IsRollback == true))
                        {
                            languages.Add(realization.Language);
                        }
                    }

                    // With no matching realizations the result stays null rather than becoming an
                    // empty string.
                    if (languages.Count > 0)
                    {
                        StringBuilder languagesString = new StringBuilder(20);
                        foreach (LanguagesOfScript language in languages)
                        {
                            string languageString = null;

                            // A language without a label here is skipped and adds no separator.
                            switch (language)
                            {
                                case LanguagesOfScript.Gupta:
                                    languageString = "Gupta";
                                    break;
                                case LanguagesOfScript.CSharp:
                                    languageString = "C#";
                                    break;
                                case LanguagesOfScript.PlSql:
                                    languageString = "PL/SQL";
                                    break;
                                case LanguagesOfScript.Silverlight:
                                    languageString = "SilverLight";
                                    break;
                            }

                            if (string.IsNullOrEmpty(languageString) == false)
                            {
                                // The separator goes before every label except the first, so Gupta
                                // followed by C# gives "Gupta, C#".
                                if (languagesString.Length > 0)
                                {
                                    languagesString.Append(", ");
                                }
                                languagesString.Append(languageString);
                            }
                        }

                        // If none of the collected languages had a label, this yields an empty
                        // string, not null.
                        result = languagesString.ToString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Conversion runs one way only; any value coming back from the target is answered with
        /// null.
        /// </summary>
        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
