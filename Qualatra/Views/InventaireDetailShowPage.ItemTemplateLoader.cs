/*
 * Builds, on each call of LoadTemplate, a fresh card for one list item: a Frame wrapping a
 * three-column grid that holds a product photo, a nested grid of bound labels and a quantity
 * control. Bindings without a source read from the item's binding context. Bindings given a source
 * read from the object that FindByName returns for "__BindingComponent". Styles, converters,
 * caption strings and format strings come from FindResource, which searches the enumerated parents
 * before the application's resources and throws KeyNotFoundException when a key is absent, so one
 * missing resource stops the whole card from being built.
 */
namespace Qualatra.Views {
    
    
    public partial class InventaireDetailShowPage : global::Qualatra.Controls.ListingBasePage {
        
        private sealed partial class ItemTemplateLoader {
            
            /// <summary>
            /// Creates the frame, the outer grid and a new name scope, then fills the grid column
            /// by column. Only at the end does it set the grid as the frame's content and return
            /// the frame. A missing resource, a missing name or a failed cast throws partway, and
            /// no card is returned.
            /// </summary>
            internal object LoadTemplate() {
                global::Xamarin.Forms.Frame contentsFrame = new global::Xamarin.Forms.Frame();
                global::Xamarin.Forms.Grid rowsGrid = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
                // The scope is attached to the frame before any name is registered. Names in this
                // card then resolve through the card's own root and stay apart from cards built by
                // earlier calls.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(contentsFrame, nameScope);
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("RowsGrid", rowsGrid);
                // StyleId is set to the registered name only when nothing has set it already, so
                // an existing value is kept.
                if (((global::Xamarin.Forms.Element)rowsGrid).StyleId == null) {
                    ((global::Xamarin.Forms.Element)rowsGrid).StyleId = "RowsGrid";
                }
                contentsFrame.Style = (global::Xamarin.Forms.Style)this.FindResource("ProductCardFrameStyle");
                // Two fixed columns of 80 and 60 units surround a star column that takes whatever
                // width is left. For example, 300 units of width leaves 160 for the middle, less
                // the grid's default spacing between the three columns.
                rowsGrid.SetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty, new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("80,*,60"));

                global::Qualatra.Controls.ProductPhoto productPhoto = new global::Qualatra.Controls.ProductPhoto();
                // The photo fills the fixed 80-unit first column, and its image source follows the
                // item's Photo property.
                productPhoto.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                productPhoto.SetBinding(global::Qualatra.Controls.ProductPhoto.PhotoSourceProperty, new global::Xamarin.Forms.Binding("Photo"));
                rowsGrid.Children.Add(productPhoto);

