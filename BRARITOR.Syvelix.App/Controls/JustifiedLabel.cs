using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.Controls
{
    /// <summary>
    /// A label whose text the platform renderer justifies.
    /// </summary>
    public class JustifiedLabel : Label
    {
    }
}
