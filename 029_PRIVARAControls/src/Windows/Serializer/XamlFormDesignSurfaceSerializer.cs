/*
 * Turns a live WPF form design surface into XAML text that can be loaded again. One entry point
 * writes the whole surface inside a privara:ItemsContainer root, and the other writes only
 * selected elements inside a DesignerItems wrapper. Both pass elements to SerializeItem, which
 * stores the element, the reference surface for font comparison and the output builder in instance
 * fields, then runs the handler registered for the element's exact type, or the form builder
 * component writer when there is none. Container handlers recurse back through SerializeItem for
 * their children, so the fields change during nested calls and one serialization must finish
 * before the same instance starts another. Shared helpers append the layout, font, container and
 * design-time attributes, and the field text box handler also writes a standalone copy that it
 * stores on a static variable of the current case.
 */
using Infragistics.Windows.Editors.Primitives;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using PRIVARA.Common;
using PRIVARA.Controls.Windows.Interfaces;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Controls.Assets.DesignTime;
using PRIVARA.Converters;
using PRIVARA.PhdSql.Tables;
using Matrix = PRIVARA.Controls.Assets.DesignTime.Matrix;

namespace PRIVARA.Controls.Windows.Serializer
{
    public class XamlFormDesignSurfaceSerializer : IDesignSurfaceSerializer
    {
        /// <summary>
        /// Element currently being written. SerializeItem sets it, and nested work (section and
        /// expander headers, special border content, child items) reassigns it. A handler must
        /// therefore read what it needs into a local variable before any nested call runs, and rely
        /// only on that local afterwards.
        /// </summary>
        private UIElement _item;
        /// <summary>
        /// Output builder for the current call. Each public Serialize creates a new builder and
        /// SerializeItem copies it here, while SerializeFieldTextBox also fills a second, private
        /// builder of its own.
        /// </summary>
        private StringBuilder _sb;
        /// <summary>
        /// Reference element for font comparisons. Top-level items get the surface passed to
        /// Serialize, but children of a ChildItemsContainer get that container, so their font
        /// attributes are written only where they differ from the container.
        /// </summary>
        private UIElement _surface;
        /// <summary>
        /// Maps an element's exact runtime type to the handler that writes it. A type that is not
        /// in the map, including a subclass of a mapped type, goes to the UserControl entry.
        /// </summary>
        private readonly Dictionary<Type, Action> _itemsHandler = new Dictionary<Type, Action>();
        /// <summary>
        /// Registers twelve distinct types. Dictionary.Add throws ArgumentException on a duplicate
        /// key, so registering the same type twice fails at construction.
        /// </summary>
        public XamlFormDesignSurfaceSerializer()
        {
            _itemsHandler.Add(typeof(PRIVARALabel), SerializeLabels);
            _itemsHandler.Add(typeof(SpecialBorder), SerializeSpecialBorder);
            _itemsHandler.Add(typeof(Sections), SerializeSections);
            _itemsHandler.Add(typeof(ChildItemsContainer), SerializeChildItemsContainer);
            _itemsHandler.Add(typeof(PRIVARAGrid), SerializePrivaraGrid);
            _itemsHandler.Add(typeof(StackPanel), SerializeStackPanel);
            _itemsHandler.Add(typeof(GridBorder), SerializeGridBorder);
            _itemsHandler.Add(typeof(PRIVARAExpander), SerializeExpander);
            _itemsHandler.Add(typeof(PRIVARAAnnotation), SerializeAnnotation);
            _itemsHandler.Add(typeof(Matrix), SerializeMatrix);
            _itemsHandler.Add(typeof(FieldTextBox), SerializeFieldTextBox);
            _itemsHandler.Add(typeof(UserControl), SerializeFormBuilderComponent);
        }

        /// <summary>
        /// Writes a GridBorder with its common attributes, then passes its single Child through the
        /// normal dispatch; a null child leaves an empty element.
        /// </summary>
        private void SerializeGridBorder()
        {
            var gridBorder = _item.As<GridBorder>();

            _sb.AppendFormat("<privara:GridBorder ");
            
            SerializeCommonProperties(gridBorder, _sb);

            _sb.AppendFormat(" >");

            var uiElement = gridBorder.Child;
            if (uiElement.IsNotNull())
            {
                SerializeItem(uiElement, this._surface, this._sb);
            }

            _sb.AppendFormat("</privara:GridBorder>");
        }
        
        /// <summary>
        /// Writes the PRIVARAGrid wrapper and, inside its Content property element, the inner Grid
        /// with its row and column definitions followed by its children. Common properties are
        /// written for both the wrapper and the inner Grid, but only the inner Grid gets font and
        /// container settings.
        /// </summary>
        private void SerializePrivaraGrid()
        {
            var privaraGrid = _item.As<PRIVARAGrid>();
            var grid = (privaraGrid.Content as Grid);

            _sb.AppendFormat("<privara:PRIVARAGrid ");
            SerializeCommonProperties(privaraGrid, _sb);
            _sb.Append("privara:ItemsContainer.IsManaged=\"True\" ");
            
            _sb.AppendFormat(" >");
            _sb.AppendFormat("<privara:PRIVARAGrid.Content>");
            _sb.AppendFormat("<Grid ");
            SerializeCommonProperties(grid, _sb);
            SerializeStandardFontSettings(grid, this._surface, _sb);
            SerializeStandardItemsContainerSettings(grid, _sb);
            _sb.AppendFormat(">");
            _sb.AppendFormat("  <Grid.RowDefinitions>");
            grid.RowDefinitions.ForEach(x =>
            {
                // GridLength.ToString gives the XAML form of the size, such as Auto, * or 2*, so
                // the value can be inserted into the attribute directly.
                _sb.AppendFormat("<RowDefinition Height=\"" + x.Height + "\" ");
                // MinHeight is written only when it is positive, so the default 0 stays implicit;
                // a MinHeight of 20 gives MinHeight="20" in invariant culture. Column MinWidth
                // below follows the same rule.
                if (x.MinHeight > 0)
                {
                    _sb.AppendFormat("MinHeight=\"" + x.MinHeight.ToString(CultureInfo.InvariantCulture) + "\" ");
                }
                _sb.AppendFormat("/>");
            });
            _sb.AppendFormat("  </Grid.RowDefinitions>");
            _sb.AppendFormat("  <Grid.ColumnDefinitions>");
            grid.ColumnDefinitions.ForEach(y =>
            {
                _sb.AppendFormat("<ColumnDefinition Width=\"" + y.Width + "\" ");
                if (y.MinWidth > 0)
                {
                    _sb.AppendFormat("MinWidth=\"" + y.MinWidth.ToString(CultureInfo.InvariantCulture) + "\" ");
                }
                _sb.AppendFormat("/>");
            });
            _sb.AppendFormat("  </Grid.ColumnDefinitions>");
            // Logical children are filtered to UIElement, so anything else among them, such as
            // plain text, is not written.
            LogicalTreeHelper.GetChildren(grid).OfType<UIElement>().ForEach(x =>
            {
                SerializeItem(x.As<UIElement>(), this._surface, this._sb);
            });
            _sb.AppendFormat("</Grid>");
            _sb.AppendFormat("</privara:PRIVARAGrid.Content>");
            _sb.AppendFormat("</privara:PRIVARAGrid>");
        }

        /// <summary>
        /// Writes a StackPanel and its UIElement children. Orientation is written only for
        /// Horizontal, because Vertical is the StackPanel default.
        /// </summary>
        private void SerializeStackPanel()
        {
            var panelElement = _item.As<StackPanel>();

            _sb.AppendFormat("<StackPanel ");
            SerializeCommonProperties(panelElement, _sb);
            _sb.Append("privara:ItemsContainer.IsManaged=\"True\" ");
            if (panelElement.Orientation == Orientation.Horizontal)
            {
                _sb.Append("Orientation=\"Horizontal\" ");
            }

            _sb.AppendFormat(" >");
            LogicalTreeHelper.GetChildren(panelElement).OfType<UIElement>().ForEach(x =>
            {
                SerializeItem(x.As<UIElement>(), this._surface, this._sb);
            });
            _sb.AppendFormat("</StackPanel>");
        }

