// Stand-in for Lottie.Forms' AnimationView. On the phone a renderer plays the animation; this one
// plays nothing and, with AutoPlay on, reports the animation finished once the view has a parent,
// queued on the main thread so that it never runs while the page is being built.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView));

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false);

        bool played;

        public event EventHandler OnFinishedAnimation;

        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null || !AutoPlay || played)
                return;
            played = true;
            Device.BeginInvokeOnMainThread(() => OnFinishedAnimation?.Invoke(this, EventArgs.Empty));
        }
    }
}
