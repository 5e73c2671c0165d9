/*
 * Holds a rules snapshot and whether its reward was handled.
 */
using UnityEngine;

namespace GambitGambler
{
    public sealed class GambitSpinState : MonoBehaviour
    {
        public GambitRules Rules;
        public bool RewardHandled;
    }
}
