/*
 * Sends one input string to the DaData cleaning service through the dadatacsharp CleanClient and
 * stores the first cleaned record, serialized as XML, in XmlResult. Process reads two credentials
 * from the user-settings standard collection, builds the client, then picks the record type from
 * QueryType: phone, passport or email. The three StringWrapper properties are the activity's
 * script-bound parameters, marked by ActivityParameter with their alternative names.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using dadatacsharp;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Exceptions;

namespace QUARATOR.Controls
{
    class DaDataStandardizationActivity : RNonInterfacePhaseActivity
    {
        [ActivityParameter(AlternativeName = "СтрокаПроверки")]
        public StringWrapper InputString { get; set; }
        [ActivityParameter(AlternativeName = "ТипЗапроса")]
        public StringWrapper QueryType { get; set; }
        [ActivityParameter(AlternativeName = "XmlРезультат")]
        public StringWrapper XmlResult { get; set; }
        string token = "";
        string secretToken = "";
        public DaDataStandardizationActivity(IScriptState scriptState):base(scriptState)
        {
            
        }

        protected override void Process(IActivityParameters parameters)
        {
            // The credentials come from the entries with IDs 1 and 3 of the settings collection.
            // These reads sit outside the try, so a failure here is not caught by the handler
            // below.
            token = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TCDaDataUserSettings).FindByID(1).Name;
            secretToken = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TCDaDataUserSettings).FindByID(3).Name;
            try
            {
                var api = new CleanClient(token, secretToken, "dadata.ru", "https");

                // Clean takes an array, so the single input is wrapped in a one-element array and
                // only the first result, index 0, is serialized.
                string[] SelectQueryString =
                {
                    InputString.Value
                };

                // Результаты будем вывыодить через строку
                StringWriter resultString = new StringWriter();
                // The type is lowercased and trimmed before matching, so " Phone " selects the
                // phone case. Any other value hits the default, and XmlResult becomes empty text.
                switch (QueryType.Value.ToLower().Trim())
                {
                    // Поиск телефона
                    case "phone":
                    {
                        var phoneQuery = api.Clean<PhoneData>(SelectQueryString);
                        var serializer = new XmlSerializer(typeof(PhoneData));

                        serializer.Serialize(resultString, phoneQuery[0]);
                        break;
                    }

                    // Поиск серии и пасопрта
                    case "passport":
                    {
                        var passportQuery = api.Clean<PassportData>(SelectQueryString);
                        var serializer = new XmlSerializer(typeof(PassportData));

                        serializer.Serialize(resultString, passportQuery[0]);
                        break;
                    }

                    // Поиск почтового адреса
                    case "mail":
                    {
                        var mailQuery = api.Clean<EmailData>(SelectQueryString);
                        var serializer = new XmlSerializer(typeof(EmailData));

                        serializer.Serialize(resultString, mailQuery[0]);
                        break;
                    }

                        // По умолчанию - нечего возвращать
                    default:
                        {
                            break;
                        }

                }

                XmlResult.Value = resultString.ToString();
            }
            catch (Exception e)
            {
                // Any exception from the client, the result indexing or the serializer ends here.
                // The error box is shown, and XmlResult keeps its previous value.
                System.Windows.MessageBox.Show("Ошибка соединения с сервером DaData!");
            }
        } // void: Process
    } // class: DaDataStandardizationActivity

}
