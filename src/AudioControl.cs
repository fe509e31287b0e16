/*
 * Each time the object is enabled, its audio source gets a random volume and pitch from
 * inspector-set MinMax ranges and then plays.
 */
using UnityEngine;
using FullInspector;
using J;

public class AudioControl : BaseBehavior<FullSerializerSerializer>
{
    public MinMax volume;
    public MinMax pitch;
    void OnEnable()
    {
        this.audio.volume = Random.Range(this.volume.min, this.volume.max);
        this.audio.pitch = Random.Range(this.pitch.min, this.pitch.max);
        this.audio.Play();
    }
}
