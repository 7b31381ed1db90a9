/*
 * Loads a key=value text file into a dictionary once, in the constructor, and answers later
 * lookups from that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace okulink_Register
{
    public class InifileUtils
    {
        private Dictionary<string, string> map = new Dictionary<string, string>();

        public InifileUtils(string filePath)
        {
            String s = "";
            // Any read error, such as a missing file, ends loading silently and keeps whatever
            // pairs were read up to that point.
            try
            {
                using (StreamReader t = new StreamReader(filePath, Encoding.GetEncoding("UTF-8")))
                {
                    while ((s = t.ReadLine()) != null)
                    {
                        // A limit of two parts keeps any later '=' in the value, so "a = b=c"
                        // gives key "a" and value "b=c". Lines without '=', such as blanks or
                        // section headers, are skipped, and a repeated key keeps its last value.
                        string[] keyVal = s.Split(new char[] { '=' }, 2);
                        if (keyVal.Length >= 2)
                        {
                            map[keyVal[0].Trim()] = keyVal[1].Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public string GetValue(string key)
        {
            if (map.ContainsKey(key))
            {
                return map[key];
            }

            return null;
        }
    }
}
