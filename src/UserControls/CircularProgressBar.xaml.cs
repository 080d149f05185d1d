/*
 * Code-behind for a user control whose only logic is loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MPAtool2.UserControls
{
    public partial class CircularProgressBar : UserControl
    {
        public CircularProgressBar()
        {
            this.InitializeComponent();
        }
    }
}
