using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 660,661

namespace Moon.Timeline
{
	/// <summary>
	/// Tries to optimise the workflow related to the use of Activate Animator behaviour.
	/// The most important aim of this system is reducing the number of submissions of enable/disable state.
	/// </summary>
	[ExecuteInEditMode]
	public partial class ActivateAnimatorSystem : MonoBehaviour, IUpdateHandler
	{
		/// <summary>
		/// ClearAllStates and BeforeSaving read this field and do nothing while it is null.
		/// </summary>
		static ActivateAnimatorSystem s_instance = null;

		public static ActivateAnimatorSystem Instance => s_instance;

		readonly List<int> m_trackedObjectIDs = new List<int>();

		readonly Dictionary<int, ObjectState> m_stateByObjectId = new Dictionary<int, ObjectState>();

		static readonly List<GameObject> s_disabledObjectsToRestore = new List<GameObject>(100);

		/// <summary>
		/// A struct, so any change must be written back into the dictionary, as the static
		/// submission does.
		/// </summary>
		private struct ObjectState
		{
			public GameObject GameObject;

			public int EnabledRequestsCount;
			public int DisabledRequestsCount;

			public bool OriginalObjectState;
		}

		/// <summary>
		///  static state initialization
		/// </summary>
		public static void ResetStatics()
		{
			s_disabledObjectsToRestore.Clear();
			m_filthyCache = new int[1000];
		}

		void OnDestroy()
		{
			if (m_stateByObjectId != null)
			{
				foreach (var state in m_stateByObjectId.Values)
				{
					if (state.GameObject != null && Application.isPlaying)
						state.GameObject.SetActive(state.OriginalObjectState);
				}
			}
		}

		/// <summary>
		/// Records only the first submitted state as the original; later calls for a tracked object
		/// are ignored and add no requests.
		/// </summary>
		public void SubmitDynamicGameObjectState(GameObject go, bool state)
		{
			if (go == null)
				return;

			int objectId = go.GetInstanceID();

			if (m_stateByObjectId.TryGetValue(objectId, out ObjectState objectState))
			{
				return;
			}
			else
			{
				// Subscribes to the freeze event once, when the first object becomes tracked.
				if (m_stateByObjectId.Count == 0)
					FrameEvent.CallAtOrBeforeFreeze += OnFreeze;

				objectState = new ObjectState();

				objectState.GameObject = go;
				objectState.OriginalObjectState = state;

				m_trackedObjectIDs.Add(objectId);
				m_stateByObjectId.Add(objectId, objectState);
			}

		}

		public void SubmitStaticGameObjectState(GameObject go, bool state)
		{
			if (go == null)
				return;

			int objectId = go.GetInstanceID();

			// Counts requests per object so that conflicting timelines can be settled in one pass.
			if (m_stateByObjectId.TryGetValue(objectId, out ObjectState objectState))
			{
				if (state)
					++objectState.EnabledRequestsCount;
				else
					++objectState.DisabledRequestsCount;

				m_stateByObjectId[objectId] = objectState;
			}
			else
			{
				if (m_stateByObjectId.Count == 0)
					FrameEvent.CallAtOrBeforeFreeze += OnFreeze;

				objectState = new ObjectState();

				objectState.GameObject = go;
				if (state)
					++objectState.EnabledRequestsCount;
				else
					++objectState.DisabledRequestsCount;

				// The original state is the object's own active flag at first submission, not the
				// requested state.
				objectState.OriginalObjectState = go.activeSelf;

				m_trackedObjectIDs.Add(objectId);
				m_stateByObjectId.Add(objectId, objectState);
			}
		}

		public void ClearState(GameObject go)
		{
			if (go == null)
				return;

			int objectId = go.GetInstanceID();
			ClearState(objectId);
		}

		private void ClearState(int objectId)
		{
			// Both collections must be updated together; OnUpdate indexes the dictionary by every
			// ID in the list.
			m_trackedObjectIDs.Remove(objectId);

			// The last entry gone, the freeze subscription made on the first entry goes too.
			if (m_stateByObjectId.Remove(objectId) && m_stateByObjectId.Count == 0)
				FrameEvent.CallAtOrBeforeFreeze -= OnFreeze;
		}

		public static void ClearAllStates()
		{
			if (s_instance == null)
				return;

			s_instance.ClearAll();
		}


		static bool m_forceOriginalObjectState = false;

