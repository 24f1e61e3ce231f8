/*
 * Pins small shared helpers: Base64 SHA-256 hashing, a null guard that reports the parameter name,
 * Unix-second conversion, Guid checks, and page counts in PagedResults built from the default
 * Paged values.
 */
using System;
using Fenlerel.Legacy.Common;
using Xunit;

namespace Fenlerel.Tests.Library
{
    // Jobs 72 and 74: 004 small helpers, paging.
    public class LegacyHelperTests
    {
        [Fact]
        public void Job72_GetSha256Hash_ReturnsBase64OfSha256()
        {
            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", new SecurityService().GetSha256Hash("abc"));
        }

        [Fact]
        public void GetSha256Hash_EncodesUtf8AndRejectsNull()
        {
            // A non-ASCII character checks that the text is hashed as UTF-8 bytes.
            Assert.Equal("hQ99xDkQ/4kPiHnA7Sb+aXyToGetk6fVD0ZqcCipv04=", new SecurityService().GetSha256Hash("caf\u00e9"));
            Assert.Throws<ArgumentNullException>(() => new SecurityService().GetSha256Hash(null));
        }

        [Fact]
        public void CheckArgumentIsNull_ThrowsOnlyForNull()
        {
            object missing = null;

            // ParamName carries the name passed to the guard, and a non-null value returns
            // quietly.
            Assert.Equal("order", Assert.Throws<ArgumentNullException>(() => missing.CheckArgumentIsNull("order")).ParamName);
            "x".CheckArgumentIsNull("order");
        }

        /// <summary>
        /// The time rounds to the nearest second: 1600 ms adds 2 and 1400 ms adds 1.
        /// </summary>
        [Theory]
        [InlineData(0, 1704067200)] // 2024-01-01T00:00:00Z
        [InlineData(1600, 1704067202)] // rounded up
        [InlineData(1400, 1704067201)] // rounded down
        public void ToUnixEpochDate_RoundsToWholeSeconds(int extraMilliseconds, long expected)
        {
            var date = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(extraMilliseconds);

            Assert.Equal(expected, date.ToUnixEpochDate());
        }

        [Theory]
        [InlineData("3f2504e0-4f89-11d3-9a0c-0305e82c3301", true)]
        [InlineData("not-a-guid", false)]
        public void IsGuid(string value, bool expected)
        {
            Assert.Equal(expected, GuidEx.IsGuid(value));
        }

        /// <summary>
        /// The default page size is implied by the counts: 12 records make 3 pages and 10 make 2,
        /// which fits only a size of 5 with rounding up.
        /// </summary>
        [Theory]
        [InlineData(12, 3)]
        [InlineData(10, 2)]
        [InlineData(0, 0)]
        public void Job74_PagedResults_CountsAPartialLastPage(int records, int pages)
        {
            var paged = new Paged();
            var results = new PagedResults<int>(paged.PageNumber, paged.PageSize, records, new[] { 1, 2, 3, 4, 5 });

            Assert.Equal(pages, results.TotalNumberOfPages);
        }

        [Fact]
        public void PagedResults_PageSizeZero_Throws()
        {
            // The page count divides by the page size, so zero surfaces as DivideByZeroException.
            Assert.Throws<DivideByZeroException>(() => new PagedResults<int>(0, 0, 12, new int[0]));
        }
    }
}
