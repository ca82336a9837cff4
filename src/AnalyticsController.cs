/*
 * Each service's ProcessEvent is registered under that service's own eventType on enable and
 * removed with the same pair on disable, so add and remove calls stay matched.
 */
using UnityEngine;

public class AnalyticsController : MonoBehaviour {

    [SerializeField]
    private AnalyticsServiceInfo[] _services;

    private void OnEnable() {
        foreach (AnalyticsServiceInfo serviceInfo in _services) {
            Messenger.AddListener<GAEvent>(serviceInfo.service.eventType, serviceInfo.service.ProcessEvent);
        }
    }

    private void OnDisable() {
        foreach (AnalyticsServiceInfo serviceInfo in _services) {
            Messenger.RemoveListener<GAEvent>(serviceInfo.service.eventType, serviceInfo.service.ProcessEvent);
        }
    }

    private void Start() {
        foreach (AnalyticsServiceInfo serviceInfo in _services) {
            // Runs once, after the first OnEnable has already subscribed the services.
            serviceInfo.service.transform.parent = transform;
        }
    }
}
