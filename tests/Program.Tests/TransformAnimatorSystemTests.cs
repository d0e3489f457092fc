/*
 * Checks the transform animator system through played frames. Static requests become an object's
 * recorded resting values in Self or World space, while dynamic ones are applied for their frame
 * and leave the static record in place. Handover values stay readable for one frame, and
 * rigidbodies are moved in the fixed step. Restoring or clearing puts back or drops the records.
 * SceneTest resets the system's statics after each test.
 */
using Moon.Timeline;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class TransformAnimatorSystemTests : SceneTest
    {
        readonly TransformAnimatorSystem system = TransformAnimatorSystem.Instance;
        /// <summary>
        /// Stays at the origin unless a test moves it, so children made by NewChild have equal
        /// local and world positions.
        /// </summary>
        readonly Transform parent = new GameObject("Parent").transform;

        Transform NewChild()
        {
            Transform child = new GameObject("Child").transform;
            child.SetParent(parent);
            return child;
        }

        [Fact]
        public void StaticPositionInSelfAndWorldSpaceUnderAMovedParent()
        {
            parent.position = new Vector3(10f, 0f, 0f);
            // Both children keep world (0, 0, 0) when parented, so they start at local (-10, 0,
            // 0). A Self request of (1, 0, 0) gives world 11, and a World request of (1, 0, 0)
            // gives local 1 - 10 = -9.
            Transform self = NewChild(), world = NewChild();

            system.SubmitStaticPosition(self, new Vector3(1f, 0f, 0f), Space.Self);
            system.SubmitStaticPosition(world, new Vector3(1f, 0f, 0f), Space.World);
            FrameLoop.PlayFrame();

            AssertNear(new Vector3(11f, 0f, 0f), self.position);
            AssertNear(new Vector3(11f, 0f, 0f), system.GetStaticPosition(self, Space.World));
            AssertNear(new Vector3(1f, 0f, 0f), world.position);
            AssertNear(new Vector3(-9f, 0f, 0f), system.GetStaticPosition(world, Space.Self));
        }

        [Fact]
        public void DynamicPositionWinsForItsFrameAndTheObjectStaysThere()
        {
            Transform t = NewChild();
            system.SubmitStaticPosition(t, new Vector3(1f, 0f, 0f));
            system.SubmitDynamicPosition(t, new Vector3(5f, 0f, 0f));
            FrameLoop.PlayFrame();
            AssertNear(new Vector3(5f, 0f, 0f), t.localPosition);

            // With no request in this frame, the object stays at the dynamic value instead of
            // returning to the static one, which is still recorded.
            FrameLoop.PlayFrame();
            AssertNear(new Vector3(5f, 0f, 0f), t.localPosition);
            AssertNear(new Vector3(1f, 0f, 0f), system.GetStaticPosition(t, Space.Self));
        }

        [Fact]
        public void HandoverIsReadableInTheNextFrameOnly()
        {
            Transform t = NewChild();
            system.SubmitDynamicPosition(t, new Vector3(2f, 0f, 0f), Space.Self, HandoverMode.HandoverDynamic);
            FrameLoop.PlayFrame();

            Assert.True(system.GetHandoverPosition(t, out Vector3 value));
            AssertNear(new Vector3(2f, 0f, 0f), value);

            FrameLoop.PlayFrame();
            Assert.False(system.GetHandoverPosition(t, out _));
        }

        [Fact]
        public void BodyIsMovedInTheFixedUpdate()
        {
            GameObject crate = new GameObject("Crate");
            crate.AddComponent<Rigidbody>();

            system.SubmitDynamicPosition(crate.transform, new Vector3(0f, 0f, 3f), Space.World);
            // Calling the update step alone leaves a body where it was. The move shows only after
            // a frame, whose FixedUpdate makes UpdateManager call the system's OnFixedUpdate.
            system.OnUpdate(0f);
            AssertNear(Vector3.zero, crate.transform.position);

            FrameLoop.PlayFrame();
            AssertNear(new Vector3(0f, 0f, 3f), crate.transform.position);
        }

        [Fact]
        public void RotationIsSavedAsStaticAndScaleIsApplied()
        {
            Transform t = NewChild();
            Quaternion rotation = Quaternion.Euler(0f, 90f, 0f);
            system.SubmitDynamicRotation(t, rotation);
            system.SubmitDynamicScale(t, new Vector3(2f, 2f, 2f));
            FrameLoop.PlayFrame();

            Assert.Equal(rotation, t.localRotation);
            AssertNear(new Vector3(2f, 2f, 2f), t.localScale);
            // Resetting the rotation by hand leaves the recorded value unchanged, which shows the
            // dynamic rotation was also stored as the static one.
            t.localRotation = Quaternion.identity;
            Assert.Equal(rotation, system.GetStaticRotation(t));
        }

        [Fact]
        public void RestoreStateForPutsTheStaticValuesBack()
        {
            Transform t = NewChild();
            system.SubmitStaticPosition(t, new Vector3(1f, 0f, 0f));
            FrameLoop.PlayFrame();
            t.localPosition = new Vector3(5f, 0f, 0f);
            system.SubmitDynamicPosition(t, new Vector3(6f, 0f, 0f));

            // Puts back the static (1, 0, 0), overriding both the hand-set 5 and the pending
            // dynamic 6. The later hand-set 7 is then read back as the static position, so no
            // record for t remains, as after ClearAllStates.
            system.RestoreStateFor(t);
            AssertNear(new Vector3(1f, 0f, 0f), t.localPosition);
            t.localPosition = new Vector3(7f, 0f, 0f);
            AssertNear(new Vector3(7f, 0f, 0f), system.GetStaticPosition(t, Space.Self));
        }

        [Fact]
        public void ClearAllStatesDropsEveryRecord()
        {
            Transform t = NewChild();
            system.SubmitStaticPosition(t, new Vector3(1f, 0f, 0f));
            system.SubmitStaticScale(t, new Vector3(3f, 3f, 3f));
            FrameLoop.PlayFrame();

            system.ClearAllStates();
            t.localPosition = new Vector3(7f, 0f, 0f);
            t.localScale = Vector3.one;
            AssertNear(new Vector3(7f, 0f, 0f), system.GetStaticPosition(t, Space.Self));
            AssertNear(Vector3.one, system.GetStaticScale(t));
        }
    }
}
