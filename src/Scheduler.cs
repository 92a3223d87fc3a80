using System.Collections.Generic;

/// <summary>
/// A scheduler is a data structure that adds the behavior trees to the back of a queue. The front is used to store dynamic behavior
/// trees that are registered with the running/alive behavior tree list. With behavior trees though, we dont need dynamic trees.
/// The back of the scheduler is a stack (first in last out). This is used as a temporary storage for the behavior tree list. This
/// list is a queue (first in first out).
/// </summary>
public class Scheduler<T>
{
    #region Private Variables

    /// <summary>
    /// Items come out of mFront, newest first. Items in mBack are moved across when the front runs
    /// empty, and that reversal makes them leave in the order they were added.
    /// </summary>
    private List<T>  mFront;
    private Stack<T> mBack;

    #endregion

    #region Public Methods

    /// <summary>
    /// Constructor that takes the capacity of the scheduler as an argument. It dedicates half of the space for the front
    /// and half to the back.
    /// </summary>
    /// <param name="capacity"></param>
    public Scheduler(int capacity)
    {
        // Example: a capacity of 7 gives the list 3 and the stack 4. These are only starting
        // sizes, and both can grow past them.
        int half = capacity / 2;
        mFront = new List<T>(half);
        mBack  = new Stack<T>(capacity - half);
    }

    /// <summary>
    /// Returns the front list and the size of the stack. This determines how many behavior trees are alive.
    /// </summary>
    public int Count {
      get
      {
          return mFront.Count + mBack.Count;
      }
    }

    /// <summary>
    /// Adds item to the front of scheduler.
    /// </summary>
    /// <param name="item">Item being added.</param>
    public void AddFront(T item)
    {
        mFront.Add(item);
    }

    /// <summary>
    /// Removes item at the front of the scheduler. If the front is empty, take from the back.
    /// </summary>
    /// <returns>Item removed</returns>
    public T RemoveFront()
    {
        // If items available in front, remove and return
        if(mFront.Count != 0)
        {
            // Takes the last element of the list, so items added with AddFront leave newest first
            // and before anything in the back.
            T tmp = mFront[mFront.Count - 1];
            mFront.RemoveAt(mFront.Count - 1);
            return tmp;
        }

        // Move items from back to front, returning the last one
        int size = mBack.Count;
        // Example: after AddBack a, b, c, RemoveFront returns a and leaves c, b in the list, so b
        // and then c come next.
        for (int i = 0; i < size; ++i)
        {
            if (i < size - 1)
            {
                mFront.Add(mBack.Pop());
            }
            else
            {
                return mBack.Pop();
            }
        }

        // Both sides are empty: returns default(T), which is null for reference types.
        return default(T);
    }

    /// <summary>
    /// Adds item to the back of the scheduler.
    /// </summary>
    /// <param name="item">Item being added.</param>
    public void AddBack(T item)
    {
        mBack.Push(item);
    }

    /// <summary>
    /// Resets the scheduler.
    /// </summary>
    public void Reset()
    {
        mFront.Clear();
        mBack.Clear();
    }

    #endregion
}
