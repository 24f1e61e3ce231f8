/*
 * Pins the behaviour of the domain helpers: splitting a comma-separated prompt into a title,
 * options and a default index; joining address parts; expanding table ranges; deriving card type,
 * nickname and expiry; and the starting state of new customers and orders. Each test builds its
 * input, calls one helper or constructor, and compares the results. Card and NewOrder fill in the
 * constructor arguments that a test does not vary.
 */
using System;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces;
using Xunit;

namespace Fenlerel.Tests.Library
{
    // Jobs 68-70: Terminal.DecodeCustomOptions, Address.GetSummaryAddress, TablePlan.GetTables,
    // PaymentCards card detection, Customer and Order constructors (002).
    public class DomainHelperTests
    {
        [Fact]
        public void Job68_DecodeCustomOptions_SplitsTitleOptionsAndDefault()
        {
            // The first comma piece is the title and each later piece is an option. The default
            // marker is stripped from its option, and that option's zero-based position (1 here)
            // becomes defaultOption.
            var ok = Terminal.DecodeCustomOptions("Choose one, Hello World!, default: Foobar1, Foobar2", out var title, out var options, out var defaultOption);

            Assert.True(ok);
            Assert.Equal("Choose one", title);
            Assert.Equal(new[] { "Hello World!", "Foobar1", "Foobar2" }, options);
            Assert.Equal(1, defaultOption);
        }

        /// <summary>
        /// Options are compared joined by '|' because InlineData cannot hold arrays.
        /// </summary>
        [Theory]
        [InlineData("Size, Small, Large", "Size", "Small|Large", -1)]         // no default
        [InlineData(" Size, DEFAULT: Big, Small", " Size", "Big|Small", 0)]    // keyword in any case; title not trimmed
        [InlineData("Note, tip: a, b", "Note", "tip: a|b", -1)]              // a colon without "default" is plain text
        [InlineData("T, default: a:b", "T", "a", 0)]                          // text after a second ':' is dropped
        public void DecodeCustomOptions_ValidText(string text, string title, string options, int defaultOption)
        {
            Assert.True(Terminal.DecodeCustomOptions(text, out var gotTitle, out var gotOptions, out var gotDefault));
            Assert.Equal(title, gotTitle);
            Assert.Equal(options, string.Join("|", gotOptions));
            Assert.Equal(defaultOption, gotDefault);
        }

        /// <summary>
        /// On failure every output is reset: an empty title, an empty option list and a default of
        /// -1.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Title")]       // no option after the title
        [InlineData("Title, A,")]   // trailing comma gives a blank option
        public void DecodeCustomOptions_InvalidText_ReturnsFalseWithEmptyOutputs(string text)
        {
            Assert.False(Terminal.DecodeCustomOptions(text, out var title, out var options, out var defaultOption));
            Assert.Equal("", title);
            Assert.Empty(options);
            Assert.Equal(-1, defaultOption);
        }

        [Fact]
        public void DecodeCustomOptions_DefaultWithoutText_ReturnsFalse()
        {
            // A default marker followed only by blanks is invalid rather than an empty option.
            Assert.False(Terminal.DecodeCustomOptions("Title, A, default:  ", out _, out _, out _));
        }

        [Fact]
        public void Job69_GetSummaryAddress_JoinsNonEmptyParts()
        {
            // A trailing comma on a part is not doubled, and with no country there is no closing
            // full stop.
            var address = new Address { Address1 = "1 High St,", City = "Leeds" };

            Assert.Equal("1 High St, Leeds", address.GetSummaryAddress());
        }

        /// <summary>
        /// The order is Address1, Address2, Address3, City, PostCode, Country. Edge spaces and
        /// commas are trimmed, null parts are skipped, and a full stop follows the country.
        /// </summary>
        [Theory]
        [InlineData(" 1 High St", "Flat 2", "Hyde Park", "Leeds", "LS1 1AA", "UK", "1 High St, Flat 2, Hyde Park, Leeds, LS1 1AA, UK.")]
        [InlineData(null, null, null, null, "LS1 1AA", ", UK ", "LS1 1AA, UK.")]
        [InlineData(null, null, null, null, null, null, "")]
        public void GetSummaryAddress_FixedOrderTrimmedParts(string a1, string a2, string a3, string city, string postCode, string country, string expected)
        {
            var address = new Address { Address1 = a1, Address2 = a2, Address3 = a3, City = city, PostCode = postCode, Country = country };

            Assert.Equal(expected, address.GetSummaryAddress());
        }

        [Fact]
        public void Job70_GetTables_ExpandsNumericRange()
        {
            Assert.Equal("A1,A2,A3,A4,A5,A6,A7,A8,A9,A10", string.Join(",", TablePlan.GetTables("A1-A10")));
        }

