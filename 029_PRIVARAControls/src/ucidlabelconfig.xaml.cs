/*
 * A dialog control for editing an ID code's label and type. Once loaded with CallingList set and
 * inside a Window, it sizes that window to itself. It then binds a label box, three type toggle
 * buttons and a type text box to the Label and TypeIdCode of its DataContext. The constructor
 * registers a "Case_Changed" handler on a local event object, which is disposed on Unload, on
 * Dispose and from the finalizer. Two click handlers close the dialog, one through DialogService
 * and one by closing the parent Window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIVARA.Converters;
using PRIVARA.EventManager;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for ucIDLabelConfig.xaml
    /// </summary>
    public partial class ucIDLabelConfig : UserControl, System.IDisposable
    {
        protected PhdEventMgrCl EventMgr = PhdEventMgrCl.EventManager;
        protected localEventCl LCLEvent = new localEventCl();
        public PhdEventArgs<string> te = new PhdEventArgs<string>();
        private System.Func<object, PhdEventArgs<string>, bool> onCaseChanged;

        // Callback
        private UcIdCodes _CallingList;
        public UcIdCodes CallingList
        {
            get { return _CallingList; }
            set { _CallingList = value; }
        }

        System.Windows.Controls.TextBox TestBox = new System.Windows.Controls.TextBox();

        
        public ucIDLabelConfig()
        {
            this.InitializeComponent();
            onCaseChanged = onCase_Changed;
            LCLEvent.addEventItem("Case_Changed", onCaseChanged);

        }
        ~ucIDLabelConfig()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Answers every Case_Changed notification with false and does nothing else.
        /// </summary>
        private bool onCase_Changed(object sender, PhdEventArgs<string> ea)
        {
            return false; // always return false at top case...
        }

        private bool _edit = false;

        private void UserControlUnloaded(object sender, RoutedEventArgs e)
        {
            this.LCLEvent.Dispose();
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            ViewModels.Classes.DialogService.Instance.CloseDialogView(this);
        }





        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {

            if (CallingList == null)  // Should not happen...
            {
                return;
            }


            // Only a Window ancestor can be resized; when hosted elsewhere the method stops before
            // binding anything.
            Window win = VisualTreeHelperExtensions.GetAncestorByType<Window>(this);
            if (win == null)
            { return; }
            win.Width = this.Width;
            win.Height = this.Height;
            win.WindowState = WindowState.Normal;
            double left = win.Left;
            double w = win.Width;
            double top = win.Top;
            double h = win.Height;
            // Manual placement makes the window use the Left and Top values set just below instead
            // of a startup position.
            win.WindowStartupLocation = WindowStartupLocation.Manual;
            win.Left = left + (w - win.Width) / 2;
            win.Top = top + (h - win.Height) / 2;


            // Bindings without a Source resolve against the DataContext, so the edited object must
            // expose Label and TypeIdCode.
            Binding bLabel = new Binding("Label");
            LabelText.SetBinding(TextBox.TextProperty, bLabel);
            // All three toggles read the same TypeIdCode and differ only in converter parameter (4
            // Date, 1 Num, 0 Any), so each checked state follows what IntToProdTypeConverter
            // returns for that parameter.
            Binding bIsDate = new Binding("TypeIdCode");
            bIsDate.Converter = new IntToProdTypeConverter();
            bIsDate.ConverterParameter = 4;
            DateButton.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bIsDate);
            Binding bIsNum = new Binding("TypeIdCode");
            bIsNum.Converter = new IntToProdTypeConverter();
            bIsNum.ConverterParameter = 1;
            NumButton.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bIsNum);
            Binding bIsAny = new Binding("TypeIdCode");
            bIsAny.Converter = new IntToProdTypeConverter();
            bIsAny.ConverterParameter = 0;
            AnyButton.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bIsAny);

            Binding bTextLabel = new Binding("TypeIdCode");
            bTextLabel.Converter = new IntToIDCodeTypeLabelConverter();
            TypeText.SetBinding(TextBox.TextProperty, bTextLabel);


            TestBox.Visibility = Visibility.Collapsed;
            // A second target for bTextLabel, on a box created in code and collapsed.
            TestBox.SetBinding(TextBox.TextProperty, bTextLabel);


        }


        public void Dispose()
        {
            Dispose(true);
        }
        private void Dispose(bool b)
        {
            this.LCLEvent.Dispose();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The cast requires the direct Parent to be a Window; any other parent throws
            // InvalidCastException, and a null parent gives a NullReferenceException on Close.
            var win = (Window)(this.Parent);
            win.Close();
        }
    }
}