        /// <summary>
        /// Writes a Sections tab control and each of its Section items. Each section's header label
        /// is written without font settings, and its content goes through SerializeItem. Items that
        /// are not Section are skipped by the OfType filter.
        /// </summary>
        private void SerializeSections()
        {
            var sectionElement = _item.As<Sections>();
            if (sectionElement == null) { return; }
            _sb.AppendFormat("<privara:Sections ");
            SerializeCommonProperties(sectionElement, _sb);
            _sb.Append("privara:ItemsContainer.IsManaged=\"True\" ");
            // All four Dock values have a case, so the tab strip placement is spelled out by name.
            switch (sectionElement.TabStripPlacement)
            {
                case Dock.Top:
                    _sb.Append("TabStripPlacement=\"Top\" ");
                    break;
                case Dock.Bottom:
                    _sb.Append("TabStripPlacement=\"Bottom\" ");
                    break;
                case Dock.Left:
                    _sb.Append("TabStripPlacement=\"Left\" ");
                    break;
                case Dock.Right:
                    _sb.Append("TabStripPlacement=\"Right\" ");
                    break;
            }
            // Declared outside the if so that the brush found for the control can be repeated on
            // every Section below. It stays null when the thickness is zero or the brush is not a
            // SolidColorBrush.
            object borderBrush = null;
            // A thickness whose four sides all count as zero by Utils.NumberEqualsZero is written
            // as a single 0, and no brush is recorded in that case.
            if (Utils.NumberEqualsZero(sectionElement.BorderThickness.Left)
                && Utils.NumberEqualsZero(sectionElement.BorderThickness.Top)
                && Utils.NumberEqualsZero(sectionElement.BorderThickness.Right)
                && Utils.NumberEqualsZero(sectionElement.BorderThickness.Bottom))
            {
                _sb.Append("BorderThickness=\"0\" ");
            }
            else
            {
                _sb.AppendFormat("BorderThickness=\"{0}\" ", sectionElement.BorderThickness);
                if (sectionElement.BorderBrush is System.Windows.Media.SolidColorBrush)
                {
                    // The brush is read through TabItem.BorderBrushProperty on the Sections
                    // element itself, and its string form is what gets written; for a
                    // SolidColorBrush that is a colour such as #FF000000.
                    borderBrush = sectionElement.GetValue(TabItem.BorderBrushProperty);
                    if (borderBrush != null)
                    {
                        _sb.AppendFormat("BorderBrush=\"{0}\" ", borderBrush);
                    }
                }

            }
            _sb.Append(">");

            sectionElement.Items.OfType<Section>().ForEach(section =>
            {
                _sb.AppendFormat("<privara:Section ");
                if (borderBrush != null)
                {
                    _sb.AppendFormat("BorderBrush=\"{0}\" ", borderBrush);
                }
                _sb.Append(">");

                // The header is written by SerializeLabel, which reads _item, so _item is pointed
                // at the header first. Passing false leaves font attributes off the header.
                var headerElement = section.Header.As<PRIVARALabel>();
                if (!headerElement.IsNull())
                {
                    _sb.AppendFormat("<privara:Section.Header>");
                    _item = headerElement;
                    SerializeLabel(false);
                    _sb.AppendFormat("</privara:Section.Header>");
                }

                // The content goes through SerializeItem, which resets _item, _surface and _sb;
                // after that call the loop uses only its local section variable.
                var containerElement = section.Content as ChildItemsContainer;
                SerializeItem(containerElement, this._surface, this._sb);

                _sb.AppendFormat("</privara:Section>");
            });

            _sb.Append("</privara:Sections>");
        }

        /// <summary>
        /// Writes a SpecialBorder with a fixed Black brush. Its child is written as a
        /// ChildItemsContainer when it is one, and is otherwise treated as an Image.
        /// </summary>
        private void SerializeSpecialBorder()
        {
            var borderElement = this._item.As<SpecialBorder>();
            if (borderElement == null) { return; }

            _sb.AppendFormat("<privara:SpecialBorder ");

            _sb.Append("privara:ItemsContainer.IsManaged=\"True\" ");
            _sb.AppendFormat("CornerRadius=\"{0}\" ", borderElement.CornerRadius);
            _sb.AppendFormat("BorderThickness=\"{0}\" ", borderElement.BorderThickness);
            _sb.AppendFormat("BorderBrush=\"{0}\" ", "Black");
            _sb.AppendFormat("x:Name=\"{0}\" ", borderElement.As<FrameworkElement>().Name);
            SerializeCommonProperties(borderElement, _sb);

            _sb.Append(">");

            var content = borderElement.Child.As<ChildItemsContainer>();

            // When the child is not a ChildItemsContainer it is read as an Image, and the picture
            // is carried as base64 text in DesignTime.ImageBase64 instead of as a source path.
            if (content.IsNull())
            {
                var imageElement = borderElement.Child.As<Image>();
                _sb.Append("<Image ");
                _sb.Append($"Stretch=\"{imageElement.Stretch}\" ");
                _sb.AppendFormat("privara:DesignTime.ImageBase64=\"{0}\" ", DesignTime.GetImageBase64(imageElement));
                SerializeCommonProperties(imageElement, _sb);
                SerializeStandardItemsContainerSettings(imageElement, _sb);
                _sb.Append("/>");
            }
            else
            {
                // SerializeChildItemsContainer is called directly rather than through
                // SerializeItem, so _item has to be set by hand first, and _surface is left
                // unchanged.
                _item = content;
                SerializeChildItemsContainer();
            }

            _sb.AppendFormat("</privara:SpecialBorder>");
        }

        /// <summary>
        /// Writes a PRIVARAExpander with a zero border and a transparent brush. Its header label
        /// keeps its font settings, unlike section headers. Its content is written only when it is
        /// a ChildItemsContainer.
        /// </summary>
        private void SerializeExpander()
        {
            var expanderElement = this._item.As<PRIVARAExpander>();
            if (expanderElement == null) { return; }

            _sb.AppendFormat("<privara:PRIVARAExpander ");
            _sb.Append("privara:ItemsContainer.IsManaged=\"True\" ");
            _sb.AppendFormat("IsExpanded=\"{0}\" ", expanderElement.IsExpanded ? "True" : "False");
            _sb.Append("BorderThickness=\"0\" ");
            _sb.Append("BorderBrush=\"Transparent\" ");
            _sb.AppendFormat("x:Name=\"{0}\" ", expanderElement.As<FrameworkElement>().Name);
            // The two heights are written together, and only when neither is NaN. Invariant
            // culture is used, so a value such as 150.5 always keeps its decimal point.
            if (!double.IsNaN(expanderElement.ExpandedHeight)
                && !double.IsNaN(expanderElement.ExpandedContentHeight))
            {
                _sb.AppendFormat(CultureInfo.InvariantCulture, "ExpandedHeight=\"{0}\" ExpandedContentHeight=\"{1}\" ",
                    expanderElement.ExpandedHeight,
                    expanderElement.ExpandedContentHeight);
            }
            SerializeCommonProperties(expanderElement, _sb);

            _sb.Append(">");

            var headerElement = expanderElement.Header.As<PRIVARALabel>();
            if (!headerElement.IsNull())
            {
                _sb.AppendFormat("<privara:PRIVARAExpander.Header>");
                _item = headerElement;
                SerializeLabel();
                _sb.AppendFormat("</privara:PRIVARAExpander.Header>");
            }

            var containerElement = expanderElement.Content.As<ChildItemsContainer>();
            if (containerElement != null)
            {
                _item = containerElement;
                SerializeChildItemsContainer();
            }

            _sb.AppendFormat("</privara:PRIVARAExpander>");
        }

