/*
 * Base class for view models that raises property change notices and keeps DataAnnotations
 * validation errors for binding. SetProperty updates a value, raises PropertyChanged and then
 * validates that property. Validate either checks one property by reflection or the whole object.
 * It stores the messages per property name and raises ErrorsChanged for each name it removes or
 * updates. HasErrors and GetErrors read that store.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    public abstract class ViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private object _lockValidate = new object();
        /// <summary>
        /// Maps a property name to its current error messages. A name is present only while that
        /// property has at least one error.
        /// </summary>
        private ConcurrentDictionary<string, IEnumerable<string>> _errors = new ConcurrentDictionary<string, IEnumerable<string>>();

        protected ViewModel()
        {
        }

        protected bool SetProperty<T>(ref T currentValue, T newValue, [CallerMemberName] string propertyName = "")
        {
            // Equality uses object.Equals, so for reference types a class's own Equals override
            // decides whether anything changes.
            bool setProperty = !Equals(currentValue, newValue);

            if (setProperty)
            {
                currentValue = newValue;
                NotifyPropertyChanged(propertyName);
                Validate(propertyName);
            }

            return setProperty;
        }

        protected bool SetProperty(Func<bool> equalsProperty, Action setProperty, [CallerMemberName] string propertyName = "")
        {
            // Calls the caller's comparison and setter delegates, for properties whose storage
            // lives on another object rather than in a field.
            bool setNewValue = !equalsProperty();

            if (setNewValue)
            {
                setProperty();

                NotifyPropertyChanged(propertyName);

                Validate(propertyName);
            }

            return setNewValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual bool HasErrors
        {
            // True while any property has stored errors; subclasses may add their own conditions.
            get { return !_errors.IsEmpty; }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void NotifyErrorsChanged([CallerMemberName] string propertyName = "")
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public IEnumerable GetErrors(string propertyName = null)
        {
            IEnumerable errors;

            if (string.IsNullOrEmpty(propertyName))
            {
                // With no property name, every stored message is flattened into one sequence; an
                // unknown name yields an empty sequence.
                errors = _errors.SelectMany(p => p.Value);
            }
            else if (_errors.ContainsKey(propertyName))
            {
                errors = _errors[propertyName];
            }
            else
            {
                errors = Enumerable.Empty<string>();
            }

            return errors;
        }

        public IEnumerable GetErrors()
        {
            return GetErrors(null);
        }

        public void Validate()
        {
            Validate(null);
        }

        public virtual void Validate(string propertyName = null)
        {
            // Validation runs one call at a time over the shared error store.
            lock (_lockValidate)
            {
                var context = new ValidationContext(this);
                ICollection<ValidationResult> validationResults = new List<ValidationResult>();

                if (string.IsNullOrEmpty(propertyName))
                {
                    // Checks every property. Stored names that get no result this time are then
                    // removed, and each removal raises ErrorsChanged.
                    Validator.TryValidateObject(this, context, validationResults, true);

                    //remove all errors that are not in the validation results
                    foreach (var propertyNameToRemove in _errors.Keys.Except(validationResults.SelectMany(r => r.MemberNames)).ToArray())
                    {
                        IEnumerable<string> errorMessages;
                        _errors.TryRemove(propertyNameToRemove, out errorMessages);
                        NotifyErrorsChanged(propertyNameToRemove);
                    }
                }
                else
                {
                    context.MemberName = propertyName;
                    // The property must be a public instance property of the runtime type, because
                    // its value is read by reflection.
                    Validator.TryValidateProperty(GetType().GetProperty(propertyName).GetValue(this), context, validationResults);

                    // Only this property's stored entry is touched; errors on other properties
                    // stay as they were.
                    if (!validationResults.Any())
                    {
                        IEnumerable<string> errors;
                        _errors.TryRemove(propertyName, out errors);
                        NotifyErrorsChanged(propertyName);
                    }
                }

                // Results are grouped by member name, and results that name no members add
                // nothing.
                foreach (var prop in validationResults
                    .SelectMany(r => r.MemberNames, (result, memberName) => new { result.ErrorMessage, MemberName = memberName })
                    .GroupBy(o => o.MemberName)
                    .Select(g => new { MemberName = g.Key, ErrorMessages = g.Select(o => o.ErrorMessage) }))
                {
                    // A property's new messages replace its old list entirely.
                    _errors.AddOrUpdate(prop.MemberName, prop.ErrorMessages, (k, v) => prop.ErrorMessages);
                    NotifyErrorsChanged(prop.MemberName);
                }
            }
        }
    }
}
