// Stand-in for the game's engine, which is not part of this code.
// Tells which job the current thread does.
namespace Paris.System
{
    public static class Threading
    {
        public enum Type
        {
            Main = 0,
            Loading = 1,
        }

        [global::System.ThreadStatic]
        private static Type _current;

        public static Type CurrentThreadType
        {
            get { return _current; }
        }

        public static void SetThreadType(Type type)
        {
            _current = type;
        }
    }
}
