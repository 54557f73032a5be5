using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Domain.Shared
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The Name of the value's Display attribute, or the value's own name when it has none.
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            var member = value.GetType().GetField(value.ToString());
            return member?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
        }
    }
}