        /// <summary>
        /// A range expands when both ends share a letter prefix and the number rises, or share a
        /// number and the letter rises. Any other hyphenated pair drops the range, while an item
        /// with several hyphens passes through as text.
        /// </summary>
        [Theory]
        [InlineData(null, "")]
        [InlineData(" \t ", "")]
        [InlineData("A1 - A3, B2", "A1,A2,A3,B2")] // whitespace stripped
        [InlineData("1-3", "1,2,3")]               // no letter part
        [InlineData("A01-A03", "A1,A2,A3")]        // numbers rebuilt without padding
        [InlineData("A3-A3", "")]                  // single-item range gives nothing
        [InlineData("A1-C1", "A1,B1,C1")]          // letter range
        [InlineData("C1-A1", "")]                  // descending letter range gives nothing
        [InlineData("A-1-2,B1", "A-1-2,B1")]       // more than one hyphen: kept as text
        [InlineData("B12C-B14,T1", "T1")]          // bad number: range dropped
        [InlineData("A1-BB2,T1", "T1")]            // neither form: range dropped
        [InlineData("T1,T1", "T1,T1")]             // duplicates kept
        public void GetTables_ExpandsRangesAndKeepsPlainTables(string source, string expected)
        {
            Assert.Equal(expected, string.Join(",", TablePlan.GetTables(source)));
        }

        /// <summary>
        /// Fixes every detail except the number: expiry month 5, year 2027.
        /// </summary>
        private static PaymentCards Card(string number)
        {
            return new PaymentCards(Guid.NewGuid(), "ref", number, "123", 5, 2027, true, "Ann", "LS1", "1 High St", null, null, "Leeds");
        }

        [Fact]
        public void PaymentCards_VisaNumber_SetsTypeNicknameAndExpiry()
        {
            var card = Card("4111111111111111");

            // The year is stored as two digits (2027 becomes 27), while ExpiryDate keeps
            // month/full year.
            Assert.Equal("V", card.CardType);
            Assert.Equal("Visa - *1111", card.CardNickname);
            Assert.Equal(27, card.ExpYear);
            Assert.Equal("5/2027", card.ExpiryDate);
        }

        /// <summary>
        /// The nickname is the brand, " - *", and the last four digits.
        /// </summary>
        [Theory]
        [InlineData("5555555555554444", "M", "Mastercard - *4444")]
        [InlineData("378282246310005", "A", "Amex - *0005")]
        [InlineData("6759649826438453", "E", "Maestro - *8453")]
        [InlineData("1234567890", "V", "Card - *7890")] // unknown: type falls back to V, name to Card
        public void PaymentCards_DetectsCardType(string number, string type, string nickname)
        {
            var card = Card(number);

            Assert.Equal(type, card.CardType);
            Assert.Equal(nickname, card.CardNickname);
        }

        [Fact]
        public void PaymentCards_NumberShorterThanFourDigits_Throws()
        {
            // The last four digits cannot be taken from three characters, so the constructor
            // throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => Card("123"));
        }

        [Fact]
        public void Customer_ParsesBirthDateAndStartsUnconfirmed()
        {
            // The birth date is read in year-month-day form, and the last assert shows
            // day/month/year fails. The serial is a Guid distinct from the entity id.
            var customer = new Customer("Ann", "Lee", "F", "1990-05-31", "a@b.c", "pw", "0700", 4321);

            Assert.Equal(new DateTime(1990, 5, 31), customer.DateOfBirth);
            Assert.False(customer.IsConfirmed);
            Assert.True(Guid.TryParse(customer.SerialNumber, out var serial));
            Assert.NotEqual(customer.CustomerEntityID, serial);
            Assert.Throws<FormatException>(() => new Customer("Ann", "Lee", "F", "31/05/1990", "a@b.c", "pw", "0700", 4321));
        }

        private static Order NewOrder(string deliveryType, List<OrderItem> items = null)
        {
            return new Order(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), deliveryType, "", items,
                "T4", null, false, null, null, null, null, null);
        }

        [Fact]
        public void Order_ParsesDeliveryTypeAndStartsSubmitted()
        {
            var items = new List<OrderItem>();
            var order = NewOrder("T", items);

            Assert.Equal(OrderDelivery.T, order.DeliveryType);
            Assert.Equal(OrderStatus.SUBMITTED, order.Status);
            // The order holds the caller's list instance, not a copy.
            Assert.Same(items, order.OrderItems);
        }

        [Fact]
        public void Order_BadDeliveryType_Throws()
        {
            // Only the exact-case enum name is accepted.
            Assert.Throws<ArgumentException>(() => NewOrder("t")); // case-sensitive
            Assert.Throws<ArgumentNullException>(() => NewOrder(null));
        }
    }
}
