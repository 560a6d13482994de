// Resource ids of the head as aapt numbers them: package 0x7f, type, entry.
namespace BELSARIX.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int ic_MessagePending = 0x7f020000;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}
