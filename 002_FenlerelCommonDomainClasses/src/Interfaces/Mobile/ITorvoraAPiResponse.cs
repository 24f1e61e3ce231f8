namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    /// <summary>
    /// Marks a reply wrapped in a "response" envelope.
    /// </summary>
    public interface ITorvoraAPiResponse
    {
    }
}
