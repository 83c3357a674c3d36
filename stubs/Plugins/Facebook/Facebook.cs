// Stand-in for the Facebook SDK for Unity (Facebook.Unity, Facebook.MiniJSON): the result type the game's handlers take; the SDK's JSON parser.
namespace Facebook.Unity
{
    public interface IResult
    {
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return global::MiniJSON.Json.Deserialize(json); }

        public static string Serialize(object obj) { return global::MiniJSON.Json.Serialize(obj); }
    }
}
