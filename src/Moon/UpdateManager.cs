using System.Collections.Generic;
using Moon.Timeline;
using UnityEngine;

namespace Moon
{
	/// <summary>
	/// The engine-facing start of the update systems: calls the registered handlers in their phase of
	/// the frame, and the transform animator system by name.
	/// </summary>
	public class UpdateManager : MonoBehaviour
	{
		static readonly List<IUpdateHandler> s_handlers = new List<IUpdateHandler>();

		UberTransformFollowRuntimeSystemForsaken m_followSystem;

		public static void Register(IUpdateHandler handler)
		{
			s_handlers.Add(handler);
		}

		public static void Unregister(IUpdateHandler handler)
		{
			s_handlers.Remove(handler);
		}

		void Awake()
		{
			m_followSystem = new UberTransformFollowRuntimeSystemForsaken();
			Register(m_followSystem);
		}

		void OnDestroy()
		{
			Unregister(m_followSystem);
		}

		void FixedUpdate()
		{
			TransformAnimatorSystem.Instance.OnFixedUpdate(Time.fixedDeltaTime);
		}

		void Update()
		{
			RunHandlers(UpdateType.Update);
			RunHandlers(UpdateType.TimelineUpdate);
			TransformAnimatorSystem.Instance.OnUpdate(Time.deltaTime);
		}

		void LateUpdate()
		{
			RunHandlers(UpdateType.AfterLateUpdate);
			FrameEvent.RaiseCallAtOrBeforeFreeze();
		}

		static void RunHandlers(UpdateType updateType)
		{
			foreach (IUpdateHandler handler in s_handlers.ToArray())
			{
				if (handler.UpdateType == updateType)
					handler.OnUpdate(Time.deltaTime);
			}
		}
	}
}
