// Stand-in for Vivox (a voice service and audio devices): the VivoxUnity types the game names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace VivoxUnity
{
    public enum LoginState { LoggedOut, LoggingIn, LoggedIn, LoggingOut }
    public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }
    public enum ChannelType { NonPositional, Positional, Echo }

    public sealed class AccountId
    {
        public AccountId(string name, string displayName) { Name = name; DisplayName = displayName; }
        /// <summary>The unique ID the user logged in with (the game uses the PlayFab ID).</summary>
        public string Name { get; }
        public string DisplayName { get; }
        public override string ToString() => Name;
    }

    public sealed class ChannelId
    {
        public ChannelId(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public sealed class KeyEventArg<TKey> : EventArgs
    {
        public KeyEventArg(TKey key) { Key = key; }
        public TKey Key { get; }
    }

    /// <summary>Items by key, in the order they came; enumerating gives the items.</summary>
    public sealed class KeyedItems<TKey, T> : IEnumerable<T>
    {
        readonly List<KeyValuePair<TKey, T>> m_Items = new List<KeyValuePair<TKey, T>>();
        public event EventHandler<KeyEventArg<TKey>> AfterKeyAdded;
        public int Count => m_Items.Count;
        public IEnumerable<TKey> Keys => m_Items.Select(i => i.Key).ToArray();
        public bool ContainsKey(TKey key) => m_Items.Any(i => Equals(i.Key, key));
        public T this[TKey key] => ContainsKey(key) ? m_Items.First(i => Equals(i.Key, key)).Value : throw new KeyNotFoundException($"{key}");
        public IEnumerator<T> GetEnumerator() => m_Items.Select(i => i.Value).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void Add(TKey key, T item)
        {
            m_Items.Add(new KeyValuePair<TKey, T>(key, item));
            AfterKeyAdded?.Invoke(this, new KeyEventArg<TKey>(key));
        }

        internal void Clear() => m_Items.Clear();

        internal T Remove(TKey key)
        {
            var index = m_Items.FindIndex(i => Equals(i.Key, key));
            if (index < 0) return default;
            var item = m_Items[index].Value;
            m_Items.RemoveAt(index);
            return item;
        }
    }

    public interface IParticipant : INotifyPropertyChanged
    {
        AccountId Account { get; }
        bool SpeechDetected { get; }
        bool InAudio { get; }
        bool IsMutedForAll { get; }
    }

    public interface IChannelSession
    {
        ChannelId Channel { get; }
        ConnectionState ChannelState { get; }
        KeyedItems<string, IParticipant> Participants { get; }
    }

    public interface IChannelTextMessage
    {
        AccountId Sender { get; }
        string Message { get; }
        bool FromSelf { get; }
    }

    public interface IAudioDevice { string Name { get; } }

    public interface IAudioDevices
    {
        KeyedItems<string, IAudioDevice> AvailableDevices { get; }
        IAudioDevice ActiveDevice { get; }
        /// <summary>Completes at once: the callback gets a completed result, and EndSetActiveDevice makes the device active.</summary>
        IAsyncResult BeginSetActiveDevice(IAudioDevice device, AsyncCallback callback);
        void EndSetActiveDevice(IAsyncResult result);
    }

    // ------------------------------------------------------------ the stand-in's own implementations

    sealed class Participant : IParticipant
    {
        bool m_SpeechDetected, m_InAudio = true;
        public Participant(AccountId account) { Account = account; }
        public AccountId Account { get; }
        /// <summary>
        /// Always false in this stub, whereas the Vivox SDK reports whether the participant has
        /// been muted for everyone in the channel.
        /// </summary>
        public bool IsMutedForAll => false;
        public bool SpeechDetected { get => m_SpeechDetected; set => Set(ref m_SpeechDetected, value, nameof(SpeechDetected)); }
        public bool InAudio { get => m_InAudio; set => Set(ref m_InAudio, value, nameof(InAudio)); }
        public event PropertyChangedEventHandler PropertyChanged;

        void Set(ref bool field, bool value, string name)
        {
            if (field == value) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    sealed class ChannelSession : IChannelSession
    {
        public ChannelSession(string name) { Channel = new ChannelId(name); }
        public ChannelId Channel { get; }
        public ConnectionState ChannelState { get; set; } = ConnectionState.Connecting;
        public KeyedItems<string, IParticipant> Participants { get; } = new KeyedItems<string, IParticipant>();
        public Participant Find(string id) => Participants.ContainsKey(id) ? (Participant)Participants[id] : null;
    }

    sealed class TextMessage : IChannelTextMessage
    {
        public TextMessage(AccountId sender, string message, bool fromSelf) { Sender = sender; Message = message; FromSelf = fromSelf; }
        public AccountId Sender { get; }
        public string Message { get; }
        public bool FromSelf { get; }
    }

    sealed class AudioDevice : IAudioDevice
    {
        public AudioDevice(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    sealed class AudioDevices : IAudioDevices
    {
        public KeyedItems<string, IAudioDevice> AvailableDevices { get; } = new KeyedItems<string, IAudioDevice>();
        public IAudioDevice ActiveDevice { get; private set; }

        public IAsyncResult BeginSetActiveDevice(IAudioDevice device, AsyncCallback callback)
        {
            var result = Task.FromResult(device);
            callback?.Invoke(result);
            return result;
        }

        public void EndSetActiveDevice(IAsyncResult result) => ActiveDevice = ((Task<IAudioDevice>)result).Result;

        /// <summary>The system reports devices: each is added (AfterKeyAdded); the first becomes the active one.</summary>
        public void Report(params string[] names)
        {
            foreach (var name in names)
            {
                if (AvailableDevices.ContainsKey(name)) continue;
                var device = new AudioDevice(name);
                ActiveDevice ??= device;
                AvailableDevices.Add(name, device);
            }
        }
    }
}
