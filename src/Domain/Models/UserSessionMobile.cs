/*
 * Same fields as UserSessionWeb: id, name, int level, environment and a DateTime that is
 * DateTime.MinValue unless set.
 */
using Domain.Enums;

namespace Domain.Models
{
    public class UserSessionMobile
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int Level { get; set; }
        public EnvironmentEnum Environment { get; set; }
        public DateTime DateTime { get; set; }
    }
}
