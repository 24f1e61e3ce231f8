using System;
namespace Fenlerel.Mobile.v2.Models
{
	/// <summary>
	/// Holds the details returned by Sign in with Apple for one user.
	/// </summary>
	public class AppleAccount
	{
		public string Email { get; set; }
		public string Name { get; set; }
		public string Token { get; set; }
		public string RealUserStatus { get; set; }// String value indicating whether the user appears to be a real person. Use the value of this property to help determine how to treat the user within your app. However, do not use it as the sole determining factor for trusting a user. Corresponds to the valid, likelyReal, and unsupported constants in ASCredentialState.
		public string UserId { get; set; }
		public AppleAccount()
		{
		}
	}
}
