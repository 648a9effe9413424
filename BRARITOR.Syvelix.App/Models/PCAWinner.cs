/*
 * Plain non-Realm class that pairs a user id string with a name.
 */
namespace BRARITOR.Syvelix.App.Models
{
    public class PCAWinner
    {
        public string UserId { get; set; }
        public string Name { get; set; }
    }
}
