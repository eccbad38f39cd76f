using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-mode events named by tag ("EnterLobby", "Plant", ...): each entry whose tag matches fires.
/// </summary>
public class GM_CustomEvent : MonoBehaviour
{
    [Serializable]
    public class TaggedEvent
    {
        public string tag;
        public UnityEvent onEvent = new UnityEvent();
    }

    public static GM_CustomEvent instance;

    public List<TaggedEvent> events = new List<TaggedEvent>();

    private void Awake()
    {
        instance = this;
    }

    public void DoCustomEventWithTag(string tag)
    {
        foreach (TaggedEvent e in events)
        {
            if (e.tag == tag)
            {
                e.onEvent.Invoke();
            }
        }
    }
}
