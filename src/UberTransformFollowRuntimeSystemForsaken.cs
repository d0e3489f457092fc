/*
 * Every Update tick, registers instances on first need, copies the main camera's tracked position
 * and view-projection into UberTransformFollowBase statics, then updates each active instance.
 */
using Moon;
using UnityEngine;

public class UberTransformFollowRuntimeSystemForsaken : IUpdateHandler
{
	public UpdateType UpdateType => UpdateType.Update;

	public void OnUpdate(float delta)
	{
		if (!UberTransformFollowBase.s_isInitialized)
		{
			UberTransformFollowBase.RegisterAll();
		}

		CameraPositionTracker.GetTrackedCameraProps(Camera.main, ref UberTransformFollowBase.s_cameraPosition, ref UberTransformFollowBase.s_viewProjMatrix);
		int currentFrame = Time.frameCount;

		for (int i = UberTransformFollowBase.s_instances.Count - 1; i >= 0; i--)
		{
			var utf = UberTransformFollowBase.s_instances[i];
			if (!utf.gameObject.activeInHierarchy)
			{
				continue;
			}

			// The frame stamp lets each instance run Update at most once per frame.
			if (utf.m_lastTransformUpdate == currentFrame)
			{
				continue;
			}

			utf.m_lastTransformUpdate = currentFrame;
			utf.Update();
		}
	}
}
