// Stand-in for the Unity engine's player loop. Not the engine's API: the host calls it to play one
// frame, or to drop the scene as loading a new scene does.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class FrameLoop
    {
        public static void PlayFrame()
        {
            Time.frameCount++;
            foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
                SendToBehaviours(Object.s_components, message);
            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            {
                if (camera.enabled)
                    SendToBehaviours(camera.gameObject.m_components, "OnPostRender");
            }
        }

        /// <summary>Each active and enabled behaviour that is still alive when its turn comes.</summary>
        static void SendToBehaviours(List<Component> components, string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && b && b.isActiveAndEnabled)
                    Object.SendMessage(b, message);
            }
        }

        public static void DropScene()
        {
            foreach (Component c in Object.s_components.ToArray())
                Object.Destroy(c.gameObject);
        }
    }
}
