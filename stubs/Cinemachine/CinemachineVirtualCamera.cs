// Stand-in for Cinemachine's CinemachineVirtualCamera: no camera work; a warp of its target moves it by the same delta.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public void OnTargetObjectWarped(Transform target, Vector3 positionDelta)
        {
            transform.position += positionDelta;
        }
    }
}
