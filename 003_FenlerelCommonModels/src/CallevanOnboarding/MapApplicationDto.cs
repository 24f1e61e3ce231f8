/*
 * Extends DealBaseDto with YourBusiness and YourDetails sections on top of the shared deal fields.
 */
using Calnovia.Store.Common.POCO.DTO.Deal;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class MapApplicationDto : DealBaseDto
    {
        /// <summary>
        /// Runs after the base constructor, which already set Directors and AcquirerCallBack; both
        /// are assigned new empty instances again here.
        /// </summary>
        public MapApplicationDto()
        {
            YourBusiness = new YourBusinessDto();
            YourDetails = new YourDetailsDto();
            Directors = new List<DirectorDto>();
            AcquirerCallBack = new Fenlerel.Common.Models.CallevanOnboarding.AcquirerCallBack.CallBackDto();
        }
        public YourBusinessDto YourBusiness { get; set; }
        public YourDetailsDto YourDetails { get; set; }
    }
}
