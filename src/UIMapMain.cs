/*
 * Handles the main map screen: it clears a leftover pause, turns taps into ship moves and confirms
 * quitting.
 */
using UnityEngine;

public class UIMapMain : MonoBehaviour {
    Map _map;

    private void OnShow() {
        _map = Map.instance;

        if (App.instance.pause) {
            Debug.LogError("App was in pause");

            App.instance.Unpause();
        }
    }

    /// <summary>
    /// A tap while the ship is moving stops it. Otherwise the tap moves the ship only if
    /// CanPlayerMove allows it, and that check is given Application.isEditor.
    /// </summary>
    private void MapPressed() {
        if (_map.playerShip.isMoving) {
            _map.playerShip.StopMoving();
        } else if (_map.CanPlayerMove(Application.isEditor)) {
            _map.UpdatePressedCell();
        }
    }

    private void Exit() {
        UIGame.instance.ShowQuestion(TextGame.MapExit(), new StaticCodingCommand(ExitContinue), null);
    }

    /// <summary>
    /// This is public and static so that other screens can quit the game without asking first.
    /// </summary>
    public static void ExitContinue() {
        Debug.Log("App quit");

        Application.Quit();
    }
}
