/*
 * Customer postal address with a nickname and a default flag. Each instance gets a fresh random
 * key when it is constructed. GetSummaryAddress joins the non-empty parts into one comma-separated
 * line.
 */
using System;
using System.Text;

namespace Fenlerel.Common.DomainClasses
{
    public class Address : BaseClass
    {
        public Guid AddressEntityID { get; set; }
        public Guid CustomerEntityID { get; set; }

        public string Nickname { get; set; }

        public bool IsDefault { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string PostCode { get; set; }

        /// <summary>
        /// Generates only the key; every other field stays at its default.
        /// </summary>
        public Address()
        {
            this.AddressEntityID = Guid.NewGuid();
        }
        /// <summary>
        /// IsDefault is not among the parameters, so it stays false.
        /// </summary>
        public Address(Guid customerEntityID, string nickname, string postcode, string address1, string address2, string address3, string city, string country)
        {
            this.AddressEntityID = Guid.NewGuid();
            this.CustomerEntityID = customerEntityID;
            this.Nickname = nickname;
            this.PostCode = postcode;
            this.Address1 = address1;
            this.Address2 = address2;
            this.Address3 = address3;
            this.City = city;
            this.Country = country;
        }

        /// <summary>
        /// Builds the line in a fixed order: Address1, Address2, Address3, City, PostCode, Country.
        /// Null or empty parts are skipped. Commas and spaces are cut from both ends of each part
        /// before ", " is added, and Country ends with "." instead.
        /// </summary>
        public string GetSummaryAddress()
        {
            StringBuilder summaryAddress = new StringBuilder();
            char[] trimChars = { ',', ' ' };
            if (!String.IsNullOrEmpty(this.Address1))
            {
                summaryAddress.Append(this.Address1.Trim(trimChars) + ", ");
            }
            if (!String.IsNullOrEmpty(this.Address2))
            {
                summaryAddress.Append(this.Address2.Trim(trimChars) + ", ");
            }
            if (!String.IsNullOrEmpty(this.Address3))
            {
                summaryAddress.Append(this.Address3.Trim(trimChars) + ", ");
            }
            if (!String.IsNullOrEmpty(this.City))
            {
                summaryAddress.Append(this.City.Trim(trimChars) + ", ");
            }
            if (!String.IsNullOrEmpty(this.PostCode))
            {
                summaryAddress.Append(this.PostCode.Trim(trimChars) + ", ");
            }
            if (!String.IsNullOrEmpty(this.Country))
            {
                summaryAddress.Append(this.Country.Trim(trimChars) + ".");
            }
            // The final trim drops the trailing ", " when Country is missing. Address1 "1 High
            // St," and City "Town" give "1 High St, Town"; adding Country "UK" gives "1 High St,
            // Town, UK.". If every part is empty the result is "".
            return summaryAddress.ToString().Trim(trimChars);
        }
    }
}
