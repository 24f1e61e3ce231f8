/*
 * Drives a single form for adding a new address and for editing or deleting an existing one. Which
 * mode applies depends on whether Prepare receives an address. Prepare copies an existing address
 * into the bindable fields and keeps the original object, so OnUpdate and OnDelete can write back
 * to it. Saving is gated by the NicknameValid and PostCodeValid flags; success closes the page and
 * failure shows an alert. OnFind runs a paged postcode lookup and fills the fields from the
 * address the user picks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.FieldBinding;
using static Fenlerel.Legacy.Common.MobileRequestModels;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class AddAddressViewModel : ExtMvxNavigationViewModel<Address>
    {
        private readonly IUserService userService;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// Set only in edit mode. OnUpdate and OnDelete use it, so they rely on Prepare having
        /// received a non-null address.
        /// </summary>
        private Address updateAddress;

        public INC<bool> IsUpdate = new NC<bool>(false);
        public INC<string> Nickname = new NC<string>("");
        public INC<string> Address1 = new NC<string>("");
        public INC<string> Address2 = new NC<string>("");
        public INC<string> Address3 = new NC<string>("");
        public INC<string> City = new NC<string>("");
        public INC<string> PostCode = new NC<string>("");
        /// <summary>
        /// New addresses default to country UK and to being the default address.
        /// </summary>
        public INC<string> Country = new NC<string>("UK");
        public INC<bool> IsDefaultAddress = new NC<bool>(true);
        /// <summary>
        /// No member here sets these flags. They start false, so ValidateAddress fails until both
        /// are set true from outside this class.
        /// </summary>
        public INC<bool> NicknameValid = new NC<bool>();
        public INC<bool> PostCodeValid = new NC<bool>();

        public AddAddressViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService, IUserService userService,
            IUserDialogs userDialogs)
            : base(logProvider, navigationService)
        {
            this.userService = userService;
            this.userDialogs = userDialogs;
            ClosePageOnLogout = true;
        }

        public override void Prepare(Address existingAddress)
        {
            if (existingAddress != null)
            {
                UseAddress(existingAddress);
                updateAddress = existingAddress;
                IsUpdate.Value = true;
                Title = "Update Address";
            }
            else
            {
                IsUpdate.Value = false;
                Title = "Add Address";
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
        }

        public async Task OnAdd()
        {
            if (ValidateAddress())
            {
                // The id is passed as Guid.Empty; no id is generated here.
                Address address = new Address(Guid.Empty, Nickname.Value, PostCode.Value, Address1.Value, Address2.Value, Address3.Value, City.Value, Country.Value);
                address.IsDefault = IsDefaultAddress.Value;

                if (await userService.AddAddress(address))
                {
                    await NavigationService.Close(this);
                }
                else
                {
                    await userDialogs.AlertAsync("Could not add addresss!", "Error", "Ok", null);
                }
            }
            else
            {
                await userDialogs.AlertAsync("Please complete required fields!", "Incomplete");
            }
        }

        public async Task OnUpdate()
        {
            if (ValidateAddress())
            {
                // The kept object is changed in place before the service call, so these values
                // stay on it even if UpdateAddress returns false.
                updateAddress.Nickname = Nickname.Value;
                updateAddress.PostCode = PostCode.Value;
                updateAddress.Address1 = Address1.Value;
                updateAddress.Address2 = Address2.Value;
                updateAddress.Address3 = Address3.Value;
                updateAddress.City = City.Value;
                updateAddress.Country = Country.Value;
                updateAddress.IsDefault = IsDefaultAddress.Value;
                
                if (await userService.UpdateAddress(updateAddress))
                {
                    await NavigationService.Close(this);
                }
                else
                {
                    await userDialogs.AlertAsync("Could not update addresss!", "Error", "Ok", null);
                }
            }
            else
            {
                await userDialogs.AlertAsync("Please complete required fields!", "Incomplete");
            }
        }

        private void UseAddress(Address newAddress)
        {
            Nickname.Value = newAddress.Nickname;
            Address1.Value = newAddress.Address1;
            Address2.Value = newAddress.Address2;
            Address3.Value = newAddress.Address3;
            City.Value = newAddress.City;
            PostCode.Value = newAddress.PostCode;
            Country.Value = newAddress.Country;
            IsDefaultAddress.Value = newAddress.IsDefault;
        }

        public async Task OnDelete()
        {
            // Nothing is sent to the service unless the user confirms.
            if (await userDialogs.ConfirmAsync("Are you sure you want to delete this address?", "Delete", "Yes", "Cancel"))
            {
                if (await userService.DeleteAddress(updateAddress.AddressEntityID))
                {
                    await NavigationService.Close(this);
                }
                else
                {
                    await userDialogs.AlertAsync("Could not delete addresss!", "Error", "Ok");
                }
            }
        }

        /// <summary>
        /// While a search runs, further OnFind calls return at once instead of starting a parallel
        /// lookup.
        /// </summary>
        private bool findingAddresses = false;
        public async Task OnFind()
        {
            if (findingAddresses)
            {
                return;
            }
            findingAddresses = true;

            // Pages start at 0. Each More... choice sets page to the NextPage of the last result
            // and repeats the request.
            int page = 0;
            AddressSearch addressLookupResult;
            do
            {
                userDialogs.ShowLoading("Searching...");
                addressLookupResult = await userService.AddressLookup(new AddressLookupRequest
                {
                    Postcode = PostCode.Value,
                    CountryCode = "GB",
                    Page = page
                });
                userDialogs.HideLoading();

                // A null result or a total of zero ends the search with no alert.
                if (addressLookupResult == null || addressLookupResult.TotalAddresses <= 0)
                {
                    break;
                }

                // Each address is shown by its Address1 line. IndexOf later maps the chosen text
                // back to the first address with that line, so duplicate lines resolve to the
                // first one.
                List<string> buttons = addressLookupResult.Addresses.ConvertAll(item => item.Address1);
                if (addressLookupResult.NextPage.HasValue)
                {
                    // More... is offered only when the next page differs from the current one. For
                    // example, CurrentPage 2 with NextPage 3 adds it, while NextPage 2 does not,
                    // so a last page cannot loop back to itself.
                    if (addressLookupResult.NextPage.Value != addressLookupResult.CurrentPage)
                    {
                        buttons.Add("More...");
                    }
                }

                string choice = await userDialogs.ActionSheetAsync("Choose Address", "Cancel", null, null, buttons.ToArray());
                // ActionSheetAsync returns the label of the tapped button, so Cancel and More...
                // are recognised by their text.
                if (choice == "More...")
                {
                    page = addressLookupResult.NextPage.Value;
                }
                else if (choice == "Cancel")
                {
                    break;
                }
                else
                {
                    int index = buttons.IndexOf(choice);
                    // Only an index that lies within the returned addresses is applied.
                    if (index >= 0 && index < addressLookupResult.Addresses.Count)
                    {
                        // UseAddress overwrites IsDefaultAddress from the lookup result, so the
                        // user's current choice is saved and restored around it.
                        bool isDefault = IsDefaultAddress.Value;
                        UseAddress(addressLookupResult.Addresses[index]);
                        IsDefaultAddress.Value = isDefault;
                    }
                    break;
                }
            } while (addressLookupResult != null);

            findingAddresses = false;
        }

        public bool ValidateAddress()
        {
            // Only the two flags are checked; the field values themselves are never inspected
            // here.
            if (NicknameValid.Value && PostCodeValid.Value)
            {
                return true;
            }
            return false;
        }
    }
}
