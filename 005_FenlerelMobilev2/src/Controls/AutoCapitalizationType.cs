namespace Fenlerel.Mobile.v2.Controls
{
    /// <summary>
    /// How the keyboard of an ExtEntry capitalises typed text.
    /// </summary>
    public enum AutoCapitalizationType
    {
        None,
        Words,
        AllCharacters
    }
}
