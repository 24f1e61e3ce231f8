/*
 * Internal rule kinds with explicit values 0 to 4, usable only inside this assembly.
 */
namespace Fenlerel.Common.DomainClasses
{
    internal enum RuleTypes
    {
        None = 0,
        Parent_Product_Override = 1,
        Product_Option_As_Product = 2,
        Linked_Product_Option_As_Product = 3,
        Template_Product_Option = 4
    }
}
