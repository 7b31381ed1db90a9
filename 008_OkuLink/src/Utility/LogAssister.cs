/*
 * Builds log text from a message and an optional value: the message (null becomes empty text) is
 * followed by the value inside 【】. Arrays and List<T> values are written recursively as {a,b,...}.
 * For example, GetLogMessage("ids", new[] { 1, 2 }) gives "ids【{1,2}】", and a null value gives
 * "ids【】".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OkuLink.Utility
{
    class LogAssister
    {
        public static string GetLogMessage(string message)
        {
            var result = new StringBuilder();
            if (message != null)
            {
                result.Append(message);
            }
            return result.ToString();
        }

        public static string GetLogMessage(string message, Object data)
        {
            var result = new StringBuilder();
            if (message != null)
            {
                result.Append(message);
            }
            result.Append("【");
            result.Append(GetDataString(data));
            result.Append("】");

            return result.ToString();
        }

        private static string GetDataString(Object data) {

            // A null value, including a null element inside an array or list, becomes empty text,
            // so {1, null, 3} prints as {1,,3}.
            if (data == null) {
                return string.Empty;
            }

            int count = 0;

            Type type = data.GetType();
            StringBuilder result = new StringBuilder();
            if (type.IsArray)
            {
                result.Append("{");
                foreach (var value in (Array)data)
                {
                    if (count > 0)
                    {
                        result.Append(",");
                    }
                    result.Append(GetDataString(value));
                    count++;
                }
                result.Append("}");
                
            }

            else if (type.IsGenericType) {

                // Only a constructed List<T> matches here. Other generic types such as Dictionary
                // fall back to ToString, and a non-generic subclass of List<T> fails IsGenericType
                // and reaches the last branch.
                if (type.GetGenericTypeDefinition() == typeof(List<>)) {

                    var list = (System.Collections.IList)data;
                    result.Append("{");
                    foreach (var value in list)
                    {
                        if (count > 0)
                        {
                            result.Append(",");
                        }
                        result.Append(GetDataString(value));
                        count++;
                    }

                    result.Append("}");
                }
                else {
                    result.Append(data.ToString());
                }
            }
            else {
                result.Append(data);
            }

            return result.ToString();
        }
    }
}
