/*
 * Keeps one lazily created ThemeViewModel that swaps theme resource dictionaries in the
 * application's merged resources. Four built-in themes are loaded from pack URIs into Themes,
 * keyed by the Theme value as an int. SetThemeCommand and ChangeTheme each remove the dictionary
 * last merged, record the new theme number on CurrentUserClass, merge the matching dictionary and
 * force a garbage collection. Only the command path raises the ThemeChanged event, and only
 * ChangeTheme drops the PHDLogo resource when leaving the custom dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
	/// <summary>
	/// Single shared instance that swaps the active theme dictionary inside GlobalResources.
	/// </summary>
	public class ThemeViewModel : PhdBaseViewModel
	{
		#region Constructors

		private static ThemeViewModel _instance;
		public static ThemeViewModel Instance
		{
			// Created on first read; assigning replaces the instance for later reads.
			get { return _instance ?? (_instance = new ThemeViewModel()); }
			set { _instance = value; }
		}

		public Visibility CustomThemeVisibility
		{
			get
			{
				// Visible only once a custom theme dictionary has been assigned.
				return CustomThemeDictionary == null ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		private ThemeViewModel()
		{
			// The command takes an object, so it can accept either a Theme value or a plain int.
			SetThemeCommand = new DelegateCommand<object>(SetTheme);

			// Setting Source on a ResourceDictionary loads its XAML, so all four themes are loaded
			// when the instance is first created.
			Themes = new Dictionary<int, ResourceDictionary>()
			{
				{(int) Theme.Default,
					new ResourceDictionary
					{
						Source=new Uri("pack://application:,,,/PRIVARA.Controls;component/Assets/DefaultTheme.xaml", UriKind.RelativeOrAbsolute)
					}
				},

				{(int) Theme.Gamer,
					new ResourceDictionary
					{
						Source = new Uri("pack://application:,,,/PRIVARA.Controls;component/Assets/GamerTheme.xaml", UriKind.RelativeOrAbsolute)
					}
				},

				{(int) Theme.HighContrast,
					new ResourceDictionary
					{
						Source=new Uri("pack://application:,,,/PRIVARA.Controls;component/Assets/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute)
					}
				},
				{(int) Theme.Blue,
					new ResourceDictionary
					{
						Source=new Uri("pack://application:,,,/PRIVARA.Controls;component/Assets/BlueTheme.xaml", UriKind.RelativeOrAbsolute)
					}
				}

			};
		}
		#endregion

		/// <summary>
		/// The application's resources, where the theme dictionaries are merged.
		/// </summary>
		public ResourceDictionary GlobalResources { get; set; } = Application.Current?.Resources;

		public Dictionary<int, ResourceDictionary> Themes { get; set; }

		public ResourceDictionary DefaultThemeDictionary { get; set; }

		public ResourceDictionary BlueThemeDictionary { get; set; }

		public ResourceDictionary GamerThemeDictionary { get; set; }

		public ResourceDictionary HighContrastThemeDictionary { get; set; }

		public ResourceDictionary CustomThemeDictionary { get; set; }

		/// <summary>
		/// Holds the last theme number requested, even when no dictionary was found for it.
		/// </summary>
		public int CurrentTheme { get; private set; }

		public int ThemeInt
		{
			// Alias of CurrentTheme; both names are notified whenever the theme changes.
			get { return CurrentTheme; }
		}

		public ICommand SetThemeCommand { get; set; }

		public ResourceDictionary GetThemeResources(Theme theme)
		{
			// An unknown theme returns null.
			ResourceDictionary value;
			Themes.TryGetValue((int)theme, out value);
			return value;
		}

		private void SetTheme(object parameter)
		{
			// Other parameter types are ignored; a boxed Theme unboxes to int at the cast below.
			if (!(parameter is Theme) && !(parameter is int))
				return;

			// Only the dictionary this instance merged is removed, so other merged dictionaries
			// stay in place.
			if (_currentThemeDictionary != null && GlobalResources.MergedDictionaries.Contains(_currentThemeDictionary))
				GlobalResources.MergedDictionaries.Remove(_currentThemeDictionary);

			var theValue = (int)parameter;
			CurrentTheme = theValue;
			OnPropertyChanged("CurrentTheme");
			OnPropertyChanged("ThemeInt");
			// The choice is stored on the current user before the lookup, so an unknown number is
			// recorded although nothing is merged; e.g. 99 removes the old theme and adds none.
			CurrentUserClass.Instance.CurrentTheme = theValue;

			ResourceDictionary value;
			Themes.TryGetValue(theValue, out value);

			if (value == null)
				return;

			// The Contains check keeps the same dictionary from being merged twice.
			if (!GlobalResources.MergedDictionaries.Contains(value))
				GlobalResources.MergedDictionaries.Add(value);
			_currentThemeDictionary = value;

			//To address issue where images were not loaded in the previous theme dictionary were being demand loaded after unloading the theme dict
			GC.Collect();
			// Listeners receive ThemeChanged, carrying ThemeInt, only from this command path.
			EventMgr.Fire<PhdEventArgs<string>>("ThemeChanged", this, new PhdEventArgs<string>("ThemeChanged", ThemeInt));
		}

		/// <summary>
		/// The dictionary this instance last merged, or null before any theme is applied; after an
		/// unknown theme it still points at a removed dictionary, which the Contains checks then
		/// skip.
		/// </summary>
		private ResourceDictionary _currentThemeDictionary;

		/// <summary>
		/// Performs the same swap as SetTheme for callers holding an int, but without raising
		/// ThemeChanged.
		/// </summary>
		public void ChangeTheme(int pTheme)
		{
			if (_currentThemeDictionary != null && GlobalResources.MergedDictionaries.Contains(_currentThemeDictionary))
			{
				// Leaving the custom dictionary also removes the PHDLogo entry from the
				// application resources.
				if (_currentThemeDictionary == CustomThemeDictionary && GlobalResources.Contains("PHDLogo"))
					GlobalResources.Remove("PHDLogo");

				GlobalResources.MergedDictionaries.Remove(_currentThemeDictionary);
			}

			CurrentTheme = pTheme;
			OnPropertyChanged("CurrentTheme");
			OnPropertyChanged("ThemeInt");
			CurrentUserClass.Instance.CurrentTheme = pTheme;

			ResourceDictionary value;
			Themes.TryGetValue(pTheme, out value);

			if (value == null)
				return;

			if (!GlobalResources.MergedDictionaries.Contains(value))
				GlobalResources.MergedDictionaries.Add(value);
			_currentThemeDictionary = value;

			//To address issue where images were not loaded in the previous theme dictionary were being demand loaded after unloading the theme dict
			GC.Collect();
		}
	}
}
