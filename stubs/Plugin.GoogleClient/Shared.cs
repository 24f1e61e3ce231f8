// Stand-in for Plugin.GoogleClient (not served here): the Plugin.GoogleClient.Shared types that
// GoogleSignInService.cs uses.
using System;

namespace Plugin.GoogleClient.Shared
{
    public class GoogleUser
    {
        public string Id { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }
    }

    public class GoogleClientBaseException : Exception
    {
        public GoogleClientBaseException(string message)
            : base(message)
        {
        }
    }
}
