/*
 * Code-behind for a WPF user control that adds no behavior beyond building the content declared in
 * its XAML markup.
 */
#nullable enable

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Effects;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Threading;

namespace BralaNor
{
    /// <summary>
    /// Interaction logic for AnnotationControl.xaml
    /// </summary>
    public partial class AnnotationControl:UserControl
    {
        public AnnotationControl()
        {
            // The XAML-generated InitializeComponent must run before named elements are used, or
            // they stay null and the markup's content never appears.
            InitializeComponent();
        }
    }
}
