using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using QUARATOR.View.Core.Mdi;
using QUARATOR.Core.GuptaInterop;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Fenster zur Darstellung von einfachen und Mdi-Child-Formen, die Windows-Forms basierend als modale Fenster 
    /// in QUARATOR.Forms geöffnet werden sollen.
    /// </summary>
    public class XAMLHostFormModal : System.Windows.Forms.Form
    {
        /// <summary>
        /// Standard-Konstruktor ohne WPF-Element, Setzt die Flags, damit AForge ein Controlfähiges Rendering hat.
        /// </summary>
        public XAMLHostFormModal()
        {
            // Opaque and AllPaintingInWmPaint stop the form from erasing its own background, and
            // the element host, docked to fill, covers the whole client area.
            SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.CacheText, true);
            SetStyle(System.Windows.Forms.ControlStyles.Opaque, true);

            // The content constructor chains to this one, so elementHost1 exists before
            // HostMdiChild or HostFrameworkElement assign its Child.
            InitializeComponent();

            // elementHost1 exists only after InitializeComponent. Making it the active control
            // sends initial keyboard focus to the hosted content.
            ActiveControl = elementHost1;
        }

        /// <summary>
        /// Zeigt das übergebene Fenster als modales Fenster an.
        /// </summary>
        /// <param name="xamlContent">Das anzuzeigende Fenster.</param>
        public XAMLHostFormModal(object xamlContent) : this()
        {
            // RMdiChild is tested before FrameworkElement, so content matching both takes the MDI
            // sizing path.
            if (xamlContent is RMdiChild)
            {
                HostMdiChild(xamlContent as RMdiChild);
            }
            else if(xamlContent is FrameworkElement)
            {
                HostFrameworkElement(xamlContent as FrameworkElement);
            }
            else
            {
                // For any other object, including null, "as" yields null. The host then stays
                // empty and the designer client size of 292x266 is kept.
                elementHost1.Child = xamlContent as UIElement;
            }
        }

        /// <summary>
        /// Sorgt dafür, dass initial alle Elemente richtig angezeigt werden.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(System.EventArgs e)
        {
            // Growing by one pixel and shrinking back leaves the size unchanged, but it raises two
            // resize passes. The docked element host therefore lays out its content again once the
            // window is actually visible.
            this.Size = new System.Drawing.Size(this.Size.Width + 1, this.Size.Height);
            this.Size = new System.Drawing.Size(this.Size.Width - 1, this.Size.Height);

            // Shown subscribers run after the nudge, so they see the content already laid out.
            base.OnShown(e);
        }

        /// <summary>
        /// Hostet den Frameworkelement in diesem Fenster. The Frameworkelement wird in ein Boarderlosen Fenster gewrapped. 
        /// Dieses schaut, ob das eingebettete Element
        /// Größenangaben hat, fürfs Fenster. Falls nicht errechnet sich die Größe aus dessen gewünschter Größe.
        /// </summary>
        /// <param name="xamlContent"></param>
        private void HostFrameworkElement(System.Windows.FrameworkElement xamlContent)
        {
            System.Windows.FrameworkElement frameworkElement = xamlContent;

            System.Drawing.Size minWindowSize = new System.Drawing.Size();
            System.Drawing.Size maxWindowSize = new System.Drawing.Size();
            System.Drawing.Size intendedWindowSize = new System.Drawing.Size();

            // The constructor only passes non-null content here. For null, all three sizes stay
            // 0x0, and a 0 dimension in MaximumSize places no limit on that dimension.
            if (frameworkElement != null)
            {
                //Leite Maximalgröße ab:
                if (frameworkElement.MaxWidth > 0 && frameworkElement.MaxWidth < double.PositiveInfinity)
                {
                    //Falls eine maximale Größe im Child Window festgelet wurde wird diesen benutzt.
                    maxWindowSize.Width = RMdiChildForm.ConvertToPixel(frameworkElement.MaxWidth);
                }
                if (frameworkElement.MaxHeight > 0 && frameworkElement.MaxHeight < double.PositiveInfinity)
                {
                    //Falls eine maximale Größe im Child Window festgelet wurde wird diesen benutzt.
                    maxWindowSize.Height = RMdiChildForm.ConvertToPixel(frameworkElement.MaxHeight);
                }

                // Falls maximale Größen im Child Window nicht definiert wurden, berechnen wir die Maximale Größe des so wie es das Child Window wünscht.
                System.Windows.Size constraintSize = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);

                //Falls eine maximale Größe im Child Window festgelet wurde wird diesen benutzt.
                if (!maxWindowSize.IsEmpty)
                {
                    // IsEmpty is true only when both dimensions are 0, so a single set maximum
                    // dimension replaces the unbounded constraint in that dimension only, in
                    // device-independent units as Measure takes them.
                    constraintSize = new System.Windows.Size(maxWindowSize.Width > 0 ? frameworkElement.MaxWidth : double.PositiveInfinity, maxWindowSize.Height > 0 ? frameworkElement.MaxHeight : double.PositiveInfinity);
                }

                // Measure has to run before DesiredSize is read below and before Width and Height
                // are cleared to NaN, because at this point it still honours the explicit values.
                frameworkElement.Measure(constraintSize);


                //Leite Minimale Größe ab:
                if (frameworkElement.MinWidth > 0 && frameworkElement.MinWidth < double.PositiveInfinity)
                {
                    minWindowSize.Width = RMdiChildForm.ConvertToPixel(frameworkElement.MinWidth);
                }
                if (frameworkElement.MinHeight > 0 && frameworkElement.MinHeight < double.PositiveInfinity)
                {
                    minWindowSize.Height = RMdiChildForm.ConvertToPixel(frameworkElement.MinHeight);
                }

                // Falls eine Breite im Child Fenster angegeben  wurde, benutzen wir diese (Alles ist in Pixel umgerechnet, damit wir unabhängig vom Zoomfaktor sind)

                //Leite gewünschte Größe ab:
                if (frameworkElement.Width > 0 && frameworkElement.Width < double.PositiveInfinity)
                {
                    // Width and Height are NaN when unset, and every comparison with NaN is false,
                    // so unset values fall to the DesiredSize branch. They must be read here,
                    // before they are cleared to NaN further down.
                    intendedWindowSize.Width = RMdiChildForm.ConvertToPixel(frameworkElement.Width);
                }
                else
                {
                    System.Windows.Size sizeFromChildelement = frameworkElement.DesiredSize;
                    intendedWindowSize.Width = RMdiChildForm.ConvertToPixel(sizeFromChildelement.Width);
                }
                // Falls eine Höhe im Child Fenster angegeben  wurde, benutzen wir diese (Alles ist in Pixel umgerechnet, damit wir unabhängig vom Zoomfaktor sind
                if (frameworkElement.Height > 0 && frameworkElement.Height < double.PositiveInfinity)
                {

                    intendedWindowSize.Height = RMdiChildForm.ConvertToPixel(frameworkElement.Height);
                }
                else
                {
                    //Child Window enthält eine "gewünschte" Größe, die gesetzt wurde, bzw ermittelt wird.
                    intendedWindowSize.Height = RMdiChildForm.ConvertToPixel(frameworkElement.DesiredSize.Height);
                }

                //berechnete Minimum, Maximum oder Fenstergröße Fallbacks überprüfen:
                //Berechnete Breite soll nicht kleiner sein als die Minimale Breite:
                if (intendedWindowSize.Width < minWindowSize.Width) { intendedWindowSize.Width = minWindowSize.Width; }
                //Berechnete Höhe soll nicht kleiner sein als die Minimale Höhe:
                if (intendedWindowSize.Height < minWindowSize.Height) { intendedWindowSize.Height = minWindowSize.Height; }

                //Die Breite die im XAML Content festgelegt wurde jetzt löschen ...
                frameworkElement.Width = double.NaN;
                //Die Höhe die im XAML Content festgelegt wurde jetzt löschen ...
                frameworkElement.Height = double.NaN;
            }

            // Das Fenster Mindestgrößen sind die die das ChildWindow wünscht. Falls die oben nicht gesetzt werden konnten, wird der Default verwendet.
            this.MinimumSize = minWindowSize;

            // Maximalgröße des Fensters wurde oben gesetzt
            this.MaximumSize = maxWindowSize;

            // Das Child Fenster wurde gewürfelt.
            this.ClientSize = intendedWindowSize;

            // In diesem Fenster ist das XAML untergebracht, das als Fenster realisiert werden soll.
            this.elementHost1.Child = xamlContent;
        }

        /// <summary>
        /// Hostet das MDIChildWindow in diesem Fenster. Durch den Child Enthält intertnen wichtige Maße für die Initiale Größe
        /// und Anzeige des Childwindows.
        /// </summary>
        /// <param name="xamlContent"></param>
        private void HostMdiChild(RMdiChild xamlContent)
        {
            //Leere Größen
            System.Drawing.Size minWindowSize = new System.Drawing.Size();
            System.Drawing.Size maxWindowSize = new System.Drawing.Size();
            // initWindowSize holds only the explicit Width and Height, and 0 means not set.
            System.Drawing.Size initWindowSize = new System.Drawing.Size();
            System.Drawing.Size intendedWindowSize = new System.Drawing.Size();


            if (xamlContent != null)
            {
                //Leite Maximalgröße ab:
                if (xamlContent.MaxWidth > 0 && xamlContent.MaxWidth < double.PositiveInfinity)
                {
                    //Falls eine maximale Größe im Child Window festgelet wurde wird diesen benutzt.
                    maxWindowSize.Width = RMdiChildForm.ConvertToPixel(xamlContent.MaxWidth);
                }
                if (xamlContent.MaxHeight > 0 && xamlContent.MaxHeight < double.PositiveInfinity)
                {
                    //Falls eine maximale Größe im Child Window festgelet wurde wird diesen benutzt.
                    maxWindowSize.Height = RMdiChildForm.ConvertToPixel(xamlContent.MaxHeight);
                }

                //Leite Minimale Größe ab:
                if (xamlContent.MinWidth > 0 && xamlContent.MinWidth < double.PositiveInfinity)
                {
                    minWindowSize.Width = RMdiChildForm.ConvertToPixel(xamlContent.MinWidth);
                }
                if (xamlContent.MinHeight > 0 && xamlContent.MinHeight < double.PositiveInfinity)
                {
                    minWindowSize.Height = RMdiChildForm.ConvertToPixel(xamlContent.MinHeight);
                }

                // Falls eine Breite im Child Fenster angegeben  wurde, benutzen wir diese (Alles ist in Pixel umgerechnet, damit wir unabhängig vom Zoomfaktor sind)

                //Leite gewünschte Größe ab:
                if (xamlContent.Width > 0 && xamlContent.Width < double.PositiveInfinity)
                {
                    initWindowSize.Width = RMdiChildForm.ConvertToPixel(xamlContent.Width);
                }
                // Falls eine Höhe im Child Fenster angegeben  wurde, benutzen wir diese (Alles ist in Pixel umgerechnet, damit wir unabhängig vom Zoomfaktor sind
                if (xamlContent.Height > 0 && xamlContent.Height < double.PositiveInfinity)
                {

                    initWindowSize.Height = RMdiChildForm.ConvertToPixel(xamlContent.Height);
                }

                //Berechne Größe des Child Windows ohne Einschränkung:
                System.Windows.Size constraintSize = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);

                //Child Fenster nach seinen Wünschen Messen lassen:
                xamlContent.Measure(constraintSize);

                // Fenstergröße:

                //Errechnen anhand der gewünschten Childgröße;
                intendedWindowSize.Width = RMdiChildForm.ConvertToPixel(xamlContent.DesiredSize.Width);
                // Without a main window these DesiredSize values are final, ResizeMode is not
                // evaluated and initWindowSize is unused. This measure uses an unbounded
                // constraint even when MaxWidth or MaxHeight is set.
                intendedWindowSize.Height = RMdiChildForm.ConvertToPixel(xamlContent.DesiredSize.Height);

                //GUPTA MDi Unterfenster Container ist in diesem Fenster untergebracht (beziehe DefaultGrößen von ihm und berechne daraus die Fenstergröße):
                if (GuptaMDIContainerWindow.GuptaMDIMainWindow != null)
                {
                    //Fenstervorgabe des Childfensters entscheidet über die Vorgabe der Fenstergröße (Resizable, Fixed Size, Maximizeable, Special):
                    switch (xamlContent.ResizeMode)
                    {
                        case System.Windows.ResizeMode.CanResize:
                        case System.Windows.ResizeMode.CanResizeWithGrip:
                            {
                                // This is queried only for the two resizable modes, so NoResize
                                // and CanMinimize never read the main window's default.
                                System.Drawing.Size defGuptaChildsSize = GuptaMDIContainerWindow.GuptaMDIMainWindow.MDINaturalWindow.GetDefaultChildWindowSize();

                                // Resizable windows take the main window's default child size,
                                // capped by an explicit Width or Height. Example: a Width
                                // converting to 900 against a default of 700 gives 700. With Width
                                // unset, initWindowSize stays 0 and the default of 700 is used.
                                if (initWindowSize.Width > 0) { intendedWindowSize.Width = Math.Min(initWindowSize.Width, defGuptaChildsSize.Width); }
                                else { intendedWindowSize.Width = defGuptaChildsSize.Width; }
                                if (initWindowSize.Height > 0) { intendedWindowSize.Height = Math.Min(initWindowSize.Height, defGuptaChildsSize.Height); }
                                else { intendedWindowSize.Height = defGuptaChildsSize.Height; };
                                break;
                            }

                        // The minimum is set to the intended size, while the maximum stays as
                        // derived from MaxWidth and MaxHeight. With Fixed3D the user cannot drag
                        // the border.
                        case System.Windows.ResizeMode.NoResize:
                            {
                                //Fenster fixer Größe und kann nicht vergrößert oder verkleinert werden:
                                this.MinimizeBox = false;
                                this.MaximizeBox = false;
                                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
                                //Breite und Höhe werden aus der gewünschten Größe genommen:
                                minWindowSize.Width = intendedWindowSize.Width;
                                minWindowSize.Height = intendedWindowSize.Height;
                                break;
                            }
                        // An unset maximum is 0, which is never greater than the intended size, so
                        // it stays 0 and leaves that dimension unbounded. A set maximum of 1000
                        // with an intended size of 800 becomes 800, and together with the minimum
                        // this pins the window to 800.
                        case System.Windows.ResizeMode.CanMinimize:
                            {
                                this.MaximizeBox = false;
                                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
                                //Reset falls Resizablen = nicht gesetzt ist:                                
                                if (maxWindowSize.Width > intendedWindowSize.Width) { maxWindowSize.Width = intendedWindowSize.Width; };
                                //Reset falls Resizablen = nicht gesetzt ist:
                                if (maxWindowSize.Height > intendedWindowSize.Height) { maxWindowSize.Height = intendedWindowSize.Height; }

                                minWindowSize.Width = intendedWindowSize.Width;
                                minWindowSize.Height = intendedWindowSize.Height;
                                break;
                            }
                    }
                }

                //Breite die im XAML Content festgelegt wurde jetzt löschen ...
                xamlContent.Width = double.NaN;
                //Höhe die im XAML Content festgelegt wurde jetzt löschen ...
                xamlContent.Height = double.NaN;
            }

            //Fenster Mindestgrößen sind die die das ChildWindow wünscht. Falls die oben nicht gesetzt waren, wird der Default verwendet.
            this.MinimumSize = minWindowSize;

            // Fenster Maximalgröße. Falls im ChildWidow nicht gesetzt waren, wird hier der Default verwendet.
            this.MaximumSize = maxWindowSize;

            //Das Child Fenster wurde gewürfelt.
            this.ClientSize = intendedWindowSize;

            //In diesem Fenster ist das XAML untergebracht, das als Fenster realisiert werden soll.
            this.elementHost1.Child = xamlContent;
        }

        /// <summary>
        /// Räumt alle verwendeten Ressourcen auf.
        /// </summary>
        /// <param name="disposing">True, um verwaltete Ressourcen zu löschen.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private QUARATOR.Controls.RElementHostNew elementHost1;

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new QUARATOR.Controls.RElementHostNew();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.BackColor = System.Drawing.SystemColors.Control;
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(292, 266);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            // 
            // XAMLHostForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.elementHost1);
            this.Name = "XAMLHostForm";
            this.Text = "XAMLHostForm";
            this.ResumeLayout(false);
        }



        #endregion
    }
}
