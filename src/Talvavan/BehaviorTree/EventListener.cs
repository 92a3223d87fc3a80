/*
 * Abstract Behavior subtype; a Condition inserts one and waits for its result.
 */
namespace Talvavan.BehaviorTree 
{
	public abstract class EventListener : Behavior
	{
        protected EventListener()
        { 
        }
    }
}
