/*
 * Mapping helpers for the mobile API: converting a customer to its response shape, and escaping
 * slashes in date strings.
 */
using System;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;

namespace Fenlerel.Legacy.MobileApi.ApiHelpers
{
    public class ApiHelpers
    {
        /// <summary>
        /// Maps a Customer into a CUSTOMER_DETAIL. Gender, image and country always come back as
        /// empty strings, whatever the customer holds.
        /// </summary>
        public CUSTOMER_DETAIL ConvertCUSTOMER_DETAILtoCustomer(Customer customer, bool? IsFingerPrintEnabled)
        {
            return new CUSTOMER_DETAIL()
            {
                id = customer.CustomerEntityID,
                firstname = customer.Firstname,
                lastname = customer.Lastname,
                gender = "",
                email = customer.Email,
                phone = customer.Phone,
                image = "",
                country = "",
                isFingerPrintEnabled = IsFingerPrintEnabled,
                staffDiscountPercentage = customer.StaffDiscountPercentage,
                marketing = customer.Marketing
            };
        }

        /// <summary>
        /// Puts a backslash before each "/", so "a/b/c" becomes "a\/b\/c"; a null input throws
        /// NullReferenceException.
        /// </summary>
        public string ConvertDateTime(string datetime)
        {
            return datetime.Replace("/", @"\/");
        }
    }
}
