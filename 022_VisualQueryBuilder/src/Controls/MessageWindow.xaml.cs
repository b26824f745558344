/*
 * Shows a modal message dialog whose title follows a MessageType, and reports the user's answer
 * both through DialogResult and through static flags. The button handlers and the KeyDown handler
 * share the same close paths. For Ask, Yes and No set IsYes and DialogResult, while the other
 * types close through Error_Click without setting DialogResult. The flags are static, so every
 * instance writes the same values, and a caller reads them after the dialog returns.
 */
using System.Windows;
using System.Threading;
using VisualQueryBuilder.Enums;
using System.Windows.Input;

namespace VisualQueryBuilder.Controls
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        private SynchronizationContext synchronizationContext;
        /// <summary>
        /// Shared by all instances: Yes_Click sets it true and No_Click sets it false, so it holds
        /// the last answer given in any window.
        /// </summary>
        public static bool IsYes;
        /// <summary>
        /// This class only ever sets this flag and IsNotToAll to true, so once set they stay true
        /// for later windows.
        /// </summary>
        public static bool IsYesToAll;
        public static bool IsNotToAll;

        public MessageWindow()
        {
            this.synchronizationContext = SynchronizationContext.Current;
            InitializeComponent();


        }


        public MessageWindow(MessageType type)
        {
            this.synchronizationContext = SynchronizationContext.Current;
            InitializeComponent();
            if (type == MessageType.Error)
            {
                this.Title = "Error";

            }
            else if (type == MessageType.Informal)
            {
                this.Title = "Information";

            }
            else if (type == MessageType.Ask)
            {
                this.Title = "Question";

            }
            else if (type == MessageType.Ask)
            {
                this.Title = "Warning";

            }
            else if (type == MessageType.Congratulation)
            {
                this.Title = "Success";

            }
            // Stored after the title so KeyDown can choose the Ask key mapping; a type that
            // matches none of the branches leaves the title as it already was.
            this.MessageType = type;
        }
        private void MessageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }
        private void MessageWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Ask maps Return or Space to Yes and Escape to No, and ignores any other key. Other
            // types close on any of those three keys, leaving DialogResult unset.
            if (MessageType == MessageType.Ask)
            {
                if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space)
                {
                    this.Yes_Click(sender, e);
                }
                else if (e.Key == System.Windows.Input.Key.Escape)
                {
                    this.No_Click(sender, e);
                }
                else
                {
                    return;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Escape || e.Key == System.Windows.Input.Key.Space)
            {
                this.Error_Click(sender, e);
            }
        }

        #region Properties

        public MessageType MessageType
        {
            get
            {
                return (MessageType)this.GetValue(MessageTypeProperty);
            }
            set
            {
                this.SetValue(MessageTypeProperty, value);
            }
        }
        #endregion

        #region Dependency properties

        /// <summary>
        /// Registered without metadata, so a window built with the parameterless constructor
        /// reports the enum's default value.
        /// </summary>
        private static readonly DependencyProperty MessageTypeProperty = DependencyProperty.Register("MessageType", typeof(MessageType), typeof(MessageWindow));




        #endregion

        private void No_Click(object sender, RoutedEventArgs e)
        {
            IsYes = false;
            // Setting DialogResult is only allowed when the window was opened with ShowDialog;
            // otherwise WPF throws InvalidOperationException.
            this.DialogResult = false;
            this.Close();

        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            IsYes = true;
            this.DialogResult = true;
            this.Close();
        }

        private void No_ToAll_Click(object sender, RoutedEventArgs e)
        {
            IsNotToAll = true;
            this.DialogResult = false;
            this.Close();

        }

        private void Yes_ToAll_Click(object sender, RoutedEventArgs e)
        {
            IsYesToAll = true;
            this.DialogResult = true;
            this.Close();
        }

        private void Error_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
