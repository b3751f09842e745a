namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// Result of validating an object name.
    /// </summary>
    public enum ObjectNameValidationResult
    {
        /// <summary>
        /// The name is valid.
        /// </summary>
        Valid,

        /// <summary>
        /// The name is null or empty.
        /// </summary>
        Empty,

        /// <summary>
        /// The name is longer than the maximum length.
        /// </summary>
        LongName,

        /// <summary>
        /// The name holds characters that are not allowed, or no letter.
        /// </summary>
        IllegalCharacters
    }
}
