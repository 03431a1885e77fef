/*
 * Unit of a Term value; the seeded terms all use Dollars.
 */
namespace TPS8.Module.BusinessObjects
{
    public enum TermUOM { Percent, Dollars };

}
