using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.Behaviors
{
    /// <summary>
    /// Formats an entry's text by a mask as the user types: every mask character other than X is
    /// put in at its place ("12345678" under "XXXX-XXXX" becomes "1234-5678"), and text longer
    /// than the mask is cut to it.
    /// </summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = (Entry)sender;
            var text = entry.Text;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(Mask))
                return;

            for (int i = 0; i < text.Length && i < Mask.Length; i++)
            {
                if (Mask[i] != 'X' && text[i] != Mask[i])
                    text = text.Insert(i, Mask[i].ToString());
            }
            if (text.Length > Mask.Length)
                text = text.Substring(0, Mask.Length);

            if (text != entry.Text)
                entry.Text = text;
        }
    }
}
