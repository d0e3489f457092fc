using System;
using Moon;
using Moon.Timeline;
using UnityEngine;
using Xunit;

// The systems hold static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// A scene as the game has it: UpdateManager and a main camera. Dropped after each test.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly GameObject systems = new GameObject("Systems");
        protected readonly Camera mainCamera;

        protected SceneTest()
        {
            systems.AddComponent<UpdateManager>();
            mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
        }

        public void Dispose()
        {
            FrameLoop.DropScene();
            TransformAnimatorSystem.ResetStatics();
            CameraPositionTracker.ResetStatics();
        }

        protected static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Math.Abs(expected.x - actual.x) < 1e-4f && Math.Abs(expected.y - actual.y) < 1e-4f && Math.Abs(expected.z - actual.z) < 1e-4f, $"expected {expected}, got {actual}");
        }
    }
}
