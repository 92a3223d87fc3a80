// Small working replacement for NGUI's EventDelegate: lists of callbacks that widgets execute.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray()) del.mCallback();
	}
}
