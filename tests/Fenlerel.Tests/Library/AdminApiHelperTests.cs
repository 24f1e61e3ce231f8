/*
 * Unit-tests AdminApiHelper directly, with no app or server. ValidateProductRequestModel returns a
 * list of error messages, and the ConvertRequestModelTo methods map request models to domain
 * objects. ValidProduct builds a request that passes validation, and each test changes part of it
 * to reach a rule, a fallback or an exception.
 */
using System;
using System.Collections.Generic;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Legacy.Common;
using Xunit;

namespace Fenlerel.Tests.Library
{
    // Job 73: 004 AdminApiHelper, the product validator and the request-to-domain conversions.
    public class AdminApiHelperTests
    {
        /// <summary>
        /// New Guids on each run. The tests compare against these fields instead of fixed values.
        /// </summary>
        private static readonly Guid ProductId = Guid.NewGuid();
        private static readonly Guid MenuId = Guid.NewGuid();
        private static readonly Guid TagId = Guid.NewGuid();
        /// <summary>
        /// Rows pass the word empty to get this string: an id that parses as a Guid but must still
        /// count as missing.
        /// </summary>
        private static readonly string EmptyId = Guid.Empty.ToString();

        /// <summary>
        /// Every required field has a valid value, and the single size points back at the same
        /// product id.
        /// </summary>
        private static RequestModels.ProductRequest ValidProduct()
        {
            return new RequestModels.ProductRequest
            {
                ProductEntityID = ProductId.ToString(),
                Name = "Lager",
                MenuEntityID = MenuId.ToString(),
                AccountingTagEntityID = TagId.ToString(),
                Price = 4.5m,
                sizes = new List<RequestModels.ProductOptionRequest>
                {
                    new RequestModels.ProductOptionRequest { productEntityID = ProductId.ToString(), size_text = "Pint", size_price = 5m, isDefault = true },
                },
                ProductPrice = new List<RequestModels.ProductPriceRequest> { new RequestModels.ProductPriceRequest { Price = 4m } },
            };
        }

        [Fact]
        public void Job73_ValidProductRequest_PassesAndConvertsToProduct()
        {
            var helper = new AdminApiHelper();
            var request = ValidProduct();

            Assert.Empty(helper.ValidateProductRequestModel(request, false));
            var product = helper.ConvertRequestModelToProduct(request);

            // Text ids come back as Guids, and the price is copied.
            Assert.Equal((ProductId, MenuId, TagId, 4.5m), (product.ProductEntityID, product.MenuEntityID, product.AccountingTagEntityID, product.Price));
            // DateAdded is copied unchanged, even though ValidProduct never sets it.
            Assert.Equal(request.DateAdded, product.DateAdded);
            var size = Assert.Single(product.Sizes);
            Assert.Equal(("Pint", ProductId), (size.size_text, size.ProductEntityID));
            Assert.Equal(4m, Assert.Single(product.ProductPrice).Price);
        }

        [Theory]
        [InlineData("ProductEntityID", null, false, "A product must be specified.")]
        [InlineData("ProductEntityID", "empty", false, "A product must be specified.")]
        [InlineData("ProductEntityID", null, true, null)] // a new product may omit its id
        [InlineData("Name", " ", false, "A product name must be specified.")]
        [InlineData("MenuEntityID", null, false, "A menu must be specified.")]
        [InlineData("MenuEntityID", "empty", false, "A menu must be specified.")]
        [InlineData("Price", "-0.01", false, "A price must be specified.")]
        [InlineData("Price", "0", false, null)] // zero is a valid price
        [InlineData("AccountingTagEntityID", null, false, "A accounting tag must be specified.")]
        [InlineData("AccountingTagEntityID", "empty", false, "A accounting tag must be specified.")]
        public void ValidateProductRequestModel_OneFieldWrong(string field, string value, bool isNew, string expected)
        {
            var request = ValidProduct();
            // Only the word empty is replaced. A null row value stays null.
            value = value == "empty" ? EmptyId : value;
            switch (field)
            {
                case "ProductEntityID": request.ProductEntityID = value; break;
                case "Name": request.Name = value; break;
                case "MenuEntityID": request.MenuEntityID = value; break;
                // Parses with the invariant culture so that -0.01 reads the same under any machine
                // locale.
                case "Price": request.Price = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                case "AccountingTagEntityID": request.AccountingTagEntityID = value; break;
            }

            var errors = new AdminApiHelper().ValidateProductRequestModel(request, isNew);

            // A null expectation means no errors at all. Otherwise exactly that one message is
            // expected, so a second error caused by the same change would fail the row.
            Assert.Equal(expected == null ? new string[0] : new[] { expected }, errors);
        }

