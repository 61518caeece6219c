// Stand-in for the game engine's UI widgets (Image, Text, Button, InputField) and its UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray())
            {
                try { a(); }
                catch (Exception e) { Host.Report(e); }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : MonoBehaviour
    {
        Image target;
        public Image image { get => target != null ? target : target = GetComponent<Image>(); set => target = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        string mText = string.Empty;
        public Text textComponent;
        public string text
        {
            get => mText;
            // Setting text here only stores it, with null as empty, and copies it to
            // textComponent; Unity's InputField also raises onValueChanged.
            set { mText = value ?? string.Empty; if (textComponent != null) textComponent.text = mText; }
        }
    }
}
