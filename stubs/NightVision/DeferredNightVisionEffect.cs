// Stand-in for the night-vision package's DeferredNightVisionEffect: a camera effect the game switches on and off; nothing is drawn.
using UnityEngine;

public class DeferredNightVisionEffect : MonoBehaviour
{
}
