using UnityEngine;

/// <summary>
/// The player's character controller, switched on by tap-to-start. Its physics are not part of
/// this code.
/// </summary>
public class CharacterController2D_01 : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Set once the player has tapped to start the level.
    /// </summary>
    public bool JustTapToStart;
    #endregion
}
