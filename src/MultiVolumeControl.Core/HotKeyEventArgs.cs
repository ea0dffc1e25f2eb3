/*
 * Immutable value passed to HotKeyPressed handlers, carrying the name the hot key was registered
 * under plus the modifier and key that Windows reported.
 */
namespace MultiVolumeControl.Core
{
    using System.Windows.Forms;

    public struct HotKeyEventArgs
    {
        private readonly string name;

        private readonly ModifierKeys modifier;

        private readonly Keys key;

        /// <summary>
        /// The name comes from the catcher's key map, while the modifier and key are decoded from
        /// the message's LParam.
        /// </summary>
        public HotKeyEventArgs(string name, ModifierKeys modifier, Keys key)
        {
            this.name = name;
            this.modifier = modifier;
            this.key = key;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public ModifierKeys Modifier
        {
            get
            {
                return this.modifier;
            }
        }

        public Keys Key
        {
            get
            {
                return this.key;
            }
        }
    }
}
