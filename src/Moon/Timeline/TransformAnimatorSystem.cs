using System;
using System.Collections.Generic;
using UnityEngine;

namespace Moon.Timeline 
{
    public enum HandoverMode
    {
        /// <summary>
        /// The default for the dynamic submit calls, which all take NoHandover unless told
        /// otherwise.
        /// </summary>
        NoHandover = 0,
        HandoverDynamic = 1
    }

    public class TransformAnimatorSystem : IExplicitFixedUpdateHandler, IExplicitUpdateHandlerBase, IUpdateHandlerBase, IExplicitUpdateHandler
    {
        // Fields
        private static TransformAnimatorSystem m_instance;
        /// <summary>
        /// Tracked objects are keyed by integer ID; objects with physics bodies are listed
        /// separately from plain ones.
        /// </summary>
        private readonly List<int> m_trackedObjectIDs;
        private readonly List<int> m_trackedPhysicalObjectIDs;
        /// <summary>
        /// Looks up the per-object record by the same integer IDs that the tracking lists hold.
        /// </summary>
        private Dictionary<int, TransformAnimatorSystem.ObjectState> m_objectStateByID;
        /// <summary>
        /// Records are taken from and returned to this pool, so they can be reused after being
        /// cleared.
        /// </summary>
        private readonly List<TransformAnimatorSystem.ObjectState> m_objectStatePool;

        // Properties
        public static TransformAnimatorSystem Instance
        {
            get { return null; }
        }

        // Methods

        public static void ResetStatics() { }

        private TransformAnimatorSystem.PositionModification CreatePositionModification(Transform t, Vector3 position, Space space)
        {
            return default(TransformAnimatorSystem.PositionModification);
        }

        /// <summary>
        /// Space defaults to Self, so the position is local unless World is passed.
        /// </summary>
        public void SubmitDynamicPosition(Transform t, Vector3 position, Space space = Space.Self, HandoverMode handoverMode = HandoverMode.NoHandover, UpdateCategory category = default(UpdateCategory)) { }

        /// <summary>
        /// immediatelyApply defaults to false, so by default the value is only recorded here.
        /// </summary>
        public void SubmitStaticPosition(Transform t, Vector3 position, Space space = Space.Self, UpdateCategory category = default(UpdateCategory), bool immediatelyApply = false) { }

        public void SubmitDynamicScale(Transform t, Vector3 scale, HandoverMode handoverMode = HandoverMode.NoHandover, UpdateCategory category = default(UpdateCategory)) { }

        public void SubmitStaticScale(Transform t, Vector3 scale, UpdateCategory category = default(UpdateCategory)) { }

        /// <summary>
        /// saveStaticRotation defaults to true.
        /// </summary>
        public void SubmitDynamicRotation(Transform t, Quaternion rotation, HandoverMode handoverMode = HandoverMode.NoHandover, UpdateCategory category = default(UpdateCategory), Space space = Space.Self, bool saveStaticRotation = true) { }

        public void SubmitStaticRotation(Transform t, Quaternion rotation, UpdateCategory category = default(UpdateCategory), Space space = Space.Self, bool immediatelyApply = false) { }

        /// <summary>
        /// category and forceUpdate are optional; forceUpdate defaults to false.
        /// </summary>
        private TransformAnimatorSystem.ObjectState GetObjectState(Transform t, UpdateCategory category = default(UpdateCategory), bool forceUpdate = false)
        {
            return null;
        }

        public Vector3 GetStaticPosition(Transform t, Space space)
        {
            return default(Vector3);
        }

        public Vector3 GetStaticScale(Transform t)
        {
            return default(Vector3);
        }

        public Quaternion GetStaticRotation(Transform t)
        {
            return default(Quaternion);
        }

        /// <summary>
        /// The out value is always assigned, and the return value says whether it holds a handover
        /// value.
        /// </summary>
        public bool GetHandoverPosition(Transform t, out Vector3 value, Space space = Space.Self)
        {
            value = default(Vector3);
            return false;
        }

        public bool GetHandoverScale(Transform t, out Vector3 value)
        {
            value = default(Vector3);
            return false;
        }

        public bool GetHandoverRotation(Transform t, out Quaternion value)
        {
            value = default(Quaternion);
            return false;
        }

        private void ApplyObjectState(TransformAnimatorSystem.ObjectState objectState, bool forceApply = false) { }

        /// <summary>
        /// stateCanBeRemoved is always assigned, so callers can rely on it even when nothing is
        /// applied.
        /// </summary>
        private void ApplyObjectState(TransformAnimatorSystem.ObjectState objectState, out bool stateCanBeRemoved, bool forceApply = false)
        {
            stateCanBeRemoved = false;
        }

