/*
 * A WPF validation rule that accepts a value when SourceCollection contains it, using default
 * equality. It also accepts a value whose runtime type name contains "ObservableCollection"
 * whenever SourceCollection is empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace Alrano.CanCom.Output.ValidationRules
{
    public class DropValidationRule : ValidationRule
	{
        private ObservableCollection<Object> sourceCollection = new ObservableCollection<object>();

        public DropValidationRule()
        {
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A null value passes only if the collection itself holds null.
            bool validationResult = this.SourceCollection.Contains(value);

            //if value is an ObservableCollection && SourceCollection is empty ==> always valid
            if (value != null && value.GetType().Name.Contains("ObservableCollection") && SourceCollection.Count == 0) validationResult = true;

            // No error content is supplied, so a failing result carries no message.
            return new ValidationResult(validationResult, null);
        }

        public ObservableCollection<object> SourceCollection
        {
            get { return sourceCollection; }
            set { sourceCollection = value; }
        }
	
	}
}
