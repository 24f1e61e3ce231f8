// Stand-in for the app's backend API server: the in-memory state (the seed catalogue, plus customers, tokens,
// security codes, addresses, cards, consents, orders and messages made at run time) and the account, address,
// card, consent and venue operations. Every call is made under lock (store); the routes in Program.cs do that.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Fenlerel.Common.DataEntities;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Common.DomainClasses.Interfaces;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses.Mobile;
using Fenlerel.Common.DomainClasses.ViewModels;
using Fenlerel.Common.Models.Requests;
using Fenlerel.Legacy.Common;
using static Fenlerel.Legacy.Common.MobileRequestModels;

namespace Fenlerel.Api
{
    /// <summary>
    /// The catalogue read from seed.json. Dates written as "@now-1d" or "@local+1d 18:00" are computed at load.
    /// </summary>
    public class Seed
    {
        public List<CategoryEntity> Categories { get; set; } = new List<CategoryEntity>();
        public List<Tag> Tags { get; set; } = new List<Tag>();
        public List<Venue> Venues { get; set; } = new List<Venue>();
        public List<VenueCategoriesEntity> VenueCategories { get; set; } = new List<VenueCategoriesEntity>();
        public List<TagVenue> TagVenues { get; set; } = new List<TagVenue>();
        public List<Terminal> Terminals { get; set; } = new List<Terminal>();
        public List<Event> Events { get; set; } = new List<Event>();
        public List<PriceLevel> PriceLevels { get; set; } = new List<PriceLevel>();
        public List<TerminalEvents> TerminalEvents { get; set; } = new List<TerminalEvents>();
        public List<Schedule> Schedules { get; set; } = new List<Schedule>();
        public List<ScheduleInstance> ScheduleInstances { get; set; } = new List<ScheduleInstance>();
        public List<Menu> Menus { get; set; } = new List<Menu>();
        public List<Product> Products { get; set; } = new List<Product>();
        public List<TablePlan> TablePlans { get; set; } = new List<TablePlan>();
        public List<DeliverySeat> DeliverySeats { get; set; } = new List<DeliverySeat>();
        public List<User> Users { get; set; } = new List<User>();
        public List<Address> PostcodeAddresses { get; set; } = new List<Address>();
        public List<PromotionCode> PromotionCodes { get; set; } = new List<PromotionCode>();
        public JObject RemoteConfig { get; set; } = new JObject();
    }

    public partial class Store
    {
        public static readonly TimeZoneInfo London = TimeZoneInfo.FindSystemTimeZoneById("Europe/London");
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public Seed Seed { get; }
        public List<Customer> Customers { get; } = new List<Customer>();
        /// <summary>Customer tokens, kept as hashes; a token whose customer is gone is unknown.</summary>
        public List<MobileAPILogin> Sessions { get; } = new List<MobileAPILogin>();
        public List<UserToken> MerchantTokens { get; } = new List<UserToken>();
        public List<SecurityCodes> SecurityCodes { get; } = new List<SecurityCodes>();
        public List<Address> Addresses { get; } = new List<Address>();
        public List<CustomerConsentEntity> Consents { get; } = new List<CustomerConsentEntity>();
        public List<Order> Orders { get; } = new List<Order>();
        public List<Memo> Memos { get; } = new List<Memo>();
        /// <summary>Push notifications that would have been sent: {title, body, orderEntityID}.</summary>
        public List<JObject> Notifications { get; } = new List<JObject>();
        public int NextOrderRef { get; set; } = 1001;

        readonly ILogger log;
        readonly SecurityService security = new SecurityService();

        public Store(string seedPath, ILogger log)
        {
            this.log = log;
            var now = DateTime.UtcNow;
            JToken json;
            using (var reader = new JsonTextReader(File.OpenText(seedPath)) { FloatParseHandling = FloatParseHandling.Decimal })
            {
                json = JToken.Load(reader);
            }
            foreach (var value in json.SelectTokens("$..*").OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v).StartsWith("@")).ToList())
            {
                value.Value = SeedDate((string)value, now);
            }
            Seed = json.ToObject<Seed>();

