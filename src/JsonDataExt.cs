using LitJson;

namespace Shell
{
    public static class JsonDataExt
    {
        public static bool Contains(this JsonData d, string key)
        {
            return d.ContainsKey(key);
        }
    }
}
