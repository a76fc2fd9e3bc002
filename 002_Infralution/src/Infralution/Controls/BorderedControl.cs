using System.Windows.Forms;

namespace Infralution.Controls
{
    /// <summary>
    /// Base class for controls that draw a border around themselves (set by BorderStyle)
    /// </summary>
    public class BorderedControl : UserControl
    {
    }
}
