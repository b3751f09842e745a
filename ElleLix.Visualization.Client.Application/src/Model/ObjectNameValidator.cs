namespace ElleLix.Visualization.Client.Application.Model
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// This class validates the view app element names like symbols, view app and display names
    /// </summary>
    public static class ObjectNameValidator
    {
        /// <summary>
        /// Regex - Starts with a letter or digit or underscore or # (Unicode classes are used for letters and digits), followed by 0-31 letters or digits or underscores or # or $
        /// </summary>
        private const string ObjectNameValidationRegex = @"^[\p{L}\p{N}_#][\p{L}\p{N}_#$]{0,31}$";
        
        /// <summary>
        /// Require at least one letter in the name, since otherwise it
        /// could be considered a literal constant rather than an identifier.
        /// </summary>
        private const string ObjectNameWithAtLeastOneLetterRegex = @"\p{L}";

        /// <summary>
        /// Maximum length of an object name (symbol name, view app name or display name)
        /// </summary>
        private const int MaximumObjectNameLength = 32;

        /// <summary>
        /// Verifies if input parameter string is valid as per object name
        /// </summary>
        /// <param name="objectName">string to be verified</param>
        /// <returns>the result of validating the input parameter string as an object name</returns>
        public static ObjectNameValidationResult IsObjectNameValid(string objectName)
        {
            //*****************Start - Object name validation*****************
            // Whitespace-only names are not Empty here; they fail the patterns and report
            // IllegalCharacters.
            if (string.IsNullOrEmpty(objectName))
            {
                return ObjectNameValidationResult.Empty;
            }

            // Counted in UTF-16 code units. The limit of 32 matches the pattern's one plus 31
            // characters, and an over-long name reports LongName even if it also holds illegal
            // characters.
            if (objectName != null && objectName.Length > MaximumObjectNameLength)
            {
                return ObjectNameValidationResult.LongName;
            }

            // Both patterns are needed: "123" passes the shape pattern but has no letter, while
            // "1a" is accepted. "$" is allowed only after the first character.
            if (!Regex.IsMatch(objectName, ObjectNameWithAtLeastOneLetterRegex) || !Regex.IsMatch(objectName, ObjectNameValidationRegex))
            {
                return ObjectNameValidationResult.IllegalCharacters;
            }
            //****************End - Object name validation*****************
            return ObjectNameValidationResult.Valid;
        }
    }
}