        [Fact]
        public void ValidateProductRequestModel_CollectsEveryProblemAndThrowsOnMalformedId()
        {
            var empty = new RequestModels.ProductRequest();
            var malformed = ValidProduct();
            malformed.MenuEntityID = "menu-1";

            // A request with nothing set yields four messages in one list, so validation does not
            // stop at the first problem. A non-Guid id throws FormatException instead of adding a
            // message.
            Assert.Equal(4, new AdminApiHelper().ValidateProductRequestModel(empty, false).Count);
            Assert.Throws<FormatException>(() => new AdminApiHelper().ValidateProductRequestModel(malformed, false));
        }

        [Fact]
        public void ConvertRequestModelToProduct_ErrorPathsAndInlineSizes()
        {
            var helper = new AdminApiHelper();
            var noSizes = ValidProduct();
            noSizes.sizes = null;
            var blankId = ValidProduct();
            blankId.ProductEntityID = " ";
            var noPrices = ValidProduct();
            noPrices.ProductPrice = null;
            noPrices.ProductEntityID = null;

            // Null sizes throw NullReferenceException and a blank id throws FormatException. A
            // null ProductEntityID does not throw.
            Assert.Throws<NullReferenceException>(() => helper.ConvertRequestModelToProduct(noSizes));
            Assert.Throws<FormatException>(() => helper.ConvertRequestModelToProduct(blankId));
            var product = helper.ConvertRequestModelToProduct(noPrices);
            // A null price list passes through as null.
            Assert.Null(product.ProductPrice);
            Assert.NotEqual(Guid.Empty, product.ProductEntityID); // keeps the generated id
            // Inline sizes do not copy IsDefault; the standalone option converter does.
            Assert.False(Assert.Single(product.Sizes).IsDefault);
            Assert.True(helper.ConvertRequestModelToProductOption(noPrices.sizes[0]).IsDefault);
        }

        [Fact]
        public void Convert_MissingOptionalIdsBecomeGuidEmptyAndUnsetDatesBecomeNow()
        {
            var helper = new AdminApiHelper();
            // Captured before converting, so the date set by the conversion can be checked to lie
            // between this moment and the assertion.
            var before = DateTime.Now;

            var menu = helper.ConvertRequestModelToMenu(new RequestModels.MenuRequest { DateAdded = DateTime.MinValue });
            var terminal = helper.ConvertRequestModelToTerminal(new RequestModels.TerminalRequest());

            // A missing parent menu id becomes Guid.Empty rather than throwing, and so does the
            // terminal's missing menu id.
            Assert.Equal(Guid.Empty, menu.ParentMenuID);
            Assert.InRange(menu.DateAdded, before, DateTime.Now);
            Assert.Equal(Guid.Empty, terminal.MenuEntityID);
            // Venue and option conversions behave differently: with nothing set they throw
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => helper.ConvertRequestModelToVenue(new RequestModels.VenueRequest()));
            Assert.Throws<ArgumentNullException>(() => helper.ConvertRequestModelToProductOption(new RequestModels.ProductOptionRequest()));
        }

        [Theory]
        [InlineData("R", "A", PrinterHandlerType.R, PrinterHandlerTrigger.A)]
        [InlineData("r", null, PrinterHandlerType.CloudPrint, PrinterHandlerTrigger.OrderCollection)] // case-sensitive; null falls back
        [InlineData("7", "Z", (PrinterHandlerType)7, PrinterHandlerTrigger.OrderCollection)]         // numbers parse even if unnamed
        public void ConvertRequestModelToPrinterHandler_ParsesOrFallsBack(string type, string trigger, PrinterHandlerType expectedType, PrinterHandlerTrigger expectedTrigger)
        {
            // Z does not parse and falls back to OrderCollection just as null does, which the
            // third row shows.
            var handler = new AdminApiHelper().ConvertRequestModelToPrinterHandler(new RequestModels.PrinterHandlerRequest { Type = type, Trigger = trigger });

            Assert.Equal((expectedType, expectedTrigger), (handler.Type, handler.Trigger));
        }
    }
}
