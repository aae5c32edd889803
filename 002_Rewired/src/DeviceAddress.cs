/// <summary>
/// Groups four strings (node, subsystem, device type and action) that the constructor stores
/// unchanged.
/// </summary>
internal struct DeviceAddress
{
	public string Node;

	public string SubSystem;

	public string DeviceType;

	public string Action;

	public DeviceAddress(string node, string subSystem, string devType, string action)
	{
		Node = node;
		SubSystem = subSystem;
		DeviceType = devType;
		Action = action;
	}
}
