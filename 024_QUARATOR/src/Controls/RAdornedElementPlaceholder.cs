/*
 * Keeps a validation error adorner tied to its adorned element and routes the element's tooltip
 * through the placeholder. A static constructor uses reflection to fetch the placeholder's
 * non-public TemplatedAdorner property and the non-public static ValidationAdornerProperty of
 * Validation. On initialization the placeholder subscribes to the element's visibility changes and
 * validation errors and swaps the element's ToolTip binding for one pointing at the placeholder.
 * When the last error is removed, or the element shows a different validation adorner,
 * DetachAdornedElement unsubscribes and restores the saved tooltip binding. When the element
 * becomes visible again, the hidden adorner is re-added to the adorner layer.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Reflection;

namespace QUARATOR.Controls
{
    using Validation = System.Windows.Controls.Validation;
    /// <summary>
    /// Расширяем класс AdornedElementPlaceholder из дерева валидации
    /// </summary>
    public class RAdornedElementPlaceholder : AdornedElementPlaceholder
    {
        //Свойство шаблонного адорнера заполнителя
        private static PropertyInfo m_TemplatedAdornerPropertyInfo;
        //Свойство поясняющего адорнера
        private static DependencyProperty m_ValidationAdornerProperty;
        //Свойство подсказки исходного объекта
        private Binding m_SaveBinding;

        //Статическая иннициализация
        static RAdornedElementPlaceholder()
        {
            Type _ourType = typeof(AdornedElementPlaceholder);
            m_TemplatedAdornerPropertyInfo = _ourType.GetProperty("TemplatedAdorner", 
                BindingFlags.NonPublic | BindingFlags.Instance);

            _ourType = typeof(Validation);
            FieldInfo _fi = _ourType.GetField("ValidationAdornerProperty", 
                BindingFlags.Static | BindingFlags.NonPublic);
            // The field is static, so GetValue takes null as the instance and yields the
            // DependencyProperty on which Validation stores the element's current error adorner.
            m_ValidationAdornerProperty = (DependencyProperty)_fi.GetValue(null);
        }
        
        /// <summary>
        /// Событие подключения к элементу
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            //Подключаем обработчик скрытия подключенного элемента для
            // рассоединения от него AdornedElementPlaceholder
            UIElement _element = this.AdornedElement;
            if (_element != null)
            {
                // These subscriptions are removed only in DetachAdornedElement, so until then the
                // element keeps a reference to this placeholder through both handlers.
                _element.IsVisibleChanged += 
                    new DependencyPropertyChangedEventHandler(AdornedElement_IsVisibleChanged);
                Validation.AddErrorHandler(_element, new EventHandler<ValidationErrorEventArgs>(ValidationEventHandler));
            }
            //Перепривязка подсказки
            FrameworkElement _frameworkElement = this.AdornedElement as FrameworkElement;
            // The binding saved here is put back on detach; if none was set, the tooltip binding
            // is cleared instead.
            if (_frameworkElement != null)
            {
                //Сохраняем оригинальную привязку для поля подсказки.
                m_SaveBinding = BindingOperations.GetBinding(_frameworkElement, FrameworkElement.ToolTipProperty);
                //Создаем новую привязку для работы подсказки
                Binding _binding = new Binding("ToolTip") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                // With the placeholder as source and path ToolTip, the element shows whatever
                // tooltip the error template gives the placeholder.
                _binding.Source = this;
                //Устанавливаем подсказку
                _frameworkElement.SetBinding(FrameworkElement.ToolTipProperty, _binding);
            }

            //Вытаскиваем рисунок оформления ошибки
            // и устанавливаем непроваливание в элемент, если
            // вдруг он наложится на что-то
            Adorner _adorner = (Adorner)m_TemplatedAdornerPropertyInfo.GetValue(this, null);
            if (_adorner != null && _element != null)
            {
                try
                {
                    // Any NullReferenceException from enabling clipping is caught, so
                    // initialization still completes.
                    _adorner.IsClipEnabled = true;
                }
                catch (NullReferenceException) {}
            }
        }

        /// <summary>
        /// События обработки атрибута ошибки
        /// </summary>
        private void ValidationEventHandler(object src, ValidationErrorEventArgs args)
        {
            //Блок, расцепляющий работу AdornedElementPlaceholder
            if (args.Action == ValidationErrorEventAction.Removed)
            {
                DependencyObject _obj = src as DependencyObject;
                // Removed fires once per error, so the error list is checked and detaching happens
                // only after the last error is gone; a null list is treated the same as an empty
                // one.
                ReadOnlyObservableCollection<ValidationError> _errorsColl = Validation.GetErrors(_obj);
                if (_errorsColl == null || _errorsColl.Count == 0)
                {
                    DetachAdornedElement();                    
                }
            }
        }

        /// <summary>
        /// Рассоединить AdornedElementPlaceholder
        /// </summary>
        private void DetachAdornedElement()
        {
            // The handlers are removed with new delegate instances; this matches the ones added
            // because delegates compare equal by target and method.
            this.AdornedElement.IsVisibleChanged -= 
                new DependencyPropertyChangedEventHandler(AdornedElement_IsVisibleChanged);
            Validation.RemoveErrorHandler(this.AdornedElement, new EventHandler<ValidationErrorEventArgs>(ValidationEventHandler));
            //Возвращаем старую привязку подсказки
            if (m_SaveBinding != null)
            {
                BindingOperations.SetBinding(this.AdornedElement, FrameworkElement.ToolTipProperty, m_SaveBinding);
                m_SaveBinding = null;
            }
            else
            {
                BindingOperations.ClearBinding(this.AdornedElement, FrameworkElement.ToolTipProperty);
            }
        }

        /// <summary>
        /// Восстанавливаем отображение адорнера вместо элемента
        /// </summary>
        private void AdornedElement_IsVisibleChanged(
            object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to visible needs work, and only while the templated adorner is
            // itself hidden.
            if (this.AdornedElement.IsVisible)
            {
                Adorner _adorner = (Adorner)m_TemplatedAdornerPropertyInfo.GetValue(this, null);
                if (_adorner != null && !_adorner.IsVisible)
                {
                    Adorner _valueAdorner = (Adorner)AdornedElement.GetValue(m_ValidationAdornerProperty);
                    // A match means this placeholder's adorner is still the element's current
                    // error adorner, so it is worth restoring.
                    if (_valueAdorner == _adorner)
                    {
                        AdornerLayer _layer = AdornerLayer.GetAdornerLayer(_adorner.AdornedElement);
                        if (_layer != null)
                        {
                            DependencyObject _parent =
                                System.Windows.Media.VisualTreeHelper.GetParent(_adorner);
                            // A null visual parent shows the adorner has left the layer; adding it
                            // only in that case avoids adding a visual that already has a parent.
                            if (_parent == null)
                            {
                                _layer.Add(_adorner);
                            }
                        }
                    }
                    else
                    {
                        // The element now holds another adorner or none, so this placeholder is
                        // stale and releases its handlers and tooltip binding.
                        DetachAdornedElement();
                    }
                }
            }
        }
    }
}
