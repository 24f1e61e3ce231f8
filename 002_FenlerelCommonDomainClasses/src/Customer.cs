/*
 * Customer account holding identity, contact, login, balance, confirmation and social sign-in
 * fields, plus a list of saved payment cards. Both constructors generate a new key and start with
 * an empty card list, so Cards is not null right after construction.
 */
using System;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses.Interfaces;

namespace Fenlerel.Common.DomainClasses
{
    public class Customer : BaseClass
    {
        /// <summary>
        /// Leaves SerialNumber, DateOfBirth and all other fields at their defaults; Balance and
        /// StaffDiscountPercentage default to zero anyway.
        /// </summary>
        public Customer() {

            CustomerEntityID = Guid.NewGuid();
            Cards = new List<PaymentCards>();
        }

        public Customer(string p_firstname, string p_lastname,
            string p_Gender, string p_DateOfBirth, string p_email,
            string p_password, string p_phone, int confirmationCode,
            string fB_UserId ="", string apl_UserId = "", string gle_UserId = "", bool terms = false, bool marketing = false
            ) {
            CustomerEntityID = Guid.NewGuid();
            Firstname = p_firstname;
            Lastname = p_lastname;
            Gender = p_Gender;
            // ParseExact accepts only "yyyy-MM-dd" under the invariant culture. "1990-05-17"
            // parses, while "17/05/1990" or an empty string throws FormatException and null throws
            // ArgumentNullException.
            DateOfBirth = DateTime.ParseExact(p_DateOfBirth, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            Email = p_email;
            Password = p_password;
            Phone = p_phone;
            Balance = 0;
            // SerialNumber is a second random GUID in string form, separate from CustomerEntityID.
            SerialNumber = Guid.NewGuid().ToString();
            Cards = new List<PaymentCards>();
            ConfirmationCode = confirmationCode;
            // New accounts start unconfirmed; when omitted, the social sign-in IDs default to
            // empty strings, not null.
            IsConfirmed = false;
            FB_UserId = fB_UserId;
            APL_UserId = apl_UserId;
            GLE_UserId = gle_UserId;
            Terms = terms;
            Marketing = marketing;
            StaffDiscountPercentage = 0;
        }

        public Guid CustomerEntityID { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Gender { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public decimal Balance { get; set; }
        public string SerialNumber { get; set; }
        public string Address { get; set; }
        public bool Terms { get; set; }
        public bool Marketing { get; set; }
        public int ConfirmationCode { get; set; }
        public bool IsConfirmed { get; set; }
        public string FB_UserId { get; set; }
        public string APL_UserId { get; set; }
        public string GLE_UserId { get; set; }
        public int StaffDiscountPercentage { get; set; }

        public IList<PaymentCards> Cards { get; set; }
    }
}
