/*
 * Picks a random clip from musicClips when the scene starts and picks another every waitInterval
 * seconds. The music is muted while the editor is in play mode.
 */
using System.Collections;
using UnityEngine;

namespace LevelEditor
{
    /// <summary>
    /// Plays music for the editor
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class EditorMusic : MonoBehaviour
    {
        [Space]
        [SerializeField]
        private EditorController editor;
        [SerializeField]
        private AudioSource audioSource;

        public AudioClip[] musicClips;

        /// <summary>
        /// Seconds between picks. A new clip starts after this long whatever the current clip's
        /// length, and the same clip can be picked twice in a row.
        /// </summary>
        public int waitInterval = 300;

        private void OnValidate()
        {
            if (editor == null)
            {
                editor = FindObjectOfType<EditorController>();
                if (editor == null)
                {
                    Debug.LogError("No EditorController in scene!");
                }
            }
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
        }

        private void Start()
        {
            editor.onPlayModeChange += onPlayModeChange;
            StartCoroutine(playMusicRoutine());
        }

        private void onPlayModeChange(bool playMode)
        {
            // Muting rather than stopping lets the coroutine keep its timing and the clip keep
            // playing unheard.
            audioSource.mute = playMode;
        }


        private IEnumerator playMusicRoutine()
        {
            while (true)
            {
                AudioClip nextClip = musicClips[Random.Range(0, musicClips.Length)];
                audioSource.clip = nextClip;

                audioSource.Play();

                yield return new WaitForSeconds(waitInterval);
            }
        }
    }

}
