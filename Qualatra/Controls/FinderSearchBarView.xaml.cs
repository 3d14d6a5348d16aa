/*
 * Provides a reusable search bar control. It exposes three commands, the keyword text, the icon
 * text, the placeholder and a toggle flag as bindable properties, so a page can bind to them. Each
 * public property stores its value through its BindableProperty, so bindings and direct
 * assignments read and write the same value. The constructor loads the compiled XAML. The
 * completion handler keeps input focus on the keywords entry.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Windows.Input;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinderSearchBarView : ContentView
    {
        /// <summary>
        /// The command properties default to null and flow one way, from the bound source into the
        /// view. Nothing in this class executes them.
        /// </summary>
        public static readonly BindableProperty BarcodeSearchCommandProperty =
            BindableProperty.Create(nameof(BarcodeSearchCommand), typeof(ICommand), typeof(FinderSearchBarView), null,
                BindingMode.OneWay);

        /// <summary>
        /// This property is two-way, so text held in Keywords is written back to the bound source
        /// as well as read from it.
        /// </summary>
        public static readonly BindableProperty KeywordsProperty =
            BindableProperty.Create(nameof(Keywords), typeof(string), typeof(FinderSearchBarView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty ReturnCommandProperty =
            BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(FinderSearchBarView), null,
                BindingMode.OneWay);

        public static readonly BindableProperty OpenFinderCommandProperty =
            BindableProperty.Create(nameof(OpenFinderCommand), typeof(ICommand), typeof(FinderSearchBarView), null,
                BindingMode.OneWay);

        public static readonly BindableProperty IconTextProperty =
            BindableProperty.Create(nameof(IconText), typeof(string), typeof(FinderSearchBarView), null,
                BindingMode.OneWay);

        /// <summary>
        /// The default comes from the Constants search title, so the placeholder is set even when
        /// no value is bound.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder),
            typeof(string), typeof(FinderSearchBarView), Core.Helpers.Constants.TitleSearchVerb,
            BindingMode.OneWay); 
        
        /// <summary>
        /// This property is two-way with a default of false, so a change made in the view also
        /// updates the bound source.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled),
            typeof(bool), typeof(SearchBarView), false,
            BindingMode.TwoWay);

        public ICommand BarcodeSearchCommand
        {
            get => (ICommand) GetValue(BarcodeSearchCommandProperty);
            set { SetValue(BarcodeSearchCommandProperty, value);}
        }

        public string Keywords
        {
            get => (string) GetValue(KeywordsProperty);
            set { SetValue(KeywordsProperty, value);}
        }

        public ICommand ReturnCommand
        {
            get => (ICommand) GetValue(ReturnCommandProperty);
            set { SetValue(ReturnCommandProperty, value);}
        }

        public ICommand OpenFinderCommand
        {
            get => (ICommand) GetValue(OpenFinderCommandProperty);
            set { SetValue(OpenFinderCommandProperty, value);}
        }

        public string IconText
        {
            get => (string) GetValue(IconTextProperty);
            set { SetValue(IconTextProperty, value);}
        }

        public string Placeholder
        {
            get => (string) GetValue(PlaceholderProperty);
            set { SetValue(PlaceholderProperty, value);}
        }  
        
        public bool IsToggled
        {
            get => (bool) GetValue(IsToggledProperty);
            set { SetValue(IsToggledProperty, value);}
        }
        
        /// <summary>
        /// InitializeComponent creates the named XAML elements, such as KeywordsEntry. OnCompleted
        /// relies on that element existing.
        /// </summary>
        public FinderSearchBarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When this handler is raised, it returns input focus to KeywordsEntry.
        /// </summary>
        void OnCompleted(object sender, EventArgs e)
        {            
            KeywordsEntry.Focus();
        }
    }
}
