/*
 * Collects position, rotation and scale requests for Transforms and writes them once per tick.
 * Each object keeps a lasting "static" value and a one-pass "dynamic" override that wins over it.
 * Submit calls look up or create a pooled ObjectState keyed by instance ID, store the value and
 * mark that channel changed. OnUpdate applies the objects without a Rigidbody and OnFixedUpdate
 * the ones with one, then clears dynamic values and drops records left with nothing static or
 * handover. Handover values let a dynamic value be read back until the next apply pass. All of
 * this lives in a lazily created singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Moon.Timeline 
{
    /// <summary>
    /// Chooses whether a dynamic submit is also recorded as a handover value that other callers can
    /// read back.
    /// </summary>
    public enum HandoverMode
    {
        NoHandover = 0,
        HandoverDynamic = 1
    }

    /// <summary>
    /// Records requests as they are submitted and writes them to Transforms or Rigidbodies only
    /// when the tracked lists are updated, or at once when a static submit asks for it.
    /// </summary>
    public class TransformAnimatorSystem : IExplicitFixedUpdateHandler, IExplicitUpdateHandler
    {
        // Fields
        private static TransformAnimatorSystem m_instance;
        /// <summary>
        /// IDs of tracked objects that had no Rigidbody when their record was created; these are
        /// applied from OnUpdate.
        /// </summary>
        private readonly List<int> m_trackedObjectIDs = new List<int>();
        /// <summary>
        /// IDs of tracked objects that had a Rigidbody when their record was created; these are
        /// applied from OnFixedUpdate, so Rigidbody moves happen on the physics tick.
        /// </summary>
        private readonly List<int> m_trackedPhysicalObjectIDs = new List<int>();
        /// <summary>
        /// Every ID in either tracked list has an entry here, and ClearState removes an ID from
        /// both lists and this map together.
        /// </summary>
        private Dictionary<int, TransformAnimatorSystem.ObjectState> m_objectStateByID = new Dictionary<int, TransformAnimatorSystem.ObjectState>();
        /// <summary>
        /// Reset ObjectState instances kept for reuse, so that tracking short-lived animations does
        /// not allocate a new record each time.
        /// </summary>
        private readonly List<TransformAnimatorSystem.ObjectState> m_objectStatePool = new List<TransformAnimatorSystem.ObjectState>();

        // Properties
        public static TransformAnimatorSystem Instance
        {
            // Created on first access. After ResetStatics, the next access builds a fresh, empty
            // instance and forgets every earlier record.
            get { return m_instance ?? (m_instance = new TransformAnimatorSystem()); }
        }

        // Methods

        public static void ResetStatics()
        {
            m_instance = null;
        }

        /// <summary>
        /// Stores both local and world forms, converting through the parent's current transform at
        /// submit time. With a parent at (10,0,0) that has no rotation or scale, a world input of
        /// (12,0,0) gives LocalValue (2,0,0). Without a parent, both forms equal the input.
        /// </summary>
        private TransformAnimatorSystem.PositionModification CreatePositionModification(Transform t, Vector3 position, Space space)
        {
            var modification = new TransformAnimatorSystem.PositionModification { Space = space, LocalValue = position, WorldValue = position };
            if (t.parent != null && space == Space.World)
                modification.LocalValue = t.parent.InverseTransformPoint(position);
            else if (t.parent != null)
                modification.WorldValue = t.parent.TransformPoint(position);
            return modification;
        }

        /// <summary>
        /// A dynamic value overrides the static one for a single apply pass and is discarded
        /// afterwards.
        /// </summary>
        public void SubmitDynamicPosition(Transform t, Vector3 position, Space space = Space.Self, HandoverMode handoverMode = HandoverMode.NoHandover, UpdateCategory category = default(UpdateCategory))
        {
            TransformAnimatorSystem.ObjectState objectState = GetObjectState(t);
            // Kept nullable because SetHandoverPosition takes a nullable by ref.
            TransformAnimatorSystem.PositionModification? modification = CreatePositionModification(t, position, space);
            objectState.DynamicPositionModification = modification;
            objectState.PositionChangedThisFrame = true;
            // Makes the value readable through GetHandoverPosition until the apply pass after the
            // next one, unless it is submitted again.
            if (handoverMode == HandoverMode.HandoverDynamic)
                objectState.SetHandoverPosition(ref modification);
        }

        /// <summary>
        /// A static value persists across passes until the record is cleared, and a later dynamic
        /// value hides it only for one pass.
        /// </summary>
        public void SubmitStaticPosition(Transform t, Vector3 position, Space space = Space.Self, UpdateCategory category = default(UpdateCategory), bool immediatelyApply = false)
        {
            TransformAnimatorSystem.ObjectState objectState = GetObjectState(t);
            TransformAnimatorSystem.PositionModification modification = CreatePositionModification(t, position, space);
            objectState.StaticPositionModification = modification;
            objectState.PositionChangedThisFrame = true;
            // Writes now, teleporting a Rigidbody instead of using MovePosition. The changed flag
            // stays set, so the next pass writes the value again.
            if (immediatelyApply)
                modification.Apply(objectState, true);
        }

        public void SubmitDynamicScale(Transform t, Vector3 scale, HandoverMode handoverMode = HandoverMode.NoHandover, UpdateCategory category = default(UpdateCategory))
        {
            TransformAnimatorSystem.ObjectState objectState = GetObjectState(t);
            TransformAnimatorSystem.ScaleModification? modification = new TransformAnimatorSystem.ScaleModification { Value = scale };
            objectState.DynamicScaleModification = modification;
            objectState.ScaleChangedThisFrame = true;
            if (handoverMode == HandoverMode.HandoverDynamic)
                objectState.SetHandoverScale(ref modification);
        }

        public void SubmitStaticScale(Transform t, Vector3 scale, UpdateCategory category = default(UpdateCategory))
        {
            TransformAnimatorSystem.ObjectState objectState = GetObjectState(t);
            objectState.StaticScaleModification = new TransformAnimatorSystem.ScaleModification { Value = scale };
            objectState.ScaleChangedThisFrame = true;
        }

        /// <summary>
        /// With saveStaticRotation left true, the rotation is also stored as static, so it remains
        /// once the dynamic value expires and keeps the record alive.
        /// </summary>
        public void SubmitDynamicRotation(Transform t, Quaternion rotation, HandoverMode handoverMode = HandoverMode.NoHandover, UpdateCategory category = default(UpdateCategory), Space space = Space.Self, bool saveStaticRotation = true)
        {
            TransformAnimatorSystem.ObjectState objectState = GetObjectState(t);
            TransformAnimatorSystem.RotationModification? modification = new TransformAnimatorSystem.RotationModification { Value = rotation, Space = space };
            objectState.DynamicRotationModification = modification;
            objectState.RotationChangedThisFrame = true;
            if (saveStaticRotation)
                objectState.StaticRotationModification = modification;
            if (handoverMode == HandoverMode.HandoverDynamic)
                objectState.SetHandoverRotation(ref modification);
        }

        public void SubmitStaticRotation(Transform t, Quaternion rotation, UpdateCategory category = default(UpdateCategory), Space space = Space.Self, bool immediatelyApply = false)
        {
            TransformAnimatorSystem.ObjectState objectState = GetObjectState(t);
            var modification = new TransformAnimatorSystem.RotationModification { Value = rotation, Space = space };
            objectState.StaticRotationModification = modification;
            objectState.RotationChangedThisFrame = true;
            if (immediatelyApply)
                modification.Apply(objectState, true);
        }

        /// <summary>
        /// Creates a record on first use. The Rigidbody is looked up only at creation, so the
        /// object's list (Update or FixedUpdate) is fixed until the record is cleared.
        /// </summary>
        private TransformAnimatorSystem.ObjectState GetObjectState(Transform t, UpdateCategory category = default(UpdateCategory), bool forceUpdate = false)
        {
            int id = t.GetInstanceID();
            if (!m_objectStateByID.TryGetValue(id, out TransformAnimatorSystem.ObjectState objectState))
            {
                objectState = AcquireObjectStateFromPool();
                objectState.Transform = t;
                objectState.Rigidbody = t.GetComponent<Rigidbody>();
                (objectState.Rigidbody != null ? m_trackedPhysicalObjectIDs : m_trackedObjectIDs).Add(id);
                m_objectStateByID.Add(id, objectState);
            }
            return objectState;
        }

        /// <summary>
        /// Returns the stored static value in the form it was computed at submit time. With no
        /// record or no static value, it returns the Transform's current position.
        /// </summary>
        public Vector3 GetStaticPosition(Transform t, Space space)
        {
            if (m_objectStateByID.TryGetValue(t.GetInstanceID(), out TransformAnimatorSystem.ObjectState objectState) && objectState.StaticPositionModification.HasValue)
            {
                TransformAnimatorSystem.PositionModification modification = objectState.StaticPositionModification.Value;
                return space == Space.World ? modification.WorldValue : modification.LocalValue;
            }
            // Falls back to the live Transform.
            return space == Space.World ? t.position : t.localPosition;
        }

        public Vector3 GetStaticScale(Transform t)
        {
            if (m_objectStateByID.TryGetValue(t.GetInstanceID(), out TransformAnimatorSystem.ObjectState objectState) && objectState.StaticScaleModification.HasValue)
                return objectState.StaticScaleModification.Value.Value;
            return t.localScale;
        }

        public Quaternion GetStaticRotation(Transform t)
        {
            if (m_objectStateByID.TryGetValue(t.GetInstanceID(), out TransformAnimatorSystem.ObjectState objectState) && objectState.StaticRotationModification.HasValue)
                return objectState.StaticRotationModification.Value.Value;
            return t.localRotation;
        }

        /// <summary>
        /// Returns false, with a zero vector, when the object is untracked or holds no handover
        /// position.
        /// </summary>
        public bool GetHandoverPosition(Transform t, out Vector3 value, Space space = Space.Self)
        {
            m_objectStateByID.TryGetValue(t.GetInstanceID(), out TransformAnimatorSystem.ObjectState objectState);
            TransformAnimatorSystem.PositionModification? handover = objectState?.m_handoverPosition;
            value = !handover.HasValue ? default(Vector3) : space == Space.World ? handover.Value.WorldValue : handover.Value.LocalValue;
            return handover.HasValue;
        }

        public bool GetHandoverScale(Transform t, out Vector3 value)
        {
            m_objectStateByID.TryGetValue(t.GetInstanceID(), out TransformAnimatorSystem.ObjectState objectState);
            TransformAnimatorSystem.ScaleModification? handover = objectState?.m_handoverScale;
            value = handover.HasValue ? handover.Value.Value : default(Vector3);
            return handover.HasValue;
        }

        public bool GetHandoverRotation(Transform t, out Quaternion value)
        {
            m_objectStateByID.TryGetValue(t.GetInstanceID(), out TransformAnimatorSystem.ObjectState objectState);
            TransformAnimatorSystem.RotationModification? handover = objectState?.m_handoverRotation;
            value = handover.HasValue ? handover.Value.Value : default(Quaternion);
            return handover.HasValue;
        }

        /// <summary>
        /// Overload for callers that do not need to know whether the record can be dropped.
        /// </summary>
        private void ApplyObjectState(TransformAnimatorSystem.ObjectState objectState, bool forceApply = false)
        {
            ApplyObjectState(objectState, out bool _, forceApply);
        }

        /// <summary>
        /// One apply pass: drop stale handovers, write each changed channel, reset the per-pass
        /// data, then report whether anything still needs the record.
        /// </summary>
        private void ApplyObjectState(TransformAnimatorSystem.ObjectState objectState, out bool stateCanBeRemoved, bool forceApply = false)
        {
            // Handovers set since the previous pass are still flagged valid and survive; older
            // ones are cleared here.
            objectState.KillInvalidHandovers();
            if (objectState.PositionChangedThisFrame || forceApply)
                (objectState.DynamicPositionModification ?? objectState.StaticPositionModification)?.Apply(objectState);
            if (objectState.RotationChangedThisFrame || forceApply)
                (objectState.DynamicRotationModification ?? objectState.StaticRotationModification)?.Apply(objectState);
            if (objectState.ScaleChangedThisFrame || forceApply)
                (objectState.DynamicScaleModification ?? objectState.StaticScaleModification)?.Apply(objectState.Transform);

            // Dynamic values and changed flags last for one pass only, so a dynamic animation must
            // resubmit every tick.
            objectState.PositionChangedThisFrame = objectState.RotationChangedThisFrame = objectState.ScaleChangedThisFrame = false;
            objectState.DynamicPositionModification = null;
            objectState.DynamicRotationModification = null;
            objectState.DynamicScaleModification = null;
            // Handovers set during this pass stay readable until KillInvalidHandovers runs at the
            // start of the next pass.
            objectState.InvalidateHandoversForNextFrame();

            // A record holding only a dynamic value is removable after one pass. A record with a
            // fresh handover is kept until the next pass clears that handover.
            stateCanBeRemoved = !objectState.StaticPositionModification.HasValue && !objectState.StaticRotationModification.HasValue
                && !objectState.StaticScaleModification.HasValue && !objectState.ContainsHandoverValue();
        }

        /// <summary>
        /// Iterates backwards because ClearState removes the ID from the list being walked.
        /// </summary>
        private void ClearStatesFor(List<int> objects)
        {
            for (int i = objects.Count - 1; i >= 0; i--)
                ClearState(m_objectStateByID[objects[i]]);
        }

        public void ClearAllStates()
        {
            ClearStatesFor(m_trackedObjectIDs);
            ClearStatesFor(m_trackedPhysicalObjectIDs);
        }

        /// <summary>
        /// Discards pending dynamic values, force-writes the static values, and then forgets the
        /// record. Untracked objects are ignored.
        /// </summary>
        public void RestoreStateFor(Transform target)
        {
            if (!m_objectStateByID.TryGetValue(target.GetInstanceID(), out TransformAnimatorSystem.ObjectState objectState))
                return;

            objectState.DynamicPositionModification = null;
            objectState.DynamicRotationModification = null;
            objectState.DynamicScaleModification = null;
            // Forcing skips the changed flags, so each stored static channel is written even if
            // nothing was submitted this tick.
            ApplyObjectState(objectState, true);
            ClearState(objectState);
        }

        /// <summary>
        /// Removes the record from every index before pooling it, so no ID points to a reset state.
        /// </summary>
        private void ClearState(TransformAnimatorSystem.ObjectState objectState)
        {
            int id = objectState.Transform.GetInstanceID();
            m_trackedObjectIDs.Remove(id);
            m_trackedPhysicalObjectIDs.Remove(id);
            m_objectStateByID.Remove(id);
            ReturnObjectStateToPool(objectState);
        }

        /// <summary>
        /// Walks backwards because ClearState can remove the current ID from this list.
        /// </summary>
        private void UpdateTrackedObjects(List<int> objects, bool clearStateHolders = false)
        {
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                TransformAnimatorSystem.ObjectState objectState = m_objectStateByID[objects[i]];
                // A destroyed Transform leaves nothing to apply, so its record can go.
                bool stateCanBeRemoved = true;
                // Unity's overloaded null check is also true for destroyed objects.
                if (objectState.Transform != null)
                    ApplyObjectState(objectState, out stateCanBeRemoved);
                if (clearStateHolders && stateCanBeRemoved)
                    ClearState(objectState);
            }
        }

        /// <summary>
        /// Physics objects are applied here so that MovePosition and MoveRotation take effect on
        /// the physics step.
        /// </summary>
        public void OnFixedUpdate(float deltaTime)
        {
            UpdateTrackedObjects(m_trackedPhysicalObjectIDs, true);
        }

        public void OnUpdate(float delta)
        {
            UpdateTrackedObjects(m_trackedObjectIDs, true);
        }

        /// <summary>
        /// Takes from the end of the list so that removal does not shift other entries.
        /// </summary>
        private TransformAnimatorSystem.ObjectState AcquireObjectStateFromPool()
        {
            if (m_objectStatePool.Count == 0)
                return new TransformAnimatorSystem.ObjectState();

            TransformAnimatorSystem.ObjectState os = m_objectStatePool[m_objectStatePool.Count - 1];
            m_objectStatePool.RemoveAt(m_objectStatePool.Count - 1);
            return os;
        }

        private void ReturnObjectStateToPool(TransformAnimatorSystem.ObjectState os)
        {
            // Reset first, so a reused record carries no old Transform, values or handovers.
            os.Reset();
            m_objectStatePool.Add(os);
        }

        // Nested Types
        private struct PositionModification
        {
            // Fields
            public Space Space;
            /// <summary>
            /// Used for non-physics objects in Self space.
            /// </summary>
            public Vector3 LocalValue;
            /// <summary>
            /// Always used for Rigidbody objects, whatever Space was requested.
            /// </summary>
            public Vector3 WorldValue;

            // Methods

            public void Apply(TransformAnimatorSystem.ObjectState objectState, bool immediatelyApply = false)
            {
                // A Rigidbody takes precedence over the Transform write, so Space matters only
                // when there is no Rigidbody.
                if (objectState.Rigidbody != null)
                    ApplyRigidbody(objectState.Transform, objectState.Rigidbody, immediatelyApply);
                else if (Space == Space.World)
                    objectState.Transform.position = WorldValue;
                else
                    objectState.Transform.localPosition = LocalValue;
            }

            private void ApplyRigidbody(Transform transform, Rigidbody rigidbody, bool immediatelyApply = false)
            {
                // Setting rigidbody.position teleports the body, while MovePosition moves it
                // during the physics step.
                if (immediatelyApply)
                    rigidbody.position = WorldValue;
                else
                    MoveBody(rigidbody, WorldValue);
            }

            private void MoveBody(Rigidbody rigidbody, Vector3 position)
            {
                rigidbody.MovePosition(position);
            }
        }

        /// <summary>
        /// Holds a single rotation with its Space. Unlike position, the world form is worked out
        /// only when the value is applied.
        /// </summary>
        private struct RotationModification
        {
            // Fields
            public Quaternion Value;
            public Space Space;

            // Methods

            public void Apply(TransformAnimatorSystem.ObjectState objectState, bool immediatelyApply = false)
            {
                if (objectState.Rigidbody != null)
                    ApplyRigidbody(objectState, immediatelyApply);
                else if (Space == Space.World)
                    objectState.Transform.rotation = Value;
                else
                    objectState.Transform.localRotation = Value;
            }

            private void ApplyRigidbody(TransformAnimatorSystem.ObjectState objectState, bool immediatelyApply = false)
            {
                Transform parent = objectState.Transform.parent;
                // Converts a local rotation using the parent's rotation at apply time. For
                // example, an identity local value under a parent turned 90° about Y yields that
                // 90° rotation.
                Quaternion worldValue = Space == Space.World || parent == null ? Value : parent.rotation * Value;
                if (immediatelyApply)
                    objectState.Rigidbody.rotation = worldValue;
                else
                    RotateBody(objectState.Rigidbody, worldValue);
            }

            private void RotateBody(Rigidbody rigidbody, Quaternion rotation)
            {
                rigidbody.MoveRotation(rotation);
            }
        }

        /// <summary>
        /// Scale has no Space and is always written to localScale.
        /// </summary>
        private struct ScaleModification
        {
            // Fields
            public Vector3 Value;

            // Methods

            public void Apply(Transform transform)
            {
                transform.localScale = Value;
            }
        }

        /// <summary>
        /// Per-Transform record of pending, lasting and handover values. It is pooled and reused
        /// through Reset.
        /// </summary>
        private class ObjectState
        {
            // Fields
            public Transform Transform;
            public Rigidbody Rigidbody;
            public TransformAnimatorSystem.PositionModification? StaticPositionModification;
            public TransformAnimatorSystem.RotationModification? StaticRotationModification;
            public TransformAnimatorSystem.ScaleModification? StaticScaleModification;
            public TransformAnimatorSystem.PositionModification? DynamicPositionModification;
            public TransformAnimatorSystem.RotationModification? DynamicRotationModification;
            public TransformAnimatorSystem.ScaleModification? DynamicScaleModification;
            /// <summary>
            /// Set by every submit for that channel, and cleared after each apply pass so that an
            /// untouched channel is not rewritten.
            /// </summary>
            public bool PositionChangedThisFrame;
            public bool RotationChangedThisFrame;
            public bool ScaleChangedThisFrame;
            /// <summary>
            /// Readable handover values that outlive the dynamic value by one pass.
            /// </summary>
            public Nullable<TransformAnimatorSystem.PositionModification> m_handoverPosition;
            public Nullable<TransformAnimatorSystem.RotationModification> m_handoverRotation;
            public Nullable<TransformAnimatorSystem.ScaleModification> m_handoverScale;
            /// <summary>
            /// True only between a SetHandover call and the end of the next apply pass; it decides
            /// whether KillInvalidHandovers keeps the value.
            /// </summary>
            private bool m_hasValidPositionHandover;
            private bool m_hasValidRotationHandover;
            private bool m_hasValidScaleHandover;

            // Methods

            public void SetHandoverPosition(ref Nullable<TransformAnimatorSystem.PositionModification> value)
            {
                m_handoverPosition = value;
                m_hasValidPositionHandover = true;
            }

            public void SetHandoverRotation(ref Nullable<TransformAnimatorSystem.RotationModification> value)
            {
                m_handoverRotation = value;
                m_hasValidRotationHandover = true;
            }

            public void SetHandoverScale(ref Nullable<TransformAnimatorSystem.ScaleModification> value)
            {
                m_handoverScale = value;
                m_hasValidScaleHandover = true;
            }

            public bool ContainsHandoverValue()
            {
                return m_handoverPosition.HasValue || m_handoverRotation.HasValue || m_handoverScale.HasValue;
            }

            public void InvalidateHandoversForNextFrame()
            {
                m_hasValidPositionHandover = m_hasValidRotationHandover = m_hasValidScaleHandover = false;
            }

            /// <summary>
            /// Drops any handover not refreshed since the last pass.
            /// </summary>
            public void KillInvalidHandovers()
            {
                if (!m_hasValidPositionHandover)
                    m_handoverPosition = null;
                if (!m_hasValidRotationHandover)
                    m_handoverRotation = null;
                if (!m_hasValidScaleHandover)
                    m_handoverScale = null;
            }

            /// <summary>
            /// Clears every field, including the flags, so a pooled record behaves like a new one.
            /// </summary>
            public void Reset()
            {
                Transform = null;
                Rigidbody = null;
                StaticPositionModification = DynamicPositionModification = null;
                StaticRotationModification = DynamicRotationModification = null;
                StaticScaleModification = DynamicScaleModification = null;
                PositionChangedThisFrame = RotationChangedThisFrame = ScaleChangedThisFrame = false;
                m_handoverPosition = null;
                m_handoverRotation = null;
                m_handoverScale = null;
                InvalidateHandoversForNextFrame();
            }
        }
    }

}
