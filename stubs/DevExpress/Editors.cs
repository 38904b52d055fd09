// Stand-in for the DevExpress WPF controls (DevExpress.Xpf.Editors): text, password, button, combo, date and check editors.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType
    {
        None,
        Information,
        Critical
    }
}

namespace DevExpress.Xpf.Editors
{
    using DevExpress.XtraEditors.DXErrorProvider;

    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs(object value)
        {
            Value = value;
            IsValid = true;
        }

        public object Value { get; private set; }
        public bool IsValid { get; set; }
        public ErrorType ErrorType { get; set; }
        public object ErrorContent { get; set; }
    }

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

    internal static class EditorHelper
    {
        // Validate 이벤트를 부르고 결과를 테두리와 툴팁으로 보여준다.
        public static bool Validate(Control editor, ValidationEventHandler handler, object value)
        {
            // 빈 편집기의 값은 null이다.
            var e = new ValidationEventArgs("".Equals(value) ? null : value);
            if (handler != null)
                handler(editor, e);

            if (e.IsValid)
            {
                editor.ClearValue(Control.BorderBrushProperty);
                editor.ClearValue(FrameworkElement.ToolTipProperty);
            }
            else
            {
                editor.BorderBrush = e.ErrorType == ErrorType.Information ? Brushes.Orange : Brushes.Red;
                editor.ToolTip = e.ErrorContent;
            }
            return e.IsValid;
        }

        // 비어 있을 때 NullText를 흐리게 보여준다.
        public static void ShowNullText(Control box, string text, string nullText)
        {
            if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(nullText))
            {
                var hint = new TextBlock { Text = nullText, Foreground = Brushes.Gray, Margin = new Thickness(3, 0, 0, 0) };
                // The hint is drawn by replacing the editor's Background with a brush, and
                // clearing it returns Background to its default, so a Background set on the editor
                // is lost; DevExpress draws NullText without touching Background.
                box.Background = new VisualBrush(hint) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Center };
            }
            else
            {
                box.ClearValue(Control.BackgroundProperty);
            }
        }
    }

    public class TextEdit : TextBox
    {
        private string _nullText;

        public event ValidationEventHandler Validate;

        public string NullText
        {
            get { return _nullText; }
            set { _nullText = value; EditorHelper.ShowNullText(this, Text, value); }
        }

        public bool DoValidate()
        {
            return EditorHelper.Validate(this, Validate, Text);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            EditorHelper.ShowNullText(this, Text, _nullText);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            DoValidate();
        }
    }

    /// <summary>Masked input: hosts a PasswordBox.</summary>
    public class PasswordBoxEdit : ContentControl
    {
        private readonly PasswordBox _box = new PasswordBox();
        private string _nullText;

        public event ValidationEventHandler Validate;

        public PasswordBoxEdit()
        {
            Content = _box;
            Focusable = false;
            _box.PasswordChanged += (s, e) => EditorHelper.ShowNullText(_box, _box.Password, _nullText);
            _box.LostKeyboardFocus += (s, e) => EditorHelper.Validate(this, Validate, _box.Password);
        }

        public string Password
        {
            get { return _box.Password; }
            set { _box.Password = value; }
        }

        public string Text
        {
            get { return Password; }
            set { Password = value; }
        }

        public string NullText
        {
            get { return _nullText; }
            set { _nullText = value; EditorHelper.ShowNullText(_box, _box.Password, value); }
        }
    }

    public enum GlyphKind
    {
        None,
        Regular,
        Search
    }

    public class ButtonInfo : Button
    {
        private GlyphKind _glyphKind;

        public ButtonInfo()
        {
            Content = "…";
            MinWidth = 22;
        }

        public GlyphKind GlyphKind
        {
            get { return _glyphKind; }
            set { _glyphKind = value; Content = value == GlyphKind.Search ? "\U0001F50D" : "…"; }
        }
    }

    /// <summary>A TextEdit with buttons on its right.</summary>
    [ContentProperty("Buttons")]
    public class ButtonEdit : TextEdit
    {
        public ButtonEdit()
        {
            Buttons = new ObservableCollection<ButtonInfo>();

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var buttons = new FrameworkElementFactory(typeof(ItemsControl));
            buttons.SetValue(DockPanel.DockProperty, Dock.Right);
            buttons.SetValue(ItemsControl.ItemsSourceProperty, Buttons);
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(panel));
            var host = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost");
            dock.AppendChild(buttons);
            dock.AppendChild(host);
            border.AppendChild(dock);
            Template = new ControlTemplate(typeof(ButtonEdit)) { VisualTree = border };
        }

        public ObservableCollection<ButtonInfo> Buttons { get; set; }

        /// <summary>Kept only: the default button is not drawn.</summary>
        public bool AllowDefaultButton { get; set; }
    }

    public class ComboBoxEdit : ComboBox
    {
        public static readonly RoutedEvent SelectedIndexChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedIndexChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboBoxEdit));

        public ComboBoxEdit()
        {
            IsEditable = true;
        }

        public event RoutedEventHandler SelectedIndexChanged
        {
            add { AddHandler(SelectedIndexChangedEvent, value); }
            remove { RemoveHandler(SelectedIndexChangedEvent, value); }
        }

        public object EditValue
        {
            get { return SelectedItem ?? (IsEditable && !string.IsNullOrEmpty(Text) ? Text : null); }
            set { SelectedItem = value; }
        }

        public string EditText
        {
            get { return Text; }
        }

        public bool IsTextEditable
        {
            get { return IsEditable; }
            set { IsEditable = value; }
        }

        public bool IsPopupOpen
        {
            get { return IsDropDownOpen; }
            set { IsDropDownOpen = value; }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RaiseEvent(new RoutedEventArgs(SelectedIndexChangedEvent, this));
        }
    }

    public class DateEdit : DatePicker
    {
        public object EditValue
        {
            get { return SelectedDate; }
            set { SelectedDate = (DateTime?)value; }
        }
    }

    public class CheckEdit : CheckBox
    {
    }
}
