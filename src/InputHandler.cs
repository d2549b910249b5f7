using UnityEngine;

/// <summary>
/// Hands the player's input on, switched on by tap-to-start. Its work is not part of this code.
/// </summary>
public class InputHandler : MonoBehaviour
{
}
