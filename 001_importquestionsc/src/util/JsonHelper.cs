/*
 * Thin wrappers over Newtonsoft.Json that turn objects into JSON strings and back, including lists
 * and anonymous-type shapes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace import_questions_c.util
{
    public class JsonHelper
    {
        /// <summary>
        /// 将一个类型变成Json串
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string SerializeObject(Object o)
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
            // A member that leads back to an object already on the current serialization path is
            // left out instead of making serialization fail.
            jsonSerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            return JsonConvert.SerializeObject(o, jsonSerializerSettings);
        }
        /// <summary>
        /// 将json转换为一个类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            using (StringReader sr = new StringReader(json))
            {
                object o = serializer.Deserialize(new JsonTextReader(sr), typeof(T));
                // A JSON literal null yields null here; malformed input makes Deserialize throw
                // before this cast.
                return o as T;
            }
        }
        public static List<T> DeserializeJsonToList<T>(string json) where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            using (StringReader sr = new StringReader(json))
            {
                object o = serializer.Deserialize(new JsonTextReader(sr), typeof(List<T>));
                return o as List<T>;
            }
        }

        /// <summary>
        /// The passed object serves only as a type template: its property names and types shape the
        /// result, and its values are not used.
        /// </summary>
        public static T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
        {
            return JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
        }
    }
}
