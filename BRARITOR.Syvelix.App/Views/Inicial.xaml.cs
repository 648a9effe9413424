/*
 * Start page whose finish-event handler moves on by pushing a new VideoPage onto the navigation
 * stack.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using System.Net.Mime;
using Lottie.Forms;
using System.Net.Http;

namespace BRARITOR.Syvelix.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Inicial : ContentPage
	{
		public Inicial()
		{
			InitializeComponent();
		}

		private void AnimationView_OnFinish(object sender, EventArgs e)
		{
			// Each call creates and pushes another VideoPage, so repeated finish events would
			// stack several pages.
			Navigation.PushAsync(new VideoPage());
		}

	}
}
