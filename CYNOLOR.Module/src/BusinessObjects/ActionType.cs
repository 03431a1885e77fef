/*
 * Names the four action kinds, create, modify, delete and read, as string constants.
 */
namespace CYNOLOR.Module.BusinessObjects
{
    public class ActionType
    {
        public const string Create ="Create";
        public const string Modify = "Modify";
        public const string Delete = "Delete";
        public const string Read = "Read";
    }
}
