/*
 * Kinds of trade term; Updater seeds one Term per value.
 */
namespace TPS8.Module.BusinessObjects
{
    public enum TermScope
    {
        Setup, 
        Upfront, 
        PerCase,
        RetailRebate, 
        PromoRebate
    }
}
