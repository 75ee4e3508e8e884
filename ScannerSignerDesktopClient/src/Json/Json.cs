/*
 * Converts between objects and JSON text for IJson. Reading goes through Newtonsoft's JsonConvert,
 * while writing uses DataContractJsonSerializer on a memory stream and decodes the bytes as UTF-8.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ScannerSignerDesktopClient.Json
{
    public class Json : IJson
    {
        public T Deserialize<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }

        public string Serialize(Object obj)
        {
            var memoryStream = new MemoryStream();
            // The serializer is built from the object's runtime type, so a null obj throws here.
            var serializer = new DataContractJsonSerializer(obj.GetType());

            serializer.WriteObject(memoryStream, obj);
            var json = memoryStream.ToArray();
            memoryStream.Close();

            return Encoding.UTF8.GetString(json, 0, json.Length);
        }
    }
}
