// Stand-in for the Unity engine's player loop. Not the engine's API: the host calls it to play one
// frame, or to drop the scene as loading a new scene does.
namespace UnityEngine
{
    public static class FrameLoop
    {
        public static void PlayFrame()
        {
            Time.frameCount++;
            foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
            {
                foreach (Component c in Object.s_components.ToArray())
                {
                    if (c is MonoBehaviour b && b && b.isActiveAndEnabled)
                        Object.SendMessage(b, message);
                }
            }
            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            {
                if (!camera.enabled)
                    continue;
                foreach (Component c in camera.gameObject.m_components.ToArray())
                {
                    if (c is MonoBehaviour b && b && b.isActiveAndEnabled)
                        Object.SendMessage(b, "OnPostRender");
                }
            }
        }

        public static void DropScene()
        {
            foreach (Component c in Object.s_components.ToArray())
                Object.Destroy(c.gameObject);
        }
    }
}
