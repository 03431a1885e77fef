/*
 * Three setting categories, numbered 0 to 2 in declared order.
 */
namespace TPS8.Module.BusinessObjects {
    public enum SettingType { Internal, System, User };
}
