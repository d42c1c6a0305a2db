using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One-shot timed callbacks for an FSM, checked against Time.time each time the FSM updates.
/// </summary>
public class FSMTimer {
	private class TimerEvent {
		public int id;
		public float time;
		public OnTimer callback;
		
		public TimerEvent(int id, float time, OnTimer callback) {
			this.id = id;
			this.time = time;
			this.callback = callback;
		}
	}
	
	private List<TimerEvent> events = new List<TimerEvent>();
	private int lastId;
	
	/// <summary>
	/// Ids start at 1, so an id field left at 0 never matches a pending event.
	/// </summary>
	public int ScheduleEvent(float seconds, OnTimer callback) {
		lastId++;
		events.Add(new TimerEvent(lastId, Time.time + seconds, callback));
		return lastId;
	}
	
	/// <summary>
	/// Ids that already fired or were already cancelled are ignored.
	/// </summary>
	public void CancelEvent(int id) {
		for (int i = 0; i < events.Count; i++) {
			if (events[i].id == id) {
				events.RemoveAt(i);
				return;
			}
		}
	}
	
	/// <summary>
	/// Fires every event that is due, each once. The due events are collected first because a
	/// callback may schedule or cancel events; one cancelled by an earlier callback is skipped, and
	/// one scheduled by a callback waits for a later update.
	/// </summary>
	public void Update() {
		float now = Time.time;
		List<TimerEvent> due = null;
		
		foreach (TimerEvent e in events) {
			if (e.time <= now) {
				if (due == null) {
					due = new List<TimerEvent>();
				}
				due.Add(e);
			}
		}
		
		if (due == null) {
			return;
		}
		
		foreach (TimerEvent e in due) {
			if (events.Remove(e)) {
				e.callback();
			}
		}
	}
}
