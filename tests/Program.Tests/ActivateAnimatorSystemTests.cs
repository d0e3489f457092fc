/*
 * Drives the activate animator system through played frames. Static or dynamic requests for a game
 * object's active state are settled at the end of a frame and then dropped, and the saving hooks
 * hold them back. A TimelineSystem subclass becomes its Instance and is updated each frame. Each
 * test starts from the scene that SceneTest builds.
 */
using Moon;
using Moon.Timeline;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class ActivateAnimatorSystemTests : SceneTest
    {
        readonly ActivateAnimatorSystem system;

        public ActivateAnimatorSystemTests()
        {
            // Lives on the scene's systems object, so it receives the frame's messages and is
            // destroyed with the scene after each test.
            system = systems.AddComponent<ActivateAnimatorSystem>();
        }

        [Fact]
        public void ConflictingRequestsSettleToEnabledAndADisableAloneDisables()
        {
            GameObject door = new GameObject("Door");
            door.SetActive(false);
            GameObject lamp = new GameObject("Lamp");

            system.SubmitStaticGameObjectState(door, true);
            system.SubmitStaticGameObjectState(door, false);
            system.SubmitStaticGameObjectState(lamp, false);
            FrameLoop.PlayFrame();

            Assert.Same(system, ActivateAnimatorSystem.Instance);
            Assert.True(door.activeSelf);
            Assert.False(lamp.activeSelf);
        }

        [Fact]
        public void DynamicStateAloneIsAppliedAndIsTheBaseline()
        {
            GameObject go = new GameObject("Object");

            system.SubmitDynamicGameObjectState(go, false);
            Assert.False(system.GetBaselineValueFor(go));
            FrameLoop.PlayFrame();

            Assert.False(go.activeSelf);
        }

        [Fact]
        public void RequestsAreGoneAfterTheFreeze()
        {
            GameObject go = new GameObject("Object");
            system.SubmitStaticGameObjectState(go, false);
            // A static request leaves the baseline alone until the frame settles it. The baseline
            // reads true before the frame and false after it. Turning the object on by hand
            // afterwards then survives a frame, because nothing is resubmitted.
            Assert.True(system.GetBaselineValueFor(go));
            FrameLoop.PlayFrame();

            Assert.False(system.GetBaselineValueFor(go));
            go.SetActive(true);
            FrameLoop.PlayFrame();
            Assert.True(go.activeSelf);
        }

        [Fact]
        public void BeforeSavingRestoresOriginalsUntilAfterSaving()
        {
            GameObject go = new GameObject("Object");
            system.SubmitStaticGameObjectState(go, false);
            go.SetActive(false);

            // The object was active when its request was first submitted and was then turned off
            // by hand. BeforeSaving turns it back on, and a frame played while saving does not
            // apply the pending disable.
            ActivateAnimatorSystem.BeforeSaving();
            Assert.True(go.activeSelf);
            FrameLoop.PlayFrame();
            Assert.True(go.activeSelf);

            ActivateAnimatorSystem.AfterSaving();
            system.SubmitStaticGameObjectState(go, false);
            FrameLoop.PlayFrame();
            Assert.False(go.activeSelf);
        }

        class CountingSystem : TimelineSystem<CountingSystem>
        {
            public int Updates;

            public override void OnUpdate(float delta) => Updates++;
        }

        [Fact]
        public void TimelineSystemIsTheInstanceAndRunsEachFrame()
        {
            var counting = new CountingSystem();
            try
            {
                FrameLoop.PlayFrame();
                FrameLoop.PlayFrame();

                Assert.Same(counting, CountingSystem.Instance);
                Assert.Equal(2, counting.Updates);
            }
            finally
            {
                // UpdateManager's handler list is static and outlives the dropped scene, so
                // without this the counter would go on being called in later tests.
                UpdateManager.Unregister(counting);
            }
        }
    }
}
