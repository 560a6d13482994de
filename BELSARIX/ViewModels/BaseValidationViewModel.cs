using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace BELSARIX.ViewModels
{
    /// <summary>
    /// Tracks validation errors per property name so bound controls can show them through
    /// INotifyDataErrorInfo; a property appears in the map only while it has at least one error.
    /// </summary>
    public abstract class BaseValidationViewModel : BaseViewModel, INotifyDataErrorInfo
    {
        private readonly IDictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        protected BaseValidationViewModel()
        {
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public IEnumerable GetErrors(string propertyName)
        {
            // A null or blank name asks for every error on the object, flattened across all
            // properties.
            if (string.IsNullOrWhiteSpace(propertyName))
                return _errors.SelectMany(x => x.Value);

            if (_errors.ContainsKey(propertyName) && _errors[propertyName].Any())
                return _errors[propertyName];

            return Enumerable.Empty<string>();
        }

        public bool HasErrors => _errors?.Any(x => x.Value?.Any() == true) ?? false;

        protected abstract void ValidateAll();

        /// <summary>
        /// propertyName defaults to the calling member, so calling this from a property setter
        /// files the error under that property.
        /// </summary>
        protected void Validate(Func<bool> rule, string error, [CallerMemberName]
        string propertyName = "")
        {
            // A blank name would make this property's errors indistinguishable from the
            // whole-object query in GetErrors.
            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentException(nameof(propertyName));

            // if the rule is clean
            if (rule.Invoke())
            {
                //and there are errors
                if (_errors.ContainsKey(propertyName))
                {
                    //get the list of errors
                    var errorList = _errors[propertyName];

                    //remove the error from the list
                    errorList.Remove(error);

                    //if nothing is left in the list, delete the element
                    if (!errorList.Any())
                        _errors.Remove(propertyName);
                }
            }
            else
            {
                //rule is not valid, add the element to the dict of errrors
                if (_errors.ContainsKey(propertyName))
                {
                    var errorList = _errors[propertyName];
                    // The same message is stored at most once per property, so repeated failing
                    // checks do not pile up duplicates.
                    if (!errorList.Contains(error))
                        errorList.Add(error);
                }
                else
                {
                    _errors.Add(propertyName, new List<string>() {error});
                }
            }

            // Raised on every call, pass or fail, so bindings on HasErrors refresh even when only
            // one rule changed.
            RaisePropertyChanged(nameof(HasErrors));

            //invoke the controls to show the errors
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
