/*
 * Single token record for a user. It holds an access token value and a refresh token value, each
 * with its own DateTimeOffset expiry.
 */
using System;

namespace Fenlerel.Common.DataEntities
{
    public class UserTokenEntity
    {
        public int Id { get; set; }
        public string AccessTokenHash { get; set; }
        public DateTimeOffset AccessTokenExpiresDateTime { get; set; }
        public string RefreshTokenIdHash { get; set; }
        public DateTimeOffset RefreshTokenExpiresDateTime { get; set; }
        /// <summary>
        /// Links back to UserEntity.UserToken, making this one token record per user.
        /// </summary>
        public int UserId { get; set; }
        public virtual UserEntity User { get; set; }
    }
}
