/*
 * A flat, keyless row that pairs product, option, terminal and menu names and remote identifiers
 * with references to the full product and option records.
 */
namespace Fenlerel.Common.DataEntities
{
    public class ExplorerProductEntity
    {
        public string ProductName { get; set; }
        public string OptionName { get; set; }
        public string TerminalName { get; set; }
        public string MenuName { get; set; }
        public int RemoteClientId { get; set; }
        public string RemoteId { get; set; }
        public string ProductRemoteId { get; set; }
        public int? VariantRuleType { get; set; }

        public ProductEntity Product { get; set; }
        public ProductOptionEntity ProductOption { get; set; }
    }
}