                global::Xamarin.Forms.Grid contentGrid = new global::Xamarin.Forms.Grid();
                // The content grid sits in the middle star column, so it shrinks or grows with the
                // card width.
                contentGrid.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                // With column spacing set to zero, "7*,3*" splits the width exactly 70/30. For
                // example, 200 units gives 140 to the text column and 60 to the quantity column.
                contentGrid.SetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty, new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("7*,3*"));
                contentGrid.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);
                // The middle row is fixed at 40 units and the two star rows share the rest
                // equally. For example, 120 units of height gives rows of 40, 40 and 40 because
                // the row spacing is zero.
                contentGrid.SetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty, new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,40,*"));
                contentGrid.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0d);

                global::Xamarin.Forms.BoxView fragileMarker = new global::Xamarin.Forms.BoxView();
                fragileMarker.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                fragileMarker.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 4);
                fragileMarker.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                fragileMarker.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Red);
                // The marker's red colour is fixed, and whether it shows depends on the item's
                // Fragil value after it passes through the FragilConverter resource.
                fragileMarker.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Fragil", converter: (global::Xamarin.Forms.IValueConverter)this.FindResource("FragilConverter")));
                contentGrid.Children.Add(fragileMarker);

                global::Xamarin.Forms.Label referenceLabel = new global::Xamarin.Forms.Label();
                referenceLabel.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                referenceLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                referenceLabel.Style = (global::Xamarin.Forms.Style)this.FindResource("CardLabelStyle");
                // Row 0 of the text column shows the item's Reference, styled by the
                // CardLabelStyle resource.
                referenceLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Reference"));
                contentGrid.Children.Add(referenceLabel);

                global::Xamarin.Forms.StackLayout identifiantLayout = new global::Xamarin.Forms.StackLayout();
                identifiantLayout.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                identifiantLayout.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                // The horizontal stack fills the fixed 40-unit middle row, so its labels sit side
                // by side at a steady height.
                identifiantLayout.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);

                global::Xamarin.Forms.Label saufLabel = new global::Xamarin.Forms.Label();
                saufLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Sauf", converter: (global::Xamarin.Forms.IValueConverter)this.FindResource("CardLabelStyle")));
                saufLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Sauf"));
                identifiantLayout.Children.Add(saufLabel);

                global::Xamarin.Forms.Label fragilesLabel = new global::Xamarin.Forms.Label();
                fragilesLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Fragil", converter: (global::Xamarin.Forms.IValueConverter)this.FindResource("CardLabelStyle")));
                fragilesLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Fragil"));
                identifiantLayout.Children.Add(fragilesLabel);
                contentGrid.Children.Add(identifiantLayout);

                global::Xamarin.Forms.StackLayout detailsLayout = new global::Xamarin.Forms.StackLayout();
                detailsLayout.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
                detailsLayout.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                detailsLayout.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);

                global::Xamarin.Forms.Label saufDetailLabel = new global::Xamarin.Forms.Label();
                saufDetailLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("CardLabelStyle"));
                // Each detail label pairs a caption span, whose text comes from a resource lookup,
                // with a value span bound to the item.
                global::Xamarin.Forms.FormattedString saufFormattedString = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.Span saufCaptionSpan = new global::Xamarin.Forms.Span();
                saufCaptionSpan.Text = (string)this.FindResource("CardLabelStyle");
                saufFormattedString.Spans.Add(saufCaptionSpan);
                global::Xamarin.Forms.Span saufValueSpan = new global::Xamarin.Forms.Span();
                saufValueSpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Sauf"));
                saufFormattedString.Spans.Add(saufValueSpan);
                // FormattedText is assigned only after both spans are in the string, so the label
                // gets the caption and the value together.
                saufDetailLabel.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, saufFormattedString);
                detailsLayout.Children.Add(saufDetailLabel);

                global::Xamarin.Forms.Label valueLabel = new global::Xamarin.Forms.Label();
                valueLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("CardLabelStyle"));
                // Visibility here binds to Reference on the __BindingComponent object rather than
                // on the item. Every card that resolves to the same object therefore shows or
                // hides this label alike, while the value span below still reads per item.
                valueLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Reference", source: this.FindByName(nameScope, "__BindingComponent")));
                global::Xamarin.Forms.FormattedString valueFormattedString = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.Span valueCaptionSpan = new global::Xamarin.Forms.Span();
                valueCaptionSpan.Text = (string)this.FindResource("CardValueLabelStyle");
                valueFormattedString.Spans.Add(valueCaptionSpan);
                global::Xamarin.Forms.Span valueValueSpan = new global::Xamarin.Forms.Span();
                // The item's Value is rendered through a format string taken from a resource, so
                // the caption and the formatted number appear in one label.
                valueValueSpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Value", stringFormat: (string)this.FindResource("CardValueLabelBoldStyle")));
                valueFormattedString.Spans.Add(valueValueSpan);
                valueLabel.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, valueFormattedString);
                detailsLayout.Children.Add(valueLabel);

                global::Xamarin.Forms.Label nbCasesLabel = new global::Xamarin.Forms.Label();
                nbCasesLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("CardLabelStyle"));
                nbCasesLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Reference", source: this.FindByName(nameScope, "__BindingComponent")));
                global::Xamarin.Forms.FormattedString nbCasesFormattedString = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.Span nbCasesCaptionSpan = new global::Xamarin.Forms.Span();
                nbCasesCaptionSpan.Text = (string)this.FindResource("CardLabelValueStyle");
                nbCasesFormattedString.Spans.Add(nbCasesCaptionSpan);
                global::Xamarin.Forms.Span nbCasesValueSpan = new global::Xamarin.Forms.Span();
                nbCasesValueSpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Reference", stringFormat: (string)this.FindResource("CardValueLabelBoldStyle")));
                nbCasesFormattedString.Spans.Add(nbCasesValueSpan);
                nbCasesLabel.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, nbCasesFormattedString);
                detailsLayout.Children.Add(nbCasesLabel);

                global::Xamarin.Forms.Label weightLabel = new global::Xamarin.Forms.Label();
                weightLabel.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("CardLabelStyle"));
                weightLabel.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Reference", source: this.FindByName(nameScope, "__BindingComponent")));
                global::Xamarin.Forms.FormattedString weightFormattedString = new global::Xamarin.Forms.FormattedString();
                global::Xamarin.Forms.Span weightCaptionSpan = new global::Xamarin.Forms.Span();
                weightCaptionSpan.Text = (string)this.FindResource("CardLabelValueStyle");
                weightFormattedString.Spans.Add(weightCaptionSpan);
                global::Xamarin.Forms.Span weightValueSpan = new global::Xamarin.Forms.Span();
                weightValueSpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Reference", stringFormat: (string)this.FindResource("CardValueLabelBoldStyle")));
                weightFormattedString.Spans.Add(weightValueSpan);
                weightLabel.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, weightFormattedString);
                detailsLayout.Children.Add(weightLabel);
                contentGrid.Children.Add(detailsLayout);

                global::Qualatra.Controls.ActionableQteView actionableQteView = new global::Qualatra.Controls.ActionableQteView();
                actionableQteView.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                actionableQteView.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 4);
                actionableQteView.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                // The command comes from the shared __BindingComponent object, while the parameter
                // and the amount come from each item. One command thus receives each card's own
                // IdEnvoi and shows its own Qte.
                actionableQteView.SetBinding(global::Qualatra.Controls.ActionableQteView.ActionCommandProperty, new global::Xamarin.Forms.Binding("IdentifyCommand", source: this.FindByName(nameScope, "__BindingComponent")));
                actionableQteView.SetBinding(global::Qualatra.Controls.ActionableQteView.ActionCommandParameterProperty, new global::Xamarin.Forms.Binding("IdEnvoi"));
                actionableQteView.SetBinding(global::Qualatra.Controls.ActionableQteView.AmountProperty, new global::Xamarin.Forms.Binding("Qte"));
                contentGrid.Children.Add(actionableQteView);

                rowsGrid.Children.Add(contentGrid);
                // The grid becomes the frame's content last, after every child has been added
                // beneath it.
                contentsFrame.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, rowsGrid);
                return contentsFrame;
            }

            /// <summary>
            /// Looks up a static resource by key and returns the first match found. Earlier
            /// enumerated parents win over later ones, and all parents win over the application's
            /// resources.
            /// </summary>
            private object FindResource(string key) {
                foreach (object parent in this.t) {
                    // IsResourcesCreated is tested before Resources is read. This skips parents
                    // whose dictionary was never created, instead of creating an empty one just to
                    // search it.
                    if (parent is global::Xamarin.Forms.IResourcesProvider resourcesProvider
                        && resourcesProvider.IsResourcesCreated
                        && resourcesProvider.Resources.TryGetValue(key, out object value)) {
                        return value;
                    }
                }
                // When no application is current, for example outside a running app, the search
                // goes straight to the exception.
                if (global::Xamarin.Forms.Application.Current != null
                    && global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out object applicationValue)) {
                    return applicationValue;
                }
                // The missing key is named in the message, and the exception propagates out of
                // LoadTemplate.
                throw new global::System.Collections.Generic.KeyNotFoundException("StaticResource not found for key " + key);
            }

            /// <summary>
            /// Resolves a named object, first in the card's own scope and then in the scopes of the
            /// enumerated parents, returning the first non-null hit.
            /// </summary>
            private object FindByName(global::Xamarin.Forms.Internals.INameScope nameScope, string name) {
                // In this file the card's own scope registers only "RowsGrid". A lookup of
                // "__BindingComponent" therefore moves on to the parents.
                object value = nameScope.FindByName(name);
                if (value != null) {
                    return value;
                }
                foreach (object parent in this.t) {
                    if (parent is global::Xamarin.Forms.BindableObject bindable) {
                        global::Xamarin.Forms.Internals.INameScope parentScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(bindable);
                        // A parent may carry no name scope, so the null-conditional call yields
                        // null and the loop continues with the next parent.
                        value = parentScope?.FindByName(name);
                        if (value != null) {
                            return value;
                        }
                    }
                }
                // When no scope knows the name, the call fails with the name in the message
                // instead of returning null as a binding source.
                throw new global::System.Collections.Generic.KeyNotFoundException("Can not find the object referenced by " + name);
            }
        }
    }
}
