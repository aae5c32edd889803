/*
 * Declares an empty MonoBehaviour with no members of its own.
 */
using UnityEngine;

namespace audio
{
    public class AudioTag : MonoBehaviour
    {
    }
}
