/*
 * Builds, in code, the view for one row of the tiers listing: a styled frame holding a swipe view,
 * whose content is a grid with a type icon, a sync-status icon, the item name and a row of code,
 * phone and city details. A left swipe offers delete; a right swipe offers sync and edit. All
 * three swipe commands come from the page's binding context and receive the row's own data item as
 * their parameter. Styles and colours are dynamic resources, so they follow later changes to the
 * resource. Sizes, converters and formats are read once, when the row is built. Each call returns
 * a new, unshared tree.
 */
using System;
using Plugin.Messaging;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Plugin.Popups;
using Qualatra.Controls;
using Qualatra.Exceptions;
using Qualatra.Infrastructure.Services;
using Qualatra.Models;
using Qualatra.Models.BaseModels;
using Qualatra.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using XamEffects;
using Xamarin.Essentials;
using static Qualatra.Exceptions.GlobalException;
using Qualatra.Services;
using Xamarin.CommunityToolkit.Extensions;

namespace Qualatra.Views
{
    public partial class TiersListingPage : BasePage
    {
        /// <summary>
        /// Font that all three swipe glyphs and the listing glyph are drawn in; each glyph constant
        /// is only meaningful within this font.
        /// </summary>
        private const string IconFontFamily = "FontAwesome";
        private const string DeleteGlyph = "\uf1f8";
        private const string SynchGlyph = "\uf021";
        private const string EditGlyph = "\uf044";
        private const string ListingGlyph = "\uf007";
        /// <summary>
        /// Named font size, turned into a number by FontSizeConverter for the detail labels.
        /// </summary>
        private const string SmallFontSize = "Small";
        /// <summary>
        /// Appended to each caption, so "Code" becomes "Code : " before the bound value span.
        /// </summary>
        private const string SeparatorText = " : ";

        /// <summary>
        /// Looks in the page's own dictionary first, so a page-level entry overrides the
        /// application-wide one with the same key. Otherwise it falls back to the application
        /// resources, whose indexer throws if the key is missing there too. The value is read once,
        /// so later changes to it do not reach rows already built.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private View CreateTierItemView()
        {
            var frame = new Frame();
            // Unlike a one-time lookup, a dynamic resource stays linked, so replacing
            // "ListingFrameStyle" restyles existing rows.
            frame.SetDynamicResource(VisualElement.StyleProperty, "ListingFrameStyle");

            var swipeView = new SwipeView();

            // Left swipe: delete
            var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
            var deleteItem = new SwipeItem { Text = Constants.siDelete };
            deleteItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "DeleteSwipeColor");
            // The row's binding context is its data item, so the command is resolved against the
            // page's binding context by using the page as the source. The "." binding passes the
            // row's item as the command parameter.
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteCommand", source: this));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            var deleteIcon = new FontImageSource
            {
                FontFamily = IconFontFamily,
                Glyph = DeleteGlyph,
                Size = (double)FindStaticResource("SwipeIconSize")
            };
            deleteIcon.SetDynamicResource(FontImageSource.ColorProperty, "SwipeIconColor");
            deleteItem.IconImageSource = deleteIcon;
            leftItems.Add(deleteItem);
            swipeView.LeftItems = leftItems;

            // Right swipe: synch and edit
            var rightItems = new SwipeItems();

            var synchItem = new SwipeItem { Text = Constants.siSynch };
            synchItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "SynchSwipeColor");
            synchItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.SynchCommand", source: this));
            synchItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            // Sync is offered only when the converter turns the item's SynchStatus into true. The
            // same status also drives the SynchIcon in the row body.
            synchItem.SetBinding(SwipeItem.IsVisibleProperty, new Binding("SynchStatus", converter: (IValueConverter)FindStaticResource("SynchStatusToVisibilityConverter")));
            var synchIcon = new FontImageSource
            {
                FontFamily = IconFontFamily,
                Glyph = SynchGlyph,
                Size = (double)FindStaticResource("SwipeIconSize")
            };
            synchIcon.SetDynamicResource(FontImageSource.ColorProperty, "SwipeIconColor");
            synchItem.IconImageSource = synchIcon;
            rightItems.Add(synchItem);

