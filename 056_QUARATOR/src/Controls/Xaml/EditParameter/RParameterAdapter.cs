/*
 * Attaches a parameter object to WPF input controls through attached properties and keeps the
 * control and the parameter in step. Setting the Parameter property points the control's
 * DataContext at the parameter, binds a sibling check box named after the parameter to the
 * parameter's IsEnabled, and applies a style chosen by control type. User edits (text, selection,
 * date, flag changes and lost focus) go through SetValueCollection into the parameter's Values,
 * and the IsChecked attached property decides whether values are written or cleared. Collection
 * fill events are matched against the shared weak-link list: list-like controls are disabled while
 * a collection refills, and once it is filled they get their items source, selection and handlers
 * back on the control's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.ComponentModel;
using QUARATOR.Collection.Builder;
using System.Collections;

namespace QUARATOR.Controls.Xaml.EditParameter
{
    public static partial class RParameterAdapter
    {
        /// <summary>
        /// Registers the three attached properties before any Get or Set accessor can use them, and
        /// initialises the resource dictionary once, on first use of the type. Only the Parameter
        /// property has a callback that does work; the IsChecked callback is empty and flag has
        /// none.
        /// </summary>
        static RParameterAdapter()
        {
            // Starts empty and is shared by every control. The fill handlers lock it while they
            // scan it; RemoveOldLinks does not lock it.
            ControlCollectionLinkCollecton = new List<QUARATOR.Common.RWeakLink>(0);
            // No default value is given, so IsChecked defaults to false, the default for bool.
            // This is why the (bool) casts in the accessors cannot meet a null.
            IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked",
                typeof(bool), typeof(RParameterAdapter), new FrameworkPropertyMetadata(OnIsCheckedChanged));

            ParameterProperty = DependencyProperty.RegisterAttached("Parameter",
                typeof(CydaLixParameter), typeof(RParameterAdapter), new FrameworkPropertyMetadata(OnParameterChanged));

            flagProperty = DependencyProperty.RegisterAttached("flag",
                typeof(bool), typeof(RParameterAdapter), new FrameworkPropertyMetadata(false));

            PresentationCore.RResourceDictionary.Init();
        }

        /// <summary>
        /// Each entry pairs a data collection (DataWeakReference) with a control (Context). The
        /// fill handlers act only on entries whose live data target equals the collection raising
        /// the event.
        /// </summary>
        public static List<QUARATOR.Common.RWeakLink> ControlCollectionLinkCollecton;
        public static DependencyProperty IsCheckedProperty;
        public static DependencyProperty ParameterProperty;
        public static DependencyProperty flagProperty;

        #region Свойство флага состояния присоединенного объекта. Если объект существует и работает с параметром, то флаг=0
        public static bool GetIsChecked(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException("dependencyObject");
            }
            return (bool)dependencyObject.GetValue(IsCheckedProperty);
        }

        public static void SetIsChecked(DependencyObject dependencyObject, bool isChecked)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException("dependencyObject");
            }
            // The value is written only when it differs from the current one. For example,
            // SetIsChecked(false) on a control that has never been set leaves no local value and
            // raises no change.
            var v=((bool)dependencyObject.GetValue(IsCheckedProperty));
            if(v!= isChecked)
            dependencyObject.SetValue(IsCheckedProperty, isChecked);
        }
        #endregion

        #region Свойство SQLParameter. Задает SQLParameter для обьекта
        public static QUARATOR.Collection.Builder.CydaLixParameter GetParameter(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException("dependencyObject");
            }
            // Returns null when no parameter is attached or the stored value is some other type.
            // Callers such as SetValues and Control_LostFocus rely on this null to stop early.
            return dependencyObject.GetValue(ParameterProperty) as QUARATOR.Collection.Builder.CydaLixParameter;
        }

        public static void SetParameter(DependencyObject dependencyObject, QUARATOR.Collection.Builder.CydaLixParameter Parameter)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException("dependencyObject");
            }
            dependencyObject.SetValue(ParameterProperty, Parameter);
        }

        #endregion

        #region Флаг для внутренного пользования

        public static bool Getflag(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException("dependencyObject");
            }
            // Convert.ToBoolean turns an unset value into false instead of failing a cast.
            return Convert.ToBoolean(dependencyObject.GetValue(flagProperty));
        }

        public static void Setflag(DependencyObject dependencyObject, bool flag)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException("dependencyObject");
            }
            dependencyObject.SetValue(flagProperty, flag);
        }


        #endregion

        static void OnIsCheckedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Uses the element's direct logical Parent, not a visual search, and reads that parent's
        /// DataContext. The element must be a FrameworkElement whose Parent is a FrameworkElement,
        /// because neither is checked before it is dereferenced. The view model is notified only
        /// when both the parameter and a ParameterViewModelBase are present, with the parameter's
        /// Name as the property name.
        /// </summary>
        static void SendPatameterChanged(DependencyObject dependencyObject, QUARATOR.Collection.Builder.CydaLixParameter par)
        {
            var c = dependencyObject as FrameworkElement;
            var grid = c.Parent as FrameworkElement;
            var pvm = grid.DataContext as ParameterViewModelBase;
            if (par != null && pvm != null)
                pvm.RaisePropertyChanged(par.Name);
        }
        static void OnParameterChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The property can be attached to any DependencyObject, but this callback treats it as
            // a Control.
            var c = dependencyObject as Control;
            QUARATOR.Collection.Builder.CydaLixParameter par = e.NewValue as QUARATOR.Collection.Builder.CydaLixParameter;
            // A null new value clears the local value, so the property reads as unset again and no
            // binding or style work is done.
            if (par == null)
            {
                c.ClearValue(ParameterProperty);
                return;
            }

            try
            {

                // A control with no DataContext takes the parameter as its DataContext. A
                // DataContext whose exact type is not CydaLixParameter is replaced by a OneWay
                // binding to the parameter, with validation errors reported.
                if (c.DataContext == null) c.DataContext = par;
                if (c.DataContext.GetType() != typeof(QUARATOR.Collection.Builder.CydaLixParameter))
                {
                    var datacontextBiding = new Binding()
                    { Source = par, Mode = BindingMode.OneWay, ValidatesOnDataErrors = true, NotifyOnValidationError = true };
                    c.SetBinding(Control.DataContextProperty, datacontextBiding);
                }
                // The check box is searched for inside the nearest Grid ancestor in the visual
                // tree. If there is no such Grid, FindName throws, the catch below reports the
                // error, and the control is left partly set up.
                var grid = QUARATOR.View.Core.Helper.FindVisualParent<System.Windows.Controls.Grid>(c) as System.Windows.Controls.Grid;

                CheckBox check = null;
                // For a valid name N, the lookup tries N_check first and then NCheck.
                check = grid.FindName(QUARATOR.Common.CommonExt.GetValidName(par.Name) + "_check") as CheckBox;
                if (check == null)
                {
                    check = grid.FindName(QUARATOR.Common.CommonExt.GetValidName(par.Name) + "Check") as CheckBox;
                }
                if (check != null)
                {
                    // The binding is TwoWay, so ticking the box switches the parameter's IsEnabled
                    // and a change to IsEnabled updates the box.
                    var isEnabledPropertyBinding = new Binding() { Mode = BindingMode.TwoWay, Path = new PropertyPath("IsEnabled"), Source = par };
              
                    check.SetBinding(CheckBox.IsCheckedProperty, isEnabledPropertyBinding);
                }
                // Runs last. An unsupported control type throws here, after the DataContext and
                // check-box bindings are already in place.
                SetControlStyle(c, par);
            }
            catch (Exception ex)
            {
                QUARATOR.Common.REnvironment.Current.ShowExceptionMessage(ex);
                QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(ex);
                // Besides showing and logging the error, the control's background is set to the
                // disabledBrush resource as a visible marker.
                c.Background= c.FindResource("disabledBrush") as System.Windows.Media.Brush;
            }
        }

        /// <summary>
        /// Picks a style from RFilterDictionary by control type. An REnumFlagView keeps its own
        /// style, and any type not listed throws, which OnParameterChanged catches.
        /// </summary>
        static void SetControlStyle(FrameworkElement dependencyObject, QUARATOR.Collection.Builder.CydaLixParameter parameter)
        {

            if (dependencyObject is TextBox)
            {
                Style s;
                // Every TextBox lands in this branch. RNumberTextBox gets the number style and all
                // other text boxes get the plain one.
                if (dependencyObject is RNumberTextBox)
                {
                    s = PresentationCore.RFilterDictionary.Dictionary["ParamNumberTextBoxStyle"] as System.Windows.Style;
                }
                else
                    s = PresentationCore.RFilterDictionary.Dictionary["ParamTextBoxStyle"] as System.Windows.Style;
                (dependencyObject as TextBox).Style = s;
            }
            else if (dependencyObject is ListBox)
            {
                Style sl = PresentationCore.RFilterDictionary.Dictionary["ParamListBoxStyle"] as System.Windows.Style;
                    (dependencyObject as ListBox).Style = sl;
            }
            else if (dependencyObject is ComboBox)
            {
                Style cs;
                // RComboBox gets ParamRCompboBoxStyle and any other ComboBox gets
                // ParamCompboBoxStyle.
                if (dependencyObject is RComboBox)
                {
                    cs = PresentationCore.RFilterDictionary.Dictionary["ParamRCompboBoxStyle"] as System.Windows.Style;
                }
                else
                    cs  = PresentationCore.RFilterDictionary.Dictionary["ParamCompboBoxStyle"] as System.Windows.Style;

                    (dependencyObject as ComboBox).Style = cs;
            }
            else if (dependencyObject is DatePicker)
            {
                // DatePicker and RDatePicker both use ParamDatePickerStyle.
                Style cs=PresentationCore.RFilterDictionary.Dictionary["ParamDatePickerStyle"] as System.Windows.Style;
                    (dependencyObject as DatePicker).Style = cs;
            }
            else if (dependencyObject is RDatePicker)
            {
                Style cs = PresentationCore.RFilterDictionary.Dictionary["ParamDatePickerStyle"] as System.Windows.Style;
                (dependencyObject as RDatePicker).Style = cs;
            }
            else if (dependencyObject is QUARATOR.View.Core.REnumFlagView)
            {
            }
            else throw new Exception("Параметер Адаптер не работает с контролом типа " + dependencyObject.GetType().Name);
        }


        /// <summary>
        /// Runs the fill-started and filled handlers one after the other, with the collection as
        /// sender. Linked controls go through the disable-then-reload cycle without the collection
        /// actually being filled. A null collection is ignored.
        /// </summary>
        static void ImmitateFill(QUARATOR.Collection.CYDALIXCollection SQLCollection)
        {
            if (SQLCollection == null)
                return;
            SQLCollection_CollectionFillStarted(SQLCollection, EventArgs.Empty);
            SQLCollection_CollectionFilled(SQLCollection, EventArgs.Empty);
        }
        /// <summary>
        /// Removes each handler before adding it, so calling this more than once on a standard
        /// event leaves one subscription of each handler, not several.
        /// </summary>
        static void RegistrEvents(QUARATOR.Collection.CYDALIXCollection SQLCollection)
        {
            if (SQLCollection == null) return;
            SQLCollection.CollectionFillStarted -= SQLCollection_CollectionFillStarted;
            SQLCollection.CollectionFilled -= SQLCollection_CollectionFilled;
            SQLCollection.CollectionFillStarted += SQLCollection_CollectionFillStarted;
            SQLCollection.CollectionFilled += SQLCollection_CollectionFilled;
        }

        /// <summary>
        /// Sets a control's starting value from the parameter and wires its handlers. Handlers are
        /// detached first so the same handler is not added twice. Whether a handler is attached
        /// before or after the value is set decides whether that first assignment is written back
        /// into the parameter.
        /// </summary>
        static void PreSetControl(DependencyObject dependencyObject, QUARATOR.Collection.Builder.CydaLixParameter param)
        {
            if (dependencyObject is TextBox)
            {
                (dependencyObject as TextBox).TextChanged -= textBox_TextChanged;

                (dependencyObject as TextBox).LostFocus -= Control_LostFocus;
                (dependencyObject as TextBox).TextChanged += textBox_TextChanged;
                (dependencyObject as TextBox).LostFocus += Control_LostFocus;
                var maskBox = dependencyObject as RMaskedTextBox;
                // The mask is copied from the parameter before the text is set, so the text is
                // entered against the right mask.
                if (maskBox != null)
                {
                    maskBox.Mask = param.Mask;
                }
                // The handlers are already attached at this point, so setting Text fires
                // textBox_TextChanged. That handler immediately writes the text back into the
                // parameter's Values.
                if (param.Values.Count > 0)
                {
                    (dependencyObject as TextBox).Text = (param.Values).ToString();
                }
            }
            else if (dependencyObject is ListBox)
            {
                (dependencyObject as ListBox).SelectionChanged -= _SelectionChanged;

                (dependencyObject as ListBox).LostFocus -= Control_LostFocus;
                (dependencyObject as ListBox).SelectionChanged += _SelectionChanged;

                (dependencyObject as ListBox).LostFocus += Control_LostFocus;
                var i = (dependencyObject as ListBox).ItemsSource;
            }
            else if (dependencyObject is DataGrid)
            {
                (dependencyObject as DataGrid).SelectionChanged -= _SelectionChanged;
                (dependencyObject as DataGrid).LostFocus -= Control_LostFocus;          
            }
            else if (dependencyObject is ComboBox)
            {
                (dependencyObject as ComboBox).SelectionChanged -= _SelectionChanged;
                (dependencyObject as ComboBox).LostFocus -= Control_LostFocus;          
            }
            else if (dependencyObject is DatePicker)
            {
                (dependencyObject as DatePicker).SelectedDateChanged -= _SelectionChanged;
                (dependencyObject as DatePicker).LostFocus -= Control_LostFocus;
                DateTime? dt;
                // The date is applied before the handlers are attached, so this first assignment
                // is not written back. IsChecked becomes true only if the conversion succeeds.
                if (param.Values.Count > 0)
                {
                    try
                    {
                        dt = Convert.ToDateTime(param.Values[0]);
                        (dependencyObject as DatePicker).SelectedDate = dt;
                        SetIsChecked(dependencyObject as DatePicker, true);
                    }
                    catch { QUARATOR.Common.REnvironment.Current.Protocol.PutDebugMessage("Ошибка установки параметра \"" + param.Values[0] + "\" тип= DateTime"); }
                }
                (dependencyObject as DatePicker).SelectedDateChanged += _SelectionChanged;
                (dependencyObject as DatePicker).LostFocus += Control_LostFocus;

            }
            else if (dependencyObject is QUARATOR.View.Core.REnumFlagView)
            {
                var v = dependencyObject as QUARATOR.View.Core.REnumFlagView;
                v.LostFocus -= Control_LostFocus;
                v.ValueChangedEvent -= FlagView_ValueChangedEvent;
                v.LostFocus += Control_LostFocus;
                v.ValueChangedEvent += FlagView_ValueChangedEvent;
                // The first value is read as an Int64 flag mask. An empty Values collection resets
                // the view to 0, and because the handler is already attached, that change runs
                // FlagView_ValueChangedEvent, which clears the parameter.
                if (param.Values.Count > 0)
                {
                    try
                    {
                        long vall = Convert.ToInt64(param.Values[0]);
                        v.Value = vall;
                    }
                    catch { QUARATOR.Common.REnvironment.Current.Protocol.PutDebugMessage("Ошибка установки параметра \"" + param.Values[0] + "\" тип= REnum"); }

                }
                else
                {
                    v.Value = 0;
                }
            }
            else throw new Exception("Параметер Адаптер не работает с контролом типа " + dependencyObject.GetType().Name);
        }



        /// <summary>
        /// Runs when a collection starts filling. Every control linked to that collection is
        /// disabled and has its selection handler detached, so selection changes made while the
        /// items are replaced are not written into the parameter.
        /// </summary>
        static void SQLCollection_CollectionFillStarted(object sender, EventArgs e)
        {
            #region DisposeWhatAlive
            // The matching links are copied while the lock is held, and the control work is done
            // after the lock is released. The lock is therefore never held while Dispatcher.Invoke
            // waits on the UI thread.
            List<QUARATOR.Common.RLink> AliveLinks = new List<QUARATOR.Common.RLink>();
            lock (ControlCollectionLinkCollecton)
                foreach (var item in ControlCollectionLinkCollecton)
                {
                    if (item.DataWeakReference.IsAlive && item.DataWeakReference.Target.Equals(sender))
                    {
                        AliveLinks.Add(new QUARATOR.Common.RLink(item));
                    }
                }

            #endregion
            foreach (var item in AliveLinks)
            {
                bool al = item.IsAlive;
                if (item.Data.Equals(sender))
                {
                    if (item.Context is ListBox)
                    {


                        (item.Context as ListBox).Dispatcher.Invoke(
                           System.Windows.Threading.DispatcherPriority.Normal,
                           (System.Threading.ThreadStart)delegate ()
                           {
                               (item.Context as ListBox).IsEnabled = false;
                               (item.Context as ListBox).SelectionChanged -= _SelectionChanged;

                               (item.Context as ListBox).LostFocus -= Control_LostFocus;
                           });
                    }
                    if (item.Context is DataGrid)
                    {


                        (item.Context as DataGrid).Dispatcher.Invoke(
                           System.Windows.Threading.DispatcherPriority.Normal,
                           (System.Threading.ThreadStart)delegate ()
                           {
                               (item.Context as DataGrid).IsEnabled = false;
                               (item.Context as DataGrid).SelectionChanged -= _SelectionChanged;

                               (item.Context as DataGrid).LostFocus -= Control_LostFocus;
                           });
                    }
                    // A ComboBox loses only its SelectionChanged handler. Its LostFocus handler
                    // stays attached.
                    if (item.Context is ComboBox)
                    {


                        (item.Context as ComboBox).Dispatcher.Invoke(
                           System.Windows.Threading.DispatcherPriority.Normal,
                           (System.Threading.ThreadStart)delegate ()
                           {
                               (item.Context as ComboBox).IsEnabled = false;
                               (item.Context as ComboBox).SelectionChanged -= _SelectionChanged;
                           });
                    }
                }
            }

        }
        /// <summary>
        /// Runs when a collection has been filled. For each control linked to it, on that control's
        /// dispatcher, this sets the items source to the collection's default view, restores the
        /// selection from the parameter, sets IsChecked, notifies the view model, binds IsEnabled,
        /// and then attaches the handlers again.
        /// </summary>
        static void SQLCollection_CollectionFilled(object sender, EventArgs e)
        {

            #region DisposeWhatAlive
            List<QUARATOR.Common.RLink> AliveLinks = new List<QUARATOR.Common.RLink>();
            lock (ControlCollectionLinkCollecton)
                foreach (var item in ControlCollectionLinkCollecton)
                {
                    if (item.DataWeakReference.IsAlive && item.DataWeakReference.Target.Equals(sender))
                    {
                        AliveLinks.Add(new QUARATOR.Common.RLink(item));
                    }
                }

            #endregion
            foreach (var item in AliveLinks)
            {
                if (item.Data.Equals(sender))
                {
                    if (item.Context is ListBox)
                    {


                        (item.Context as ListBox).Dispatcher.Invoke(
                           System.Windows.Threading.DispatcherPriority.Normal,
                           (System.Threading.ThreadStart)delegate ()
                           {

                               // Any exception inside this delegate is caught and discarded. The
                               // ListBox then stays in whatever state it had reached.
                               try
                               {

                                   (item.Context as ListBox).IsEnabled = true;
                                   (item.Context as ListBox).ItemsSource = System.Windows.Data.CollectionViewSource.GetDefaultView(item.Data as QUARATOR.Collection.CYDALIXCollection);
                                   var param = GetParameter(item.Context as System.Windows.FrameworkElement);

                                   if (param != null)
                                   {


                                       var rl = (item.Context as ListBox) as RListBox;
                                       if (rl != null)
                                       {
                                           // The RListBox gets a clone of Values, so its selected
                                           // values are a separate list from the parameter's own
                                           // collection.
                                           rl.SelectedValues = param.Values.Clone() as IList;
                                           rl.SetSelectedItems();
                                       }

                                       // A ListBox counts as checked only when the parameter has
                                       // at least one value.
                                       SetIsChecked(item.Context as DependencyObject, param.Values.Count > 0);
                                       SendPatameterChanged(item.Context as DependencyObject, param);

                                       // The binding has a bool as its Source and no Path, so
                                       // IsEnabled takes the value of !ReadOnly as it was at this
                                       // moment. Later changes to ReadOnly do not reach it.
                                       var isEnabledPropertyBinding = new Binding()
                                       {
                                           Mode = BindingMode.OneWay,
                                           Source = !param.ReadOnly
                                       };
                                       (item.Context as ListBox).SetBinding(ListBox.IsEnabledProperty, isEnabledPropertyBinding);
                                   }
                                   (item.Context as ListBox).SelectionChanged += _SelectionChanged;
                                   (item.Context as ListBox).LostFocus += Control_LostFocus;
                               }
                               catch (Exception ee)
                               {
                               }
                           });
                    }
                    else
                    {
                        if (item.Context is ComboBox)
                        {
                            (item.Context as ComboBox).Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                (System.Threading.ThreadStart)delegate ()
                                {
                                    try
                                    {
                                        var param = GetParameter(item.Context as System.Windows.FrameworkElement);

                                        (item.Context as ComboBox).ItemsSource = System.Windows.Data.CollectionViewSource.GetDefaultView(item.Data);
                                        // A missing parameter or an empty Values collection clears
                                        // the combo box selection. Otherwise the first value is
                                        // selected.
                                        if (param != null && param.Values.Count > 0)
                                        {
                                            (item.Context as ComboBox).SelectedValue = param.Values[0];
                                        }
                                        else
                                        {
                                            (item.Context as ComboBox).SelectedValue = null;
                                        }
                                        // The ComboBox path attaches only SelectionChanged again,
                                        // not LostFocus.
                                        SetIsChecked(item.Context as DependencyObject, param != null && param.Values.Count > 0);
                                        if (param != null)
                                        {
                                            SendPatameterChanged(item.Context as DependencyObject, param);

                                            var isEnabledPropertyBinding = new Binding()
                                            {
                                                Mode = BindingMode.OneWay,
                                                Source = !param.ReadOnly
                                            };

                                            (item.Context as ComboBox).SetBinding(ComboBox.IsEnabledProperty, isEnabledPropertyBinding);
                                        }
                                        (item.Context as ComboBox).SelectionChanged += _SelectionChanged;
                                    }
                                    catch (Exception ee)
                                    {
                                    }
                                });
                        }
                        else if (item.Context is DataGrid)
                        {
                            (item.Context as DataGrid).Dispatcher.Invoke(
                                  System.Windows.Threading.DispatcherPriority.Normal,
                                  (System.Threading.ThreadStart)delegate ()
                                  {
                                      try
                                      {
                                          var param = GetParameter(item.Context as System.Windows.FrameworkElement);
                                          (item.Context as DataGrid).ItemsSource = System.Windows.Data.CollectionViewSource.GetDefaultView(item.Data);
                                          // Unlike the other branches, this path does not check
                                          // the parameter for null, and it always sets IsChecked
                                          // to true, whatever the number of values.
                                          if (param.Values.Count > 0)
                                          {
                                              (item.Context as DataGrid).SelectedValue = param.Values[0];
                                          }
                                          else
                                          {
                                              (item.Context as DataGrid).SelectedValue = null;
                                          }
                                          SetIsChecked(item.Context as DataGrid, true);
                                          SendPatameterChanged(item.Context as DependencyObject, param);

                                          var isEnabledPropertyBinding = new Binding()
                                          {
                                              Mode = BindingMode.OneWay,
                                              Source = !param.ReadOnly
                                          };

                                          (item.Context as DataGrid).SetBinding(DataGrid.IsEnabledProperty, isEnabledPropertyBinding);

                                          (item.Context as DataGrid).SelectionChanged += _SelectionChanged;
                                          (item.Context as DataGrid).LostFocus += Control_LostFocus;
                                      }
                                      catch (Exception ee)
                                      {
                                      }
                                  });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs the collection's count, then acts only on links whose data target equals the sender
        /// and whose Context also equals the sender and is a ListBox. For those, it binds IsEnabled
        /// to the parameter's !ReadOnly.
        /// </summary>
        static void SetLictBoxBinding(object sender, EventArgs e)
        {
            QUARATOR.Common.REnvironment.Current.Protocol.PutDebugMessage("sh RParameterAdapter SQLCollection_CollectionFilled() Коллекция заполнена, всего " + (sender as QUARATOR.Collection.CYDALIXCollection).Count + "  Начали поиск в коллекции");
            List<QUARATOR.Common.RLink> AliveLinks = new List<QUARATOR.Common.RLink>();
            lock (ControlCollectionLinkCollecton)
                foreach (var item in ControlCollectionLinkCollecton)
                {
                    if (item.DataWeakReference.IsAlive && item.DataWeakReference.Target.Equals(sender))
                    {
                        AliveLinks.Add(new QUARATOR.Common.RLink(item));
                    }
                }

            foreach (var Link in AliveLinks)
            {
                if (Link.Context.Equals(sender))
                {
                    if (Link.Context is ListBox)
                    {

                        (Link.Context as ListBox).Dispatcher.Invoke(
                           System.Windows.Threading.DispatcherPriority.Normal,
                           (System.Threading.ThreadStart)delegate ()
                           {
                               try
                               {
                                   var param = GetParameter(Link.Context as System.Windows.FrameworkElement);
                                   var isEnabledPropertyBinding = new Binding()
                                   {
                                       Mode = BindingMode.OneWay,
                                       Source = !param.ReadOnly
                                   };
                                   (Link.Context as ListBox).SetBinding(ListBox.IsEnabledProperty, isEnabledPropertyBinding);

                               }
                               catch (Exception ee)
                               {
                               }
                           });
                    }
                }
            }
        }

        static void _SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetValues(sender);
        }
        /// <summary>
        /// An enabled control always counts as checked. A disabled control keeps its stored
        /// IsChecked, so a selection change while it is disabled does not switch the parameter on.
        /// The values are written before the view model is notified, so the notification sees the
        /// new values.
        /// </summary>
        private static void SetValues(object sender)
        {
            var c = sender as Control;
            QUARATOR.Collection.Builder.CydaLixParameter par = GetParameter(c);
            if (par == null) return;
            var IsChecked = true;
            if (!c.IsEnabled)
            {
                IsChecked = GetIsChecked(c);
            }
            SetValueCollection(c, par, IsChecked);
            SendPatameterChanged(c, par);
            SetIsChecked(sender as System.Windows.DependencyObject, IsChecked);
        }

        static void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txt = sender as TextBox;
            var maskedTb = txt as RMaskedTextBox;
            var par = GetParameter(txt);
            // Empty text, or a masked box whose rMask is null or not yet correct, marks the
            // parameter unchecked and clears its values. For example, a partly typed mask clears
            // Values until the mask is complete.
            if (txt.Text.Length == 0 || (maskedTb != null && (maskedTb.rMask == null || !maskedTb.rMask.IsCorrect)))
            {

                SetIsChecked(txt, false);
                SetValueCollection(txt, par, false);
            }
            else
            {
                SetIsChecked(txt, true);
                SetValueCollection(txt, par, true);
            }
        }
        /// <summary>
        /// Applies the control's current value again using the stored IsChecked. A control that is
        /// unchecked therefore clears the parameter's values again when it loses focus.
        /// </summary>
        static void Control_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = sender as Control;
            var par = GetParameter(txt);
            if (par != null)
                SetValueCollection(txt, par, GetIsChecked(txt));
        }

        static void FlagView_ValueChangedEvent(object sender, EventArgs e)
        {
            var c = sender as QUARATOR.View.Core.REnumFlagView;
            QUARATOR.Collection.Builder.CydaLixParameter par = QUARATOR.Controls.Xaml.EditParameter.RParameterAdapter.GetParameter(c);
            // A flag value of 0 means nothing is selected. For example, a value of 5 marks the
            // control checked and sets Values to the single decimal 5, through
            // SetValueCollecionFromNumber.
            if (Convert.ToInt64(c.Value) == 0)
            {
                QUARATOR.Controls.Xaml.EditParameter.RParameterAdapter.SetIsChecked(c, false);
                SetValueCollection(c, par, false);
            }
            else
            {
                QUARATOR.Controls.Xaml.EditParameter.RParameterAdapter.SetIsChecked(c, true);
                QUARATOR.Controls.Xaml.EditParameter.RParameterAdapter.SetValueCollection(c, par, true);
            }

        }

     

        /// <summary>
        /// Writes the value of the control into the parameter by the kind of control: the text of a
        /// text box, the selected items of a list or grid, the selected value of a combo box, the
        /// date of a date picker, the flags of a flag view.
        /// </summary>
        public static void SetValueCollection(DependencyObject control, QUARATOR.Collection.Builder.CydaLixParameter par, bool IsChecked)
        {
            // The checks run in the order shown, and a control of any other type changes nothing.
            // A DatePicker with no date passes a null, which SetValueCollectionFromObject treats
            // as "clear".
            if (control is TextBox)
                SetValueCollecionFromText((control as TextBox).Text, par, IsChecked);
            else if (control is ListBox)
                SetValueCollecionFromIList((control as ListBox).SelectedItems, par, IsChecked);
            else if (control is DataGrid)
                SetValueCollecionFromIList((control as DataGrid).SelectedItems, par, IsChecked);
            else if (control is ComboBox)
                SetValueCollectionFromObject((control as ComboBox).SelectedValue, par, IsChecked);
            else if (control is DatePicker)
                SetValueCollectionFromObject((control as DatePicker).SelectedDate, par, IsChecked);
            else if (control is QUARATOR.View.Core.REnumFlagView)
                SetValueCollecionFromNumber(Convert.ToDecimal((control as QUARATOR.View.Core.REnumFlagView).Value), par, IsChecked);
        }

        private static void SetValueCollecionFromText(string text, QUARATOR.Collection.Builder.CydaLixParameter par, bool IsChecked)
        {
            // Clearing and adding are bracketed by BeginInit and EndInit(true) as one update. The
            // unchecked path clears without that bracket.
            if (IsChecked)
            {
                par.Values.BeginInit();
                par.Values.Clear();
                // A String parameter stores the raw text as a single value. Any other type builds
                // an RValueCollection from the text and the parameter type, and all of its values
                // are added.
                if (par.ParameterType == QUARATOR.Business.TypeManager.RPrimitiveTypes.String)
                {
                    par.Values.Add(text);
                }
                else
                {
                    QUARATOR.Collection.Builder.RValueCollection valColl = new QUARATOR.Collection.Builder.RValueCollection(text, par.ParameterType);
                    par.Values.AddRange(valColl);
                }
                par.Values.EndInit(true);
            }
            else
            {
              par.Values.Clear();
            }
        }
        private static void SetValueCollecionFromNumber(decimal? x, QUARATOR.Collection.Builder.CydaLixParameter par, bool IsChecked)
        {
            if (IsChecked)
            {
                par.Values.BeginInit();
                par.Values.Clear();
                // A single decimal value replaces whatever was there, even when it is the same
                // number.
                par.Values.Add(x);
                par.Values.EndInit(true);
            }
            else
            {
             par.Values.Clear();
            }
        }

        /// <summary>
        /// Returns true when the selection already matches Values, in which case nothing is
        /// written. Returns false when Values was rewritten or cleared.
        /// </summary>
        private static bool SetValueCollecionFromIList(ICollection Items, QUARATOR.Collection.Builder.CydaLixParameter par, bool IsChecked)
        {
            bool ff = true;
            if (IsChecked)
            {
                // When the control is checked, an empty selection becomes a single null value. For
                // example, with Values [1] and nothing selected, Items becomes [null], the
                // comparison finds 1 and null different, and Values is rewritten to [null].
                if (Items.Count == 0)
                    Items = new List<object>(1) { null };
                if (par.Values.Count == Items.Count)
                {
                    int i = 0;
                    foreach (var item in Items)
                    {
                        var ii = par.Values[i];
                        // Two entries are equal when both are null or when the stored value Equals
                        // the selected item. For example, Values [1,2] with selection [1,2] leaves
                        // ff true and skips the write.
                        if ((ii != null || item != null) && (ii == null || !ii.Equals(item)))
                        { ff = false; break; }
                        i++;
                    }
                }
                else ff = false;
                if (!ff)
                {
                    par.Values.BeginInit();
                    par.Values.Clear();
                    try
                    {
                        try
                        {
                            foreach (var item in Items)
                            {
                                par.Values.Add(item);
                            }
                        }
                        catch(Exception e)
                        {
                            // A failure while adding items is shown in a message box. The finally
                            // block still calls EndInit, so the update bracket is always closed.
                            System.Windows.MessageBox.Show("Err\n" + e.ToString());
                        }
                    }
                    finally
                    {
                        par.Values.EndInit(true);
                    }
                }
                return ff;
            }
            else
                par.Values.Clear();
            return false;
        }

        private static void SetValueCollectionFromObject(object param, QUARATOR.Collection.Builder.CydaLixParameter par, bool IsChecked)
        {
            // A value is written only when Values is empty or holds exactly one different value.
            // When Values holds two or more entries, nothing is written. For example, a Decimal
            // parameter with Values [3] and a selected 3.0m compares equal and is left alone.
            if (IsChecked && param != null)
            {


                switch (par.ParameterType)
                {
                    case QUARATOR.Business.TypeManager.RPrimitiveTypes.Decimal:
                        decimal d = Convert.ToDecimal(param);
                        if ((par.Values.Count == 0) || (par.Values.Count == 1 && Convert.ToDecimal(par.Values[0]) != Convert.ToDecimal(d)))
                        {
                            par.Values.SetOneValue(d);
                        }
                        break;
                    case QUARATOR.Business.TypeManager.RPrimitiveTypes.String:
                        // Strings are compared through ToString on both the stored value and the
                        // new one.
                        if ((par.Values.Count == 0) || (par.Values.Count == 1 && par.Values[0].ToString() != param.ToString()))
                        {
                            par.Values.SetOneValue(param.ToString());
                        }
                        break;
                    case QUARATOR.Business.TypeManager.RPrimitiveTypes.Date:
                        DateTime dt = Convert.ToDateTime(param);
                        if ((par.Values.Count == 0) || (par.Values.Count == 1 && Convert.ToDateTime(par.Values[0]) != Convert.ToDateTime(dt)))
                        {
                            par.Values.SetOneValue(dt);
                        }
                        break;
                    // A ParameterType other than Decimal, String or Date leaves Values untouched.
                    default:
                        break;
                }
            }
            else
            {
                // An unchecked control or a null selection clears the values, but only when there
                // is something to clear.
                if (par.Values.Count > 0)
                    par.Values.Clear();
            }
        }


        /// <summary>
        /// Removes every link whose IsAlive is false. The dead links are collected first and
        /// removed afterwards, because removing from a List during its foreach would throw
        /// InvalidOperationException.
        /// </summary>
        public static void RemoveOldLinks()
        {
            List<QUARATOR.Common.RWeakLink> Temp = new List<QUARATOR.Common.RWeakLink>(0);
            foreach (var item in ControlCollectionLinkCollecton)
            {
                if (!item.IsAlive)
                {
                    Temp.Add(item);
                }
            }
            foreach (var deadLink in Temp)
            {
                ControlCollectionLinkCollecton.Remove(deadLink);
            }
        }

    }
}
