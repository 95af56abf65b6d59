/*
 * Abstract base for visual operation phases that are shown in a window. A subclass passes its
 * window to SetPhaseWindow, which accepts a WPF FrameworkElement, a WinForms Form or an
 * RGuptaForm. A WPF element is first wrapped into a form, sized according to IsResizeable. The
 * base then raises FormStarted, and when the window closes it raises Finished and detaches its
 * close handler. Direct disposal disposes the window.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using System.Xml.Serialization;

namespace QUARATOR.OperationEngine
{
    using Form = System.Windows.Forms.Form;
    /// <summary>
    /// VisualComponent and the window stay null until SetPhaseWindow has been called.
    /// </summary>
    public abstract class TypicalPhaseRealization : RDisposableObject, IRVisualPhase
    {
        public event PhaseFormHandler FormStarted;
        public event EventHandler Finished;

        private Control m_PhaseWindow;
        private Control PhaseWindow
        {
            get { return m_PhaseWindow; }
        }

        public object VisualComponent
        {
            get { return PhaseWindow; }
        }

        /// <summary>
        /// Принудительное завершение этапа
        /// </summary>
        public void Terminate(object sender, EventArgs e)
        {
            Terminate();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public TypicalPhaseRealization()
        {
            m_PhaseWindow = null;
        }

        /// <summary>
        /// Принудительное завершение этапа
        /// </summary>
        public void Terminate()
        {
        }

        /// <summary>
        /// Связать этап с созданным окном
        /// </summary>
        protected void SetPhaseWindow(object phaseWindow)
        {
            // The FrameworkElement check comes first, so a WPF element is never tested as a form;
            // an object that is both a Form and an RGuptaForm takes the Form branch.
            FrameworkElement fw = phaseWindow as FrameworkElement;
            Form winForm = null;
            RGuptaForm gform = null;
            if (fw == null)
            {
                winForm = phaseWindow as Form;
                gform = phaseWindow as RGuptaForm;
            }
            if (fw == null && winForm == null && gform == null)
                throw new System.ArgumentException("Окно этапа должно быть либо наследником System.Windows.Forms.Form либо System.Windows.FrameworkElement");
            // The element is hosted in a form that RElementHost builds, using IsResizeable to
            // choose whether it can be resized.
            if (fw != null)
                winForm = RElementHost.CreateSuitableForm(fw, IsResizeable);
            if (winForm != null)
            {
                m_PhaseWindow = winForm;
                winForm.FormClosed += new FormClosedEventHandler(FormClosed);
            }
            else
            {
                m_PhaseWindow = gform;
                gform.FormClosed += new FormClosedEventHandler(FormClosed);
            }
            // FormStarted is raised only after the window and its close handler are in place, so
            // subscribers receive the final window.
            RaiseFormStarted();
        }
        /// <summary>
        /// Finished is raised before the handler is detached. Removing a newly created delegate
        /// works because delegate equality compares the target and the method.
        /// </summary>
        private void FormClosed(object sender, FormClosedEventArgs e)
        {
            RaiseFinished();
            if (m_PhaseWindow is Form)
                (m_PhaseWindow as Form).FormClosed -= new FormClosedEventHandler(FormClosed);
            else
                (m_PhaseWindow as RGuptaForm).FormClosed -= new FormClosedEventHandler(FormClosed);
        }

        private void RaiseFormStarted()
        {
            if (FormStarted != null)
                FormStarted(PhaseWindow);
        }

        private void RaiseFinished()
        {
            if (Finished != null)
                Finished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Признак того, что окно изменяемое
        /// </summary>
        public virtual bool IsResizeable
        {
            get { return false; }
        }

        /// <summary>
        /// Незарезервированный метод, нужен для корректного разрушения объекта
        /// </summary>
        protected override void Disposing(bool bDirectlyDispose)
        {
            // The window is disposed only when bDirectlyDispose is true, and the field is then
            // cleared.
            if (bDirectlyDispose && m_PhaseWindow != null)
            {
                m_PhaseWindow.Dispose();
                m_PhaseWindow = null;
            }
        }
    }

    /// <summary>
    /// Returns true from IsResizeable, so a WPF element passed to SetPhaseWindow is wrapped in a
    /// resizable form.
    /// </summary>
    public abstract class TypicalResizeablePhaseRealization : TypicalPhaseRealization
    {
        protected TypicalResizeablePhaseRealization()
            : base()
        { }
        public override bool IsResizeable
        {
            get { return true; }
        }
    }
}
