/*
 * Defines a UnityEvent type whose listeners receive a volume type and a string.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Audio
{
    public class AudioEvent : UnityEvent<VolumeType, string> { }
}
