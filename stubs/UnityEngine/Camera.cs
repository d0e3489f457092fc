// Stand-in for the Unity engine, written from this project's callers: a perspective camera and a
// rigidbody that moves its transform. Nothing is rendered and no physics is simulated.
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float FieldOfView = 60f, NearClipPlane = 0.3f, FarClipPlane = 1000f, Aspect = 16f / 9f;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        /// <summary>OpenGL-style perspective projection, as the engine reports it.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float f = 1f / (float)System.Math.Tan(FieldOfView * System.Math.PI / 360.0);
                var m = new N.Matrix4x4();
                m.M11 = f / Aspect;
                m.M22 = f;
                m.M33 = (NearClipPlane + FarClipPlane) / (NearClipPlane - FarClipPlane);
                m.M43 = 2f * FarClipPlane * NearClipPlane / (NearClipPlane - FarClipPlane);
                m.M34 = -1f;
                return new Matrix4x4(m);
            }
        }

        /// <summary>The inverse of the transform's placement, with Z flipped: the camera looks down -Z.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Vector3 p = transform.position;
                Quaternion r = transform.rotation;
                return new Matrix4x4(N.Matrix4x4.CreateTranslation(-p.x, -p.y, -p.z)
                    * N.Matrix4x4.CreateFromQuaternion(N.Quaternion.Conjugate(r.ToNumerics()))
                    * N.Matrix4x4.CreateScale(1f, 1f, -1f));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void MovePosition(Vector3 position) => this.position = position;

        public void MoveRotation(Quaternion rotation) => this.rotation = rotation;
    }
}
