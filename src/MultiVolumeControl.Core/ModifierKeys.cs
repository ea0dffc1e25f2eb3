namespace MultiVolumeControl.Core
{
    using System;

    /// <summary>
    /// Values equal the Win32 fsModifiers bits because Win32Utils casts them straight to uint; keep
    /// each a distinct power of two, e.g. Alt | Control = 3.
    /// </summary>
    [Flags]
    public enum ModifierKeys : uint
    {
        /// <summary>
        /// Indicates that no modifier keys are pressed.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates either ALT key is pressed.
        /// </summary>
        Alt = 1,

        /// <summary>
        /// Indicates either CTRL key is pressed.
        /// </summary>
        Control = 2,

        /// <summary>
        /// Indicates either SHIFT key is pressed.
        /// </summary>
        Shift = 4,

        /// <summary>
        /// Indicates either WINDOWS key was held down. These keys are labeled with the Windows logo. 
        /// Keyboard shortcuts that involve the WINDOWS key are reserved for use by the operating system.
        /// </summary>
        Win = 8
    }
}
