/*
 * Units for a Sku; Case is 0, the enum default.
 */
namespace TPS8.Module.BusinessObjects
{
    public enum SkuUOM
    {
        Case,
        Box,
        PC,
        Bag,
        KG
    }
}
