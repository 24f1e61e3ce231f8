using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Fenlerel.Common.Models;

namespace Fenlerel.Common.DomainClasses
{
    public class Terminal : BaseClass
    {
        public Terminal() {
            TerminalEntityID = Guid.NewGuid();
        }
        /// <summary>
        /// EventId is accepted but not stored, and VenueEntityID stays empty.
        /// </summary>
        public Terminal(string name, Guid EventId, Guid DivisionId)
        {
            TerminalEntityID = Guid.NewGuid();
            DivisionEntityID = DivisionId;
            Name = name;
        }
        public Guid TerminalEntityID { get; set; }
        public Guid DivisionEntityID { get; set; }
        public Guid VenueEntityID { get; set; }

        public Guid MenuEntityID { get; set; }

        public string Name { get; set; }
        public string VenueName { get; set; }
        public bool TakeAwayEnabled { get; set; }
        public bool CollectAtBar { get; set; }
        public bool TableService { get; set; }
        public bool SeatDelivery { get; set; }
        public bool Delivery { get; set; }
        public bool RoomService { get; set; }
        public bool TicketService { get; set; }
        public decimal PremiumPrice { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string ThumbnailImage { get; set; }
        public string Email { get; set; }
        public string Facebook { get; set; }
        public string Phone { get; set; }
        public string Twitter { get; set; }
        public string Website { get; set; }
        public string TermsAndConditions { get; set; }
        public bool AllowTip { get; set; }
        /// <summary>
        /// OrdersTimeInterval and OrdersPerTimeSlot are stored without any range check here.
        /// </summary>
        public int OrdersTimeInterval { get; set; } 
        public int OrdersPerTimeSlot { get; set; }
        public bool ThrottleTakeAway { get; set; }
        public bool ThrottleCollection { get; set; }
        public bool ThrottleTable { get; set; }
        public bool ThrottleSeat { get; set; }
        public bool ThrottleDelivery { get; set; }
        public bool ThrottleRoomService { get; set; }
        public bool ThrottleTicket { get; set; }
        public bool ThrottlePreorders { get; set; }
        public Guid? DeliverySeatEntityID { get; set; }
        public bool InstantPay { get; set; }
        public DateTime OpeningTime { get; set; }
        public DateTime ClosingTime { get; set; }
        public Guid? TablePlanEntityID { get; set; }
        public DateTime ServerTime { get; set; }
        public int RemoteTerminalID { get; set; }
        public int RemoteClientID { get; set; }
        public int RemoteMemberID { get; set; }
        public int RemoteMenuID { get; set; }
        public int RemotePaymentTypeID { get; set; }
        public int RemoteDiscountProductID { get; set; }

        public virtual Menu Menu { get; set; }
        public bool VertedaIntegration { get; set; }
		public string CallevanMerchantId { get; set; }
        public bool DevelopmentMode { get; set; }

        //-- User Defined custom options, as a comma-separated list:
        //- the first entry is the title, each following entry is an option
        //- an option written as 'default: text' becomes the default option
        //- Example: "Choose one, Hello World!, default: Foobar1, Foobar2"
        //* the DecodeCustomOptions function is provided to extract the options
        public string CustomOptions { get; set; }

        public string EmailContent { get; set; }
        public string EmailContentCollection { get; set; }
        public string EmailContentDelivery { get; set; }
        public string EmailContentPreorder { get; set; }

        public bool RequiresPromotionCode { get; set; }
        public string AllergensConfirmation { get; set; }
        public string TerminalConfirmationMessage { get; set; }

        public virtual ICollection<ScheduleInstance> ScheduleInstances { get; set; }

        /// <summary>
        /// Returns false and leaves the outputs at their empty defaults ("" and -1) for null or
        /// empty text, for no option after the title, or for any blank option. A blank option
        /// includes a trailing comma, e.g. "Title, A,".
        /// </summary>
        public static bool DecodeCustomOptions(string customOptions, out String title, out List<string>options, out int defaultOption) {

	        title = "";
	        options = new List<string>();
            defaultOption = -1;
        
        	try {
		        if (string.IsNullOrEmpty(customOptions)) return false;
                var sections = customOptions.Split(',').ToList();

                //Validation
                //This check if all the sections other than the first section (that is the title)
                //are filled with data.
                for (int i = 1; i < sections.Count; i++)
                {
                    // The title is never trimmed, so leading spaces survive.
                    sections[i] = sections[i].Trim();

                    if (string.IsNullOrEmpty(sections[i]))
                    {
                        return false;
                    }
                }

                //This check if atleast one section is present apart from the title
                if (sections.Count < 2)
                {
                    return false;
                }

                for (int i = 1; i < sections.Count; i++) {
                    var displayStrings = sections[i].Split(':');
                    // Any option whose text before the first ':' contains "default" in any case is
                    // treated as default. Text after a second ':' is dropped, so "default: a:b"
                    // becomes "a".
                    if (displayStrings.Length > 1 && displayStrings[0].ToLower().Contains("default")) {
                        //store the option number (ignoring the title)
                        //and remove "default:" from the start of the string
                        defaultOption = i - 1;
                        sections[i] = displayStrings[1].Trim();

                        //This check if atleast one section is present apart from the default keyword. 
                        if (string.IsNullOrEmpty(sections[i]))
                        {
                            return false;
                        }
                    }
                }

		        title = sections[0];
                for (int i = 1; i < sections.Count; i++) {
                    options.Add(sections[i]);
                }
                return true;

            }
            catch(Exception) {
                return false;
            }
        }
    }
}
