/*
 * Deep-copies an object by serializing it to JSON with Json.NET and deserializing that text into a
 * new T, so only what Json.NET serializes survives the copy.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.Extensions
{
	public static class JsonExts
    {
        public static T CloneJson<T>(this T source)
        {
            // A null source gives default(T) without touching the serializer.
            if (source == null)
                return default(T);

            // avoid self handling exceptions(breaking on rasing) 
            try
            {
                // Get the json of source
                var json = JsonConvert.SerializeObject(source, new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
                // Replace makes the deserializer build fresh collections instead of appending to
                // ones a constructor already filled. Non-public default constructors are allowed
                // so that types without a public one can still be rebuilt.
                var setting = new JsonSerializerSettings
                {
                    ObjectCreationHandling = ObjectCreationHandling.Replace,
                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
                };
                // Make a new clone from the json
                return JsonConvert.DeserializeObject<T>(json, setting);
            }
            catch (System.Exception ex)
            {
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }
    }
}
