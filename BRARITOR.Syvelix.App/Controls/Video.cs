using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.Controls
{
    /// <summary>
    /// A video view; the platform renderer plays Source, over and over when Loop is set.
    /// </summary>
    public class Video : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(Video));

        public static readonly BindableProperty LoopProperty =
            BindableProperty.Create(nameof(Loop), typeof(bool), typeof(Video), false);

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool Loop
        {
            get => (bool)GetValue(LoopProperty);
            set => SetValue(LoopProperty, value);
        }
    }
}
