using Xamarin.Forms;

namespace BELSARIX.Controls
{
    public class FocusTriggerAction : TriggerAction<VisualElement>
    {
        protected override void Invoke(VisualElement sender) => sender.Focus();
    }

    /// <summary>
    /// Scrolls to the top (Position 0) or the bottom (Position 1). Not awaited: the scroll
    /// finishes only when a renderer reports it.
    /// </summary>
    public class ScrollTriggerAction : TriggerAction<ScrollView>
    {
        public int Position { get; set; }

        protected override void Invoke(ScrollView sender) => sender.ScrollToAsync(0, Position == 0 ? 0 : sender.ContentSize.Height, true);
    }
}
