namespace AISystem
{
	/// <summary>
	/// アクションの分類. Groups an action under a name.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class CategoryAttribute : System.Attribute
	{
		public readonly string category;

		public CategoryAttribute(string category)
		{
			this.category = category;
		}
	}
}
