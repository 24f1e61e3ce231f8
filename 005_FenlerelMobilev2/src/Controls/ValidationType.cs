namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// The rule an entry cell's `Validation=` applies to its text (see ValidationRules).
    /// </summary>
    public enum ValidationType
    {
        Name,
        Email,
        MobileNumber,
        Password,
        PostCode,
        Cash
    }
}
