// Stand-in for Vivox (a voice service and audio devices): the other members of a meeting, driven by the host and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using VivoxUnity;

namespace Vivox
{
    /// <summary>
    /// Peers are kept by channel name. A peer in the local user's connected channel is a participant at once;
    /// one that joined a channel before the local user is added when the local user's session connects.
    /// Every call answers false when it has nothing to act on.
    /// </summary>
    public static class VivoxStandIn
    {
        static readonly Dictionary<string, List<AccountId>> s_Peers = new Dictionary<string, List<AccountId>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<string> s_Sent = new List<string>();

        /// <summary>The texts the local user sent to a connected channel, in order, as every peer there received them.</summary>
        public static IReadOnlyList<string> SentMessages => s_Sent;

        /// <summary>A program start: no peers, no sent texts, and a fresh VivoxVoiceManager on next use.</summary>
        public static void Reset()
        {
            s_Peers.Clear();
            s_Sent.Clear();
            VivoxVoiceManager.Forget();
        }

        /// <summary>The peer joins the channel (default: the local user's): OnParticipantAddedEvent if the
        /// local user is connected to it.</summary>
        public static bool Join(string id, string displayName, string channel = null)
        {
            var manager = VivoxVoiceManager.Live;
            var session = manager?.Session?.ChannelState == ConnectionState.Disconnected ? null : manager?.Session;
            channel ??= session?.Channel.Name;
            if (string.IsNullOrEmpty(id) || channel == null || id == manager?.Account?.Name || PeersOf(channel).Any(a => a.Name == id)) return false;
            var account = new AccountId(id, displayName);
            if (!s_Peers.TryGetValue(channel, out var peers)) s_Peers[channel] = peers = new List<AccountId>();
            peers.Add(account);
            if (session != null && session.ChannelState == ConnectionState.Connected && string.Equals(session.Channel.Name, channel, StringComparison.OrdinalIgnoreCase))
                manager.AddParticipant(account);
            return true;
        }

        /// <summary>The peer leaves its channel: OnParticipantRemovedEvent if it was a participant.</summary>
        public static bool Leave(string id)
        {
            bool known = s_Peers.Values.Sum(peers => peers.RemoveAll(a => a.Name == id)) > 0;
            return (Peer(id) != null && VivoxVoiceManager.Live.RemoveParticipant(id)) || known;
        }

        /// <summary>A text message from the peer to the local user's channel.</summary>
        public static bool Say(string id, string text)
        {
            var peer = Peer(id);
            if (peer == null) return false;
            VivoxVoiceManager.Live.Receive(peer.Account, text, false);
            return true;
        }

        /// <summary>Sets a participant's SpeechDetected (its PropertyChanged is raised).</summary>
        public static bool Speak(string id, bool on)
        {
            var participant = VivoxVoiceManager.Live?.Session?.Find(id);
            if (participant == null) return false;
            participant.SpeechDetected = on;
            return true;
        }

        /// <summary>An abrupt disconnect as Vivox reports it: the peer stays a participant, InAudio turns false.</summary>
        public static bool Drop(string id)
        {
            var peer = Peer(id);
            if (peer == null) return false;
            peer.InAudio = false;
            return true;
        }

        internal static IEnumerable<AccountId> PeersOf(string channel) =>
            s_Peers.TryGetValue(channel, out var peers) ? peers.ToArray() : Array.Empty<AccountId>();

        internal static void Record(string message) => s_Sent.Add(message);

        /// <summary>A participant other than the local user in the local user's connected channel.</summary>
        static Participant Peer(string id)
        {
            var manager = VivoxVoiceManager.Live;
            var session = manager?.Session;
            if (session == null || session.ChannelState != ConnectionState.Connected || id == manager.Account?.Name) return null;
            return session.Find(id);
        }
    }
}
