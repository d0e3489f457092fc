using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves its object to Target's position; UberTransformFollowRuntimeSystemForsaken updates every
/// instance once a frame.
/// </summary>
public class UberTransformFollowBase : MonoBehaviour
{
	public static bool s_isInitialized = false;

	public static List<UberTransformFollowBase> s_instances = new List<UberTransformFollowBase>();

	/// <summary>
	/// Filled from the main camera each update; passed by ref.
	/// </summary>
	public static Vector3 s_cameraPosition;
	public static Matrix4x4 s_viewProjMatrix;

	public int m_lastTransformUpdate = -1;

	public Transform Target;

	public static void RegisterAll()
	{
		s_instances = new List<UberTransformFollowBase>(FindObjectsOfType<UberTransformFollowBase>());
		s_isInitialized = true;
	}

	protected void OnEnable()
	{
		// The next update registers this instance.
		s_isInitialized = false;
	}

	protected void OnDestroy()
	{
		s_instances.Remove(this);
	}

	public void Update()
	{
		if (Target != null)
			transform.position = Target.position;
	}
}
