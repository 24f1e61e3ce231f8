/*
 * Wraps the signed-in user's account endpoints: profile, addresses, payment cards, security code,
 * password, biometric and marketing settings. Most methods post through
 * authenticationService.SendRequestAuthAsync, which yields a tuple of the deserialized result and
 * a list of server messages, and success is judged from that result. The forgot-password calls use
 * the inherited SendRequestAsync instead. The methods that change the profile re-fetch it on
 * success, and GetProfile then publishes a ProfileUpdate message to messenger subscribers.
 * SelectedCard is the one piece of state kept between calls; it is re-resolved whenever the card
 * list is fetched. Reset, delete-account and biometric changes also drive their own dialogs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;
using Fenlerel.Common.DataEntities;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using static Fenlerel.Legacy.Common.MobileRequestModels;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
    /// <summary>
    /// Account operations for the signed-in user; each public method makes at most one write
    /// request, plus any follow-up re-fetch.
    /// </summary>
    public class UserService : BaseHttpService, IUserService
    {
        /// <summary>
        /// Sends the authenticated requests and stores the new token after a password change.
        /// </summary>
        private readonly IAuthenticationService authenticationService;
        private readonly IMvxLog log;
        /// <summary>
        /// Receives the ProfileUpdate messages that GetProfile publishes.
        /// </summary>
        private readonly IMvxMessenger messenger;

        /// <summary>
        /// Checks and prompts for fingerprint or face authentication before biometric login is
        /// enabled.
        /// </summary>
        private readonly IBiometricService biometricService;
        /// <summary>
        /// Shows the confirmations, loading indicator and alerts used by the reset, delete and
        /// biometric flows.
        /// </summary>
        private readonly IUserDialogs dialogs;

        /// <summary>
        /// The card currently chosen for payment; UpdateSelectedCard sets it each time
        /// GetPaymentCards runs, and it is null when no cards are known.
        /// </summary>
        public PaymentCardsViewModel SelectedCard { get; set; }

        public UserService(IMvxLogProvider logProvider, IAuthenticationService authenticationService, IMvxMessenger messenger, IBiometricService biometricService, IUserDialogs dialogs)
        {
            this.authenticationService = authenticationService;
            this.messenger = messenger;
            this.biometricService = biometricService;
            this.dialogs = dialogs;
            log = logProvider.GetLogFor<UserService>();
        }

        /// <summary>
        /// Fetches the profile and returns null when either the call result or its response part is
        /// null; the server messages are discarded.
        /// </summary>
        public async Task<CUSTOMER_DETAIL> GetProfile()
        {
            log.Trace("Attempt get profile");
            var (customerDetailResult, _) = await authenticationService.SendRequestAuthAsync<CUSTOMER_DETAIL_Response>(GlobalSettings.Instance.GetProfileEndpoint, HttpMethod.Post, data: "");
            if (customerDetailResult?.response != null)
            {
                // Publishing before returning lets other subscribers see the new profile,
                // including when this is called as a refresh after an update.
                messenger.Publish(new UserMessage(this, UserMessage.ReasonCode.ProfileUpdate, customerDetailResult.response));
                return customerDetailResult.response;
            }
            else
            {
                log.Error("Could not retrieve profile");
            }

            return null;
        }

        /// <summary>
        /// Returns success only when the update returned a result and the follow-up profile fetch
        /// also succeeded; the update's messages are returned in both cases so the caller can show
        /// them.
        /// </summary>
        public async Task<(bool success, List<Message> errors)> UpdateProfile(UpdateProfileRequest newProfile)
        {
            var (result, messages) = await authenticationService.SendRequestAuthAsync<CUSTOMER_DETAIL_Response>(GlobalSettings.Instance.UpdateProfileEndpoint, HttpMethod.Post, data: newProfile);
            if (result != null)
            {
                log.Trace("Profile updated");
                // The re-fetch publishes ProfileUpdate, so subscribers pick up the saved values
                // without a separate call.
                return (await GetProfile() != null, messages);
            }
            else
            {
                log.Error("Could not update profile");
            }

            return (false, messages);
        }

        /// <summary>
        /// Never returns null: a failed call yields an empty list, so callers can bind or count
        /// without a null check.
        /// </summary>
        public async Task<IList<Address>> GetAddresses()
        {
            var (result, messages) = await authenticationService.SendRequestAuthAsync<IList<Address>>(GlobalSettings.Instance.GetAddressesEndpoint, HttpMethod.Post, data: new BasicRequest());
            if (result != null)
            {
                log.Trace($"Retrieved {result.Count} addresses");
            }
            else
            {
                // Only the first server message is logged; any further messages are dropped.
                if (messages != null && messages.Count > 0)
                    log.Warn("Could not retrieve addresses: " + messages[0].text);
                else
                    log.Warn("Could not retrieve addresses: no error returned");

                result = new List<Address>();
            }

            return result;
        }

        public async Task<bool> AddAddress(Address address)
        {
            // AddressEntityID is not copied, so the server assigns the identity of the new
            // address.
            var request = new AddAddressRequest()
            {
                address1 = address.Address1,
                address2 = address.Address2,
                address3 = address.Address3,
                city = address.City,
                country = address.Country,
                postCode = address.PostCode,
                nickname = address.Nickname,
                isDefault = address.IsDefault
            };

            var (result, messages) = await authenticationService.SendRequestAuthAsync<ADD_ADDRESS_Response>(GlobalSettings.Instance.AddAddressEndpoint, HttpMethod.Post, data: request);
            // Success depends only on a non-null result; the response inside it may still be null,
            // hence the conditional access when logging the new ID.
            if (result != null)
            {
                log.Trace($"Added address {result.response?.AddressEntityID}");
            }
            else
            {
                if (messages != null && messages.Count > 0)
                    log.Warn("Could not add address: " + messages[0].text);
                else
                    log.Warn("Could not add address: no error returned");

                return false;
            }

            return true;
        }

        public async Task<bool> UpdateAddress(Address address)
        {
            // Same mapping as AddAddress plus AddressEntityId, which tells the server which stored
            // address to overwrite.
            var request = new UpdateAddressRequest()
            {
                AddressEntityId = address.AddressEntityID,
                address1 = address.Address1,
                address2 = address.Address2,
                address3 = address.Address3,
                city = address.City,
                country = address.Country,
                postCode = address.PostCode,
                nickname = address.Nickname,
                isDefault = address.IsDefault
            };

            // The update endpoint is read as ADD_ADDRESS_Response, the same shape the add endpoint
            // returns.
            var (result, messages) = await authenticationService.SendRequestAuthAsync<ADD_ADDRESS_Response>(GlobalSettings.Instance.UpdateAddressEndpoint, HttpMethod.Post, data: request);
            if (result != null)
            {
                log.Trace($"Updated address {result.response?.AddressEntityID}");
            }
            else
            {
                if (messages != null && messages.Count > 0)
                    log.Warn("Could not update address: " + messages[0].text);
                else
                    log.Warn("Could not update address: no error returned");

                return false;
            }

            return true;
        }

        public async Task<bool> DeleteAddress(Guid addressEntityId)
        {
            var request = new AddressRequest()
            {
                AddressEntityID = addressEntityId
            };

            // The endpoint answers with a bare bool, so success is just that value rather than a
            // null check.
            var (result, messages) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.DeleteAddressEndpoint, HttpMethod.Post, data: request);
            if (result)
            {
                log.Trace($"Deleted address {addressEntityId}");
            }
            else
            {
                if (messages != null && messages.Count > 0)
                    log.Warn("Could not delete address: " + messages[0].text);
                else
                    log.Warn("Could not delete address: no error returned");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the lookup result unchanged, which may be null; the messages are discarded and
        /// nothing is logged.
        /// </summary>
        public async Task<AddressSearch> AddressLookup(AddressLookupRequest request)
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<AddressSearch>(GlobalSettings.Instance.AddressLookupEndpoint, HttpMethod.Post, data: request);
            return result;
        }

        /// <summary>
        /// May return null on failure, and UpdateSelectedCard still runs then, so a failed fetch
        /// clears SelectedCard.
        /// </summary>
        public async Task<List<PaymentCardsViewModel>> GetPaymentCards()
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<List<PaymentCardsViewModel>>(GlobalSettings.Instance.GetPaymentCardsEndpoint, HttpMethod.Post, data: "");
            
            if (result != null)
            {
                log.Trace($"Retrieved {result.Count} payment cards");
            }
            else
            {
                log.Warn("Could not retrieve payment cards");
            }

            UpdateSelectedCard(result);
            return result;
        }

        /// <summary>
        /// Keeps the previous choice if that card is still listed; otherwise picks the default
        /// card, then the first card. For example, if the selected card X is missing from a new
        /// list [A, B(default)], Find returns null and the fallback picks A, not the default B,
        /// because the default is only consulted when nothing was selected before.
        /// </summary>
        private void UpdateSelectedCard(List<PaymentCardsViewModel> cards)
        {
            // A null or empty list leaves nothing to select, so SelectedCard is cleared.
            if (cards == null || cards.Count == 0)
            {
                SelectedCard = null;
                return;
            }

            if (SelectedCard != null)
            {
                // The lambda reads the old SelectedCard while Find runs, before the assignment
                // replaces it.
                SelectedCard = cards.Find(item => item.PaymentCardsEntityID == SelectedCard.PaymentCardsEntityID);
            }
            else
            {
                SelectedCard = cards.Find(item => item.IsDefault);
            }

            // Covers a previous card that vanished and a list with no default card.
            if (SelectedCard == null && cards.Count > 0)
            {
                SelectedCard = cards[0];
            }
        }

        /// <summary>
        /// Returns the server's verdict on the entered code; a rejected code and a failed call are
        /// not told apart here.
        /// </summary>
        public async Task<bool> CheckSecurityCode(int code)
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.CheckSecurityCodeEndpoint, HttpMethod.Post, data: new SecurityCodeRequest() { securityCode = code });
            return result;
        }

        public async Task<bool> HasSecurityCode()
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.HasSecurityCodeEndpoint, HttpMethod.Post, data: new BasicRequest());
            return result;
        }

        /// <summary>
        /// Success means only that a response came back; its contents are not checked.
        /// </summary>
        public async Task<bool> AddSecurityCode(int code)
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<SecurityCodeResponse>(GlobalSettings.Instance.AddSecurityCodeEndpoint, HttpMethod.Post, data: new SecurityCodeRequest() { securityCode = code });
            return result != null;
        }

        /// <summary>
        /// checkCode is the current code the server verifies before storing newCode.
        /// </summary>
        public async Task<bool> ChangeSecurityCode(int checkCode, int newCode)
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<SecurityCodeResponse>(GlobalSettings.Instance.ChangeSecurityCodeEndpoint, HttpMethod.Post, data: new ChangeSecurityCodeRequest() { securityCode = checkCode, newSecurityCode = newCode });
            return result != null;
        }

        /// <summary>
        /// Returns true only if the user confirms and the server returns a response; cancelling
        /// returns false without a request.
        /// </summary>
        public async Task<bool> ResetSecurityCode()
        {
            var resetConfirm = await dialogs.ConfirmAsync(new ConfirmConfig()
            {
                Title = "Reset Security Code",
                Message = "If you reset your security code any payment methods you have will be removed! You will need to set these up again before you can place an order. Are you sure you want to continue?",
                CancelText = "Cancel",
                OkText = "Continue"
            });

            if (resetConfirm)
            {
                // The loading indicator covers only the request, and it is hidden before any error
                // alert so the alert is not shown beneath it.
                dialogs.ShowLoading("Processing");
                var (result, _) = await authenticationService.SendRequestAuthAsync<SecurityCodeResponse>(GlobalSettings.Instance.ResetSecurityCodeEndpoint, HttpMethod.Post, data: new ResetSecurityCodeRequest());
                dialogs.HideLoading();

                if (result != null)
                {
                    return true;
                }
                else
                {
                    await dialogs.AlertAsync("Could not reset security code.", "Error");
                }
            }

            return false;
        }

        /// <summary>
        /// Needs two separate confirmations before the delete request is sent; cancelling either
        /// returns false with no request.
        /// </summary>
        public async Task<bool> DeleteAccount()
        {
            var firstConfirm = await dialogs.ConfirmAsync(new ConfirmConfig()
            {
                Title = "Delete Account",
                Message = "Are you sure you want to delete your account?",
                CancelText = "Cancel",
                OkText = "Continue"
            });

            if (firstConfirm)
            {
                var deleteConfirm = await dialogs.ConfirmAsync(new ConfirmConfig()
                {
                    Title = "Delete Account",
                    Message = "All your account details will be deleted, this cannot be undone! Are you sure you want to continue?",
                    CancelText = "Cancel",
                    OkText = "Continue"
                });

                if (deleteConfirm)
                {
                    dialogs.ShowLoading("Processing");
                    var (result, messages) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.DeleteAccountEndpoint, HttpMethod.Post, data: new DeleteAccountRequest());
                    dialogs.HideLoading();

                    if (result)
                    {
                        await dialogs.AlertAsync("Your account has been sucessfully deleted!", "Delete Account");
                        return true;
                    }
                    else
                    {
                        // Shows the first server message if there is one, otherwise a generic
                        // text.
                        await dialogs.AlertAsync(messages.Count > 0 ? messages[0].text : "Unknown error", "Could not delete account!");
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Does not refresh the card list or SelectedCard; callers that need them current must call
        /// GetPaymentCards.
        /// </summary>
        public async Task<bool> DeletePaymentMethod(Guid paymentCardsEntityID)
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.DeletePaymentMethodEndpoint, HttpMethod.Post, data: new DeletePaymentCardRequest() { PaymentCardsEntityID = paymentCardsEntityID });
            return result;
        }

        public async Task<bool> SetDefaultPaymentMethod(Guid paymentCardsEntityID, bool isDefault)
        {
            // Reuses DeletePaymentCardRequest with setAsDefault to carry the default flag for this
            // endpoint.
            var (result, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.SetDefaultPaymentMethodEndpoint, HttpMethod.Post, data: new DeletePaymentCardRequest() { PaymentCardsEntityID = paymentCardsEntityID, setAsDefault = isDefault });
            if (result)
            {
                // The re-fetch runs UpdateSelectedCard, which keeps the current selection if it is
                // still listed rather than switching to the new default.
                await GetPaymentCards();
            }

            return result;
        }

        /// <summary>
        /// The server answers with a login response; its token replaces the stored one, since the
        /// previous token may no longer be accepted.
        /// </summary>
        public async Task<bool> ChangePassword(string currentPassword, string newPassword)
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<LOGIN_Response>(GlobalSettings.Instance.ChangePasswordEndpoint, HttpMethod.Post, data: new ChangePasswordRequest() { newPassword = newPassword, password = currentPassword });

            if (result != null)
            {
                await authenticationService.SetAuthenticationToken(result.response?.token);
            }

            // Success means only that a response came back, whether or not it carried a token.
            return result != null;
        }

        /// <summary>
        /// Sent with the base SendRequestAsync instead of the authenticated path; the messages are
        /// returned so the screen can explain a failure.
        /// </summary>
        public async Task<(bool success, List<Message> errors)> ForgotPassword(string email, string phoneNumber)
        {
            var (result, messages) = await SendRequestAsync<PASSWORD_REMINDER_Response>(GlobalSettings.Instance.ForgotPasswordEndpoint, HttpMethod.Post, data: new ForgotPasswordRequest() { email = email, phone = phoneNumber });
            return (result != null, messages);
        }

        public async Task<bool> CheckConfirmationCode(string email, string phoneNumber, int code)
        {
            // The code is sent as text from an int, so 4821 becomes "4821" and any leading zero
            // typed by the user is not kept.
            var (result, _) = await SendRequestAsync<bool>(GlobalSettings.Instance.CheckConfirmationCodeEndpoint, HttpMethod.Post, data: new ForgotPasswordSetNewRequest() { email = email, phone = phoneNumber, code = code.ToString() });
            return result;
        }

        /// <summary>
        /// Repeats the email, phone and code checked earlier, together with the new password, in
        /// one request.
        /// </summary>
        public async Task<bool> ForgotPasswordConfirmation(string email, string phoneNumber, int code, string newPassword)
        {
            var (result, _) = await SendRequestAsync<PASSWORD_REMINDER_Response>(GlobalSettings.Instance.ForgotPasswordConfirmationEndpoint, HttpMethod.Post, data: new ForgotPasswordSetNewRequest() { email = email, phone = phoneNumber, code = code.ToString(), password = newPassword });
            return result != null;
        }

        /// <summary>
        /// Enabling requires biometrics to be available and a successful prompt before the server
        /// is told; any failure returns false with no request. Disabling skips these checks and
        /// goes straight to the server.
        /// </summary>
        public async Task<bool> UpdateFingerPrintEnabled(bool enabled)
        {
            if (enabled)
            {
                var fingerPrintStatus = await biometricService.IsAvailableAsync();
                if (fingerPrintStatus == FingerprintAvailability.Available)
                {
                    var authRequest = await biometricService.AuthenticateAsync("Please authenticate to enable biometric security.");
                    if (!authRequest.Authenticated)
                        return false;
                }
                else
                {
                    // Only missing permission or missing face enrolment gets an explanatory alert;
                    // any other unavailable status returns false silently.
                    if (fingerPrintStatus == FingerprintAvailability.NoPermission || fingerPrintStatus == FingerprintAvailability.NoFace)
                    {
                        // The wording differs only so that it names the biometric feature used on
                        // each platform.
                        if (Device.RuntimePlatform == Device.iOS)
                            await dialogs.AlertAsync("Please enable Face/Touch ID in your settings for this app.", "Permission Denied");
                        else
                            await dialogs.AlertAsync("Please enable Face/Fingerprint ID in your settings for this app.", "Permission Denied");
                    }
                    return false;
                }
            }

            var (result, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.UpdateFingerPrintEnabledEndpoint, HttpMethod.Post, data: new UpdateFingerPrintRequest() { IsFingerPrintEnabled = enabled });
            if (result)
            {
                // The refresh publishes ProfileUpdate so screens show the new biometric setting.
                await GetProfile();
            }

            return result;
        }

        /// <summary>
        /// Saves the marketing preference and refreshes the profile on success, like
        /// UpdateFingerPrintEnabled but with no device checks.
        /// </summary>
        public async Task<bool> UpdateMarketingEnabled(bool enabled)
        {
            var (result, _) = await authenticationService.SendRequestAuthAsync<bool>(GlobalSettings.Instance.UpdateMarketingEnabledEndpoint, HttpMethod.Post, data: new UpdateMarketingEnabledRequest() { MarketingEnabled = enabled });
            if (result)
            {
                await GetProfile();
            }

            return result;
        }
    }
}
