/*
 * Empty marker; the track builder spawns the next segment at its transform.
 */
using UnityEngine;

namespace minigame.BobsledRunGame
{
	public class BobsledRunSegmentEndPoint : MonoBehaviour
	{
	}
}
