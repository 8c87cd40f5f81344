namespace EmailEncoder.EmailEncoder.Controls
{
    /// <summary>
    /// Interface for validator controls
    /// </summary>
    internal interface IValidatorControl
    {
        /// <summary>
        /// Gets the Id of a text box where data should be validated.
        /// </summary>
        string InputFieldId { get; }

        /// <summary>
        /// Gets the Id of a value field.
        /// </summary>
        string ValueFieldId { get;}

        /// <summary>
        /// Validates the input.
        /// </summary>
        /// <returns>The result of the validation</returns>
        string Validate();
    }
}
