/*
 * Resumes the saved game once the scene state is Ready.
 */
using System.Collections;
using UnityEngine;

public class AutoStartGame : MonoBehaviour {

	IEnumerator Start () {
		yield return MonoBehaviourUtils.StartWaitForCondition(this, () => Scenes.instance.state == Scenes.SceneState.Ready);

		Profile.instance.Continue();
	}
}
