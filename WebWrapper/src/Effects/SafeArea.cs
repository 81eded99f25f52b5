using Xamarin.Forms;

namespace WebWrapper.Effects
{
    /// <summary>
    /// Marks views that keep clear of the unsafe area at the top of the screen.
    /// </summary>
    public static class SafeArea
    {
        public static readonly BindableProperty TopProperty =
            BindableProperty.CreateAttached("Top", typeof(bool), typeof(SafeArea), false);

        public static bool GetTop(BindableObject view)
        {
            return (bool)view.GetValue(TopProperty);
        }

        public static void SetTop(BindableObject view, bool value)
        {
            view.SetValue(TopProperty, value);
        }
    }
}
