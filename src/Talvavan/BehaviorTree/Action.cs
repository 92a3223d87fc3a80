/*
 * Abstract Behavior subtype that adds nothing but a protected constructor.
 */
namespace Talvavan.BehaviorTree 
{
	public abstract class Action : Behavior 
	{
        protected Action()
        {
        }
    }

}
