// The chattool build: scene 0 (the meeting app's menu scene) and the room scenes it loads.
using UnityEngine.Hosting;
using Utilities.Localization;
using static Host.SceneKit;

namespace Host
{
    public static class ChatToolScenes
    {
        public static void Register()
        {
            Engine.RegisterScene("chattool", Build);
        }

        static void Build()
        {
            Shared.Localizer();
        }
    }
}
