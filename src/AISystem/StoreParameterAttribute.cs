namespace AISystem
{
	/// <summary>
	/// Marks a string field of an action as the name of a controller parameter of the given type;
	/// defaultName is a fixed choice offered besides the controller's parameters.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class StoreParameterAttribute : System.Attribute
	{
		public readonly bool isOutput;
		public readonly string defaultName;
		public readonly System.Type type;

		public StoreParameterAttribute(bool isOutput, System.Type type) : this(isOutput, null, type)
		{
		}

		public StoreParameterAttribute(bool isOutput, string defaultName, System.Type type)
		{
			this.isOutput = isOutput;
			this.defaultName = defaultName;
			this.type = type;
		}
	}
}
