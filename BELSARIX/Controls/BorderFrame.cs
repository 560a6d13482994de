/*
 * Frame subclass with no members of its own; behaves exactly like Frame.
 */
using Xamarin.Forms;

namespace BELSARIX.Controls
{
    public class BorderFrame : Frame
    {
    }
}
