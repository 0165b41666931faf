namespace Host { public static class Garage { public static void Build() { Host.Build.Activate(); } } }
