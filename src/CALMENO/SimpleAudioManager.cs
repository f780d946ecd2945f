/*
 * Plays one-shot sounds through a pool of child AudioSources owned by a lazily created singleton,
 * growing the pool up to twenty sources. Local assets go straight to PlayAudioclipOneshot. URLs
 * are downloaded as MPEG in a coroutine, wrapped in a temporary SimpleAudioClip that copies the
 * given volume and mixer, and then handed to the same path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace CALMENO
{

    public class SimpleAudioManager : GenericSingletonBehaviour<SimpleAudioManager>
    {
        public override string GetName()
        {
            return "SimpleAudioManager";
        }

        private List<AudioSource> _audioSourcePool = new List<AudioSource>();
        const int MAX_AUDIOSOURCES = 20;

        public static void PlayAudioURLWithClipSettings(string url, SimpleAudioClip clipSettings)
        {
            EnsureInstance();
            // The coroutine runs on the singleton, so it stops if that object is destroyed.
            _instance.StartCoroutine(_instance.PlayAudioURLCoroutine(url, clipSettings));
        }

        private IEnumerator PlayAudioURLCoroutine(string url, SimpleAudioClip clipSettings)
        {
            using (var www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
            {
                yield return www.SendWebRequest();

                // On failure only the error is logged and nothing plays.
                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    SimpleAudioClip audioClip = new SimpleAudioClip();
                    audioClip.Volume = clipSettings.Volume;
                    audioClip.OutputMixer = clipSettings.OutputMixer;
                    audioClip.Clips = new List<AudioClip>();
                    var downloadAudioClip = DownloadHandlerAudioClip.GetContent(www);
                    audioClip.Clips.Add(downloadAudioClip);
                    PlayAudioclipOneshot(audioClip);
                    // The downloaded clip is freed once it has played.
                    Destroy(downloadAudioClip, downloadAudioClip.length);
                }
            }
        }

        public static void PlayAudioclipOneshot(SimpleAudioClip clip)
        {
            EnsureInstance();

            // A source is reused as soon as it stops playing; the scan runs in creation order, so
            // the earliest free source wins.
            for(int i = 0; i < _instance._audioSourcePool.Count; ++i)
            {
                var audioSource = _instance._audioSourcePool[i];
                if(!audioSource.isPlaying)
                {
                    PlayClipOnAudiosource(clip, audioSource);
                    return;
                }
            }

            // When all twenty sources are busy, the sound is dropped with an error rather than
            // interrupting one that is playing.
            if(_instance._audioSourcePool.Count == MAX_AUDIOSOURCES)
            {
                Debug.LogError(string.Format("SimpleAudioManager couldn't play audioclip! Currently MAX_AUDIOSOURCES ({0}) are already playing...", MAX_AUDIOSOURCES));
                return;
            }
            else
            {
                // New sources are named by their index and parented to the manager, so they are
                // destroyed along with it.
                var createdAudioObject = new GameObject(string.Format("PooledAudioSource{0}", _instance._audioSourcePool.Count));
                createdAudioObject.transform.parent = _instance.transform;
                var createdAudioSource = createdAudioObject.AddComponent<AudioSource>();
                PlayClipOnAudiosource(clip, createdAudioSource);
                _instance._audioSourcePool.Add(createdAudioSource);
            }
        }

        private static void PlayClipOnAudiosource(SimpleAudioClip clip, AudioSource audioSource)
        {
            // Random.Range with integer bounds excludes the maximum, so with three clips the index
            // is 0, 1 or 2.
            audioSource.clip = clip.Clips[Random.Range(0, clip.Clips.Count)];
            audioSource.outputAudioMixerGroup = clip.OutputMixer;
            audioSource.volume = clip.Volume;
            audioSource.Play();
        }
    }
}
