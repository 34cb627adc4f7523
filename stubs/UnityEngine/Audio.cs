/*
 * Stand-in for the Unity engine: plain sound. Nothing is heard; an audio source keeps what it was
 * told (clip, loop, volume, pitch, distances) and whether it is playing, and a clip played at a
 * point gets its own short-lived source, as in the engine.
 */
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public bool playOnAwake = true;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        bool playing;
        float playStart;

        public bool isPlaying => playing && clip != null && (loop || Time.time < playStart + clip.length);

        public void Play()
        {
            playing = true;
            playStart = Time.time;
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip != null ? clip.length : 0f);
        }
    }
}
