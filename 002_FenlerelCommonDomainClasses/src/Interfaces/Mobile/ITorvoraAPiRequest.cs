/*
 * Request contract that reads one value by key or lists every value as URL key pairs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Fenlerel.Common.DomainClasses.Interfaces.Mobile
{
    public interface ITorvoraAPiRequest
    {
        string GetValue(string key);

        IList<KeyValuePair<string, string>> GetUrlKeyValues();
    }
}
