/*
 * Holds a gateway record: its own Id plus GatewayId, GatewayName and GatewayMid, all as strings.
 */
namespace Fenlerel.Common.Models.CallevanOnboarding.Gateways
{
    public class GatewayDto
    {
        public string Id { get; set; }
        public string GatewayId { get; set; }
        public string GatewayName { get; set; }
        public string GatewayMid { get; set; }
    }
}