		/// <summary>
		/// Puts every tracked object back in its original state, then keeps OnUpdate applying
		/// originals until AfterSaving.
		/// </summary>
		public static void BeforeSaving()
		{
			if (s_instance == null || s_instance.m_trackedObjectIDs.Count == 0)
				return;

			foreach (int id in s_instance.m_trackedObjectIDs)
			{
				ObjectState state = s_instance.m_stateByObjectId[id];
				if (state.GameObject)
					state.GameObject.SetActive(state.OriginalObjectState);
			}

			m_forceOriginalObjectState = true;
		}

		public static void AfterSaving()
		{
			m_forceOriginalObjectState = false;
		}

		private void ClearAll()
		{
			// Unsubscribes only when something was tracked, matching the subscribe made on the
			// first entry.
			if (m_stateByObjectId.Count > 0)
				FrameEvent.CallAtOrBeforeFreeze -= OnFreeze;

			m_stateByObjectId.Clear();
			m_trackedObjectIDs.Clear();
		}


		public UpdateType UpdateType => UpdateType.AfterLateUpdate;

		/// <summary>
		/// Resolved state changes.
		/// </summary>
		public void OnUpdate(float deltaTime)
		{
			// Runs after LateUpdate, so the resolved states override activations made earlier in
			// the frame.
			if (m_trackedObjectIDs.Count == 0)
				return;

			foreach (int id in m_trackedObjectIDs)
			{
				ObjectState state = m_stateByObjectId[id];
				if (state.GameObject)
					state.GameObject.SetActive(ResolveState(state));
			}
		}

		/// <summary>
		/// Precedence: forced original while saving, then enabled if any enable request exists,
		/// then disabled, then original. For example, 2 enable and 3 disable requests give enabled.
		/// </summary>
		private bool ResolveState(ObjectState objectState)
		{
			if (m_forceOriginalObjectState)
				return objectState.OriginalObjectState;

			int enabledStateSubmissions = objectState.EnabledRequestsCount;
			int disabledStateSubmissions = objectState.DisabledRequestsCount;
			if (enabledStateSubmissions > 0 && disabledStateSubmissions > 0)
			{
				return true; // if it's submitted in both states we must fall back to enabled, sorry.
			}

			if (enabledStateSubmissions > 0)
				return true;

			else if (disabledStateSubmissions > 0)
				return false;

			return objectState.OriginalObjectState;
		}

		/// <summary>
		/// Untracked objects report their current active flag as their baseline.
		/// </summary>
		public bool GetBaselineValueFor(GameObject go)
		{
			int objectId = go.GetInstanceID();

			if (m_stateByObjectId.TryGetValue(objectId, out ObjectState objectState))
				return objectState.OriginalObjectState;
			else
				return go.activeSelf;
		}

		static int[] m_filthyCache = new int[1000];

		void OnEnable()
		{
			s_instance = this;
			UpdateManager.Register(this);
		}

		void OnDisable()
		{
			UpdateManager.Unregister(this);
			s_instance = null;
		}

		/// <summary>
		/// Requests are counted per frame: the freeze drops them once they have been settled.
		/// </summary>
		void OnFreeze()
		{
			ClearAll();
		}
	}

	public abstract class TimelineSystem<TSystemType> : IUpdateHandlerWithExecutionOrderOffset where TSystemType : class, IUpdateHandlerWithExecutionOrderOffset
	{
		private static TSystemType m_instance = null;

		protected TimelineSystem()
		{
			Init();
			UpdateManager.Register(this);
		}

		public static TSystemType Instance
		{
			get
			{

				return m_instance;
			}
		}

		/// <summary>
		/// Static state initialization
		/// </summary>
		public static void ResetStatics()
		{

		}

		/// <summary>
		/// !!! AWFULL SHIT IS GOING ON HERE !!!
		/// 
		/// Attempt to cast this class to and instance of inheriting type.
		/// I'll admit its a very dirty cast, but we can be sure it alwas succeeds.
		/// </summary>
		private void Init()
		{
			// Stores the instance as the static singleton; the cast yields null unless this is a
			// TSystemType.
			m_instance = this as TSystemType;
			OnInit();
		}

		protected virtual void OnInit()
		{

		}

		/// <summary>
		/// Derived systems run in the timeline update phase unless they override this.
		/// </summary>
		public virtual UpdateType UpdateType => UpdateType.TimelineUpdate;

		public int ExecutionOrderOffset => 0;

		public abstract void OnUpdate(float delta);
	}
}
