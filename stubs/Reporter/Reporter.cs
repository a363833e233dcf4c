// Stand-in for the Reporter in-game log viewer: keeps every message logged through
// Application.logMessageReceived and shows the counts when they change. Own code.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public class Log
    {
        public string condition;
        public string stackTrace;
        public LogType type;
    }

    public List<Log> logs = new List<Log>();
    public int numOfLogs, numOfLogsWarning, numOfLogsError;
    string shown;

    void OnEnable()
    {
        Application.logMessageReceived += CaptureLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= CaptureLog;
    }

    void CaptureLog(string condition, string stackTrace, LogType type)
    {
        logs.Add(new Log { condition = condition, stackTrace = stackTrace, type = type });
        if (type == LogType.Log)
        {
            numOfLogs++;
        }
        else if (type == LogType.Warning)
        {
            numOfLogsWarning++;
        }
        else
        {
            numOfLogsError++;
        }
    }

    public void OnGUIDraw()
    {
        string counts = "Reporter: " + numOfLogs + " logs, " + numOfLogsWarning + " warnings, " + numOfLogsError + " errors";
        if (counts != shown)
        {
            shown = counts;
            // Straight to the console: a Debug.Log here would count itself.
            System.Console.WriteLine(counts);
        }
    }
}
