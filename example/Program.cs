// The host's part: builds a scene in code, as a scene file would, and plays frames.
using System;
using Moon;
using Moon.Timeline;
using UnityEngine;

var systems = new GameObject("Systems");
// UpdateManager's Awake creates and registers the follower system, and its FixedUpdate, Update and
// LateUpdate drive the transform animator and the end-of-frame event.
systems.AddComponent<UpdateManager>();
ActivateAnimatorSystem activateSystem = systems.AddComponent<ActivateAnimatorSystem>();

var cameraObject = new GameObject("Camera");
Camera camera = cameraObject.AddComponent<Camera>();
// Registers the camera so that, once it has rendered in a played frame, GetTrackedCameraProps
// below can report its position and view-projection.
CameraPositionTracker.TrackCamera(camera);

var target = new GameObject("Target");
UberTransformFollowBase follower = new GameObject("Follower").AddComponent<UberTransformFollowBase>();
follower.Target = target.transform;

var door = new GameObject("Door");
door.SetActive(false);
var lamp = new GameObject("Lamp");

var parent = new GameObject("Parent");
parent.transform.position = new Vector3(10f, 0f, 0f);
var child = new GameObject("Child");
// Parenting keeps the child's world position at the origin, so under the parent at (10, 0, 0) it
// starts at local (-10, 0, 0).
child.transform.SetParent(parent.transform);
var crate = new GameObject("Crate");
crate.AddComponent<Rigidbody>();

TransformAnimatorSystem animator = TransformAnimatorSystem.Instance;
for (int frame = 1; frame <= 4; frame++)
{
    cameraObject.transform.position = new Vector3(0f, 1f, frame - 10f);
    target.transform.position = new Vector3(frame, 2f, 0f);
    if (frame == 1)
    {
        // Two callers ask for the door in the same frame; the lamp only gets a disable request.
        activateSystem.SubmitStaticGameObjectState(door, true);
        activateSystem.SubmitStaticGameObjectState(door, false);
        activateSystem.SubmitStaticGameObjectState(lamp, false);
        // In Self space this puts the child at local (0, 1, 0), which is world (10, 1, 0); from
        // frame 2 the dynamic World request places it at (frame, 0, 0).
        animator.SubmitStaticPosition(child.transform, new Vector3(0f, 1f, 0f), Space.Self);
    }
    else
    {
        animator.SubmitDynamicPosition(child.transform, new Vector3(frame, 0f, 0f), Space.World);
    }
    // The crate carries a Rigidbody, so this request is applied from the fixed-update step rather
    // than the update step, yet it still lands within the same PlayFrame.
    animator.SubmitDynamicPosition(crate.transform, new Vector3(0f, 0f, frame), Space.World);

    FrameLoop.PlayFrame();

    Vector3 cameraPosition = default;
    Matrix4x4 viewProjMatrix = default;
    bool tracked = CameraPositionTracker.GetTrackedCameraProps(camera, ref cameraPosition, ref viewProjMatrix);
    Console.WriteLine($"frame {Time.frameCount}: camera tracked {tracked} at {cameraPosition}, follower at {follower.transform.position}");
    Console.WriteLine($"  door active {door.activeSelf}, lamp active {lamp.activeSelf}; child at {child.transform.position}, crate at {crate.transform.position}");
}
