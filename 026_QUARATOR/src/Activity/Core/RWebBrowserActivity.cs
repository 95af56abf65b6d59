/*
 * Shows a web page in a phase activity. The page address comes from the Source parameter, whose
 * alternative name is "АдресСтраницы". OnGetViewModel turns that address into an absolute Uri on
 * the view model and falls back to a fixed default address when no value is given. The browser
 * form returned by OnGetView displays the page.
 */
using System;
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.Core
{
    /// <summary>
    /// Активность - отображение веб-страницы.
    /// </summary>
    public class RWebBrowserActivity : RBasePhaseActivity
    {
        #region RWebBrowserActivity Members

        public RWebBrowserActivity(IScriptState scriptState) 
            : base(scriptState)
        {
        }

        /// <summary>
        /// May stay null when the parameter is never supplied, and OnGetViewModel allows for that.
        /// </summary>
        private StringWrapper m_Source;
        /// <summary>
        /// Url для переадресации
        /// </summary>
        [ActivityParameter(AlternativeName="АдресСтраницы")]
        public StringWrapper Source
        {
            get
            {
                return m_Source;
            }
            set
            {
                m_Source = value;
            }
        }

        protected override IView OnGetView()
        {
            return new WebBrowserForm();
        }

        protected override IViewModel OnGetViewModel()
        {
            RWebBrowserViewModel vm = new RWebBrowserViewModel(this);
            // Fixed default used when Source is null or holds a null value.
            string source = "http://www.rbc.ru";
            if (Source != null && Source.IsNull == false)
            {
                source = Source.Value;
            }
            if (source.StartsWith("http://") == false && source.StartsWith("https://") == false)
            {
                source = "http://" + source;
            }
            // The Uri constructor throws UriFormatException if the completed string is still not a
            // valid absolute URI.
            Uri urlSource = new Uri(source);
            vm.Source = urlSource;
            return vm;
        }

        #endregion
    }
}
