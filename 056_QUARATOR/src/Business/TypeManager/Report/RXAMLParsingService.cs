/*
 * Keeps parsed XAML fragments as sealed ControlTemplates under caller-chosen keys, so a key that
 * was seen before yields a new element tree through LoadContent without parsing again.
 * GetByKey(key, xamlSource) first tries the cache through GetByKey(key); on a miss it wraps the
 * source in a ControlTemplate root, parses and seals it, and stores it. An event whose object type
 * is UBPCSharpClass drops the whole cache by nulling the field, and GetParsedObjects lazily
 * creates a new empty dictionary. Reads and writes of the dictionary are guarded by the inherited
 * SyncObject. GetBySource parses directly and never touches the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using QUARATOR.Interfaces.UXF;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Data;
using System.Windows.Controls;
using TypeServer;
using QUARATOR.Core.TransferObjects.UXF;

namespace QUARATOR.Business.TypeManager.Report
{
    public class RXAMLParsingService : MultiThreadCompatibleObject, IXAMLParsingService
    {
        private class RXAMLParsingResult
        {
            public ControlTemplate ControlTemplate;
        }

        /// <summary>
        /// Nulled by the event handler to discard every entry, so it is read through
        /// GetParsedObjects, which replaces a null with a new dictionary.
        /// </summary>
        private IDictionary<object, RXAMLParsingResult> m_ParsedObjects;
        private System.Windows.Threading.Dispatcher m_Dispatcher;

        public RXAMLParsingService()
        {
            m_ParsedObjects = new Dictionary<object, RXAMLParsingResult>();
            this.m_Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // The event manager keeps a reference to this instance through the handler for as long
            // as the subscription stays.
            QUARATOR.Common.REnvironment.Current.EventManager.OnEvent += EventManager_OnEvent;
        }

        private void EventManager_OnEvent(QUARATOR.Core.Event.IEvent e)
        {
            if (e.ObjectType == QUARATOR.Core.RObjectStandardTypes.UBPCSharpClass)
            {
                // Replacing the dictionary instead of clearing it means a caller that already
                // holds the old instance keeps writing into a detached dictionary, and later calls
                // do not see those entries.
                lock (SyncObject)
                    m_ParsedObjects = null;
            }
        }



        private IDictionary<object, RXAMLParsingResult> GetParsedObjects()
        {
            // The field is first read without the lock and read again inside it, so threads that
            // race after an invalidation share one new dictionary instead of each making its own.
            var result = m_ParsedObjects;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_ParsedObjects;
                    if (result == null)
                    {
                        result = new Dictionary<object, RXAMLParsingResult>();
                        m_ParsedObjects = result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new element built from the cached template, or null when the key is absent or
        /// the template content is not a FrameworkElement.
        /// </summary>
        public FrameworkElement GetByKey(object key)
        {
            FrameworkElement result = null;

            if (key == null)
                throw new ArgumentNullException("key");

            this.m_Dispatcher.CheckAccess();

            RXAMLParsingResult parsedObjResult = null;
            var pobjects = GetParsedObjects();
            lock (SyncObject)
                pobjects.TryGetValue(key, out parsedObjResult);
            if (parsedObjResult != null)
            {
                var ct = parsedObjResult.ControlTemplate;
                DependencyObject content = null;
                try
                {
                    // LoadContent builds a new tree on each call, so callers never share element
                    // instances.
                    content = ct.LoadContent();
                }
                catch (System.Exception)
                {
                    // A template whose content fails to instantiate is evicted before the rethrow,
                    // so the next call that supplies a source parses again.
                    lock (SyncObject)
                        pobjects.Remove(key);
                    throw;
                }
                result = content as FrameworkElement;
            }
            return result;
        }

        /// <summary>
        /// On a cache hit xamlSource is ignored: a second call with key K and changed source still
        /// returns the first template's content until the cache is invalidated.
        /// </summary>
        public FrameworkElement GetByKey(object key, string xamlSource)
        {
            FrameworkElement result = GetByKey(key);

            if (result == null)
            {
                // The extra 100 characters reserve room for the two wrapper tags.
                System.Text.StringBuilder controlTemplateXamlBuilder = new StringBuilder(xamlSource.Length + 100);
                // The wrapper supplies the default WPF namespace, so the source may be a bare
                // fragment, but it must be valid as ControlTemplate content.
                controlTemplateXamlBuilder.Append(@"<ControlTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">");
                controlTemplateXamlBuilder.Append(xamlSource);
                controlTemplateXamlBuilder.Append(@"</ControlTemplate>");

                string controlTemplateXaml = controlTemplateXamlBuilder.ToString();
                var controlTemplate = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(controlTemplateXaml);
                // Sealing makes the template read-only before it is shared through the cache.
                controlTemplate.Seal();

                var pobjects = GetParsedObjects();
                var parsed = new RXAMLParsingResult();
                parsed.ControlTemplate = controlTemplate;
                // Content is built before the entry is stored, so if LoadContent throws, nothing
                // is cached for the key.
                var content = controlTemplate.LoadContent();
                // A template that another caller stored under the same key in the meantime is replaced.
                lock (SyncObject)
                    pobjects[key] = parsed;

                result = content as FrameworkElement;
            }
            return result;
        }

        public FrameworkElement GetBySource(string xamlSource)
        {
            return System.Windows.Markup.XamlReader.Parse(xamlSource) as FrameworkElement;
        }
    }
}
