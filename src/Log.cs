namespace Com.Bilug.Log
{
    public static class Log
    {
        // Writes the line to the engine's log.
        public static void Out(string _s)
        {
            UnityEngine.Debug.Log(_s);
        }
    }
}
