/*
 * Plain in-memory menu entry that pairs a MenuItemType id with a title and icon text.
 */
namespace BRARITOR.Syvelix.App.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }
    }
}
