// Stand-in for Vivox (a voice service and audio devices): the game's VivoxVoiceManager, in process.
using System;
using System.Collections;
using UnityEngine;
using Vivox;
using VivoxUnity;

/// <summary>
/// One login, one channel session at a time. Login and channel connection complete a frame after they are
/// asked for; text messages reach the peers at once (VivoxStandIn.SentMessages) and come back to the sender
/// a frame later with FromSelf. Two input and two output devices are reported at Start, a frame after the
/// manager is made. Peers join, speak, talk and leave through VivoxStandIn.
/// </summary>
public class VivoxVoiceManager : MonoBehaviour
{
    public enum ChatCapability { TextOnly, AudioOnly, TextAndAudio }

    static VivoxVoiceManager s_Instance;

    /// <summary>The manager in the scene, or a new DontDestroyOnLoad one (again after a host reset destroyed it).</summary>
    public static VivoxVoiceManager Instance
    {
        get
        {
            if (s_Instance == null) s_Instance = FindObjectOfType<VivoxVoiceManager>();
            if (s_Instance == null) s_Instance = new GameObject("VivoxVoiceManager").AddComponent<VivoxVoiceManager>();
            return s_Instance;
        }
    }

    /// <summary>The live manager, without making one: null when there is none.</summary>
    internal static VivoxVoiceManager Live => s_Instance ? s_Instance : null;

    internal static void Forget()
    {
        if (s_Instance) DestroyImmediate(s_Instance.gameObject);
        s_Instance = null;
    }

    public event Action OnUserLoggedInEvent, OnUserLoggedOutEvent;
    public event Action<string, ChannelId, IParticipant> OnParticipantAddedEvent, OnParticipantRemovedEvent;
    public event Action<string, IChannelTextMessage> OnTextMessageLogReceivedEvent;

    readonly AudioDevices m_Inputs = new AudioDevices(), m_Outputs = new AudioDevices();
    ChannelSession m_Session;
    AccountId m_Account;

    public LoginState LoginState { get; private set; }
    /// <summary>The local user's microphone mute.</summary>
    public bool Muted { get; set; }
    public IAudioDevices AudioInputDevices => m_Inputs;
    public IAudioDevices AudioOutputDevices => m_Outputs;
    /// <summary>The channel last joined: Connecting, Connected, or (after DisconnectAllChannels or Logout)
    /// Disconnected with no participants, so that late sends are dropped rather than thrown; null before any join.</summary>
    public IChannelSession TransmittingSession => m_Session;
    internal ChannelSession Session => m_Session;
    internal AccountId Account => m_Account;

    void Awake()
    {
        if (s_Instance != null && s_Instance != this) { Destroy(this); return; }
        s_Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        m_Inputs.Report("Microphone", "Headset Microphone");
        m_Outputs.Report("Speakers", "Headset Earphones");
    }

    public void SetLoginData(string displayName, string uniqueId) => m_Account = new AccountId(uniqueId, displayName);

    // A plain stand-in signs nothing: a claim only names the user and channel, and any non-empty token is accepted.
    public string GenerateLoginClaim() => $"login:{m_Account?.Name}";
    public string GenerateJoinClaim(string channelName) => $"join:{m_Account?.Name}:{channelName}";

    /// <summary>A frame later: LoggedIn and OnUserLoggedInEvent, or (empty token, no login data) LoggedOut and OnUserLoggedOutEvent.</summary>
    public void ExecuteLogin(string token)
    {
        if (LoginState != LoginState.LoggedOut) return;
        LoginState = LoginState.LoggingIn;
        Later(() =>
        {
            if (LoginState != LoginState.LoggingIn) return;
            bool ok = !string.IsNullOrEmpty(token) && m_Account != null;
            LoginState = ok ? LoginState.LoggedIn : LoginState.LoggedOut;
            (ok ? OnUserLoggedInEvent : OnUserLoggedOutEvent)?.Invoke();
        });
    }

    /// <summary>Leaves the channel and logs out at once (OnUserLoggedOutEvent).</summary>
    public void Logout()
    {
        if (LoginState == LoginState.LoggedOut) return;
        DisconnectAllChannels();
        LoginState = LoginState.LoggedOut;
        OnUserLoggedOutEvent?.Invoke();
    }

    /// <summary>Null unless logged in with a token. The session is Connecting; a frame later it is Connected
    /// with the local user and the channel's peers as participants (OnParticipantAddedEvent for each).</summary>
    public IChannelSession JoinChannel(string channelName, ChannelType channelType, ChatCapability capability, string token)
    {
        if (LoginState != LoginState.LoggedIn || string.IsNullOrEmpty(channelName) || string.IsNullOrEmpty(token)) return null;
        DisconnectAllChannels();
        var session = m_Session = new ChannelSession(channelName);
        Later(() =>
        {
            if (session.ChannelState != ConnectionState.Connecting) return;
            session.ChannelState = ConnectionState.Connected;
            AddParticipant(m_Account);
            foreach (var peer in VivoxStandIn.PeersOf(channelName)) AddParticipant(peer);
        });
        return session;
    }

    /// <summary>Leaves the channel at once, raising no events: the session is Disconnected with no participants.</summary>
    public void DisconnectAllChannels()
    {
        if (m_Session == null) return;
        m_Session.ChannelState = ConnectionState.Disconnected;
        m_Session.Participants.Clear();
    }

    /// <summary>To the channel if connected: the peers get it now, the sender a frame later (FromSelf).</summary>
    public void SendTextMessage(string message, ChannelId channel)
    {
        var session = m_Session;
        if (session == null || session.ChannelState != ConnectionState.Connected || channel?.Name != session.Channel.Name)
        {
            Debug.LogWarning($"Vivox: not connected to channel '{channel}', message '{message}' not sent");
            return;
        }
        VivoxStandIn.Record(message);
        Later(() => { if (session.ChannelState == ConnectionState.Connected) Receive(m_Account, message, true); });
    }

    internal void AddParticipant(AccountId account)
    {
        if (m_Session.ChannelState != ConnectionState.Connected || m_Session.Participants.ContainsKey(account.Name)) return;
        var participant = new Participant(account);
        m_Session.Participants.Add(account.Name, participant);
        OnParticipantAddedEvent?.Invoke(account.Name, m_Session.Channel, participant);
    }

    internal bool RemoveParticipant(string id)
    {
        if (!(m_Session?.Participants.Remove(id) is Participant participant)) return false;
        OnParticipantRemovedEvent?.Invoke(id, m_Session.Channel, participant);
        return true;
    }

    internal void Receive(AccountId sender, string message, bool fromSelf) =>
        OnTextMessageLogReceivedEvent?.Invoke(sender.Name, new TextMessage(sender, message, fromSelf));

    void Later(Action action) => StartCoroutine(NextFrame(action));

    static IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }
}
