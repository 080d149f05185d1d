/*
 * Code-behind for a page that only loads its XAML-defined content.
 */
using Microsoft.Phone.Controls;

namespace MPAtool2.Views
{
    public partial class HowToPage : PhoneApplicationPage
    {
        public HowToPage()
        {
            InitializeComponent();
        }
    }
}
