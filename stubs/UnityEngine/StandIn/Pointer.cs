// Stand-in for the engine's pointer input: the host presses, drags and releases on an object, and the engine
// turns that into Input's mouse and touch state, OnMouse* messages and EventSystem pointer events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    public static class Pointer
    {
        /// <summary>The object the pointer is over; Physics.Raycast and EventSystem.RaycastAll answer with it.</summary>
        public static GameObject Target { get; private set; }
        /// <summary>The world point the pointer is over; without one, the target's position.</summary>
        public static Vector3? WorldPoint { get; private set; }
        static GameObject pressed, hovered;
        static readonly List<Action> queued = new List<Action>();

        internal static void Reset()
        {
            Target = pressed = hovered = null;
            WorldPoint = null;
            queued.Clear();
        }

        /// <summary>Where an object shows on screen: UI objects by their world position, others through the main camera.</summary>
        public static Vector2 ScreenPointOf(GameObject go)
        {
            var p = go.transform.position;
            if (go.GetComponentInParent<Canvas>() != null || Camera.main == null) return new Vector2(p.x, p.y);
            var screen = Camera.main.WorldToScreenPoint(p);
            return new Vector2(screen.x, screen.y);
        }

        public static void Down(GameObject target, Vector2 screen, Vector3? world = null)
        {
            queued.Add(() =>
            {
                Move(target, screen, world, TouchPhase.Began);
                Input.buttonDown[0] = Input.buttonHeld[0] = true;
                pressed = target;
                // OnMouseOver each frame and OnMouseUpAsButton are never sent in this stub, unlike
                // Unity, which sends them to a collider under the mouse.
                if (HasCollider(target)) Engine.Message(target, "OnMouseDown");
                Send(target, EventTriggerType.PointerDown, screen);
            });
        }

        public static void Drag(GameObject target, Vector2 screen, Vector3? world = null)
        {
            queued.Add(() =>
            {
                Move(target, screen, world, TouchPhase.Moved);
                if (pressed != null)
                {
                    if (HasCollider(pressed)) Engine.Message(pressed, "OnMouseDrag");
                    Send(pressed, EventTriggerType.Drag, screen);
                }
            });
        }

        public static void Up(GameObject target, Vector2 screen, Vector3? world = null)
        {
            queued.Add(() =>
            {
                Move(target ?? Target, screen, world, TouchPhase.Ended);
                Input.buttonUp[0] = true;
                Input.buttonHeld[0] = false;
                var was = pressed;
                pressed = null;
                if (was == null) return;
                if (HasCollider(was)) Engine.Message(was, "OnMouseUp");
                Send(was, EventTriggerType.PointerUp, screen);
                if (was == Target) Send(was, EventTriggerType.PointerClick, screen);
                else Send(Target, EventTriggerType.Drop, screen);
            });
        }

        static void Move(GameObject target, Vector2 screen, Vector3? world, TouchPhase phase)
        {
            var last = (Vector2)Input.mousePosition;
            Input.mousePosition = new Vector3(screen.x, screen.y, 0f);
            Target = target;
            WorldPoint = world;
            Input.touchList.Clear();
            Input.touchList.Add(new Touch { fingerId = 0, position = screen, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : screen - last, phase = phase, tapCount = 1 });
            if (target == hovered) return;
            if (hovered != null && HasCollider(hovered)) Engine.Message(hovered, "OnMouseExit");
            if (hovered != null) Send(hovered, EventTriggerType.PointerExit, screen);
            hovered = target;
            if (hovered != null && HasCollider(hovered)) Engine.Message(hovered, "OnMouseEnter");
            if (hovered != null) Send(hovered, EventTriggerType.PointerEnter, screen);
        }

        static bool HasCollider(GameObject go) { return go != null && go.GetComponent<Collider>() != null; }

        /// <summary>
        /// Only EventTrigger components get pointer events in this stub, unlike Unity's
        /// EventSystem, which also delivers them to any component implementing the matching pointer
        /// handler interface.
        /// </summary>
        static void Send(GameObject go, EventTriggerType type, Vector2 screen)
        {
            if (go == null) return;
            // Only the position is filled in here, unlike Unity, which also sets fields such as
            // the press position and the pressed and entered objects.
            var data = new PointerEventData(EventSystem.current) { position = screen };
            for (var t = go.transform; t != null; t = t.parent)
            {
                var trigger = t.GetComponent<EventTrigger>();
                if (trigger == null || !trigger.isActiveAndEnabled) continue;
                foreach (var entry in trigger.triggers.Where(e => e.eventID == type).ToArray()) entry.callback.Invoke(data);
                return;
            }
        }

        internal static void Dispatch()
        {
            var work = queued.ToArray();
            queued.Clear();
            foreach (var action in work) action();
        }

        internal static void EndFrame() { }
    }
}
