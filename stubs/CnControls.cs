// Stand-in for the CnControls virtual-joystick plug-in (on-screen joystick and buttons feeding a
// named-input manager). Not the plug-in; a plain stand-in with only the members the scripts call.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly Dictionary<string, List<VirtualAxis>> axes = new Dictionary<string, List<VirtualAxis>>();
        static readonly Dictionary<string, List<VirtualButton>> buttons = new Dictionary<string, List<VirtualButton>>();

        /// <summary>
        /// A name with no registered axis gives 0 in this stub, where CnControls falls back to
        /// Unity's Input axis of that name; GetButton here likewise gives false instead of reading
        /// Input.
        /// </summary>
        public static float GetAxisRaw(string name)
        {
            if (axes.TryGetValue(name, out var list))
            {
                foreach (var a in list)
                {
                    if (a.Value != 0) return a.Value;
                }
            }
            return 0;
        }

        public static bool GetButton(string name)
        {
            return buttons.TryGetValue(name, out var list) && list.Exists(b => b.IsPressed);
        }

        public static bool GetButtonDown(string name)
        {
            return buttons.TryGetValue(name, out var list) && list.Exists(b => b.IsPressed && b.PressFrame == Time.frameCount);
        }

        public static void Register(VirtualAxis axis) { Add(axes, axis.Name, axis); }
        public static void Unregister(VirtualAxis axis) { if (axes.TryGetValue(axis.Name, out var l)) l.Remove(axis); }
        public static void Register(VirtualButton button) { Add(buttons, button.Name, button); }
        public static void Unregister(VirtualButton button) { if (buttons.TryGetValue(button.Name, out var l)) l.Remove(button); }

        static void Add<T>(Dictionary<string, List<T>> map, string name, T item)
        {
            if (!map.TryGetValue(name, out var list)) map[name] = list = new List<T>();
            if (!list.Contains(item)) list.Add(item);
        }
    }

    public class VirtualAxis
    {
        public string Name;
        public float Value;

        public VirtualAxis(string name) { Name = name; }
    }

    public class VirtualButton
    {
        public string Name;
        bool isPressed;
        // The step in which the press is first seen: a press between steps counts for the next one.
        public int PressFrame { get; private set; } = -1;

        public VirtualButton(string name) { Name = name; }

        public bool IsPressed
        {
            get { return isPressed; }
            set
            {
                if (value && !isPressed) PressFrame = Time.frameCount + 1;
                isPressed = value;
            }
        }

        public void Press() { IsPressed = true; }
        public void Release() { IsPressed = false; }
    }

    public class SimpleJoystick : MonoBehaviour
    {
        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";
        [System.NonSerialized] public VirtualAxis HorizintalAxis;
        [System.NonSerialized] public VirtualAxis VerticalAxis;

        void Awake()
        {
            HorizintalAxis = HorizintalAxis ?? new VirtualAxis(HorizontalAxisName);
            VerticalAxis = VerticalAxis ?? new VirtualAxis(VerticalAxisName);
        }

        void OnEnable()
        {
            Awake();
            CnInputManager.Register(HorizintalAxis);
            CnInputManager.Register(VerticalAxis);
        }

        void OnDisable()
        {
            HorizintalAxis.Value = 0;
            VerticalAxis.Value = 0;
            CnInputManager.Unregister(HorizintalAxis);
            CnInputManager.Unregister(VerticalAxis);
        }
    }

    public class SimpleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public string ButtonName = "Jump";
        [System.NonSerialized] public VirtualButton _virtualButton;

        void Awake()
        {
            _virtualButton = _virtualButton ?? new VirtualButton(ButtonName);
        }

        void OnEnable()
        {
            Awake();
            CnInputManager.Register(_virtualButton);
        }

        void OnDisable()
        {
            _virtualButton.Release();
            CnInputManager.Unregister(_virtualButton);
        }

        public void OnPointerDown(PointerEventData eventData) { _virtualButton.Press(); }
        public void OnPointerUp(PointerEventData eventData) { _virtualButton.Release(); }
    }
}
