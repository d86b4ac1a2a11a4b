/// <summary>
/// A plain holder for one ConfigValue and one DynamicNode, read and replaced through getter and
/// setter pairs with no checks. Both fields start null.
/// </summary>
internal sealed class ModelHolder
{
	private ConfigValue primaryModel;

	private DynamicNode secondaryModel;

	public ConfigValue GetPrimaryModel()
	{
		ConfigValue result = this.primaryModel;
		return result;
	}

	public void SetPrimaryModel(ConfigValue value)
	{
		this.primaryModel = value;
	}

	public DynamicNode GetSecondaryModel()
	{
		DynamicNode result = this.secondaryModel;
		return result;
	}

	public void SetSecondaryModel(DynamicNode value)
	{
		this.secondaryModel = value;
	}
}
