/*
 * Base for deal DTOs, holding id, order number, processing flag, directors, terms, acquirer
 * callback, gateway and timestamps.
 */
using System;
using System.Collections.Generic;

using Fenlerel.Common.Models.CallevanOnboarding;
using Fenlerel.Common.Models.CallevanOnboarding.AcquirerCallBack;
using Fenlerel.Common.Models.CallevanOnboarding.Gateways;

namespace Calnovia.Store.Common.POCO.DTO.Deal
{
    public class DealBaseDto
    {
        public string Id { get; set; }
        public string CustomerOrderNumber { get; set; }
        public bool ProcessingData { get; set; }

        public List<DirectorDto> Directors { get; set; } = new List<DirectorDto>();
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedDate, which holds DateTime.MinValue when never set.
        /// </summary>
        public DateTime? UpdatedDate { get; set; }
        /// <summary>
        /// Directors is created by its initializer and again here; a new deal starts with empty
        /// Directors, Terms and AcquirerCallBack, while Gateway stays null.
        /// </summary>
        public DealBaseDto()
        {
            Directors = new List<DirectorDto>();
            AcquirerCallBack = new CallBackDto();
            Terms = new List<string>();
        }
        public List<string> Terms { get; set; }
        public CallBackDto AcquirerCallBack { get; set; }
        public GatewayDto Gateway { get; set; }
    }
}
