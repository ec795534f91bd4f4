// Stand-in for 2D Toolkit's sprite (tk2dBaseSprite): a behaviour that draws nothing; only its
// GameObject being active or not counts.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
}
