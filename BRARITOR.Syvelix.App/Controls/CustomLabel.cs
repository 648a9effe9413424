/*
 * Sets a label's FontSize to a platform named size times a factor, recomputing it whenever either
 * bindable property changes. Until one of them is set, the label keeps its own FontSize, since a
 * bindable default does not raise propertyChanged.
 */
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.Controls
{
    /// <summary>
    /// A label sized as a named size times a factor, so that text scales with the device's named
    /// sizes.
    /// </summary>
    public class CustomLabel : Label
    {
        public static readonly BindableProperty NamedFontSizeProperty =
            BindableProperty.Create(nameof(NamedFontSize), typeof(NamedSize), typeof(CustomLabel), NamedSize.Default, propertyChanged: OnSizeChanged);

        public static readonly BindableProperty FontSizeFactorProperty =
            BindableProperty.Create(nameof(FontSizeFactor), typeof(double), typeof(CustomLabel), 1.0, propertyChanged: OnSizeChanged);

        public NamedSize NamedFontSize
        {
            get => (NamedSize)GetValue(NamedFontSizeProperty);
            set => SetValue(NamedFontSizeProperty, value);
        }

        public double FontSizeFactor
        {
            get => (double)GetValue(FontSizeFactorProperty);
            set => SetValue(FontSizeFactorProperty, value);
        }

        static void OnSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (CustomLabel)bindable;
            // Both values are read from the label rather than from newValue, so either change
            // gives the same result. For example, Large at 22 with a factor of 1.5 gives 33.
            label.FontSize = Device.GetNamedSize(label.NamedFontSize, label) * label.FontSizeFactor;
        }
    }
}
