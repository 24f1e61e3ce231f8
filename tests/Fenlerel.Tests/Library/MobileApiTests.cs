/*
 * Pins the mobile API envelope as it travels through Newtonsoft.Json. ERROR_Response wraps one
 * message in a failed reply, and replies keep their success code when read back as BaseResponse.
 * Login coordinates parse the same in any culture, ApiHelpers maps a Customer to the API detail
 * shape, and TorvoraAPiRequest keeps its own list of URL pairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Legacy.MobileApi.ApiHelpers;
using Fenlerel.Legacy.MobileApi.ApiModels;
using Newtonsoft.Json;
using Xunit;

namespace Fenlerel.Tests.Library
{
    // Job 71: the mobile API envelope (002): ERROR_Response, ApiHelpers, TorvoraAPiRequest.
    public class MobileApiTests
    {
        [Fact]
        public void Job71_ErrorResponse_WrapsMessageAsFailedReply()
        {
            // Success -1 marks failure, and the language defaults to en.
            var error = new ERROR_Response("No such card");

            Assert.Equal(-1, error.response.Success);
            Assert.Equal("en", error.response.Language);
            var message = Assert.Single(error.response.messages);
            Assert.Equal(("A", "No such card", "E"), (message.display_method, message.text, message.type));
        }

        [Fact]
        public void ErrorResponse_ReadsServerJsonAsTheAppDoes()
        {
            // BaseHttpService deserializes a failed reply into ERROR_Response and shows its messages.
            var json = "{\"response\":{\"success\":-1,\"messages\":[{\"text\":\"Card declined\",\"type\":\"E\",\"display_method\":\"A\"}]}}";

            // Lower-case JSON names such as success and messages bind to the reply's properties.
            var error = JsonConvert.DeserializeObject<ERROR_Response>(json);

            Assert.Equal("Card declined", Assert.Single(error.response.messages).text);
        }

        [Fact]
        public void Replies_SendTheSuccessCodeTheyWereBuiltWith()
        {
            // The app reads "success" through BaseResponse; a reply's own success property must not hide it.
            Assert.Equal(-1, JsonConvert.DeserializeObject<BaseResponse>(JsonConvert.SerializeObject(new ERROR_Response("No such card").response)).Success);
            // Reading back as BaseResponse checks the success value actually written:
            // ORDER_Response keeps the -1 it was given, and CookieResponse writes 1.
            Assert.Equal(-1, JsonConvert.DeserializeObject<BaseResponse>(JsonConvert.SerializeObject(new ORDER_Response(-1))).Success);
            Assert.Equal(1, JsonConvert.DeserializeObject<BaseResponse>(JsonConvert.SerializeObject(new CookieResponse())).Success);
        }

        [Fact]
        public void LoginRequest_ReadsDotDecimalCoordinatesInAnyLocale()
        {
            var culture = CultureInfo.CurrentCulture;
            // German culture uses a comma as decimal separator, so this shows the dot-decimal text
            // is not read by the current culture. The finally block restores the culture for other
            // tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var request = new LOGIN_Request("a@b.c", "pw", "52.4862", "-1.8904", null, null, "A");

                Assert.Equal((52.4862f, -1.8904f), (request.lat, request.@long));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ApiHelpers_ConvertsCustomerAndEscapesDateSlashes()
        {
            var customer = new Customer { Firstname = "Ann", Email = "a@b.c", Gender = "F", StaffDiscountPercentage = 10, Marketing = true };

            // The second argument becomes isFingerPrintEnabled.
            var detail = new ApiHelpers().ConvertCUSTOMER_DETAILtoCustomer(customer, true);

            Assert.Equal(customer.CustomerEntityID, detail.id);
            Assert.Equal(("Ann", "a@b.c", 10, true, true), (detail.firstname, detail.email, detail.staffDiscountPercentage, detail.marketing, detail.isFingerPrintEnabled.Value));
            // Unset string fields come back empty rather than null.
            Assert.Equal(("", "", ""), (detail.gender, detail.image, detail.country));
            // Each slash is escaped with a backslash, a form JSON allows.
            Assert.Equal(@"01\/02\/2024", new ApiHelpers().ConvertDateTime("01/02/2024"));
        }

        /// <summary>
        /// A key present once yields its value, a key present twice yields an empty string, and an
        /// absent key yields null.
        /// </summary>
        [Theory]
        [InlineData("a", "1")]
        [InlineData("b", "")]   // key given twice
        [InlineData("c", null)] // missing key
        public void TorvoraApiRequest_GetValue(string key, string expected)
        {
            var request = new TorvoraAPiRequest(new[] { Pair("a", "1"), Pair("b", "2"), Pair("b", "3") });

            Assert.Equal(expected, request.GetValue(key));
        }

        [Fact]
        public void TorvoraApiRequest_CopiesSourceButExposesItsOwnList()
        {
            var source = new List<KeyValuePair<string, string>> { Pair("a", "1") };
            // The pairs are copied, so later additions to the source are not seen.
            var request = new TorvoraAPiRequest(source);

            source.Add(Pair("b", "2"));
            Assert.Null(request.GetValue("b"));

            // GetUrlKeyValues returns the request's own list, so additions to it reach GetValue.
            request.GetUrlKeyValues().Add(Pair("c", "3"));
            Assert.Equal("3", request.GetValue("c"));
        }

        private static KeyValuePair<string, string> Pair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
    }
}
