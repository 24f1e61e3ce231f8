/*
 * Declares the asynchronous contract for the user's profile, payment cards, security code,
 * password recovery, addresses and fingerprint and marketing settings. Most operations report only
 * a bool, while UpdateProfile and ForgotPassword return a tuple pairing the success flag with a
 * list of Message errors. SelectedCard is the only state the contract exposes, a settable card
 * kept on the service rather than passed into each call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using static Fenlerel.Legacy.Common.MobileRequestModels;

namespace Fenlerel.Mobile.v2.Services.Interfaces
{
    public interface IUserService
    {
        PaymentCardsViewModel SelectedCard { get; set; }

        Task<CUSTOMER_DETAIL> GetProfile();
        Task<(bool success, List<Message> errors)> UpdateProfile(UpdateProfileRequest newProfile);
        Task<List<PaymentCardsViewModel>> GetPaymentCards();


        Task<bool> CheckSecurityCode(int code);
        Task<bool> HasSecurityCode();
        Task<bool> AddSecurityCode(int code);
        /// <summary>
        /// checkCode is the current code, given alongside the replacement.
        /// </summary>
        Task<bool> ChangeSecurityCode(int checkCode, int newCode);
        Task<bool> ResetSecurityCode();
        Task<bool> DeleteAccount();

        Task<bool> DeletePaymentMethod(Guid paymentCardsEntityID);
        Task<bool> SetDefaultPaymentMethod(Guid paymentCardsEntityID, bool isDefault);
        Task<bool> ChangePassword(string currentPassword, string newPassword);
        Task<bool> UpdateFingerPrintEnabled(bool enabled);

        Task<(bool success, List<Message> errors)> ForgotPassword(string email, string phoneNumber);
        Task<bool> CheckConfirmationCode(string email, string phoneNumber, int code);
        /// <summary>
        /// Takes the same email, phone number and code as CheckConfirmationCode, plus the new
        /// password.
        /// </summary>
        Task<bool> ForgotPasswordConfirmation(string email, string phoneNumber, int code, string newPassword);
        Task<IList<Address>> GetAddresses();
        Task<bool> AddAddress(Address address);
        Task<bool> UpdateAddress(Address address);
        Task<bool> DeleteAddress(Guid addressEntityId);
        Task<AddressSearch> AddressLookup(AddressLookupRequest request);
        Task<bool> UpdateMarketingEnabled(bool enabled);

    }
}
