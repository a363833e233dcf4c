// Replacement of Firebase Analytics: each event and user property is printed to standard output.
// Own code.
using System;
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Events are only written to standard output here, while Firebase Analytics sends them to
        /// the Firebase service.
        /// </summary>
        public static void LogEvent(string name)
        {
            Console.WriteLine("Analytics event " + name);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var parts = new List<string> { "Analytics event " + name };
            foreach (Parameter parameter in parameters)
            {
                parts.Add(parameter.Name + "=" + parameter.Value);
            }
            Console.WriteLine(string.Join(" ", parts));
        }

        public static void SetUserProperty(string name, string value)
        {
            Console.WriteLine("Analytics property " + name + "=" + value);
        }
    }

    public class Parameter
    {
        public readonly string Name;
        public readonly string Value;

        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
