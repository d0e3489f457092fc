/*
 * Checks that CameraPositionTracker reports a camera's position and view-projection only once the
 * camera has rendered in a played frame, with fresh values each frame and false for a disabled
 * camera. It also checks that followers are registered, follow their target, receive the main
 * camera's tracked values, and are moved at most once a frame and not while inactive.
 */
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class CameraAndFollowTests : SceneTest
    {
        [Fact]
        public void CameraReportsPositionOnceRenderedAndNewValuesEachFrame()
        {
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(1f, 2f, 3f);
            Vector3 position = default;
            Matrix4x4 viewProj = default;

            // No frame has been played, so the camera has not rendered yet and the tracker answers
            // false.
            Assert.False(CameraPositionTracker.GetTrackedCameraProps(camera, ref position, ref viewProj));

            FrameLoop.PlayFrame();
            Assert.True(CameraPositionTracker.GetTrackedCameraProps(camera, ref position, ref viewProj));
            AssertNear(new Vector3(1f, 2f, 3f), position);
            // The expected view-projection is projection times world-to-camera, so the tracker has
            // to combine the two in that order to pass.
            Assert.Equal(camera.projectionMatrix * camera.worldToCameraMatrix, viewProj);

            camera.transform.position = new Vector3(4f, 5f, 6f);
            FrameLoop.PlayFrame();
            CameraPositionTracker.GetTrackedCameraProps(camera, ref position, ref viewProj);
            AssertNear(new Vector3(4f, 5f, 6f), position);
            Assert.Equal(camera.projectionMatrix * camera.worldToCameraMatrix, viewProj);
        }

        [Fact]
        public void DisabledCameraAnswersFalse()
        {
            CameraPositionTracker.TrackCamera(mainCamera);
            FrameLoop.PlayFrame();
            // Disabling the camera after a rendered frame is enough: the tracker answers false
            // without another frame being played.
            mainCamera.enabled = false;
            Vector3 position = default;
            Matrix4x4 viewProj = default;

            Assert.False(CameraPositionTracker.GetTrackedCameraProps(mainCamera, ref position, ref viewProj));
        }

        [Fact]
        public void FollowerIsRegisteredFollowsItsTargetAndGetsTheMainCameraPosition()
        {
            mainCamera.transform.position = new Vector3(0f, 0f, -5f);
            GameObject target = new GameObject("Target");
            target.transform.position = new Vector3(3f, 0f, 0f);
            UberTransformFollowBase follower = new GameObject("Follower").AddComponent<UberTransformFollowBase>();
            follower.Target = target.transform;

            FrameLoop.PlayFrame();
            Assert.Contains(follower, UberTransformFollowBase.s_instances);
            AssertNear(new Vector3(3f, 0f, 0f), follower.transform.position);

            // The camera has rendered once, so the next update reads its tracked position.
            FrameLoop.PlayFrame();
            AssertNear(new Vector3(0f, 0f, -5f), UberTransformFollowBase.s_cameraPosition);
            Assert.Equal(mainCamera.projectionMatrix * mainCamera.worldToCameraMatrix, UberTransformFollowBase.s_viewProjMatrix);
        }

        [Fact]
        public void FollowerIsSkippedWhileInactiveAndUpdatedOnceAFrame()
        {
            GameObject target = new GameObject("Target");
            UberTransformFollowBase follower = new GameObject("Follower").AddComponent<UberTransformFollowBase>();
            follower.Target = target.transform;
            FrameLoop.PlayFrame();

            target.transform.position = new Vector3(1f, 0f, 0f);
            // No frame has been played since the last one, so this second update in the same frame
            // leaves the follower at the origin instead of moving it to the target at (1, 0, 0).
            new UberTransformFollowRuntimeSystemForsaken().OnUpdate(0f);
            AssertNear(Vector3.zero, follower.transform.position);

            // An inactive follower gets no Update message, because the frame loop messages only
            // active and enabled behaviours, and the system does not move it either.
            follower.gameObject.SetActive(false);
            FrameLoop.PlayFrame();
            AssertNear(Vector3.zero, follower.transform.position);
        }
    }
}
