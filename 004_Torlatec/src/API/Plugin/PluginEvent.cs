namespace Torlatec.API.Plugin
{
    /// <summary>
    /// The page events a plugin (PageEventsBase) is told of.
    /// </summary>
    public enum PluginEvent
    {
        PageLayoutLoaded,
        Validate,
        Insert,
        Update,
        Delete,
        SelectedRowChanged,
        PropertyChanged,
        MenuItemClicked,
        PageClosing,
    }
}
