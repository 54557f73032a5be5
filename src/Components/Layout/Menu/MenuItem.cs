/*
 * A page has a Url, a container has Children; Children starts empty, so leaves never hold null.
 */
namespace PRINOVEL.Components.Layout.Menu
{
    public class MenuItem
    {
        public string Text { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public bool IsContainer { get; set; }
        public bool IsVisible { get; set; }
        public List<MenuItem> Children { get; set; } = new();
    }
}
