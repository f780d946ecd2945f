// Replacement for EPOOutline (outside code): an Outlinable marks the object it sits on as outlined while
// it is enabled; nothing is drawn.
using UnityEngine;

namespace EPOOutline
{
    public class Outlinable : MonoBehaviour { }
}
