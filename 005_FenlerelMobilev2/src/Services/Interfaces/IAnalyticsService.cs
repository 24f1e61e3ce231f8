/*
 * Declares the analytics vocabulary as static strings on the interface: event names, parameter
 * keys and login-type values. It also declares three LogEvent overloads, taking no parameters, one
 * name/value pair, or a dictionary, plus SetUserId. VenueService, for example, builds a dictionary
 * keyed by paramNumber, paramTime or paramError and passes it with getVenuesSuccess or
 * getVenuesFailed.
 */
using System.Collections.Generic;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
	public interface IAnalyticsService
	{
		public static string loginSuccess = "login_success";
		public static string loginFail = "login_fail";
		public static string logout = "logout";
		public static string signUpSuccess = "signup_success";
		public static string signUpFail = "signup_fail";
		public static string getVenuesSuccess = "get_venues_success";
		public static string getVenuesFailed = "get_venues_failed";
		public static string getMenuSuccess = "get_menu_success";
		public static string getMenuFailed = "get_menu_failed";
		public static string placeOrderSuccess = "place_order_success";
		public static string placeOrderFailed = "place_order_failed";
		
		/// <summary>
		/// Keys for the parameter name or dictionary passed to LogEvent.
		/// </summary>
		public static string paramLoginType = "type";
		public static string paramError = "error";
		public static string paramTime = "time";
		public static string paramNumber = "number";
		public static string paramGuid = "guid";
		public static string paramTerminalGuid = "terminal_guid";
		public static string paramValue = "value";
		
		/// <summary>
		/// Values for the paramLoginType key, one per sign-in method.
		/// </summary>
		public static string valueLoginEmail = "email";
		public static string valueLoginApple = "apple";
		public static string valueLoginGoogle = "google";
		public static string valueLoginFacebook = "facebook";


		void LogEvent(string eventId); 
		void LogEvent(string eventId, string paramName, string value);
		void LogEvent(string eventId, IDictionary<string, string> parameters);
		
		void SetUserId(string userId);
	}
}
