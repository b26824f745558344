using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PRIVARA.Controls
{
    /*
     This component has no data-binding - it is only for visual creation on form builder artifacts
     */
    public partial class PRIVARAPicture
    {
        /// <summary>
        /// CreateControl replaces the content after InitializeComponent, so any XAML content is
        /// discarded.
        /// </summary>
        public PRIVARAPicture()
        {
            InitializeComponent();
            CreateControl();
        }

        private void CreateControl()
        {
            var border = new SpecialBorder
            {
                BorderThickness = new System.Windows.Thickness(1),
                BorderBrush = Brushes.Black,
                CornerRadius = new System.Windows.CornerRadius(1),
                Background = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };

            var image = new Image { Stretch = Stretch.Fill };
            //Do not allow this type of control to get focus
            DesignTime.SetCanBeTabbed(image,false);


            //Point to resources folder for logo
            var uri = "pack://application:,,,/PRIVARA.Controls;component/Resources/PhdWinSmallLogo.png";
            // The logo is a resource of this assembly, so it resolves regardless of the process
            // working directory.
            image.Source = new BitmapImage(new Uri(uri));

            // Fixed 100 x 100 frame; the Fill stretch distorts the logo to fit.
            border.Width = 100;
            border.Height = 100;
            // The flags go on the inner image, so the designer acts on the surrounding control
            // instead.
            DesignTime.SetCanBeAdorned(image,false);
            DesignTime.SetCanBeMoved(image,false);
            border.Child = image;
            Content = border;
        }
    }
}
