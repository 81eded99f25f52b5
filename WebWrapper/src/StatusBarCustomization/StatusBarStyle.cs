namespace WebWrapper.StatusBarCustomization
{
    /// <summary>
    /// Look of the status bar above a page.
    /// </summary>
    public enum StatusBarStyle
    {
        Default
    }
}
