/*
 * Saved payment card for a customer, with billing address and display details. The full
 * constructor classifies the number by prefix and length to set CardType and a nickname, and
 * reduces the expiry parts to two digits.
 */
using System;
using System.Text.RegularExpressions;

namespace Fenlerel.Common.DomainClasses
{
    public class PaymentCards : BaseClass
    {
        /// <summary>
        /// Generates only the key; CardType, CardNickname and the expiry fields stay unset.
        /// </summary>
        public PaymentCards() {
            PaymentCardsEntityID = Guid.NewGuid();
        }
        public PaymentCards(Guid customerEntityID,
            string cardRef, string cardNumber, string cardCodeValue, int expMonth, int expYear,
            bool isDefault, string customerName, string postcode, string address1, string address2,
            string address3, string city) {

            PaymentCardsEntityID = Guid.NewGuid();
            this.CardRef = cardRef;
            this.CustomerEntityID = customerEntityID;
            this.CardNumber = cardNumber;
            // Modulo 100 keeps the last two digits: 2027 becomes 27 and 27 stays 27. Months 1 to
            // 12 pass through unchanged.
            this.ExpYear = expYear % 100;
            this.ExpMonth = expMonth % 100;
            this.CardCodeValue = cardCodeValue;
            this.CardType  = GetCreditCardType(cardNumber);
            this.IsDefault = isDefault;
            this.CustomerName = customerName;
            // A 16-digit number starting 4 and ending 1234 gives "Visa - *1234". A null number
            // already throws in the regex check on the type line. Fewer than four characters makes
            // Substring throw ArgumentOutOfRangeException.
            this.CardNickname = $"{GetCreditCardDesc(cardNumber)} - *{cardNumber.Substring(cardNumber.Length - 4)}";
            this.Postcode = postcode;
            this.Address1 = address1;
            this.Address2 = address2;
            this.Address3 = address3;
            this.City = city;
            this.DeviceID = "";
            // Built from the original arguments, not the reduced fields, so 12 and 2027 give
            // "12/2027" while ExpYear holds 27.
            ExpiryDate = $"{expMonth}/{expYear}";
        }

        public Guid PaymentCardsEntityID { get; set; }
        public string CardNickname { get; set; }
        public string CardType { get; set; }
        public string CardRef { get; set; }
        public bool IsDefault { get; set; }

        public Guid CustomerEntityID { get; set; }

        public string CardNumber { get; set; }
        public int ExpYear { get; set; }
        public int ExpMonth { get; set; }
        public string CardCodeValue { get; set; }
        public string CustomerName { get; set; }
        public string ReturnMessage { get; set; }
        public string Postcode { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string DeviceID { get; set; }
        public string ExpiryDate { get; set; }
        /// <summary>Retrieves Card type</summary>
        ///<remarks>Retrieves the card type based og regular expression test on the iput string</remarks>
        ///<returns>   **Returns Abbreviation** 'V' Visa, 'M' MasterCard, 'A' American Express, 'E' Maestro, 'V' Visa</returns>
        private string GetCreditCardType(string CreditCardNumber)
        {

            // Patterns by total digit count: Visa is 16 digits starting 4; Mastercard is 16
            // starting 51 to 55; Amex is 15 starting 34 or 37; Maestro is 12 to 19 starting 50, 56
            // to 58, 6304, 6390 or 67. A space or dash anywhere in the number stops all four from
            // matching.
            Regex regVisa = new Regex("^4\\d{15}$");
            Regex regMaster = new Regex("^5[1-5]\\d{14}$");
            Regex regExpress = new Regex("^3[47]\\d{13}$");
            Regex regMaestro = new Regex("^(?:5[0678]\\d\\d|6304|6390|67\\d\\d)\\d{8,15}$");

            // Patterns are tested in this order and the first match wins; a number matching none
            // also returns "V".
            if (regVisa.IsMatch(CreditCardNumber))
                return "V";
            else if (regMaster.IsMatch(CreditCardNumber))
                return "M";
            else if (regExpress.IsMatch(CreditCardNumber))
                return "A";
            else if (regMaestro.IsMatch(CreditCardNumber))
                return "E";
            else
                 return "V";
           
        }
        ///<summary>
        ///Checks Card Type Against Regular Expressions
        ///</summary>
        ///<returns>
        /// "Visa", "Mastercard", "Amex", "Maestro" or "Card"
        ///</returns>
        private string GetCreditCardDesc(string CreditCardNumber)
        {

            // These are the same four patterns as in GetCreditCardType; keep both sets in step, or
            // CardType and the nickname prefix can disagree.
            Regex regVisa = new Regex("^4\\d{15}$");
            Regex regMaster = new Regex("^5[1-5]\\d{14}$");
            Regex regExpress = new Regex("^3[47]\\d{13}$");
            Regex regMaestro = new Regex("^(?:5[0678]\\d\\d|6304|6390|67\\d\\d)\\d{8,15}$");

            // An unmatched number gets "Card" here but "V" as its type, so its nickname reads like
            // "Card - *1234".
            if (regVisa.IsMatch(CreditCardNumber))
                return "Visa";
            else if (regMaster.IsMatch(CreditCardNumber))
                return "Mastercard";
            else if (regExpress.IsMatch(CreditCardNumber))
                return "Amex";
            else if (regMaestro.IsMatch(CreditCardNumber))
                return "Maestro";
            else
                return "Card";

    }
}
}
