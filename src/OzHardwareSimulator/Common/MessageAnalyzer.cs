/*
 * Converts between a list of key/value pairs and a text line of the form key=value;key=value
 * ending in a newline. Parsing splits on SEPARATOR and then ASSIGNATOR, and the two builders join
 * with the same characters.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OzHardwareSimulator.Common
{
    public class MessageAnalyzer
    {
        /// <summary>
        /// Characters shared by the parser and both builders; changing one changes the text format
        /// in both directions.
        /// </summary>
        public static char SEPARATOR = ';';

        public static string EOF = "\n";
        public static string EOF_BIS = "#";

        public static char ASSIGNATOR = '=';

        public class KeyValue
        {
            public string Key { get; set; }
            public string Value { get; set; }
            public KeyValue(string key, string value)
            {
                this.Key = key;
                this.Value = value;
            }
        }

        /// <summary>
        /// Pieces without exactly one '=' are dropped, so empty pieces and "a=b=c" vanish. The
        /// newline is not stripped: "a=1;b=2\n" yields b with value "2\n".
        /// </summary>
        public static List<KeyValue> getKeyValueListFromRawMessage(String rawMessage)
        {
            List<KeyValue> keyValueList = new List<KeyValue>();

            String[] couples = rawMessage.Split(SEPARATOR);
            String[] splited;
            foreach (String s in couples)
            {
                splited = s.Split(ASSIGNATOR);
                if (splited != null && splited.Length == 2)
                {
                    keyValueList.Add(new KeyValue(splited[0], splited[1]));
                }
            }

            return keyValueList;
        }


        /// <summary>
        /// Separators go only between pairs, followed by a newline; an empty list gives just "\n".
        /// </summary>
        public static String getRawMessageFromKeyValueList(List<KeyValue> keyValueList)
        {
            StringBuilder rawMessage = new StringBuilder();

            for (int i = 0; i < keyValueList.Count; i++)
            {
                rawMessage.Append(keyValueList[i].Key);
                rawMessage.Append(ASSIGNATOR);
                rawMessage.Append(keyValueList[i].Value);
                if (i != keyValueList.Count - 1)
                    rawMessage.Append(SEPARATOR);
            }

            rawMessage.Append(EOF);

            return rawMessage.ToString();
        }

        /// <summary>
        /// A single pair keeps a trailing separator before the newline: key "k" and value "v" give
        /// "k=v;\n".
        /// </summary>
        public static String getRawMessageFromKeyValue(string key, string value)
        {
            StringBuilder rawMessage = new StringBuilder();

            rawMessage.Append(key);
            rawMessage.Append(ASSIGNATOR);
            rawMessage.Append(value);
            rawMessage.Append(SEPARATOR);
            rawMessage.Append(EOF);
            return rawMessage.ToString();
        }

    }
}
