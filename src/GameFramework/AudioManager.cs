using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// Plays a sound once on the AudioSource of its own GameObject; a new sound replaces the last.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        private AudioSource source;

        protected override void SingletonAwake()
        {
            base.SingletonAwake();
            source = gameObject.AddComponent<AudioSource>();
        }

        public void PlayAudio(string assetPath)
        {
            AudioClip clip = LoadAssetManager.Instance.LoadAsset<AudioClip>(assetPath);
            if (clip != null)
            {
                source.clip = clip;
                source.Play();
            }
        }
    }
}
