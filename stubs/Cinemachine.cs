// Stand-in for Cinemachine: a virtual camera, and the extension whose pipeline callback the host invokes.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
    }

    public class CinemachineCore
    {
        public static CinemachineCore Instance { get; } = new CinemachineCore();

        /// <summary>The camera that the brain shows; plain, the host sets it.</summary>
        public CinemachineVirtualCameraBase liveCamera;

        public bool IsLive(CinemachineVirtualCameraBase vcam) => vcam == liveCamera;

        public enum Stage
        {
            Body,
            Aim,
            Noise,
            Finalize
        }
    }

    public struct CameraState
    {
    }

    public abstract class CinemachineExtension : MonoBehaviour
    {
        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);

        /// <summary>How the host runs this extension for one stage of its camera's pipeline.</summary>
        public void InvokePostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
        }
    }
}
