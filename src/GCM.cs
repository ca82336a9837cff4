/// <summary>
/// Registers for Google Cloud Messaging and stores the registration id in ID once the success event
/// fires; the static constructor hooks both events before Register runs.
/// </summary>
public static class GCM {
	private static string _gcmSenderId = "YOUR_GCM_SENDER_ID";
	
	public static string ID = string.Empty;
	
	static GCM() {
		GoogleCloudMessagingManager.registrationSucceededEvent += (string regId) => {
            UnityEngine.Debug.Log("GCM - " + regId);
			ID = regId;
		};
		
		GoogleCloudMessagingManager.registrationFailedEvent += (string error) => {
            UnityEngine.Debug.Log("GCM.Error - " + error);
		};
	}
	
	public static void Register() {
		GoogleCloudMessaging.register(_gcmSenderId);
	}
}
