/*
 * Each frame it reads the Google VR controller's connection state and records it in a three-value
 * field that starts as Other. A Connected reading moves the field to Connected whatever it held,
 * and other readings leave it unchanged.
 */
using UnityEngine;

public class ControllerConnectionManager : MonoBehaviour {
    private enum CurrentState {
        Connected,
        Disconnected,
        Other,
    };

    [SerializeField]
    private GameObject _WaitingForConnectionMessage;
    [SerializeField]
    private ScreenFadeManager _FadeManger;

    CurrentState State = CurrentState.Other;

    void Start() {
    }

    void Update() {
        switch (GvrController.State) {
            case GvrConnectionState.Connected:
                if (State == CurrentState.Other) {

                } else if (State == CurrentState.Disconnected) {

                }

                State = CurrentState.Connected;
                break;
            case GvrConnectionState.Disconnected:
                if (State == CurrentState.Connected) {

                }
                break;
        }
    }
}
