/*
 * Spins a Rigidbody around one chosen axis: it keeps a minimum spin while idle, lets the user turn
 * it by dragging inside an EventTrigger region, and on release hands the drag's average speed back
 * to the physics body. manualRot is the shared switch; DragBegin, RotateToEulerAngle and
 * SetStopOrStartmmediate set it to halt the automatic spin, and DragEnd and the AngularSpeed
 * setter clear it. Start must run before any drag, since it wires the three drag handlers into
 * dragRegion. A graphic that draws no geometry is defined alongside.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// Emits an empty mesh, so it renders nothing while remaining a Graphic the UI raycaster can
    /// hit.
    /// </summary>
    public class Empty4Raycast : MaskableGraphic
    {
        protected Empty4Raycast()
        {
            useLegacyMeshGeneration = false;
        }
        /// <summary>
        /// Update the UI renderer mesh.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
        }
    }
}

[RequireComponent(typeof(Rigidbody))]
public class DragRotate : MonoBehaviour {

    public enum Axis {
        X,
        Y,
        Z
    }

    public Axis axis = Axis.Y;
    public float minAngularSpeed = 10;
    public float dragSensitivity = 0.3f;
    public EventTrigger dragRegion;
    [HideInInspector]
    public bool manualRot = false;
    /// <summary>
    /// Speed samples in degrees per second, collected by Drag and averaged by DragEnd.
    /// </summary>
    private CircleQueue<float> lastAngularSpeeds = new CircleQueue<float>(5);

    private Rigidbody rigid;
    private float lastDragTime = 0;
    // Use this for initialization
    void Start() {
        rigid = GetComponent<Rigidbody>();
        rigid.useGravity = false;
        rigid.centerOfMass = Vector3.zero;

        //event trigger add listener
        EventTrigger.Entry entryDragBegin = new EventTrigger.Entry();
        entryDragBegin.eventID = EventTriggerType.BeginDrag;
        entryDragBegin.callback = new EventTrigger.TriggerEvent();
        entryDragBegin.callback.AddListener(DragBegin);
        dragRegion.triggers.Add(entryDragBegin);

        EventTrigger.Entry entryDrag = new EventTrigger.Entry();
        entryDrag.eventID = EventTriggerType.Drag;
        entryDrag.callback = new EventTrigger.TriggerEvent();
        entryDrag.callback.AddListener(Drag);
        dragRegion.triggers.Add(entryDrag);

        EventTrigger.Entry entryDragEnd = new EventTrigger.Entry();
        entryDragEnd.eventID = EventTriggerType.EndDrag;
        entryDragEnd.callback = new EventTrigger.TriggerEvent();
        entryDragEnd.callback.AddListener(DragEnd);
        dragRegion.triggers.Add(entryDragEnd);
    }

    /// <summary>
    /// Keeps the spin at no less than minAngularSpeed in its current direction; a speed of exactly
    /// zero counts as positive, so a stopped body starts at +minAngularSpeed. Each correction
    /// writes the whole vector, zeroing the other two axes. With minAngularSpeed 10 and a Y speed
    /// of -3, Y becomes -10.
    /// </summary>
    void FixedUpdate() {
        if (manualRot) return;
        switch (axis) {
            case Axis.X:
                if (rigid.angularVelocity.x >= 0) {
                    if (rigid.angularVelocity.x < minAngularSpeed) {
                        rigid.angularVelocity = new Vector3(minAngularSpeed, 0, 0);
                    }
                } else if (rigid.angularVelocity.x <= 0) {
                    if (rigid.angularVelocity.x > -minAngularSpeed) {
                        rigid.angularVelocity = new Vector3(-minAngularSpeed, 0, 0);
                    }
                }
                break;
            case Axis.Y:
                if (rigid.angularVelocity.y >= 0) {
                    if (rigid.angularVelocity.y < minAngularSpeed) {
                        rigid.angularVelocity = new Vector3(0, minAngularSpeed, 0);
                    }
                } else if (rigid.angularVelocity.y <= 0) {
                    if (rigid.angularVelocity.y > -minAngularSpeed) {
                        rigid.angularVelocity = new Vector3(0, -minAngularSpeed, 0);
                    }
                }
                break;
            case Axis.Z:
                if (rigid.angularVelocity.z >= 0) {
                    if (rigid.angularVelocity.z < minAngularSpeed) {
                        rigid.angularVelocity = new Vector3(0, 0, minAngularSpeed);
                    }
                } else if (rigid.angularVelocity.z <= 0) {
                    if (rigid.angularVelocity.z > -minAngularSpeed) {
                        rigid.angularVelocity = new Vector3(0, 0, -minAngularSpeed);
                    }
                }
                break;
        }
    }

    public float AngularSpeed {
        get {
            switch (axis) {
                case Axis.X:
                    return rigid.angularVelocity.x;
                case Axis.Y:
                    return rigid.angularVelocity.y;
                case Axis.Z:
                    return rigid.angularVelocity.z;
                default:
                    throw new InvalidProgramException();
            }
        }
        set {
            // Handing a speed to the body also resumes the minimum-spin rule in FixedUpdate.
            manualRot = false;
            switch (axis) {
                case Axis.X:
                    rigid.angularVelocity = new Vector3(value, 0, 0);
                    break;
                case Axis.Y:
                    rigid.angularVelocity = new Vector3(0, value, 0);
                    break;
                case Axis.Z:
                    rigid.angularVelocity = new Vector3(0, 0, value);
                    break;
            }
        }
    }

    public void RotateToEulerAngle(float angle) {
        // Blocking FixedUpdate and zeroing velocity keep physics from fighting the half-second
        // iTween rotation.
        manualRot = true;
        rigid.angularVelocity = Vector3.zero;
        switch (axis) {
            case Axis.X:
                iTween.RotateTo(gameObject, new Vector3(angle, 0, 0), 0.5f);
                break;
            case Axis.Y:
                iTween.RotateTo(gameObject, new Vector3(0, angle, 0), 0.5f);
                break;
            case Axis.Z:
                iTween.RotateTo(gameObject, new Vector3(0, 0, angle), 0.5f);
                break;
        }
    }

    public void DragBegin(BaseEventData eventData) {
        manualRot = true;
        rigid.angularVelocity = Vector3.zero;
        lastDragTime = Time.time;
        // Only this drag's samples make its release speed.
        lastAngularSpeeds = new CircleQueue<float>(5);
    }

    public void Drag(BaseEventData eventData) {
        PointerEventData pointerEventData = eventData as PointerEventData;
        float delta;
        switch (axis) {
            case Axis.X:
                // Pointer movement in pixels becomes degrees through dragSensitivity; the X axis
                // follows vertical movement and Y follows horizontal, both negated, and any other
                // axis throws.
                delta = -pointerEventData.delta.y * dragSensitivity;
                {
                    // Rebuilding the Euler angles resets the two other axes to zero.
                    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x + delta, 0, 0);
                }
                break;
            case Axis.Y:
                delta = -pointerEventData.delta.x * dragSensitivity;
                {
                    transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y + delta, 0);
                }
                break;
            default:
                throw new NotSupportedException();
        }

        // When this event falls in the same frame as the previous drag event or DragBegin,
        // deltaTime is zero and the sample is infinite or NaN, which DragEnd skips.
        float deltaTime = Time.time - lastDragTime;
        lastDragTime = Time.time;
        lastAngularSpeeds.Push(delta / deltaTime);
    }

    public void DragEnd(BaseEventData eventData) {
        manualRot = false;

        //设置平均角速度
        float allAngularSpeed = 0;
        int avgCnt = 0;
        int n = lastAngularSpeeds.Count;
        for (int i = 0; i < n; i++) {
            // Only finite samples are averaged; if none remain, the speed stays zero and
            // FixedUpdate then raises it to +minAngularSpeed.
            if (!float.IsInfinity(lastAngularSpeeds[i]) && !float.IsNaN(lastAngularSpeeds[i])) {
                allAngularSpeed += lastAngularSpeeds[i];
                avgCnt++;
            }
        }
        float avgAngularSpeed = 0;
        if (avgCnt > 0) {
            avgAngularSpeed = allAngularSpeed / avgCnt; //距离/时间
            // Converts degrees to radians for Rigidbody.angularVelocity: samples of 90 and 180
            // average to 135 degrees per second, about 2.36 radians per second.
            avgAngularSpeed = avgAngularSpeed * 2 * Mathf.PI / 360;//弧度/时间
        }

        AngularSpeed = avgAngularSpeed;
    }

    /// <summary>
    /// Freezing rotation and setting manualRot together stop both the physics spin and the
    /// FixedUpdate correction; passing false restores both.
    /// </summary>
    public void SetStopOrStartmmediate(bool stop) {
        rigid.freezeRotation = stop;
        manualRot = stop;
    }
}
