namespace VRBase
{
	/// <summary>
	/// Types of the events that VRTriggerManager raises when a gaze trigger fires once.
	/// </summary>
	public enum VRTriggerTypeOneShot
	{
		None
	}

	/// <summary>
	/// Types of the events that VRTriggerManager raises each time a held gaze trigger repeats.
	/// </summary>
	public enum VRTriggerTypeTimed
	{
		None
	}
}
