/// <summary>
/// Root container state; only narrows the constructor to an FSMRootContainer model.
/// </summary>
public class FSMRootContainerState : FSMContainerState
{
	public FSMRootContainerState(FSMRootContainer model) : base(model)
	{ }
}
