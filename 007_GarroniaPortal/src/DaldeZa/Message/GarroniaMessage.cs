/*
 * Base of the JSON messages sent over the endpoints; toJson serializes the runtime object, so
 * subclass public fields appear next to mainMessage and fromSystem.
 */
using System;

namespace DaldeZa.Message
{
    [Serializable]
    public class GarroniaMessage
    {
        public string mainMessage;
        public ENUM_SYSTEM_KBN fromSystem;

        public GarroniaMessage() { }

        public GarroniaMessage(string mainMessage)
        {
            this.mainMessage = mainMessage;
        }
        public string toJson()
        {
            string jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            return jsonStr;
        }
    }
}
