using System;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Validates that the value is numeric and that it converts to an integer.
    /// </summary>
    public class IntegerRequired : ValidationRule
    {
        #region Private Members
        private string _Title;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public IntegerRequired() { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title"></param>
        public IntegerRequired(string title)
        {
            Title = title;
            // Runs the rule when the binding first loads its value, so an empty or invalid field
            // is flagged before any edit. The parameterless constructor leaves this off.
            ValidatesOnTargetUpdated = true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The error title to display.
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Returns the state of the validation.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool fValidate = false;

            if (Information.IsNumeric(value))
            {
                try
                {
                    // Values outside the Int32 range pass IsNumeric but throw here, and the empty
                    // catch turns that into a failed result.
                    Conversions.ToInteger(value);
                    fValidate = true;
                }
                catch (Exception)
                {
                }
            }

            // Title fills the first placeholder of the configured required message.
            return new ValidationResult(fValidate, NewLateBinding.LateGet(null, typeof(string), "Format", new object[] { mGlobal.Defaults["Form.Validator.Required"], Title }, null, null, null));
        }
        #endregion
    }
}
