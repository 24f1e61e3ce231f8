/*
 * One page of address results with the total match count, the current page number and a nullable
 * next page number.
 */
using System.Collections.Generic;

namespace Fenlerel.Common.DomainClasses
{
    public class AddressSearch
    {
        public List<Address> Addresses { get; set; }
        public int TotalAddresses { get; set; }
        public int CurrentPage { get; set; }
        public int? NextPage { get; set; }
    }
}