        /// <summary>
        /// Writes a PRIVARAAnnotation. Its header TextBlock and content TextBox have their styling
        /// spelled out in full instead of going through the shared helpers. The content is always
        /// emitted read-only, wrapped and accepting returns, so the saved note loads as multi-line
        /// text that cannot be edited.
        /// </summary>
        private void SerializeAnnotation()
        {
            var annotation = _item.As<PRIVARAAnnotation>();
            if (annotation == null) { return; }

            _sb.AppendFormat("<privara:PRIVARAAnnotation ");
            _sb.AppendFormat("IsExpanded=\"{0}\" ", annotation.IsExpanded ? "True" : "False");
            _sb.Append("BorderThickness=\"0\" ");
            _sb.Append("BorderBrush=\"Transparent\" ");
            _sb.AppendFormat("VerticalContentAlignment=\"{0}\" ", annotation.VerticalContentAlignment);
            _sb.AppendFormat("HorizontalContentAlignment=\"{0}\" ", annotation.HorizontalContentAlignment);
            _sb.AppendFormat("x:Name=\"{0}\" ", annotation.As<FrameworkElement>().Name);
            if (!double.IsNaN(annotation.ExpandedHeight)
                && !double.IsNaN(annotation.ExpandedContentHeight))
            {
                _sb.AppendFormat(CultureInfo.InvariantCulture, "ExpandedHeight=\"{0}\" ExpandedContentHeight=\"{1}\" ",
                    annotation.ExpandedHeight,
                    annotation.ExpandedContentHeight);
            }
            SerializeCommonProperties(annotation, _sb);
            SerializeStandardFontSettings(annotation, _surface, _sb);
            _sb.Append(">");

            // The header and content are cast with as, so a header that is not a TextBlock, or
            // content that is not a TextBox, is left out.
            var header = annotation.Header as TextBlock;
            if (!header.IsNull())
            {
                _sb.AppendFormat("<privara:PRIVARAAnnotation.Header>");
                _sb.AppendFormat("<TextBlock Text=\"{0}\" ", EscapeAttribute(header.Text));
                _sb.Append("TextWrapping=\"Wrap\" ");
                _sb.AppendFormat("Background=\"{0}\" ", header.Background);
                _sb.AppendFormat("VerticalAlignment=\"{0}\" ", header.VerticalAlignment);
                _sb.AppendFormat("HorizontalAlignment=\"{0}\" ", header.HorizontalAlignment);
                _sb.AppendFormat("Margin=\"{0}\" ", header.Margin);
                _sb.AppendFormat("Foreground=\"{0}\" ", header.Foreground);
                _sb.AppendFormat("FontFamily=\"{0}\" ", header.FontFamily);
                _sb.AppendFormat("FontSize=\"{0}\" ", header.FontSize);
                // Only Italic and Bold are kept. Other styles and weights, such as Oblique or
                // SemiBold, are not written and load as the defaults.
                if (header.FontStyle == FontStyles.Italic)
                {
                    _sb.Append("FontStyle=\"Italic\" ");
                }
                if (header.FontWeight == FontWeights.Bold)
                {
                    _sb.Append("FontWeight=\"Bold\" ");
                }
                _sb.AppendFormat("/>");
                _sb.AppendFormat("</privara:PRIVARAAnnotation.Header>");
            }

            var content = annotation.Content as TextBox;
            if (!content.IsNull())
            {
                _sb.AppendFormat("<privara:PRIVARAAnnotation.Content>");
                // Line breaks become character references because XML attribute-value
                // normalisation turns a literal line break into a space when the markup is read.
                // Escaping runs first so the & of those references is not escaped again; for
                // example "a", CRLF, "b" is written as a&#13;&#10;b.
                _sb.AppendFormat("<TextBox Text=\"{0}\" ", EscapeAttribute(content.Text).Replace("\r\n", "&#13;&#10;"));
                _sb.Append("TextWrapping=\"Wrap\" ");
                _sb.AppendFormat("Foreground=\"{0}\" ", content.Foreground);
                _sb.AppendFormat("FontFamily=\"{0}\" ", content.FontFamily);
                _sb.AppendFormat("FontSize=\"{0}\" ", content.FontSize);

                if (content.FontStyle == FontStyles.Italic)
                {
                    _sb.Append("FontStyle=\"Italic\" ");
                }

                if (content.FontWeight == FontWeights.Bold)
                {
                    _sb.Append("FontWeight=\"Bold\" ");
                }

                _sb.Append("Background=\"Transparent\" ");
                _sb.AppendFormat("Padding=\"{0}\" ", content.Padding);
                _sb.Append("AcceptsReturn=\"True\" ");
                _sb.Append("IsReadOnly=\"True\" ");
                // Style is set to null so the TextBox renders without any implicit style from the
                // surrounding resources.
                _sb.Append("Style=\"{x:Null}\" ");
                _sb.Append("Height=\"Auto\" ");
                _sb.Append("VerticalScrollBarVisibility=\"Auto\" ");
                _sb.Append("HorizontalScrollBarVisibility=\"Disabled\" ");
                _sb.AppendFormat("/>");
                _sb.AppendFormat("</privara:PRIVARAAnnotation.Content>");
            }

            _sb.AppendFormat("</privara:PRIVARAAnnotation>");
        }

        /// <summary>
        /// Writes a ChildItemsContainer and hands each UIElement item to SerializeItem with the
        /// container itself as the surface, so nested font attributes are relative to the
        /// container.
        /// </summary>
        private void SerializeChildItemsContainer()
        {
            var childElement = this._item as ChildItemsContainer;
            if (childElement == null) { return; }

            _sb.AppendFormat("<privara:ChildItemsContainer ");

            _sb.Append("privara:ItemsContainer.IsManaged=\"True\" ");
            _sb.AppendFormat("Visibility=\"{0}\" ", childElement.Visibility);
            _sb.AppendFormat("OriginalLayoutMode=\"{0}\" ", childElement.OriginalLayoutMode);
            _sb.AppendFormat("BorderThickness=\"{0}\" ", childElement.BorderThickness);
            
            SerializeCommonProperties(childElement, _sb);

            _sb.Append(">");
            childElement.Items.OfType<UIElement>().ForEach(item =>
            {
                SerializeItem(item, childElement, _sb);
            });
            _sb.AppendFormat("</privara:ChildItemsContainer>");
        }

        /// <summary>
        /// Writes the whole surface: the root opening tag with namespaces and surface settings,
        /// every UIElement item when the surface is an ItemsContainer, and then the closing tag.
        /// </summary>
        public string Serialize(UIElement surface)
        {
            var sb = new StringBuilder();
            OpenXamlRootTag(surface, sb);
            var container = surface as ItemsContainer;
            if (container != null)
            {
                container.Items.OfType<UIElement>().ToList().ForEach(uiItem =>
                {
                    SerializeItem(uiItem, surface, sb);
                });
            }
            CloseXamlRootTag(sb);

            return sb.ToString();
        }

        /// <summary>
        /// Registered handler for labels. It is needed because the map holds parameterless Action
        /// delegates, and a method with an optional parameter such as SerializeLabel cannot be
        /// converted to Action directly.
        /// </summary>
        private void SerializeLabels()
        {
            SerializeLabel();
        }

        /// <summary>
        /// Writes a PRIVARALabel whose Content is read as a TextBlock. Only its Text and a two-way
        /// wrapping choice are kept, so WrapWithOverflow is written as Wrap.
        /// </summary>
        private void SerializeLabel(bool includeFontInfo = true)
        {
            var label = _item.As<PRIVARALabel>();
            if (label.IsNull()) { return; }
            var text = label.Content.As<TextBlock>();

            _sb.Append("<privara:PRIVARALabel ");

            SerializeCommonProperties(label, _sb);
            SerializeStandardItemsContainerSettings(label, _sb);
            // Section headers pass false so their label carries no font attributes; every other
            // label writes the font values that differ from _surface.
            if (includeFontInfo)
            {
                SerializeStandardFontSettings(label, _surface, _sb);
            }
            _sb.AppendFormat("VerticalContentAlignment=\"{0}\" ", label.VerticalContentAlignment);
            _sb.AppendFormat("HorizontalContentAlignment=\"{0}\" ", label.HorizontalContentAlignment);
            _sb.AppendFormat("Padding=\"{0}\" ", label.Padding);
            _sb.Append(">");
            _sb.Append("<privara:PRIVARALabel.Content>");
            _sb.AppendFormat("    <TextBlock Text=\"{0}\" TextWrapping=\"{1}\" />",
                EscapeAttribute(text.Text),
                text.TextWrapping == TextWrapping.NoWrap ? "NoWrap" : "Wrap");
            _sb.Append("</privara:PRIVARALabel.Content>");
            _sb.Append("</privara:PRIVARALabel>");
        }

