/*
 * User roles; Admin's name is compared with role claims by the filters.
 */
using System.ComponentModel;
using System.Reflection.Metadata;

namespace TestAPI.Domain.Enums
{
    public enum Role
    {
        [Description("Admin")]
        Admin,

        [Description("User")]
        User
    }
}
