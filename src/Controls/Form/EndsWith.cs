using System;
using System.Globalization;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Melriria.WPF.Controls.Form
{
    /// <summary>
    /// Validates that the entered text ends with the match text.
    /// </summary>
    public class EndsWith : ValidationRule
    {
        #region Private Members
        private string _Title;
        private string _Value;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public EndsWith() { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">The error title to display</param>
        /// <param name="value">The text to compare against</param>
        public EndsWith(string title, string value)
        {
            Title = title;
            Value = value;
            // Validates when the bound value first loads, not only after user edits.
            ValidatesOnTargetUpdated = true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        /// <summary>
        /// Value
        /// </summary>
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Returns the state of the validation.
        /// </summary>
        /// <param name="value">The value to validate</param>
        /// <param name="cultureInfo">UI Culture</param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Concatenating with an empty string turns a null value into empty text and any other
            // value into its string form.
            object vData = "" + value;

            // As many trailing characters as Value holds are compared, so an entry shorter than
            // Value, or empty, fails. For input "report.PDF" and Value ".pdf", length is 4.
            int length = Strings.Len(Value);

            // The true argument ignores case, so ".PDF" matches ".pdf" and the rule passes.
            return new ValidationResult((string.Compare(Strings.Right(Conversions.ToString(vData), length), Strings.Right(Value, length), true) == 0), string.Format("{0} does not end with '{1}'.", Title, Value));
        }
        #endregion
    }
}
