/*
 * String constants naming three object kinds: promotion, payment and SKU.
 */
namespace CYNOLOR.Module.BusinessObjects
{
    public class ObjectType
    {
        public const string Promo = "Promotion";
        public const string Payment = "Payment";
        public const string Sku = "Sku";
    }
}
