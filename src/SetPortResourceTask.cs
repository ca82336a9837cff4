/// <summary>
/// Waits until the scene state is Ready, then sets the port's battle or travel supply to percent of
/// its max, truncated (max 50, 0.5 gives 25). Other resources change nothing, and IsCompleted turns
/// true only after this runs.
/// </summary>
public class SetPortResourceTask : GameTask {

	public GameResourceInfo resource;
	public float percent;

	bool _ready;

	public SetPortResourceTask() { }

	public override void StartTask() {
		_ready = false;
		MonoBehaviourUtils.StartWaitForCondition(this, () => Scenes.instance.state == Scenes.SceneState.Ready, SetResource);
	}

	void SetResource() {

		if(resource == Profile.instance.battleGameResource) {
			var info = Port.instance.portCellInfo.battleResValue;
			var value = (int)(info.max * percent);
			info.SetCount(value);
		}
		else if(resource == Profile.instance.travelGameResource) {
			var info = Port.instance.portCellInfo.travelResValue;
			var value = (int)(info.max * percent);
			info.SetCount(value);
		}

		_ready = true;
	}

	public override bool IsCompleted() {
		return _ready;
	}

	public override void FinishTask() {
	}
}
