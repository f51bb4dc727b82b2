/*
 * Plays editor build and demolish sounds through one AudioSource, giving each clip a slightly
 * random pitch.
 */
using System;
using UnityEngine;

namespace LevelEditor {
    [RequireComponent(typeof(AudioSource))]
    public class EditorAudio : MonoBehaviour {
        [SerializeField]
        AudioSource audioSource = null;

        [Space]
        public AudioClip demolishSound;

        [Space]
        public float minPitch = 0.95f, maxPitch = 1.05f;

        private void OnValidate() {
            if(audioSource == null) {
                audioSource = GetComponent<AudioSource>();
            }
            if(demolishSound == null) {
                Debug.LogError("No demolish sound assigned",this);
            }
        }
        private void playClip(AudioClip clip) {
            // Pitch is drawn between minPitch and maxPitch, e.g. 0.95 to 1.05, and PlayOneShot
            // lets clips overlap.
            audioSource.pitch = UnityEngine.Random.Range(minPitch,maxPitch);
            audioSource.PlayOneShot(clip);
        }
        public void playBuildSound(PieceInstance instance) {
            // The build sound comes from the placed piece, while demolition always uses
            // demolishSound.
            playClip(instance.piece.buildSound);
        }
        public void playDemolishSound(PieceInstance instance) {
            playClip(demolishSound);
        }
    }
}
