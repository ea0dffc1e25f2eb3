/*
 * Wraps one audio endpoint's volume control so callers can read and set its mute state and master
 * level; both properties read and write the endpoint directly.
 */
namespace MultiVolumeControl.Core
{
    using NAudio.CoreAudioApi;

    public sealed class AudioWrapper
    {
        private readonly AudioEndpointVolume volume;

        private readonly string id;

        public AudioWrapper(AudioEndpointVolume volume, string id)
        {
            this.volume = volume;
            this.id = id;
        }

        public bool Mute
        {
            get
            {
                return this.volume.Mute;
            }

            set
            {
                this.volume.Mute = value;
            }
        }

        /// <summary>
        /// The scalar level uses the 0.0 to 1.0 range of the Core Audio API, and setting it changes
        /// the endpoint at once.
        /// </summary>
        public float MasterVolumeLevelScalar
        {
            get
            {
                return this.volume.MasterVolumeLevelScalar;
            }

            set
            {
                this.volume.MasterVolumeLevelScalar = value;
            }
        }
    }
}
