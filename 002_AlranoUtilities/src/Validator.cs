using System;
using System.Windows;
using System.Windows.Controls;

namespace Alrano.Utilities
{
    // This class allows a DependencyObject to track whether it has any 
    // elements in an error state within a specified subtree.  
    // To validate an object:
    // <DataTemplate DataType="{x:Type app:Customer}">      &lt;StackPanel local:Validator.IsEnabled="True" ...&gt;</example>
    public class Validator
    {
        private FrameworkElement elementToValidate;

        // This is a read-only private property is set by the 
        // HasError 
        private static readonly DependencyPropertyKey HasErrorPropertyKey = DependencyProperty.RegisterAttachedReadOnly("HasError", typeof(bool),
            typeof(Validator), new FrameworkPropertyMetadata(false));

        // Dependency property identifier for Validator.HasError
        public static readonly DependencyProperty HasErrorProperty = HasErrorPropertyKey.DependencyProperty; 
            
        // Dependency property identifier for Validator.IsEnabled
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool),
            typeof(Validator), new FrameworkPropertyMetadata(false, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    FrameworkElement element = sender as FrameworkElement;

                    if ((bool)e.NewValue)
                    {
                        // Clients of the Validator class may access HasError property
                        // by setting Validator.IsEnabled, a Validator instance is created for the sender element
                        Validator validator = new Validator(element);
                        // The handler is attached first, then the instance is stored so the same
                        // Validator can be found to detach it later.
                        validator.AttachToElement();
                        element.SetValue(Validator.ValidatorProperty, validator);
                    }
                    else if (element.ReadLocalValue(Validator.ValidatorProperty) != DependencyProperty.UnsetValue)
                    {
                        // Validator.IsEnabled was set back to false or cleared so detach the Validator
                        Validator validator = element.GetValue(Validator.ValidatorProperty) as Validator;

                        // GetValue can return null here, so detach only when a Validator is
                        // present.
                        if (validator != null)
                        {
                            validator.DetachFromElement();
                        }
                    }
                }));

        /// <summary>
        /// Private per-element storage for the Validator. NotDataBindable stops a binding from
        /// replacing it.
        /// </summary>
        private static readonly DependencyProperty ValidatorProperty = DependencyProperty.RegisterAttached("Validator",
            typeof(Validator), typeof(Validator), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.NotDataBindable));

        private Validator(FrameworkElement elementToValidate)
        {
            this.elementToValidate = elementToValidate;
        }

        /// <summary>
        /// HasError is read-only from outside. Only Validation_Error sets it, through the private
        /// key.
        /// </summary>
        public static bool GetHasError(DependencyObject obj)
        {
            return (bool)obj.GetValue(Validator.HasErrorProperty);
        }

        public static bool GetIsEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(Validator.IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            element.SetValue(Validator.IsEnabledProperty, value);
        }

        private void AttachToElement()
        {
            // Validation.ErrorEvent is raised only by bindings with NotifyOnValidationError set,
            // so only those feed HasError.
            elementToValidate.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(Validation_Error),
                true); // handledEventsToo = true, just in case the source of the binding error is a UIElement
        }

        private void DetachFromElement()
        {
            // A new delegate to the same static method equals the one added, so removal matches
            // it.
            elementToValidate.RemoveHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(Validation_Error));
        }

        /// <summary>
        /// Static because all state lives on the element. HasError reflects only the element behind
        /// the most recent event, so an error clearing on one element sets false even while another
        /// still fails.
        /// </summary>
        private static void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            DependencyObject originalSource = e.OriginalSource as DependencyObject;

            if ((element != null) && (originalSource != null))
            {
                // update Validator.HasError to the hasError value of the 
                // element that fired this binding error event
                element.SetValue(HasErrorPropertyKey, originalSource.GetValue(Validation.HasErrorProperty));
            }
        }
    }
}
