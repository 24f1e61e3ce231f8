/*
 * Request wrapper over URL key/value pairs, copied once at construction and then looked up by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;

namespace Fenlerel.Legacy.MobileApi.ApiModels
{
    public class TorvoraAPiRequest : ITorvoraAPiRequest
    {
        private IList<KeyValuePair<string, string>> UrlKeyValues;
        /// <summary>
        /// Copies the pairs into a private list, keeping their order and any duplicates; a null
        /// sequence throws.
        /// </summary>
        public TorvoraAPiRequest(IEnumerable<KeyValuePair<string,string>> urlKeyValues)
        {
            UrlKeyValues = new List<KeyValuePair<string, string>>();
            foreach (var item in urlKeyValues)
            {
                UrlKeyValues.Add(item);
            }
        }
        /// <summary>
        /// Returns the internal list itself, so a caller that edits it changes later lookups.
        /// </summary>
        public IList<KeyValuePair<string,string>> GetUrlKeyValues()
        {
            return UrlKeyValues;
        }

        /// <summary>
        /// Keys are compared with ordinal, case-sensitive equality. A missing key gives the default
        /// pair, whose Value is null. A key present twice makes SingleOrDefault throw; the
        /// exception is caught and "" is returned.
        /// </summary>
        public string GetValue(string KeyName)
        {
            try
            {
                var result = UrlKeyValues.SingleOrDefault(x=> x.Key == KeyName);
                return result.Value;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
