// The UI utilities namespace that VoiceChatControls imports; it holds nothing the game uses yet.
namespace Utilities.UI
{
}
