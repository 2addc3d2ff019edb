using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// Plays the background music, looped, on the AudioSource of its own GameObject.
    /// </summary>
    public class MusicManager : Singleton<MusicManager>
    {
        private AudioSource source;

        protected override void SingletonAwake()
        {
            base.SingletonAwake();
            source = gameObject.AddComponent<AudioSource>();
            source.loop = true;
        }

        public void PlayBackgroundMusic(string assetPath)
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