        private void ClearStatesFor(List<int> objects) { }

        public void ClearAllStates() { }

        public void RestoreStateFor(Transform target) { }

        private void ClearState(TransformAnimatorSystem.ObjectState objectState) { }

        /// <summary>
        /// clearStateHolders defaults to false, so by default the tracked records are kept.
        /// </summary>
        private void UpdateTrackedObjects(List<int> objects, bool clearStateHolders = false) { }

        public void OnFixedUpdate(float deltaTime) { }

        public void OnUpdate(float delta) { }

        private TransformAnimatorSystem.ObjectState AcquireObjectStateFromPool()
        {
            return null;
        }

        private void ReturnObjectStateToPool(TransformAnimatorSystem.ObjectState os) { }

        // Nested Types
        private struct PositionModification
        {
            // Fields
            public Space Space;
            /// <summary>
            /// Both local and world values are kept alongside Space, so one modification can serve
            /// either space.
            /// </summary>
            public Vector3 LocalValue;
            public Vector3 WorldValue;

            // Methods

            public void Apply(TransformAnimatorSystem.ObjectState objectState, bool immediatelyApply = false) { }

            /// <summary>
            /// Bodies get their own path so physics objects are moved through the Rigidbody rather
            /// than only the Transform.
            /// </summary>
            private void ApplyRigidbody(Transform transform, Rigidbody rigidbody, bool immediatelyApply = false) { }

            private void MoveBody(Rigidbody rigidbody, Vector3 position) { }
        }

        private struct RotationModification
        {
            // Fields
            public Quaternion Value;
            public Space Space;

            // Methods

            public void Apply(TransformAnimatorSystem.ObjectState objectState, bool immediatelyApply = false) { }

            private void ApplyRigidbody(TransformAnimatorSystem.ObjectState objectState, bool immediatelyApply = false) { }

            private void RotateBody(Rigidbody rigidbody, Quaternion rotation) { }
        }

        private struct ScaleModification
        {
            // Fields
            public Vector3 Value;

            // Methods

            public void Apply(Transform transform) { }
        }

        /// <summary>
        /// Holds everything known about one object: its Transform, an optional Rigidbody, the
        /// static and dynamic overrides, and the handover state.
        /// </summary>
        private class ObjectState
        {
            // Fields
            public Transform Transform;
            public Rigidbody Rigidbody;
            /// <summary>
            /// A null modification means no override of that kind for this object. Static and
            /// dynamic values are kept in separate fields so a dynamic value can be set without
            /// losing the static one.
            /// </summary>
            public TransformAnimatorSystem.PositionModification? StaticPositionModification;
            public TransformAnimatorSystem.RotationModification? StaticRotationModification;
            public TransformAnimatorSystem.ScaleModification? StaticScaleModification;
            public TransformAnimatorSystem.PositionModification? DynamicPositionModification;
            public TransformAnimatorSystem.RotationModification? DynamicRotationModification;
            public TransformAnimatorSystem.ScaleModification? DynamicScaleModification;
            /// <summary>
            /// Per-frame flags, one per channel, so position, rotation and scale are tracked
            /// independently.
            /// </summary>
            public bool PositionChangedThisFrame;
            public bool RotationChangedThisFrame;
            public bool ScaleChangedThisFrame;
            /// <summary>
            /// Each handover is held as a nullable value plus its own validity flag, so a value can
            /// stay stored while being marked stale for the next frame.
            /// </summary>
            private Nullable<TransformAnimatorSystem.PositionModification> m_handoverPosition;
            private Nullable<TransformAnimatorSystem.RotationModification> m_handoverRotation;
            private Nullable<TransformAnimatorSystem.ScaleModification> m_handoverScale;
            private bool m_hasValidPositionHandover;
            private bool m_hasValidRotationHandover;
            private bool m_hasValidScaleHandover;

            // Methods

            public void SetHandoverPosition(ref Nullable<TransformAnimatorSystem.PositionModification> value) { }

            public void SetHandoverRotation(ref Nullable<TransformAnimatorSystem.RotationModification> value) { }

            public void SetHandoverScale(ref Nullable<TransformAnimatorSystem.ScaleModification> value) { }

            public bool ContainsHandoverValue()
            {
                return false;
            }

            /// <summary>
            /// Takes a Nullable by ref, so the caller's value is passed without copying the struct.
            /// </summary>
            public void InvalidateHandoversForNextFrame() { }

            public void KillInvalidHandovers() { }

            public void Reset() { }
        }
    }

}
