/*
 * Keeps completion handlers on a stack so that only the most recently added one is called when a
 * behavior finishes. Add and Remove must pair in last-in-first-out order, and Remove only logs an
 * error for a handler that is not on top.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Talvavan.BehaviorTree
{
    public class BehaviorCompleteEvent
    {
        private Stack<OnBehaviorCompleteHandler> mEventHandlerStack = new Stack<OnBehaviorCompleteHandler>();

        public int Count
        {
		    get
            {
		        return mEventHandlerStack.Count;
		    }
		}
		
		public void Add(OnBehaviorCompleteHandler eventHandler)
		{
		    mEventHandlerStack.Push(eventHandler);
		}
		
		public void Remove(OnBehaviorCompleteHandler eventHandler)
		{
		    if(mEventHandlerStack.Count == 0)
		    {
		        Debug.LogError("Stack is empty!");
                return;
		    }
		    
		    var poppedItem = mEventHandlerStack.Peek();
		    // Delegates compare by target and method, so an equal delegate passes, not only the
		    // same instance.
		    if(eventHandler != poppedItem)
		    {
                Debug.LogError("Event handler addition and removal mismatch!");
                Debug.LogError("Event handler to remove: " + eventHandler.Method.DeclaringType.ToString());
                Debug.LogError("Current Event handler in stack: " + poppedItem.Method.DeclaringType.ToString());
		        return;
		    }

		    mEventHandlerStack.Pop();
		}
		
		public bool Execute(Behavior behavior, eStatus status)
		{
		    if(mEventHandlerStack.Count == 0)
		        return false;
		    
		    // Only the top handler runs; false means none was registered.
		    var currentDelegate = mEventHandlerStack.Peek();
		    currentDelegate(behavior, status);
		    
		    return true;
		}
    }
}
