// Stand-in for the GameAnalytics Unity SDK (old GA facade): only the settings and the generic
// info (build, user id, session id) that the game reads. Nothing is sent anywhere.
using System;

public class GA
{
	private static readonly GA_Settings _settings = new GA_Settings();
	private static readonly GA_API _api = new GA_API();

	public static GA_Settings SettingsGA
	{
		get { return _settings; }
	}

	public static GA_API API
	{
		get { return _api; }
	}
}

public class GA_Settings
{
	public string Build = "1.0";
	public string GameKey = "";
	public string SecretKey = "";
}

public class GA_API
{
	private readonly GA_GenericInfo _genericInfo = new GA_GenericInfo();

	public GA_GenericInfo GenericInfo
	{
		get { return _genericInfo; }
	}
}

public class GA_GenericInfo
{
	private string _userId = Guid.NewGuid().ToString("N");
	private string _sessionId = Guid.NewGuid().ToString();

	/// <summary>This device's analytics user id (new each process unless set).</summary>
	public string UserID
	{
		get { return _userId; }
		set { _userId = value; }
	}

	/// <summary>This session's id, fixed for the process unless set or renewed.</summary>
	public string SessionID
	{
		get { return _sessionId; }
		set { _sessionId = value; }
	}

	public void NewSession()
	{
		_sessionId = Guid.NewGuid().ToString();
	}
}
