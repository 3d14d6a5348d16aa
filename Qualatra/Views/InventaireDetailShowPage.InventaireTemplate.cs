/*
 * Builds, in code, the visual tree for one inventory entry in a listing. The tree is a Frame
 * wrapping a Grid of labels, a red selection marker and a quantity view, bound mostly to
 * properties of the item. LoadContent assembles the tree and uses CreateInfoLabel for the repeated
 * prefix-plus-value labels. Styles, converters and text prefixes come from GetResource, which
 * searches the entries of t, then the application resources, and throws when a key is missing.
 * FindReference supplies a named element as the binding source for the quantity command and for
 * the info labels' visibility.
 */
using System.Collections.Generic;
using Qualatra.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Qualatra.Views
{
    public partial class InventaireDetailShowPage : global::Qualatra.Controls.ListingBasePage
    {
        private sealed partial class InventaireTemplate
        {
            /// <summary>
            /// Each call returns a new Frame tree. Any missing resource key throws from GetResource
            /// and aborts the whole build, and a resource of the wrong type fails at its cast.
            /// </summary>
            internal object LoadContent()
            {
                var typeFrame = new Frame();
                var mainGrid = new Grid();

                // The name scope is attached to the frame so "mainGrid" can be found by name
                // within this tree. StyleId is given the same name only when none was set.
                var nameScope = new NameScope();
                NameScope.SetNameScope(typeFrame, nameScope);
                ((INameScope)nameScope).RegisterName("mainGrid", mainGrid);
                if (mainGrid.StyleId == null)
                {
                    mainGrid.StyleId = "mainGrid";
                }

                typeFrame.Style = (Style)GetResource("FrameInventaireType");

                // Two columns are fixed at 16 and 30 units, and the rest is shared 4:3:3:4. For a
                // grid 360 units wide, 314 units remain, about 22.4 per star, giving roughly 89.7,
                // 67.3, 67.3 and 89.7.
                mainGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("16,4*,3*,3*,4*,30");
                mainGrid.ColumnSpacing = 0D;
                mainGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto");
                mainGrid.RowSpacing = 0D;

                var selectedBoxView = new BoxView();
                Grid.SetRow(selectedBoxView, 0);
                Grid.SetRowSpan(selectedBoxView, 3);
                Grid.SetColumn(selectedBoxView, 2);
                selectedBoxView.BackgroundColor = Color.Red;
                // The red box shows only according to the item's Selected value as passed through
                // the BoolToVisibilityConverter resource.
                selectedBoxView.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected", converter: (IValueConverter)GetResource("BoolToVisibilityConverter")));
                mainGrid.Children.Add(selectedBoxView);

                var typeLabel = new Label();
                Grid.SetRow(typeLabel, 0);
                Grid.SetColumn(typeLabel, 0);
                typeLabel.Style = (Style)GetResource("Label_FontSizeTiny_Bold_BlackInventaire");
                typeLabel.SetBinding(Label.TextProperty, new Binding("Type"));
                mainGrid.Children.Add(typeLabel);

                var numerStackLayout = new StackLayout();
                Grid.SetRow(numerStackLayout, 1);
                Grid.SetColumn(numerStackLayout, 0);
                numerStackLayout.Orientation = StackOrientation.Horizontal;

                var numeroHeadLabel = new Label();
                // Each of these labels binds its visibility to the same string as its text,
                // through the StringNullOrEmptyToBooleanConverter resource.
                numeroHeadLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("InventaireLabel", converter: (IValueConverter)GetResource("StringNullOrEmptyToBooleanConverter")));
                numeroHeadLabel.SetBinding(Label.TextProperty, new Binding("InventaireLabel"));
                numerStackLayout.Children.Add(numeroHeadLabel);

                var designationLabel = new Label();
                designationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Designation", converter: (IValueConverter)GetResource("StringNullOrEmptyToBooleanConverter")));
                designationLabel.SetBinding(Label.TextProperty, new Binding("Designation"));
                numerStackLayout.Children.Add(designationLabel);

                mainGrid.Children.Add(numerStackLayout);

                var dateValueStackLayout = new StackLayout();
                Grid.SetRow(dateValueStackLayout, 2);
                Grid.SetColumn(dateValueStackLayout, 0);
                dateValueStackLayout.Orientation = StackOrientation.Horizontal;

                var numeroStackLayout = new StackLayout();
                var numeroOperationLabel = new Label();
                numeroOperationLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                var numeroText = new FormattedString();
                // The prefix is fixed text from a resource, read once when the tree is built. Only
                // the second span follows NumeroOperation.
                numeroText.Spans.Add(new Span { Text = (string)GetResource("StringFormat_NumeroTransfert") });
                var numeroValueSpan = new Span();
                numeroValueSpan.SetBinding(Span.TextProperty, new Binding("NumeroOperation"));
                numeroText.Spans.Add(numeroValueSpan);
                numeroOperationLabel.FormattedText = numeroText;
                numeroStackLayout.Children.Add(numeroOperationLabel);
                dateValueStackLayout.Children.Add(numeroStackLayout);

                dateValueStackLayout.Children.Add(CreateInfoLabel("StringFormat_DateTransfert", "Date"));
                dateValueStackLayout.Children.Add(CreateInfoLabel("StringFormat_EmplacementTransfert", "Emplacement"));
                dateValueStackLayout.Children.Add(CreateInfoLabel("StringFormat_LotTransfert", "Lot"));

                mainGrid.Children.Add(dateValueStackLayout);

                var quantityQteView = new ActionableQteView();
                Grid.SetRow(quantityQteView, 0);
                Grid.SetRowSpan(quantityQteView, 3);
                Grid.SetColumn(quantityQteView, 1);
                // The command comes from the element named REFERENCENUMVIENTE, while its parameter
                // and amount come from the item. When FindReference finds no such element, null is
                // passed as the binding source.
                quantityQteView.SetBinding(ActionableQteView.ActionCommandProperty, new Binding("ActionCommand", source: FindReference("REFERENCENUMVIENTE")));
                quantityQteView.SetBinding(ActionableQteView.ActionCommandParameterProperty, new Binding("ActionCommandParameter"));
                quantityQteView.SetBinding(ActionableQteView.AmountProperty, new Binding("Quantity"));
                mainGrid.Children.Add(quantityQteView);

                typeFrame.Content = mainGrid;
                return typeFrame;
            }

            /// <summary>
            /// Builds a micro-size label whose first span is the resource text under textKey and
            /// whose second span shows valuePath formatted with StringFormat_Default. For example,
            /// textKey "StringFormat_LotTransfert" with valuePath "Lot" yields the lot line.
            /// </summary>
            private Label CreateInfoLabel(string textKey, string valuePath)
            {
                var label = new Label();
                label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                // Visibility follows Numero on the referenced element rather than on the item. All
                // three info labels therefore show or hide together.
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding("Numero", source: FindReference("REFERENCENUMVIENTE")));

                var text = new FormattedString();
                text.Spans.Add(new Span { Text = (string)GetResource(textKey) });
                var valueSpan = new Span();
                valueSpan.SetBinding(Span.TextProperty, new Binding(valuePath, stringFormat: (string)GetResource("StringFormat_Default")));
                text.Spans.Add(valueSpan);
                label.FormattedText = text;
                return label;
            }

            /// <summary>
            /// Entries of t are checked in order, and the first VisualElement whose Resources hold
            /// the key wins. Application resources are consulted only after that, and a miss
            /// everywhere throws KeyNotFoundException.
            /// </summary>
            private object GetResource(string key)
            {
                foreach (var parent in t)
                {
                    // Entries that are not VisualElements, and elements without a resource
                    // dictionary, are skipped.
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            /// <summary>
            /// Returns the first non-null FindByName result among the Element entries of t, in
            /// their order, or null when none matches.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (var parent in t)
                {
                    if (parent is Element element)
                    {
                        var found = element.FindByName<object>(name);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }

                // Callers pass this result straight to a Binding as its source, so null reaches
                // the binding unchanged.
                return null;
            }
        }
    }
}