        /// <summary>
        /// Fallback writer for every type that has no handler of its own. It writes the element as
        /// privara:&lt;ClassName&gt;, which resolves on load only if the class is in the
        /// PRIVARA.Controls namespace mapped to that prefix. It also keeps design-time constructor
        /// arguments so the element can be rebuilt with the same constructor.
        /// </summary>
        private void SerializeFormBuilderComponent()
        {
            if(this._item.IsNull()) { return; }
            // Fiscal form components are written by SerializeFiscalFormComponent, and this method
            // does nothing more for them.
            if (_item is IFiscalFormComponent)
            {
                SerializeFiscalFormComponent();
                return;
            }

            var className = _item.GetType().Name;
            // An element whose class is named Matrix writes nothing through this path; the mapped
            // Matrix type is written by SerializeMatrix.
            if (className == "Matrix") { return; }

            _sb.AppendFormat($"<privara:{className} ");
            if (_item is FormBuilderClass)
            {
                _sb.AppendFormat("ShowLabel=\"{0}\" ", ((FormBuilderClass)this._item).ShowLabel);
            }
            
            // The constructor id is read before the attributes. It is written only when there are
            // parameters, and it selects which of them become x:Arguments.
            var constructorParameters = DesignTime.ConstructorParameters(this._item);
            var contructorId = (int)this._item.GetValue(DesignTime.ConstructorIdProperty);

            SerializeCommonProperties(_item, _sb);
            SerializeStandardFontSettings(_item, this._surface, _sb);
            SerializeStandardItemsContainerSettings(_item, _sb);

            if (constructorParameters != null && constructorParameters.Count > 0)
            {
                _sb.Append("privara:DesignTime.ConstructorId=\"" + contructorId.ToString(CultureInfo.InvariantCulture) + "\" ");
            }

            _sb.Append(">");

            // x:Arguments holds only the values for the chosen constructor, each wrapped in the
            // XAML element for its type. For example, a string parameter abc becomes
            // <x:String>abc</x:String> and an int 5 becomes <x:Int32>5</x:Int32>.
            if (constructorParameters != null && constructorParameters.Count > 0)
            {
                _sb.Append("<x:Arguments>");

                constructorParameters
                    .Where(x => x.ConstructorId == contructorId)
                    .ForEach(x =>
                    {
                        var typeString = GetXmlTagByDeckType(x.Type);
                        _sb.Append("<" + typeString + ">" + SecurityElement.Escape(x.ParameterValue?.ToString()) + "</" + typeString + ">");
                    });

                _sb.Append("</x:Arguments>");

                // The full parameter list, covering every constructor id, is also stored in the
                // ConstructorParameters attached property as a typed collection.
                _sb.Append("<privara:DesignTime.ConstructorParameters>");

                _sb.Append("<privaraViewModels:SortableObservableCollection x:TypeArguments=\"privara:ConstructorParameters\">");
                foreach (var parameter in constructorParameters)
                {
                    var type = GetXmlTagByDeckType(parameter.Type);
                    // Parameters whose type has no tag mapping are left out of this list.
                    if (string.IsNullOrEmpty(type))
                    {
                        continue;

                    }
                    _sb.Append("<privara:ConstructorParameters Type=\"" + type + "\">");
                    _sb.Append("    <privara:ConstructorParameters.Name>" + SecurityElement.Escape(parameter.Name) + "</privara:ConstructorParameters.Name>");
                    _sb.Append("    <privara:ConstructorParameters.ParameterValue>" + SecurityElement.Escape(parameter.ParameterValue?.ToString()) + "</privara:ConstructorParameters.ParameterValue>");
                    _sb.Append("    <privara:ConstructorParameters.ConstructorId>" + parameter.ConstructorId.ToString() + "</privara:ConstructorParameters.ConstructorId>");
                    _sb.Append("</privara:ConstructorParameters>");
                }
                _sb.Append("</privaraViewModels:SortableObservableCollection>");
                _sb.Append("</privara:DesignTime.ConstructorParameters>");
            }

            _sb.Append("</privara:" + className + ">");
        }

        /// <summary>
        /// Escapes the five XML special characters with SecurityElement.Escape. When the result
        /// starts with a brace it is prefixed with {} so the XAML reader takes it as literal text
        /// instead of a markup extension; for example {Binding} becomes {}{Binding}. Null and empty
        /// values come back unchanged.
        /// </summary>
        private static string EscapeAttribute(string value)
        {
            if (string.IsNullOrEmpty(value)) { return value; }
            var escaped = SecurityElement.Escape(value);
            return escaped.StartsWith("{", StringComparison.Ordinal) ? "{}" + escaped : escaped;
        }

        /// <summary>
        /// Maps a parameter type to its XAML element tag. Only the three enums and string, int and
        /// bool are mapped, and any other type gives an empty string.
        /// </summary>
        private static string GetXmlTagByDeckType(Type type)
        {
            var retVal = string.Empty;
            if (type == typeof(CorpQualifierTypeEnum)) { retVal = "privaraCommon:CorpQualifierTypeEnum"; };
            if (type == typeof(StreamTypeEnum)) { retVal = "privaraCommon:StreamTypeEnum"; };
            if (type == typeof(ProductionEditorTypeEnum)) { retVal = "privaraCommon:ProductionEditorTypeEnum"; };
            if (type == typeof(string)) { retVal = "x:String"; };
            if (type == typeof(int)) { retVal = "x:Int32"; };
            if (type == typeof(bool)) { retVal = "x:Boolean"; };
            return retVal;
        }

