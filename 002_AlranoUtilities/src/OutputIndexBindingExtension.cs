/*
 * XAML markup extension that builds a two-way binding whose converter is created fresh for each
 * target from IndexConverterType and is given the target element's Tag as its lookup index.
 * Updates reach the source only explicitly: a property-change handler on the target calls
 * UpdateSource each time the target property changes. That handler is removed on Unloaded and
 * attached again on Loaded. ProvideValue returns the value the target property holds once the
 * binding is set.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alrano.Utilities.Converters;

namespace Alrano.Utilities
{
    

    public class OutputIndexBindingExtension : MarkupExtension
    {
        
        public IValueConverter Converter { get; set; }
        public Type IndexConverterType { get; set; }
        public object ConverterParameter { get; set; }
        public string ElementName { get; set; }
        public RelativeSource RelativeSource { get; set; }
        public object Source { get; set; }
        public bool ValidatesOnDataErrors { get; set; }
        public bool ValidatesOnExceptions { get; set; }
        public PropertyPath OutputViewModels { get; set; }
        public string Bitmap { get; set; }

        /// <summary>
        /// Expression from the most recent ProvideValue call; the change handler calls UpdateSource
        /// on it.
        /// </summary>
        private BindingExpressionBase _bindingExpression;

        [TypeConverter(typeof(CultureInfoIetfLanguageTagConverter))]
        public CultureInfo ConverterCulture { get; set; }

        public PropertyPath Path { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            // Without an IProvideValueTarget service, the extension yields null.
            if (target != null)
            {
                DependencyObject d = target.TargetObject as DependencyObject;
                DependencyProperty p = target.TargetProperty as DependencyProperty;

                FrameworkElement fe = d as FrameworkElement;


                // IndexConverterType needs a public parameterless constructor and must produce an
                // IndexLookupConverter, and the target must be a FrameworkElement whose Tag is a
                // string.
                var indexConverter = IndexConverterType.GetConstructor(new Type[] { }).Invoke(null) as IndexLookupConverter;

                indexConverter.LookupIndex = (string)fe.Tag;

                var binding = new Binding();
                binding.Path = Path;
                binding.Converter = indexConverter;
                binding.ConverterCulture = ConverterCulture;
                binding.ConverterParameter = ConverterParameter;
                if (ElementName != null)
                {
                    binding.ElementName = ElementName;
                }

                if (RelativeSource != null)
                {
                    binding.RelativeSource = RelativeSource;
                }

                if (Source != null)
                {
                    binding.Source = Source;
                }

                binding.ValidatesOnDataErrors = ValidatesOnDataErrors;
                binding.ValidatesOnExceptions = ValidatesOnExceptions;

                // With TwoWay mode and an Explicit trigger, edits on the target reach the source
                // only through the UpdateSource call in the change handler.
                binding.Mode = BindingMode.TwoWay;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;

                _bindingExpression = BindingOperations.SetBinding(d, p, binding);

                // register for change notifications
                DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(p, d.GetType());
                dpd.AddValueChanged(d, BindingTarget_TargetPropertyChanged);

                // The descriptor holds the handler strongly, so it is detached while the element is
                // out of the visual tree and attached again when it is loaded.
                fe.Unloaded += (s, e) => dpd.RemoveValueChanged(d, BindingTarget_TargetPropertyChanged);
                // Removing the handler before adding it again stops a double registration when
                // Loaded fires while it is still attached, as on the first load after
                // ProvideValue.
                fe.Loaded += (s, e) =>
                {
                    dpd.RemoveValueChanged(d, BindingTarget_TargetPropertyChanged);
                    dpd.AddValueChanged(d, BindingTarget_TargetPropertyChanged);
                };

                // The value the new binding has just given the property is returned as the
                // extension's result.
                return d.GetValue(p);
            }
            return null;
        }

        private void BindingTarget_TargetPropertyChanged(object sender, EventArgs e)
        {
            // Pushes the target's new value back through the index converter to the source.
            _bindingExpression.UpdateSource();
        }
    }
}
