using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in edit mode too, so tracking and capture also happen outside play mode.
/// </summary>
[ExecuteInEditMode]
public class CameraPositionTracker : MonoBehaviour
{
    /// <summary>
    /// Describes position of the camera in the given frame.
    /// </summary>
    public class CameraPosition
    {
        /// <summary>
        /// Frame ID. Each frame is uniquely identified.
        /// </summary>
        public int Id;
        /// <summary>
        /// Position of the camera in the tracked frame.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// View-projection matrix of the camera in the tracked frame.
        /// </summary>
        public Matrix4x4 ViewProjMatrix;
    }

    /// <summary>
    /// List of tracked positions per camera instance.
    /// </summary>
    public static Dictionary<int, CameraPosition> CameraPositions;

    /// <summary>
    /// List of tracked cameras. Contains all cameras that use position tracker.
    /// </summary>
    public static List<Camera> Cameras;

    /// <summary>
    /// Camera used by the current tracker.
    /// </summary>
    private Camera m_camera;

    /// <summary>
    /// Guards OnPostRender so that only the first render of this camera in a frame records a
    /// position.
    /// </summary>
    private bool m_capturedThisFrame = false;

    /// <summary>
    /// Registers camera in the position tracker. Tracker can be added separetly,
    /// this method can guarantee the tracking in each case.
    /// </summary>
    /// <param name="camera">Camera to be registered.</param>
    public static void TrackCamera(Camera camera)
    {
        // The list check keeps each camera registered once, however often this is called per
        // frame.
        if (!Cameras.Contains(camera))
        {
            Cameras.Add(camera);
        }

        // Ensures the camera has a tracker component; without one, OnPostRender never records and
        // lookups keep returning false.
        var cameraTracker = camera.GetComponent<CameraPositionTracker>();
        if (cameraTracker == null)
        {
            cameraTracker = camera.gameObject.AddComponent<CameraPositionTracker>();
        }
    }

    /// <summary>
    /// Attempts to return the properties of the tracked camera. This method tries
    /// hard to get the properties, even if the camera is not currently
    /// tracked. If the camera cannot be tracked, method returns false.
    /// </summary>
    /// <param name="camera">Camera to get the properties.</param>
    /// <param name="cameraPosition">Output parameter with camera position.</param>
    /// <param name="viewProjMatrix">Output parameter with camera view-projection matrix.</param>
    public static bool GetTrackedCameraProps(Camera camera, ref Vector3 cameraPosition, ref Matrix4x4 viewProjMatrix)
    {
        // Inactive or disabled cameras are not registered, and their stale entries are not
        // returned.
        if (!camera.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (!camera.enabled)
        {
            return false;
        }

        // Registers on demand, so the first call for a new camera usually returns false until it
        // has rendered once.
        TrackCamera(camera);
        if (CameraPositions.ContainsKey(camera.GetInstanceID()))
        {
            var props = CameraPositions[camera.GetInstanceID()];
            cameraPosition = props.Position;
            viewProjMatrix = props.ViewProjMatrix;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tracks all the currently registered cameras.
    /// </summary>
    public static void TrackRegisteredAllCameras()
    {
        for (int i = 0; i < Cameras.Count; i++)
        {
            TrackCamera(Cameras[i]);
        }
    }

    /// <summary>
    /// Resets all statics.
    /// </summary>
    public static void ResetStatics()
    {
        // Only the recorded positions are reset; the registered camera list stays as it is.
        CameraPositions = new Dictionary<int, CameraPosition>();
    }

    /// <summary>
    /// Cameras is created only here, so ResetStatics never drops registrations.
    /// </summary>
    static CameraPositionTracker()
    {
        ResetStatics();
        Cameras = new List<Camera>();
    }

    protected void OnEnable()
    {
        m_camera = GetComponent<Camera>();
    }

    private void OnDisable()
    {
        if (Cameras.Contains(m_camera))
        {
            Cameras.Remove(m_camera);
        }

        // Drops the stored entry so a disabled camera stops reporting its last position.
        if (CameraPositions.ContainsKey(m_camera.GetInstanceID()))
        {
            CameraPositions.Remove(m_camera.GetInstanceID());
        }
    }

    protected void FixedUpdate(){}

    protected void LateUpdate()
    {
        // Re-registers every known camera each frame, adding trackers to any that lost theirs.
        TrackRegisteredAllCameras();
        m_capturedThisFrame = false;
    }

    protected void OnPostRender()
    {
        if (!m_capturedThisFrame)
        {
            m_capturedThisFrame = true; // only first render call of this camera may change the position
            CameraPosition pos = new CameraPosition();
            pos.Id = Time.frameCount;
            pos.Position = transform.position;
            // Projection times view, so world points map to clip space in one multiply.
            pos.ViewProjMatrix = m_camera.projectionMatrix * m_camera.worldToCameraMatrix;
            // Entries are keyed by the camera's instance ID and replaced each capture, so only the
            // latest frame is kept.
            if (CameraPositions.ContainsKey(m_camera.GetInstanceID()) == false)
            {
                CameraPositions.Add(m_camera.GetInstanceID(), pos);
            }
            else
            {
                CameraPositions[m_camera.GetInstanceID()] = pos;
            }
        }
    }

}
