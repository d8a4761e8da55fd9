using System;
using System.Collections.Generic;
using System.Globalization;
using DS4Control;

namespace DS4Windows
{
    public class Macros
    {
        /// <summary>
        /// What a stroke sends.
        /// </summary>
        public enum ActionType { Keyboard, Mouse, Controller }

        /// <summary>
        /// How a stroke is sent.
        /// </summary>
        public enum FunctionType { Normal, Toggle, Turbo }

        public class keyEvent
        {
            readonly bool press;
            readonly bool release;
            readonly int delay;

            /// <param name="press">whether the stroke presses.</param>
            /// <param name="release">whether the stroke releases.</param>
            /// <param name="delay">milliseconds before the stroke.</param>
            public keyEvent(ActionType actionType, FunctionType functionType, string value, bool press, bool release, int delay)
            {
                ActionType = actionType;
                FunctionType = functionType;
                Value = value;
                this.press = press;
                this.release = release;
                this.delay = delay;
            }

            public ActionType ActionType { get; }
            public FunctionType FunctionType { get; }
            public string Value { get; }

            /// <summary>
            /// One token holding every field, the value last behind its length, for example
            /// "{Keyboard:Normal:True:True:0:1:A}". Tokens can be run together and read back by
            /// interpretCommandString, whatever characters the value holds.
            /// </summary>
            public string toKeyString()
            {
                return "{" + string.Join(":", ActionType, FunctionType, press, release, delay.ToString(CultureInfo.InvariantCulture), Value.Length.ToString(CultureInfo.InvariantCulture)) + ":" + Value + "}";
            }
        }

        public class Macro
        {
            public List<DS4Controls> Triggers { get; set; } = new List<DS4Controls>();
            public List<DS4Controls> Exclude { get; set; } = new List<DS4Controls>();
            public List<keyEvent> Commands { get; set; } = new List<keyEvent>();
            public bool StrictTriggering { get; set; }
        }

        /// <summary>
        /// Reads the strokes of toKeyString tokens run together, in order. Blank text gives none,
        /// and text that is not such tokens throws.
        /// </summary>
        public static List<keyEvent> interpretCommandString(string commands)
        {
            var strokes = new List<keyEvent>();
            int at = 0;
            while (!string.IsNullOrWhiteSpace(commands) && at < commands.Length)
            {
                if (commands[at] != '{') throw new FormatException("A macro stroke must start with '{' at " + at + ".");
                string[] fields = new string[6];
                for (int i = 0; i < fields.Length; i++)
                {
                    int colon = commands.IndexOf(':', at + 1);
                    if (colon < 0) throw new FormatException("A macro stroke has too few fields at " + at + ".");
                    fields[i] = commands.Substring(at + 1, colon - at - 1);
                    at = colon;
                }
                int length = int.Parse(fields[5], CultureInfo.InvariantCulture);
                int end = at + 1 + length;
                if (length < 0 || end >= commands.Length || commands[end] != '}') throw new FormatException("A macro stroke does not end with '}' at " + end + ".");
                strokes.Add(new keyEvent((ActionType)Enum.Parse(typeof(ActionType), fields[0]), (FunctionType)Enum.Parse(typeof(FunctionType), fields[1]), commands.Substring(at + 1, length), bool.Parse(fields[2]), bool.Parse(fields[3]), int.Parse(fields[4], CultureInfo.InvariantCulture)));
                at = end + 1;
            }
            return strokes;
        }
    }
}
