/*
 * A reusable search bar whose text, placeholder, colours and commands are bindable properties, so
 * a page or view model can set or bind them from XAML. Keywords and PlaceHolder bind two-way by
 * default, so changes made on the control's side flow back to the bound source. The commands and
 * colours bind one way, from source to control. The constructor builds the child views from the
 * compiled XAML layout.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Qualatra.Controls
{

		[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
		public partial class SearchBarView : ContentView
		{
			/// <summary>
			/// Because the default mode is TwoWay, a binding without an explicit Mode still writes
			/// changes back to the source. The value starts as null until it is set or bound.
			/// </summary>
			public static readonly BindableProperty KeywordsProperty =
		BindableProperty.Create(nameof(Keywords), typeof(string), typeof(SearchBarView), default(string), BindingMode.TwoWay);
		public string Keywords
		{ set { SetValue(KeywordsProperty, value);} get {return (string)GetValue (KeywordsProperty);} }
				public static readonly BindableProperty PlaceHolderProperty =
		BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(SearchBarView), default(string), BindingMode.TwoWay);
		public string PlaceHolder
		{ set { SetValue(PlaceHolderProperty, value);} get {return (string)GetValue (PlaceHolderProperty);} }
				/// <summary>
				/// Both command properties start as null and take values only from their source.
				/// Consumers of these commands get null until a binding supplies one.
				/// </summary>
				public static readonly BindableProperty ReturnCommandProperty =
		BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(SearchBarView),default(ICommand), BindingMode.OneWay);
		public ICommand ReturnCommand
		{ set { SetValue(ReturnCommandProperty, value);} get {return (ICommand)GetValue (ReturnCommandProperty);} }
				public static readonly BindableProperty BarcodeSearchCommandProperty =
		BindableProperty.Create(nameof(BarcodeSearchCommand), typeof(ICommand), typeof(SearchBarView), default(ICommand), BindingMode.OneWay);
		public ICommand BarcodeSearchCommand
		{ set { SetValue(BarcodeSearchCommandProperty, value);} get {return (ICommand)GetValue (BarcodeSearchCommandProperty);} }
				/// <summary>
				/// The three colour properties start at the Color struct's default value when
				/// nothing is set or bound.
				/// </summary>
				public static readonly BindableProperty ButtonBackgroundColorProperty =
		BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color), typeof(SearchBarView), default(Color), BindingMode.OneWay);
		public Color ButtonBackgroundColor
		{ set { SetValue(ButtonBackgroundColorProperty, value);} get {return (Color)GetValue (ButtonBackgroundColorProperty);} }
				public static readonly BindableProperty EditTextColorProperty =
		BindableProperty.Create(nameof(EditTextColor), typeof(Color), typeof(SearchBarView), default(Color), BindingMode.OneWay);
		public Color EditTextColor
		{ set { SetValue(EditTextColorProperty, value);} get {return (Color)GetValue (EditTextColorProperty);} }
				public static readonly BindableProperty EditBackgroundColorProperty =
		BindableProperty.Create(nameof(EditBackgroundColor), typeof(Color), typeof(SearchBarView), default(Color), BindingMode.OneWay);
		public Color EditBackgroundColor
		{ set { SetValue(EditBackgroundColorProperty, value);} get {return (Color)GetValue (EditBackgroundColorProperty);} }

			public SearchBarView ()
			{
				// Must run before any code reads the named child elements, because they are
				// created here from the layout.
				InitializeComponent ();
			}

			void OnSearchValueChanged(object sender, System.EventArgs e)
			{
			}
		}
}
