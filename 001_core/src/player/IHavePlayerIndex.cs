/*
 * Exposes a read-only integer player index for an object.
 */
using UnityEngine;

namespace player
{
    public interface IHavePlayerIndex
    {
        int playerIndex { get; }
    }
}
