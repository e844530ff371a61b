/*
 * Starts the music and city ambience at start and plays a random clip for scoring or grabbing when
 * asked.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour
{
    public AudioSource music;

    public AudioSource point;
    public AudioClip[] pointClips;
    public AudioSource grab;
    public AudioClip[] grabClips;
    public AudioSource city;

    // Start is called before the first frame update
    void Start()
    {
        music.Play();
        city.Play();
    }

    public void playPoint()
    {
        // Integer Random.Range excludes the upper bound, so any clip can be picked; the array
        // needs at least one clip.
        point.clip = pointClips[Random.Range(0, pointClips.Length)];
        point.Play();
    }

    public void playGrab()
    {
        grab.clip = grabClips[Random.Range(0, grabClips.Length)];
        grab.Play();
    }
}
