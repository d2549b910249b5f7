using UnityEngine;

/// <summary>
/// On the main camera. While enabled it eases its x and y toward its target and keeps its z.
/// </summary>
public class CameraController : MonoBehaviour
{
    #region SerializeFields
    [SerializeField] private float _smoothTime = 0.3f;
    #endregion

    private Transform _target;
    private float _velocityX;
    private float _velocityY;

    #region UnityMethods
    private void LateUpdate()
    {
        if (_target == null)
        {
            return;
        }

        var position = transform.position;
        float x = Mathf.SmoothDamp(position.x, _target.position.x, ref _velocityX, _smoothTime, float.PositiveInfinity, Time.deltaTime);
        float y = Mathf.SmoothDamp(position.y, _target.position.y, ref _velocityY, _smoothTime, float.PositiveInfinity, Time.deltaTime);
        transform.position = new Vector3(x, y, position.z);
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// Makes the object tagged "Player" the one to follow.
    /// </summary>
    public void CameraFollowParametrChange()
    {
        _target = GameObject.FindGameObjectWithTag("Player").transform;
    }
    #endregion
}
