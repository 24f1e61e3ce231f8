/*
 * Collects the business section of an application: company identity and status, registered and
 * trading addresses, expected turnover, transaction values, sales channels, category code and VAT
 * number. No list or nested object is created here, so each starts null until set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.Models.CallevanOnboarding
{

    public class YourBusinessDto
    {
        public AddressDto Address { get; set; }
        public AverageTransactionValueDto AverageTransactionValue { get; set; }
        public string CompanyName { get; set; }
        public string CountryOfIncorporation { get; set; }
        public string CompanyNumber { get; set; }
        public string CompanyType { get; set; }
        public ExpectedCardTurnoverDto ExpectedCardTurnover { get; set; }
        public List<int> SalesChannels { get; set; }
        public MerchantCategoryCodeDto MerchantCategoryCode { get; set; }
        /// <summary>
        /// Nullable, so null can stand for no answer, apart from an explicit false.
        /// </summary>
        public bool? TakesDeposits { get; set; }
        public string CompanyStatus { get; set; }
        /// <summary>
        /// Null when no incorporation date is set.
        /// </summary>
        public DateTime? IncorporatedDate { get; set; }
        public List<string> NatureOfBusiness { get; set; }
        public bool SignificantPersonAsCompany { get; set; }
        public string VatNumber { get; set; }
        public string TradingName { get; set; }
        public AddressDto TradingAddress { get; set; }
        public string Telephone { get; set; }
    }
}