            foreach (var user in Seed.Users)
            {
                user.Password = Hash(user.Password);
            }
            foreach (var instance in Seed.ScheduleInstances)
            {
                instance.Schedule = Seed.Schedules.FirstOrDefault(s => s.ScheduleEntityID == instance.ScheduleEntityID);
            }
            foreach (var terminal in Seed.Terminals)
            {
                terminal.VenueName = Venue(terminal.VenueEntityID)?.Name;
                terminal.ScheduleInstances = InstancesFor(terminal.TerminalEntityID);
            }
        }

        /// <summary>"@now", "@now-1d", "@now+90m" (UTC now plus an offset) or "@local+1d 18:00" (London wall clock, as UTC).</summary>
        static DateTime SeedDate(string text, DateTime now)
        {
            var m = Regex.Match(text, @"^@(now|local)(?:([+-]\d+)([mhd]))?(?: (\d{1,2}):(\d{2}))?$");
            if (!m.Success)
            {
                throw new FormatException("Unknown seed date: " + text);
            }
            var offset = TimeSpan.Zero;
            if (m.Groups[2].Success)
            {
                var n = int.Parse(m.Groups[2].Value, Inv);
                offset = m.Groups[3].Value == "m" ? TimeSpan.FromMinutes(n) : m.Groups[3].Value == "h" ? TimeSpan.FromHours(n) : TimeSpan.FromDays(n);
            }
            if (m.Groups[1].Value == "now")
            {
                return now + offset;
            }
            var local = TimeZoneInfo.ConvertTimeFromUtc(now, London).Date + offset;
            if (m.Groups[4].Success)
            {
                local += new TimeSpan(int.Parse(m.Groups[4].Value, Inv), int.Parse(m.Groups[5].Value, Inv), 0);
            }
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), London);
        }

        // ---- helpers -------------------------------------------------------------------------------------------

        public string Hash(string text) => security.GetSha256Hash(text ?? "");

        public static ERROR_Response Fail(string text, params Message[] more)
        {
            var error = new ERROR_Response(text);
            error.response.success = 0;
            error.response.messages.AddRange(more);
            return error;
        }

        static LOGIN_Response LoginOk(string token) =>
            new LOGIN_Response { response = new LOGIN_Response_Response { token = token, messages = new List<Message>() } };

        static bool ValidEmail(string email) => !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        static string Url(string baseUrl, string path) =>
            string.IsNullOrEmpty(path) || path.StartsWith("http") ? path : baseUrl + "/" + path.TrimStart('/');

        public Venue Venue(Guid id) => Seed.Venues.FirstOrDefault(v => v.VenueEntityID == id && v.IsActive);

        /// <summary>A terminal of an active venue (terminals have no active flag of their own).</summary>
        public Terminal Terminal(Guid id) => Seed.Terminals.FirstOrDefault(t => t.TerminalEntityID == id && Venue(t.VenueEntityID) != null);

        public Event Event(Guid id) => Seed.Events.FirstOrDefault(e => e.EventEntityID == id && !e.IsDeleted && Venue(e.VenueEntityID) != null);

        public List<ScheduleInstance> InstancesFor(Guid targetId) => Seed.ScheduleInstances.Where(i => i.TargetEntityID == targetId).ToList();

        Customer FindByEmail(string email) =>
            string.IsNullOrWhiteSpace(email) ? null : Customers.FirstOrDefault(c => string.Equals(c.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));

        SecurityCodes CodeOf(Customer c) => SecurityCodes.FirstOrDefault(s => s.CustomerEntityID == c.CustomerEntityID);

        // ---- tokens --------------------------------------------------------------------------------------------

        public Customer CustomerForToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            var hash = Hash(token);
            var session = Sessions.FirstOrDefault(s => s.AccessTokenHash == hash && s.DateLoggedOut == null);
            return session == null ? null : Customers.FirstOrDefault(c => c.CustomerEntityID == session.CustomerEntityID);
        }

        public User MerchantForToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            var hash = Hash(token);
            var entry = MerchantTokens.FirstOrDefault(t => t.AccessTokenHash == hash);
            return entry == null ? null : Seed.Users.FirstOrDefault(u => u.Id == entry.UserId && u.IsActive);
        }

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        string IssueToken(Customer c, string deviceId, string firebaseId, string clientType)
        {
            var token = NewToken();
            Sessions.Add(new MobileAPILogin
            {
                CustomerEntityID = c.CustomerEntityID,
                AccessTokenHash = Hash(token),
                AccessTokenExpiresDateTime = DateTimeOffset.UtcNow.AddYears(1),
                FirebaseID = firebaseId,
                ClientType = clientType
            });
            log.LogInformation("Customer {Email} signed in ({Client}) on device {Device}, push token {Firebase}", c.Email, clientType, deviceId, firebaseId);
            return token;
        }

        // ---- sign-in and registration (E1-E6) ------------------------------------------------------------------

        public object Login(LoginRequest r)
        {
            var c = FindByEmail(r?.email);
            if (c == null || c.Password == null || c.Password != Hash(r.password))
            {
                return Fail("Email or password is incorrect");
            }
            return LoginOk(IssueToken(c, r.deviceID, r.firebaseID, "email"));
        }

        public object Register(RegisterRequest r)
        {
            if (r == null || !ValidEmail(r.email))
            {
                return Fail("Please enter a valid email address");
            }
            if (FindByEmail(r.email) != null)
            {
                return Fail("An account with this email address already exists");
            }
            if (string.IsNullOrEmpty(r.password))
            {
                return Fail("Please enter a password");
            }
            DateTime.TryParseExact(r.birthday, "yyyy-MM-dd", Inv, DateTimeStyles.None, out var birthday);
            var c = new Customer
            {
                Firstname = r.firstname,
                Lastname = r.lastname,
                Gender = r.gender,
                DateOfBirth = birthday,
                Email = r.email.Trim(),
                Password = Hash(r.password),
                Phone = r.phone,
                Terms = r.terms,
                Marketing = r.marketing,
                StaffDiscountPercentage = 0,
                SerialNumber = Guid.NewGuid().ToString()
            };
            Customers.Add(c);
            log.LogInformation("Registered customer {Email} ({Id})", c.Email, c.CustomerEntityID);
            var token = IssueToken(c, r.deviceID, r.firebaseID, "register");
            return new REGISTER_Response { response = new REGISTER_Response_Response { token = token, messages = new List<Message>() } };
        }

        public object LoginFacebook(FacebookLoginRequest r)
        {
            if (string.IsNullOrEmpty(r?.userID) || string.IsNullOrEmpty(r.accessToken))
            {
                return Fail("Could not log in with Facebook");
            }
            var c = SocialCustomer(x => x.FB_UserId == r.userID, x => x.FB_UserId = r.userID, r.email, r.first_name ?? r.name, r.last_name);
            return LoginOk(IssueToken(c, r.deviceID, r.firebaseID, "facebook"));
        }

        public object LoginApple(AppleLoginRequest r)
        {
            if (string.IsNullOrEmpty(r?.UserId))
            {
                return Fail("Could not log in with Apple");
            }
            var (first, last) = SplitName(r.Name);
            var c = SocialCustomer(x => x.APL_UserId == r.UserId, x => x.APL_UserId = r.UserId, r.Email, first, last);
            return LoginOk(IssueToken(c, r.DeviceID, r.FirebaseID, "apple"));
        }

        public object LoginGoogle(GoogleLoginRequest r)
        {
            if (string.IsNullOrEmpty(r?.UserId))
            {
                return Fail("Could not log in with Google");
            }
            var (first, last) = SplitName(r.Name);
            var c = SocialCustomer(x => x.GLE_UserId == r.UserId, x => x.GLE_UserId = r.UserId, r.Email, first, last);
            return LoginOk(IssueToken(c, r.DeviceID, r.FirebaseID, "google"));
        }

        static (string, string) SplitName(string name)
        {
            var parts = (name ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            return (parts.Length > 0 ? parts[0] : "", parts.Length > 1 ? parts[1] : "");
        }

        /// <summary>By the provider's user id, else by email (then linked), else a new customer without a password.</summary>
        Customer SocialCustomer(Func<Customer, bool> byProviderId, Action<Customer> link, string email, string first, string last)
        {
            var c = Customers.FirstOrDefault(byProviderId) ?? FindByEmail(email);
            if (c == null)
            {
                c = new Customer { Email = email?.Trim(), Firstname = first ?? "", Lastname = last ?? "", SerialNumber = Guid.NewGuid().ToString() };
                Customers.Add(c);
                log.LogInformation("Registered customer {Email} ({Id}) from a social sign-in", c.Email, c.CustomerEntityID);
            }
            link(c);
            return c;
        }

        public RequestResult MerchantLogin(User r)
        {
            var user = Seed.Users.FirstOrDefault(u => u.IsActive && string.Equals(u.Username, r?.Username, StringComparison.OrdinalIgnoreCase));
            if (user == null || user.Password != Hash(r.Password))
            {
                return new RequestResult { State = RequestState.Failed, Msg = "Invalid username or password" };
            }
            var token = NewToken();
            MerchantTokens.Add(new UserToken { UserId = user.Id, AccessTokenHash = Hash(token), AccessTokenExpiresDateTime = DateTimeOffset.UtcNow.AddYears(1) });
            user.LastLoggedIn = DateTimeOffset.UtcNow;
            log.LogInformation("Merchant {User} signed in", user.Username);
            return new RequestResult
            {
                State = RequestState.Success,
                Msg = "",
                Data = new { id = user.Id.ToString(Inv), apikey = user.SerialNumber ?? "", name = user.DisplayName, accessToken = token }
            };
        }

        // ---- profile, password, account (E7, E8, E20, E23-E28) -------------------------------------------------

        public object Profile(Customer c) => new CUSTOMER_DETAIL_Response
        {
            response = new CUSTOMER_DETAIL
            {
                id = c.CustomerEntityID,
                firstname = c.Firstname ?? "",
                lastname = c.Lastname ?? "",
                gender = c.Gender ?? "",
                email = c.Email ?? "",
                phone = c.Phone ?? "",
                image = "",
                country = "",
                isFingerPrintEnabled = CodeOf(c)?.IsFingerPrintEnabled,
                staffDiscountPercentage = c.StaffDiscountPercentage,
                marketing = c.Marketing
            }
        };

        public object UpdateProfile(Customer c, UpdateProfileRequest r)
        {
            if (string.IsNullOrWhiteSpace(r?.FirstName))
            {
                return Fail("Please enter your first name");
            }
            if (!ValidEmail(r.Email))
            {
                return Fail("Please enter a valid email address");
            }
            var other = FindByEmail(r.Email);
            if (other != null && other != c)
            {
                return Fail("An account with this email address already exists");
            }
            c.Firstname = r.FirstName.Trim();
            c.Lastname = r.LastName ?? c.Lastname;
            c.Email = r.Email.Trim();
            c.Phone = r.Phone ?? c.Phone;
            c.DateUpdated = DateTime.UtcNow;
            return Profile(c);
        }

        public object ChangePassword(Customer c, ChangePasswordRequest r)
        {
            if (c.Password == null || c.Password != Hash(r?.password))
            {
                return Fail("Your current password is incorrect");
            }
            if (string.IsNullOrEmpty(r.newPassword))
            {
                return Fail("Please enter a new password");
            }
            c.Password = Hash(r.newPassword);
            return LoginOk(IssueToken(c, null, null, "password-change"));
        }

        Customer FindForReset(string email, string phone)
        {
            var digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            return FindByEmail(email)
                ?? (digits.Length == 0 ? null : Customers.FirstOrDefault(c => new string((c.Phone ?? "").Where(char.IsDigit).ToArray()) == digits));
        }

        public object ForgotPassword(ForgotPasswordRequest r)
        {
            var c = FindForReset(r?.email, r?.phone);
            if (c == null)
            {
                return Fail("We could not find an account with those details");
            }
            c.ConfirmationCode = RandomNumberGenerator.GetInt32(1000, 10000);
            log.LogInformation("Password reset code for {Email}: {Code}", c.Email, c.ConfirmationCode);
            return new PASSWORD_REMINDER_Response { response = new PASSWORD_REMINDER_Response_Response { messages = new List<Message>() } };
        }

        Customer CustomerWithCode(ForgotPasswordSetNewRequest r)
        {
            var c = FindForReset(r?.email, r?.phone);
            return c != null && c.ConfirmationCode != 0 && int.TryParse(r.code, out var code) && code == c.ConfirmationCode ? c : null;
        }

        public bool CheckResetCode(ForgotPasswordSetNewRequest r) => CustomerWithCode(r) != null;

        public object ResetPassword(ForgotPasswordSetNewRequest r)
        {
            var c = CustomerWithCode(r);
            if (c == null)
            {
                return Fail("The code is incorrect");
            }
            if (string.IsNullOrEmpty(r.password))
            {
                return Fail("Please enter a new password");
            }
            c.Password = Hash(r.password);
            c.ConfirmationCode = 0;
            return new PASSWORD_REMINDER_Response { response = new PASSWORD_REMINDER_Response_Response { messages = new List<Message>() } };
        }

        public bool SetFingerPrint(Customer c, UpdateFingerPrintRequest r)
        {
            var code = CodeOf(c);
            if (code == null || r == null)
            {
                return false;
            }
            code.IsFingerPrintEnabled = r.IsFingerPrintEnabled;
            return true;
        }

        public bool SetMarketing(Customer c, UpdateMarketingEnabledRequest r)
        {
            if (r == null)
            {
                return false;
            }
            c.Marketing = r.MarketingEnabled;
            return true;
        }

        public bool DeleteAccount(Customer c)
        {
            Customers.Remove(c);
            Addresses.RemoveAll(a => a.CustomerEntityID == c.CustomerEntityID);
            SecurityCodes.RemoveAll(s => s.CustomerEntityID == c.CustomerEntityID);
            Consents.RemoveAll(x => x.CustomerEntityID == c.CustomerEntityID);
            Sessions.RemoveAll(s => s.CustomerEntityID == c.CustomerEntityID);
            log.LogInformation("Deleted customer {Email} ({Id})", c.Email, c.CustomerEntityID);
            return true;
        }

        // ---- security code (E15-E19) ---------------------------------------------------------------------------

        static SecurityCodeResponse CodeOk() =>
            new SecurityCodeResponse { response = new SecurityCodeResponse_Response { messages = new List<Message>() } };

        public bool CheckCode(Customer c, SecurityCodeRequest r) => r != null && CodeOf(c)?.SecurityCode == r.securityCode;

        public bool HasCode(Customer c) => CodeOf(c) != null;

        public object AddCode(Customer c, SecurityCodeRequest r)
        {
            if (CodeOf(c) != null)
            {
                return Fail("You already have a security code");
            }
            if (r == null || r.securityCode < 0 || r.securityCode > 9999)
            {
                return Fail("Your security code must be 4 digits");
            }
            SecurityCodes.Add(new SecurityCodes { SecurityCodesEntityID = Guid.NewGuid(), CustomerEntityID = c.CustomerEntityID, SecurityCode = r.securityCode });
            return CodeOk();
        }

        public object ChangeCode(Customer c, ChangeSecurityCodeRequest r)
        {
            var code = CodeOf(c);
            if (code == null || r == null || code.SecurityCode != r.securityCode)
            {
                return Fail("Your current security code is incorrect");
            }
            if (r.newSecurityCode < 0 || r.newSecurityCode > 9999)
            {
                return Fail("Your security code must be 4 digits");
            }
            code.SecurityCode = r.newSecurityCode;
            return CodeOk();
        }

        public object ResetCode(Customer c)
        {
            SecurityCodes.RemoveAll(s => s.CustomerEntityID == c.CustomerEntityID);
            c.Cards.Clear();
            return CodeOk();
        }

        // ---- addresses (E9-E13) --------------------------------------------------------------------------------

        List<Address> AddressesOf(Customer c) => Addresses.Where(a => a.CustomerEntityID == c.CustomerEntityID).ToList();

        public List<Address> GetAddresses(Customer c) => AddressesOf(c).OrderByDescending(a => a.IsDefault).ToList();

        void KeepOneDefault(Customer c, Address preferred)
        {
            var all = AddressesOf(c);
            if (preferred != null && preferred.IsDefault)
            {
                all.ForEach(a => a.IsDefault = a == preferred);
            }
            if (all.Count > 0 && !all.Any(a => a.IsDefault))
            {
                (all.FirstOrDefault(a => a != preferred) ?? all[0]).IsDefault = true;
            }
        }

        static ADD_ADDRESS_Response AddressOk(Address a) =>
            new ADD_ADDRESS_Response { response = new ADD_ADDRESS_Response_Response { success = 1, AddressEntityID = a.AddressEntityID, messages = new List<Message>() } };

        public object AddAddress(Customer c, AddAddressRequest r)
        {
            if (string.IsNullOrWhiteSpace(r?.address1) || string.IsNullOrWhiteSpace(r.postCode))
            {
                return Fail("Please enter the first line of the address and the postcode");
            }
            var a = new Address(c.CustomerEntityID, r.nickname, r.postCode.Trim().ToUpperInvariant(), r.address1, r.address2, r.address3, r.city, r.country)
            {
                IsDefault = r.isDefault || AddressesOf(c).Count == 0
            };
            Addresses.Add(a);
            KeepOneDefault(c, a);
            return AddressOk(a);
        }

        public object UpdateAddress(Customer c, UpdateAddressRequest r)
        {
            var a = r == null ? null : AddressesOf(c).FirstOrDefault(x => x.AddressEntityID == r.AddressEntityId);
            if (a == null)
            {
                return Fail("Address not found");
            }
            if (string.IsNullOrWhiteSpace(r.address1) || string.IsNullOrWhiteSpace(r.postCode))
            {
                return Fail("Please enter the first line of the address and the postcode");
            }
            a.Nickname = r.nickname;
            a.Address1 = r.address1;
            a.Address2 = r.address2;
            a.Address3 = r.address3;
            a.City = r.city;
            a.Country = r.country;
            a.PostCode = r.postCode.Trim().ToUpperInvariant();
            a.IsDefault = r.isDefault;
            a.DateUpdated = DateTime.UtcNow;
            KeepOneDefault(c, a);
            return AddressOk(a);
        }

        public bool DeleteAddress(Customer c, AddressRequest r)
        {
            var a = r == null ? null : AddressesOf(c).FirstOrDefault(x => x.AddressEntityID == r.AddressEntityID);
            if (a == null)
            {
                return false;
            }
            Addresses.Remove(a);
            KeepOneDefault(c, null);
            return true;
        }

        public AddressSearch LookupPostcode(AddressLookupRequest r)
        {
            static string Normal(string p) => (p ?? "").Replace(" ", "").ToUpperInvariant();
            var postcode = Normal(r?.Postcode);
            var found = postcode.Length == 0 ? new List<Address>() : Seed.PostcodeAddresses.Where(a => Normal(a.PostCode).StartsWith(postcode)).ToList();
            var page = Math.Max(0, r?.Page ?? 0);
            return new AddressSearch
            {
                Addresses = found.Skip(page * 10).Take(10).ToList(),
                TotalAddresses = found.Count,
                CurrentPage = page,
                NextPage = (page + 1) * 10 < found.Count ? page + 1 : null
            };
        }

        // ---- cards (W2, E14, E21, E22) -------------------------------------------------------------------------

        /// <summary>Records a card from the local card form; null when the details are refused. No full number is kept.</summary>
        public PaymentCards AddCard(string paymentReference, string number, string expiry, string name)
        {
            var c = Guid.TryParse(paymentReference, out var id) ? Customers.FirstOrDefault(x => x.CustomerEntityID == id) : null;
            var digits = (number ?? "").Replace(" ", "").Replace("-", "");
            var m = Regex.Match(expiry ?? "", @"^\s*(\d{1,2})\s*/\s*(\d{2})\s*$");
            if (c == null || !Regex.IsMatch(digits, @"^\d{12,19}$") || !m.Success)
            {
                return null;
            }
            int month = int.Parse(m.Groups[1].Value, Inv), year = int.Parse(m.Groups[2].Value, Inv);
            if (month < 1 || month > 12 || new DateTime(2000 + year, month, 1).AddMonths(1) <= DateTime.UtcNow)
            {
                return null;
            }
            var (type, label) = digits[0] switch
            {
                '4' => ("V", "Visa"),
                '5' => ("M", "Mastercard"),
                '3' => ("A", "Amex"),
                '6' => ("E", "Maestro"),
                _ => (null, null)
            };
            if (type == null)
            {
                return null;
            }
            var card = new PaymentCards
            {
                CustomerEntityID = c.CustomerEntityID,
                CardRef = Guid.NewGuid().ToString("N"),
                CardType = type,
                CardNickname = $"{label} - *{digits.Substring(digits.Length - 4)}",
                ExpMonth = month,
                ExpYear = year,
                ExpiryDate = $"{month:00}/{year:00}",
                CustomerName = name,
                IsDefault = !c.Cards.Any(x => x.IsDefault)
            };
            c.Cards.Add(card);
            log.LogInformation("Card {Card} added for customer {Email}", card.CardNickname, c.Email);
            return card;
        }

        public List<PaymentCardsViewModel> GetCards(Customer c) => c.Cards.Select(x => new PaymentCardsViewModel
        {
            PaymentCardsEntityID = x.PaymentCardsEntityID,
            Type = x.CardType,
            CardRef = x.CardRef,
            Name = x.CardNickname,
            ExpiryDate = x.ExpiryDate,
            IsDefault = x.IsDefault
        }).ToList();

        public bool DeleteCard(Customer c, DeletePaymentCardRequest r)
        {
            var card = r == null ? null : c.Cards.FirstOrDefault(x => x.PaymentCardsEntityID == r.PaymentCardsEntityID);
            if (card == null)
            {
                return false;
            }
            c.Cards.Remove(card);
            if (c.Cards.Count > 0 && !c.Cards.Any(x => x.IsDefault))
            {
                c.Cards[0].IsDefault = true;
            }
            return true;
        }

        public bool SetDefaultCard(Customer c, DeletePaymentCardRequest r)
        {
            var card = r == null ? null : c.Cards.FirstOrDefault(x => x.PaymentCardsEntityID == r.PaymentCardsEntityID);
            if (card == null)
            {
                return false;
            }
            if (r.setAsDefault)
            {
                foreach (var x in c.Cards)
                {
                    x.IsDefault = x == card;
                }
            }
            else
            {
                card.IsDefault = false;
            }
            return true;
        }

        // ---- consent (E32, E33) --------------------------------------------------------------------------------

        CustomerConsentEntity ConsentOf(Customer c, Guid venueId) =>
            Consents.FirstOrDefault(x => x.CustomerEntityID == c.CustomerEntityID && x.VenueEntityID == venueId);

        bool AcceptedTerms(Customer c, Venue v) =>
            string.IsNullOrEmpty(v.Terms) || ConsentOf(c, v.VenueEntityID)?.TermsDateTicked >= v.DateValidFrom;

        public GetConsentResponse GetConsent(Customer c, PlaceOrderRequest r)
        {
            var t = r == null ? null : Terminal(r.terminalEntityID);
            if (t == null)
            {
                return null;
            }
            var v = Venue(t.VenueEntityID);
            return new GetConsentResponse
            {
                Terms = AcceptedTerms(c, v) ? "" : v.Terms,
                Marketing = string.IsNullOrEmpty(v.Marketing) || ConsentOf(c, v.VenueEntityID) != null ? "" : v.Marketing
            };
        }

        public bool SubmitConsent(Customer c, AcceptConsentResponse r)
        {
            var t = r == null ? null : Terminal(r.terminalEntityID);
            if (t == null)
            {
                return false;
            }
            var consent = ConsentOf(c, t.VenueEntityID);
            if (consent == null)
            {
                consent = new CustomerConsentEntity { CustomerConsentEntityID = Guid.NewGuid(), CustomerEntityID = c.CustomerEntityID, VenueEntityID = t.VenueEntityID };
                Consents.Add(consent);
            }
            var now = DateTime.UtcNow;
            consent.TermsDateTicked = r.Terms ? now : null;
            consent.MarketingDateTicked = r.Marketing ? now : null;
            return true;
        }

        // ---- venues, categories, terminals, events, schedules (E29-E31, E34-E38, E48) --------------------------

        public List<VenueResponse> Venues(double lat, double lng, Guid? categoryId, string baseUrl)
        {
            var now = DateTime.UtcNow;
            return Seed.Venues
                .Where(v => v.IsActive && (categoryId == null || Seed.VenueCategories.Any(x => x.VenueEntityID == v.VenueEntityID && x.CategoryEntityID == categoryId)))
                .Select(v => VenueView(v, Meters(lat, lng, v.Lat, v.Long), baseUrl, now))
                .OrderBy(v => v.DistanceMeters)
                .ToList();
        }

        static double Meters(double lat1, double lng1, double lat2, double lng2)
        {
            double Rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        VenueResponse VenueView(Venue v, double meters, string baseUrl, DateTime now)
        {
            var terminals = TerminalsOf(v.VenueEntityID);
            var events = Seed.Events.Where(e => e.VenueEntityID == v.VenueEntityID && !e.IsDeleted && !Ended(e, now)).ToList();
            return new VenueResponse
            {
                Id = v.VenueEntityID,
                Name = v.Name,
                Description = v.Description ?? "",
                Image = Url(baseUrl, v.Image),
                ThumbnailImage = Url(baseUrl, v.ThumbnailImage),
                Email = v.Email,
                Facebook = v.Facebook,
                Phone = v.Phone,
                Twitter = v.Twitter,
                Website = v.Website,
                TermsAndConditions = v.TermsAndConditions,
                IsActive = v.IsActive,
                AlwaysShowEvents = v.AlwaysShowEvents,
                ServerTime = now,
                Latitude = v.Lat,
                Longitude = v.Long,
                Distance = (meters / 1609.344).ToString("0.0", Inv) + " miles",
                DistanceMeters = meters,
                Tags = Seed.TagVenues.Where(x => x.VenueEntityID == v.VenueEntityID)
                    .Select(x => Seed.Tags.FirstOrDefault(t => t.TagEntityID == x.TagEntityID)?.Name).Where(n => n != null).ToList(),
                Categories = Seed.VenueCategories.Where(x => x.VenueEntityID == v.VenueEntityID).Select(x => x.CategoryEntityID).ToList(),
                Schedules = Seed.Schedules.Where(s => s.VenueEntityID == v.VenueEntityID).ToList(),
                ScheduleInstances = Seed.ScheduleInstances.Where(i => i.VenueEntityID == v.VenueEntityID).ToList(),
                Terminals = terminals,
                Events = events,
                EventCount = events.Count,
                TerminalCount = terminals.Count,
                EmailContent = v.EmailContent,
                Address = v.Address,
                VATNo = v.VATNo,
                CompanyNumber = v.CompanyNumber
            };
        }

        /// <summary>An event has ended when the last end of its schedules (else its pre-order end) is past.</summary>
        bool Ended(Event e, DateTime now)
        {
            var end = ScheduleInstance.GetStartAndEndDateUTCFromInstances(InstancesFor(e.EventEntityID)).endDate ?? e.PreOrdersEndDate;
            return end != null && end <= now;
        }

        public List<Terminal> TerminalsOf(Guid venueId)
        {
            var terminals = Venue(venueId) == null ? new List<Terminal>() : Seed.Terminals.Where(t => t.VenueEntityID == venueId).ToList();
            terminals.ForEach(t => t.ServerTime = DateTime.UtcNow);
            return terminals;
        }

        public Terminal TerminalById(Guid id)
        {
            var t = Terminal(id);
            if (t != null)
            {
                t.ServerTime = DateTime.UtcNow;
            }
            return t;
        }

        public List<Terminal> TerminalsOfEvent(Guid eventId)
        {
            var terminals = Event(eventId) == null ? new List<Terminal>() : Seed.TerminalEvents.Where(x => x.EventEntityID == eventId)
                .Select(x => Terminal(x.TerminalEntityID)).Where(t => t != null).ToList();
            terminals.ForEach(t => t.ServerTime = DateTime.UtcNow);
            return terminals;
        }

        public List<EventResponse> EventsOf(Guid venueId, string baseUrl) => Seed.Events
            .Where(e => e.VenueEntityID == venueId && Event(e.EventEntityID) != null)
            .Select(e => new EventResponse
            {
                EventEntityID = e.EventEntityID,
                VenueEntityID = e.VenueEntityID,
                Name = e.Name,
                Image = Url(baseUrl, e.Image),
                TerminalCount = TerminalsOfEvent(e.EventEntityID).Count,
                PreOrdersStartDate = e.PreOrdersStartDate,
                PreOrdersEndDate = e.PreOrdersEndDate,
                PreOrdersTimeInterval = e.PreOrdersTimeInterval,
                DeliverySeatEntityID = e.DeliverySeatEntityID,
                NotesDescriptor = e.NotesDescriptor,
                NotesMandatory = e.NotesMandatory,
                ScheduleInstances = InstancesFor(e.EventEntityID)
            }).ToList();

        public List<Schedule> SchedulesOf(Guid venueId) => Seed.Schedules.Where(s => s.VenueEntityID == venueId).ToList();

        public List<ScheduleInstance> InstancesOfVenue(Guid venueId) => Seed.ScheduleInstances.Where(i => i.VenueEntityID == venueId).ToList();

        public List<CategoriesResponse> Categories(string baseUrl) => Seed.Categories.Where(c => c.IsActive).OrderBy(c => c.Ordinal)
            .Select(c => new CategoriesResponse { CategoryEntityID = c.CategoryEntityID, Name = c.Name, Thumbnail = Url(baseUrl, c.Thumbnail) ?? "" })
            .ToList();
    }
}
