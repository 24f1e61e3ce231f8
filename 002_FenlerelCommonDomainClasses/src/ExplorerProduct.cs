/*
 * Flat result row that names a product, option, terminal and menu with remote identifiers,
 * alongside the full Product and ProductOption objects; VariantRuleType is nullable.
 */
namespace Fenlerel.Common.DomainClasses
{
    public class ExplorerProduct
    {
        public string ProductName { get; set; }
        public string OptionName { get; set; }
        public string TerminalName { get; set; }
        public string MenuName { get; set; }
        public int RemoteClientId { get; set; }
        public string RemoteId { get; set; }
        public string ProductRemoteId { get; set; }
        public int? VariantRuleType { get; set; }
        public Product Product { get; set; }
        public ProductOption ProductOption { get; set; }
    }
}
