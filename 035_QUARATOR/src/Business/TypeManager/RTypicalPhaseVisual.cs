/*
 * Turns a typical phase's forms into windows. Load fetches the phase, skips deleted forms and puts
 * the default form's window first. Each window parses its form's XAML into WPF content only when
 * that content is first asked for.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// The visual component of a typical phase, given by its forms: one window a form, the
    /// default form's window first.
    /// </summary>
    public class RTypicalPhaseVisual : ITypicalPhaseVisual
    {
        private string m_Name = string.Empty;
        /// <summary>
        /// Starts as an empty read-only list, so Windows and MainWindow can be used before Load.
        /// </summary>
        private ITypicalPhaseWindowCollection m_Windows = new RTypicalPhaseWindowReadOnlyCollection(new List<ITypicalPhaseWindow>());

        public string Name
        {
            get { return m_Name; }
        }

        public ITypicalPhaseWindowCollection Windows
        {
            get { return m_Windows; }
        }

        public ITypicalPhaseWindow MainWindow
        {
            get { return m_Windows.Count > 0 ? m_Windows[0] : null; }
        }

        /// <summary>
        /// Builds the windows from the forms of the phase with the given ID.
        /// </summary>
        public void Load(decimal typicalPhaseID)
        {
            // When the factory gives no phase, the windows become empty and Name keeps its
            // previous value.
            ITypicalPhase phase = RBusinessObjectFactory.Current.GetObject(typicalPhaseID, RObjectStandardTypes.TypicalPhase) as ITypicalPhase;
            List<ITypicalPhaseWindow> windows = new List<ITypicalPhaseWindow>();
            if (phase != null)
            {
                m_Name = phase.Name;
                RTypicalPhase rPhase = phase as RTypicalPhase;
                IEnumerable<ITypicalPhaseForm> forms = rPhase != null ? (IEnumerable<ITypicalPhaseForm>)rPhase.Forms : phase.Forms;
                foreach (ITypicalPhaseForm form in forms)
                {
                    if (form.Deleted)
                        continue;
                    RTypicalPhaseWindow window = new RTypicalPhaseWindow(form);
                    // Each default form goes to the front, so with several default forms the last
                    // one read ends up first.
                    if (form.IsDefault)
                        windows.Insert(0, window);
                    else
                        windows.Add(window);
                }
            }
            // Each Load replaces the collection rather than adding to it.
            m_Windows = new RTypicalPhaseWindowReadOnlyCollection(windows);
        }
    }

    /// <summary>
    /// A window of a typical phase: the WPF content parsed from a form's XAML.
    /// </summary>
    public class RTypicalPhaseWindow : ITypicalPhaseWindow
    {
        private readonly ITypicalPhaseForm m_Form;
        private DependencyObject m_XAMLContent;

        public RTypicalPhaseWindow(ITypicalPhaseForm form)
        {
            m_Form = form;
        }

        public DependencyObject XAMLContent
        {
            get
            {
                // Empty XAML gives null. If the parsed root is not a DependencyObject, the result
                // stays null and the XAML is parsed again on the next read.
                if (m_XAMLContent == null && !string.IsNullOrEmpty(m_Form.XAML))
                    m_XAMLContent = XamlReader.Parse(m_Form.XAML) as DependencyObject;
                return m_XAMLContent;
            }
        }

        public bool Resizeable
        {
            get { return false; }
        }

        public string Name
        {
            get { return m_Form.Name; }
        }

        public string Caption
        {
            // The comment is the caption when it has text; otherwise the form name is used.
            get { return string.IsNullOrEmpty(m_Form.Comment) ? m_Form.Name : m_Form.Comment; }
        }
    }
}
