/*
 * Two abstract page bases that add a toolbar button for switching how a listing is shown.
 * ListingBasePage rebuilds, on each appearance, an ascending list of the StyleListing values
 * allowed by the ListingStyles mask and restores LastStyle. Each click advances to the next entry,
 * wrapping to the start, and saves it through prefsService and LastStyle. It then calls
 * SetTemplate so subclasses can redraw. PhotoBasePage does the same with a single bool flipped on
 * each click and kept in a two-way bindable property. Both add the button on appearing and remove
 * it on disappearing, so repeated visits do not stack buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using static Qualatra.Core.Helpers.Constants;
using Qualatra.Core.Services;
using Xamarin.Forms;
using static Qualatra.Core.Extensions.ListExtensions;

namespace Qualatra.Controls
{
    public abstract class ListingBasePage : BasePage
    {
        protected readonly double ItemSpacing = 10;

        protected readonly IAppSettings AppSettings;
        private readonly IPrefsService prefsService;

        /// <summary>
        /// Allowed styles in ascending order; ChooseOther walks this order, and it is empty between
        /// disappearing and the next appearance.
        /// </summary>
        private readonly IList<StyleListing> list = new List<StyleListing>();
        private StyleListing _styleListing;
        private ToolbarItem tItem;

        public abstract StyleListing ListingStyles { get; }

        public abstract string CtxtListing { get; }

        protected abstract int LastStyle { get; set; }

        protected ListingBasePage(IAppSettings appSettings, IPrefsService prefsService)
        {
            AppSettings = appSettings;
            this.prefsService = prefsService;
        }

        /// <summary>
        /// InitStyles must run before SetFontBar, which calls ChooseOther on the list. AddItem must
        /// also run before it, because SetFontBar writes to tItem.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            InitStyles();

            AddItem();
            _styleListing = (StyleListing)LastStyle;

            SetTemplate(_styleListing);
            SetFontBar(_styleListing);
        }

        protected void InitStyles()
        {
            list.Clear();
            // Sorting fixes the cycle order: with allowed values A < B < C, clicks go A→B→C→A.
            Utils.GetValues<StyleListing>().OrderBy(style => style).ForEach(SetRang);
        }

        private void AddItem()
        {
            tItem = new ToolbarItem {
                Text = "م ص",
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };
            tItem.Clicked += Item_Clicked;
            ToolbarItems.Add(tItem);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveItem();
        }

        private void RemoveItem()
        {
            ToolbarItems.Remove(tItem);
            list.Clear();
        }

        /// <summary>
        /// Stops early when ChooseOther yields the current style, as with a single allowed style,
        /// so nothing is saved or redrawn.
        /// </summary>
        protected virtual void Item_Clicked(object sender, EventArgs e)
        {
            var cur = ChooseOther(_styleListing);

            if (cur == _styleListing) return;
            _styleListing = cur;

            // Saved under the subclass's CtxtListing key and also pushed into LastStyle, so the
            // next OnAppearing restores it.
            prefsService.SetInt(CtxtListing, (int)_styleListing);
            LastStyle = (int)_styleListing;

            SetTemplate(_styleListing);
            SetFontBar(_styleListing);
        }

        /// <summary>
        /// The icon is picked for the style the next click would switch to, not the one now shown;
        /// any other value, including 0 from an empty list, falls to the default glyph.
        /// </summary>
        private void SetFontBar(StyleListing style)
        {
            var btn = ChooseOther(style);

            string glyph;
            switch (btn)
            {
                case StyleListing.T1T2:
                    glyph = Qualatra.Icon.NEWSPAPER_O;
                    break;

                case StyleListing.P1T2:
                    glyph = Qualatra.Icon.IMAGE;
                    break;

                case StyleListing.I2P1T1:
                    glyph = Qualatra.Icon.TH_LIST;
                    break;

                default:
                    glyph = Qualatra.Icon.COLUMNS;
                    break;
            }

            tItem.IconImageSource = new FontImageSource {
                Glyph = glyph,
                FontFamily = Fonts.FontAwesome,
                Size = 24
            };
        }

        protected virtual void SetTemplate(StyleListing style) { }

        /// <summary>
        /// Returns 0 when no style is allowed. If style is not in the list, IndexOf gives -1 and
        /// the increment returns the first entry.
        /// </summary>
        private StyleListing ChooseOther(StyleListing style)
        {
            if (!list.Any()) return 0;

            var count = list.Count;

            if (count == 1) return list.First();

            // The wrap is decided by the stored _styleListing, not the style argument.
            if (_styleListing == list.Last()) return list.First();

            var index = list.IndexOf(style);
            return list.ElementAt(++index);

        }

        /// <summary>
        /// Keeps a style only when all of its bits are set in the ListingStyles mask.
        /// </summary>
        private void SetRang(StyleListing style)
        {
            if ((ListingStyles & style) == style)
                list.Add(style);
        }
    }

    public abstract class PhotoBasePage : ContentPage
    {
        private ToolbarItem tItem;
        protected readonly IAppSettings AppSettings;
        private readonly IPrefsService prefsService;

        /// <summary>
        /// Defaults to true and binds two-way, so bound views see each toggle.
        /// </summary>
        public static readonly BindableProperty CurrentStyleProperty =
            BindableProperty.Create(nameof(CurrentStyle), typeof(bool), typeof(PhotoBasePage), true, BindingMode.TwoWay);

        public bool CurrentStyle {
            get => (bool)GetValue(CurrentStyleProperty);
            set => SetValue(CurrentStyleProperty, value);

        }

        public abstract string CtxtListing { get; }

        protected abstract bool LastStyle { get; set; }

        protected PhotoBasePage(IAppSettings appSettings, IPrefsService prefsService)
        {
            AppSettings = appSettings;
            this.prefsService = prefsService;
        }

        private void AddItem()
        {
            tItem = new ToolbarItem {
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };
            tItem.Clicked += Item_Clicked;
            ToolbarItems.Add(tItem);
        }

        /// <summary>
        /// Flips the flag, then saves it both to preferences and to LastStyle, as ListingBasePage
        /// does for its enum.
        /// </summary>
        protected virtual void Item_Clicked(object sender, EventArgs e)
        {
            var current = !CurrentStyle;
            CurrentStyle = current;
            prefsService.SetBool(CtxtListing, CurrentStyle);
            LastStyle = CurrentStyle;
            SetFonts();
        }

        /// <summary>
        /// Unlike SetFontBar, the glyph follows the current value directly: true gives IMAGE, false
        /// gives COLUMNS.
        /// </summary>
        private void SetFonts()
        {
            string glyph;
            if (CurrentStyle)
            {
                glyph = Qualatra.Icon.IMAGE;
            }
            else
            {
                glyph = Qualatra.Icon.COLUMNS;
            }


            tItem.IconImageSource = new FontImageSource {
                Glyph = glyph,
                FontFamily = Fonts.FontAwesome,
                Size = 24
            };
        }

        /// <summary>
        /// AddItem must come before SetFonts, which sets the icon on the new tItem.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AddItem();
            CurrentStyle = LastStyle;
            SetFonts();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RemoveItem();
        }

        private void RemoveItem()
        {
            ToolbarItems.Remove(tItem);
        }
    }

}
