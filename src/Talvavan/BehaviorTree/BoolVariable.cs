namespace Talvavan.BehaviorTree
{
	/// <summary>
	/// A Bool wrapper object that can be set and value can be retrieved
	/// This class can also be inherited to add any custom functionality
	/// </summary>
	public class BoolVariable
	{
		#region Private Variables

		/// <summary>
		/// Starts as false until Value is set.
		/// </summary>
		private bool mValue;

		#endregion

		#region Public Methods

		public BoolVariable()
		{
		}
		
		#endregion
		
		#region Public Members

		public bool Value
		{
			set
			{
				mValue = value;
			}
			get
			{
				return mValue;
			}
		}

		#endregion
	}
}
