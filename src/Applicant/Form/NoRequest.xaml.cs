/*
 * WPF user control with no code behavior beyond its XAML layout.
 */
using System.Windows.Controls;

namespace ValreVio.Applicant.Form
{
    public partial class NoRequest : UserControl
    {
        public NoRequest()
        {
            // Builds the markup-defined elements; without this call the control shows nothing.
            this.InitializeComponent();
        }
    }
}
