// Stand-in for Unity's UnityEngine.Audio.AudioMixerGroup: a mixer group asset a source's output can be routed to.
namespace UnityEngine.Audio {
    public class AudioMixerGroup : Object {
        internal AudioMixerGroup() { }
    }
}
