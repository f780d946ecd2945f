/*
 * Shows the most recent log messages in an on-screen box. HandleLog gets every message from
 * Unity's threaded log callback and keeps at most maxLines of them in a queue. It then rebuilds
 * one newline-joined string, which OnGUI draws on each GUI pass.
 */
using UnityEngine;

public class DebugLogger : MonoBehaviour
{
    public int maxLines = 8;
    System.Collections.Generic.Queue<string> queue = new System.Collections.Generic.Queue<string>();
    string currentText = "";

    void OnEnable()
    {
        // The threaded event can fire from worker threads, which is why HandleLog takes a lock on
        // the queue.
        Application.logMessageReceivedThreaded += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        lock (queue)
        {
            // The oldest line is dropped first: with maxLines 8, the ninth message pushes out the
            // first.
            if (queue.Count >= maxLines) queue.Dequeue();

            queue.Enqueue(logString);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (string msg in queue)
            {
                sb.Append(msg).Append("\n");
            }
            currentText = sb.ToString();
        }
    }

    void OnGUI()
    {
        GUI.Label(
            new Rect(5, Screen.height - 150, 300, 150),
            currentText,
            GUI.skin.textArea);
    }
}
