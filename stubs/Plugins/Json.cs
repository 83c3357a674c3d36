namespace MiniJSON { public static class Json {} }
