using UnityEngine;

/// <summary>
/// The player's input, switched on by tap-to-start. The input itself is not part of this code.
/// </summary>
public class InputManager : MonoBehaviour
{
}
