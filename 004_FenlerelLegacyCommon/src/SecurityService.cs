/*
 * Hashes strings with SHA-256, and also defines request shapes for registration, login, passwords,
 * security codes, cards, addresses, orders and web forms, plus a generic result wrapper.
 * GetSha256Hash turns its input into UTF-8 bytes, hashes them and returns Base64 text, and keeps
 * no state between calls. MobileRequestModels nests one class per request body, mixing public
 * fields with properties. RequestResult pairs an outcome state and a message with an untyped
 * payload.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Fenlerel.Legacy.Common
{
    public class SecurityService : ISecurityService
    {
        /// <summary>
        /// The same text always gives the same 44-character result, because 32 hash bytes become 40
        /// Base64 characters for the first 30 bytes plus 3 characters and one '=' pad for the last
        /// 2. A null input makes Encoding.UTF8.GetBytes throw ArgumentNullException before any
        /// hashing. A non-ASCII character such as é takes two bytes, so the same-looking text in
        /// another encoding would hash differently.
        /// </summary>
        public string GetSha256Hash(string input)
        {
            // A new provider is made for each call and released by the using block, so concurrent
            // calls never share a hash object.
            using (SHA256CryptoServiceProvider hash = new SHA256CryptoServiceProvider())
            {
                Byte[] bytes = Encoding.UTF8.GetBytes(input);
                return Convert.ToBase64String(hash.ComputeHash(bytes));
            }
        }
    }

    /// <summary>
    /// Holds no data of its own; each nested class is one request body. Many of them use lower-case
    /// public fields rather than properties, so a serializer that binds only properties would see
    /// none of their values.
    /// </summary>
    public class MobileRequestModels
    {
        /// <summary>
        /// birthday is a string, so no date format is enforced here. latitude and longitude are
        /// floats that start at 0, and terms and marketing start as false.
        /// </summary>
        public class RegisterRequest
        {
            public DateTime DateOccurred = DateTime.UtcNow;
            public DateTime DateAdded = DateTime.UtcNow;
            public DateTime DateUpdated = DateTime.UtcNow;

            public string firstname;
            public string lastname;
            public string gender;
            public string birthday;
            public string email;
            public string password;
            public string phone;
            public float latitude = 0;
            public float longitude = 0;
            public string deviceIP;
            public string clientType;
            public string deviceID;
            public string firebaseID;
            public bool terms;
            public bool marketing;
        }

        /// <summary>
        /// Fields without initializers still start at 0 and null, the same values RegisterRequest
        /// sets explicitly.
        /// </summary>
        public class LoginRequest
        {
           public string email;
           public string password;
           public float latitude;
           public float longitude;
           public string deviceIP;
           public string clientType;
           public string deviceID;
           public string firebaseID;
        }

        /// <summary>
        /// Mixes snake_case and camelCase field names, so each incoming key has to match its
        /// spelling unless the serializer ignores case.
        /// </summary>
        public class FacebookLoginRequest
        {
            public string status;
            public bool session_key;
            public string accessToken;
            public int expiresIn;
            public string sig;
            public string secret;
            public string userID;
            public string deviceID;
            public string email;
            public string first_name;
            public string name;
            public string last_name;
            public string gender;
            public string firebaseID;
        }

        /// <summary>
        /// The same shape as GoogleLoginRequest plus RealUserStatus, and it uses properties where
        /// FacebookLoginRequest uses fields.
        /// </summary>
        public class AppleLoginRequest
        {
            public string Email { get; set; }
            public string Name { get; set; }
            public string Token { get; set; }
            public string RealUserStatus { get; set; }
            public string UserId { get; set; }
            public string FirebaseID { get; set; }
            public string DeviceID { get; set; }
        }

        public class GoogleLoginRequest
        {
            public string Email { get; set; }
            public string Name { get; set; }
            public string Token { get; set; }
            public string UserId { get; set; }
            public string FirebaseID { get; set; }
            public string DeviceID { get; set; }
        }

        public class ChangePasswordRequest
        {
            public string password;
            public string newPassword;
        }

        /// <summary>
        /// email and phone sit side by side; nothing here requires one of them or forbids both.
        /// </summary>
        public class ForgotPasswordRequest
        {
            public string email;
            public string phone;
        }

        /// <summary>
        /// Carries the contact fields together with the received code and the new password in one
        /// body.
        /// </summary>
        public class ForgotPasswordSetNewRequest
        {
            public string email;
            public string phone;
            public string code;
            public string password;
        }

        public class RegisterConfirmationRequest
        {
            public string email;
            public string phone;
            public string code;
        }

        /// <summary>
        /// Carries only location and device address, with coordinates defaulting to 0; no user or
        /// device id is included.
        /// </summary>
        public class LogoutRequest
        {
            public float latitude = 0;
            public float longitude = 0;
            public string deviceIP;
        }

        /// <summary>
        /// Declares no members, like ResetSecurityCodeRequest, DeleteAccountRequest and
        /// GetCustomerOrdersRequest, so an instance carries nothing beyond its type.
        /// </summary>
        public class BasicRequest
        {
        }

        public class UpdateProfileRequest
        {
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Email { get; set; }
            public string Phone { get; set; }
        }

        public class UpdateFingerPrintRequest
        {
            public bool IsFingerPrintEnabled { get; set; }
        }

        public class UpdateMarketingEnabledRequest
        {
            public bool MarketingEnabled { get; set; }
        }

        /// <summary>
        /// Held as an int, so a code entered as 0123 is carried as 123; 0 is the value when nothing
        /// is sent.
        /// </summary>
        public class SecurityCodeRequest
        {
            public int securityCode = 0;
        }

        /// <summary>
        /// Both codes are ints, so the same leading-zero loss applies to each.
        /// </summary>
        public class ChangeSecurityCodeRequest
        {
            public int securityCode = 0;
            public int newSecurityCode = 0;
        }

        public class ResetSecurityCodeRequest
        {
           
        }

        public class DeleteAccountRequest
        {

        }

        /// <summary>
        /// Card number, CVV2 and expiry are strings, so leading zeros survive and no format is
        /// checked here. PaymentCardsEntityID is a string here but a Guid in
        /// DeletePaymentCardRequest and PaymentCardRequest.
        /// </summary>
        public class AddCardRequest
        {
            public string name;
            public string cardNumber;
            public string cvv2;
            public string expiryDate;
            public string Postcode;
            public string Address1;
            public string Address2;
            public string Address3;
            public string City;
            public string Country;
            public bool setAsDefault;
            public string PaymentCardsEntityID;
        }

        public class DeletePaymentCardRequest
        {        
            public Guid PaymentCardsEntityID;
            public bool setAsDefault;
        }
        
        public class PaymentCardRequest
        {        
            public Guid PaymentCardsEntityID;
        }

        public class AddressRequest
        {
            public Guid AddressEntityID;
            public bool setAsDefault;
        }

        /// <summary>
        /// CountryCode starts as "GB" and Page as 0 unless the body sets them.
        /// </summary>
        public class AddressLookupRequest
        {
            public string CountryCode = "GB";
            public string Postcode;
            public int Page;
        }

        public class AddAddressRequest
        {
            public string nickname;
            public bool isDefault;
            public string address1;
            public string address2;
            public string address3;
            public string city;
            public string country;
            public string postCode; 
        }

        /// <summary>
        /// Repeats the fields of AddAddressRequest, plus the Guid of the address to change.
        /// </summary>
        public class UpdateAddressRequest
        {
            public Guid AddressEntityId;
            public string nickname;
            public bool isDefault;
            public string address1;
            public string address2;
            public string address3;
            public string city;
            public string country;
            public string postCode;
        }
        
        public class GetCustomerOrdersRequest
        {        
        }

        public class UpdateIsVisitedOrdersRequest
        {
            public Guid OrderEntityID { get; set; }
        }

        public class GetCustomerOrderRequest
        {        
            public Guid OrderEntityId;
        }

        /// <summary>
        /// A list of order Guids that stays null unless it is sent, so code reading it has to
        /// handle null.
        /// </summary>
        public class HideCustomerOrdersRequest
        {        
            public List<Guid> OrderEntityId;
        }

        /// <summary>
        /// Only EventEntityID is nullable, so a seat can be requested with no event.
        /// </summary>
        public class DeliverySeatRequest
        {        
            public Guid DeliverySeatEntityID { get; set; }
            public Guid TerminalEntityID { get; set; }
            public Guid? EventEntityID { get; set; }
        }

        public class VenuesRequest
        {         
            public Guid CategoryEntityID { get; set; }
            public Guid TerminalEntityID { get; set; }
        }

        /// <summary>
        /// confirm_email sits beside email, and nothing here checks that the two match; iaccept is
        /// false unless it is sent.
        /// </summary>
        public class ContactFormRequest
        {

            public string firstname { get; set; }
            public string lastname { get; set; }
            public string email { get; set; }
            public string phone { get; set; }
            public string message { get; set; }
            public string confirm_email { get; set; }
            public Boolean iaccept { get; set; }
        }

        public class SignupFormRequest
        {

            public string firstname { get; set; }
            public string lastname { get; set; }
            public string email { get; set; }
            public string phone { get; set; }
            public string venuename { get; set; }
            public string venueaddress { get; set; }
            public string ibanumber { get; set; }
            public Boolean iaccept { get; set; }
        }

        public class CookieRequest
        {

            public string consentName { get; set; }
            public string consentValue { get; set; }
            public string ipAddress { get; set; }
        }

    }

    /// <summary>
    /// State and Msg describe the outcome, and Data holds any payload typed as object, so a reader
    /// has to cast it back to its real type.
    /// </summary>
    public class RequestResult
    {
        public RequestState State { get; set; }
        public string Msg { get; set; }
        public object Data { get; set; }
    }
}