        /// <summary>
        /// Writes only the given objects that are UIElements, inside a DesignerItems wrapper that
        /// declares the same prefixes as the full form so the fragment loads on its own. Here the
        /// surface serves only as the font reference.
        /// </summary>
        public string Serialize(UIElement surface, Collection<DependencyObject> selectedObjects)
        {
            var sb = new StringBuilder();
            sb.Append("<DesignerItems xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" ");
            sb.Append("xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" ");
            sb.Append("xmlns:igEditors=\"http://infragistics.com/Editors\" ");
            sb.Append("xmlns:trcdt=\"clr-namespace:PRIVARA.Controls.Assets.DesignTime;assembly=PRIVARA.Controls\" ");
            sb.Append("xmlns:privaraCommon=\"clr-namespace:PRIVARA.Common;assembly=PRIVARA.Common\" ");
            sb.Append("xmlns:privaraViewModels=\"clr-namespace:PRIVARA.ViewModels;assembly=PRIVARA.ViewModels\" ");
            sb.Append("xmlns:privara=\"clr-namespace:PRIVARA.Controls;assembly=PRIVARA.Controls\" >");
            selectedObjects.OfType<UIElement>().ToList().ForEach(uiItem =>
            {
                SerializeItem(uiItem, surface, sb);
            });
            sb.Append("</DesignerItems>");

            return sb.ToString();
        }

        /// <summary>
        /// Central dispatch: sets the three shared fields and runs the handler found by exact type.
        /// Because the fields are overwritten on each call, a handler that recurses through here
        /// must not read _item afterwards; _sb is always reassigned to the builder passed in.
        /// </summary>
        private void SerializeItem(UIElement item, UIElement surface, StringBuilder sb)
        {
            _item = item;
            _surface = surface;
            _sb = sb;

            // The lookup uses the exact type, so a class derived from StackPanel, for example, is
            // written by SerializeFormBuilderComponent as privara:<ClassName>.
            if (_itemsHandler.ContainsKey(item.GetType()))
            {
                _itemsHandler[item.GetType()]();
            }
            else
            {
                _itemsHandler[typeof(UserControl)]();
            }
        }

        /// <summary>
        /// Writes a self-closing Matrix element under the trcdt prefix, with only its stroke,
        /// enabled, snap and visibility values plus container settings. Common layout properties
        /// are not written for it.
        /// </summary>
        private void SerializeMatrix()
        {
            var matrix = _item.As<Matrix>();
            if (matrix.IsNull()) { return; }

            _sb.Append("<trcdt:Matrix ");
            _sb.AppendFormat("StrokeThickness=\"{0}\" ", matrix.StrokeThickness);
            _sb.AppendFormat("IsEnabled=\"{0}\" ", matrix.IsEnabled);
            _sb.AppendFormat("SnapToGrid=\"{0}\" ", matrix.SnapToGrid);
            _sb.AppendFormat("Visibility=\"{0}\" ", matrix.Visibility);

            SerializeStandardItemsContainerSettings(matrix, _sb);

            _sb.Append("/>");
        }

        /// <summary>
        /// Writes a FieldTextBox twice: into the shared builder as part of the form, and into svsb
        /// as a standalone element with its own namespace declarations and xml:space preserve. The
        /// standalone copy leaves out Text, the id codes and the model template id. When the box is
        /// linked to a static variable, the standalone markup is stored on the matching static
        /// variable of the current case.
        /// </summary>
        private void SerializeFieldTextBox()
        {
            var textBoxElement = _item.As<FieldTextBox>();
            if (textBoxElement == null) { return; }

            var svsb = new StringBuilder();
            // Set only when a static variable id is found, and checked after both copies are
            // closed to decide whether the current case is updated.
            var addCorpStaticVarEx = false;

            _sb.Append("<privara:FieldTextBox ");
            svsb.Append("<privara:FieldTextBox ");
            svsb.Append("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" ");
            svsb.Append("xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" ");
            svsb.Append("xmlns:privara=\"clr-namespace:PRIVARA.Controls;assembly=PRIVARA.Controls\" ");
            svsb.Append("xmlns:trcdt = \"clr -namespace:PRIVARA.Controls.Assets.DesignTime;assembly=PRIVARA.Controls\" " );
            svsb.Append("xmlns:privaraCommon = \"clr -namespace:PRIVARA.Common;assembly=PRIVARA.Common\" ");
            svsb.Append("xmlns:privaraViewModels = \"clr-namespace:PRIVARA.ViewModels;assembly=PRIVARA.ViewModels\" ");
            svsb.Append("xmlns:igEditors=\"http://infragistics.com/Editors\" ");
            svsb.Append("xml:space=\"preserve\" ");

            // A bound Text is written as a binding to Row.<path> instead of its current value. For
            // example, a binding path Amount gives Text="{Binding Row.Amount}", since the doubled
            // braces are AppendFormat's escape for a literal brace.
            var bindingExpression = textBoxElement.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression == null)
            {
                _sb.AppendFormat("Text=\"{0}\" ", EscapeAttribute(textBoxElement.Text));
            }
            else
            {
                _sb.AppendFormat("Text=\"{{Binding Row.{0}}}\" ", bindingExpression.ParentBinding.Path.Path);
            }

            _sb.AppendFormat("TextWrapping=\"{0}\" ", textBoxElement.TextWrapping);
            _sb.AppendFormat("VerticalScrollBarVisibility=\"{0}\" ", textBoxElement.VerticalScrollBarVisibility);
            _sb.AppendFormat("AcceptsReturn=\"{0}\" ", textBoxElement.AcceptsReturn);

            SerializeCommonProperties(textBoxElement, _sb);
            SerializeStandardFontSettings(textBoxElement, this._surface, _sb);
            SerializeStandardItemsContainerSettings(textBoxElement, _sb);

            _sb.Append(">");

            _sb.AppendFormat("<privara:DesignTime.LabelContent>");
            _sb.Append(SecurityElement.Escape(DesignTime.LabelContent(textBoxElement).ToString()));
            _sb.AppendFormat("</privara:DesignTime.LabelContent>");

            _sb.AppendFormat("<privara:DesignTime.LabelContentIsHidden>");
            _sb.AppendFormat(DesignTime.LabelContentIsHidden(textBoxElement).ToString());
            _sb.AppendFormat("</privara:DesignTime.LabelContentIsHidden>");
            // Read once and reused for every editor below. Text, date and numeric editors get
            // IsReadOnly, while CheckBox and ComboBox get IsHitTestVisible set to the opposite
            // value.
            var isReadOnly = DesignTime.FieldContentIsReadOnly(textBoxElement);
            _sb.AppendFormat("<privara:DesignTime.FieldContentIsReadOnly>");
            _sb.AppendFormat(isReadOnly.ToString());
            _sb.AppendFormat("</privara:DesignTime.FieldContentIsReadOnly>");

            svsb.AppendFormat("TextWrapping=\"{0}\" ", textBoxElement.TextWrapping);
            svsb.AppendFormat("VerticalScrollBarVisibility=\"{0}\" ", textBoxElement.VerticalScrollBarVisibility);
            svsb.AppendFormat("AcceptsReturn=\"{0}\" ", textBoxElement.AcceptsReturn);
            SerializeCommonProperties(textBoxElement, svsb);
            SerializeStandardFontSettings(textBoxElement, this._surface, svsb);
            SerializeStandardItemsContainerSettings(textBoxElement, svsb, false);
            svsb.Append(">");
            svsb.AppendFormat("<privara:DesignTime.LabelContent>");
            svsb.Append(SecurityElement.Escape(DesignTime.LabelContent(textBoxElement).ToString()));
            svsb.AppendFormat("</privara:DesignTime.LabelContent>");

            svsb.AppendFormat("<privara:DesignTime.LabelContentIsHidden>");
            svsb.AppendFormat(DesignTime.LabelContentIsHidden(textBoxElement).ToString());
            svsb.AppendFormat("</privara:DesignTime.LabelContentIsHidden>");
            svsb.AppendFormat("<privara:DesignTime.FieldContentIsReadOnly>");
            svsb.AppendFormat(isReadOnly.ToString());
            svsb.AppendFormat("</privara:DesignTime.FieldContentIsReadOnly>");
            // The same variable is reused for three attached ids in turn, and each block is
            // written only when that value's string form is non-empty.
            var companyLink = textBoxElement.GetValue(IdCodesEx.CorpIdCodeIdProperty).ToString();
            if (!string.IsNullOrEmpty(companyLink))
            {
                // The case id and entry id are written only together with a non-empty
                // CorpIdCodeId, and only into the form copy.
                _sb.AppendFormat("<privara:IdCodesEx.CaseCaseId>");
                _sb.AppendFormat(textBoxElement.GetValue(IdCodesEx.CaseCaseIdProperty).ToString());
                _sb.AppendFormat("</privara:IdCodesEx.CaseCaseId>");
                _sb.AppendFormat("<privara:IdCodesEx.CaseIdCodeEntryId>");
                _sb.AppendFormat(textBoxElement.GetValue(IdCodesEx.CaseIdCodeEntryIdProperty).ToString());
                _sb.AppendFormat("</privara:IdCodesEx.CaseIdCodeEntryId>");
          
                _sb.AppendFormat("<privara:IdCodesEx.CorpIdCodeId>");
                _sb.AppendFormat(companyLink);
                _sb.AppendFormat("</privara:IdCodesEx.CorpIdCodeId>");
            }

            // A non-empty CorpStaticVariableId is the one link copied into both builders, and it
            // marks the element for the current case update at the end.
            companyLink = textBoxElement.GetValue(StaticVarEx.CorpStaticVariableIdProperty).ToString();
            if (!string.IsNullOrEmpty(companyLink))
            {
                addCorpStaticVarEx = true;
                _sb.AppendFormat("<privara:StaticVarEx.CorpStaticVariableId>");
                _sb.AppendFormat(companyLink);
                _sb.AppendFormat("</privara:StaticVarEx.CorpStaticVariableId>");

                svsb.AppendFormat("<privara:StaticVarEx.CorpStaticVariableId>");
                svsb.AppendFormat(companyLink);
                svsb.AppendFormat("</privara:StaticVarEx.CorpStaticVariableId>");
            }

            companyLink = textBoxElement.GetValue(FiscalFormEx.ModelTemplateIdProperty).ToString();
            if (!string.IsNullOrEmpty(companyLink))
            {
                _sb.AppendFormat($"<privara:FiscalFormEx.ModelTemplateId>{companyLink}</privara:FiscalFormEx.ModelTemplateId> ");
            }
            // The editor is matched by exact type, and any other type gives an empty FieldContent
            // element. Text and combo widths use invariant culture, with a MinWidth of 100.
            var fieldContent = textBoxElement.GetValue(DesignTime.FieldContentProperty);
            if (fieldContent != null)
            {
                _sb.AppendFormat("<privara:DesignTime.FieldContent>");
                svsb.AppendFormat("<privara:DesignTime.FieldContent>");

                if (fieldContent.GetType() == typeof(TextBox))
                {
                    _sb.AppendFormat($"<TextBox MinWidth=\"100\" Width=\"{fieldContent.As<UIElement>().GetWidth().ToString(CultureInfo.InvariantCulture)}\" IsReadOnly=\"{isReadOnly}\" />");
                    svsb.AppendFormat($"<TextBox MinWidth=\"100\" Width=\"{fieldContent.As<UIElement>().GetWidth().ToString(CultureInfo.InvariantCulture)}\" IsReadOnly=\"{isReadOnly}\" />");
                }
                else if (fieldContent.GetType() == typeof(XamDateTimeEditor))
                {
                    _sb.AppendFormat($"<igEditors:XamDateTimeEditor IsReadOnly=\"{isReadOnly}\" />");
                    svsb.AppendFormat($"<igEditors:XamDateTimeEditor IsReadOnly=\"{isReadOnly}\" />");
                }

                else if (fieldContent.GetType() == typeof(XamNumericEditor))
                {
                    _sb.AppendFormat($"<igEditors:XamNumericEditor IsReadOnly=\"{isReadOnly}\" />");
                    svsb.AppendFormat($"<igEditors:XamNumericEditor IsReadOnly=\"{isReadOnly}\" />");
                }

                else if (fieldContent.GetType() == typeof(CheckBox))
                {
                    // For a CheckBox, read-only is expressed by turning hit testing off, so
                    // isReadOnly true gives IsHitTestVisible="False".
                    _sb.AppendFormat($"<CheckBox IsHitTestVisible=\"{!isReadOnly}\" />");
                    svsb.AppendFormat($"<CheckBox IsHitTestVisible=\"{!isReadOnly}\" />");
                }
                else if (fieldContent.GetType() == typeof(ComboBox))
                {
                    // The ComboBox keeps its design-time table name, value field, display field
                    // and data source type. Only items that are CustomListItem are copied, each as
                    // a ComboBoxItem with the display as Content and the value as Tag, both
                    // escaped.
                    var element = fieldContent.As<UIElement>();
                    _sb.AppendFormat($"<ComboBox " +
                        $"privara:DesignTime.TableName=\"{element.GetValue(DesignTime.TableNameProperty)}\" " +
                        $"privara:DesignTime.TableValueField=\"{element.GetValue(DesignTime.TableValueFieldProperty)}\" " +
                        $"privara:DesignTime.TableDisplayField=\"{element.GetValue(DesignTime.TableDisplayFieldProperty)}\" " +
                        $"privara:DesignTime.DataSourceType=\"{element.GetValue(DesignTime.DataSourceTypeProperty)}\" " +
                        $"MinWidth=\"100\" " +
                        $"Width=\"{element.GetWidth().ToString(CultureInfo.InvariantCulture)}\" " +
                        $"IsHitTestVisible=\"{!isReadOnly}\" >");

                    svsb.AppendFormat($"<ComboBox " +
                        $"privara:DesignTime.TableName=\"{element.GetValue(DesignTime.TableNameProperty)}\" " +
                        $"privara:DesignTime.TableValueField=\"{element.GetValue(DesignTime.TableValueFieldProperty)}\" " +
                        $"privara:DesignTime.TableDisplayField=\"{element.GetValue(DesignTime.TableDisplayFieldProperty)}\" " +
                        $"privara:DesignTime.DataSourceType=\"{element.GetValue(DesignTime.DataSourceTypeProperty)}\" " +
                        $"MinWidth=\"100\" " +
                        $"Width=\"{element.GetWidth().ToString(CultureInfo.InvariantCulture)}\" " +
                        $"IsHitTestVisible=\"{!isReadOnly}\" >");

                    _sb.AppendFormat($"<ComboBox.Items>");
                    svsb.AppendFormat($"<ComboBox.Items>");
                    fieldContent.As<ComboBox>().Items.OfType<CustomListItem>().ForEach(x =>
                    {
                        _sb.Append("<ComboBoxItem Content=\"" + EscapeAttribute(x.Display?.ToString()) + "\" Tag=\"" + EscapeAttribute(x.Value?.ToString()) + "\" />");
                        svsb.Append("<ComboBoxItem Content=\"" + EscapeAttribute(x.Display?.ToString()) + "\" Tag=\"" + EscapeAttribute(x.Value?.ToString()) + "\" />");
                    });
                    _sb.AppendFormat("</ComboBox.Items></ComboBox>");
                    svsb.AppendFormat("</ComboBox.Items></ComboBox>");
                }

                _sb.AppendFormat("</privara:DesignTime.FieldContent>");
                svsb.AppendFormat("</privara:DesignTime.FieldContent>");
            }

            // Both copies are closed before the static variable check, so the form markup is
            // complete whatever happens below.
            _sb.Append("</privara:FieldTextBox>");
            svsb.Append("</privara:FieldTextBox>");

            // Nothing further happens unless a CorpStaticVariableId was found above.
            if (addCorpStaticVarEx == false) return;

            ((FrameworkElement)fieldContent)?.SetValue(FrameworkElement.DataContextProperty, textBoxElement.DataContext);
            // XamlWriter.Save runs on the live element, and an empty result stops the update.
            var xml = XamlWriter.Save(textBoxElement);
            if (string.IsNullOrEmpty(xml)) return;

            var id = "";
            var varId = textBoxElement.GetValue(StaticVarEx.CorpStaticVariableIdProperty);
            if (varId != null)
            {
                id = varId.ToString();
            }
            // The static variable is looked up by its id in the current case; when none matches,
            // nothing is stored.
            var syncedVar = CurrentCaseCl.Instance.StaticVariables.FirstOrDefault(x => x.StaticVariableId == Convert.ToInt32(id));
            if (syncedVar == null) return;

            // The standalone markup is stored on the variable, which is then passed to the case
            // instance through setXamlById.
            syncedVar.Xmal = svsb.ToString();

            CurrentCaseClass.CurrentCaseClassInstance.setXamlById((CaseOverStaticVarStruc)syncedVar);
        }

        /// <summary>
        /// Writes a fiscal form component as privara:&lt;ClassName&gt; with common, font and
        /// container settings and its qualifier type id. Only when a model template id is set does
        /// it also write the static variable link, the label and read-only flags and the
        /// constructor parameters.
        /// </summary>
        private void SerializeFiscalFormComponent()
        {
            if (this._item.IsNull()) { return; }

            var className = _item.GetType().Name;
            if (className == "Matrix") { return; }

            _sb.Append("<privara:" + className + " ");

            // UcMultiSegStatVar is the one fiscal component with extra attributes: its label text
            // and its expander state.
            if (_item is UcMultiSegStatVar)
            {
                var specialItem = (UcMultiSegStatVar)_item;
                _sb.AppendFormat("Label=\"{0}\" ", specialItem.Label);
                _sb.AppendFormat("ShowExpander=\"{0}\" ", specialItem.ShowExpander);
                _sb.AppendFormat("IsExpanded=\"{0}\" ", specialItem.IsExpanded);
            }

            var constructorParameters = DesignTime.ConstructorParameters(_item);
            var contructorId = (int)this._item.GetValue(DesignTime.ConstructorIdProperty);

            SerializeCommonProperties(_item, _sb);
            SerializeStandardFontSettings(_item, this._surface, _sb);
            SerializeStandardItemsContainerSettings(_item, _sb);

            if (constructorParameters != null && constructorParameters.Count > 0)
            {
                _sb.Append("privara:DesignTime.ConstructorId=\"" + contructorId.ToString(CultureInfo.InvariantCulture) + "\" ");
            }

            _sb.Append(">");

            var propValue = _item.GetValue(FiscalFormEx.QualifierTypeIdProperty);
            if (!string.IsNullOrEmpty(propValue.ToString()))
            {
                _sb.AppendFormat($"<privara:FiscalFormEx.QualifierTypeId>{propValue.ToString()}</privara:FiscalFormEx.QualifierTypeId> ");
            }

            var modelTemplateId = _item.GetValue(FiscalFormEx.ModelTemplateIdProperty);
            // Without a model template id the element is closed here, so none of the later
            // children, x:Arguments included, are written for it.
            if (modelTemplateId == null || string.IsNullOrEmpty(modelTemplateId.ToString()))
            {
                _sb.Append("</privara:" + className + ">");
                return;
            }

            _sb.AppendFormat($"<privara:FiscalFormEx.ModelTemplateId>{modelTemplateId.ToString()}</privara:FiscalFormEx.ModelTemplateId> ");

            var corpStaticVariableId = _item.GetValue(StaticVarEx.CorpStaticVariableIdProperty);
            if (!string.IsNullOrEmpty(corpStaticVariableId.ToString()))
            {
                _sb.AppendFormat("<privara:StaticVarEx.CorpStaticVariableId>");
                _sb.AppendFormat(_item.GetValue(StaticVarEx.CorpStaticVariableIdProperty).ToString());
                _sb.AppendFormat("</privara:StaticVarEx.CorpStaticVariableId>");
            }

            _sb.AppendFormat("<privara:DesignTime.LabelContentIsHidden>");
            _sb.AppendFormat(DesignTime.LabelContentIsHidden(_item).ToString());
            _sb.AppendFormat("</privara:DesignTime.LabelContentIsHidden>");

            var isReadOnly = DesignTime.FieldContentIsReadOnly(_item);
            _sb.AppendFormat("<privara:DesignTime.FieldContentIsReadOnly>");
            _sb.AppendFormat(isReadOnly.ToString());
            _sb.AppendFormat("</privara:DesignTime.FieldContentIsReadOnly>");

            if (constructorParameters != null && constructorParameters.Count > 0)
            {
                _sb.Append("<x:Arguments>");

                constructorParameters
                    .Where(x => x.ConstructorId == contructorId)
                    .ForEach(x =>
                    {
                        var typeString = GetXmlTagByDeckType(x.Type);
                        _sb.Append("<" + typeString + ">" + SecurityElement.Escape(x.ParameterValue?.ToString()) + "</" + typeString + ">");
                    });

                _sb.Append("</x:Arguments>");

                _sb.Append("<privara:DesignTime.ConstructorParameters>");

                _sb.Append("<privaraViewModels:SortableObservableCollection x:TypeArguments=\"privara:ConstructorParameters\">");
                foreach (var parameter in constructorParameters)
                {
                    // Unlike the form builder path, this loop skips entries with a null value
                    // rather than entries with an unmapped type.
                    if (parameter.ParameterValue == null) continue;
                    
                    var type = GetXmlTagByDeckType(parameter.Type);
                    _sb.Append("<privara:ConstructorParameters Type=\"" + type + "\">");
                    _sb.Append("    <privara:ConstructorParameters.Name>" + SecurityElement.Escape(parameter.Name) + "</privara:ConstructorParameters.Name>");
                    _sb.Append("    <privara:ConstructorParameters.ParameterValue>" + SecurityElement.Escape(parameter.ParameterValue?.ToString()) + "</privara:ConstructorParameters.ParameterValue>");
                    _sb.Append("    <privara:ConstructorParameters.ConstructorId>" + parameter.ConstructorId.ToString() + "</privara:ConstructorParameters.ConstructorId>");
                    _sb.Append("</privara:ConstructorParameters>");
                }
                _sb.Append("</privaraViewModels:SortableObservableCollection>");
                _sb.Append("</privara:DesignTime.ConstructorParameters>");
            }

            _sb.Append("</privara:" + className + ">");
        }

        /// <summary>
        /// Adds the managed flag, the associated label name and x:Name, each only when it is set;
        /// the last two need a FrameworkElement.
        /// </summary>
        private static void SerializeStandardItemsContainerSettings(UIElement element, StringBuilder sb, bool includePrivara = true)
        {
            if (ItemsContainer.GetIsManaged(element))
            {
                sb.Append("privara:ItemsContainer.IsManaged=\"True\" ");
            }

            var feElement = element as FrameworkElement;
            if (feElement == null) { return; }
            var associatedLabelName = ItemsContainer.GetAssociatedLabel(element);
            if (!string.IsNullOrEmpty(associatedLabelName))
            {
                sb.AppendFormat("privara:ItemsContainer.AssociatedLabel=\"{0}\" ", associatedLabelName);
            }

            var name = feElement.Name;
            if (!string.IsNullOrEmpty(name))
            {
                sb.AppendFormat("x:Name=\"{0}\" ", name);
            }
        }

        /// <summary>
        /// Writes a font attribute only when it differs from the reference surface, so text that
        /// inherits its look carries no font markup. For example, with a surface font size of 12
        /// and an element size of 14, FontSize="14" is written, and the family, weight, style and
        /// foreground are left out when they match.
        /// </summary>
        private static void SerializeStandardFontSettings(DependencyObject text, UIElement surface, StringBuilder sb)
        {
            var surfaceFontFamily = surface.GetValue(TextElement.FontFamilyProperty).As<System.Windows.Media.FontFamily>();
            var textFontFamily = text.GetValue(TextElement.FontFamilyProperty).As<System.Windows.Media.FontFamily>();
            var decorations = text.GetValue(TextBlock.TextDecorationsProperty);
            // Families are compared by their string form, so two FontFamily instances with the
            // same name count as equal.
            if (surfaceFontFamily.ToString() != textFontFamily.ToString())
            {
                sb.AppendFormat("FontFamily=\"{0}\" ", textFontFamily);
            }
            // Only the Location of the first decoration, such as Underline, is written, and any
            // further decorations are dropped.
            if (decorations != null && decorations.As<IEnumerable<TextDecoration>>().Any())
            {
                sb.AppendFormat("TextDecorations=\"{0}\" ",
                    decorations.As<IEnumerable<TextDecoration>>().First().Location);
            }

            var surfaceFontSize = (double)surface.GetValue(TextElement.FontSizeProperty);
            var textFontSize = (double)text.GetValue(TextElement.FontSizeProperty);
            if (Math.Abs(surfaceFontSize - textFontSize) > double.Epsilon)
            {
                sb.AppendFormat("FontSize=\"{0}\" ", textFontSize);
            }

            var surfaceFontWeight = (FontWeight)surface.GetValue(TextElement.FontWeightProperty);
            var textFontWeight = (FontWeight)text.GetValue(TextElement.FontWeightProperty);
            if (surfaceFontWeight != textFontWeight)
            {
                sb.AppendFormat("FontWeight=\"{0}\" ", textFontWeight);
            }

            var surfaceFontStyle = (FontStyle)surface.GetValue(TextElement.FontStyleProperty);
            var textFontStyle = (FontStyle)text.GetValue(TextElement.FontStyleProperty);
            if (surfaceFontStyle != textFontStyle)
            {
                sb.AppendFormat("FontStyle=\"{0}\" ", textFontStyle);
            }

            var surfaceForeground = surface.GetValue(TextElement.ForegroundProperty).As<System.Windows.Media.Brush>();
            var textForeground = text.GetValue(TextElement.ForegroundProperty).As<System.Windows.Media.Brush>();
            // Brushes are compared by reference, so an element with its own brush of the same
            // colour still writes Foreground.
            if (!ReferenceEquals(surfaceForeground, textForeground))
            {
                sb.AppendFormat("Foreground=\"{0}\" ", textForeground);
            }
        }

        /// <summary>
        /// Opens the root ItemsContainer element with every namespace prefix the handlers use and
        /// with the surface's layout and design-mode size. The fiscal form ids follow as property
        /// elements right after the opening tag, so they come before the items.
        /// </summary>
        private static void OpenXamlRootTag(UIElement surface, StringBuilder sb)
        {
            var container = surface.As<ItemsContainer>();
            var surfaceBackground = container.GetValue(Control.BackgroundProperty).ToString();
            sb.Append("<privara:ItemsContainer ");
            sb.Append("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" ");
            sb.Append("xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" ");
            sb.Append("xmlns:privara=\"clr-namespace:PRIVARA.Controls;assembly=PRIVARA.Controls\" ");
            sb.Append("xmlns:trcdt=\"clr-namespace:PRIVARA.Controls.Assets.DesignTime;assembly=PRIVARA.Controls\" ");
            sb.Append("xmlns:privaraCommon=\"clr-namespace:PRIVARA.Common;assembly=PRIVARA.Common\" ");
            
            sb.Append("xmlns:privaraViewModels=\"clr-namespace:PRIVARA.ViewModels;assembly=PRIVARA.ViewModels\" ");
            sb.Append("xmlns:igEditors=\"http://infragistics.com/Editors\" ");
            sb.Append("Focusable=\"False\" ");

            sb.AppendFormat("OriginalLayoutMode=\"{0}\" ", container.OriginalLayoutMode);
            sb.AppendFormat("Background=\"{0}\" ", surfaceBackground);
            sb.AppendFormat("VerticalAlignment=\"{0}\" ", container.As<FrameworkElement>().VerticalAlignment);
            sb.AppendFormat("HorizontalAlignment=\"{0}\" ", container.As<FrameworkElement>().HorizontalAlignment);
            sb.AppendFormat(CultureInfo.InvariantCulture, "MinWidth=\"{0}\" ", container.As<FrameworkElement>().MinWidth);
            sb.AppendFormat(CultureInfo.InvariantCulture, "MinHeight=\"{0}\" ", container.As<FrameworkElement>().MinHeight);
            sb.AppendFormat("ScrollViewer.VerticalScrollBarVisibility=\"{0}\" ", container.GetValue(ScrollViewer.VerticalScrollBarVisibilityProperty));
            sb.AppendFormat("ScrollViewer.HorizontalScrollBarVisibility=\"{0}\" ", container.GetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty));
            sb.AppendFormat(CultureInfo.InvariantCulture,
                "privara:DesignTime.DesignModeWidth=\"{0}\" ",
                DesignTime.DesignModeWidth(container));
            sb.AppendFormat(CultureInfo.InvariantCulture,
                "privara:DesignTime.DesignModeHeight=\"{0}\" ",
                DesignTime.DesignModeHeight(container));
            sb.Append(">");

            // Each of the two ids is written only when its string form is non-empty.
            var propValue = container.GetValue(FiscalFormEx.ModelTemplateIdProperty);
            if (propValue != null && !string.IsNullOrEmpty(propValue.ToString()))
            {
                sb.AppendFormat($"<privara:FiscalFormEx.ModelTemplateId>{propValue.ToString()}</privara:FiscalFormEx.ModelTemplateId> ");
            }

            propValue = container.GetValue(FiscalFormEx.QualifierTypeIdProperty);
            if (!string.IsNullOrEmpty(propValue.ToString()))
            {
                sb.AppendFormat($"<privara:FiscalFormEx.QualifierTypeId>{propValue.ToString()}</privara:FiscalFormEx.QualifierTypeId> ");
            }
        }

        /// <summary>
        /// Closes the root element, so it must run once after OpenXamlRootTag and after all items
        /// have been written.
        /// </summary>
        private static void CloseXamlRootTag(StringBuilder sb)
        {
            sb.Append("</privara:ItemsContainer>");
        }

        /// <summary>
        /// Default values are left out so the markup stays short: row and column 0, spans of 1, and
        /// an enabled element. With includePrivara false, the design-time attributes are written
        /// without the privara prefix, and the standalone static variable markup uses that form.
        /// </summary>
        private void SerializeCommonProperties(
                UIElement element, 
                StringBuilder sb, 
                bool includePrivara = true)
        {
            // The Grid attached values are read for every element, whether or not its parent is a
            // Grid. For example, row 2, column 0 and spans of 1 produce only Grid.Row="2".
            var row = (int)element.GetValue(Grid.RowProperty);
            var col = (int)element.GetValue(Grid.ColumnProperty);
            var rowSpan = (int)element.GetValue(Grid.RowSpanProperty);
            var colSpan = (int)element.GetValue(Grid.ColumnSpanProperty);

            if (row > 0)
            {
                sb.AppendFormat("Grid.Row=\"{0}\" ", row.ToString(CultureInfo.InvariantCulture));
            }
            if (rowSpan > 1)
            {
                sb.AppendFormat("Grid.RowSpan=\"{0}\" ", rowSpan.ToString(CultureInfo.InvariantCulture));
            }
            if (col > 0)
            {
                sb.AppendFormat("Grid.Column=\"{0}\" ", col.ToString(CultureInfo.InvariantCulture));
            }
            if (colSpan > 1)
            {
                sb.AppendFormat("Grid.ColumnSpan=\"{0}\" ", colSpan.ToString(CultureInfo.InvariantCulture));
            }

            if (!element.IsEnabled)
            {
                sb.Append("IsEnabled=\"False\" ");
            }

            var fElement = element as FrameworkElement;
            if (fElement != null)
            {
                sb.AppendFormat("Margin=\"{0}\" ", fElement.Margin);
                // NaN is WPF's unset size and is written as Auto. Set sizes use invariant culture,
                // for example 120.5.
                if (double.IsNaN(fElement.Height))
                {
                    sb.Append("Height=\"Auto\" ");
                }
                else
                {
                    sb.Append($"Height=\"{fElement.Height.ToString(CultureInfo.InvariantCulture)}\" ");
                }
                if (double.IsNaN(fElement.Width))
                {
                    sb.Append("Width=\"Auto\" ");
                }
                else
                {
                    sb.Append($"Width=\"{fElement.Width.ToString(CultureInfo.InvariantCulture)}\" ");
                }
                // A tooltip is written from its string form only when it is not blank. Escaping
                // comes before the line-break replacement so the references are not escaped again.
                if (fElement.ToolTip != null && !string.IsNullOrWhiteSpace(fElement.ToolTip.ToString()))
                {
                    sb.Append($"ToolTip=\"{EscapeAttribute(fElement.ToolTip.ToString()).Replace("\r\n", "&#13;&#10;")}\" ");
                }
                sb.AppendFormat("VerticalAlignment=\"{0}\" ", fElement.VerticalAlignment);
                sb.AppendFormat("HorizontalAlignment=\"{0}\" ", fElement.HorizontalAlignment);
            }

            // Background is read through Control.BackgroundProperty for any element except Image
            // and PRIVARAGrid, and is written whenever the value is non-null.
            if(!(element is Image) && !(element is PRIVARAGrid))
            {
                var background = element.GetValue(Control.BackgroundProperty);
                if (background != null)
                {
                    sb.AppendFormat("Background=\"{0}\" ", background);
                }
            }
            var elementOpacity = element.GetValue(UIElement.OpacityProperty);
            if (elementOpacity != null)
            {
                sb.AppendFormat("Opacity=\"{0}\" ", elementOpacity);
            }

            // SpecialBorder is always written as not tabbable, whatever DesignTime.CanBeTabbed
            // returns.
            sb.AppendFormat(includePrivara 
                    ? "privara:DesignTime.CanBeTabbed=\"{0}\" " 
                    : "CanBeTabbed=\"{0}\" ", 
                DesignTime.CanBeTabbed(element) && !(element is SpecialBorder)
                    ? "True"
                    : "False");
            // Tab order is written only when IsTabSet is true and the tab number is not blank. For
            // tab number 3 this gives TabIndex 3, Local tab navigation, IsTabSet True and
            // TabNumber 3. Otherwise IsTabSet False and an empty TabNumber are written, so the
            // stored state is always explicit.
            if (DesignTime.IsTabSet(element) && !string.IsNullOrWhiteSpace(DesignTime.TabNumber(element)))
            {
                sb.AppendFormat(includePrivara
                        ? "KeyboardNavigation.TabIndex=\"{0}\" "
                        : "KeyboardTabIndex=\"{0}\" ",
                    DesignTime.TabNumber(element));
                sb.Append(includePrivara
                        ? "KeyboardNavigation.TabNavigation=\"Local\" "
                        : "TabNavigation=\"Local\" ");
                sb.Append(includePrivara
                        ? "privara:DesignTime.IsTabSet=\"True\" "
                        : "IsTabSet=\"True\" ");
                sb.AppendFormat((includePrivara
                        ? "privara:DesignTime.TabNumber=\""
                        : "TabNumber=\"") + DesignTime.TabNumber(element) + "\" ");
            }
            else
            {
                sb.Append(includePrivara
                        ? "privara:DesignTime.IsTabSet=\"False\" "
                        : "IsTabSet=\"False\" ");
                sb.Append(includePrivara
                        ? "privara:DesignTime.TabNumber=\"\" "
                        : "TabNumber=\"\" ");
            }
            // The move, adorn and resize design-time flags are always written, whatever their
            // values.
            sb.AppendFormat(
                includePrivara 
                        ? "privara:DesignTime.CanBeMoved=\"{0}\" " 
                        : "CanBeMoved=\"{0}\" ",
                DesignTime.CanBeMoved(element));
            sb.AppendFormat(
                includePrivara 
                        ? "privara:DesignTime.CanBeAdorned=\"{0}\" " 
                        : "CanBeAdorned=\"{0}\" ",
                DesignTime.CanBeAdorned(element));
            sb.AppendFormat(
                includePrivara 
                        ? "privara:DesignTime.CanBeResized=\"{0}\" " 
                        : "CanBeResized=\"{0}\" ",
                DesignTime.CanBeResized(element));
        }
    }
}
