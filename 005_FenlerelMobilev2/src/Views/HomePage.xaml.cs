using MvvmCross;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Plugin.Messenger;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenlerel.Mobile.v2.Controls;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.ViewModels;
using SearchPlaces;
using Xamarin.Forms.GoogleMaps;
using Plugin.Geolocator;
using Position = Xamarin.Forms.GoogleMaps.Position;
using Polygon = Xamarin.Forms.GoogleMaps.Polygon;

namespace Fenlerel.Mobile.v2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxTabbedPagePresentation(TabbedPosition.Tab)]
	public partial class HomePage : MvxContentPage<HomeViewModel>
	{
		private readonly IMvxMessenger messenger;

		/// <summary>
		/// Search places bar returned data.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="result">Result.</param>
		private void SearchBarPlacesRetrieved(object sender, AutoCompleteResult result)
		{
			resultsList.ItemsSource = result.AutoCompletePlaces;

			// Results arriving after focus is lost, or empty, update the list but keep it hidden.
			if (searchBar.IsFocused && result.AutoCompletePlaces != null && result.AutoCompletePlaces.Count > 0)
			{ 
				resultsListFrame.IsVisible = true;
			}

		}

		/// <summary>
		/// Occurs when Search bar text changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void SearchBarTextChanged(object sender, TextChangedEventArgs e)
		{

			// Text changes only hide or show a list that is already open; opening it is left to
			// SearchBarPlacesRetrieved, so typing alone never reveals stale results.
			if (!resultsListFrame.IsVisible)
			{
				return;
			}

			if (!String.IsNullOrEmpty(e.NewTextValue))
			{
				resultsListFrame.IsVisible = true;
			}
			else
			{
				resultsListFrame.IsVisible = false;
			}

		}

		/// <summary>
		/// Item selected in the Results List View.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private async void ResultsListItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing SelectedItem below raises this event again with null; that call stops here.
			if (e.SelectedItem == null)
			{
				return;
			}

			// The list is bound only to AutoCompletePrediction items, so this cast holds.
			var itemPrediction = (AutoCompletePrediction)e.SelectedItem;

			//Prevent repeated firing of event
			resultsList.SelectedItem = null;

			resultsListFrame.IsVisible = false;

			//Set the search bar text to the description of the address selected and unfocus
			//this will hide the keyboard
			searchBar.Text = itemPrediction.Description;
			searchBar.Unfocus();
		 
			// Awaited after the list is hidden and the text set, so the UI updates before the
			// network call; a null place publishes nothing and the map stays where it was.
			var place = await Places.GetPlace(itemPrediction.Place_ID, GlobalSettings.Instance.GoogleMapsAPIKey);

			if (place != null)
			{
				var message = new LocationMessage(this, LocationMessage.ReasonCode.MapSelection, place.Latitude, place.Longitude);
				messenger.Publish(message);
			}
		}


		private void VenueSearchChanged(object sender, TextChangedEventArgs e)
		{
			// Published on every keystroke, including empty text.
			var message = new VenueSearchMessage(this, e.NewTextValue);
			messenger.Publish(message);
		}


		public HomePage()
		{
			InitializeComponent();

			// Resolved after InitializeComponent; handlers that publish must not run before this.
			messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
		}

	}
}
