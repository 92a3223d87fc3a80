namespace Talvavan.BehaviorTree
{
    /// <summary>
    /// Decorator to be used in a probability selector. Wraps any behavior and gives it
    /// an associated weight.
    /// </summary>
    public class ProbabilityBehavior : Decorator
    {
        #region Private Variables

        /// <summary>
        /// A relative weight. ProbabilitySelector divides it by the sum of all weights, so weights
        /// 3 and 7 give 30% and 70%.
        /// </summary>
        private float mWeight;

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor. Takes name, weight, behavior tree controller, and decorated behavior as arguments.
        /// </summary>
        /// <param name="name">Name of behavior.</param>
        /// <param name="weight">Value associated with behavior. </param>
        /// <param name="controller">Behavior tree controller.</param>
        /// <param name="behavior">Behavior to wrap.</param>
        public ProbabilityBehavior(string name, float weight, BehaviorTreeController controller, Behavior behavior)
            : base(controller, behavior)
        {
            Name = name;
            mWeight = weight;
        }

        /// <summary>
        /// Returns weight associated with behavior.
        /// </summary>
        public float Weight
        {
            // Read by the ProbabilitySelector constructor, which keeps its own running total of
            // the weights.
            get { return mWeight; }
        }

        #endregion
    }
}
