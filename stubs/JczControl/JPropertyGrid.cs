// Replacement for the JczControl property-grid control, which no registry serves: a PropertyGrid that shows rows added by name (Item), written from LorroviaPenParamCtrl's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace JczControl.JPropertyGrid
{
    /// <summary>The range of a numeric row: its bounds, whole numbers only, or the decimals kept.</summary>
    public class JRangeValue
    {
        public bool m_bIntMode;
        public double m_dValue;
        public double m_dMinValue;
        public double m_dMaxValue;
        public int m_nDotNum;

        /// <summary>The number clamped to the bounds and rounded to whole numbers or m_nDotNum decimals.</summary>
        public double Fit(double d)
        {
            d = Math.Max(m_dMinValue, Math.Min(m_dMaxValue, d));
            return Math.Round(d, m_bIntMode ? 0 : Math.Max(0, Math.Min(15, m_nDotNum)));
        }
    }

    /// <summary>
    /// One row of the grid: Name is the key the caller matches rows by, Value keeps the type it
    /// was added with, the rest is how the grid shows it.
    /// </summary>
    public class JPropertyDescriptor
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public bool IsReadOnly { get; set; }
        public string Category { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool Visible { get; set; }
        /// <summary>When set, a value entered in the grid is clamped and rounded by it.</summary>
        public JRangeValue ValueRange { get; set; }
        /// <summary>With a ValueRange, the row is edited with a drop-down track bar.</summary>
        public bool UseValueBarEditor { get; set; }

        /// <summary>A number fitted to ValueRange, kept in its own type; anything else as it is.</summary>
        internal object Fit(object value)
        {
            if (ValueRange == null || !(value is IConvertible) || value is bool || value is string)
                return value;
            return Convert.ChangeType(ValueRange.Fit(Convert.ToDouble(value)), value.GetType());
        }
    }

    /// <summary>The rows of a JPropertyGridCtrl, in the order they are shown.</summary>
    public class JPropertyCollection : List<JPropertyDescriptor>
    {
        public void Add(string strName, object value, bool bReadOnly, string strCategory, string strLabel, string strDescription, bool bVisible)
        {
            Add(new JPropertyDescriptor
            {
                Name = strName, Value = value, IsReadOnly = bReadOnly, Category = strCategory,
                DisplayName = strLabel, Description = strDescription, Visible = bVisible,
            });
        }
    }

    /// <summary>
    /// A PropertyGrid that shows its Item rows (ShowCustomProperties) as the properties of one
    /// object, so that an edit raises PropertyValueChanged with the row's Name and typed value.
    /// </summary>
    public class JPropertyGridCtrl : PropertyGrid
    {
        readonly JPropertyCollection m_items = new JPropertyCollection();
        bool m_bShowCustomProperties;
        bool m_bAutoSizeProperties = true;
        Color m_colorCategorySplitter = SystemColors.Control;
        Color m_colorCategoryFore = SystemColors.ControlText;
        /// <summary>Mono's grid fills the category rows with its CategoryForeColor, not LineColor.</summary>
        static readonly bool s_bMonoGrid = Type.GetType("Mono.Runtime") != null;

        public JPropertyCollection Item
        {
            get { return m_items; }
        }

        /// <summary>True shows the Item rows, read again at each Refresh; false takes them away.</summary>
        public bool ShowCustomProperties
        {
            get { return m_bShowCustomProperties; }
            set
            {
                m_bShowCustomProperties = value;
                if (!value && SelectedObject is RowSet)
                    SelectedObject = null;
                Refresh();
            }
        }

        /// <summary>True moves the splitter at each Refresh so the widest label fits.</summary>
        public bool AutoSizeProperties
        {
            get { return m_bAutoSizeProperties; }
            set { m_bAutoSizeProperties = value; }
        }

        /// <summary>Kept here and handed to the base grid where it has one (Mono's has not).</summary>
        public new Color CategorySplitterColor
        {
            get { return m_colorCategorySplitter; }
            set
            {
                m_colorCategorySplitter = value;
                PropertyInfo prop = typeof(PropertyGrid).GetProperty("CategorySplitterColor");
                if (prop != null)
                    prop.SetValue(this, value, null);
            }
        }

        /// <summary>
        /// The text colour of the category rows, drawn on LineColor. Mono's grid fills those rows
        /// with its CategoryForeColor (and writes their text in ControlText), so there it is
        /// given LineColor instead: a dark text colour made the rows solid bars.
        /// </summary>
        public new Color CategoryForeColor
        {
            get { return m_colorCategoryFore; }
            set
            {
                m_colorCategoryFore = value;
                base.CategoryForeColor = s_bMonoGrid ? base.LineColor : value;
            }
        }

        /// <summary>The background of the category rows and the left margin.</summary>
        public new Color LineColor
        {
            get { return base.LineColor; }
            set
            {
                base.LineColor = value;
                if (s_bMonoGrid)
                    base.CategoryForeColor = value;
            }
        }

        /// <summary>The title label of the grid's description area.</summary>
        public Label DocCommentTitle
        {
            get { return (Label)(Part("help_title_label") ?? Part("doccomment", "m_labelTitle")); }
        }

        /// <summary>The text label of the grid's description area.</summary>
        public Label DocCommentDescription
        {
            get { return (Label)(Part("help_description_label") ?? Part("doccomment", "m_labelDesc")); }
        }

        /// <summary>An image shown behind the grid's description area.</summary>
        public Image DocCommentImage
        {
            get { return DocComment.BackgroundImage; }
            set { DocComment.BackgroundImage = value; }
        }

        /// <summary>The grid's own tool bar.</summary>
        public ToolStrip ToolStrip
        {
            get { return (ToolStrip)(Part("toolbar") ?? Part("toolStrip")); }
        }

        Control DocComment
        {
            get { return (Control)(Part("help_panel") ?? Part("doccomment")); }
        }

        /// <summary>Puts the splitter between labels and values at x pixels from the left.</summary>
        public void MoveSplitterTo(int x)
        {
            Control view = (Control)(Part("property_grid_view") ?? Part("gridView"));
            MethodInfo move = view.GetType().GetMethod("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (move != null)
            {
                move.Invoke(view, new object[] { x });
                return;
            }
            // Mono keeps the splitter as a share of the view's width.
            PropertyInfo percent = view.GetType().GetProperty("SplitterPercent", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (view.Width > 0)
                percent.SetValue(view, Math.Max(0.0, Math.Min(1.0, x / (double)view.Width)), null);
            view.Invalidate();
        }

        /// <summary>Reads the rows again (their values, read-only flags and order) and redraws.</summary>
        public override void Refresh()
        {
            if (m_bShowCustomProperties)
            {
                SelectedObject = new RowSet(m_items);
                if (m_bAutoSizeProperties)
                {
                    int w = 0;
                    foreach (JPropertyDescriptor row in m_items)
                        w = Math.Max(w, TextRenderer.MeasureText(row.DisplayName ?? row.Name ?? "", Font).Width);
                    MoveSplitterTo(w + 24);
                }
            }
            base.Refresh();
        }

        /// <summary>A private field of the base grid, followed through the given names; null if absent.</summary>
        object Part(params string[] fields)
        {
            object obj = this;
            foreach (string name in fields)
            {
                FieldInfo field = null;
                for (Type t = obj.GetType(); t != null && field == null; t = t.BaseType)
                    field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field == null)
                    return null;
                obj = field.GetValue(obj);
                if (obj == null)
                    return null;
            }
            return obj;
        }

        /// <summary>The object the grid shows: one property per visible row.</summary>
        class RowSet : CustomTypeDescriptor
        {
            readonly JPropertyCollection m_rows;

            public RowSet(JPropertyCollection rows)
            {
                m_rows = rows;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                List<PropertyDescriptor> props = new List<PropertyDescriptor>();
                foreach (JPropertyDescriptor row in m_rows)
                    if (row.Visible)
                        props.Add(new RowProperty(row));
                return new PropertyDescriptorCollection(props.ToArray());
            }

            public override object GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }
        }

        /// <summary>The grid's view of one row: named as the row, typed as its value.</summary>
        class RowProperty : PropertyDescriptor
        {
            readonly JPropertyDescriptor m_row;

            public RowProperty(JPropertyDescriptor row)
                : base(row.Name, new Attribute[]
                {
                    new CategoryAttribute(row.Category), new DisplayNameAttribute(row.DisplayName ?? row.Name),
                    new DescriptionAttribute(row.Description),
                })
            {
                m_row = row;
            }

            public override Type ComponentType { get { return typeof(RowSet); } }
            public override bool IsReadOnly { get { return m_row.IsReadOnly; } }
            public override Type PropertyType { get { return m_row.Value != null ? m_row.Value.GetType() : typeof(string); } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }
            public override object GetValue(object component) { return m_row.Value; }

            public override void SetValue(object component, object value)
            {
                m_row.Value = m_row.Fit(value);
                if (m_row.ValueRange != null && m_row.Value is IConvertible && !(m_row.Value is bool))
                    m_row.ValueRange.m_dValue = Convert.ToDouble(m_row.Value);
                OnValueChanged(component, EventArgs.Empty);
            }

            /// <summary>
            /// A ranged row fits the entered text while converting it, so the grid stores (and
            /// reports as changed) the value the row keeps.
            /// </summary>
            public override TypeConverter Converter
            {
                get { return m_row.ValueRange != null ? new RangeConverter(m_row, base.Converter) : base.Converter; }
            }

            public override object GetEditor(Type editorBaseType)
            {
                if (editorBaseType == typeof(UITypeEditor) && m_row.UseValueBarEditor && m_row.ValueRange != null)
                    return new ValueBarEditor(m_row.ValueRange);
                return base.GetEditor(editorBaseType);
            }
        }

        /// <summary>The value type's own converter, with numbers read from text fitted to the row's range.</summary>
        class RangeConverter : TypeConverter
        {
            readonly JPropertyDescriptor m_row;
            readonly TypeConverter m_base;

            public RangeConverter(JPropertyDescriptor row, TypeConverter converter)
            {
                m_row = row;
                m_base = converter;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return m_base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                return m_row.Fit(m_base.ConvertFrom(context, culture, value));
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return m_base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                return m_base.ConvertTo(context, culture, value, destinationType);
            }
        }

        /// <summary>Edits a ranged row with a track bar over its range, in steps of its last decimal.</summary>
        class ValueBarEditor : UITypeEditor
        {
            readonly JRangeValue m_range;

            public ValueBarEditor(JRangeValue range)
            {
                m_range = range;
            }

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.DropDown;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                IWindowsFormsEditorService service = provider == null ? null
                    : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service == null || !(value is IConvertible))
                    return value;
                double step = Math.Pow(10, m_range.m_bIntMode ? 0 : -m_range.m_nDotNum);
                TrackBar bar = new TrackBar
                {
                    Minimum = (int)Math.Round(m_range.m_dMinValue / step),
                    Maximum = (int)Math.Round(m_range.m_dMaxValue / step),
                    TickStyle = TickStyle.None,
                };
                bar.Value = (int)Math.Round(m_range.Fit(Convert.ToDouble(value)) / step);
                service.DropDownControl(bar);
                return Convert.ChangeType(m_range.Fit(bar.Value * step), value.GetType());
            }
        }
    }
}
