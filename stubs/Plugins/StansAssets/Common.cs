// Stand-in for Stan's Assets common types (SA.Common.Pattern.Singleton<T>, SA.Common.Models.Result): one instance per type; a result that succeeded or not.
namespace SA.Common.Pattern
{
    public static class Singleton<T> where T : new()
    {
        private static T s_Instance;

        public static T Instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = new T();
                return s_Instance;
            }
        }
    }
}

namespace SA.Common.Models
{
    public class Result
    {
        public Result(bool succeeded)
        {
            IsSucceeded = succeeded;
        }

        public bool IsSucceeded { get; private set; }
    }
}
