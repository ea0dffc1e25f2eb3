namespace MultiVolumeControl.Core
{
    /// <summary>
    /// Represents the method that will handle the <see cref="HotKeyCatcher.HotKeyPressed"/> event of a <see cref="HotKeyCatcher"/> class.
    /// </summary>
    public delegate void HotKeyEventHandler(object sender, HotKeyEventArgs e);
}
