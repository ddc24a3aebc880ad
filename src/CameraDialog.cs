using UnityEngine;
using Cinemachine;
public class CameraDialog : CinemachineExtension
{
    public GameObject bubble;

    /// <summary>
    /// Runs for every pipeline stage of this camera.
    /// </summary>
    protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam,CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
    {
        // Shows the bubble only while the extended virtual camera is live.
        bubble.SetActive(CinemachineCore.Instance.IsLive(vcam));
    }
}
