// Stand-in for the 71Squared Particle Designer player component. Plain: it draws no particles;
// the game only turns its GameObject on and off.
using UnityEngine;

namespace SeventyOneSquared
{
    public class PDUnity : MonoBehaviour
    {
    }
}
