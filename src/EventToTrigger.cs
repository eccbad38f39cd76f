/*
 * Invokes every listener of the UnityEvent once per frame from Update.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventToTrigger : MonoBehaviour {
	public UnityEvent eventsToTrigger;
	void start() {

	}

	private void Update()
	{
		eventsToTrigger.Invoke();
	}
}
