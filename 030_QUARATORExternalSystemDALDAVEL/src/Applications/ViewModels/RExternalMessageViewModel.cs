/*
 * Loads an external-system request by the ID of the first operation document and exposes its
 * request and response XML bodies as indented text for display. OnInitialize creates and loads the
 * message, then reads the body properties inside its try block. A load or XML parse failure is
 * therefore recorded in the script state's error collection, and the activity ends. Each body
 * property parses the raw XML and rewrites it with indentation. When the card manager denies full
 * card-number access, it applies a regex replacement taken from the message's own attributes, then
 * caches the text in a private field.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Text;
    using System.Xml;
    using System.Text.RegularExpressions;

    using QUARATOR.Activity.Core;
    using QUARATOR.Business.Card;
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.BusinessFactory;
    using QUARATOR.CoreActivities.Security.Activities;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.Private.Resources;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Read-only view over one loaded message; all body properties depend on Message being set by
    /// OnInitialize first.
    /// </summary>
    public class RExternalMessageViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Описание сообщения
        /// </summary>
        RExternalSystemRequest objMessage;

        /// <summary>
        /// Cached formatted request text; a null or empty value makes RequestBody rebuild it on the
        /// next read.
        /// </summary>
        string sRequestBody;
        /// <summary>
        /// Cached formatted response text, rebuilt by ResponseBody whenever it is null or empty.
        /// </summary>
        string sResponseBody;
        public RExternalMessageViewModel(IActivity activity) : base(activity)
        {
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        /// <summary>
        /// Описание сообщения
        /// </summary>
        public RExternalSystemRequest Message
        {
            get
            {
                return this.objMessage;
            }
            private set
            {
                this.objMessage = value;
                this.NotifyPropertyChanged(() => this.Message);
            }
        }

        /// <summary>
        /// Dereferences Message, so it is only valid after OnInitialize has assigned and loaded the
        /// message.
        /// </summary>
        public bool IsRequestBodyExists
        {
            get
            {
                if (!string.IsNullOrEmpty(Message.Body))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Needs both a response name and a response body, whereas IsResponseExists checks only the
        /// name; a named response with an empty body gives false here and true there.
        /// </summary>
        public bool IsResponseBodyExists
        {
            get
            {
                if (!string.IsNullOrEmpty(Message.Response.Name) && !string.IsNullOrEmpty(Message.Response.Body))
                    return true;
                else
                    return false;
            }
        }

        public bool IsResponseExists
        {
            get
            {
                if (!string.IsNullOrEmpty(Message.Response.Name))
                    return true;
                else
                    return false;
            }
        }

        public string RequestBody
        {
            get
            {
                // Formatting runs only when a body exists and the cache is empty. If the result is
                // itself empty, the work repeats on each read. With no request body, the getter
                // returns the field unchanged, which is null until set.
                if (IsRequestBodyExists && string.IsNullOrEmpty(sRequestBody))
                {
                    XmlDocument xmlDocRequest = new XmlDocument();
                    // With no resolver, external DTDs or entities referenced in the body are not
                    // fetched during LoadXml.
                    xmlDocRequest.XmlResolver = null;
                    XmlWriterSettings settings = new XmlWriterSettings();
                    StringBuilder strbuilder = new StringBuilder();

                    // Malformed XML throws here; when reached from OnInitialize, the exception
                    // lands in its catch and terminates the activity.
                    xmlDocRequest.LoadXml(Message.Body);

                    // Set the formatting property of the Xml Settings class to Indent
                    // so the Xml Writer knows to indent the output.
                    settings.Indent = true;

                    // Create an xml writer to handle to the output format (i.e. indenting).
                    using (XmlWriter writer = XmlWriter.Create(strbuilder, settings))
                    {
                        // Write the document to the buffer
                        xmlDocRequest.Save(writer);
                    }

                    // return the indented formatted xml
                    var sBody = strbuilder.ToString();

                    // Masking applies only when the factory yields an ICardManager that reports no
                    // full card-number access; a null or differently typed result leaves the text
                    // unmasked.
                    var cardManager = RBusinessObjectFactory.Current.CreateObject(typeof (ICardManager)) as ICardManager;
                    if (cardManager != null && !cardManager.IsVisibleFullCardNumberAccess)
                    {
                        IAttributeValue find = Message["FindP002_RegExp"];
                        IAttributeValue mask = Message["MaskP002_RegExp"];

                        // A null attribute value becomes an empty string, which the check below
                        // treats as no pattern.
                        var strfind = find.Value != null ? find.Value.ToString() : string.Empty;
                        var strmask = mask.Value != null ? mask.Value.ToString() : string.Empty;

                        // The replacement runs only when both the pattern and the replacement text
                        // are non-empty. Regex.Replace rewrites every match, and the replacement
                        // text may use $-group references.
                        if (find != null && mask != null && !string.IsNullOrEmpty(strfind) && !string.IsNullOrEmpty(strmask))
                        {
                            Regex regPhone = new Regex(strfind);

                            sBody = regPhone.Replace(sBody, strmask);
                        }
                    }

                    sRequestBody = sBody;
                }

                return sRequestBody;
            }
        }

        public string ResponseBody
        {
            get
            {
                // The response is formatted only when a request body, a response name and a
                // response body all exist; caching works as in RequestBody.
                if (IsRequestBodyExists && IsResponseExists && IsResponseBodyExists) if (string.IsNullOrEmpty(sResponseBody))
                {
                    XmlDocument xmlDocResponse = new XmlDocument();
                    xmlDocResponse.XmlResolver = null;
                    XmlWriterSettings settings = new XmlWriterSettings();
                    StringBuilder strbuilder = new StringBuilder();
                    xmlDocResponse.LoadXml(Message.Response.Body);

                    // Set the formatting property of the Xml Settings class to Indent
                    // so the Xml Writer knows to indent the output.
                    settings.Indent = true;

                    // Create an xml writer to handle to the output format (i.e. indenting).
                    using (XmlWriter writer = XmlWriter.Create(strbuilder, settings))
                    {
                        // Write the document to the buffer
                        xmlDocResponse.Save(writer);
                    }

                    // return the indented formatted xml
                    var sBody = strbuilder.ToString();

                    // Same masking rule and the same two attributes as RequestBody, read from the
                    // message rather than from its response.
                    var cardManager = RBusinessObjectFactory.Current.CreateObject(typeof(ICardManager)) as ICardManager;
                    if (cardManager != null && !cardManager.IsVisibleFullCardNumberAccess)
                    {
                        IAttributeValue find = Message["FindP002_RegExp"];
                        IAttributeValue mask = Message["MaskP002_RegExp"];

                        var strfind = find.Value != null ? find.Value.ToString() : string.Empty;
                        var strmask = mask.Value != null ? mask.Value.ToString() : string.Empty;

                        if (find != null && mask != null && !string.IsNullOrEmpty(strfind) && !string.IsNullOrEmpty(strmask))
                        {
                            Regex regPhone = new Regex(strfind);

                            sBody = regPhone.Replace(sBody, strmask);
                        }
                    }

                    sResponseBody = sBody;
                }

                return sResponseBody;
            }
        }

        protected override void OnInitialize()
        {
            try
            {
                Message = new RExternalSystemRequest();
                // Only the first operation document is used; an empty list throws here and is
                // handled by the catch below.
                Message.ID = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
                Message.LoadAll();

                // Reading RequestBody formats and caches the request text inside this try block,
                // so its errors are caught; ResponseBody is read only when that result is null.
                if (RequestBody == null)
                { 
                    var temp = ResponseBody;
                }
            }
            catch (Exception e)
            {
                // The exception is recorded in the script state rather than shown, and the
                // activity is terminated; base.OnInitialize still runs afterwards.
                this.ScriptState.ErrorCollection.Add(e);
                this.Activity.Terminate();
            }

            base.OnInitialize();
        }
    }
}