            var editItem = new SwipeItem { Text = Constants.siEdit };
            editItem.SetDynamicResource(SwipeItem.BackgroundColorProperty, "EditSwipeColor");
            editItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.EditCommand", source: this));
            editItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            var editIcon = new FontImageSource
            {
                FontFamily = IconFontFamily,
                Glyph = EditGlyph,
                Size = (double)FindStaticResource("SwipeIconSize")
            };
            editIcon.SetDynamicResource(FontImageSource.ColorProperty, "SwipeIconColor");
            editItem.IconImageSource = editIcon;
            rightItems.Add(editItem);
            swipeView.RightItems = rightItems;

            // Item content
            var grid = new Grid
            {
                StyleId = "ItemGrid",
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var iconStack = new StackLayout();
            Grid.SetRow(iconStack, 0);
            Grid.SetRowSpan(iconStack, 2);
            Grid.SetColumn(iconStack, 0);
            var iconListing = new IconListing();
            // The icon's colour varies with the item's Type through the converter, while its glyph
            // stays fixed for every row.
            iconListing.SetBinding(IconListing.IconColorProperty, new Binding("Type", converter: (IValueConverter)FindStaticResource("TypeToColorConverter")));
            iconListing.SetValue(IconListing.IconTextProperty, ListingGlyph);
            iconStack.Children.Add(iconListing);
            var synchStatusIcon = new SynchIcon();
            synchStatusIcon.SetBinding(SynchIcon.StatusProperty, new Binding("SynchStatus"));
            iconStack.Children.Add(synchStatusIcon);
            grid.Children.Add(iconStack);

            var titleLabel = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListingTitleStyle");
            titleLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            grid.Children.Add(titleLabel);

            var detailStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
            Grid.SetRow(detailStack, 1);
            Grid.SetColumn(detailStack, 1);
            Grid.SetColumnSpan(detailStack, 2);

            // A single converter instance is reused to resolve "Small" for all three detail
            // labels.
            var fontSizeConverter = new FontSizeConverter();

            var codeLabel = new Label
            {
                FontSize = (double)fontSizeConverter.ConvertFromInvariantString(SmallFontSize)
            };
            var codeCaption = new Span { Text = "Code" + SeparatorText };
            codeCaption.SetDynamicResource(Span.TextColorProperty, "ListingCaptionColor");
            var codeValue = new Span();
            // The value format comes from "ListingValueFormat" and applies to Code and Phone. City
            // is bound without a format.
            codeValue.SetBinding(Span.TextProperty, new Binding("Code", stringFormat: (string)FindStaticResource("ListingValueFormat")));
            codeLabel.FormattedText = new FormattedString { Spans = { codeCaption, codeValue } };
            detailStack.Children.Add(codeLabel);

            // The detail stack has zero spacing, so left margins (7 here, 10 for the city) are the
            // only gaps between the labels.
            var phoneLabel = new Label
            {
                Margin = new Thickness(7d, 0d, 0d, 0d),
                FontSize = (double)fontSizeConverter.ConvertFromInvariantString(SmallFontSize)
            };
            var phoneCaption = new Span { Text = "Tel" + SeparatorText };
            phoneCaption.SetDynamicResource(Span.TextColorProperty, "ListingCaptionColor");
            var phoneValue = new Span();
            phoneValue.SetBinding(Span.TextProperty, new Binding("Phone", stringFormat: (string)FindStaticResource("ListingValueFormat")));
            phoneLabel.FormattedText = new FormattedString { Spans = { phoneCaption, phoneValue } };
            detailStack.Children.Add(phoneLabel);

            // EndAndExpand pushes the city label to the right edge. Tail truncation cuts a long
            // city name rather than wrapping it.
            var cityLabel = new Label
            {
                Margin = new Thickness(10d, 0d, 0d, 0d),
                FontSize = (double)fontSizeConverter.ConvertFromInvariantString(SmallFontSize),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // The whole city label, caption included, is shown or hidden by the converter's
            // verdict on City.
            cityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("City", converter: (IValueConverter)FindStaticResource("StringToVisibilityConverter")));
            var cityCaption = new Span { Text = "Ville" + SeparatorText };
            cityCaption.SetDynamicResource(Span.TextColorProperty, "ListingCaptionColor");
            var cityValue = new Span();
            cityValue.SetBinding(Span.TextProperty, new Binding("City"));
            cityLabel.FormattedText = new FormattedString { Spans = { cityCaption, cityValue } };
            detailStack.Children.Add(cityLabel);

            grid.Children.Add(detailStack);

            // The nesting is frame, then swipe view, then grid, so swipe gestures act inside the
            // frame's styled border.
            swipeView.Content = grid;
            frame.Content = swipeView;
            return frame;
        }
    }
}
