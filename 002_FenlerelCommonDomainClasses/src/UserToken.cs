/*
 * Stored token pair for a user: hashes and expiry times of the access and refresh tokens, keyed by
 * an int Id. JsonIgnore on User keeps that navigation out of the serialized output.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.DomainClasses
{
    public class UserToken
    {
        public int Id { get; set; }

        public string AccessTokenHash { get; set; }

        public DateTimeOffset AccessTokenExpiresDateTime { get; set; }

        public string RefreshTokenIdHash { get; set; }

        public DateTimeOffset RefreshTokenExpiresDateTime { get; set; }

        public int UserId { get; set; }

        [JsonIgnore]
        public virtual User User { get; set; }
    }
}
