/*
 * Same three fields as UserMobile; Environment is 0, no member, unless set.
 */
using Domain.Enums;

namespace Domain.Models
{
    public class UserWeb
    {
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public EnvironmentEnum Environment { get; set; }
    }
}
