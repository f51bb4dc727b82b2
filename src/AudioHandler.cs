/*
 * Routes clips to two sources: music, which can play once or loop, and ambience, which always
 * loops. Game-over and win music play once. Each play call replaces the source's current clip and
 * restarts it, and the volume faders are exposed for other code to drive.
 */
using UnityEngine;

public sealed class AudioHandler : MonoBehaviour
{
    [SerializeField] private AudioSource musicPlayer;
    [SerializeField] private AudioSource ambiencePlayer;

    [SerializeField] private AudioClip gameOverMusic;
    [SerializeField] private AudioClip winMusic;

    public AudioSourceVolume musicVolume;
    public AudioSourceVolume ambienceVolume;

    public void playGameOver() => 
        playMusic(gameOverMusic, false);
    
    public void playWin() => 
        playMusic(winMusic, false);

    public void playMusic(AudioClip music, bool looping = true)
    {
        musicPlayer.clip = music;
        musicPlayer.loop = looping;
        musicPlayer.Play();
    }

    public void playAmbience(AudioClip music)
    {
        ambiencePlayer.clip = music;
        ambiencePlayer.loop = true;
        ambiencePlayer.Play();
    }
}
